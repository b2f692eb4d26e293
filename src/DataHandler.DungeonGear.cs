/*
 * Keeps the client-side copy of dungeon tables, the player's dungeon progress, awaken presets and
 * rewards, guardians, relics, extra abilities and gear in shared static fields of DataHandler.
 * Load methods take server or table data and either replace a field or merge entries into a
 * dictionary keyed by type or id. Get methods mostly index those fields without checks, so the
 * matching Load must have run first. Several loads push derived values into BuffMgr. Gear is
 * loaded in two steps: LoadGearEquips indexes the tables, then LoadGearEquipsPlay writes player
 * state onto those entries and applies level effects, and UpdateGearEquipsPlay adds later changes
 * for one gear type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TorbeLor;

public static partial class DataHandler
{
    #region Char Level Point

    /// <summary>
    /// Stores the new level for one character level point and hands nextStat to BuffMgr for that
    /// point's abilityType, so the buff follows the level the server reports.
    /// </summary>
    public static void LvUpCharPointServer(int key, int ilevel, int iprice, int nextStat)
    {
        // An unknown key returns before anything changes, so neither the level nor the buff is
        // touched.
        if (!dicCharLvPoint.ContainsKey(key)) return;

        dicCharLvPoint[key].level = ilevel;
        BuffMgr.Instance.ChangeCharLvPoint(dicCharLvPoint[key].abilityType, nextStat, true);
    }

    /// <summary>
    /// Sets every level point back to 1. Unlike LvUpCharPointServer it makes no BuffMgr call, so
    /// buff values from earlier level-ups are not reverted here.
    /// </summary>
    public static void AllResetLvPoint()
    {
        // Only the level field of each entry is assigned. No keys are added or removed, so the
        // dictionary's contents stay the same while it is enumerated.
        foreach (KeyValuePair<int, dCharStat> pair in dicCharLvPoint)
        {
            dicCharLvPoint[pair.Key].level = 1;
        }
    }

    #endregion

    #region Dungeon info

    /// <summary>
    /// Each LoadDungeonInfo* call replaces the stored table for one dungeon kind outright.
    /// GetDungeonTypeInfo reads these fields back by kind.
    /// </summary>
    public static void LoadDungeonInfoGold(dDungeonInfo datas)
    {
        sysDgGold = datas;
    }

    public static void LoadDungeonInfoReinStone(dDungeonInfo datas)
    {
        sysDgReinStone = datas;
    }

    public static void LoadDungeonInfoPet(dDungeonInfo datas)
    {
        sysDgPet = datas;
    }

    public static void LoadDungeonInfoAwakenStone(dDungeonInfo datas)
    {
        sysDgAwakenStone = datas;
    }

    public static void LoadDungeonInfoAwaken(dDungeonInfo datas)
    {
        sysDgAwaken = datas;
    }

    /// <summary>
    /// The guardian dungeon is the only kind that stores an array. GetDungeonTypeInfo picks one
    /// element from it using the current guardian id.
    /// </summary>
    public static void LoadDungeonInfoGuardian(dDungeonInfo[] datas)
    {
        sysDgGuardian = datas;
    }

    public static void LoadDungeonInfoRelic(dDungeonInfo datas)
    {
        sysDgRelic = datas;
    }

    /// <summary>
    /// Rebuilds sysGuardian from scratch on every call, so guardian types missing from datas
    /// disappear.
    /// </summary>
    public static void LoadSysGuardian(dSysGuardian[] datas)
    {
        sysGuardian = new Dictionary<int, dSysGuardian>();

        for (int i = 0; i < datas.Length; i++)
        {
            // When the same guardianType appears twice, the later row replaces the earlier one.
            if (sysGuardian.ContainsKey(datas[i].guardianType))
            {
                sysGuardian[datas[i].guardianType] = datas[i];
            }
            else
            {
                sysGuardian.Add(datas[i].guardianType, datas[i]);
            }
        }
    }

    /// <summary>
    /// Returns the shared dictionary itself, so changes made by a caller change DataHandler's
    /// state.
    /// </summary>
    public static Dictionary<int, dSysGuardian> GetSysGuardians()
    {
        return sysGuardian;
    }

    /// <summary>
    /// Indexes without a check, so a type that was not loaded throws KeyNotFoundException.
    /// </summary>
    public static dSysGuardian GetSysGuardian(int type)
    {
        return sysGuardian[type];
    }

    /// <summary>
    /// 던전 정보
    /// </summary>
    public static dDungeonInfo GetDungeonTypeInfo(DungeonMgr.DungeonKind type)
    {
        // Guardian dungeon ids are 1-based and index sysDgGuardian at id-1. The id is read when the
        // type argument is the guardian dungeon.
        int igdType = type == DungeonMgr.DungeonKind.GuardianDG ?
            GuardianMgr.GetGuardianId() :
            0;

        // Each kind maps to the field filled by its LoadDungeonInfo* method.
        switch (type)
        {
            case DungeonMgr.DungeonKind.GoldDG: return sysDgGold;
            case DungeonMgr.DungeonKind.EnhanceStoneDG: return sysDgReinStone;
            case DungeonMgr.DungeonKind.PetDG: return sysDgPet;
            case DungeonMgr.DungeonKind.AwakenStoneDG: return sysDgAwakenStone;
            case DungeonMgr.DungeonKind.AwakenDG: return sysDgAwaken;
            // A guardian id of 3 returns sysDgGuardian[2]. An id of 0 would index -1 and throw.
            case DungeonMgr.DungeonKind.GuardianDG: return sysDgGuardian[igdType - 1];
            case DungeonMgr.DungeonKind.relicDG: return sysDgRelic;
        }

        // Kinds not listed in the switch return null.
        return null;
    }

    public static dDungeonInfo[] GetSysDungeonGuardians()
    {
        return sysDgGuardian;
    }

    #endregion

    #region Play dungeon info

    /// <summary>
    /// Returns the ticket count from the player's progress record for the given kind.
    /// </summary>
    public static int GetDungeonTicketCount(DungeonMgr.DungeonKind type)
    {
        switch (type)
        {
            case DungeonMgr.DungeonKind.GoldDG: return PlayDgGold.ticket;
            case DungeonMgr.DungeonKind.EnhanceStoneDG: return PlayDgReinStone.ticket;
            case DungeonMgr.DungeonKind.PetDG: return PlayDgPet.ticket;
            case DungeonMgr.DungeonKind.AwakenStoneDG: return PlayDgAwakenStone.ticket;
            case DungeonMgr.DungeonKind.AwakenDG: return PlayDgAwaken.ticket;
            case DungeonMgr.DungeonKind.relicDG: return PlayDgRelic.ticket;
        }

        // GuardianDG and any other kind not listed return 0 tickets.
        return 0;
    }

    public static void LoadPlayerDungeonInfoGold(cPlayerDungeonInfo data)
    {
        PlayDgGold = data;
    }

    public static void LoadPlayerDungeonInfoReinStone(cPlayerDungeonInfo data)
    {
        PlayDgReinStone = data;
    }

    public static void LoadPlayerDungeonInfoPet(cPlayerDungeonInfo data)
    {
        PlayDgPet = data;
    }

    public static void LoadPlayerDungeonInfoAwakenStone(cPlayerDungeonInfo data)
    {
        PlayDgAwakenStone = data;
    }

    /// <summary>
    /// Besides storing the record, this also applies the awaken dungeon's stat bonus for the stages
    /// already cleared.
    /// </summary>
    public static void LoadPlayerDungeonInfoAwaken(cPlayerDungeonInfo data)
    {
        PlayDgAwaken = data;
        // lv is the next stage to play, so lv - 1 stages are cleared. For example, lv 4 passes 3
        // to BuffMgr. At lv 1 nothing is cleared and no call is made.
        if(data.lv != 1)
            BuffMgr.Instance.ChangeAwakenDungeonStat(data.lv - 1);
    }

    /// <summary>
    /// Merges entries keyed by sid instead of replacing the dictionary, so guardians missing from
    /// data keep their previous records.
    /// </summary>
    public static void LoadPlayerDungeonInfoGuardian(cPlayerDungeonInfo[] data)
    {
        // The dictionary is created on first use, so this can run before any other guardian
        // progress call.
        if (PlayDgGuardian == null)
        {
            PlayDgGuardian = new Dictionary<int, cPlayerDungeonInfo>();
        }

        for (int i = 0; i < data.Length; i++)
        {
            if (PlayDgGuardian.ContainsKey(data[i].sid))
            {
                PlayDgGuardian[data[i].sid] = data[i];
            }
            else
            {
                PlayDgGuardian.Add(data[i].sid, data[i]);
            }
        }
    }

    public static void LoadPlayerDungeonInfoRelic(cPlayerDungeonInfo data)
    {
        PlayDgRelic = data;
    }

    /// <summary>
    /// Looks up guardian progress by sid. A sid that was never loaded throws.
    /// </summary>
    public static cPlayerDungeonInfo GetPlayerDungeonInfo(int i)
    {
        return PlayDgGuardian[i];
    }

    /// <summary>
    /// guardian is read only for GuardianDG, where it is the sid key into PlayDgGuardian. The
    /// default 0 must exist as a key or the lookup throws.
    /// </summary>
    public static cPlayerDungeonInfo GetPlayerDungeonInfoKind(DungeonMgr.DungeonKind kind, int guardian = 0)
    {
        switch (kind)
        {
            case DungeonMgr.DungeonKind.GoldDG: return PlayDgGold;
            case DungeonMgr.DungeonKind.EnhanceStoneDG: return PlayDgReinStone;
            case DungeonMgr.DungeonKind.PetDG: return PlayDgPet;
            case DungeonMgr.DungeonKind.AwakenStoneDG: return PlayDgAwakenStone;
            case DungeonMgr.DungeonKind.AwakenDG: return PlayDgAwaken;
            case DungeonMgr.DungeonKind.GuardianDG: return PlayDgGuardian[guardian];
            case DungeonMgr.DungeonKind.relicDG: return PlayDgRelic;
        }

        return null;
    }

    /// <summary>
    /// Returns the shared dictionary, not a copy.
    /// </summary>
    public static Dictionary<int, cPlayerDungeonInfo> GetPlayDungeonGuardians()
    {
        return PlayDgGuardian;
    }

    /// <summary>
    /// Reports cleared stages as lv - 1, matching LoadPlayerDungeonInfoAwaken. For example, lv 5
    /// means 4 cleared.
    /// </summary>
    public static int GetDungeonClearLevel(DungeonMgr.DungeonKind i)
    {
        switch (i)
        {
            case DungeonMgr.DungeonKind.GoldDG: return PlayDgGold.lv - 1;
            case DungeonMgr.DungeonKind.EnhanceStoneDG: return PlayDgReinStone.lv - 1;
            case DungeonMgr.DungeonKind.PetDG: return PlayDgPet.lv - 1;
            case DungeonMgr.DungeonKind.AwakenStoneDG: return PlayDgAwakenStone.lv - 1;
            case DungeonMgr.DungeonKind.AwakenDG: return PlayDgAwaken.lv - 1;
            case DungeonMgr.DungeonKind.relicDG: return PlayDgRelic.lv - 1;
        }

        // GuardianDG and unlisted kinds return 0.
        return 0;
    }

    #endregion

    #region Awaken preset

    /// <summary>
    /// Calls cDungeonPreset.Load on the incoming preset, then keeps the incoming object in
    /// PlayDgPreset.
    /// </summary>
    public static void LoadDungeonPreset(cDungeonPreset data)
    {
        var backup = cDungeonPreset.Load(data);
        PlayDgPreset = data;
        data = backup;
    }

    /// <summary>
    /// Installs the server's awaken slots, then applies EnhanceMgr's preset setup once AwakenSlot
    /// is complete.
    /// </summary>
    public static void LoadServerAwakenSlots(cAwakenData data)
    {
        // Load runs before AwakenSlot is assigned. Its result supplies the two fields copied
        // below.
        var saveData = cAwakenData.Load(data);

        AwakenSlot = data;
        // Runs on data after it has been stored as AwakenSlot and before the two overrides below.
        data.OnAfterDeserialize();
        // Copied after OnAfterDeserialize, so usePreset and awakenUnlock take the values from
        // cAwakenData.Load rather than any set during deserialization.
        AwakenSlot.usePreset = saveData.usePreset;
        AwakenSlot.awakenUnlock = saveData.awakenUnlock;

        // Called last so EnhanceMgr sees the finished AwakenSlot.
        EnhanceMgr.StartSetAwakenPreset();
    }

    /// <summary>
    /// AwakenSlot must already be set by LoadServerAwakenSlots or SetServerAwakenSlot.
    /// </summary>
    public static void SaveAwakenPreset()
    {
        AwakenSlot.Save();
    }

    public static cAwakenData GetServerAwakenSlots()
    {
        return AwakenSlot;
    }

    /// <summary>
    /// Replaces the whole slot object and sets its active preset. Nothing is saved here, unlike
    /// btnAwakenPresetSet with isSave.
    /// </summary>
    public static void SetServerAwakenSlot(cAwakenData data, int preset)
    {
        AwakenSlot = data;
        AwakenSlot.usePreset = preset;
    }

    /// <summary>
    /// Selects the slot in EnhanceMgr before unlocking it. No DataHandler field changes here.
    /// </summary>
    public static void AwakenSlotUnlock(int key)
    {
        EnhanceMgr.SetSelected(key);
        EnhanceMgr.UnlockSlot(key);
    }

    /// <summary>
    /// Switches the active preset on AwakenSlot.
    /// </summary>
    public static void btnAwakenPresetSet(int preset, bool isSave)
    {
        AwakenSlot.usePreset = preset;

        // Persists the switch only when asked. Otherwise the change lives only in memory.
        if (isSave)
        {
            AwakenSlot.Save();
        }
    }

    #endregion

    #region Awaken reward

    /// <summary>
    /// Keys rewards by 1-based array position, so datas[0] becomes id 1. The dictionary is not
    /// cleared, so ids beyond a shorter reload keep their old rewards. AwakenReward is not created
    /// here and must already exist.
    /// </summary>
    public static void LoadAwakenReward(dAwakenReward[] datas)
    {
        for (int i = 0; i < datas.Length; i++)
        {
            // An existing id is overwritten, and a new one is added.
            if (AwakenReward.ContainsKey(i + 1)) AwakenReward[i + 1] = datas[i];
            else AwakenReward.Add(i + 1, datas[i]);
        }
    }

    /// <summary>
    /// ids start at 1. An id that was never loaded throws.
    /// </summary>
    public static dAwakenReward GetAwakenEffect(int id)
    {
        return AwakenReward[id];
    }

    #endregion

    #region Play guardian

    /// <summary>
    /// Merges records keyed by guardianType, creating the dictionary on first use. Types missing
    /// from data keep their old records.
    /// </summary>
    public static void LoadPlayGuardian(cPlayGuardian[] data)
    {
        if (PlayGuardian == null)
        {
            PlayGuardian = new Dictionary<int, cPlayGuardian>();
        }

        for (int i = 0; i < data.Length; i++)
        {
            if (PlayGuardian.ContainsKey(data[i].guardianType))
            {
                PlayGuardian[data[i].guardianType] = data[i];
            }
            else
            {
                PlayGuardian.Add(data[i].guardianType, data[i]);
            }
        }
    }

    public static Dictionary<int, cPlayGuardian> GetPlayGuardians()
    {
        return PlayGuardian;
    }

    /// <summary>
    /// The only guardian getter here that checks first. It returns null for an unknown type instead
    /// of throwing.
    /// </summary>
    public static cPlayGuardian GetPlayGuardian(int i)
    {
        if (!PlayGuardian.ContainsKey(i))
        {
            return null;
        }

        return PlayGuardian[i];
    }

    /// <summary>
    /// The indexer adds the type if it is missing, or replaces the existing record.
    /// </summary>
    public static void SetPlayGuardian(int type, cPlayGuardian data)
    {
        PlayGuardian[type] = data;
    }

    /// <summary>
    /// Swaps the extras array on an existing record. A type that is not present throws.
    /// </summary>
    public static void SetPlayGuardianExtra(int type, int[] extra)
    {
        PlayGuardian[type].extras = extra;
    }

    #endregion

    #region Relic

    /// <summary>
    /// Rebuilds sysRelic from scratch on each call. Its keys are the distinct relicType values
    /// found in datas.
    /// </summary>
    public static void LoadSysRelic(dSysRelic[] datas)
    {
        sysRelic = new Dictionary<int, dSysRelic[]>();

        for (int i = 0; i < datas.Length; i++)
        {
            if (sysRelic.ContainsKey(datas[i].relicType))
            {
                sysRelic[datas[i].relicType] = datas;
            }
            else
            {
                sysRelic.Add(datas[i].relicType, datas);
            }
        }
    }

    /// <summary>
    /// The level thresholds and the chances are parallel arrays read at the same index.
    /// GetRelicEnhanceProp relies on that pairing.
    /// </summary>
    public static void LoadSysRelicProps(dSysRelicEnhanceProp datas)
    {
        sysRelicEnhancePropLvs = datas.lv;
        sysRelicEnhanceProp = datas.props;
    }

    public static Dictionary<int, dSysRelic[]> GetSysRelics()
    {
        return sysRelic;
    }

    /// <summary>
    /// A relicType missing from the last LoadSysRelic throws.
    /// </summary>
    public static dSysRelic[] GetSysRelic(int relicType)
    {
        return sysRelic[relicType];
    }

    /// <summary>
    /// Both prop getters index the raw arrays with no bounds check.
    /// </summary>
    public static int GetSysRelicPropLvs(int index)
    {
        return sysRelicEnhancePropLvs[index];
    }

    public static int GetSysRelicProp(int index)
    {
        return sysRelicEnhanceProp[index];
    }

    /// <summary>
    /// Merges by relicType and creates the dictionary on first use, like the guardian loads.
    /// </summary>
    public static void LoadPlayRelic(cPlayRelic[] data)
    {
        if(PlayRelic == null)
        {
            PlayRelic = new Dictionary<int, cPlayRelic>();
        }

        for(int i=0;i< data.Length; i++)
        {
            if (PlayRelic.ContainsKey(data[i].relicType))
            {
                PlayRelic[data[i].relicType] = data[i];
            }
            else
            {
                PlayRelic.Add(data[i].relicType, data[i]);
            }
        }
    }

    /// <summary>
    /// Indexes directly, so an unloaded relicType throws.
    /// </summary>
    public static cPlayRelic GetPlayRelic(int relicType)
    {
        return PlayRelic[relicType];
    }

    /// <summary>
    /// tab is used as the relicType key. The indexer adds or replaces the entry.
    /// </summary>
    public static void SetPlayRelic(int tab, cPlayRelic saveRelic)
    {
        PlayRelic[tab] = saveRelic;
    }

    /// <summary>
    /// Rolls one enhancement attempt and only reports the outcome. No level or other field changes.
    /// </summary>
    public static bool LvUpRelicEnhance(int key)
    {
        if (!PlayRelic.ContainsKey(key)) return false;

        // The chance is taken from the relic's current ancientLv.
        int iProp = GetRelicEnhanceProp(PlayRelic[key].ancientLv);

        // The integer Range excludes its upper bound, so the roll is 0 to 999999 and the chance is
        // per million. For example, iProp 250000 succeeds when the roll is below it, which is 25%.
        if (UnityEngine.Random.Range(0, 1000000) >= iProp) return false;

        return true;
    }

    /// <summary>
    /// Finds the chance for a level from ascending thresholds. With lvs {1,10,20} and props
    /// {900000,700000,500000}: level 25 gives 500000, level 15 gives props[1] = 700000, and level 5
    /// or 0 gives props[0].
    /// </summary>
    public static int GetRelicEnhanceProp(int ilevel)
    {
        // Empty arrays make imax -1, so the lookup below throws.
        int imax = sysRelicEnhancePropLvs.Length - 1;

        // At or above the last threshold, the last chance applies without scanning.
        if (ilevel >= sysRelicEnhancePropLvs[imax]) return sysRelicEnhanceProp[imax];

        // Returns the chance of the step just before the first threshold above ilevel. A level
        // below every threshold therefore still gets props[0].
        for (int i = 1; i <= imax; i++)
        {
            if (ilevel < sysRelicEnhancePropLvs[i]) return sysRelicEnhanceProp[i - 1];
        }
        // Reached only when the loop never runs, which means a single threshold with ilevel below
        // it.
        return 0;
    }

    #endregion

    #region Extra ability

    /// <summary>
    /// Builds three lookups: a rate per rarity, abilities by id, and one effect-type-to-id map per
    /// rarity, with rarity r at index r-1. BuffMgr.InitExtra runs only after all three are filled.
    /// </summary>
    public static void LoadExtraAbility(dExtraRarity[] rates, dExtraAbility[] abilities)
    {
        // The number of rarity rows sets the size of both per-rarity arrays.
        int irarity = rates.Length;
        extraRarityRates = new int[irarity];
        extraAbilityIds = new Dictionary<eEffectType, int>[irarity];
        extraAbilities = new Dictionary<int, dExtraAbility>();

        for (int i = 0; i < irarity; i++)
        {
            extraRarityRates[i] = rates[i].prop;
            extraAbilityIds[i] = new Dictionary<eEffectType, int>();
        }

        for (int i = 0; i < abilities.Length; i++)
        {
            var key = abilities[i].id;
            // For a duplicate id the first ability is kept, but the type map below still processes
            // the duplicate.
            if (!extraAbilities.ContainsKey(key)) extraAbilities.Add(key, abilities[i]);
            var effType = abilities[i].abilityType;

            // The rarity-0 map tells whether this effect type has been seen. Every map receives
            // the type at the same time, so checking one map is enough.
            if (extraAbilityIds[0].ContainsKey(effType))
            {
                // Later abilities of a known type overwrite only their own rarity's slot. A rarity
                // outside 1 to rates.Length throws here.
                extraAbilityIds[abilities[i].rarity - 1][effType] = key;
            }
            else
            {
                // The first ability of a type fills every rarity as a default. For example, (id
                // 10, Atk, rarity 1) then (id 11, Atk, rarity 3) leaves Atk mapped to 10
                // everywhere except index 2, which maps to 11.
                for (int j = 0; j < irarity; j++)
                {
                    extraAbilityIds[j].Add(effType, key);
                }
            }
        }

        // Called after all lookups are built.
        BuffMgr.Instance.InitExtra();
    }

    /// <summary>
    /// Rarities outside 1 to 7 return 0. Inside that range the result is
    /// extraRarityRates[irarity-1], so 3 reads index 2.
    /// </summary>
    public static int GetExtraRarityRate(int irarity)
    {
        if (irarity <= 0 || irarity > 7) return 0;

        return extraRarityRates[irarity-1];
    }

    /// <summary>
    /// Returns the shared array of maps, not a copy.
    /// </summary>
    public static Dictionary<eEffectType, int>[] GetExtraAbilityIds()
    {
        return extraAbilityIds;
    }

    /// <summary>
    /// Returns null for an unknown id instead of throwing.
    /// </summary>
    public static dExtraAbility GetExtraAbility(int key)
    {
        if (extraAbilities.ContainsKey(key)) return extraAbilities[key];

        return null;
    }

    /// <summary>
    /// Resolves a rarity and type to an id through the per-rarity map, then to the ability. It
    /// returns null when the rarity is outside 1 to 7 or the type is unmapped.
    /// </summary>
    public static dExtraAbility GetExtraAbilityByType(int irarity, eEffectType type)
    {
        if (irarity <= 0 || irarity > 7) return null;

        if (!extraAbilityIds[irarity - 1].ContainsKey(type)) return null;

        var key = extraAbilityIds[irarity - 1][type];

        // Every id in the type maps came from an ability added to extraAbilities in the same load,
        // so this lookup finds it.
        return extraAbilities[key];
    }

    /// <summary>
    /// Returns 0 when the id is unknown.
    /// </summary>
    public static int GetExtraAbilityValue(int key)
    {
        if (extraAbilities.ContainsKey(key)) return extraAbilities[key].abilityValue;

        return 0;
    }

    /// <summary>
    /// Same lookup path as GetExtraAbilityByType, but returns the value, or 0 where that method
    /// returns null.
    /// </summary>
    public static int GetExtraAbilityValueByType(int irarity, eEffectType type)
    {
        if (irarity <= 0 || irarity > 7) return 0;

        if (!extraAbilityIds[irarity - 1].ContainsKey(type)) return 0;

        var key = extraAbilityIds[irarity - 1][type];

        return extraAbilities[key].abilityValue;
    }

    #endregion

    #region Gear

    /// <summary>
    /// gearAwakens is indexed by awaken step and gearLvEffects is scanned as thresholds ascending
    /// by totalLv. This must run before LoadGearEquipsPlay, whose level effects read gearLvEffects.
    /// </summary>
    public static void LoadGearGeneral(dAwaken[] awakendatas, dTotalLvValue[] lveffects)
    {
        gearAwakens = awakendatas;
        gearLvEffects = lveffects;
    }

    /// <summary>
    /// For each of the seven gear types, adds the table rows to dicGearEquip by id and records one
    /// id per type in dicGearLast. The per-type dictionaries are not created or cleared here.
    /// </summary>
    public static void LoadGearEquips(
        dGear[] wpdatas,
        dGear[] capedatas,
        dGear[] hatdatas,
        dGear[] shoesdatas,
        dGear[] eardatas,
        dGear[] neckdatas,
        dGear[] ringdatas)
    {
        // From rarity 7, grade 0 and key 1, a row wins only with rarity above 7, or rarity 7 and a
        // higher grade. Ties keep the earlier row. For example, (5, r7 g2), (8, r7 g4) and (9, r6
        // g4) pick 8. With no qualifying row the result stays 1.
        int iKey = 1, iRare = 7, iGrade = 0;

        for (int i = 0; i < wpdatas.Length; i++)
        {
            var key = wpdatas[i].id;
            // A duplicate id keeps the first row already stored.
            if (!dicGearEquip[(int)eGearType.Weapon].ContainsKey(key))
                dicGearEquip[(int)eGearType.Weapon].Add(key, wpdatas[i]);

            if (iRare < wpdatas[i].rarity ||
                (iRare == wpdatas[i].rarity && iGrade < wpdatas[i].grade))
            {
                iKey = key;
                iRare = wpdatas[i].rarity;
                iGrade = wpdatas[i].grade;
            }
        }

        // Each gear type's pick is stored in its own slot, indexed by the eGearType value.
        dicGearLast[(int)eGearType.Weapon] = iKey;

        // Reset before every type, because the same variables are reused. Leftover values would
        // let the previous type's pick block this one.
        iKey = 1;
        iRare = 7;
        iGrade = 0;

        for (int i = 0; i < capedatas.Length; i++)
        {
            var key = capedatas[i].id;
            if (!dicGearEquip[(int)eGearType.Cape].ContainsKey(key))
                dicGearEquip[(int)eGearType.Cape].Add(key, capedatas[i]);

            if (iRare < capedatas[i].rarity ||
                (iRare == capedatas[i].rarity && iGrade < capedatas[i].grade))
            {
                iKey = key;
                iRare = capedatas[i].rarity;
                iGrade = capedatas[i].grade;
            }
        }

        dicGearLast[(int)eGearType.Cape] = iKey;

        iKey = 1;
        iRare = 7;
        iGrade = 0;

        for (int i = 0; i < hatdatas.Length; i++)
        {
            var key = hatdatas[i].id;
            if (!dicGearEquip[(int)eGearType.Hat].ContainsKey(key))
                dicGearEquip[(int)eGearType.Hat].Add(key, hatdatas[i]);

            if (iRare < hatdatas[i].rarity ||
                (iRare == hatdatas[i].rarity && iGrade < hatdatas[i].grade))
            {
                iKey = key;
                iRare = hatdatas[i].rarity;
                iGrade = hatdatas[i].grade;
            }
        }

        dicGearLast[(int)eGearType.Hat] = iKey;

        iKey = 1;
        iRare = 7;
        iGrade = 0;

        for (int i = 0; i < shoesdatas.Length; i++)
        {
            var key = shoesdatas[i].id;
            if (!dicGearEquip[(int)eGearType.Shoes].ContainsKey(key))
                dicGearEquip[(int)eGearType.Shoes].Add(key, shoesdatas[i]);

            if (iRare < shoesdatas[i].rarity ||
                (iRare == shoesdatas[i].rarity && iGrade < shoesdatas[i].grade))
            {
                iKey = key;
                iRare = shoesdatas[i].rarity;
                iGrade = shoesdatas[i].grade;
            }
        }

        dicGearLast[(int)eGearType.Shoes] = iKey;

        iKey = 1;
        iRare = 7;
        iGrade = 0;

        for (int i = 0; i < eardatas.Length; i++)
        {
            var key = eardatas[i].id;
            if (!dicGearEquip[(int)eGearType.Ear].ContainsKey(key))
                dicGearEquip[(int)eGearType.Ear].Add(key, eardatas[i]);

            if (iRare < eardatas[i].rarity ||
                (iRare == eardatas[i].rarity && iGrade < eardatas[i].grade))
            {
                iKey = key;
                iRare = eardatas[i].rarity;
                iGrade = eardatas[i].grade;
            }
        }

        dicGearLast[(int)eGearType.Ear] = iKey;

        iKey = 1;
        iRare = 7;
        iGrade = 0;

        for (int i = 0; i < neckdatas.Length; i++)
        {
            var key = neckdatas[i].id;
            if (!dicGearEquip[(int)eGearType.Neck].ContainsKey(key))
                dicGearEquip[(int)eGearType.Neck].Add(key, neckdatas[i]);

            if (iRare < neckdatas[i].rarity ||
                (iRare == neckdatas[i].rarity && iGrade < neckdatas[i].grade))
            {
                iKey = key;
                iRare = neckdatas[i].rarity;
                iGrade = neckdatas[i].grade;
            }
        }

        dicGearLast[(int)eGearType.Neck] = iKey;

        iKey = 1;
        iRare = 7;
        iGrade = 0;

        for (int i = 0; i < ringdatas.Length; i++)
        {
            var key = ringdatas[i].id;
            if (!dicGearEquip[(int)eGearType.Ring].ContainsKey(key))
                dicGearEquip[(int)eGearType.Ring].Add(key, ringdatas[i]);

            if (iRare < ringdatas[i].rarity ||
                (iRare == ringdatas[i].rarity && iGrade < ringdatas[i].grade))
            {
                iKey = key;
                iRare = ringdatas[i].rarity;
                iGrade = ringdatas[i].grade;
            }
        }

        dicGearLast[(int)eGearType.Ring] = iKey;
    }

    /// <summary>
    /// Writes player ownership, count, awaken, level and extras onto the table entries for all
    /// seven types. It sums owned levels per type and records the best owned id. Then it applies
    /// level effects, equip effects and extras, in that order.
    /// </summary>
    public static void LoadGearEquipsPlay(
        nIdLvInfo[] wpdatas,
        nIdLvInfo[] capedatas,
        nIdLvInfo[] hatdatas,
        nIdLvInfo[] shoesdatas,
        nIdLvInfo[] eardatas,
        nIdLvInfo[] neckdatas,
        nIdLvInfo[] ringdatas)
    {
        #region Weapon
        // key -1 means nothing owned. Starting rarity 0 lets any owned item qualify. For example,
        // owned (sid 3, r2 g1, lv 5) and (sid 7, r2 g3, lv 2) give iLv 7 and key 7.
        int iLv = 0, key = -1, iRare = 0, iGrade = 0;

        for (int i = 0; i < wpdatas.Length; i++)
        {
            var sid = wpdatas[i].sid;
            // Player records for ids not in the table are skipped, so they are neither stored nor
            // counted.
            if (!dicGearEquip[(int)eGearType.Weapon].ContainsKey(sid)) continue;

            dGear data = dicGearEquip[(int)eGearType.Weapon][sid];
            data.have = wpdatas[i].have;
            data.count = wpdatas[i].cnt;
            data.awaken = wpdatas[i].awaken;
            data.level = wpdatas[i].lv;

            // Extras are copied only for gear with maxAwaken above 1. Other gear keeps its current
            // extraEffects.
            if (data.maxAwaken > 1)
                data.extraEffects = wpdatas[i].extras;

            // Only owned gear adds to the level total and competes for the best id.
            if (data.have)
            {
                iLv += data.level;

                if (iRare < data.rarity ||
                    (iRare == data.rarity && iGrade < data.grade))
                {
                    key = sid;
                    iRare = data.rarity;
                    iGrade = data.grade;
                }
            }
        }

        // Stays -1 when this type has no owned gear.
        dicGearLastHave[(int)eGearType.Weapon] = key;

        #endregion

        #region Cape
        // Each type keeps its own total (iLv2 to iLv7) because all seven are applied after the
        // loops. key, iRare and iGrade are reset so the previous type cannot carry over.
        int iLv2 = 0;
        key = -1;
        iRare = 0;
        iGrade = 0;

        for (int i = 0; i < capedatas.Length; i++)
        {
            var sid = capedatas[i].sid;
            if (!dicGearEquip[(int)eGearType.Cape].ContainsKey(sid)) continue;

            dGear data = dicGearEquip[(int)eGearType.Cape][sid];
            data.have = capedatas[i].have;
            data.count = capedatas[i].cnt;
            data.awaken = capedatas[i].awaken;
            data.level = capedatas[i].lv;

            if (data.maxAwaken > 1)
                data.extraEffects = capedatas[i].extras;

            if (data.have)
            {
                iLv2 += data.level;

                if (iRare < data.rarity ||
                    (iRare == data.rarity && iGrade < data.grade))
                {
                    key = sid;
                    iRare = data.rarity;
                    iGrade = data.grade;
                }
            }
        }

        dicGearLastHave[(int)eGearType.Cape] = key;

        #endregion

        #region Hat
        int iLv3 = 0;
        key = -1;
        iRare = 0;
        iGrade = 0;

        for (int i = 0; i < hatdatas.Length; i++)
        {
            var sid = hatdatas[i].sid;
            if (!dicGearEquip[(int)eGearType.Hat].ContainsKey(sid)) continue;

            dGear data = dicGearEquip[(int)eGearType.Hat][sid];
            data.have = hatdatas[i].have;
            data.count = hatdatas[i].cnt;
            data.awaken = hatdatas[i].awaken;
            data.level = hatdatas[i].lv;

            if (data.maxAwaken > 1)
                data.extraEffects = hatdatas[i].extras;

            if (data.have)
            {
                iLv3 += data.level;

                if (iRare < data.rarity ||
                    (iRare == data.rarity && iGrade < data.grade))
                {
                    key = sid;
                    iRare = data.rarity;
                    iGrade = data.grade;
                }
            }
        }

        dicGearLastHave[(int)eGearType.Hat] = key;

        #endregion

        #region Shoes
        int iLv4 = 0;
        key = -1;
        iRare = 0;
        iGrade = 0;

        for (int i = 0; i < shoesdatas.Length; i++)
        {
            var sid = shoesdatas[i].sid;
            if (!dicGearEquip[(int)eGearType.Shoes].ContainsKey(sid)) continue;

            dGear data = dicGearEquip[(int)eGearType.Shoes][sid];
            data.have = shoesdatas[i].have;
            data.count = shoesdatas[i].cnt;
            data.awaken = shoesdatas[i].awaken;
            data.level = shoesdatas[i].lv;

            if (data.maxAwaken > 1)
                data.extraEffects = shoesdatas[i].extras;

            if (data.have)
            {
                iLv4 += data.level;

                if (iRare < data.rarity ||
                    (iRare == data.rarity && iGrade < data.grade))
                {
                    key = sid;
                    iRare = data.rarity;
                    iGrade = data.grade;
                }
            }
        }

        dicGearLastHave[(int)eGearType.Shoes] = key;

        #endregion

        #region Ear
        int iLv5 = 0;
        key = -1;
        iRare = 0;
        iGrade = 0;

        for (int i = 0; i < eardatas.Length; i++)
        {
            var sid = eardatas[i].sid;
            if (!dicGearEquip[(int)eGearType.Ear].ContainsKey(sid)) continue;

            dGear data = dicGearEquip[(int)eGearType.Ear][sid];
            data.have = eardatas[i].have;
            data.count = eardatas[i].cnt;
            data.awaken = eardatas[i].awaken;
            data.level = eardatas[i].lv;

            if (data.maxAwaken > 1)
                data.extraEffects = eardatas[i].extras;

            if (data.have)
            {
                iLv5 += data.level;

                if (iRare < data.rarity ||
                    (iRare == data.rarity && iGrade < data.grade))
                {
                    key = sid;
                    iRare = data.rarity;
                    iGrade = data.grade;
                }
            }
        }

        dicGearLastHave[(int)eGearType.Ear] = key;

        #endregion

        #region Neck
        int iLv6 = 0;
        key = -1;
        iRare = 0;
        iGrade = 0;

        for (int i = 0; i < neckdatas.Length; i++)
        {
            var sid = neckdatas[i].sid;
            if (!dicGearEquip[(int)eGearType.Neck].ContainsKey(sid)) continue;

            dGear data = dicGearEquip[(int)eGearType.Neck][sid];
            data.have = neckdatas[i].have;
            data.count = neckdatas[i].cnt;
            data.awaken = neckdatas[i].awaken;
            data.level = neckdatas[i].lv;

            if (data.maxAwaken > 1)
                data.extraEffects = neckdatas[i].extras;

            if (data.have)
            {
                iLv6 += data.level;

                if (iRare < data.rarity ||
                    (iRare == data.rarity && iGrade < data.grade))
                {
                    key = sid;
                    iRare = data.rarity;
                    iGrade = data.grade;
                }
            }
        }

        dicGearLastHave[(int)eGearType.Neck] = key;

        #endregion

        #region Ring
        int iLv7 = 0;
        key = -1;
        iRare = 0;
        iGrade = 0;

        for (int i = 0; i < ringdatas.Length; i++)
        {
            var sid = ringdatas[i].sid;
            if (!dicGearEquip[(int)eGearType.Ring].ContainsKey(sid)) continue;

            dGear data = dicGearEquip[(int)eGearType.Ring][sid];
            data.have = ringdatas[i].have;
            data.count = ringdatas[i].cnt;
            data.awaken = ringdatas[i].awaken;
            data.level = ringdatas[i].lv;

            if (data.maxAwaken > 1)
                data.extraEffects = ringdatas[i].extras;

            if (data.have)
            {
                iLv7 += data.level;

                if (iRare < data.rarity ||
                    (iRare == data.rarity && iGrade < data.grade))
                {
                    key = sid;
                    iRare = data.rarity;
                    iGrade = data.grade;
                }
            }
        }

        dicGearLastHave[(int)eGearType.Ring] = key;

        #endregion

        // CalcGearLevelEffect adds each sum to dicGearLv rather than storing it. Running this load
        // again adds the levels a second time unless dicGearLv is cleared first.
        CalcGearLevelEffect((int)eGearType.Weapon, iLv, false);
        CalcGearLevelEffect((int)eGearType.Cape, iLv2, false);
        CalcGearLevelEffect((int)eGearType.Hat, iLv3, false);
        CalcGearLevelEffect((int)eGearType.Shoes, iLv4, false);
        CalcGearLevelEffect((int)eGearType.Ear, iLv5, false);
        CalcGearLevelEffect((int)eGearType.Neck, iLv6, false);
        CalcGearLevelEffect((int)eGearType.Ring, iLv7, false);

        // Runs only after every type has its player data written.
        CalcGearEquipEffect((int)eGearType.Weapon);
        CalcGearEquipEffect((int)eGearType.Cape);
        CalcGearEquipEffect((int)eGearType.Hat);
        CalcGearEquipEffect((int)eGearType.Shoes);
        CalcGearEquipEffect((int)eGearType.Ear);
        CalcGearEquipEffect((int)eGearType.Neck);
        CalcGearEquipEffect((int)eGearType.Ring);

        // Extras are applied last, after the level and equip passes for all types.
        CalcGearEquipExtra((int)eGearType.Weapon);
        CalcGearEquipExtra((int)eGearType.Cape);
        CalcGearEquipExtra((int)eGearType.Hat);
        CalcGearEquipExtra((int)eGearType.Shoes);
        CalcGearEquipExtra((int)eGearType.Ear);
        CalcGearEquipExtra((int)eGearType.Neck);
        CalcGearEquipExtra((int)eGearType.Ring);
    }

    /// <summary>
    /// Applies an ownership update for one gear type. It starts from the current best owned id so a
    /// new item replaces it only if it ranks higher, and it adds only newly owned levels to the
    /// total.
    /// </summary>
    public static void UpdateGearEquipsPlay(int itype, nIdLvInfo[] datas)
    {
        // When key is -1 nothing is owned yet, so the rarity and grade to beat stay 0.
        int iLv = 0, key = dicGearLastHave[itype], iRare = 0, iGrade = 0;
        if (key >= 0)
        {
            iRare = dicGearEquip[itype][key].rarity;
            iGrade = dicGearEquip[itype][key].grade;
        }

        for (int i = 0; i < datas.Length; i++)
        {
            var sid = datas[i].sid;
            if (!dicGearEquip[itype].ContainsKey(sid)) continue;

            // Records with have false are skipped entirely, so ownership is never removed here.
            if (!datas[i].have) continue;

            dGear data = dicGearEquip[itype][sid];
            // Only a first-time owner adds its level and competes for best. A new item at lv 3
            // adds 3, while an owned item going from lv 3 to 5 adds nothing to the total.
            if (!data.have)
            {
                data.have = true;
                iLv += datas[i].lv;

                if (iRare < data.rarity ||
                    (iRare == data.rarity && iGrade < data.grade))
                {
                    key = sid;
                    iRare = data.rarity;
                    iGrade = data.grade;
                }
            }

            // Count, awaken and level are refreshed for every owned record, new or old.
            data.count = datas[i].cnt;
            data.awaken = datas[i].awaken;
            data.level = datas[i].lv;

            if (data.maxAwaken > 1)
                data.extraEffects = datas[i].extras;
        }

        // Written before LoadCurGearHave runs, so that call sees the new best id.
        dicGearLastHave[itype] = key;
        LoadCurGearHave();
        // Only the level effect is recomputed here. Equip effects and extras are not called in
        // this method.
        CalcGearLevelEffect(itype, iLv, false);
    }

    /// <summary>
    /// awaken is 1-based against gearAwakens, so awaken 1 reads index 0. The index is clamped to
    /// the array: awaken 0 reads index 0, and values past the end read the last entry.
    /// </summary>
    public static int GetGearMaxLv(int itype, int key)
    {
        var ia = dicGearEquip[itype][key].awaken - 1;
        if (ia >= gearAwakens.Length) ia = gearAwakens.Length - 1;
        else if (ia < 0) ia = 0;
        return gearAwakens[ia].maxLv;
    }

    /// <summary>
    /// Uses awaken itself as the index, one step past GetGearMaxLv's entry, so awaken 2 reads index
    /// 2. At the final step the clamp returns the last entry again.
    /// </summary>
    public static dAwaken GetGearAwakenNext(int itype, int key)
    {
        var ia = dicGearEquip[itype][key].awaken;
        if (ia >= gearAwakens.Length) ia = gearAwakens.Length - 1;
        else if (ia < 0) ia = 0;
        return gearAwakens[ia];
    }

    /// <summary>
    /// Returns {key, id one grade lower, id two grades lower}, with -1 where no gear matches.
    /// Grades wrap at 4 per rarity.
    /// </summary>
    public static int[] GetGearAwakenNeeds(int itype, int key)
    {
        int[] results = { key, -1, -1 };
        dGear data = dicGearEquip[itype][key];
        int iRare = data.rarity;
        int iGrade = data.grade - 1;
        // A grade that falls to 0 or below moves to the previous rarity with 4 added. Rarity 3
        // grade 1 gives rarity 2 grade 4.
        if (iGrade <= 0)
        {
            iRare--;
            iGrade += 4;
        }

        int iRare2 = data.rarity;
        // The same wrap one grade further. Rarity 3 grade 1 gives rarity 2 grade 3, and rarity 3
        // grade 2 gives rarity 2 grade 4.
        int iGrade2 = data.grade - 2;
        if (iGrade2 <= 0)
        {
            iRare2--;
            iGrade2 += 4;
        }

        // Scans every entry of this gear type. A later match can overwrite a slot until both slots
        // are filled.
        foreach (KeyValuePair<int, dGear> ele in dicGearEquip[itype])
        {
            if (ele.Value.rarity == iRare && ele.Value.grade == iGrade)
            {
                results[1] = ele.Key;
                // Stops as soon as both ids are found.
                if (results[2] >= 0) break;
            }

            if (ele.Value.rarity == iRare2 && ele.Value.grade == iGrade2)
            {
                results[2] = ele.Key;
                if (results[1] >= 0) break;
            }
        }

        return results;
    }

    /// <summary>
    /// Adds iaddlv to the type's running total and finds the highest threshold step reached before
    /// and after. It sends the new step's value to BuffMgr only when that step changed, and returns
    /// whether it did.
    /// </summary>
    static bool CalcGearLevelEffect(int itype, int iaddlv, bool brecalc)
    {
        // The total is kept before adding so that the step already applied can be compared.
        int before = dicGearLv[itype];
        dicGearLv[itype] += iaddlv;
        int iLv = dicGearLv[itype];


        // iB and iC are the highest step indices reached before and after, or -1 when none is
        // reached.
        int iB = -1, iC = -1;

        // Scans from the top threshold down. With totalLv {10,30,60}, going from 25 to 35 gives iC
        // 1 and iB 0.
        for (int i = gearLvEffects.Length - 1; i >= 0; i--)
        {
            if (iC < 0 && iLv >= gearLvEffects[i].totalLv)
            {
                iC = i;
            }

            if (iB < 0 && before >= gearLvEffects[i].totalLv)
            {
                iB = i;
                // A non-negative iaddlv never gives a lower total, so iC is already found when iB
                // is. Lower steps need no check.
                break;
            }
        }

        // A step reached with no change, such as going from 25 to 28 (iC 0 = iB 0), returns false.
        // A total still below 10 leaves iC at -1 and also returns false.
        if (iC != iB && iC >= 0)
        {
            BuffMgr.Instance.SetGearLv(itype, gearLvEffects[iC].value, true);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns, for display, the type's total level, its reached step (1-based, 0 if none), that
    /// step's value, and the next threshold.
    /// </summary>
    public static int[] GetGearTotalLevels(int itype)
    {
        // Entries 1 to 3 stay 0 when no threshold is reached.
        int[] btnupdatelvs = new int[4];
        btnupdatelvs[0] = dicGearLv[itype];

        for (int i = gearLvEffects.Length - 1; i >= 0; i--)
        {
            if (btnupdatelvs[0] >= gearLvEffects[i].totalLv)
            {
                btnupdatelvs[1] = i + 1;
                btnupdatelvs[2] = gearLvEffects[i].value;
                // At the top step the current threshold is repeated. With {10,30,60}, a total of
                // 35 gives [35, 2, value, 60], and 70 gives [70, 3, value, 60].
                if (i < gearLvEffects.Length - 1)
                    btnupdatelvs[3] = gearLvEffects[i + 1].totalLv;
                else btnupdatelvs[3] = gearLvEffects[i].totalLv;
                break;
            }
        }

        return btnupdatelvs;
    }

    #endregion
}
