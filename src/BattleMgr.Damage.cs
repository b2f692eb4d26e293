/*
 * Handles the outcome of a kill and routes every hit and status effect of the battle. DieEnemy
 * counts down the living monsters, rolls and queues drops into a pooled set of drop items, and
 * once a wave is empty either starts the next wave or finishes the stage or dungeon. ClearReward,
 * NoReward and NoRewardRepeatDungeon then settle or discard what was queued. They share the pool
 * cursor dropItemPoolCountNow, the per-kind quotas in dropItemCount and the dropChestKey stack,
 * and they reset all three. The Damage, DecMov, DamageSec, Stun, Push and Pull methods send an
 * effect either to the lone player character or, outside Pvp, to the monster array, filtering by
 * liveness, bounds and a per-hit tag. ShowDamage shows numbers from a fixed pool of text objects
 * and draws nothing when every slot is busy.
 */
using System;
using System.Numerics;

using DG.Tweening;
using MoreMountains.Feedbacks;
using Sirenix.OdinInspector;
using UIEffect;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static CreatureBase;
using static SingleMgr;
using static BattleFixed;
using TMPro;
using static AnimeDefine;
using static UI_BattleLobby;
using static UserData;
using static BattleMgr;
using Random = UnityEngine.Random;
using Vector2 = UnityEngine.Vector2;

public partial class BattleMgr : SerializedMonoBehaviour
{

    /// <summary>
    /// Called once per death with the dead monster's class and its slot in trfMonsters, which
    /// DropItem uses as the spawn position. In Pvp a single death ends the match at once, so no
    /// drops are rolled and the wave logic below is never reached.
    /// </summary>
    public void DieEnemy(eCreatureClass cls, int index)
    {
        iMonsterCount--;
        if (battleType == BattleType.Pvp)
        {
            iTalkChar = 0;
            ShowTalkBox();
            EndPvp();
            return;
        }
        else if (battleType == BattleType.Stage)
        {
            // Kill progress and records are counted only for Stage battles, one per death,
            // whatever the class.
            DataHandler.AddPassProgress(TorbeLor.eCondition.MonsterCnt, 1);
            DataHandler.AddRecord(TorbeLor.eCondition.MonsterCnt, 1);
            if (cls == eCreatureClass.normal)
            {
                // waveMonCount counts normal kills across calls. Every fifth kill (counts 1 to 5)
                // drops one gold and one exp item and the count restarts at 0.
                waveMonCount++;
                if (waveMonCount >= 5)
                {
                    DropItem(1, index, DropItemKind.Gold);
                    DropItem(1, index, DropItemKind.Exp);
                    waveMonCount = 0;
                }
                // Slots 2, 5, 6 and 7 of dropItemCount act as remaining quotas for boxes and the
                // three event coins. Random.Range(0, 100) returns 0 to 99, so "> 95" passes only
                // for 96 to 99: a 4% chance per normal kill for each kind with quota left.
                if (dropItemCount[2] > 0)
                {
                    int rnd_gear = Random.Range(0, 100);
                    if (rnd_gear > 95)
                    {
                        DropItem(1, index, DropItemKind.Box);
                        dropItemCount[2]--;
                    }
                }
                if (dropItemCount[5] > 0)
                {
                    int rnd_gear = Random.Range(0, 100);
                    if (rnd_gear > 95)
                    {
                        DropItem(1, index, DropItemKind.TradeEventCoin);
                        dropItemCount[5]--;
                    }
                }
                if (dropItemCount[6] > 0)
                {
                    int rnd_gear = Random.Range(0, 100);
                    if (rnd_gear > 95)
                    {
                        DropItem(1, index, DropItemKind.RaiseEventCoin);
                        dropItemCount[6]--;
                    }
                }
                if (dropItemCount[7] > 0)
                {
                    int rnd_gear = Random.Range(0, 100);
                    if (rnd_gear > 95)
                    {
                        DropItem(1, index, DropItemKind.RouletteEventCoin);
                        dropItemCount[7]--;
                    }
                }
            }
            else if (cls == eCreatureClass.elite)
            {
                // An elite kill always drops gold and exp and then empties every remaining quota.
                // A quota of 3 boxes, for example, spawns three boxes here and leaves slot 2 at 0.
                DropItem(1, index, DropItemKind.Gold);
                DropItem(1, index, DropItemKind.Exp);
                while (dropItemCount[2] > 0)
                {
                    DropItem(1, index, DropItemKind.Box);
                    dropItemCount[2]--;
                }
                while (dropItemCount[5] > 0)
                {
                    DropItem(1, index, DropItemKind.TradeEventCoin);
                    dropItemCount[5]--;
                }
                while (dropItemCount[6] > 0)
                {
                    DropItem(1, index, DropItemKind.RaiseEventCoin);
                    dropItemCount[6]--;
                }
                while (dropItemCount[7] > 0)
                {
                    DropItem(1, index, DropItemKind.RouletteEventCoin);
                    dropItemCount[7]--;
                }
            }
            else
            {
                // Any other class drops gold, exp and a memory piece, and counts the memory piece
                // in slot 4 instead of spending a quota.
                DropItem(1, index, DropItemKind.Gold);
                DropItem(1, index, DropItemKind.Exp);
                DropItem(1, index, DropItemKind.MemoryPiece);
                dropItemCount[4]++;
            }
        }
        // Wave end is judged only by iMonsterCount, so callers must call this exactly once per
        // monster death for the count to reach 0 at the right time.
        if (iMonsterCount <= 0)
        {
            if (iWave >= iTotalWave)
            {
                // bClear marks the battle won, and the player character is put into idle before
                // any transition sequence starts.
                bClear = true;
                bChangeArea = false;
                ivChar.ChangeState(eState.idle);
                switch (battleType)
                {
                    case BattleType.Stage:
                        // The area changes only on a first clear (not a retry) when the stage
                        // number modulo 100 reaches stageMax; for example, curStage 1020 with
                        // stageMax 20 gives 20 >= 20. The value is taken before ClearStage runs,
                        // so it reflects the stage just fought.
                        bChangeArea = !bRetry && DataHandler.PlayData.curStage % 100 >= DataHandler.Const.stageMax;
                        DataHandler.ClearStage(!bRetry);
                        if (bChangeArea)
                        {
                            iTalkChar = 0;
                            ShowTalkBox();
                            seqChangeArea.Restart(true);
                            ClearReward();
                        }
                        else
                        {
                            seqChangeStage.Restart(true);
                            ClearReward();
                        }
                        break;
                    case BattleType.GoldDungeon:
                    case BattleType.EnhanceStoneDungeon:
                    case BattleType.PetDungeon:
                    case BattleType.AwakenStoneDungeon:
                    case BattleType.RelicDungeon:
                        iTalkChar = 0;
                        GameUIMgr.ClosePopupSet();
                        ShowTalkBox();
                        // With auto progress on, the area sequence is restarted only when
                        // IsDungeonProgressOK(1) fails. Otherwise the dungeon is left to continue
                        // without the transition.
                        if (DungeonMgr.GetAutoProgress())
                        {
                            if (!DungeonMgr.IsDungeonProgressOK(1))
                            {
                                seqChangeArea.Restart(true);
                            }
                        }
                        else
                        {
                            seqChangeArea.Restart(true);
                        }
                        DungeonMgr.GetSuccessOrFail(true);
                        break;
                    case BattleType.AwakenDungeon:
                        iTalkChar = 0;
                        ShowTalkBox();
                        seqChangeArea.Restart(true);
                        DungeonMgr.GetSuccessOrFail(true);
                        break;
                    case BattleType.GuardianDungeon:
                        iTalkChar = 0;
                        ShowTalkBox();
                        seqChangeArea.Restart(true);
                        DungeonMgr.GetSuccessOrFail(true);
                        break;
                }
                // A 50% roll picks a talk entry from 3 up to iTalkMax - 1, since the integer
                // Random.Range excludes its upper bound.
                if (UnityEngine.Random.Range(0, 2) == 0) iTalkChar = UnityEngine.Random.Range(3, iTalkMax);
                EventMgr.SBadgeCheck();
            }
            else
            {
                // The character's stats are reapplied from BuffMgr before the next wave is
                // summoned.
                iWave++;
                ivChar.SetStatus(BuffMgr.Instance.GetCharAtk(), BuffMgr.Instance.GetCharHp(), BuffMgr.Instance.GetCharCrtDam(), BuffMgr.Instance.GetCharCrtRate(), BuffMgr.Instance.GetCharMov(), BuffMgr.Instance.GetCharSpd(), F_CharRange, true);
                switch (battleType)
                {
                    case BattleType.Stage:
                        SummonMonStage();
                        // Stages summon first and then set the area and wave, while dungeons set
                        // the wave from the dungeon level before summoning. Any other battle type
                        // only gets iWave increased here.
                        SetStageAreaWave(DataHandler.PlayData.curStage, iWave);
                        break;
                    case BattleType.GoldDungeon:
                    case BattleType.EnhanceStoneDungeon:
                    case BattleType.PetDungeon:
                    case BattleType.AwakenStoneDungeon:
                    case BattleType.AwakenDungeon:
                    case BattleType.RelicDungeon:
                    case BattleType.GuardianDungeon:
                        SetDungeonWave(DungeonMgr.GetDungeonLevel(), iWave);
                        SummonMonDungeon();
                        break;
                }
            }
        }
    }





    /// <summary> 컨텐츠 해금 체크 </summary>
    void UnlockCheck()
    {
        PetMgr.IsUnlock();
        TreasureMgr.IsUnlock();
        DungeonMgr.IsUnlock();
    }


    /// <summary> 컨텐츠 해금 UI 띄우기? </summary>
    void ContentUnlockCheck(int stage)
    {
        // doNotUnlockCheck is latched once the stage is past every open stage, so later clears
        // skip both the checks and the table lookups.
        if (doNotUnlockCheck) return;
        UnlockCheck();
        if (stage == DataHandler.GetDungeonTypeInfo(DungeonMgr.DungeonKind.GoldDG).openStage)
        {
            goToContent = 0;
        }
        else if (stage == DataHandler.GetDungeonTypeInfo(DungeonMgr.DungeonKind.EnhanceStoneDG).openStage)
        {
            goToContent = 1;
        }
        else if (stage == DataHandler.GetDungeonTypeInfo(DungeonMgr.DungeonKind.PetDG).openStage)
        {
            goToContent = 2;
        }
        else if (stage == DataHandler.GetDungeonTypeInfo(DungeonMgr.DungeonKind.AwakenStoneDG).openStage)
        {
            goToContent = 3;
        }
        else if (stage == DataHandler.GetDungeonTypeInfo(DungeonMgr.DungeonKind.AwakenDG).openStage)
        {
            goToContent = 4;
        }
        else if (stage == DataHandler.Const.gearAccOpenStage)
        {
            goToContent = 5;
        }
        else if (stage == DataHandler.Const.gearTreasureOpenStage)
        {
            goToContent = 6;
        }
        else if (stage > DataHandler.GetDungeonTypeInfo(DungeonMgr.DungeonKind.GoldDG).openStage &&
           stage > DataHandler.GetDungeonTypeInfo(DungeonMgr.DungeonKind.EnhanceStoneDG).openStage &&
           stage > DataHandler.GetDungeonTypeInfo(DungeonMgr.DungeonKind.PetDG).openStage &&
           stage > DataHandler.GetDungeonTypeInfo(DungeonMgr.DungeonKind.AwakenStoneDG).openStage &&
           stage > DataHandler.GetDungeonTypeInfo(DungeonMgr.DungeonKind.AwakenDG).openStage &&
           stage > DataHandler.Const.gearAccOpenStage &&
           stage > DataHandler.Const.gearTreasureOpenStage
            )
        {
            doNotUnlockCheck = true;
            return;
        }
        else return;

        // The tween is rewound before the canvas is enabled so that it plays from the start each
        // time the popup appears.
        dotUnlock[goToContent].DORewind();
        canvasStageUnlock[goToContent].SetActive(true);
        dotUnlock[goToContent].DOPlay();
        isUnlockCheck = false;
    }


    /// <summary> 컨텐츠 해금 닫기? </summary>
    public void ContentUnlockClose(int index)
    {
        canvasStageUnlock[index].SetActive(false);
    }

    //모든 팝업 닫기
    public static void SContetnUnlockCloseAll()
    {
        for (int i = 0; i < BattleMgr.curMgr.canvasStageUnlock.Length; i++)
        {
            if (BattleMgr.curMgr.canvasStageUnlock[i].activeSelf)
                BattleMgr.curMgr.canvasStageUnlock[i].SetActive(false);
        }
    }

    /// <summary> 컨텐츠 해금 위치로? </summary>
    public void ContentUnlockGoto(int index)
    {
        // Indices follow the goToContent values assigned in ContentUnlockCheck. An index outside 0
        // to 6 moves nowhere but still closes that popup through ContentUnlockClose.
        switch (index)
        {
            case 0:
                MoveContent(TorbeLor.eEventMoveType.DgGold);
                break;
            case 1:
                MoveContent(TorbeLor.eEventMoveType.DgStone);
                break;
            case 2:
                MoveContent(TorbeLor.eEventMoveType.DgPet);
                break;
            case 3:
                MoveContent(TorbeLor.eEventMoveType.DgAwaken);
                break;
            case 4:
                MoveContent(TorbeLor.eEventMoveType.EnhanceAwakne);
                break;
            case 5:
                MoveContent(TorbeLor.eEventMoveType.BagAccEar);
                break;
            case 6:
                MoveContent(TorbeLor.eEventMoveType.BagTreasure);
                break;
        }
        ContentUnlockClose(index);
    }

    /// <summary>
    /// Spawns spawnNum drop items at monster slot index, taking pool entries in order from the
    /// cursor dropItemPoolCountNow. Once the cursor reaches dropItemPoolCount, the remaining spawns
    /// and all later ones are dropped silently until ClearReward or NoReward resets the cursor.
    /// </summary>
    public void DropItem(int spawnNum, int index, DropItemKind spriteNum)
    {
        for (int i = 0; i < spawnNum; i++)
        {
            if (dropItemPoolCount <= dropItemPoolCountNow) return;
            dropItemPool[dropItemPoolCountNow].ItemAppear(trfMonsters[index].position, (int)spriteNum);
            dropItemPoolCountNow++;
        }
    }

    /// <summary> 클리어 보상 표시 </summary>
    public static void ClearReward()
    {
        // Only the entries spawned since the last reset, 0 to dropItemPoolCountNow - 1, are told
        // to fly to the character.
        for (int i = 0; i < curMgr.dropItemPoolCountNow; i++)
        {
            curMgr.dropItemPool[i].itemDisappear(curMgr.trfChar.position);
        }
        curMgr.stageSuccessWindow.SetActive(true);
        SoundMgr.PlaySfx(SoundName.GetGoods);
        // Base rewards come from the current stage's area data and are scaled by the buff rates at
        // a scale of 1,000,000. The rate is converted to BigInteger first. For example, gold 500
        // with rate 1,500,000 gives 500 * 1,500,000 / 1,000,000 = 750.
        TorbeLor.dArea wrd = DataHandler.GetArea(DataHandler.PlayData.curStage);
        int idx = DataHandler.PlayData.curStage % 100 - 1;
        BigInteger biTemp = wrd.gold;
        biTemp *= (BigInteger)BuffMgr.Instance.GetGoldDropRate();
        biTemp /= 1000000;
        BigInteger biTemp1 = wrd.exp;
        biTemp1 *= (BigInteger)BuffMgr.Instance.GetExpDropRate();
        biTemp1 /= 1000000;
        curMgr.stageSuccessGoodsItem[0].SetGoods(100, 11,biTemp);
        curMgr.stageSuccessGoodsItem[1].SetGoods(101, 0, biTemp1);
        // Each key queued in dropChestKey adds one box, and popping empties the stack, so keys
        // cannot be granted twice.
        while (curMgr.dropChestKey.Count != 0)
        {
            DataHandler.AddBox(curMgr.dropChestKey.Pop(), 1);
        }
        // Event items are credited only while the matching system event has a non-zero id.
        // Otherwise the gathered counts are not added.
        if (DataHandler.GetSysEventTrade().id != 0)
        {
            DataHandler.GetPlayEventTrade().item += curMgr.tradeEventItemCount;
        }

        if (DataHandler.GetSysEventRaise().id != 0)
        {
            DataHandler.GetPlayEventRaise().item += curMgr.raiseEventItemCount;
        }

        if (DataHandler.GetSysEventRoulette().id != 0)
        {
            DataHandler.GetPlayEventRoulette().item += curMgr.rouletteEventItemCount;
        }

        // Resetting the cursor and every quota slot prepares the pool and drop limits for the next
        // run.
        curMgr.dropItemPoolCountNow = 0;
        for (int i = 0; i < curMgr.dropItemCount.Length; i++)
        {
            curMgr.dropItemCount[i] = 0;
        }
    }

    /// <summary>
    /// Discards everything gathered: pooled items are hidden rather than collected, chest keys are
    /// cleared without granting boxes, quotas are zeroed and the success window is closed.
    /// </summary>
    public static void NoReward()
    {
        for (int i = 0; i < curMgr.dropItemPoolCountNow; i++)
        {
            curMgr.dropItemPool[i].HideObject();
        }
        curMgr.dropItemPoolCountNow = 0;
        curMgr.dropChestKey.Clear();
        for (int i = 0; i < curMgr.dropItemCount.Length; i++)
        {
            curMgr.dropItemCount[i] = 0;
        }
        curMgr.stageSuccessWindow.SetActive(false);
    }

    /// <summary>
    /// The same discard as NoReward, except that it leaves stageSuccessWindow untouched.
    /// </summary>
    public static void NoRewardRepeatDungeon()
    {
        for (int i = 0; i < curMgr.dropItemPoolCountNow; i++)
        {
            curMgr.dropItemPool[i].HideObject();
        }
        curMgr.dropItemPoolCountNow = 0;
        curMgr.dropChestKey.Clear();
        for (int i = 0; i < curMgr.dropItemCount.Length; i++)
        {
            curMgr.dropItemCount[i] = 0;
        }
    }



    /// <summary> 적(0)이나 캐릭터(1)에 대한 방향으로 전진 </summary>
    public void RushToEnemy(float fdt, int from = 0)
    {
        // from 0 moves the player character toward its target, and any other value moves the Pvp
        // opponent.
        if (from == 0) ivChar.FrontToTarget(fdt);
        else ivCharEnemy.FrontToTarget(fdt);
    }
    /// <summary> 방향(0~5)으로 전진 </summary>
    public void RushToDir(int dir, float fdt, bool bfright)
    {
        ivChar.MoveToRush(dir, fdt, bfright);
    }

    /// <summary> 캐릭터에 데미지 넣기 </summary>
    public void DamageToFriendly(BigInteger biatk, float fcrtdam, int icrtrate)
    {
        // Single-hit damage to the player character, skipped when the character cannot fight.
        if (!ivChar.IsBattleAvail()) return; //생존못하면 종료
        ivChar.GetDamage(biatk, fcrtdam, icrtrate);
    }

    /// <summary> 범위 내에 있는 캐릭터에 1회 데미지 넣기 </summary>
    public void DamageToFriendly(Bounds bounds, BigInteger biatk, float fcrtdam, int icrtrate, int idamcnt = -1)
    {
        if (!ivChar.IsBattleAvail()) return; //생존못하면 종료
        if (!bounds.Contains(trfChar.position)) return; //몬스터 콜라이더 내에 없으면 종료
        // idamcnt works as a hit tag: the character is skipped when its recorded damage tag equals
        // idamcnt. With the default -1 the skip applies only when the recorded value is itself -1.
        if (ivChar.GetIsDamaged() == idamcnt) return; //데미지 횟수제한 걸려있으면 종료
        ivChar.GetDamage(biatk, fcrtdam, icrtrate);
    }
    /// <summary> 범위 내에 있는 캐릭터에 1회 데미지 넣기,fdistance 이상이면 데미지 </summary>
    public void DamageToFreiendlyDt(Bounds bounds, BigInteger biatk, float fcrtdam, int icrtrate, int idamcnt = -1, float fdistance = 0)
    {
        if (!ivChar.IsBattleAvail()) return; //생존못하면 종료
        if (!bounds.Contains(trfChar.position)) return; //몬스터 콜라이더 내에 없으면 종료
        if (ivChar.GetIsDamaged() == idamcnt) return; //데미지 횟수제한 걸려있으면 종료
        // Only targets at least fdistance from the bounds center are hit, giving a ring-shaped
        // area. With fdistance 2, a target at 1.5 is skipped and one at 3 is hit; with the default
        // 0 the whole box counts.
        if (SCalcDistance(bounds.center, ivChar.GetPos()) < fdistance) return;
        ivChar.GetDamage(biatk, fcrtdam, icrtrate);
    }

    /// <summary> 모든 적에게 데미지 넣기 </summary>
    public void DamageToEnemyAll(BigInteger biatk, float fcrtdam, int icrtrate)
    {
        // In Pvp the only enemy is ivCharEnemy. Otherwise every monster slot up to I_ObjMonCnt is
        // checked and dead ones are skipped.
        if (battleType == BattleType.Pvp)
        {
            if (ivCharEnemy.IsBattleAvail())
                ivCharEnemy.GetDamage(biatk, fcrtdam, icrtrate);
        }
        else
        {
            for (int i = 0; i < I_ObjMonCnt; i++)
            {
                if (!ivMonsters[i].IsBattleAvail()) //생존못하면 종료
                    continue;
                ivMonsters[i].GetDamage(biatk, fcrtdam, icrtrate);
            }
        }
    }

    /// <summary> 인덱스에 해당하는 적에게 데미지 넣기 </summary>
    public void DamageToEnemy(int index, BigInteger biatk, float fcrtdam, int icrtrate, float shake = 0, int ivibrato = 10, int idnum = -1)
    {
        if (battleType == BattleType.Pvp)
        {
            if (ivCharEnemy.IsBattleAvail())
                ivCharEnemy.GetDamage(biatk, fcrtdam, icrtrate);
        }
        else
        {
            // An index outside 0 to I_ObjMonCnt - 1 is ignored rather than thrown. The camera
            // shakes only in the monster path and only after a hit lands.
            if (index < 0 || index >= I_ObjMonCnt) return; //받은 숫자가 배열 크기 벗어나면 종료
            if (!ivMonsters[index].IsBattleAvail()) return; //몬스터 생존못하면 실행안함
            ivMonsters[index].GetDamage(biatk, fcrtdam, icrtrate);
            IVCameraController.SShakeCamera(0.1f, shake, ivibrato);
        }
    }


    /// <summary> 범위 내에 있는 적에게 1회 데미지 넣기 </summary>
    public void DamageToEnemy(Bounds bounds, BigInteger biatk, float fcrtdam, int icrtrate, int idnum, int idamcnt = -1, float shake = 0, int ivibrato = 10, Action hitEffect = null)
    {
        // iDmg counts monsters actually hit, so the camera shakes once per call and only when
        // something was struck.
        int iDmg = 0;
        if (battleType == BattleType.Pvp)
        {
            if (!ivCharEnemy.IsBattleAvail()) return; //생존못하면 종료
            if (!bounds.Contains(trfCharEnemy.position)) return; //몬스터 콜라이더 내에 없으면 종료
            if (ivCharEnemy.GetIsDamaged() == idamcnt) return; //데미지 횟수제한 걸려있으면 종료
            ivCharEnemy.GetDamage(biatk, fcrtdam, icrtrate);
        }
        else
        {
            for (int i = 0; i < I_ObjMonCnt; i++)
            {
                if (!ivMonsters[i].IsBattleAvail()) //생존못하면 종료
                    continue;
                if (!bounds.Contains(trfMonsters[i].position)) //몬스터 콜라이더 내에 없으면 종료
                    continue;
                if (ivMonsters[i].GetIsDamaged() == idamcnt) //데미지 횟수제한 걸려있으면 종료
                    continue;
                // idnum is passed on to monster hits only, since the Pvp branch above calls
                // GetDamage without it.
                ivMonsters[i].GetDamage(biatk, fcrtdam, icrtrate, idnum);
                if (hitEffect != null) hitEffect();
                iDmg++;
                // Recording idamcnt on each struck monster makes later calls with the same tag
                // skip it, so an area checked on many frames hits each monster once. A tag of -1
                // or less records nothing.
                if (idamcnt > -1) ivMonsters[i].SetIsDamaged(idamcnt);
            }
            if (iDmg > 0) IVCameraController.SShakeCamera(0.2f, shake, ivibrato);
        }
    }


    /// <summary> 가장 가까이 있는 단일 개체에 1회 데미지 넣기 </summary>
    public void DamageToEnemyTarget(Bounds bounds, BigInteger biatk, float fcrtdam, int icrtrate, float shake = 0, int ivibrato = 10)
    {
        if (battleType == BattleType.Pvp)
        {
            if (!ivCharEnemy.IsBattleAvail()) return; //생존못하면 종료
            if (!bounds.Contains(trfCharEnemy.position)) return; //몬스터 콜라이더 내에 없으면 종료
            ivCharEnemy.GetDamage(biatk, fcrtdam, icrtrate);
        }
        else
        {
            // Picks the first living monster in index order whose position lies in the bounds,
            // hits it, shakes the camera and returns, so at most one monster is hit.
            for (int i = 0; i < I_ObjMonCnt; i++)
            {
                if (!ivMonsters[i].IsBattleAvail()) //생존못하면 종료
                    continue;
                if (!bounds.Contains(trfMonsters[i].position)) //몬스터 콜라이더 내에 없으면 종료
                    continue;
                ivMonsters[i].GetDamage(biatk, fcrtdam, icrtrate);
                IVCameraController.SShakeCamera(0.2f, shake, ivibrato);
                return;
            }
        }
    }

    /// <summary> 범위 내 가장멀리 있는 개체(타겟) 포함 icount마리 만큼 1회 데미지 넣기 </summary>
    public void DamageToEnemyTargets(Bounds bounds, int baseTarget, int icount, BigInteger biatk, float fcrtdam, int icrtrate, float shake = 0, int ivibrato = 10)
    {
        int iDmg = 0;
        if (battleType == BattleType.Pvp)
        {
            if (!ivCharEnemy.IsBattleAvail()) return; //생존못하면 종료
            if (!bounds.Contains(trfCharEnemy.position)) return; //몬스터 콜라이더 내에 없으면 종료
            ivCharEnemy.GetDamage(biatk, fcrtdam, icrtrate);
        }
        else
        {
            // The shake runs before the loop, so it happens even when nothing is hit.
            IVCameraController.SShakeCamera(0.2f, shake, ivibrato);
            for (int i = 0; i < I_ObjMonCnt; i++)
            {
                // Stops after icount hits in index order; with icount 3 and five monsters in
                // range, only the first three are struck. An icount of 0 returns on the first pass
                // without any damage.
                if (iDmg == icount) return;
                if (!ivMonsters[i].IsBattleAvail()) //생존못하면 종료
                    continue;
                if (!bounds.Contains(trfMonsters[i].position)) //몬스터 콜라이더 내에 없으면 종료
                    continue;
                ivMonsters[i].GetDamage(biatk, fcrtdam, icrtrate);
                iDmg++;
                SSetNormalDamage(biatk);
            }
            // When nothing in range was hit, baseTarget is struck directly if it is alive, without
            // a bounds check. Its index is used unchecked against the monster array.
            if (iDmg == 0)
            {
                if (!ivMonsters[baseTarget].IsBattleAvail()) //생존못하면 종료
                    return;
                ivMonsters[baseTarget].GetDamage(biatk, fcrtdam, icrtrate);
            }
        }
    }
    /// <summary> 범위 내에 있는 적에게 1회 데미지 넣기, fdistance 이상이면 데미지 </summary>
    public void DamageToEnemyDt(Bounds bounds, BigInteger biatk, float fcrtdam, int icrtrate, int idnum, int idamcnt = -1, float shake = 0, int ivibrato = 10, float fdistance = 0, Action hitEffect = null)
    {
        int iDmg = 0;
        if (battleType == BattleType.Pvp)
        {
            if (!ivCharEnemy.IsBattleAvail()) return; //생존못하면 종료
            if (!bounds.Contains(trfCharEnemy.position)) return; //몬스터 콜라이더 내에 없으면 종료
            if (ivCharEnemy.GetIsDamaged() == idamcnt) return; //데미지 횟수제한 걸려있으면 종료
            if (SCalcDistance(bounds.center, ivCharEnemy.GetPos()) < fdistance) return;
            ivCharEnemy.GetDamage(biatk, fcrtdam, icrtrate);
        }
        else
        {
            // Combines the hit-tag and minimum-distance filters of the methods above. It records
            // the tag, calls hitEffect once per struck monster and shakes the camera once if any
            // were hit.
            for (int i = 0; i < I_ObjMonCnt; i++)
            {
                if (!ivMonsters[i].IsBattleAvail()) //생존못하면 종료
                    continue;
                if (!bounds.Contains(trfMonsters[i].position)) //몬스터 콜라이더 내에 없으면 종료
                    continue;
                if (ivMonsters[i].GetIsDamaged() == idamcnt) //데미지 횟수제한 걸려있으면 종료
                    continue;
                if (SCalcDistance(bounds.center, ivMonsters[i].GetPos()) < fdistance) continue;
                ivMonsters[i].GetDamage(biatk, fcrtdam, icrtrate);
                if (hitEffect != null) hitEffect();
                iDmg++;
                if (idamcnt > -1) ivMonsters[i].SetIsDamaged(idamcnt);
            }
            if (iDmg > 0) IVCameraController.SShakeCamera(0.2f, shake, ivibrato);
        }
    }

    /// <summary> 데미지 텍스트 출력 </summary>
    public void ShowDamage(eCreatureClass cls, Vector2 v2pos, BigInteger biatkdam, bool bcrt)
    {
        // bOnDamageText turns all damage numbers off. Otherwise the first inactive slot among
        // I_ObjDamCnt is used, and if every slot is busy the number is not shown.
        if (!bOnDamageText) return;
        for (int i = 0; i < I_ObjDamCnt; i++)
        {
            // Damage to the player character uses its own pool and color, so it never competes
            // with enemy numbers for slots.
            if (cls == eCreatureClass.character)
            {
                if (goCharDmgTxts[i].activeSelf) continue;
                txtCharDmgTxts[i].color = CLR_CharDam;
                txtCharDmgTxts[i].fontSize = F_DamNormal;
                txtCharDmgTxts[i].text = FormatString.BigIntString1(biatkdam);
                // v2pos is a struct parameter, so raising it changes only the local copy used for
                // placement.
                v2pos.y += F_AddYCharDam;
                // The world position goes through the main camera to screen space and then into
                // the damage container's local space through the UI camera, so the text tracks the
                // creature on the canvas.
                Vector2 v2ScreenPos = (Vector2)camMain.WorldToScreenPoint(v2pos);
                Vector2 v2LocalPos;
                RectTransformUtility.ScreenPointToLocalPointInRectangle(trfCharDamages, v2ScreenPos, camUI, out v2LocalPos);
                trfCharDmgTxts[i].localPosition = v2LocalPos;
                goCharDmgTxts[i].SetActive(true);
                dtaCharDmgTxts[i].DORestart(true);
                break;
            }
            else
            {
                if (goDmgTxts[i].activeSelf) continue;
                if (bcrt)
                {
                    txtDmgTxts[i].color = CLR_DamCritical;
                    txtDmgTxts[i].fontSize = F_DamCritical;

                }
                else
                {
                    txtDmgTxts[i].color = CLR_DamNormal;
                    txtDmgTxts[i].fontSize = F_DamNormal;
                }
                txtDmgTxts[i].text = FormatString.BigIntString1(biatkdam);
                // The vertical offset depends on the class: Pvp opponent, elite and boss each have
                // their own, and any other enemy class uses the normal offset.
                switch (cls)
                {
                    case eCreatureClass.charEnemy:
                        v2pos.y += F_AddYCharDam;
                        break;
                    case eCreatureClass.elite:
                        v2pos.y += F_AddYEliteDam;
                        break;
                    case eCreatureClass.boss:
                        v2pos.y += F_AddYBossDam;
                        break;
                    default:
                        v2pos.y += F_AddYNormalDam;
                        break;
                }
                Vector2 v2ScreenPos = (Vector2)camMain.WorldToScreenPoint(v2pos);
                Vector2 v2LocalPos;

                RectTransformUtility.ScreenPointToLocalPointInRectangle(trfDamages, v2ScreenPos, camUI, out v2LocalPos);
                trfDmgTxts[i].localPosition = v2LocalPos;
                goDmgTxts[i].SetActive(true);
                // DORestart replays the text tween from the start for this reused slot.
                dtaDmgTxts[i].DORestart(true);
                break;
            }
        }
    }


    /// <summary> 모든 캐릭터에 감속 주기 </summary>
    public void DecMovToFriendlyAll(float ftime, float fvalue)
    {
        // With a single player character, this applies the slow unconditionally, with no liveness
        // or tag check.
        ivChar.SetDecMove(ftime, fvalue);
    }

    /// <summary> 하나의 캐릭터에 감속 주기 </summary>
    public void DecMovToFriendly(float ftime, float fvalue, int idamCnt = -1)
    {
        // Skips the slow when the character's recorded hit tag equals idamCnt, the same rule as
        // the damage overloads.
        if (ivChar.GetIsDamaged() == idamCnt) return;
        ivChar.SetDecMove(ftime, fvalue);
    }

    /// <summary> 범위 내에 있는 캐릭터에 감속 주기 </summary>
    public void DecMovToFriendly(Bounds bounds, float ftime, float fvalue, int idamCnt = -1)
    {
        // The slow applies only if the character's position lies inside the bounds and its hit tag
        // differs from idamCnt.
        if (!bounds.Contains(trfChar.position)) return; //몬스터 콜라이더 내에 없으면 종료
        if (ivChar.GetIsDamaged() == idamCnt) return;
        ivChar.SetDecMove(ftime, fvalue);
    }

    /// <summary> 모든 캐릭터에 지속 데미지 넣기 </summary>
    public void DamageSecToFriendlyAll(float ftime, BigInteger biatk, float fcrtdam, int icrtrate)
    {
        // Starts damage over time for ftime on the player character, with no liveness, bounds or
        // tag check.
        ivChar.SetDamageSec(ftime, biatk, fcrtdam, icrtrate);
    }

    /// <summary> 캐릭터에 지속 데미지 넣기 </summary>
    public void DamageSecToFriendly(float ftime, BigInteger biatk, float fcrtdam, int icrtrate)
    {
        ivChar.SetDamageSec(ftime, biatk, fcrtdam, icrtrate);
    }

    /// <summary> 범위 내에 있는 캐릭터에 지속 데미지 넣기 </summary>
    public void DamageSecToFriendly(Bounds bounds, float ftime, BigInteger biatk, float fcrtdam, int icrtrate, int idamCnt)
    {
        // Damage over time applies only inside the bounds and only when the hit tag differs from
        // idamCnt, which has no default here.
        if (!bounds.Contains(trfChar.position)) return; //몬스터 콜라이더 내에 없으면 종료
        if (ivChar.GetIsDamaged() == idamCnt) return;
        ivChar.SetDamageSec(ftime, biatk, fcrtdam, icrtrate);
    }

    /// <summary> 모든 캐릭터 기절 </summary>
    public void StunToFriendlyAll(float ftime)
    {
        // Stuns the player character for ftime, with no bounds or liveness check.
        ivChar.SetStun(ftime);
    }

    /// <summary> 캐릭터에 기절 </summary>
    public void StunToFriendly(float ftime)
    {
        if(SoundMgr.EfcOn)
        ivChar.SetStun(ftime);
    }

    /// <summary> 범위 내에 있는 캐릭터에 기절 </summary>
    public void StunToFriendly(Bounds bounds, float ftime)
    {
        // The stun applies only when the character's position lies inside the bounds.
        if (!bounds.Contains(trfChar.position)) return; //몬스터 콜라이더 내에 없으면 종료
        ivChar.SetStun(ftime);
    }

    public void PushToFriendlyAll(float fvalue)
    {
        // Pushes the player character by fvalue with no checks.
        ivChar.PushFrame(fvalue);
    }
    public void PushToFriendly(float fvalue, int iDamCnt = -1)
    {
        if (ivChar.GetIsDamaged() == iDamCnt) return;
        if (SoundMgr.EfcOn)
            ivChar.PushFrame(fvalue);
    }
    public void PushToFriendly(Bounds bounds, float fvalue, int iDamCnt)
    {
        // The push needs the character inside the bounds and a hit tag different from iDamCnt.
        if (!bounds.Contains(trfChar.position)) return; //몬스터 콜라이더 내에 없으면 종료
        if (ivChar.GetIsDamaged() == iDamCnt) return;
        ivChar.PushFrame(fvalue);
    }
    public void PullToFriendly(Bounds bounds, BigInteger bivalue, Transform trfpos)
    {
        // Pulls the character toward trfpos only while it is inside the bounds.
        if (!bounds.Contains(trfChar.position)) return; //몬스터 콜라이더 내에 없으면 종료
        ivChar.SetPull(bivalue, trfpos);
    }

    /// <summary> 모든 적에게 감속 주기 </summary>
    public void DecMovToEnemyAll(float ftime, float fvalue)
    {
        if (battleType == BattleType.Pvp)
        {
            ivCharEnemy.SetDecMove(ftime, fvalue);
        }
        else
        {
            // Dead monster slots are skipped, so a slow never lands on a corpse.
            for (int i = 0; i < I_ObjMonCnt; i++)
            {
                if (!ivMonsters[i].IsBattleAvail()) //생존못하면 종료
                    continue;
                ivMonsters[i].SetDecMove(ftime, fvalue);
            }
        }
    }

    /// <summary> 인덱스에 해당하는 적에게 감속 주기 </summary>
    public void DecMovToEnemy(int index, float ftime, float fvalue, int idamCnt = -1)
    {
        if (battleType == BattleType.Pvp)
        {
            if (ivCharEnemy.GetIsDamaged() == idamCnt) return;
            ivCharEnemy.SetDecMove(ftime, fvalue);
        }
        else
        {
            // An index out of range or a dead monster leaves the call without effect, and a
            // matching hit tag also skips the slow.
            if (index < 0 || index >= I_ObjMonCnt) return; //받은 숫자가 배열 크기 벗어나면 종료
            if (!ivMonsters[index].IsBattleAvail()) return; //몬스터 생존못하면 실행안함
            if (ivMonsters[index].GetIsDamaged() == idamCnt) return;
            ivMonsters[index].SetDecMove(ftime, fvalue);
        }
    }

    /// <summary> 범위 내에 있는 적에게 감속 주기 </summary>
    public void DecMovToEnemy(Bounds bounds, float ftime, float fvalue, int idamCnt = -1)
    {
        if (battleType == BattleType.Pvp)
        {
            if (!bounds.Contains(trfCharEnemy.position)) return; //몬스터 콜라이더 내에 없으면 종료
            if (ivCharEnemy.GetIsDamaged() == idamCnt) return;
            if (SoundMgr.EfcOn)
                ivCharEnemy.SetDecMove(ftime, fvalue);
        }
        else
        {
            // Each monster must be alive, inside the bounds and carry a tag different from
            // idamCnt. No tag is recorded here, so this call alone does not stop repeat slows.
            for (int i = 0; i < I_ObjMonCnt; i++)
            {
                if (!ivMonsters[i].IsBattleAvail()) //생존못하면 종료
                    continue;
                if (!bounds.Contains(trfMonsters[i].position)) //몬스터 콜라이더 내에 없으면 종료
                    continue;
                if (ivMonsters[i].GetIsDamaged() == idamCnt) //데미지 횟수제한 걸려있으면 종료
                    continue;
                if (SoundMgr.EfcOn)
                    ivMonsters[i].SetDecMove(ftime, fvalue);
            }
        }
    }

    /// <summary> 모든 적에게 지속 데미지 넣기 </summary>
    public void DamageSecToEnemyAll(float ftime, BigInteger biatk, float fcrtdam, int icrtrate, int idnum)
    {
        if (battleType == BattleType.Pvp)
        {
            ivCharEnemy.SetDamageSec(ftime, biatk, fcrtdam, icrtrate, idnum);
        }
        else
        {
            // Every living monster gets the same damage over time for ftime, tagged with idnum.
            for (int i = 0; i < I_ObjMonCnt; i++)
            {
                if (!ivMonsters[i].IsBattleAvail()) //생존못하면 종료
                    continue;
                ivMonsters[i].SetDamageSec(ftime, biatk, fcrtdam, icrtrate, idnum);
            }
        }
    }

    /// <summary> 인덱스에 해당하는 적에게 지속 데미지 넣기 </summary>
    public void DamageSecToEnemy(int index, float ftime, BigInteger biatk, float fcrtdam, int icrtrate, int idnum)
    {
        if (battleType == BattleType.Pvp)
        {
            if (SoundMgr.EfcOn)
                ivCharEnemy.SetDamageSec(ftime, biatk, fcrtdam, icrtrate, idnum);
        }
        else
        {
            // Out-of-range indices and dead monsters are ignored before the damage over time is
            // started.
            if (index < 0 || index >= I_ObjMonCnt) return; //받은 숫자가 배열 크기 벗어나면 종료
            if (!ivMonsters[index].IsBattleAvail()) return; //몬스터 생존못하면 실행안함
            if (SoundMgr.EfcOn)
                ivMonsters[index].SetDamageSec(ftime, biatk, fcrtdam, icrtrate, idnum);
        }
    }

    /// <summary> 범위 내에 있는 적에게 지속 데미지 넣기 </summary>
    public void DamageSecToEnemy(Bounds bounds, float ftime, BigInteger biatk, float fcrtdam, int icrtrate, int idamCnt, int idnum)
    {
        if (battleType == BattleType.Pvp)
        {
            if (!bounds.Contains(trfCharEnemy.position)) return; //몬스터 콜라이더 내에 없으면 종료
            if (ivCharEnemy.GetIsDamaged() == idamCnt) return;
            ivCharEnemy.SetDamageSec(ftime, biatk, fcrtdam, icrtrate, idnum);
        }
        else
        {
            // Area damage over time uses the same alive, bounds and tag filters as the area slow,
            // and it too records no tag.
            for (int i = 0; i < I_ObjMonCnt; i++)
            {
                if (!ivMonsters[i].IsBattleAvail()) //생존못하면 종료
                    continue;
                if (!bounds.Contains(trfMonsters[i].position)) //몬스터 콜라이더 내에 없으면 종료
                    continue;
                if (ivMonsters[i].GetIsDamaged() == idamCnt) //데미지 횟수제한 걸려있으면 종료
                    continue;
                ivMonsters[i].SetDamageSec(ftime, biatk, fcrtdam, icrtrate, idnum);
            }
        }
    }

    /// <summary> 모든 적에게 기절주기 </summary>
    public void StunToEnemyAll(float ftime)
    {
        if (battleType == BattleType.Pvp)
        {
            ivCharEnemy.SetStun(ftime);
        }
        else
        {
            // Stuns every living monster slot for ftime. In Pvp only the opponent character is
            // stunned.
            for (int i = 0; i < I_ObjMonCnt; i++)
            {
                if (!ivMonsters[i].IsBattleAvail()) //생존못하면 종료
                    continue;
                ivMonsters[i].SetStun(ftime);
            }
        }
    }
}
