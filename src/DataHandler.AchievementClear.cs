/*
 * Checks whether one achievement or quest condition is met, by reading the player's static
 * records: daily and lifetime counters, gear, skill, costume and pet dictionaries, dungeon
 * progress, presets and buffs. isClearAchievements switches on the condition and compares the
 * relevant stat with condValue, usually returning 1 or 0. For RepeatQuest content on several
 * counter conditions it instead returns how many further repeats the counter covers beyond those
 * already recorded in playQuestRepeat. For a few conditions, contentType chooses between the daily
 * and the lifetime record. Grade-wide equipment conditions call the method on themselves for their
 * weapon, armor and accessory parts.
 */
using System.Collections.Generic;
using UnityEngine;
using GoogleSheet.Core.Type;
using TorbeLor;

public static partial class DataHandler
{
    // achievement check
    public static int isClearAchievements(nAchivement achive, int clearAllDay = 0)
    {
        // The result of the switch. Most cases set it to 1 when the condition holds and 0 when it
        // does not. The RepeatQuest formulas can set it to any non-negative count. Any condition
        // that no case sets, including any missing from the switch, returns 0.
        int rCheck = 0;
        // Running total for the cases that sum levels or count owned items. Only one case runs per
        // call, so it starts at 0 for each of them.
        int tmpCnt = 0;
        // For repeat quests this is condValue times the repeats already counted in
        // playQuestRepeat. In other words, it is the part of the counter that has already been
        // spent.
        int nQuestRepeatStaticTotal = 0;
        // Each case reads only the record named by its condition. For most of them, condValue is
        // the threshold. Some cases use condValue as an id or key instead (CosHave, CosSetHave,
        // PetHave, EquipIcon, EquipTitle), and DgStagePet decodes it.
        switch (achive.condition) // 도전과제 달성 조건 순서에 따라 count
        {
            case eCondition.StageClear: // 원정 지역 달성
                // This is a strict comparison, so the best stage must be above condValue. With
                // condValue 10, a max stage of 10 gives 0 and 11 gives 1.
                rCheck = (GetMaxStage() > achive.condValue) ? 1 : 0;
                break;
            case eCondition.PlayerLv: // 캐릭터가 목표 레벨 달성
                // Player level only needs to reach condValue. This differs from the StageClear and
                // PlayerAwaken cases around it, which need to exceed it.
                rCheck = (PlayData.playerLv >= achive.condValue) ? 1 : 0;
                break;
            case eCondition.PlayerAwaken: // 캐릭터 전승 수치 달성
                rCheck = (PlayDgAwaken.lv > achive.condValue) ? 1 : 0;
                break;
            case eCondition.PlayTimeM: // 분 단위 접속 시간 달성
                // DailyQuest entries measure today's play time, and every other content type
                // measures lifetime play time. Both are compared directly with condValue.
                if (achive.contentType == eContentType.DailyQuest)
                    rCheck = (achive.condValue <= PlayerDailyRecord.playTime) ? 1 : 0;
                else
                    rCheck = (PlayerTotalRecord.playTime >= achive.condValue) ? 1 : 0;
                break;
            case eCondition.PlayTimeH: // 시간 단위 접속 시간 달성
                // Integer division by 60 rounds down. With a lifetime total of 179 and condValue
                // 3, 179 / 60 is 2, so the result is 0 until the total reaches 180.
                rCheck = ((PlayerTotalRecord.playTime / 60) >= achive.condValue) ? 1 : 0;
                break;
            case eCondition.PlayAtttend: // 누적 출석 달성
                // Both DailyQuest and QuestMission read the daily attendance count. Every other
                // content type reads the lifetime count.
                if (achive.contentType == eContentType.DailyQuest || achive.contentType == eContentType.QuestMission)
                    rCheck = (achive.condValue <= PlayerDailyRecord.attendCnt) ? 1 : 0;
                else
                    rCheck = (achive.condValue <= PlayerTotalRecord.attendCnt) ? 1 : 0;
                break;
            case eCondition.MonsterCnt: // 일반 몬스터 잡기
                // Monster kills use three sources. DailyQuest compares today's kills, RepeatQuest
                // computes how many repeats remain, and any other type compares lifetime kills.
                if (achive.contentType == eContentType.DailyQuest)
                {
                    rCheck = (achive.condValue <= PlayerDailyRecord.monsterKill) ? 1 : 0;
                }
                else
                {
                    if (achive.contentType == eContentType.RepeatQuest)
                    {
                        // playQuestRepeat is indexed by achive.id - 1, so repeat-quest ids must
                        // start at 1 and have a matching entry. An id of 0 would index -1 and
                        // throw.
                        nQuestRepeatStaticTotal = achive.condValue * playQuestRepeat[achive.id - 1].totalCnt;
                        // This returns how many whole steps of condValue remain past the counted
                        // repeats. Example: condValue 50, totalCnt 2, 230 lifetime kills gives 100
                        // spent and (230 - 100) / 50 = 2. With 90 kills it returns 0. condValue
                        // must be nonzero, or the integer division throws.
                        rCheck = (PlayerTotalRecord.monsterKill >= nQuestRepeatStaticTotal) ? ((PlayerTotalRecord.monsterKill - nQuestRepeatStaticTotal) / achive.condValue) : 0;
                    }
                    else
                        rCheck = (PlayerTotalRecord.monsterKill >= achive.condValue) ? 1 : 0;
                }
                break;
            case eCondition.EliteCnt:
                break;
            case eCondition.BossCnt:
                break;
            case eCondition.GachaAll: // 상자 뽑기
                // Totals the four gacha categories, from today's record for DailyQuest and from
                // the lifetime record otherwise. This condition has no RepeatQuest branch.
                if (achive.contentType == eContentType.DailyQuest)
                    rCheck = ((PlayerDailyRecord.gachaWeaponCnt + PlayerDailyRecord.gachaArmorCnt + PlayerDailyRecord.gachaAccCnt + PlayerDailyRecord.gachaTreasureCnt) >= achive.condValue) ? 1 : 0;
                else
                    rCheck = ((PlayerTotalRecord.gachaWeaponCnt + PlayerTotalRecord.gachaArmorCnt + PlayerTotalRecord.gachaAccCnt + PlayerTotalRecord.gachaTreasureCnt) >= achive.condValue) ? 1 : 0;
                break;
            case eCondition.GachaWeapon:
                // Uses the same repeat formula as MonsterCnt, applied to the lifetime weapon gacha
                // count. The armor, accessory and treasure cases below repeat it for their own
                // counters.
                if (achive.contentType == eContentType.RepeatQuest)
                {
                    nQuestRepeatStaticTotal = achive.condValue * playQuestRepeat[achive.id - 1].totalCnt;
                    rCheck = (PlayerTotalRecord.gachaWeaponCnt >= nQuestRepeatStaticTotal) ? ((PlayerTotalRecord.gachaWeaponCnt - nQuestRepeatStaticTotal) / achive.condValue) : 0;
                }
                else
                    rCheck = (PlayerTotalRecord.gachaWeaponCnt >= achive.condValue) ? 1 : 0;
                break;
            case eCondition.GachaArmor:
                if (achive.contentType == eContentType.RepeatQuest)
                {
                    nQuestRepeatStaticTotal = achive.condValue * playQuestRepeat[achive.id - 1].totalCnt;
                    rCheck = (PlayerTotalRecord.gachaArmorCnt >= nQuestRepeatStaticTotal) ? ((PlayerTotalRecord.gachaArmorCnt - nQuestRepeatStaticTotal) / achive.condValue) : 0;
                }
                else
                    rCheck = (PlayerTotalRecord.gachaArmorCnt >= achive.condValue) ? 1 : 0;
                break;
            case eCondition.GachaAcc:
                if (achive.contentType == eContentType.RepeatQuest)
                {
                    nQuestRepeatStaticTotal = achive.condValue * playQuestRepeat[achive.id - 1].totalCnt;
                    rCheck = (PlayerTotalRecord.gachaAccCnt >= nQuestRepeatStaticTotal) ? ((PlayerTotalRecord.gachaAccCnt - nQuestRepeatStaticTotal) / achive.condValue) : 0;
                }
                else
                    rCheck = (PlayerTotalRecord.gachaAccCnt >= achive.condValue) ? 1 : 0;
                break;
            case eCondition.GachaTreasure:
                if (achive.contentType == eContentType.RepeatQuest)
                {
                    nQuestRepeatStaticTotal = achive.condValue * playQuestRepeat[achive.id - 1].totalCnt;
                    rCheck = (PlayerTotalRecord.gachaTreasureCnt >= nQuestRepeatStaticTotal) ? ((PlayerTotalRecord.gachaTreasureCnt - nQuestRepeatStaticTotal) / achive.condValue) : 0;
                }
                else
                    rCheck = (PlayerTotalRecord.gachaTreasureCnt >= achive.condValue) ? 1 : 0;
                break;
            case eCondition.GachaWeaponLv:
                // Compares the stored gacha level, not a draw count. The armor and accessory level
                // cases below work the same way.
                rCheck = (PlayData.gachaWeaponLv >= achive.condValue) ? 1 : 0;
                break;
            case eCondition.GachaArmorLv:
                rCheck = (PlayData.gachaArmorLv >= achive.condValue) ? 1 : 0;
                break;
            case eCondition.GachaAccLv:
                rCheck = (PlayData.gachaAccLv >= achive.condValue) ? 1 : 0;
                break;
            case eCondition.EquipLvAll: // 장비합계 강화
                // Adds element 0 of GetGearTotalLevels for seven gear keys. These are the same
                // keys that EquipLvWeapon, EquipLvArmor and EquipLvAcc split among themselves, so
                // this case equals their three sums combined.
                rCheck = (GetGearTotalLevels(201)[0] + GetGearTotalLevels(211)[0] +
                    GetGearTotalLevels(212)[0] + GetGearTotalLevels(213)[0] + GetGearTotalLevels(221)[0] +
                    GetGearTotalLevels(222)[0] + GetGearTotalLevels(223)[0] >= achive.condValue) ? 1 : 0;
                break;
            case eCondition.EquipLvWeapon: // 무기합계 강화
                // Only the first key is used for weapons. Armor takes the next three keys and
                // accessories the last three.
                rCheck = (GetGearTotalLevels(201)[0] >= achive.condValue) ? 1 : 0;
                break;
            case eCondition.EquipLvArmor: // 방어구합계 강화
                rCheck = (GetGearTotalLevels(211)[0] + GetGearTotalLevels(212)[0] +
                    GetGearTotalLevels(213)[0] >= achive.condValue) ? 1 : 0;
                break;
            case eCondition.EquipLvAcc: // 악세합계 강화
                rCheck = (GetGearTotalLevels(221)[0] + GetGearTotalLevels(222)[0] +
                    GetGearTotalLevels(223)[0] >= achive.condValue) ? 1 : 0;
                break;
            case eCondition.EquipLvTreasure:
                break;
            case eCondition.EnhanceGoldAll: // 장비 만족감 배치
                // Adds the levels of character stats 1, 2 and 3. EnhanceGoldAtk reads stat 1 alone
                // and EnhanceGoldHp reads stat 2 alone.
                rCheck = ((GetCharStat(1).level +
                    GetCharStat(2).level + GetCharStat(3).level) >= achive.condValue) ? 1 : 0;
                break;
            case eCondition.EnhanceGoldAtk: // 능력치 강화
                // For RepeatQuest this applies the repeat formula to the level of stat 1. Example:
                // condValue 10, totalCnt 3, level 47 gives 30 spent and (47 - 30) / 10 = 1.
                if (achive.contentType == eContentType.RepeatQuest)
                {
                    nQuestRepeatStaticTotal = achive.condValue * playQuestRepeat[achive.id - 1].totalCnt;
                    rCheck = (GetCharStat(1).level >= nQuestRepeatStaticTotal) ? ((GetCharStat(1).level - nQuestRepeatStaticTotal) / achive.condValue) : 0;
                }
                else
                    rCheck = (GetCharStat(1).level >= achive.condValue) ? 1 : 0;
                break;
            case eCondition.EnhanceGoldHp: // 체력 단련
                if (achive.contentType == eContentType.RepeatQuest)
                {
                    nQuestRepeatStaticTotal = achive.condValue * playQuestRepeat[achive.id - 1].totalCnt;
                    rCheck = (GetCharStat(2).level >= nQuestRepeatStaticTotal) ? ((GetCharStat(2).level - nQuestRepeatStaticTotal) / achive.condValue) : 0;
                }
                else
                    rCheck = (GetCharStat(2).level >= achive.condValue) ? 1 : 0;
                break;
            case eCondition.EnhanceGoldAtkCount: // 능력치 강화
                    // Unlike EnhanceGoldAtk, this case uses the repeat formula for every content
                    // type. It therefore needs a valid playQuestRepeat entry and a nonzero
                    // condValue whatever contentType is.
                    nQuestRepeatStaticTotal = achive.condValue * playQuestRepeat[achive.id - 1].totalCnt;
                    rCheck = (GetCharStat(1).level >= nQuestRepeatStaticTotal) ? ((GetCharStat(1).level - nQuestRepeatStaticTotal) / achive.condValue) : 0;
                break;
            case eCondition.EnhanceGoldHpCount: // 체력 단련
                // This is the stat 2 counterpart of EnhanceGoldAtkCount. It also uses the repeat
                // formula without checking contentType.
                nQuestRepeatStaticTotal = achive.condValue * playQuestRepeat[achive.id - 1].totalCnt;
                rCheck = (GetCharStat(2).level >= nQuestRepeatStaticTotal) ? ((GetCharStat(2).level - nQuestRepeatStaticTotal) / achive.condValue) : 0;
                break;
            case eCondition.EnhancePointAll: // 만족감 배치
                Dictionary<int, TorbeLor.dCharStat> dtmp = GetCharLvPoints();
                // This loop runs over keys 1 to Count, so every entry is summed when keys run
                // from 1 to Count. Each level is counted above its base of
                // 1.
                for (int i = 1; i < dtmp.Count + 1; i++)
                {
                    tmpCnt += (dtmp[i].level-1);
                }
                // The threshold is met once the levels summed above the base reach condValue.
                rCheck = (tmpCnt >= achive.condValue) ? 1 : 0;
                break;
            case eCondition.EnhancePointAtk: // 공격력 강화
                // Compares the raw level of point stat 1, without taking 1 off as the
                // EnhancePointAll sum does.
                rCheck = (GetCharLvPoint(1).level >= achive.condValue) ? 1 : 0;
                break;
            case eCondition.EnhancePointHp: // 체력 강화
                rCheck = (GetCharLvPoint(2).level >= achive.condValue) ? 1 : 0;
                break;
            case eCondition.SkillEquip: // 전투 능력치 1개 이상 장착
                // Looks at only the first four slots of the active skill preset. It returns
                // directly, so rCheck and the final return are not used here.
                for (int i = 0; i < 4; i++) { 
                    // A value of -1 marks an empty slot. Any other value counts as an equipped
                    // skill, and the method returns 1 at the first such slot.
                    if (PlayData.skillPresets[PlayData.usePreset][i] != -1)
                        return 1;
                }
                return 0;
            case eCondition.SkillLvAll: // 능력치 레벨 합계
                rCheck = (GetSkillTotalLevels()[0] >= achive.condValue) ? 1 : 0;
                break;
            case eCondition.SkillLvActive: // 전투 능력치 레벨 합계
                // The loop reads keys 1 through Count of dicSkillActive, so the keys must be
                // contiguous from 1 or the lookup throws.
                for (int i = 0; i < dicSkillActive.Count; i++)
                {
                    // A skill adds to the total only once its openLv is within the player's level.
                    // Each one adds its level minus 1.
                    if (dicSkillActive[i+1].openLv <= PlayData.playerLv)
                        tmpCnt += (dicSkillActive[i + 1].level - 1);
                }
                rCheck = (tmpCnt >= achive.condValue) ? 1 : 0;
                break;
            case eCondition.SkillLvPassive: // 기본 능력치 레벨 합계
                // Unlike the active-skill loop, this adds every passive skill with no unlock
                // check. It also reads keys 1 through Count.
                for (int i = 0; i < dicSkillPassive.Count; i++)
                {
                        tmpCnt += (dicSkillPassive[i + 1].level - 1);
                }
                rCheck = (tmpCnt >= achive.condValue) ? 1 : 0;
                break;
            case eCondition.ChangeAbility: // 각성 능력치 1개 이상 장착
                // Checks six awakening extra slots of the active preset. Like SkillEquip, it
                // returns 1 at the first slot that is not -1 and 0 otherwise.
                for (int i = 0; i < 6; i++)
                {
                    // The assignment inside the return stores 1 in rCheck and returns that same
                    // value.
                    if (AwakenSlot.extras[AwakenSlot.usePreset][i] != -1)
                        return rCheck = 1;
                }
                return rCheck =  0;
            case eCondition.CosHave: // 코스프레 복장 획득
                // condValue here is a costume id, not a count. The condition holds when that
                // costume's have flag is set.
                rCheck = (GetCosCloth(achive.condValue).have == true) ? 1 : 0;
                break;
            case eCondition.CosCnt: // 코스프레 수집
                tmpCnt = 0;
                // Visits dicCosCloth keys 1 through Count. Each entry's own id is then looked up
                // through GetCosCloth, which reads the ownership flag.
                for (int i = 1; i < dicCosCloth.Count + 1; i++)
                {
                    int key = dicCosCloth[i].id;
                    if (GetCosCloth(key).have)
                        tmpCnt++;
                }
                rCheck = (tmpCnt >= achive.condValue) ? 1 : 0;
                break;
            case eCondition.CosSetHave: // 코스프레 세트 획득
                // condValue names a single costume set. IsHaveClothSet decides whether the player
                // owns it.
                rCheck = (IsHaveClothSet(achive.condValue) == true) ? 1 : 0;
                break;
            case eCondition.CosSetCnt: // 코스프레 세트 수집
                tmpCnt = 0;
                // Counts the owned costume sets, walking dicCosClothSet keys 1 through Count and
                // passing each entry's id to IsHaveClothSet.
                for (int i = 1; i < dicCosClothSet.Count + 1; i++)
                {
                    int id = dicCosClothSet[i].id;
                    if (IsHaveClothSet(id))
                        tmpCnt++;
                }
                rCheck = (tmpCnt >= achive.condValue) ? 1 : 0;
                break;
            case eCondition.EquipHaveAll:
                // Each grade check builds a temporary Title achievement for the weapon, then
                // armor, then accessory condition of that grade. It returns 0 at the first part
                // that fails. The called conditions do not recurse further, so this goes only one
                // level deep.
                if (isClearAchievements(new TorbeLor.nAchivement(eContentType.Title, eCondition.EquipHaveWeaponAll, 1, 1)) == 0) { return 0; };
                if (isClearAchievements(new TorbeLor.nAchivement(eContentType.Title, eCondition.EquipHaveArmorAll, 1, 1)) == 0) { return 0; };
                if (isClearAchievements(new TorbeLor.nAchivement(eContentType.Title, eCondition.EquipHaveAccAll, 1, 1)) == 0) { return 0; };
                // The method gets here only when all three part checks returned a nonzero value.
                return rCheck = 1;
            case eCondition.EquipHaveD:
                if (isClearAchievements(new TorbeLor.nAchivement(eContentType.Title, eCondition.EquipHaveWeaponD, 1, 1)) == 0) { return 0; };
                if (isClearAchievements(new TorbeLor.nAchivement(eContentType.Title, eCondition.EquipHaveArmorD, 1, 1)) == 0) { return 0; };
                if (isClearAchievements(new TorbeLor.nAchivement(eContentType.Title, eCondition.EquipHaveAccD, 1, 1)) == 0) { return 0; };
                return rCheck = 1;
            case eCondition.EquipHaveC:
                if (isClearAchievements(new TorbeLor.nAchivement(eContentType.Title, eCondition.EquipHaveWeaponC, 1, 1)) == 0) { return 0; };
                if (isClearAchievements(new TorbeLor.nAchivement(eContentType.Title, eCondition.EquipHaveArmorC, 1, 1)) == 0) { return 0; };
                if (isClearAchievements(new TorbeLor.nAchivement(eContentType.Title, eCondition.EquipHaveAccC, 1, 1)) == 0) { return 0; };
                return rCheck = 1; 
            case eCondition.EquipHaveB:
                if (isClearAchievements(new TorbeLor.nAchivement(eContentType.Title, eCondition.EquipHaveWeaponB, 1, 1)) == 0) { return 0; };
                if (isClearAchievements(new TorbeLor.nAchivement(eContentType.Title, eCondition.EquipHaveArmorB, 1, 1)) == 0) { return 0; };
                if (isClearAchievements(new TorbeLor.nAchivement(eContentType.Title, eCondition.EquipHaveAccB, 1, 1)) == 0) { return 0; };
                return rCheck = 1;
            case eCondition.EquipHaveA:
                if (isClearAchievements(new TorbeLor.nAchivement(eContentType.Title, eCondition.EquipHaveWeaponA, 1, 1)) == 0) { return 0; };
                if (isClearAchievements(new TorbeLor.nAchivement(eContentType.Title, eCondition.EquipHaveArmorA, 1, 1)) == 0) { return 0; };
                if (isClearAchievements(new TorbeLor.nAchivement(eContentType.Title, eCondition.EquipHaveAccA, 1, 1)) == 0) { return 0; };
                return rCheck = 1;
            case eCondition.EquipHaveS:
                if (isClearAchievements(new TorbeLor.nAchivement(eContentType.Title, eCondition.EquipHaveWeaponS, 1, 1)) == 0) { return 0; };
                if (isClearAchievements(new TorbeLor.nAchivement(eContentType.Title, eCondition.EquipHaveArmorS, 1, 1)) == 0) { return 0; };
                if (isClearAchievements(new TorbeLor.nAchivement(eContentType.Title, eCondition.EquipHaveAccS, 1, 1)) == 0) { return 0; };
                return rCheck = 1; 
            case eCondition.EquipHaveSS:
                if (isClearAchievements(new TorbeLor.nAchivement(eContentType.Title, eCondition.EquipHaveWeaponSS, 1, 1)) == 0) { return 0; };
                if (isClearAchievements(new TorbeLor.nAchivement(eContentType.Title, eCondition.EquipHaveArmorSS, 1, 1)) == 0) { return 0; };
                if (isClearAchievements(new TorbeLor.nAchivement(eContentType.Title, eCondition.EquipHaveAccSS, 1, 1)) == 0) { return 0; };
                return rCheck = 1;
            case eCondition.EquipHaveSR:
                if (isClearAchievements(new TorbeLor.nAchivement(eContentType.Title, eCondition.EquipHaveWeaponSR, 1, 1)) == 0) { return 0; };
                if (isClearAchievements(new TorbeLor.nAchivement(eContentType.Title, eCondition.EquipHaveArmorSR, 1, 1)) == 0) { return 0; };
                if (isClearAchievements(new TorbeLor.nAchivement(eContentType.Title, eCondition.EquipHaveAccSR, 1, 1)) == 0) { return 0; };
                return rCheck = 1; 
            case eCondition.EquipHaveWeaponAll: // 무기 4강 이상 보유
                tmpCnt = 0;
                // Adds every element of arrHaveWeapon, which are the same values the per-index
                // weapon cases below compare with 4.
                for (int i = 0; i < arrHaveWeapon.Length; i++) {
                    tmpCnt += arrHaveWeapon[i];
                }
                // The threshold is a fixed 28, and condValue is ignored. Only the total is tested.
                // The per-index cases below instead need one specific element to reach 4.
                rCheck = (28 > tmpCnt) ? 0 : 1; // 무기 7개 합
                break;
            case eCondition.EquipHaveWeaponD: // 물리 무기 4강 이상
                rCheck = (arrHaveWeapon[0] < 4) ? 0 : 1;
                break;
            case eCondition.EquipHaveWeaponC: // 화염 무기 4강 이상
                rCheck = (arrHaveWeapon[1] < 4) ? 0 : 1;
                break;
            case eCondition.EquipHaveWeaponB: // 신성 무기 4강 이상
                rCheck = (arrHaveWeapon[2] < 4) ? 0 : 1;
                break;
            case eCondition.EquipHaveWeaponA: // 냉기 무기 4강 이상
                rCheck = (arrHaveWeapon[3] < 4) ? 0 : 1;
                break;
            case eCondition.EquipHaveWeaponS: // 전기 무기 4강 이상
                rCheck = (arrHaveWeapon[4] < 4) ? 0 : 1;
                break;
            case eCondition.EquipHaveWeaponSS: // 암흑 무기 4강 이상
                rCheck = (arrHaveWeapon[5] < 4) ? 0 : 1;
                break;
            case eCondition.EquipHaveWeaponSR: // 신비 무기 4강 이상
                rCheck = (arrHaveWeapon[6] < 4) ? 0 : 1;
                break;
            case eCondition.EquipHaveArmorAll: // 방어구 4강 이상 보유
                tmpCnt = 0;
                // A foreach over the two-dimensional armor array visits every element, row by row,
                // so all rows and columns go into the sum.
                foreach (int i in arrHaveArmor)
                {
                    tmpCnt += i;
                }
                // Uses a fixed total threshold of 84 and ignores condValue, just as the weapon
                // total does.
                rCheck = (84 > tmpCnt) ? 0 : 1;
                break;
            case eCondition.EquipHaveArmorD: // 물리 방어구 4강 이상
                // Column 0 must be at least 4 in all three armor rows. If any row is below 4, the
                // result is 0. The following armor cases check columns 1 to 6 the same way.
                rCheck = (arrHaveArmor[0, 0] < 4 || arrHaveArmor[1, 0] < 4 || arrHaveArmor[2, 0] < 4) ? 0 : 1;
                break;
            case eCondition.EquipHaveArmorC: // 화염 방어구 4강 이상
                rCheck = (arrHaveArmor[0, 1] < 4 || arrHaveArmor[1, 1] < 4 || arrHaveArmor[2, 1] < 4) ? 0 : 1;
                break;
            case eCondition.EquipHaveArmorB: // 신성 방어구 4강 이상
                rCheck = (arrHaveArmor[0, 2] < 4 || arrHaveArmor[1, 2] < 4 || arrHaveArmor[2, 2] < 4) ? 0 : 1;
                break;
            case eCondition.EquipHaveArmorA: // 냉기 방어구 4강 이상
                rCheck = (arrHaveArmor[0, 3] < 4 || arrHaveArmor[1, 3] < 4 || arrHaveArmor[2, 3] < 4) ? 0 : 1;
                break;
            case eCondition.EquipHaveArmorS: // 전기 방어구 4강 이상
                rCheck = (arrHaveArmor[0, 4] < 4 || arrHaveArmor[1, 4] < 4 || arrHaveArmor[2, 4] < 4) ? 0 : 1;
                break;
            case eCondition.EquipHaveArmorSS: // 암흑 방어구 4강 이상
                rCheck = (arrHaveArmor[0, 5] < 4 || arrHaveArmor[1, 5] < 4 || arrHaveArmor[2, 5] < 4) ? 0 : 1;
                break;
            case eCondition.EquipHaveArmorSR: // 신비 방어구 4강 이상
                rCheck = (arrHaveArmor[0, 6] < 4 || arrHaveArmor[1, 6] < 4 || arrHaveArmor[2, 6] < 4) ? 0 : 1;
                break;
            case eCondition.EquipHaveAccAll: // 귀걸이 4강 이상 보유
                tmpCnt = 0;
                // Adds every element of the two-dimensional accessory array, in the same way as
                // the armor sum.
                foreach (int i in arrHaveAcc)
                {
                    tmpCnt += i;
                }
                // Uses the same fixed total threshold of 84 as armor, with condValue ignored.
                rCheck = (84 > tmpCnt) ? 0 : 1;
                break;
            case eCondition.EquipHaveAccD: // 물리 귀걸이 4강 이상
                // Needs column 0 to reach 4 in all three accessory rows. The cases after it repeat
                // this check for columns 1 to 6.
                rCheck = (arrHaveAcc[0, 0] < 4 || arrHaveAcc[1, 0] < 4 || arrHaveAcc[2, 0] < 4) ? 0 : 1;
                break;
            case eCondition.EquipHaveAccC: // 화염 귀걸이 4강 이상
                rCheck = (arrHaveAcc[0, 1] < 4 || arrHaveAcc[1, 1] < 4 || arrHaveAcc[2, 1] < 4) ? 0 : 1;
                break;
            case eCondition.EquipHaveAccB: // 신성 귀걸이 4강 이상
                rCheck = (arrHaveAcc[0, 2] < 4 || arrHaveAcc[1, 2] < 4 || arrHaveAcc[2, 2] < 4) ? 0 : 1;
                break;
            case eCondition.EquipHaveAccA: // 냉기 귀걸이 4강 이상
                rCheck = (arrHaveAcc[0, 3] < 4 || arrHaveAcc[1, 3] < 4 || arrHaveAcc[2, 3] < 4) ? 0 : 1;
                break;
            case eCondition.EquipHaveAccS: // 전기 귀걸이 4강 이상
                rCheck = (arrHaveAcc[0, 4] < 4 || arrHaveAcc[1, 4] < 4 || arrHaveAcc[2, 4] < 4) ? 0 : 1;
                break;
            case eCondition.EquipHaveAccSS: // 암흑 귀걸이 4강 이상
                rCheck = (arrHaveAcc[0, 5] < 4 || arrHaveAcc[1, 5] < 4 || arrHaveAcc[2, 5] < 4) ? 0 : 1;
                break;
            case eCondition.EquipHaveAccSR: // 신비 귀걸이 4강 이상
                rCheck = (arrHaveAcc[0, 6] < 4 || arrHaveAcc[1, 6] < 4 || arrHaveAcc[2, 6] < 4) ? 0 : 1;
                break;
            case eCondition.EquipHaveWeaponNOne: // 무기 보유
                // The One conditions need a value of at least 1 rather than 4. The seven weapon
                // cases check indexes 0 to 6 in order.
                rCheck = (arrHaveWeapon[0] < 1) ? 0 : 1;
                break;
            case eCondition.EquipHaveWeaponROne: // 무기 보유
                rCheck = (arrHaveWeapon[1] < 1) ? 0 : 1;
                break;
            case eCondition.EquipHaveWeaponEOne: // 무기 보유
                rCheck = (arrHaveWeapon[2] < 1) ? 0 : 1;
                break;
            case eCondition.EquipHaveWeaponUOne: // 무기 보유
                rCheck = (arrHaveWeapon[3] < 1) ? 0 : 1;
                break;
            case eCondition.EquipHaveWeaponLOne: // 무기 보유
                rCheck = (arrHaveWeapon[4] < 1) ? 0 : 1;
                break;
            case eCondition.EquipHaveWeaponHOne: // 무기 보유
                rCheck = (arrHaveWeapon[5] < 1) ? 0 : 1;
                break;
            case eCondition.EquipHaveWeaponMOne: // 무기 보유
                rCheck = (arrHaveWeapon[6] < 1) ? 0 : 1;
                break;
            case eCondition.EquipHaveEarNOne: // 귀걸이 보유
                // The earring One cases read only row 0 of arrHaveAcc, at columns 0 to 6 in turn,
                // and never look at the other two rows.
                rCheck = (arrHaveAcc[0,0] < 1) ? 0 : 1;
                break;
            case eCondition.EquipHaveEarROne: // 귀걸이 보유
                rCheck = (arrHaveAcc[0, 1] < 1) ? 0 : 1;
                break;
            case eCondition.EquipHaveEarEOne: // 귀걸이 보유
                rCheck = (arrHaveAcc[0, 2] < 1) ? 0 : 1;
                break;
            case eCondition.EquipHaveEarUOne: // 귀걸이 보유
                rCheck = (arrHaveAcc[0, 3] < 1) ? 0 : 1;
                break;
            case eCondition.EquipHaveEarLOne: // 귀걸이 보유
                rCheck = (arrHaveAcc[0, 4] < 1) ? 0 : 1;
                break;
            case eCondition.EquipHaveEarHOne: // 귀걸이 보유
                rCheck = (arrHaveAcc[0, 5] < 1) ? 0 : 1;
                break;
            case eCondition.EquipHaveEarMOne: // 귀걸이 보유
                rCheck = (arrHaveAcc[0, 6] < 1) ? 0 : 1;
                break;
            case eCondition.DgTryAll: // 도전던전 총 시도 횟수
                // Adds the lifetime tries of the four challenge dungeons: gold, reinforcement
                // stone, awakening stone and pet. The single-dungeon cases below compare one of
                // these on its own.
                rCheck = (PlayDgGold.totalTry + PlayDgReinStone.totalTry + PlayDgAwakenStone.totalTry + PlayDgPet.totalTry >= achive.condValue) ? 1 : 0;
                break;
            case eCondition.DgTryGold:
                rCheck = (PlayDgGold.totalTry >= achive.condValue) ? 1 : 0;
                break;
            case eCondition.DgTryEnhance:
                rCheck = (PlayDgReinStone.totalTry >= achive.condValue) ? 1 : 0;
                break;
            case eCondition.DgTryAwaken:
                rCheck = (PlayDgAwakenStone.totalTry >= achive.condValue) ? 1 : 0;
                break;
            case eCondition.DgTryPet:
                rCheck = (PlayDgPet.totalTry >= achive.condValue) ? 1 : 0;
                break;
            case eCondition.DgClearAll: // 도전던전 총 클리어 횟수
                // Adds the lifetime clears across the same four dungeons.
                rCheck = (PlayDgGold.totalClear + PlayDgReinStone.totalClear + PlayDgAwakenStone.totalClear + PlayDgPet.totalClear >= achive.condValue) ? 1 : 0;
                break;
            case eCondition.DgClearGold: // 도전던전 골드 클리어 횟수
                rCheck = (PlayDgGold.totalClear >= achive.condValue) ? 1 : 0;
                break;
            case eCondition.DgClearEnhance:
                rCheck = (PlayDgReinStone.totalClear >= achive.condValue) ? 1 : 0;
                break;
            case eCondition.DgClearAwaken:
                rCheck = (PlayDgAwakenStone.totalClear >= achive.condValue) ? 1 : 0;
                break;
            case eCondition.DgClearPet:
                rCheck = (PlayDgPet.totalClear >= achive.condValue) ? 1 : 0;
                break;
            case eCondition.DgStageGold: // 도전던전 골드 최근 성공 단계
                // Dungeon stage levels must be strictly greater than condValue, as in StageClear.
                rCheck = (PlayDgGold.lv > achive.condValue) ? 1 : 0;
                break;
            case eCondition.DgStageEnhance:
                rCheck = (PlayDgReinStone.lv > achive.condValue) ? 1 : 0;
                break;
            case eCondition.DgStageAwaken:
                rCheck = (PlayDgAwakenStone.lv > achive.condValue) ? 1 : 0;
                break;
            case eCondition.DgStagePet:
                // condValue is decoded before it is compared. Example: 305 gives (3 - 1) * 10 + 5
                // = 25, so the pet dungeon level must exceed 25. 101 gives 1, and 210 gives 20.
                rCheck = (PlayDgPet.lv > ((achive.condValue / 100 - 1)*10 + achive.condValue % 100)) ? 1 : 0;
                break;
            case eCondition.EquipComposeAll: // 장비 제작
                // Adds today's weapon, armor and accessory compose counts for DailyQuest entries.
                // With any other content type, rCheck stays 0.
                if (achive.contentType == eContentType.DailyQuest)
                    rCheck = ((PlayerDailyRecord.composeWeaponCnt + PlayerDailyRecord.composeArmorCnt + PlayerDailyRecord.composeAccCnt) >= achive.condValue) ? 1 : 0;
                break;
            case eCondition.EquipComposeWeapon:
                // Applies the repeat formula to lifetime weapon composes for RepeatQuest, and
                // compares it directly with condValue otherwise. The armor and accessory cases
                // below work the same way.
                if (achive.contentType == eContentType.RepeatQuest)
                {
                    nQuestRepeatStaticTotal = achive.condValue * playQuestRepeat[achive.id - 1].totalCnt;
                    rCheck = (PlayerTotalRecord.composeWeaponCnt >= nQuestRepeatStaticTotal) ? ((PlayerTotalRecord.composeWeaponCnt - nQuestRepeatStaticTotal) / achive.condValue) : 0;
                }
                else
                    rCheck = (PlayerTotalRecord.composeWeaponCnt >= achive.condValue) ? 1 : 0;
                break;
            case eCondition.EquipComposeArmor:
                if (achive.contentType == eContentType.RepeatQuest)
                {
                    nQuestRepeatStaticTotal = achive.condValue * playQuestRepeat[achive.id - 1].totalCnt;
                    rCheck = (PlayerTotalRecord.composeArmorCnt >= nQuestRepeatStaticTotal) ? ((PlayerTotalRecord.composeArmorCnt - nQuestRepeatStaticTotal) / achive.condValue) : 0;
                }
                else
                    rCheck = (PlayerTotalRecord.composeArmorCnt >= achive.condValue) ? 1 : 0;
                break;
            case eCondition.EquipComposeAcc:
                if (achive.contentType == eContentType.RepeatQuest)
                {
                    nQuestRepeatStaticTotal = achive.condValue * playQuestRepeat[achive.id - 1].totalCnt;
                    rCheck = (PlayerTotalRecord.composeAccCnt >= nQuestRepeatStaticTotal) ? ((PlayerTotalRecord.composeAccCnt - nQuestRepeatStaticTotal) / achive.condValue) : 0;
                }
                else
                    rCheck = (PlayerTotalRecord.composeAccCnt >= achive.condValue) ? 1 : 0;
                break;
            case eCondition.EquipWeapon: // 무기 장착
                // A slot value of -1 means nothing is equipped there. The equip cases below test
                // the other slots the same way, so they reflect the current loadout, not past
                // actions.
                rCheck = (PlayData.weapon != -1) ? 1 : 0;
                break;
            case eCondition.EquipArmorCape: // 망토 장착
                rCheck = (PlayData.cape != -1) ? 1 : 0;
                break;
            case eCondition.EquipArmorHat: // 모자 장착
                rCheck = (PlayData.hat != -1) ? 1 : 0;
                break;
            case eCondition.EquipArmorShoes: // 신발 장착
                rCheck = (PlayData.shoes != -1) ? 1 : 0;
                break;
            case eCondition.EquipAccEar: // 귀걸이 장착
                rCheck = (PlayData.earring != -1) ? 1 : 0;
                break;
            case eCondition.EquipAccNeck: // 목걸이 장착
                rCheck = (PlayData.necklace != -1) ? 1 : 0;
                break;
            case eCondition.EquipAccRing: // 반지 장착
                rCheck = (PlayData.ring != -1) ? 1 : 0;
                break;
            case eCondition.EnhanceGear: // 장비 강화
                break;
            case eCondition.EnhanceWeapon: // 무기 강화
                tmpCnt = 0;
                // Walks the weapon gear dictionary, keys 1 through Count. EquipLvWeapon uses
                // GetGearTotalLevels for the same key instead.
                for (int i = 0; i < dicGearEquip[201].Count; i++) // D 무기 강화
                {
                    // Only owned items add to the total. Each adds its level minus 1, so an owned
                    // item still at level 1 adds nothing.
                    if (dicGearEquip[201][i + 1].have)
                        tmpCnt += (dicGearEquip[201][i + 1].level - 1);
                }
                rCheck = (tmpCnt >= achive.condValue) ? 1 : 0;
                break;
            case eCondition.EnhanceArmor: // 방어구 강화
                tmpCnt = 0;
                // Armor adds three gear dictionaries in turn. The cape, hat and shoes cases below
                // each take one of them alone.
                for (int i = 0; i < dicGearEquip[211].Count; i++)
                {
                    if (dicGearEquip[211][i + 1].have)
                        tmpCnt += (dicGearEquip[211][i + 1].level - 1);
                }
                for (int i = 0; i < dicGearEquip[212].Count; i++)
                {
                    if (dicGearEquip[212][i + 1].have)
                        tmpCnt += (dicGearEquip[212][i + 1].level - 1);
                }
                for (int i = 0; i < dicGearEquip[213].Count; i++)
                {
                    if (dicGearEquip[213][i + 1].have)
                        tmpCnt += (dicGearEquip[213][i + 1].level - 1);
                }
                rCheck = (tmpCnt >= achive.condValue) ? 1 : 0;
                break;
            case eCondition.EnhanceArmorCape: // 방어구망토 강화
                tmpCnt = 0;
                for (int i = 0; i < dicGearEquip[211].Count; i++)
                {
                    if (dicGearEquip[211][i + 1].have)
                        tmpCnt += (dicGearEquip[211][i + 1].level - 1);
                }
                rCheck = (tmpCnt >= achive.condValue) ? 1 : 0;
                break;
            case eCondition.EnhanceArmorHat: // 방어구모자 강화
                tmpCnt = 0;
                for (int i = 0; i < dicGearEquip[212].Count; i++)
                {
                    if (dicGearEquip[212][i + 1].have)
                        tmpCnt += (dicGearEquip[212][i + 1].level - 1);
                }
                rCheck = (tmpCnt >= achive.condValue) ? 1 : 0;
                break;
            case eCondition.EnhanceArmorShoes: // 방어구신발 강화
                tmpCnt = 0;
                for (int i = 0; i < dicGearEquip[213].Count; i++)
                {
                    if (dicGearEquip[213][i + 1].have)
                        tmpCnt += (dicGearEquip[213][i + 1].level - 1);
                }
                rCheck = (tmpCnt >= achive.condValue) ? 1 : 0;
                break;
            case eCondition.EnhanceAcc: // 장신구 강화
                tmpCnt = 0;
                // Accessories add three gear dictionaries. The earring, necklace and ring cases
                // below each take one of them, in the same order.
                for (int i = 0; i < dicGearEquip[221].Count; i++) // D 악세 강화
                {
                    if (dicGearEquip[221][i + 1].have)
                        tmpCnt += (dicGearEquip[221][i + 1].level - 1);
                }
                for (int i = 0; i < dicGearEquip[222].Count; i++) // 화 악세 강화
                {
                    if (dicGearEquip[222][i + 1].have)
                        tmpCnt += (dicGearEquip[222][i + 1].level - 1);
                }
                for (int i = 0; i < dicGearEquip[223].Count; i++) // 신 악세 강화
                {
                    if (dicGearEquip[223][i + 1].have)
                        tmpCnt += (dicGearEquip[223][i + 1].level - 1);
                }
                rCheck = (tmpCnt >= achive.condValue) ? 1 : 0;
                break;
            case eCondition.EnhanceAccEar: // 장신구귀걸이 강화
                tmpCnt = 0;
                for (int i = 0; i < dicGearEquip[221].Count; i++) // D 악세 강화
                {
                    if (dicGearEquip[221][i + 1].have)
                        tmpCnt += (dicGearEquip[221][i + 1].level - 1);
                }
                rCheck = (tmpCnt >= achive.condValue) ? 1 : 0;
                break;
            case eCondition.EnhanceAccNeck: // 장신구목걸이 강화
                tmpCnt = 0;
                for (int i = 0; i < dicGearEquip[222].Count; i++) // 화 악세 강화
                {
                    if (dicGearEquip[222][i + 1].have)
                        tmpCnt += (dicGearEquip[222][i + 1].level - 1);
                }
                rCheck = (tmpCnt >= achive.condValue) ? 1 : 0;
                break;
            case eCondition.EnhanceAccRing: // 장신구반지 강화
                tmpCnt = 0;
                for (int i = 0; i < dicGearEquip[223].Count; i++) // 신 악세 강화
                {
                    if (dicGearEquip[223][i + 1].have)
                        tmpCnt += (dicGearEquip[223][i + 1].level - 1);
                }
                rCheck = (tmpCnt >= achive.condValue) ? 1 : 0;
                break;
            case eCondition.EnhanceTreasure: // 보물 강화
                tmpCnt = 0;
                // Treasures follow the same owned-only rule, adding level minus 1 for each, over
                // dicGearTreasure keys 1 through Count.
                for (int i = 0; i < dicGearTreasure.Count; i++) // 보물 강화
                {
                    if (dicGearTreasure[i + 1].have)
                        tmpCnt += (dicGearTreasure[i + 1].level - 1);
                }
                rCheck = (tmpCnt >= achive.condValue) ? 1 : 0;
                break;
            case eCondition.PetEnhance: // 펫합계 강화
                // Pets use the owned-only level sum as well. tmpCnt starts from its initial 0
                // here.
                for (int i = 0; i < dicPet.Count; i++)
                {
                    if (dicPet[i + 1].have)
                    {
                        tmpCnt += (dicPet[i + 1].level - 1);
                    }
                }
                rCheck = (tmpCnt >= achive.condValue) ? 1 : 0;
                break;
            case eCondition.PetHave: // 특정 펫 보유
                // condValue is used as the pet key. The call throws if dicPet has no such key.
                rCheck = (dicPet[achive.condValue].have == true) ? 1 : 0;
                break;
            case eCondition.PetspiritCompose: // 펫정령 제작
                rCheck = (PlayerTotalRecord.composePetSpirit >= achive.condValue) ? 1 : 0;
                break;
            case eCondition.DailyQuestClear: // 일일 퀘스트 클리어
                // Compares today's count of cleared daily quests with condValue.
                rCheck = (PlayerDailyRecord.clearDailyQuest >= achive.condValue) ? 1 : 0;
                break;
            case eCondition.DailyQuestClearTotal: // 누적 일일 퀘스트 클리어
                break;
            case eCondition.EquipIcon: // 플레이어 아이콘 순서 번호 입수
                // The icon must equal condValue exactly, so choosing a different icon later turns
                // the result back to 0.
                rCheck = (PlayData.playerIcon == achive.condValue) ? 1 : 0;
                break;
            case eCondition.EquipTitle: // 플레이어 칭호 순서 번호 입수
                // Title also uses an exact match, so only the currently selected title satisfies
                // it.
                rCheck = (PlayData.playerTitle == achive.condValue) ? 1 : 0;
                break;
            case eCondition.UseDia: // 다이아 사용
                break;
            case eCondition.AutoBattle: // 자동 전투 설정
                // Reflects whether auto battle is on at the moment of the check.
                rCheck = (BattleMgr.GetAuto()) ? 1 : 0;
                break;
            case eCondition.RenameCnt: // 닉네임 변경
                rCheck = (PlayerTotalRecord.renameCnt >= achive.condValue) ? 1 : 0;
                break;
            case eCondition.ActivateADbuff: // ad 버프 사용
                // Holds if any of the three ad buff timers is still running. The cases below show
                // that index 0 is attack, 1 is exp and 2 is gold.
                rCheck = (PlayBuff.adTimer[0] > 0 ||
                    PlayBuff.adTimer[1] > 0 || PlayBuff.adTimer[2] > 0) ? 1 : 0;
                break;
            case eCondition.ActivateADbuffAtk: // 공격력 사용
                rCheck = (PlayBuff.adTimer[0] > 0) ? 1 : 0;
                break;
            case eCondition.ActivateADbuffExp: // 경험치 버프 사용
                rCheck = (PlayBuff.adTimer[1] > 0) ? 1 : 0;
                break;
            case eCondition.ActivateADbuffGold: // 골드 버프 사용
                rCheck = (PlayBuff.adTimer[2] > 0) ? 1 : 0;
                break;
            case eCondition.ADbuffAtkLv: // 공격력 버프 레벨
                // Buff levels only need to reach condValue. The exp and gold level cases below
                // work the same way.
                rCheck = (PlayBuff.atkLv >= achive.condValue) ? 1 : 0;
                break;
            case eCondition.ADbuffExpLv: // 경험치 버프 레벨
                rCheck = (PlayBuff.expLv >= achive.condValue) ? 1 : 0;
                break;
            case eCondition.ADbuffGoldLv: // 골드 버프 레벨
                rCheck = (PlayBuff.goldLv >= achive.condValue) ? 1 : 0;
                break;
            case eCondition.EventQuestDayClear:
                // This is the only case that uses the clearAllDay parameter. It passes clearAllDay
                // to the event-quest day count, so callers that leave out the argument pass 0.
                rCheck = (GetPlayEventQuestDayClearCount(clearAllDay) >= achive.condValue) ? 1 : 0;
                break;
            case eCondition.Etc: // 기타 전용
                break;
        }
        // Cases that returned early (the skill, awakening and grade-wide equipment checks) never
        // reach this line.
        return rCheck;
    }
}
