/*
 * Computes how far the player has progressed on one achievement or quest condition by reading the
 * player state held elsewhere in DataHandler: play records, dungeon progress, gear, skill, costume
 * and pet dictionaries, and buff timers. A single switch on the condition picks the data to read.
 * For several conditions the achievement's content type then chooses between daily records,
 * lifetime records, or lifetime records minus the portion already used by earlier completions of a
 * repeat quest. The result is a count, a level sum or a 0/1 flag, and -1 marks a condition with no
 * case. Some cases delegate to isClearAchievements, and the grade-set cases build their own
 * achievement objects to feed it.
 */
using System.Collections.Generic;
using UnityEngine;
using IVData;

/// <summary>
/// 
/// 
///  핸들러는 절대 데이터를 가진 변수를 가지지 않는다. 
///  필요에 따라 데이터 변수를 생성해서 사용하는것은 가능
/// 
/// 
/// 
/// 
/// </summary>
public static partial class DataHandler
{
    //=========================================================

    public static int GetAchievementValue(TorbeLor.nAchivement achive)
    {
        // ret is the value returned by every case that breaks instead of returning directly. It
        // stays 0 for the cases that assign nothing else, so callers cannot tell a missing record
        // from zero progress.
        int ret = 0;
        // cnt_0 is the counter for the costume cases, which count owned items one at a time.
        int cnt_0 = 0;
        int cnt_1 = 0;
        // cnt_sum accumulates level and count totals. Each call runs exactly one case, so it is 0
        // when any case starts, whether or not that case resets it.
        int cnt_sum = 0;

        // The condition alone picks the branch. contentType only changes which record a branch
        // reads, and the same condition gives different numbers for a daily quest, a repeat quest
        // and a lifetime achievement.
        switch (achive.condition)
        {

            case TorbeLor.eCondition.StageClear:
                // Stage progress comes from GetMaxStage, with no split by content type, so daily
                // and lifetime entries on this condition report the same number.
                ret = GetMaxStage();
                break;

            //--------------- 캐릭터 육성 ---------------

            //캐릭터
            case TorbeLor.eCondition.PlayerLv:
                // playerLv is cast to int, so any fractional part is dropped before the comparison
                // the caller makes.
                ret = (int)PlayData.playerLv;
                break;
            case TorbeLor.eCondition.PlayerAwaken:
                // Subtracting 1 makes the starting level report as 0 progress. For example, lv 1
                // gives 0 and lv 4 gives 3.
                ret = (int)PlayDgAwaken.lv - 1;
                break;

            //--------------- 플레이 통계 ---------------

            //정보
            case TorbeLor.eCondition.PlayTimeM:
                // Daily quests read the per-day record. Every other content type reads the
                // lifetime total, so a daily and a lifetime entry on the same condition track
                // separate counters.
                if (achive.contentType == TorbeLor.eContentType.DailyQuest) ret = PlayerDailyRecord.playTime;
                else ret = PlayerTotalRecord.playTime;
                break;
            case TorbeLor.eCondition.PlayTimeH:
                // Integer division by 60 truncates, so 150 in the field that PlayTimeM reports
                // unscaled gives 2 here, and 59 gives 0. This case always reads the lifetime
                // record, whatever the content type.
                ret = PlayerTotalRecord.playTime / 60;
                break;


            case TorbeLor.eCondition.PlayAtttend:
                // Both DailyQuest and QuestMission read the per-day attendance count, and only
                // other content types read the lifetime count.
                if (achive.contentType == TorbeLor.eContentType.DailyQuest) ret = PlayerDailyRecord.attendCnt;
                else if (achive.contentType == TorbeLor.eContentType.QuestMission) ret = PlayerDailyRecord.attendCnt;
                else ret = PlayerTotalRecord.attendCnt;
                break;


            //전투
            case TorbeLor.eCondition.MonsterCnt:
                // A repeat quest reports only the kills beyond those already used up by earlier
                // completions. The index is id - 1, so repeat quest ids start at 1 and id 1 reads
                // playQuestRepeat[0]. Example: condValue 10, totalCnt 3, monsterKill 45 gives 45 -
                // 30 = 15.
                if (achive.contentType == TorbeLor.eContentType.DailyQuest)
                    ret = PlayerDailyRecord.monsterKill;
                else if (achive.contentType == TorbeLor.eContentType.RepeatQuest)
                    ret = PlayerTotalRecord.monsterKill - (achive.condValue * playQuestRepeat[achive.id - 1].totalCnt);
                else ret = PlayerTotalRecord.monsterKill;
                break;
            case TorbeLor.eCondition.EliteCnt:
                // Elite and boss kill conditions report 0 in every player state.
                ret = 0;
                break;
            case TorbeLor.eCondition.BossCnt:
                ret = 0;
                break;

            case TorbeLor.eCondition.GachaAll:
                // The daily branch sums four gacha counters including treasure. The repeat and
                // lifetime branches sum the weapon, armor and accessory counters only, so treasure
                // draws change the daily value but not the other two.
                if (achive.contentType == TorbeLor.eContentType.DailyQuest)
                    ret = PlayerDailyRecord.gachaWeaponCnt + PlayerDailyRecord.gachaArmorCnt + PlayerDailyRecord.gachaAccCnt + PlayerDailyRecord.gachaTreasureCnt;
                else if (achive.contentType == TorbeLor.eContentType.RepeatQuest)
                    ret = PlayerTotalRecord.gachaWeaponCnt + PlayerTotalRecord.gachaArmorCnt + PlayerTotalRecord.gachaAccCnt - (achive.condValue * playQuestRepeat[achive.id - 1].totalCnt);
                else ret = PlayerTotalRecord.gachaWeaponCnt + PlayerTotalRecord.gachaArmorCnt + PlayerTotalRecord.gachaAccCnt;
                break;

            case TorbeLor.eCondition.GachaWeapon:
                // Same repeat-quest rule as the kill count. Example: gachaWeaponCnt 25, condValue
                // 10, totalCnt 2 gives 25 - 20 = 5 toward the next completion.
                if (achive.contentType == TorbeLor.eContentType.RepeatQuest)
                    ret = PlayerTotalRecord.gachaWeaponCnt - (achive.condValue * playQuestRepeat[achive.id - 1].totalCnt);
                else ret = PlayerTotalRecord.gachaWeaponCnt;
                break;
            case TorbeLor.eCondition.GachaArmor:
                if (achive.contentType == TorbeLor.eContentType.RepeatQuest)
                    ret = PlayerTotalRecord.gachaArmorCnt - (achive.condValue * playQuestRepeat[achive.id - 1].totalCnt);
                else ret = PlayerTotalRecord.gachaArmorCnt;
                break;
            case TorbeLor.eCondition.GachaAcc:
                if (achive.contentType == TorbeLor.eContentType.RepeatQuest)
                    ret = PlayerTotalRecord.gachaAccCnt - (achive.condValue * playQuestRepeat[achive.id - 1].totalCnt);
                else ret = PlayerTotalRecord.gachaAccCnt;
                break;
            case TorbeLor.eCondition.GachaTreasure:
                // Treasure draws have no repeat or daily split and always report the lifetime
                // counter.
                ret = PlayerTotalRecord.gachaTreasureCnt;
                break;
            case TorbeLor.eCondition.GachaWeaponLv:
                // Gacha levels are read from PlayData rather than the play records, so they are
                // the same for every content type.
                ret = PlayData.gachaWeaponLv;
                break;
            case TorbeLor.eCondition.GachaArmorLv:
                ret = PlayData.gachaArmorLv;
                break;
            case TorbeLor.eCondition.GachaAccLv:
                ret = PlayData.gachaAccLv;
                break;


            //--------------- 캐릭터 강화 ---------------

            //강화
            case TorbeLor.eCondition.EnhanceGoldAll:
                // Adds the raw levels of char stats 1, 2 and 3 with no -1 offset, so three stats
                // at level 1 already report 3.
                ret = GetCharStat(1).level + GetCharStat(2).level + GetCharStat(3).level;
                break;
            case TorbeLor.eCondition.EnhanceGoldAtk:
                // GetCharStat(1) is the stat this Atk case reads, and the repeat rule removes
                // condValue levels per earlier completion.
                if (achive.contentType == TorbeLor.eContentType.RepeatQuest)
                    ret = GetCharStat(1).level - (achive.condValue * playQuestRepeat[achive.id - 1].totalCnt);
                else ret = GetCharStat(1).level;
                break;
            case TorbeLor.eCondition.EnhanceGoldHp:
                if (achive.contentType == TorbeLor.eContentType.RepeatQuest)
                    ret = GetCharStat(2).level - (achive.condValue * playQuestRepeat[achive.id - 1].totalCnt);
                else ret = GetCharStat(2).level;
                break;

            case TorbeLor.eCondition.EnhanceGoldAtkCount:
                // Unlike EnhanceGoldAtk, the Count variants subtract repeat progress whatever the
                // content type. Any achievement on these conditions therefore needs a valid
                // playQuestRepeat entry at id - 1.
                ret = GetCharStat(1).level - (achive.condValue * playQuestRepeat[achive.id - 1].totalCnt);
                break;
            case TorbeLor.eCondition.EnhanceGoldHpCount:
                ret = GetCharStat(2).level - (achive.condValue * playQuestRepeat[achive.id - 1].totalCnt);
                break;


            //강화 포인트
            case TorbeLor.eCondition.EnhancePointAll:
                Dictionary<int, TorbeLor.dCharStat> charLvPointDic = GetCharLvPoints();
                // The loop starts at key 1 and reads keys 1 through Count.
                // Each term is level - 1, so a stat still at level 1 adds nothing. This
                // case returns directly instead of breaking.
                for (int i = 1; i < charLvPointDic.Count + 1; i++)
                {
                    // A missing key in that range throws KeyNotFoundException from the Dictionary
                    // indexer. Example: levels 3, 1 and 5 under keys 1 to 3 give 2 + 0 + 4 = 6.
                    cnt_sum = cnt_sum + (charLvPointDic[i].level - 1);
                }
                return cnt_sum;
            case TorbeLor.eCondition.EnhancePointAtk:
                // The level is cast to int here, and unlike the loop above no 1 is subtracted.
                ret = (int)GetCharLvPoint(1).level;
                break;
            case TorbeLor.eCondition.EnhancePointHp:
                ret = (int)GetCharLvPoint(2).level;
                break;


            //--------------- 스킬 육성 ---------------

            case TorbeLor.eCondition.SkillEquip:
                // Returns whatever isClearAchievements produces with no clamping, so values other
                // than 0 and 1 pass straight through to the caller.
                ret = isClearAchievements(achive, 0);
                break;
            case TorbeLor.eCondition.SkillLvAll:
                // GetSkillTotalLevels returns an array, and only element 0 is used as the progress
                // value.
                ret = GetSkillTotalLevels()[0];
                break;
            case TorbeLor.eCondition.SkillLvActive:
                for (int i = 0; i < dicSkillActive.Count; i++)
                {
                    // Only active skills whose openLv is at or below the player level are counted,
                    // each adding level - 1. Example: open skills at levels 3 and 1 plus a locked
                    // skill at level 5 give 2 + 0 = 2.
                    if (dicSkillActive[i + 1].openLv <= PlayData.playerLv)
                        cnt_sum += dicSkillActive[i + 1].level - 1;
                }
                ret = cnt_sum;
                break;
            case TorbeLor.eCondition.SkillLvPassive:
                for (int i = 0; i < dicSkillPassive.Count; i++)
                {
                    // Passive skills have no openLv filter, and every entry under keys 1 to Count
                    // adds level - 1.
                    cnt_sum += dicSkillPassive[i + 1].level - 1;
                }
                ret = cnt_sum;
                break;

            //--------------- 코스튬 ---------------

            //장비
            case TorbeLor.eCondition.ChangeAbility:
                // The delegated result is clamped to a flag, and any positive value becomes 1.
                ret = isClearAchievements(achive, 0) > 0 ? 1 : 0;
                break;
            case TorbeLor.eCondition.CosHave:
                // condValue is cast to int and used as the cloth id to look up, so the requirement
                // value names the item, not a count.
                ret = GetCosCloth((int)achive.condValue).have ? 1 : 0;
                break;
            case TorbeLor.eCondition.CosCnt:
                cnt_0 = 0;
                for (int i = 1; i < dicCosCloth.Count + 1; i++)
                {
                    // The loop walks keys 1 to Count but looks ownership up by each entry's own id
                    // field, so an entry whose id differs from its key is checked under its id.
                    int id = dicCosCloth[i].id;
                    if (GetCosCloth(id).have) cnt_0++;
                }
                ret = cnt_0;
                break;

            //코스튬 세트
            case TorbeLor.eCondition.CosSetHave:
                ret = 0;
                break;
            case TorbeLor.eCondition.CosSetCnt:
                // cnt_0 is still 0 from its declaration. Each set counts once when IsHaveClothSet
                // reports it owned for the entry's id.
                for (int i = 1; i < dicCosClothSet.Count + 1; i++)
                {
                    int id = dicCosClothSet[i].id;
                    if (IsHaveClothSet(id)) cnt_0++;
                }
                ret = cnt_0;
                break;

            //--------------- 장비 강화 ---------------

            //전체
            case TorbeLor.eCondition.EquipHaveAll:
                // Each grade-set check builds three Title achievements for the weapon, armor and
                // accessory sub-conditions and asks isClearAchievements about each in turn. The
                // first result of 0 or less returns 0 at once and skips the rest, and 1 is
                // reported only when all three pass.
                if (isClearAchievements(new TorbeLor.nAchivement(TorbeLor.eContentType.Title, TorbeLor.eCondition.EquipHaveWeaponAll, 1, 1), 0) <= 0) return 0;
                if (isClearAchievements(new TorbeLor.nAchivement(TorbeLor.eContentType.Title, TorbeLor.eCondition.EquipHaveArmorAll, 1, 1), 0) <= 0) return 0;
                if (isClearAchievements(new TorbeLor.nAchivement(TorbeLor.eContentType.Title, TorbeLor.eCondition.EquipHaveAccAll, 1, 1), 0) <= 0) return 0;
                ret = 1;
                break;
            case TorbeLor.eCondition.EquipHaveD:
                // Same short-circuit pattern as above, applied to the D grade sub-conditions. The
                // later grade cases repeat it with their own sub-conditions.
                if (isClearAchievements(new TorbeLor.nAchivement(TorbeLor.eContentType.Title, TorbeLor.eCondition.EquipHaveWeaponD, 1, 1), 0) <= 0) return 0;
                if (isClearAchievements(new TorbeLor.nAchivement(TorbeLor.eContentType.Title, TorbeLor.eCondition.EquipHaveArmorD, 1, 1), 0) <= 0) return 0;
                if (isClearAchievements(new TorbeLor.nAchivement(TorbeLor.eContentType.Title, TorbeLor.eCondition.EquipHaveAccD, 1, 1), 0) <= 0) return 0;
                ret = 1;
                break;
            case TorbeLor.eCondition.EquipHaveC:
                if (isClearAchievements(new TorbeLor.nAchivement(TorbeLor.eContentType.Title, TorbeLor.eCondition.EquipHaveWeaponC, 1, 1), 0) <= 0) return 0;
                if (isClearAchievements(new TorbeLor.nAchivement(TorbeLor.eContentType.Title, TorbeLor.eCondition.EquipHaveArmorC, 1, 1), 0) <= 0) return 0;
                if (isClearAchievements(new TorbeLor.nAchivement(TorbeLor.eContentType.Title, TorbeLor.eCondition.EquipHaveAccC, 1, 1), 0) <= 0) return 0;
                ret = 1;
                break;
            case TorbeLor.eCondition.EquipHaveB:
                if (isClearAchievements(new TorbeLor.nAchivement(TorbeLor.eContentType.Title, TorbeLor.eCondition.EquipHaveWeaponB, 1, 1), 0) <= 0) return 0;
                if (isClearAchievements(new TorbeLor.nAchivement(TorbeLor.eContentType.Title, TorbeLor.eCondition.EquipHaveArmorB, 1, 1), 0) <= 0) return 0;
                if (isClearAchievements(new TorbeLor.nAchivement(TorbeLor.eContentType.Title, TorbeLor.eCondition.EquipHaveAccB, 1, 1), 0) <= 0) return 0;
                ret = 1;
                break;
            case TorbeLor.eCondition.EquipHaveA:
                if (isClearAchievements(new TorbeLor.nAchivement(TorbeLor.eContentType.Title, TorbeLor.eCondition.EquipHaveWeaponA, 1, 1), 0) <= 0) return 0;
                if (isClearAchievements(new TorbeLor.nAchivement(TorbeLor.eContentType.Title, TorbeLor.eCondition.EquipHaveArmorA, 1, 1), 0) <= 0) return 0;
                if (isClearAchievements(new TorbeLor.nAchivement(TorbeLor.eContentType.Title, TorbeLor.eCondition.EquipHaveAccA, 1, 1), 0) <= 0) return 0;
                ret = 1;
                break;
            case TorbeLor.eCondition.EquipHaveS:
                if (isClearAchievements(new TorbeLor.nAchivement(TorbeLor.eContentType.Title, TorbeLor.eCondition.EquipHaveWeaponS, 1, 1), 0) <= 0) return 0;
                if (isClearAchievements(new TorbeLor.nAchivement(TorbeLor.eContentType.Title, TorbeLor.eCondition.EquipHaveArmorS, 1, 1), 0) <= 0) return 0;
                if (isClearAchievements(new TorbeLor.nAchivement(TorbeLor.eContentType.Title, TorbeLor.eCondition.EquipHaveAccS, 1, 1), 0) <= 0) return 0;
                ret = 1;
                break;
            case TorbeLor.eCondition.EquipHaveSS:
                if (isClearAchievements(new TorbeLor.nAchivement(TorbeLor.eContentType.Title, TorbeLor.eCondition.EquipHaveWeaponSS, 1, 1), 0) <= 0) return 0;
                if (isClearAchievements(new TorbeLor.nAchivement(TorbeLor.eContentType.Title, TorbeLor.eCondition.EquipHaveArmorSS, 1, 1), 0) <= 0) return 0;
                if (isClearAchievements(new TorbeLor.nAchivement(TorbeLor.eContentType.Title, TorbeLor.eCondition.EquipHaveAccSS, 1, 1), 0) <= 0) return 0;
                ret = 1;
                break;
            case TorbeLor.eCondition.EquipHaveSR:
                if (isClearAchievements(new TorbeLor.nAchivement(TorbeLor.eContentType.Title, TorbeLor.eCondition.EquipHaveWeaponSR, 1, 1), 0) <= 0) return 0;
                if (isClearAchievements(new TorbeLor.nAchivement(TorbeLor.eContentType.Title, TorbeLor.eCondition.EquipHaveArmorSR, 1, 1), 0) <= 0) return 0;
                if (isClearAchievements(new TorbeLor.nAchivement(TorbeLor.eContentType.Title, TorbeLor.eCondition.EquipHaveAccSR, 1, 1), 0) <= 0) return 0;
                ret = 1;
                break;


            //무기
            case TorbeLor.eCondition.EquipHaveWeaponAll:
                cnt_sum = 0;
                // Adds the owned counts over every slot of arrHaveWeapon.
                for (int i = 0; i < arrHaveWeapon.Length; i++)
                {
                    cnt_sum = cnt_sum + arrHaveWeapon[i];
                }
                // The flag is 1 only once the total reaches 28. Example: a total of 27 gives 0 and
                // 28 gives 1.
                ret = cnt_sum < 28 ? 0 : 1;
                break;
            case TorbeLor.eCondition.EquipHaveWeaponD:
                // arrHaveWeapon holds one count per grade, indexed 0 to 6 in the order D, C, B, A,
                // S, SS, SR that these cases use. A grade counts as done at 4 or more.
                ret = arrHaveWeapon[0] < 4 ? 0 : 1;
                break;
            case TorbeLor.eCondition.EquipHaveWeaponC:
                ret = arrHaveWeapon[1] < 4 ? 0 : 1;
                break;
            case TorbeLor.eCondition.EquipHaveWeaponB:
                ret = arrHaveWeapon[2] < 4 ? 0 : 1;
                break;
            case TorbeLor.eCondition.EquipHaveWeaponA:
                ret = arrHaveWeapon[3] < 4 ? 0 : 1;
                break;
            case TorbeLor.eCondition.EquipHaveWeaponS:
                ret = arrHaveWeapon[4] < 4 ? 0 : 1;
                break;
            case TorbeLor.eCondition.EquipHaveWeaponSS:
                ret = arrHaveWeapon[5] < 4 ? 0 : 1;
                break;
            case TorbeLor.eCondition.EquipHaveWeaponSR:
                ret = arrHaveWeapon[6] < 4 ? 0 : 1;
                break;

            //방어구
            case TorbeLor.eCondition.EquipHaveArmorAll:
                cnt_sum = 0;
                // foreach over the two-dimensional array visits every element of every row, so the
                // total spans all rows and grades. The flag below needs it to reach 84.
                foreach (int item in arrHaveArmor)
                {
                    cnt_sum = cnt_sum + item;
                }
                ret = cnt_sum < 84 ? 0 : 1;
                break;
            case TorbeLor.eCondition.EquipHaveArmorD:
                // arrHaveArmor is indexed [row, grade]. All three rows at this grade must hold 4
                // or more, and any single row below 4 makes the flag 0.
                ret = arrHaveArmor[0, 0] < 4
                    || arrHaveArmor[1, 0] < 4
                    || arrHaveArmor[2, 0] < 4
                    ? 0 : 1;
                break;
            case TorbeLor.eCondition.EquipHaveArmorC:
                ret = arrHaveArmor[0, 1] < 4
                    || arrHaveArmor[1, 1] < 4
                    || arrHaveArmor[2, 1] < 4
                    ? 0 : 1;
                break;
            case TorbeLor.eCondition.EquipHaveArmorB:
                ret = arrHaveArmor[0, 2] < 4
                    || arrHaveArmor[1, 2] < 4
                    || arrHaveArmor[2, 2] < 4
                    ? 0 : 1;
                break;
            case TorbeLor.eCondition.EquipHaveArmorA:
                ret = arrHaveArmor[0, 3] < 4
                    || arrHaveArmor[1, 3] < 4
                    || arrHaveArmor[2, 3] < 4
                    ? 0 : 1;
                break;
            case TorbeLor.eCondition.EquipHaveArmorS:
                ret = arrHaveArmor[0, 4] < 4
                    || arrHaveArmor[1, 4] < 4
                    || arrHaveArmor[2, 4] < 4
                    ? 0 : 1;
                break;
            case TorbeLor.eCondition.EquipHaveArmorSS:
                ret = arrHaveArmor[0, 5] < 4
                    || arrHaveArmor[1, 5] < 4
                    || arrHaveArmor[2, 5] < 4
                    ? 0 : 1;
                break;
            case TorbeLor.eCondition.EquipHaveArmorSR:
                ret = arrHaveArmor[0, 6] < 4
                    || arrHaveArmor[1, 6] < 4
                    || arrHaveArmor[2, 6] < 4
                    ? 0 : 1;
                break;

            //장신구
            case TorbeLor.eCondition.EquipHaveAccAll:
                // Accessories use the same total rule as armor: the sum over every element must
                // reach 84.
                cnt_sum = 0;
                foreach (int item in arrHaveAcc)
                {
                    cnt_sum = cnt_sum + item;
                }
                ret = cnt_sum < 84 ? 0 : 1;
                break;
            case TorbeLor.eCondition.EquipHaveAccD:
                // Same rule as the armor grades: all three accessory rows at grade column 0 must
                // reach 4.
                ret = arrHaveAcc[0, 0] < 4
                    || arrHaveAcc[1, 0] < 4
                    || arrHaveAcc[2, 0] < 4
                    ? 0 : 1;
                break;
            case TorbeLor.eCondition.EquipHaveAccC:
                ret = arrHaveAcc[0, 1] < 4
                    || arrHaveAcc[1, 1] < 4
                    || arrHaveAcc[2, 1] < 4
                    ? 0 : 1;
                break;
            case TorbeLor.eCondition.EquipHaveAccB:
                ret = arrHaveAcc[0, 2] < 4
                    || arrHaveAcc[1, 2] < 4
                    || arrHaveAcc[2, 2] < 4
                    ? 0 : 1;
                break;
            case TorbeLor.eCondition.EquipHaveAccA:
                ret = arrHaveAcc[0, 3] < 4
                    || arrHaveAcc[1, 3] < 4
                    || arrHaveAcc[2, 3] < 4
                    ? 0 : 1;
                break;
            case TorbeLor.eCondition.EquipHaveAccS:
                ret = arrHaveAcc[0, 4] < 4
                    || arrHaveAcc[1, 4] < 4
                    || arrHaveAcc[2, 4] < 4
                    ? 0 : 1;
                break;
            case TorbeLor.eCondition.EquipHaveAccSS:
                ret = arrHaveAcc[0, 5] < 4
                    || arrHaveAcc[1, 5] < 4
                    || arrHaveAcc[2, 5] < 4
                    ? 0 : 1;
                break;
            case TorbeLor.eCondition.EquipHaveAccSR:
                ret = arrHaveAcc[0, 6] < 4
                    || arrHaveAcc[1, 6] < 4
                    || arrHaveAcc[2, 6] < 4
                    ? 0 : 1;
                break;


            //개별 장비
            case TorbeLor.eCondition.EquipHaveWeaponNOne:
                // These single-item checks need only 1 owned at the given weapon index, 0 to 6 in
                // case order.
                ret = arrHaveWeapon[0] < 1 ? 0 : 1;
                break;
            case TorbeLor.eCondition.EquipHaveWeaponROne:
                ret = arrHaveWeapon[1] < 1 ? 0 : 1;
                break;
            case TorbeLor.eCondition.EquipHaveWeaponEOne:
                ret = arrHaveWeapon[2] < 1 ? 0 : 1;
                break;
            case TorbeLor.eCondition.EquipHaveWeaponUOne:
                ret = arrHaveWeapon[3] < 1 ? 0 : 1;
                break;
            case TorbeLor.eCondition.EquipHaveWeaponLOne:
                ret = arrHaveWeapon[4] < 1 ? 0 : 1;
                break;
            case TorbeLor.eCondition.EquipHaveWeaponHOne:
                ret = arrHaveWeapon[5] < 1 ? 0 : 1;
                break;
            case TorbeLor.eCondition.EquipHaveWeaponMOne:
                ret = arrHaveWeapon[6] < 1 ? 0 : 1;
                break;

            case TorbeLor.eCondition.EquipHaveEarNOne:
                // The Ear checks read only row 0 of arrHaveAcc, one grade column per case, and
                // need at least 1 owned.
                ret = arrHaveAcc[0, 0] < 1 ? 0 : 1;
                break;
            case TorbeLor.eCondition.EquipHaveEarROne:
                ret = arrHaveAcc[0, 1] < 1 ? 0 : 1;
                break;
            case TorbeLor.eCondition.EquipHaveEarEOne:
                ret = arrHaveAcc[0, 2] < 1 ? 0 : 1;
                break;
            case TorbeLor.eCondition.EquipHaveEarUOne:
                ret = arrHaveAcc[0, 3] < 1 ? 0 : 1;
                break;
            case TorbeLor.eCondition.EquipHaveEarLOne:
                ret = arrHaveAcc[0, 4] < 1 ? 0 : 1;
                break;
            case TorbeLor.eCondition.EquipHaveEarHOne:
                ret = arrHaveAcc[0, 5] < 1 ? 0 : 1;
                break;
            case TorbeLor.eCondition.EquipHaveEarMOne:
                ret = arrHaveAcc[0, 6] < 1 ? 0 : 1;
                break;


            //--------------- 던전 ---------------

            //던전 도전
            case TorbeLor.eCondition.DgTryAll:
                // Sums the attempt counts of the four dungeon records. The per-dungeon cases below
                // read the same fields individually.
                ret = PlayDgGold.totalTry + PlayDgReinStone.totalTry + PlayDgAwakenStone.totalTry + PlayDgPet.totalTry;
                break;
            case TorbeLor.eCondition.DgTryGold:
                ret = PlayDgGold.totalTry;
                break;
            case TorbeLor.eCondition.DgTryEnhance:
                ret = PlayDgReinStone.totalTry;
                break;
            case TorbeLor.eCondition.DgTryAwaken:
                ret = PlayDgAwakenStone.totalTry;
                break;
            case TorbeLor.eCondition.DgTryPet:
                ret = PlayDgPet.totalTry;
                break;

            //던전 클리어
            case TorbeLor.eCondition.DgClearAll:
                // Clear totals use the same four records as the attempt totals, summing totalClear
                // instead.
                ret = PlayDgGold.totalClear + PlayDgReinStone.totalClear + PlayDgAwakenStone.totalClear + PlayDgPet.totalClear;
                break;
            case TorbeLor.eCondition.DgClearGold:
                ret = PlayDgGold.totalClear;
                break;
            case TorbeLor.eCondition.DgClearEnhance:
                ret = PlayDgReinStone.totalClear;
                break;
            case TorbeLor.eCondition.DgClearAwaken:
                ret = PlayDgAwakenStone.totalClear;
                break;
            case TorbeLor.eCondition.DgClearPet:
                ret = PlayDgPet.totalClear;
                break;

            //던전 레벨
            case TorbeLor.eCondition.DgStageGold:
                // The gold and rein-stone dungeon levels are cast to int, while the awaken-stone
                // and pet levels below are assigned without a cast.
                ret = (int)PlayDgGold.lv;
                break;
            case TorbeLor.eCondition.DgStageEnhance:
                ret = (int)PlayDgReinStone.lv;
                break;
            case TorbeLor.eCondition.DgStageAwaken:
                ret = PlayDgAwakenStone.lv;
                break;
            case TorbeLor.eCondition.DgStagePet:
                ret = PlayDgPet.lv;
                break;


            //--------------- 가챠 ---------------

            //합성
            case TorbeLor.eCondition.EquipComposeAll:
                // Only the All variant has a daily branch, and it sums the three daily compose
                // counters.
                if (achive.contentType == TorbeLor.eContentType.DailyQuest)
                    ret = PlayerDailyRecord.composeWeaponCnt + PlayerDailyRecord.composeArmorCnt + PlayerDailyRecord.composeAccCnt;
                else ret = PlayerTotalRecord.composeWeaponCnt + PlayerTotalRecord.composeArmorCnt + PlayerTotalRecord.composeAccCnt;
                break;
            case TorbeLor.eCondition.EquipComposeWeapon:
                // Per-type compose counts use the repeat-quest subtraction. All other content
                // types get the raw lifetime count.
                if (achive.contentType == TorbeLor.eContentType.RepeatQuest)
                    ret = PlayerTotalRecord.composeWeaponCnt - (achive.condValue * playQuestRepeat[achive.id - 1].totalCnt);
                else ret = PlayerTotalRecord.composeWeaponCnt;
                break;
            case TorbeLor.eCondition.EquipComposeArmor:
                if (achive.contentType == TorbeLor.eContentType.RepeatQuest)
                    ret = PlayerTotalRecord.composeArmorCnt - (achive.condValue * playQuestRepeat[achive.id - 1].totalCnt);
                else ret = PlayerTotalRecord.composeArmorCnt;
                break;
            case TorbeLor.eCondition.EquipComposeAcc:
                if (achive.contentType == TorbeLor.eContentType.RepeatQuest)
                    ret = PlayerTotalRecord.composeAccCnt - (achive.condValue * playQuestRepeat[achive.id - 1].totalCnt);
                else ret = PlayerTotalRecord.composeAccCnt;
                break;


            //강화
            case TorbeLor.eCondition.EquipLvAll:
                // Adds element 0 of GetGearTotalLevels for seven gear keys. It equals the weapon,
                // armor and accessory level cases below added together.
                ret = GetGearTotalLevels(201)[0]
                    + GetGearTotalLevels(211)[0]
                    + GetGearTotalLevels(212)[0]
                    + GetGearTotalLevels(213)[0]
                    + GetGearTotalLevels(221)[0]
                    + GetGearTotalLevels(222)[0]
                    + GetGearTotalLevels(223)[0];
                break;

            //강화 부분
            case TorbeLor.eCondition.EquipLvWeapon:
                ret = GetGearTotalLevels(201)[0];
                break;
            case TorbeLor.eCondition.EquipLvArmor:
                // Keys 211, 212 and 213 make up the armor group and 221, 222 and 223 the accessory
                // group, the same grouping the Enhance cases further down use.
                ret = GetGearTotalLevels(211)[0]
                    + GetGearTotalLevels(212)[0]
                    + GetGearTotalLevels(213)[0];
                break;
            case TorbeLor.eCondition.EquipLvAcc:
                ret = GetGearTotalLevels(221)[0]
                    + GetGearTotalLevels(222)[0]
                    + GetGearTotalLevels(223)[0];
                break;
            case TorbeLor.eCondition.EquipLvTreasure:
                // Treasure level progress reports 0 in every state.
                ret = 0;
                break;

            //강화 개별
            case TorbeLor.eCondition.EquipWeapon:
            // These seven labels fall through to one body, so each passes the original achievement
            // to isClearAchievements and gets a 0/1 flag back.
            case TorbeLor.eCondition.EquipArmorCape:
            case TorbeLor.eCondition.EquipArmorHat:
            case TorbeLor.eCondition.EquipArmorShoes:
            case TorbeLor.eCondition.EquipAccEar:
            case TorbeLor.eCondition.EquipAccNeck:
            case TorbeLor.eCondition.EquipAccRing:
                ret = isClearAchievements(achive, 0) > 0 ? 1 : 0;
                break;

            case TorbeLor.eCondition.EnhanceGear:
                // The general gear enhance condition reports 0 in every state.
                ret = 0;
                break;
            case TorbeLor.eCondition.EnhanceWeapon:
                cnt_sum = 0;
                // Only owned gear counts, and each owned item adds level - 1. Keys must run 1 to
                // Count. Example: owned level 5, unowned level 3 and owned level 1 give 4 + 0 = 4.
                // cnt_sum + level - 1 evaluates left to right, the same as adding level - 1.
                for (int i = 0; i < dicGearEquip[201].Count; i++)
                {
                    if (dicGearEquip[201][i + 1].have)
                        cnt_sum = cnt_sum + dicGearEquip[201][i + 1].level - 1;
                }
                ret = cnt_sum;
                break;
            case TorbeLor.eCondition.EnhanceArmor:
                cnt_sum = 0;
                // The armor total runs the same owned-only sum over keys 211, 212 and 213 in turn,
                // so it equals Cape plus Hat plus Shoes.
                for (int i = 0; i < dicGearEquip[211].Count; i++)
                {
                    if (dicGearEquip[211][i + 1].have)
                        cnt_sum = cnt_sum + dicGearEquip[211][i + 1].level - 1;
                }
                for (int i = 0; i < dicGearEquip[212].Count; i++)
                {
                    if (dicGearEquip[212][i + 1].have)
                        cnt_sum = cnt_sum + dicGearEquip[212][i + 1].level - 1;
                }
                for (int i = 0; i < dicGearEquip[213].Count; i++)
                {
                    if (dicGearEquip[213][i + 1].have)
                        cnt_sum = cnt_sum + dicGearEquip[213][i + 1].level - 1;
                }
                ret = cnt_sum;
                break;
            case TorbeLor.eCondition.EnhanceArmorCape:
                cnt_sum = 0;
                // Cape, Hat and Shoes each sum one armor key alone with the same owned-only level
                // - 1 rule.
                for (int i = 0; i < dicGearEquip[211].Count; i++)
                {
                    if (dicGearEquip[211][i + 1].have)
                        cnt_sum = cnt_sum + dicGearEquip[211][i + 1].level - 1;
                }
                ret = cnt_sum;
                break;
            case TorbeLor.eCondition.EnhanceArmorHat:
                cnt_sum = 0;
                for (int i = 0; i < dicGearEquip[212].Count; i++)
                {
                    if (dicGearEquip[212][i + 1].have)
                        cnt_sum = cnt_sum + dicGearEquip[212][i + 1].level - 1;
                }
                ret = cnt_sum;
                break;
            case TorbeLor.eCondition.EnhanceArmorShoes:
                cnt_sum = 0;
                for (int i = 0; i < dicGearEquip[213].Count; i++)
                {
                    if (dicGearEquip[213][i + 1].have)
                        cnt_sum = cnt_sum + dicGearEquip[213][i + 1].level - 1;
                }
                ret = cnt_sum;
                break;
            case TorbeLor.eCondition.EnhanceAcc:
                cnt_sum = 0;
                // The accessory total chains keys 221, 222 and 223, matching Ear plus Neck plus
                // Ring below.
                for (int i = 0; i < dicGearEquip[221].Count; i++)
                {
                    if (dicGearEquip[221][i + 1].have)
                        cnt_sum = cnt_sum + dicGearEquip[221][i + 1].level - 1;
                }
                for (int i = 0; i < dicGearEquip[222].Count; i++)
                {
                    if (dicGearEquip[222][i + 1].have)
                        cnt_sum = cnt_sum + dicGearEquip[222][i + 1].level - 1;
                }
                for (int i = 0; i < dicGearEquip[223].Count; i++)
                {
                    if (dicGearEquip[223][i + 1].have)
                        cnt_sum = cnt_sum + dicGearEquip[223][i + 1].level - 1;
                }
                ret = cnt_sum;
                break;
            case TorbeLor.eCondition.EnhanceAccEar:
                cnt_sum = 0;
                for (int i = 0; i < dicGearEquip[221].Count; i++)
                {
                    if (dicGearEquip[221][i + 1].have)
                        cnt_sum = cnt_sum + dicGearEquip[221][i + 1].level - 1;
                }
                ret = cnt_sum;
                break;
            case TorbeLor.eCondition.EnhanceAccNeck:
                cnt_sum = 0;
                for (int i = 0; i < dicGearEquip[222].Count; i++)
                {
                    if (dicGearEquip[222][i + 1].have)
                        cnt_sum = cnt_sum + dicGearEquip[222][i + 1].level - 1;
                }
                ret = cnt_sum;
                break;
            case TorbeLor.eCondition.EnhanceAccRing:
                cnt_sum = 0;
                for (int i = 0; i < dicGearEquip[223].Count; i++)
                {
                    if (dicGearEquip[223][i + 1].have)
                        cnt_sum = cnt_sum + dicGearEquip[223][i + 1].level - 1;
                }
                ret = cnt_sum;
                break;
            case TorbeLor.eCondition.EnhanceTreasure:
                cnt_sum = 0;
                // Treasure uses its own dictionary, keyed 1 to Count, with the same owned-only
                // level - 1 rule.
                for (int i = 0; i < dicGearTreasure.Count; i++)
                {
                    if (dicGearTreasure[i + 1].have)
                        cnt_sum = cnt_sum + dicGearTreasure[i + 1].level - 1;
                }
                ret = cnt_sum;
                break;


            //강화 일괄
            case TorbeLor.eCondition.PetEnhance:
                // Owned pets add level - 1 each. The case returns directly, which gives the same
                // result as breaking, since it never assigns ret.
                for (int i = 0; i < dicPet.Count; i++)
                {
                    if (dicPet[i + 1].have == true)
                    {
                        cnt_sum += dicPet[i + 1].level - 1;
                    }
                }
                return cnt_sum;
            case TorbeLor.eCondition.PetHave:
                // condValue is cast to int and used as the pet key, so a value with no pet entry
                // throws from the Dictionary indexer.
                ret = dicPet[(int)achive.condValue].have == true ? 1 : 0;
                break;

            case TorbeLor.eCondition.PetspiritCompose:
                // Pet spirit composition always reads the lifetime counter.
                ret = PlayerTotalRecord.composePetSpirit;
                break;



            //일일 퀘스트
            case TorbeLor.eCondition.DailyQuestClear:
                // Daily quest clears come only from the per-day record, whatever the content type.
                ret = PlayerDailyRecord.clearDailyQuest;
                break;


            //--------------- 프로필 ---------------



            case TorbeLor.eCondition.EquipIcon:
                // 1 only while the equipped icon equals condValue, so the flag drops back to 0
                // when the player switches icons.
                ret = PlayData.playerIcon == achive.condValue ? 1 : 0;
                break;
            case TorbeLor.eCondition.EquipTitle:
                ret = PlayData.playerTitle == achive.condValue ? 1 : 0;
                break;


            //--------------- 유틸 ---------------


            case TorbeLor.eCondition.UseDia:
                // Diamond use reports 0 in every state.
                ret = 0;
                break;
            case TorbeLor.eCondition.AutoBattle:
                // Reflects the current auto-battle toggle at the moment of the call rather than
                // any recorded history.
                ret = (BattleMgr.GetAuto() ? 1 : 0);
                break;
            case TorbeLor.eCondition.RenameCnt:
                ret = PlayerTotalRecord.renameCnt;
                break;




            //--------------- 버프 ---------------

            case TorbeLor.eCondition.ActivateADbuff:
                // adTimer slots 0, 1 and 2 are the atk, exp and gold buffs used by the three cases
                // below. Any slot above 0 sets the flag.
                ret = (PlayBuff.adTimer[0] > 0 || PlayBuff.adTimer[1] > 0 || PlayBuff.adTimer[2] > 0) ? 1 : 0;
                break;
            case TorbeLor.eCondition.ActivateADbuffAtk:
                // A timer of exactly 0 counts as inactive.
                ret = PlayBuff.adTimer[0] > 0 ? 1 : 0;
                break;
            case TorbeLor.eCondition.ActivateADbuffExp:
                ret = PlayBuff.adTimer[1] > 0 ? 1 : 0;
                break;
            case TorbeLor.eCondition.ActivateADbuffGold:
                ret = PlayBuff.adTimer[2] > 0 ? 1 : 0;
                break;
            case TorbeLor.eCondition.ADbuffAtkLv:
                // Buff levels are reported as stored, with no offset.
                ret = PlayBuff.atkLv;
                break;
            case TorbeLor.eCondition.ADbuffExpLv:
                ret = PlayBuff.expLv;
                break;
            case TorbeLor.eCondition.ADbuffGoldLv:
                ret = PlayBuff.goldLv;
                break;

            //--------------- 기타 ---------------

            case TorbeLor.eCondition.Etc:
                // Title achievements check sysProfileTitle at id, and Icon achievements check
                // sysProfileIcon at id. Any other content type gives 0 without touching either
                // collection.
                ret = achive.contentType == TorbeLor.eContentType.Title ?
                    sysProfileTitle[(int)achive.id].have ? 1 : 0
                    : achive.contentType == TorbeLor.eContentType.Icon ?
                    sysProfileIcon[(int)achive.id].have ? 1 : 0
                    : 0;
                break;
            default:
                // -1 marks a condition with no case, so callers can tell it apart from zero
                // progress.
                ret = -1;
                break;


        }

        // Reached by every case that breaks. The grade-set, enhance-point and pet-enhance cases
        // return earlier with their own values.
        return ret;
    }
}
