/*
 * Keeps player-facing lookups and counters on the shared static DataHandler state: pet preset
 * slots in PlayData, gacha level and grade tables per equipment target, title and icon
 * dictionaries keyed by id, and the total and daily record objects. LoadGacha must run before the
 * gacha getters index the tables, and LoadPlayerTitle and LoadPlayerIcon fill the dictionaries
 * that the title and icon methods read. AddRecord raises record counters. isClearAchievements
 * checks achievements when CheckAchivement prunes cleared entries from the per-content lists, and
 * when AddTitleBadge and AddIconBadge count unclaimed rewards for ProfileMgr. The array builders
 * and badge loops assume title and icon ids run without gaps from 1.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;


public static partial class DataHandler
{
    /// <summary>
    /// Scans the active preset's slots in order and returns the first slot holding the pet id, or
    /// -1 when it is absent. For example, a preset of {3, 7, 0} with key 7 gives 1.
    /// </summary>
    public static int GetEquipedPetIndex(int key)
    {
        // usePetPreset indexes petPresets directly, so it must be a valid preset number here.
        int[] equippedPets = PlayData.petPresets[PlayData.usePetPreset];
        for(int nIdx = 0; nIdx < equippedPets.Length; nIdx++)
        {
            if (key == equippedPets[nIdx])
                return nIdx;
        }
        return -1;
    }

    //워봇은 위에껄 써도 상관 없지만 depth가 깊어 혼동될 수 있으니 일단 유지
    public static void ChangePetPreset(int presetindex)
    {
        // No range check is done here; an out-of-range preset number only fails later, when
        // GetEquipedPetIndex indexes petPresets with it.
        PlayData.usePetPreset = presetindex;
    }

    public static void EditPetPreset(int presetindex, int islotindex, int ipetid)
    {
        // Overwrites the slot in place without checking other slots, so the same pet id can sit in
        // two slots; GetEquipedPetIndex then reports the lower one.
        PlayData.petPresets[presetindex][islotindex] = ipetid;
    }

    #region [ Chapter 1 ] 서버 통신
    public static void LoadGacha(TorbeLor.dGachaLevel[] weaponlvs, int[] weapongrades, TorbeLor.dGachaLevel[] armorlvs, int[] armorgrades, TorbeLor.dGachaLevel[] accelvs, int[] accegrades)
    {
        // Stores the given array references; GetGachaMaxLv, GetGachaLv and GetGachaGrades read
        // these fields and cannot index them until this has run.
        gachaWeaponLvs = weaponlvs;
        gachaWeaponGrades = weapongrades;
        gachaArmorLvs = armorlvs;
        gachaArmorGrades = armorgrades;
        gachaAcceLvs = accelvs;
        gachaAcceGrades = accegrades;
    }

    /// <summary>
    /// 업그레이드 첫 화면 출력용. lv별 등급 리스트
    /// </summary>
    /// <param name="itype"></param>
    /// <returns></returns>
    public static int GetGachaMaxLv(int itype)
    {
        // The maximum level equals the number of entries in the target's table; an unknown target
        // type falls through to 1.
        if (itype == (int)TorbeLor.eGachaTarget.Weapon) return gachaWeaponLvs.Length;
        else if (itype == (int)TorbeLor.eGachaTarget.Armor) return gachaArmorLvs.Length;
        else if (itype == (int)TorbeLor.eGachaTarget.Accessory) return gachaAcceLvs.Length;

        return 1;
    }

    /// <summary>
    /// Levels are 1-based, so level ilv reads index ilv - 1, and any level at or past the table
    /// length is clamped to the last entry. With 10 entries, level 3 reads index 2, and levels 10
    /// and 15 both read index 9. Levels below 1 are not guarded. An unknown type returns null.
    /// </summary>
    public static TorbeLor.dGachaLevel GetGachaLv(int itype, int ilv)
    {
        if (itype == (int)TorbeLor.eGachaTarget.Weapon)
        {
            if (ilv < gachaWeaponLvs.Length) return gachaWeaponLvs[ilv - 1];
            else return gachaWeaponLvs[gachaWeaponLvs.Length - 1];
        }
        else if (itype == (int)TorbeLor.eGachaTarget.Armor)
        {
            if (ilv < gachaArmorLvs.Length) return gachaArmorLvs[ilv - 1];
            else return gachaArmorLvs[gachaArmorLvs.Length - 1];
        }
        else if (itype == (int)TorbeLor.eGachaTarget.Accessory)
        {
            if (ilv < gachaAcceLvs.Length) return gachaAcceLvs[ilv - 1];
            else return gachaAcceLvs[gachaAcceLvs.Length - 1];
        }

        return null;
    }

    /// <summary>
    /// Returns the stored grade arrays themselves, so writes by a caller change the shared table;
    /// an unknown type returns null.
    /// </summary>
    public static int[] GetGachaGrades(int itype)
    {
        if (itype == (int)TorbeLor.eGachaTarget.Weapon) return gachaWeaponGrades;
        else if (itype == (int)TorbeLor.eGachaTarget.Armor) return gachaArmorGrades;
        else if (itype == (int)TorbeLor.eGachaTarget.Accessory) return gachaAcceGrades;

        return null;
    }

    /// <summary>
    /// The three checks are independent ifs, and an unknown type changes no level or experience.
    /// </summary>
    public static void SetGachaLvExp(int itype, int ilv, int iexp)
    {
        if (itype == (int)TorbeLor.eGachaTarget.Weapon)
        {
            PlayData.gachaWeaponLv = ilv;
            PlayData.gachaWeaponExp = iexp;
        }

        if (itype == (int)TorbeLor.eGachaTarget.Armor)
        {
            PlayData.gachaArmorLv = ilv;
            PlayData.gachaArmorExp = iexp;
        }

        if (itype == (int)TorbeLor.eGachaTarget.Accessory)
        {
            PlayData.gachaAccLv = ilv;
            PlayData.gachaAccExp = iexp;
        }
    }

    /// <summary>
    /// Raises the claimed-reward level first, then reports whether it is still below the current
    /// gacha level. With level 5 and reward 3, reward becomes 4 and the result is true; the next
    /// call makes it 5 and returns false. An unknown type changes nothing and returns false.
    /// </summary>
    public static bool GachaRewardLvUp(int itype)
    {
        if (itype == (int)TorbeLor.eGachaTarget.Weapon)
        {
            PlayData.gachaWeaponReward++;
            return PlayData.gachaWeaponReward < PlayData.gachaWeaponLv;
        }

        if (itype == (int)TorbeLor.eGachaTarget.Armor)
        {
            PlayData.gachaArmorReward++;
            return PlayData.gachaArmorReward < PlayData.gachaArmorLv;
        }

        if (itype == (int)TorbeLor.eGachaTarget.Accessory)
        {
            PlayData.gachaAccReward++;
            return PlayData.gachaAccReward < PlayData.gachaAccLv;
        }

        return false;
    }
    #endregion

    #region [ Chapter 2 ] 프로필
    /// <summary>
    /// Inserts or replaces each title under its id, so when the same id appears again the later
    /// entry wins.
    /// </summary>
    public static void LoadPlayerTitle(TorbeLor.dTitle[] titles)
    {
        for (int i = 0; i < titles.Length; i++)
        {
            var key = titles[i].id;
            if (!sysProfileTitle.ContainsKey(key))
            {
                sysProfileTitle.Add(key, titles[i]);
            }
            else
            {
                sysProfileTitle[key] = titles[i];
            }
        }
    }

    public static Dictionary<int, TorbeLor.dTitle> GetAllPlayerTitle()
    {
        // Hands out the live dictionary, so callers see and can change the same entries the other
        // methods use.
        return sysProfileTitle;
    }

    /// <summary>
    /// 아이디 순서대로 정렬된 배열
    /// </summary>
    /// <returns></returns>
    public static TorbeLor.dTitle[] GetAllPlayerTitleArr()
    {
        // Fills the array by looking up ids 1 through Count. With ids {1, 2, 3}, arr[0] is title 1
        // and arr[2] is title 3. A gap in the ids makes the indexer throw KeyNotFoundException.
        var arr = new TorbeLor.dTitle[sysProfileTitle.Count];
        for (int i = 0; i < sysProfileTitle.Count; i++)
        {
            arr[i] = sysProfileTitle[(i + 1)];
        }
        return arr;
    }

    public static TorbeLor.dTitle GetPlayerTitle(int key)
    {
        // Unknown ids give null rather than an exception.
        if (sysProfileTitle.ContainsKey(key))
            return sysProfileTitle[key];

        return null;
    }

    public static void EquipPlayerTitle(int key)
    {
        PlayData.playerTitle = key;
    }

    public static bool AddPlayerTitle(int key)
    {
        // Returns false for an unknown id or a title already owned, and true only when this call
        // marks it owned. The flag is set on the object stored in the dictionary.
        if (!sysProfileTitle.ContainsKey(key)) return false;
        if (sysProfileTitle[key].have) return false;

        var t = sysProfileTitle[key];
        t.have = true; //dTitle class는 클래스형식인 reference 타입으로 첫번째로 찾은 값을 갱신하면 PlayData.allTitles 다른 나머지값도 갱신됨
        return true;
    }

    public static void AddTitleBadge()
    {
        TorbeLor.nAchivement Achivement = null;

        // Index is category minus one, so categories must be 1 to 5. The slot order must match the
        // addTitleBadge calls below.
        int[] contentBadge = new int[5];  //전투, 장비, 소환, 던전, 기타

        // 모든 칭호 체크
        for (int i = 0; i < sysProfileTitle.Count; i++)
        {
            // Walks ids 1 through Count under the same contiguous-id rule as GetAllPlayerTitleArr;
            // a title is counted when its condition passes with 0 and it is not yet owned.
            Achivement = new TorbeLor.nAchivement(sysProfileTitle[i + 1]);

            // 활성화 조건을 만족했지만 아직 안받은것 있는지
            if (sysProfileTitle[i + 1].have == false && isClearAchievements(Achivement, 0) > 0)
                contentBadge[(int)sysProfileTitle[i + 1].category - 1]++;
        }

        // Each content gets its own call with its count, including counts of zero.
        ProfileMgr.addTitleBadge(TorbeLor.eContent.Battle, contentBadge[0]);
        ProfileMgr.addTitleBadge(TorbeLor.eContent.Equipment, contentBadge[1]);
        ProfileMgr.addTitleBadge(TorbeLor.eContent.Summon, contentBadge[2]);
        ProfileMgr.addTitleBadge(TorbeLor.eContent.Dungeon, contentBadge[3]);
        ProfileMgr.addTitleBadge(TorbeLor.eContent.Etc, contentBadge[4]);
    }

    public static void AddIconBadge()
    {
        TorbeLor.nAchivement Achivement = null;
        int contentBadge = 0;

        // 모든 아이콘 체크
        for (int i = 0; i < sysProfileIcon.Count; i++)
        {
            // Same contiguous-id walk as for titles, but every icon counts toward one total
            // instead of per category.
            Achivement = new TorbeLor.nAchivement(sysProfileIcon[i + 1]);

            // 활성화 조건을 만족했지만 아직 안받은것 있는지
            if (sysProfileIcon[i + 1].have == false && isClearAchievements(Achivement, 0) > 0)
            {
                contentBadge++;
            }
        }

        ProfileMgr.addIconBadge(contentBadge);
    }

    // 칭호, 프로필 잠금해제시 호출 
    public static void UnlockTitle(int key)
    {
        // The key must belong to a loaded title, because GetPlayerTitle gives null for unknown ids
        // and the next line reads from the result.
        TorbeLor.dTitle playerTitle = GetPlayerTitle(key);
        if (playerTitle.have == true)
        {
            // Only an owned title leads to saving the whole id-ordered title array and passing its
            // ability type and value to BuffMgr; an unowned title does nothing.
            TorbeLor.dTitle.Save(GetAllPlayerTitleArr());
            BuffMgr.Instance.AddTitleEfc(sysProfileTitle[key].abilityType, sysProfileTitle[key].abilityValue , false);
        }
    }

    public static void EquipPlayerIcon(int key)
    {
        // Unlike EquipPlayerTitle, this saves PlayData straight after the change.
        PlayData.playerIcon = key;
        PlayData.Save();
    }

    public static void LoadPlayerIcon(TorbeLor.dIcon[] icons)
    {
        for (int i = 0; i < icons.Length; i++)
        {
            var key = icons[i].id;
            // Insert-or-replace by id, matching LoadPlayerTitle, so a repeated id keeps the later
            // icon.
            if (sysProfileIcon.ContainsKey(key)) sysProfileIcon[key] = icons[i];
            else sysProfileIcon.Add(key, icons[i]);
        }
    }

    public static Dictionary<int, TorbeLor.dIcon> GetAllplayerIcon()
    {
        return sysProfileIcon;
    }

    public static TorbeLor.dIcon[] GetAllPlayerIconArr()
    {
        // Builds the array from ids 1 through Count, so icon ids must be contiguous from 1, like
        // title ids.
        var arr = new TorbeLor.dIcon[sysProfileIcon.Count];
        for(int i = 0; i < arr.Length; i++)
        {
            arr[i] = sysProfileIcon[(i + 1)];
        }
        return arr;
    }

    public static TorbeLor.dIcon GetPlayerIcon(int key)
    {
        if (sysProfileIcon.ContainsKey(key))
            return sysProfileIcon[key];

        return null;
    }

    public static bool AddPlayerIcon(int key)
    {
        // Returns false for an unknown or already owned icon, and true only when this call sets
        // the stored icon's flag.
        if (!sysProfileIcon.ContainsKey(key)) return false;
        if (sysProfileIcon[key].have) return false;

        var t = sysProfileIcon[key];
        t.have = true; //dIcon class는 클래스형식인 reference 타입으로 첫번째로 찾은 값을 갱신하면 PlayData.allTitles 다른 나머지값도 갱신됨
        return true;
    }

    #endregion

    // 레코드
    public static void LoadPlayerTotalRecord(TorbeLor.cTotalRecord record)
    {
        // Load gets the current field; the record passed in is used only when Load yields null.
        PlayerTotalRecord = TorbeLor.cTotalRecord.Load(PlayerTotalRecord);
        if (PlayerTotalRecord == null)
            PlayerTotalRecord = record;
    }
    public static TorbeLor.cTotalRecord GetTotalRecord() { return PlayerTotalRecord; }

    public static void LoadPlayerDailyRecord(TorbeLor.cDailyRecord record)
    {
        // Same fallback order as the total record: the loaded daily record wins, and the argument
        // is used only when Load yields null.
        PlayerDailyRecord = TorbeLor.cDailyRecord.Load(PlayerDailyRecord);
        if (PlayerDailyRecord == null)
            PlayerDailyRecord = record;
    }
    public static TorbeLor.cDailyRecord GetDailyRecord() { return PlayerDailyRecord; }

    public static void CheckAllAchivement()
    {
        // Runs the five content checks one after another; each one only prunes its own list.
        CheckAchivement(TorbeLor.eContent.Battle);
        CheckAchivement(TorbeLor.eContent.Equipment);
        CheckAchivement(TorbeLor.eContent.Summon);
        CheckAchivement(TorbeLor.eContent.Dungeon);
        CheckAchivement(TorbeLor.eContent.Etc);
    }

    public static void CheckAchivement(TorbeLor.eContent content)
    {
        // Cleared entries are collected first and removed after the loop, because removing from a
        // List during its foreach would throw InvalidOperationException. After removal an
        // achievement is no longer checked by later calls.
        List<TorbeLor.nAchivement> completeAchivements = new List<TorbeLor.nAchivement>();
        int cnt = 0;

        switch (content)
        {
            case TorbeLor.eContent.Battle:
                foreach (TorbeLor.nAchivement achivement in listBattleType)
                {
                    // A count above zero from isClearAchievements with 0 marks the achievement as
                    // cleared; the count is only used for this test.
                    cnt = isClearAchievements(achivement, 0);
                    if (cnt > 0)
                    {
                        completeAchivements.Add(achivement);
                    }
                }
                completeAchivements.ForEach(item => { listBattleType.Remove(item); });
                break;

            case TorbeLor.eContent.Equipment:

                foreach (TorbeLor.nAchivement achivement in listEquipmentType)
                {
                    cnt = isClearAchievements(achivement, 0);
                    if (cnt > 0)
                    {
                        completeAchivements.Add(achivement);
                    }
                }
                completeAchivements.ForEach(item => { listEquipmentType.Remove(item); });
                break;

            case TorbeLor.eContent.Summon:
                foreach (TorbeLor.nAchivement Achivement in listSummonType)
                {
                    cnt = isClearAchievements(Achivement, 0);
                    if (cnt > 0)
                    {
                        completeAchivements.Add(Achivement);
                    }
                }
                completeAchivements.ForEach(item => { listSummonType.Remove(item); });
                break;

            case TorbeLor.eContent.Dungeon:
                foreach (TorbeLor.nAchivement Achivement in listDungeonType)
                {
                    cnt = isClearAchievements(Achivement, 0);
                    if (cnt > 0)
                    {
                        completeAchivements.Add(Achivement);
                    }
                }
                completeAchivements.ForEach(item => { listDungeonType.Remove(item); });
                break;

            case TorbeLor.eContent.Etc:
                foreach (TorbeLor.nAchivement Achivement in listEtcType)
                {
                    cnt = isClearAchievements(Achivement, 0);
                    if (cnt > 0)
                    {
                        completeAchivements.Add(Achivement);
                    }
                }
                completeAchivements.ForEach(item => { listEtcType.Remove(item); });
                break;
        }

    }

    public static void AchiveProcess(TorbeLor.nAchivement achive, int iCnt = 0)
    {
        switch (achive.contentType)
        {
            case TorbeLor.eContentType.DailyQuest:
                break;

            case TorbeLor.eContentType.RepeatQuest:
                break;

            case TorbeLor.eContentType.Icon:
                break;

            case TorbeLor.eContentType.Title:
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// Adds icount (default 1) to the counters for the condition. Some conditions touch only the
    /// daily record, some only the total record, and some both. Conditions without a case are
    /// ignored. Both record objects must be loaded first.
    /// </summary>
    public static void AddRecord(TorbeLor.eCondition condition, int icount = 1)
    {
        switch (condition)
        {
            case TorbeLor.eCondition.PlayAtttend:
                PlayerDailyRecord.attendCnt += icount;
                break;

            case TorbeLor.eCondition.MonsterCnt:
                PlayerDailyRecord.monsterKill += icount;

                PlayerTotalRecord.monsterKill += icount;
                // 현재 미션이 몬스터 처치일 경우만
                if (GetQuestMission(PlayerTotalRecord.missionLv) != null && GetQuestMission(PlayerTotalRecord.missionLv).condType == TorbeLor.eCondition.MonsterCnt)
                {
                    MissionMgr.SSetMissionMonCnt();
                    MissionMgr.checkCurMission();
                }
                break;

            case TorbeLor.eCondition.PlayTimeM:
                PlayerDailyRecord.playTime += icount;
                PlayerTotalRecord.playTime += icount;
                break;

            case TorbeLor.eCondition.EnhanceGoldAtk:
                PlayerDailyRecord.enhanceGoldAtk += icount;
                break;

            case TorbeLor.eCondition.EnhanceGoldHp:
                PlayerDailyRecord.enhanceGoldHp += icount;
                break;

            case TorbeLor.eCondition.GachaWeapon:
                PlayerDailyRecord.gachaWeaponCnt += icount;
                PlayerTotalRecord.gachaWeaponCnt += icount;
                break;

            case TorbeLor.eCondition.GachaArmor:
                PlayerDailyRecord.gachaArmorCnt += icount;
                PlayerTotalRecord.gachaArmorCnt += icount;
                break;

            case TorbeLor.eCondition.GachaAcc:
                PlayerDailyRecord.gachaAccCnt += icount;
                PlayerTotalRecord.gachaAccCnt += icount;
                break;

            case TorbeLor.eCondition.GachaTreasure:
                PlayerDailyRecord.gachaTreasureCnt += icount;
                PlayerTotalRecord.gachaTreasureCnt += icount;
                break;

            case TorbeLor.eCondition.EquipComposeWeapon:
                PlayerDailyRecord.composeWeaponCnt += icount;
                PlayerTotalRecord.composeWeaponCnt += icount;
                break;

            case TorbeLor.eCondition.EquipComposeArmor:
                PlayerDailyRecord.composeArmorCnt += icount;
                PlayerTotalRecord.composeArmorCnt += icount;
                break;

            case TorbeLor.eCondition.EquipComposeAcc:
                PlayerDailyRecord.composeAccCnt += icount;
                PlayerTotalRecord.composeAccCnt += icount;
                break;

            case TorbeLor.eCondition.DailyQuestClear:
                // Daily and total quest clears use separate conditions, so counting both takes two
                // AddRecord calls.
                PlayerDailyRecord.clearDailyQuest += icount;
                break;

            case TorbeLor.eCondition.DailyQuestClearTotal:
                PlayerTotalRecord.clearDailyQuest += icount;
                break;

            case TorbeLor.eCondition.MissionClearLv:
                // Raising missionLv changes which mission the MonsterCnt case above looks up on
                // later kills.
                PlayerTotalRecord.missionLv += icount;
                break;

            case TorbeLor.eCondition.PetspiritCompose:
                // Pet spirit composes are only kept in the total record.
                PlayerTotalRecord.composePetSpirit += icount;
                break;

        }
    }
}
