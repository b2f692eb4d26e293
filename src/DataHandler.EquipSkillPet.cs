/*
 * Tracks the player's gear, treasures, skills and pets in the shared static dictionaries of
 * DataHandler and turns levels, awakenings and extra effects into stat values handed to BuffMgr.
 * Definition loaders (LoadGearTreasures, LoadSkills, LoadPets, LoadSkillGeneral, LoadPetGeneral)
 * fill the dictionaries and tier tables, and the play loaders then look up those entries by id and
 * overwrite their per-player fields, so definitions have to be loaded first. Running totals
 * skillLv and petLv are added to, not reset, by the level-effect methods, which compare old and
 * new totals against tier thresholds. Batches of BuffMgr calls pass false on every call but the
 * last, which carries true or the caller's recalculation flag.
 */
using System.Collections.Generic;
using TorbeLor;
using UnityEngine;
using UnityEngine.UI;

public static partial class DataHandler
{
    #region Equips

    /// <summary>
    /// Pushes the up to three base abilities of the gear equipped in category itype into BuffMgr.
    /// Types other than the seven listed cases, or an equipped index below zero (nothing equipped),
    /// return without touching BuffMgr.
    /// </summary>
    private static void CalcGearEquipEffect(int itype)
    {
        int eqtype;
        switch (itype)
        {
            case 201:
                eqtype = PlayData.weapon;
                break;
            case 211:
                eqtype = PlayData.cape;
                break;
            case 212:
                eqtype = PlayData.hat;
                break;
            case 213:
                eqtype = PlayData.shoes;
                break;
            case 221:
                eqtype = PlayData.earring;
                break;
            case 222:
                eqtype = PlayData.necklace;
                break;
            case 223:
                eqtype = PlayData.ring;
                break;
            default:
                return;
        }

        if (eqtype < 0) return;

        // Indexes directly, so the equipped key must exist in the category's dictionary or a
        // KeyNotFoundException is thrown.
        dGear gear = dicGearEquip[itype][eqtype];
        if (gear.abilityType3 != eEffectType.None)
        {
            // The increment is a fraction of the base scaled by 100000 and truncated before
            // multiplying by level-1: base 1000, inc 5000, level 3 gives 1000*5000/100000 = 50,
            // times 2 = 100, so stat3 = 1100.
            long stat3 = gear.abilityValue3 + gear.abilityValue3 * gear.abilityValueInc3 / 100000 * (gear.level - 1);
            BuffMgr.Instance.SetGearEquip(itype, gear.abilityType3, stat3, false);
        }
        if (gear.abilityType2 != eEffectType.None)
        {
            long stat2 = gear.abilityValue2 + gear.abilityValue2 * gear.abilityValueInc2 / 100000 * (gear.level - 1);
            BuffMgr.Instance.SetGearEquip(itype, gear.abilityType2, stat2, false);
        }
        // Ability 1 is handled last so that its call is the one carrying true, closing the batch
        // after abilities 3 and 2.
        if (gear.abilityType1 != eEffectType.None)
        {
            long stat1 = gear.abilityValue1 + gear.abilityValue1 * gear.abilityValueInc1 / 100000 * (gear.level - 1);
            BuffMgr.Instance.SetGearEquip(itype, gear.abilityType1, stat1, true);
        }
    }

    /// <summary>
    /// Pushes the extra effects of the equipped gear in category itype into BuffMgr, or clears
    /// slots 2, 1 and 0 when the gear has not been awakened past 1 or has no extras array.
    /// </summary>
    public static void CalcGearEquipExtra(int itype)
    {
        int eqtype;
        switch (itype)
        {
            case 201:
                eqtype = PlayData.weapon;
                break;
            case 211:
                eqtype = PlayData.cape;
                break;
            case 212:
                eqtype = PlayData.hat;
                break;
            case 213:
                eqtype = PlayData.shoes;
                break;
            case 221:
                eqtype = PlayData.earring;
                break;
            case 222:
                eqtype = PlayData.necklace;
                break;
            case 223:
                eqtype = PlayData.ring;
                break;
            default:
                return;
        }

        if (eqtype < 0) return;

        dGear gear = dicGearEquip[itype][eqtype];
        if (gear.awaken <= 1 || gear.extraEffects == null)
        {
            BuffMgr.Instance.SetGearExtra(itype, 2, eEffectType.None, 0, false);
            BuffMgr.Instance.SetGearExtra(itype, 1, eEffectType.None, 0, false);
            BuffMgr.Instance.SetGearExtra(itype, 0, eEffectType.None, 0, true);
        }
        else
        {
            int[] extras = gear.extraEffects;
            // Walks from the last index down so that index 0 is the final call and the only one
            // passing true.
            for (int idx = extras.Length - 1; idx >= 0; idx--)
            {
                // A negative entry marks an extra slot not yet rolled; it is sent as None with
                // value 0 so BuffMgr clears whatever that slot held.
                if (extras[idx] < 0)
                {
                    BuffMgr.Instance.SetGearExtra(itype, idx, eEffectType.None, 0, idx == 0);
                }
                else
                {
                    dExtraAbility ext = GetExtraAbility(extras[idx]);
                    BuffMgr.Instance.SetGearExtra(itype, idx, ext.abilityType, ext.abilityValue, idx == 0);
                }
            }
        }
    }

    /// <summary>
    /// Returns the live dictionary, so edits by the caller change the stored gear.
    /// </summary>
    public static Dictionary<int, dGear> GetGearEquips(int itype)
    {
        return dicGearEquip[itype];
    }

    public static dGear GetGearEquip(int itype, int key)
    {
        if (dicGearEquip[itype].ContainsKey(key))
            return dicGearEquip[itype][key];
        else
            return null;
    }

    /// <summary>
    /// Returns the key of the first gear, in dictionary enumeration order, whose rarity and grade
    /// both match, or -1 when none does; GetSkillAwakenNeeds relies on that -1 for a missing
    /// requirement.
    /// </summary>
    public static int GetGearEquipByGrade(int itype, int irarity, int igrade)
    {
        Dictionary<int, dGear> dicgears = dicGearEquip[itype];
        foreach (KeyValuePair<int, dGear> gear in dicgears)
        {
            if (gear.Value.rarity == irarity && gear.Value.grade == igrade)
                return gear.Key;
        }
        return -1;
    }

    /// <summary>
    /// Throws KeyNotFoundException for a category with no entry in dicGearLast.
    /// </summary>
    public static int GetGearEquipLast(int itype)
    {
        return dicGearLast[itype];
    }

    public static int GetGearEquipRarity(int itype, int key)
    {
        if (dicGearEquip[itype].ContainsKey(key))
            return dicGearEquip[itype][key].rarity;
        else
            return 0;
    }

    /// <summary>
    /// Returns true only when the gear becomes owned for the first time; repeat drops just add
    /// icount to the spare count and return false. An unknown key changes nothing and returns
    /// false.
    /// </summary>
    public static bool AddGearEquip(int itype, int key, int icount)
    {
        if (!dicGearEquip[itype].ContainsKey(key)) return false;
        if (dicGearEquip[itype][key].have)
        {
            dicGearEquip[itype][key].count += icount;
            return false;
        }

        dGear gear = dicGearEquip[itype][key];
        gear.have = true;
        gear.level = 1;
        gear.awaken = 1;
        // The first copy becomes the owned item itself, so only the rest are spares: icount 3
        // leaves count 2, and icount 1 leaves 0.
        gear.count = icount - 1;
        addHaveGear(itype, gear.rarity);


        // Only gear that can be awakened beyond 1 gets an extras array; the three -1 entries mean
        // no extra rolled yet, which CalcGearEquipExtra reads as empty.
        if (gear.maxAwaken > 1)
            gear.extraEffects = new int[] { -1, -1, -1 };
        dicGearNew[itype].Add(key);

        // dicGearLastHave keeps the best owned gear per category, ranked by rarity first and grade
        // second; a value below zero means none owned yet.
        if (dicGearLastHave[itype] < 0)
        {
            dicGearLastHave[itype] = gear.id;
        }
        else
        {
            dGear curlast = dicGearEquip[itype][dicGearLastHave[itype]];
            if (curlast.rarity < gear.rarity || (curlast.rarity == gear.rarity && curlast.grade < gear.grade))
                dicGearLastHave[itype] = gear.id;
        }
        // Passes 1 because the new gear starts at level 1, the same level delta that LvUpGearEquip
        // would pass.
        CalcGearLevelEffect(itype, 1, false);
        return true;
    }

    /// <summary>
    /// Refuses without changing anything when the key is unknown or fewer than icount spares exist;
    /// otherwise count may drop to exactly 0.
    /// </summary>
    public static bool SubGearEquip(int itype, int key, int icount)
    {
        if (!dicGearEquip[itype].ContainsKey(key)) return false;

        if (dicGearEquip[itype][key].count < icount) return false;

        dGear gear = dicGearEquip[itype][key];
        gear.count -= icount;
        return true;
    }

    public static int GetGearLastHaveId(int itype)
    {
        return dicGearLastHave[itype];
    }

    /// <summary>
    /// True when any gear in the category holds at least Const.gearComposePrice spare copies.
    /// </summary>
    public static bool IsGearComposable(int itype)
    {
        foreach (var gear in dicGearEquip[itype])
        {
            if (gear.Value.count >= Const.gearComposePrice) return true;
        }
        return false;
    }

    public static bool IsGearNewHave(int itype)
    {
        return dicGearNew[itype].Count > 0;
    }

    public static bool IsGearNew(int itype, int key)
    {
        return dicGearNew[itype].Contains(key);
    }

    public static bool RemoveGearNew(int itype, int key)
    {
        return dicGearNew[itype].Remove(key);
    }

    /// <summary>
    /// Sets an absolute level and hands only the difference to CalcGearLevelEffect, so leveling 3
    /// to 5 passes 2. The equipped gear's base abilities are refreshed only when bcalcstat is set
    /// and this key is the equipped one.
    /// </summary>
    public static void LvUpGearEquip(int itype, int key, int ilevel, bool bcalcstat)
    {
        dGear equip = dicGearEquip[itype][key];

        int add = ilevel - equip.level;
        equip.level = ilevel;

        CalcGearLevelEffect(itype, add, bcalcstat);
        if (bcalcstat && key == GetEquipedGear(itype)) CalcGearEquipEffect(itype);
    }

    /// <summary>
    /// Stores the array reference as given and does not refresh BuffMgr; the new extras reach stats
    /// on the next CalcGearEquipExtra call.
    /// </summary>
    public static void ChangeGearExtras(int itype, int key, int[] extras)
    {
        dicGearEquip[itype][key].extraEffects = extras;
    }

    /// <summary>
    /// Rebuilds the owned-per-rarity counters from scratch; the fresh arrays hold seven rarities,
    /// one row for the weapon category and three rows each for the armor and accessory categories.
    /// </summary>
    public static void LoadCurGearHave()
    {
        arrHaveWeapon = new int[7];
        arrHaveArmor = new int[3, 7];
        arrHaveAcc = new int[3, 7];
        // Assumes each category's keys run from 1 to Count without gaps; a missing key makes
        // GetGearEquip return null and the .have access throw.
        for (int i = 0; i < GetGearEquips(201).Count; i++)
        {
            if (GetGearEquip(201, i + 1).have)
                addHaveGear(201, GetGearEquip(201, i + 1).rarity);
        }
        for (int i = 0; i < GetGearEquips(211).Count; i++)
        {
            if (GetGearEquip(211, i + 1).have)
                addHaveGear(211, GetGearEquip(211, i + 1).rarity);
        }
        for (int i = 0; i < GetGearEquips(212).Count; i++)
        {
            if (GetGearEquip(212, i + 1).have)
                addHaveGear(212, GetGearEquip(212, i + 1).rarity);
        }
        for (int i = 0; i < GetGearEquips(213).Count; i++)
        {
            if (GetGearEquip(213, i + 1).have)
                addHaveGear(213, GetGearEquip(213, i + 1).rarity);
        }
        for (int i = 0; i < GetGearEquips(221).Count; i++)
        {
            if (GetGearEquip(221, i + 1).have)
                addHaveGear(221, GetGearEquip(221, i + 1).rarity);
        }
        for (int i = 0; i < GetGearEquips(222).Count; i++)
        {
            if (GetGearEquip(222, i + 1).have)
                addHaveGear(222, GetGearEquip(222, i + 1).rarity);
        }
        for (int i = 0; i < GetGearEquips(223).Count; i++)
        {
            if (GetGearEquip(223, i + 1).have)
                addHaveGear(223, GetGearEquip(223, i + 1).rarity);
        }
    }

    /// <summary>
    /// Bumps the owned counter for one category and rarity. Rarity is 1-based and must be 1 to 7 to
    /// fit the arrays built in LoadCurGearHave; an unknown type is ignored.
    /// </summary>
    public static void addHaveGear(int type, int rarity)
    {
        switch (type)
        {
            case 201:
                ++arrHaveWeapon[rarity - 1];
                break;
            case 211:
                ++arrHaveArmor[0, rarity - 1];
                break;
            case 212:
                ++arrHaveArmor[1, rarity - 1];
                break;
            case 213:
                ++arrHaveArmor[2, rarity - 1];
                break;
            case 221:
                ++arrHaveAcc[0, rarity - 1];
                break;
            case 222:
                ++arrHaveAcc[1, rarity - 1];
                break;
            case 223:
                ++arrHaveAcc[2, rarity - 1];
                break;
        }
    }

    #endregion

    #region Treasures

    /// <summary>
    /// Stores two parallel arrays: level thresholds in gearTreasurePropLvs and the matching success
    /// chances in gearTreasureProps, read together by GetGearTreasureProp.
    /// </summary>
    public static void LoadGearTreasureProps(nProps data)
    {
        gearTreasurePropLvs = data.lv;
        gearTreasureProps = data.props;
    }

    /// <summary>
    /// Adds definitions by id; a duplicate id keeps the first entry and ignores later ones.
    /// </summary>
    public static void LoadGearTreasures(dTreasure[] datas)
    {
        for (int i = 0; i < datas.Length; i++)
        {
            int id = datas[i].id;
            if (!dicGearTreasure.ContainsKey(id)) dicGearTreasure.Add(id, datas[i]);
        }
    }

    /// <summary>
    /// Applies saved state only to ids already defined, skipping unknown ids. Owned treasures get
    /// their saved level and their effect sent to BuffMgr; unowned ones are forced to level 0,
    /// which GetGearTreasureEffect would turn into 0.
    /// </summary>
    public static void LoadGearTreasuresPlay(nIdLvInfo[] playdatas)
    {
        for (int i = 0; i < playdatas.Length; i++)
        {
            int id = playdatas[i].sid;
            if (!dicGearTreasure.ContainsKey(id)) continue;

            dTreasure trs = dicGearTreasure[id];
            trs.have = playdatas[i].have;
            trs.count = playdatas[i].cnt;
            if (playdatas[i].have)
            {
                trs.level = playdatas[i].lv;
                BuffMgr.Instance.SetGearTreasure(trs.abilityType, GetGearTreasureEffect(trs.abilityValue, trs.abilityValueInc, trs.level), true);
            }
            else
            {
                trs.level = 0;
            }
        }
    }

    /// <summary>
    /// Unlike the bulk loader, this throws KeyNotFoundException for an unknown sid and always
    /// pushes the effect, even when have is false.
    /// </summary>
    public static void UpdateGearTreasurePlay(nIdLvInfo trsdata)
    {
        dTreasure trs = dicGearTreasure[trsdata.sid];
        trs.have = trsdata.have;
        trs.level = trsdata.lv;
        trs.count = trsdata.cnt;
        BuffMgr.Instance.SetGearTreasure(trs.abilityType, GetGearTreasureEffect(trs.abilityValue, trs.abilityValueInc, trs.level), true);
    }

    /// <summary>
    /// Sets level and count to the given absolute values and resends the treasure's effect for the
    /// new level.
    /// </summary>
    public static void UpdateGearTreasure(int key, int ilevel, int icount)
    {
        dTreasure trs = dicGearTreasure[key];
        trs.level = ilevel;
        trs.count = icount;
        BuffMgr.Instance.SetGearTreasure(trs.abilityType, GetGearTreasureEffect(trs.abilityValue, trs.abilityValueInc, trs.level), true);
    }

    public static Dictionary<int, dTreasure> GetGearTreasures()
    {
        return dicGearTreasure;
    }

    public static dTreasure GetGearTreasure(int key)
    {
        if (dicGearTreasure.ContainsKey(key))
            return dicGearTreasure[key];
        else
            return null;
    }

    /// <summary>
    /// Mirrors AddGearEquip: true only on first ownership, with the first copy consumed so count
    /// becomes icount-1, and repeat drops only add to count.
    /// </summary>
    public static bool AddGearTreasure(int key, int icount)
    {
        if (!dicGearTreasure.ContainsKey(key)) return false;
        if (dicGearTreasure[key].have)
        {
            dicGearTreasure[key].count += icount;
            return false;
        }

        dTreasure trs = dicGearTreasure[key];
        trs.have = true;
        trs.level = 1;
        trs.count = icount - 1;
        BuffMgr.Instance.SetGearTreasure(trs.abilityType, GetGearTreasureEffect(trs.abilityValue, trs.abilityValueInc, trs.level), true);

        return true;
    }

    /// <summary>
    /// Assumes treasure keys run from 1 to Count. Returns true only when every one has level equal
    /// to maxLv, and returns true for an empty dictionary.
    /// </summary>
    public static bool allTreasureMax()
    {
        dTreasure gearTreasure = new dTreasure();
        for (int i = 0; i < GetGearTreasures().Count; i++)
        {
            gearTreasure = GetGearTreasure(i + 1);
            if (gearTreasure.level != gearTreasure.maxLv)
            {
                return false;
            }
        }
        return true;
    }



    /// <summary>
    /// Spends one stored copy before rolling, so a failed roll still costs it. Returns false both
    /// when no copy is available and when the roll fails, and true only after raising the level by
    /// one.
    /// </summary>
    public static bool LvUpGearTreasure(int key)
    {
        if (!dicGearTreasure.ContainsKey(key)) return false;
        if (dicGearTreasure[key].count <= 0) return false;
        dicGearTreasure[key].count--;

        int prop = GetGearTreasureProp(dicGearTreasure[key].level);
        // Random.Range with int arguments excludes the upper bound, giving 0 to 999999, so prop is
        // a chance in millionths: prop 250000 succeeds when the roll is below 250000, about one
        // try in four.
        if (Random.Range(0, 1000000) >= prop) return false;

        dicGearTreasure[key].level++;
        return true;
    }

    /// <summary>
    /// Level 0 or below yields 0; otherwise base plus inc per level above 1: base 100, inc 20,
    /// level 3 gives 2*20+100 = 140.
    /// </summary>
    public static long GetGearTreasureEffect(long ibase, long iinc, int ilevel)
    {
        if (ilevel <= 0) return 0;

        ilevel -= 1;
        long hem = ilevel * iinc + ibase;
        return hem;
    }

    /// <summary>
    /// Picks the chance of the band containing ilevel. With thresholds {1,10,20}: level 5 stops at
    /// i=1 and returns props[0], level 15 returns props[1], and level 25 passes the top check and
    /// returns props[2]. Levels below thresholds[1] all get props[0].
    /// </summary>
    public static int GetGearTreasureProp(int ilevel)
    {
        int maxidx = gearTreasurePropLvs.Length - 1;
        if (ilevel >= gearTreasurePropLvs[maxidx]) return gearTreasureProps[maxidx];

        for (int i = 1; i <= maxidx; i++)
        {
            if (ilevel < gearTreasurePropLvs[i]) return gearTreasureProps[i - 1];
        }
        // Reached only when the threshold array has a single entry and ilevel is below it, since
        // the loop then never runs.
        return 0;
    }
    #endregion

    #region Skills

    /// <summary>
    /// Keeps the awakening table, indexed by awaken-1 for limits, and the ascending total-level
    /// tier table used by CalcSkillLevelEffect and GetSkillTotalLevels.
    /// </summary>
    public static void LoadSkillGeneral(dAwaken[] awakendatas, dTotalLvValue[] lveffects)
    {
        skillAwakens = awakendatas;
        skillLvEffects = lveffects;
    }

    /// <summary>
    /// Unlike the treasure and pet loaders, a repeated id replaces the stored definition, so the
    /// last entry wins.
    /// </summary>
    public static void LoadSkills(dSkillPassive[] passives, dSkillActive[] actives)
    {
        for (int i = 0; i < passives.Length; i++)
        {
            int id = passives[i].id;
            if (dicSkillPassive.ContainsKey(id))
                dicSkillPassive[id] = passives[i];
            else
                dicSkillPassive.Add(id, passives[i]);
        }

        for (int i = 0; i < actives.Length; i++)
        {
            int id = actives[i].id;
            if (dicSkillActive.ContainsKey(id))
                dicSkillActive[id] = actives[i];
            else
                dicSkillActive.Add(id, actives[i]);
        }
    }

    /// <summary>
    /// Skills not yet unlocked by the player's level keep their defaults and add nothing to the
    /// total. Passive levels are pushed into BuffMgr as stats; active levels and awakenings are
    /// only stored, and both kinds feed the shared level total.
    /// </summary>
    public static void LoadSkillsPlay(nIdLvInfo[] playpassives, nIdLvInfo[] playactives)
    {
        int totalLv = 0;

        for (int i = 0; i < playpassives.Length; i++)
        {
            int id = playpassives[i].sid;
            if (dicSkillPassive.ContainsKey(id) && PlayData.playerLv >= dicSkillPassive[id].openLv)
            {
                dicSkillPassive[id].level = playpassives[i].lv;
                totalLv += playpassives[i].lv;

                // Passive value is base plus inc per level above 1: base 50, inc 5, level 4 gives
                // 50+5*3 = 65.
                long statval = dicSkillPassive[id].abilityValue + dicSkillPassive[id].abilityValueInc * (dicSkillPassive[id].level - 1);
                BuffMgr.Instance.ChangePassiveStat(dicSkillPassive[id].abilityType, statval, false);
            }
        }

        for (int i = 0; i < playactives.Length; i++)
        {
            int id = playactives[i].sid;
            if (dicSkillActive.ContainsKey(id) && PlayData.playerLv >= dicSkillActive[id].openLv)
            {
                dicSkillActive[id].level = playactives[i].lv;
                dicSkillActive[id].awaken = playactives[i].awaken;
                totalLv += playactives[i].lv;
            }
        }

        // Adds the sum to the running skillLv rather than replacing it, so the tier lookup sees
        // whatever skillLv held before plus this load.
        CalcSkillLevelEffect(totalLv);
    }

    /// <summary>
    /// Unlocks every skill whose open level the player has reached and that is still at level 0,
    /// setting level 1 and, for actives, awakening 1. Skills already leveled are left alone.
    /// </summary>
    private static void CheckSkillsOpen()
    {
        foreach (KeyValuePair<int, dSkillPassive> pikvp in dicSkillPassive)
        {
            if (pikvp.Value.level > 0) continue;
            if (PlayData.playerLv < pikvp.Value.openLv) continue;
            pikvp.Value.level = 1;
        }

        foreach (KeyValuePair<int, dSkillActive> piVar in dicSkillActive)
        {
            if (piVar.Value.level > 0) continue;
            if (PlayData.playerLv < piVar.Value.openLv) continue;
            piVar.Value.level = 1;
            piVar.Value.awaken = 1;
        }

    }

    public static dAwaken[] GetSkillAwakens()
    {
        return skillAwakens;
    }

    /// <summary>
    /// For 252 returns the passive's fixed maxLv; any other itype is treated as active, whose cap
    /// comes from its awakening row at awaken-1, clamped into the table, so awaken 1 reads row 0.
    /// </summary>
    public static int GetSkillMaxLv(int itype, int key)
    {
        if (itype == 252)
        {
            return dicSkillPassive[key].maxLv;
        }
        else
        {
            int awaken = dicSkillActive[key].awaken - 1;
            if (awaken >= skillAwakens.Length) awaken = skillAwakens.Length - 1;
            else if (awaken < 0) awaken = 0;
            return skillAwakens[awaken].maxLv;
        }
    }

    /// <summary>
    /// Reads the row at awaken itself, one past the row GetSkillMaxLv uses, giving the next
    /// awakening step; at or past the table end it stays on the last row. Non-251 types return
    /// null.
    /// </summary>
    public static dAwaken GetSkillAwakenNext(int itype, int key)
    {
        if (itype != 251) return null;

        int awaken = dicSkillActive[key].awaken;
        if (awaken >= skillAwakens.Length) awaken = skillAwakens.Length - 1;
        else if (awaken < 0) awaken = 0;
        return skillAwakens[awaken];
    }

    /// <summary>
    /// Lists the gear keys needed for the next awakening: same rarity as the skill, grade awaken+1,
    /// from categories 212, 211 and 213 in that order. A -1 entry means no gear matches.
    /// </summary>
    public static int[] GetSkillAwakenNeeds(int itype, int key)
    {
        if (itype != 251) return null;
        int[] needs = new int[3];
        int rarity = dicSkillActive[key].rarity;
        int grade = dicSkillActive[key].awaken + 1;
        needs[0] = GetGearEquipByGrade(212, rarity, grade);
        needs[1] = GetGearEquipByGrade(211, rarity, grade);
        needs[2] = GetGearEquipByGrade(213, rarity, grade);
        return needs;
    }

    /// <summary>
    /// Adds iaddlv to skillLv and reports whether the total reached a new tier. Scanning from the
    /// top tier down finds the highest threshold at or below each total: thresholds {10,30,60},
    /// skillLv 25 plus 10 gives newval 35, newidx 1 and orgidx 0, so true is returned.
    /// </summary>
    private static bool CalcSkillLevelEffect(int iaddlv)
    {
        int orgval = skillLv;
        skillLv += iaddlv;
        int newval = skillLv;

        int orgidx = -1;
        int newidx = -1;
        for (int i = skillLvEffects.Length - 1; i >= 0; i--)
        {
            if (newidx < 0 && newval >= skillLvEffects[i].totalLv)
            {
                newidx = i;
            }
            if (orgidx < 0 && orgval >= skillLvEffects[i].totalLv)
            {
                orgidx = i;
                break;
            }
        }

        // newidx stays -1 if the total is below the first tier, so no tier value applies.
        BuffMgr.Instance.SetSkillLv(newidx >= 0 ? skillLvEffects[newidx].value : 0);

        // Returns true only when the new total sits in a different, existing tier from the old
        // one; BuffMgr has already been updated either way.
        if (newidx != orgidx && newidx >= 0) return true;
        else return false;
    }

    /// <summary>
    /// Returns {total, 1-based tier, tier value, next tier threshold}; at the top tier the last
    /// slot repeats the current threshold, and below the first tier slots 1 to 3 stay 0.
    /// </summary>
    public static int[] GetSkillTotalLevels()
    {
        int[] arrdata = new int[4];
        arrdata[0] = skillLv;

        for (int i = skillLvEffects.Length - 1; i >= 0; i--)
        {
            if (arrdata[0] >= skillLvEffects[i].totalLv)
            {
                arrdata[1] = i + 1;
                arrdata[2] = skillLvEffects[i].value;
                if (i < skillLvEffects.Length - 1) arrdata[3] = skillLvEffects[i + 1].totalLv;
                else arrdata[3] = skillLvEffects[i].totalLv;
                break;
            }
        }

        return arrdata;
    }

    public static Dictionary<int, dSkillPassive> GetSkillPassives()
    {
        return dicSkillPassive;
    }

    public static Dictionary<int, dSkillActive> GetSkillActives()
    {
        return dicSkillActive;
    }

    public static dSkillPassive GetSkillPassive(int key)
    {
        if (dicSkillPassive.ContainsKey(key))
            return dicSkillPassive[key];
        else
            return null;
    }

    public static dSkillActive GetSkillActive(int key)
    {
        if (dicSkillActive.ContainsKey(key))
            return dicSkillActive[key];
        else
            return null;
    }

    public static int GetSkillRarity(int itype, int key)
    {
        if (itype == 251 && dicSkillActive.ContainsKey(key))
            return dicSkillActive[key].rarity;
        else if (itype == 252 && dicSkillPassive.ContainsKey(key))
            return dicSkillPassive[key].rarity;
        else
            return 0;
    }

    /// <summary>
    /// Cooldown shrinks by each awakening row from 1 up to awaken-1, in millionths: awaken 3 with
    /// decreases 100000 and 150000 gives fcut 0.25, so a 20 second base becomes 15. An unknown key
    /// returns 99.
    /// </summary>
    public static float GetSkillCool(int key)
    {
        if (!dicSkillActive.ContainsKey(key)) return 99f;
        float fcut = 0;
        int iawaken = dicSkillActive[key].awaken;

        for (int i = 1; i < iawaken; i++)
        {
            fcut += skillAwakens[i].coolTimeDec / 1000000f;
        }

        float ratio = 1 - fcut;
        // If the summed cuts reach 100% or more, the ratio is held at 10% of the base instead of
        // dropping to zero or below.
        if (ratio <= 0) ratio = 0.1f;

        ratio *= dicSkillActive[key].coolTime;
        return ratio;
    }

    /// <summary>
    /// Same calculation for a caller-supplied awakening level instead of the stored one.
    /// </summary>
    public static float GetSkillCool(int key, int iawaken)
    {
        if (!dicSkillActive.ContainsKey(key)) return 99f;
        float fcut = 0;

        for (int i = 1; i < iawaken; i++)
        {
            fcut += skillAwakens[i].coolTimeDec / 1000000f;
        }

        float ratio = 1 - fcut;
        if (ratio <= 0) ratio = 0.1f;

        ratio *= dicSkillActive[key].coolTime;
        return ratio;
    }

    /// <summary>
    /// The level difference is added to the skill total before the new level is stored, because the
    /// delta is computed from the old level. Any itype other than 251 is treated as passive, whose
    /// stat is then resent with the flag set to true.
    /// </summary>
    public static void LvUpSkill(int itype, int key, int ilevel)
    {
        if (itype == 251)
        {
            if (!dicSkillActive.ContainsKey(key)) return;
            CalcSkillLevelEffect(ilevel - dicSkillActive[key].level);
            dicSkillActive[key].level = ilevel;
        }
        else
        {
            if (!dicSkillPassive.ContainsKey(key)) return;
            CalcSkillLevelEffect(ilevel - dicSkillPassive[key].level);
            dicSkillPassive[key].level = ilevel;

            long statval = dicSkillPassive[key].abilityValue + dicSkillPassive[key].abilityValueInc * (dicSkillPassive[key].level - 1);
            BuffMgr.Instance.ChangePassiveStat(dicSkillPassive[key].abilityType, statval, true);
        }
    }

    /// <summary>
    /// Only stores the awakening; the cooldown and cap changes are picked up by later calls to
    /// GetSkillCool and GetSkillMaxLv.
    /// </summary>
    public static void AwakenSkill(int itype, int key, int iawaken)
    {
        if (itype != 251) return;
        if (!dicSkillActive.ContainsKey(key)) return;

        dicSkillActive[key].awaken = iawaken;
    }

    public static void ChangeSkillPreset(int presetindex)
    {
        PlayData.usePreset = presetindex;
    }

    /// <summary>
    /// Writes the slot directly with no bounds or id check.
    /// </summary>
    public static void EditSkillPreset(int presetindex, int islotindex, int iskillid)
    {
        PlayData.skillPresets[presetindex][islotindex] = iskillid;
    }

    #endregion

    #region Pets

    /// <summary>
    /// Pet counterpart of LoadSkillGeneral: awakening rows and total-level tiers used by
    /// CalcPetLevelEffect and GetPetTotalLevels.
    /// </summary>
    public static void LoadPetGeneral(dAwaken[] awakendatas, dTotalLvValue[] lveffects)
    {
        petAwakens = awakendatas;
        petLvEffects = lveffects;
    }

    public static void LoadPets(dPet[] pets)
    {
        for (int i = 0; i < pets.Length; i++)
        {
            int id = pets[i].id;
            if (!dicPet.ContainsKey(id)) dicPet.Add(id, pets[i]);
        }
    }

    /// <summary>
    /// Copies saved state onto defined pets, sums levels of owned pets only, then applies the tier
    /// bonus and the stats of the active preset, so LoadPetGeneral and the presets must be ready
    /// first.
    /// </summary>
    public static void LoadPetsPlay(nIdLvInfo[] playpets)
    {
        int totalLv = 0;

        for (int i = 0; i < playpets.Length; i++)
        {
            int id = playpets[i].sid;
            if (!dicPet.ContainsKey(id)) continue;

            dPet pet = dicPet[id];
            pet.have = playpets[i].have;
            pet.awaken = playpets[i].awaken;
            pet.level = playpets[i].lv;
            pet.count = playpets[i].cnt;
            if (pet.have) totalLv += pet.level;

            // Extras are taken from save data only for pets that can awaken beyond 1, matching the
            // arrays AddPet creates.
            if (pet.maxAwaken > 1) pet.extraEffects = playpets[i].extras;
        }

        CalcPetLevelEffect(totalLv, false);
        CalcPetEquipExtra(PlayData.usePetPreset);
    }

    /// <summary>
    /// Spare counts update for every known pet, but level, awakening and extras change only for
    /// owned ones. Only pets that turn owned in this update add their level to the total; level
    /// changes on already-owned pets are stored without a tier update.
    /// </summary>
    public static void UpdatePetsPlay(nIdLvInfo[] datas)
    {
        int totalLv = 0;

        for (int i = 0; i < datas.Length; i++)
        {
            int id = datas[i].sid;
            if (!dicPet.ContainsKey(id)) continue;

            dPet pet = dicPet[id];
            pet.count = datas[i].cnt;
            if (datas[i].have)
            {
                if (!pet.have)
                {
                    pet.have = true;
                    totalLv += datas[i].lv;
                }

                pet.awaken = datas[i].awaken;
                pet.level = datas[i].lv;

                if (pet.maxAwaken > 1) pet.extraEffects = datas[i].extras;
            }
        }

        CalcPetLevelEffect(totalLv, false);
    }

    public static dAwaken[] GetPetAwakens()
    {
        return petAwakens;
    }

    /// <summary>
    /// Cap comes from the awakening row at awaken-1, clamped into the table, so awaken 1 reads row
    /// 0.
    /// </summary>
    public static int GetPetMaxLv(int key)
    {
        int awaken = dicPet[key].awaken - 1;
        if (awaken >= petAwakens.Length)
            awaken = petAwakens.Length - 1;
        else if (awaken < 0)
            awaken = 0;
        return petAwakens[awaken].maxLv;
    }

    /// <summary>
    /// Reads one row past GetPetMaxLv's, clamped to the last row, to show the next awakening step.
    /// </summary>
    public static dAwaken GetPetAwakenNext(int key)
    {
        int awaken = dicPet[key].awaken;
        if (awaken >= petAwakens.Length)
            awaken = petAwakens.Length - 1;
        else if (awaken < 0)
            awaken = 0;
        return petAwakens[awaken];
    }

    /// <summary>
    /// Same tier scan as CalcSkillLevelEffect over petLv and petLvEffects, but BuffMgr is told only
    /// when the tier changes into an existing one; otherwise nothing is sent.
    /// </summary>
    private static bool CalcPetLevelEffect(int iaddlv, bool brecalc)
    {
        int orgval = petLv;
        petLv += iaddlv;
        int newval = petLv;

        int orgidx = -1;
        int newidx = -1;
        for (int i = petLvEffects.Length - 1; i >= 0; i--)
        {
            if (newidx < 0 && newval >= petLvEffects[i].totalLv)
            {
                newidx = i;
            }
            if (orgidx < 0 && orgval >= petLvEffects[i].totalLv)
            {
                orgidx = i;
                break;
            }
        }

        if (newidx != orgidx && newidx >= 0)
        {
            BuffMgr.Instance.SetPetLv(petLvEffects[newidx].value, brecalc);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Returns {total, 1-based tier, tier value, next tier threshold}, with the threshold repeated
    /// at the top tier and zeros below the first tier.
    /// </summary>
    public static int[] GetPetTotalLevels()
    {
        int[] arrdata = new int[4];
        arrdata[0] = petLv;

        for (int i = petLvEffects.Length - 1; i >= 0; i--)
        {
            if (arrdata[0] >= petLvEffects[i].totalLv)
            {
                arrdata[1] = i + 1;
                arrdata[2] = petLvEffects[i].value;
                if (i < petLvEffects.Length - 1) arrdata[3] = petLvEffects[i + 1].totalLv;
                else arrdata[3] = petLvEffects[i].totalLv;
                break;
            }
        }

        return arrdata;
    }

    /// <summary>
    /// Sends one preset slot's three base abilities, each base plus inc per level above 1 (base
    /// 100, inc 10, level 5 gives 140). A negative key marks an empty slot and clears all three.
    /// </summary>
    private static void CalcPetEffect(int presetindex, int slotindex, bool brecalc)
    {
        int key = PlayData.petPresets[presetindex][slotindex];
        if (key < 0)
        {
            BuffMgr.Instance.SetPetEquip(slotindex, eEffectType.None, 0, eEffectType.None, 0, eEffectType.None, 0, brecalc);
        }
        else
        {
            dPet pet = dicPet[key];
            int lvstack = pet.level - 1;
            BuffMgr.Instance.SetPetEquip(slotindex, pet.abilityType1, (lvstack * pet.abilityValueInc1) + pet.abilityValue1, pet.abilityType2, (lvstack * pet.abilityValueInc2) + pet.abilityValue2, pet.abilityType3, (lvstack * pet.abilityValueInc3) + pet.abilityValue3, brecalc);
        }
    }

    /// <summary>
    /// Sends one slot's extras at indices 0 to 2 plus a bonus option at index 3. Empty slots and
    /// pets not awakened past 1 or without extras clear all four, passing brecalc only on the index
    /// 3 call.
    /// </summary>
    public static void CalcPetExtra(int presetindex, int slotindex, bool brecalc)
    {
        int key = PlayData.petPresets[presetindex][slotindex];
        if (key < 0)
        {
            BuffMgr.Instance.SetPetExtra(slotindex, 2, eEffectType.None, 0, false);
            BuffMgr.Instance.SetPetExtra(slotindex, 1, eEffectType.None, 0, false);
            BuffMgr.Instance.SetPetExtra(slotindex, 0, eEffectType.None, 0, false);
            BuffMgr.Instance.SetPetExtra(slotindex, 3, eEffectType.None, 0, brecalc);
        }
        else
        {
            dPet pet = dicPet[key];
            if (pet.awaken <= 1 || pet.extraEffects == null)
            {
                BuffMgr.Instance.SetPetExtra(slotindex, 2, eEffectType.None, 0, false);
                BuffMgr.Instance.SetPetExtra(slotindex, 1, eEffectType.None, 0, false);
                BuffMgr.Instance.SetPetExtra(slotindex, 0, eEffectType.None, 0, false);
                BuffMgr.Instance.SetPetExtra(slotindex, 3, eEffectType.None, 0, brecalc);
            }
            else
            {
                // The option stays on only if every extra slot is rolled and each has rarity 6 or
                // higher; any empty slot or lower rarity turns it off.
                bool specialOption = true;
                int[] extras = pet.extraEffects;
                for (int idx = extras.Length - 1; idx >= 0; idx--)
                {
                    if (extras[idx] < 0)
                    {
                        BuffMgr.Instance.SetPetExtra(slotindex, idx, eEffectType.None, 0, false);
                        specialOption = false;
                    }
                    else
                    {
                        dExtraAbility ext = GetExtraAbility(extras[idx]);
                        BuffMgr.Instance.SetPetExtra(slotindex, idx, ext.abilityType, ext.abilityValue, false);
                        if (ext.rarity < 6) specialOption = false;
                    }
                }

                // The option goes at index extras.Length, which is 3 for the arrays AddPet
                // creates, the same index the clearing branches use; this is the only call in the
                // branch that passes brecalc.
                if (specialOption)
                    BuffMgr.Instance.SetPetExtra(slotindex, extras.Length, pet.abilityTypeOption, pet.abilityValueOption, brecalc);
                else
                    BuffMgr.Instance.SetPetExtra(slotindex, extras.Length, eEffectType.None, 0, brecalc);
            }
        }
    }

    /// <summary>
    /// Refreshes all three slots of a preset, base abilities first and extras second, with only the
    /// last call of each group passing true.
    /// </summary>
    public static void CalcPetEquipExtra(int presetindex)
    {
        CalcPetEffect(presetindex, 0, false);
        CalcPetEffect(presetindex, 1, false);
        CalcPetEffect(presetindex, 2, true);

        CalcPetExtra(presetindex, 0, false);
        CalcPetExtra(presetindex, 1, false);
        CalcPetExtra(presetindex, 2, true);
    }

    public static Dictionary<int, dPet> GetPets()
    {
        return dicPet;
    }

    public static dPet GetPet(int key)
    {
        if (dicPet.ContainsKey(key))
            return dicPet[key];
        else
            return null;
    }

    public static int GetPetSpiritCount(int key)
    {
        if (dicPet.ContainsKey(key))
            return dicPet[key].count;
        else
            return 0;
    }

    public static int GetPetRarity(int key)
    {
        if (dicPet.ContainsKey(key))
            return dicPet[key].rarity;
        else
            return 0;
    }

    /// <summary>
    /// First acquisition only: returns false for an unknown or already-owned pet without changing
    /// anything. Spare spirit count is left untouched here; AddPetSpirit handles it.
    /// </summary>
    public static bool AddPet(int key)
    {
        if (!dicPet.ContainsKey(key)) return false;
        if (dicPet[key].have)
        {
            return false;
        }

        dPet pet = dicPet[key];
        pet.have = true;
        pet.level = 1;
        pet.awaken = 1;
        // As with gear, only pets that can awaken beyond 1 get an extras array, starting with
        // three -1 entries meaning empty.
        if (pet.maxAwaken > 1)
            pet.extraEffects = new int[] { -1, -1, -1 };
        petNew.Add(key);

        // Adds 1 to the pet total because the new pet starts at level 1.
        CalcPetLevelEffect(1, false);
        PetMgr.SSetBadge();

        return true;
    }

    public static bool AddPetSpirit(int key, int icount)
    {
        if (!dicPet.ContainsKey(key)) return false;
        dicPet[key].count += icount;
        return true;

    }

    public static bool SubPetSpirit(int key, int icount)
    {
        if (!dicPet.ContainsKey(key)) return false;
        if (dicPet[key].count < icount) return false;

        dPet pet = dicPet[key];
        pet.count -= icount;
        return true;
    }

    /// <summary>
    /// Checks whether any pet of an allowed rarity has at least Const.petSpiritComposePrice
    /// spirits. The flag table is indexed by rarity, with index 0 always false and 1 to 7 taken
    /// from Normal to Myth; a rarity outside 0 to 7 would throw.
    /// </summary>
    public static bool IsPetSpiritComposable(fRangeRarity rarities)
    {
        if (rarities == fRangeRarity.None) return false;
        bool[] validrarity = new bool[] { false,
            rarities.HasFlag(fRangeRarity.Normal),
            rarities.HasFlag(fRangeRarity.Rare),
            rarities.HasFlag(fRangeRarity.Epic),
            rarities.HasFlag(fRangeRarity.Unique),
            rarities.HasFlag(fRangeRarity.Hero),
            rarities.HasFlag(fRangeRarity.Legend),
            rarities.HasFlag(fRangeRarity.Myth) };

        foreach (var pet in dicPet)
        {
            if (!validrarity[pet.Value.rarity]) continue;
            if (pet.Value.count >= Const.petSpiritComposePrice) return true;
        }
        return false;
    }

    /// <summary>
    /// Returns the slot index of key in the active pet preset, or -1 when it is not equipped there.
    /// </summary>
    public static int GetPetSlot(int key)
    {
        int[] cur = PlayData.petPresets[PlayData.usePetPreset];
        for (int i = 0; i < cur.Length; i++)
        {
            if (key == cur[i]) return i;
        }
        return -1;
    }

    public static bool IsPetNewHave()
    {
        return petNew.Count > 0;
    }

    public static bool IsPetNew(int key)
    {
        return petNew.Contains(key);
    }

    public static bool RemovePetNew(int key)
    {
        return petNew.Remove(key);
    }

    /// <summary>
    /// Sets an absolute level and passes the difference to the tier total; the equipped slot's base
    /// abilities are resent only when bcalcstat is set and GetEquipedPetIndex returns zero or more.
    /// </summary>
    public static void LvUpPet(int key, int ilevel, bool bcalcstat)
    {
        dPet pet = dicPet[key];

        int add = ilevel - pet.level;
        pet.level = ilevel;

        int index = GetEquipedPetIndex(key);
        CalcPetLevelEffect(add, bcalcstat);
        if (bcalcstat && index >= 0) CalcPetEffect(PlayData.usePetPreset, index, true);
    }

    /// <summary>
    /// Sets awakening and spirit count to absolute values; the count is not reduced here, so the
    /// caller supplies the remaining total.
    /// </summary>
    public static void AwakenPet(int key, int iawaken, int ispritcnt)
    {
        if (!dicPet.ContainsKey(key)) return;
        dicPet[key].awaken = iawaken;
        dicPet[key].count = ispritcnt;
    }

    /// <summary>
    /// Stores the array reference without refreshing BuffMgr; CalcPetExtra reads it on its next
    /// call.
    /// </summary>
    public static void ChangePetExtras(int key, int[] extras)
    {
        dicPet[key].extraEffects = extras;
    }

    #endregion
}
