/*
 * Spawns the monsters for each battle wave and handles the player character's death. It reuses
 * pooled monsters in goMonsters/ivMonsters by searching fixed index ranges for an inactive slot.
 * It gives each monster stats scaled from biMonAtk and biMonHp, resets its debuffs, aligns its HP
 * bar and places it at a randomized spawn point. Stage waves spawn around V3_CharOrigin. Dungeon
 * waves spawn at entries of V3_AddSummons, shifted by offsets derived from the character's
 * position. DieFriendly ends a lost battle by type: a stage is marked for retry, a dungeon reports
 * failure and returns to stage mode, and PvP hands off to EndPvp.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using DG.Tweening;
using UnityEngine;
using Sirenix.OdinInspector;
using Spine;
using Spine.Unity;
using Vector3 = UnityEngine.Vector3;

public partial class BattleMgr : SerializedMonoBehaviour
{
    /// <summary>
    /// Fills one stage wave with up to I_SummonMax monsters. On the final wave (iWave ==
    /// iTotalWave) it also decides between a boss and an elite and plays the warning banner and
    /// sound. Each loop pass asks GetAvailMonsterIndex for a free pooled slot, computes stats for
    /// that class, then summons the monster at a random point around V3_CharOrigin.
    /// </summary>
    private void SummonMonStage()
    {
        // The loop bound and the arrSummons list both start at I_SummonMax. Each successful summon
        // removes one list entry, so no more than I_SummonMax monsters are summoned per call.
        int iCount = I_SummonMax;

        int iECnt = 0;
        int iBCnt = 0;

        // Exactly one of iBCnt or iECnt becomes 1 on the final wave. On earlier waves both stay 0,
        // so every pass takes the normal-monster branch.
        if (iWave == iTotalWave)
        {
            // A boss appears only when curStage is an exact multiple of stageMax. Every other
            // final wave gets an elite instead.
            int iRem = DataHandler.PlayData.curStage % DataHandler.Const.stageMax;
            if (iRem == 0)
            {
                iBCnt = 1;
            }
            else
            {
                iECnt = 1;
            }

            bossIncoming.gameObject.SetActive(true);
            // Track 0 plays "animation" once without looping each time the banner is enabled.
            bossIncoming.AnimationState.SetAnimation(0, "animation", false);

            SoundMgr.PlaySfx(SoundName.SummonBoss);
        }

        int iSumFCnt = 0;

        float fCharX = trfChar.localPosition.x;
        float fCharY = trfChar.localPosition.y;

        Vector3 v3Weight = Vector3.zero;
        Vector3 v3Weight2 = Vector3.zero;

        bool bDiff = true;

        // v3Weight sits 25 units left of the character on x. v3Weight2 lands 20 to 30 units to its
        // right.
        if (iSumFCnt == 0)
        {
            v3Weight.x = fCharX - 25.0f;

            bDiff = false;
            v3Weight2.x = UnityEngine.Random.Range(fCharX + 30.0f, fCharX + 20.0f);

            iSumFCnt++;
        }
        else
        {
            v3Weight.x = fCharX + 25.0f;

            bDiff = false;
            v3Weight2.x = UnityEngine.Random.Range(fCharX - 30.0f, fCharX - 20.0f);

            iSumFCnt--;
        }

        // y offsets use bands of the character's y. At or below -13 both points go 7 to 12 above
        // it. At or above 7 both go 7 to 12 below. In the middle bands the side is fixed or picked
        // by coin flip, depending on bDiff.
        if (bDiff)
        {
            if (fCharY <= -13)
            {
                v3Weight.y = UnityEngine.Random.Range(fCharY + 7.0f, fCharY + 12.0f);
                v3Weight2.y = v3Weight.y + 10.0f;
            }
            else if (fCharY >= 7)
            {
                v3Weight.y = UnityEngine.Random.Range(fCharY - 12.0f, fCharY - 7.0f);
                v3Weight2.y = v3Weight.y - 10.0f;
            }
            else if (fCharY <= -3)
            {
                v3Weight.y = UnityEngine.Random.Range(fCharY + 7.0f, fCharY + 12.0f);
                v3Weight2.y = UnityEngine.Random.Range(fCharY - 12.0f, fCharY - 7.0f);
            }
            else
            {
                v3Weight.y = UnityEngine.Random.Range(fCharY - 12.0f, fCharY - 7.0f);
                v3Weight2.y = UnityEngine.Random.Range(fCharY + 7.0f, fCharY + 12.0f);
            }
        }
        else
        {
            if (fCharY <= -13)
            {
                v3Weight.y = UnityEngine.Random.Range(fCharY + 7.0f, fCharY + 12.0f);
                v3Weight2.y = UnityEngine.Random.Range(fCharY + 7.0f, fCharY + 12.0f);
            }
            else if (fCharY >= 7)
            {
                v3Weight.y = UnityEngine.Random.Range(fCharY - 12.0f, fCharY - 7.0f);
                v3Weight2.y = UnityEngine.Random.Range(fCharY - 12.0f, fCharY - 7.0f);
            }
            else if (fCharY <= -3)
            {
                if (UnityEngine.Random.Range(0, 2) == 1)
                {
                    v3Weight.y = UnityEngine.Random.Range(fCharY + 7.0f, fCharY + 12.0f);
                }
                else
                {
                    v3Weight.y = UnityEngine.Random.Range(fCharY - 12.0f, fCharY - 7.0f);
                }

                if (UnityEngine.Random.Range(0, 2) == 1)
                {
                    v3Weight2.y = UnityEngine.Random.Range(fCharY + 7.0f, fCharY + 12.0f);
                }
                else
                {
                    v3Weight2.y = UnityEngine.Random.Range(fCharY - 12.0f, fCharY - 7.0f);
                }
            }
            else
            {
                if (UnityEngine.Random.Range(0, 2) == 1)
                {
                    v3Weight.y = UnityEngine.Random.Range(fCharY + 7.0f, fCharY + 12.0f);
                }
                else
                {
                    v3Weight.y = UnityEngine.Random.Range(fCharY - 12.0f, fCharY - 7.0f);
                }

                if (UnityEngine.Random.Range(0, 2) == 1)
                {
                    v3Weight2.y = UnityEngine.Random.Range(fCharY + 7.0f, fCharY + 12.0f);
                }
                else
                {
                    v3Weight2.y = UnityEngine.Random.Range(fCharY - 12.0f, fCharY - 7.0f);
                }
            }
        }

        // Both weight vectors are clamped per axis into the box spanned by V3_SummonMin and
        // V3_SummonMax. z starts at 0, so it ends as 0 clamped into that range.
        v3Weight.x = Mathf.Clamp(v3Weight.x, V3_SummonMin.x, V3_SummonMax.x);
        v3Weight.y = Mathf.Clamp(v3Weight.y, V3_SummonMin.y, V3_SummonMax.y);
        v3Weight.z = Mathf.Clamp(v3Weight.z, V3_SummonMin.z, V3_SummonMax.z);

        v3Weight2.x = Mathf.Clamp(v3Weight2.x, V3_SummonMin.x, V3_SummonMax.x);
        v3Weight2.y = Mathf.Clamp(v3Weight2.y, V3_SummonMin.y, V3_SummonMax.y);
        v3Weight2.z = Mathf.Clamp(v3Weight2.z, V3_SummonMin.z, V3_SummonMax.z);

        // arrSummons holds the values 0 to I_SummonMax-1 and is used only as a countdown of
        // remaining summons.
        List<int> arrSummons = new List<int>();
        for (int i = 0; i < I_SummonMax; i++)
        {
            arrSummons.Add(i);
        }

        for (int i = 0; i < iCount; i++)
        {
            int idx;

            BigInteger biAtk;
            BigInteger biHp;

            float fRange;

            float fSpd;

            int iMonGroup;

            // Loop indices are split by class in order. Indices below iBCnt are bosses, the next
            // iECnt are elites, and the rest are normal. For a boss wave: i = 0 is the boss and i
            // >= 1 pick normal slots.
            if (i < iBCnt)
            {
                idx = GetAvailMonsterIndex(CreatureBase.eCreatureClass.boss, 0);
                // Boss multipliers are in millionths. With monBossAtk = 3,000,000 and biMonAtk =
                // 500, the result is 500 * 3,000,000 / 1,000,000 = 1500. BigInteger division
                // truncates toward zero.
                biAtk = biMonAtk * (BigInteger)DataHandler.Const.monBossAtk / 1000000;
                biHp = biMonHp * (BigInteger)DataHandler.Const.monBossHp / 1000000;
                fRange = F_MonRangeBoss;
                fSpd = fMonSpeedB[0];

                iMonGroup = iMonGroupB[0];
            }
            else if (i < (iBCnt + iECnt))
            {
                // Integer Random.Range excludes its upper bound, so iMonType is 0 or 1. It picks
                // both the pool block and the matching entry of the speed and group arrays.
                int iMonType = UnityEngine.Random.Range(0, 2);

                idx = GetAvailMonsterIndex(CreatureBase.eCreatureClass.elite, iMonType);
                biAtk = biMonAtk * (BigInteger)DataHandler.Const.monEliteAtk / 1000000;
                biHp = biMonHp * (BigInteger)DataHandler.Const.monEliteHp / 1000000;
                fRange = F_MonRangeElite;
                fSpd = fMonSpeedE[iMonType];

                iMonGroup = iMonGroupE[iMonType];
            }
            else
            {
                int iMonType = UnityEngine.Random.Range(0, 2);

                idx = GetAvailMonsterIndex(CreatureBase.eCreatureClass.normal, iMonType);
                biAtk = biMonAtk;
                biHp = biMonHp;
                fRange = F_MonRangeNormal;
                fSpd = fMonSpeedN[iMonType];

                iMonGroup = iMonGroupN[iMonType];
            }

            // When every slot of the chosen kind is active, this pass summons nothing. arrSummons
            // is left untouched.
            if (idx < 0)
            {

            }
            else
            {
                // Buff decrements are subtracted as flat amounts after class scaling. A negative
                // result is raised to 1; a result of exactly 0 is kept.
                var biAtkDec = new BigInteger(BuffMgr.Instance.GetEnemyAtkDec());
                biAtk -= biAtkDec;
                if (biAtk < 0) biAtk = 1;

                var biHpDec = new BigInteger(BuffMgr.Instance.GetEnemyHpDec());
                biHp -= biHpDec;
                if (biHp < 0) biHp = 1;

                int rand = UnityEngine.Random.Range(0, arrSummons.Count);
                // Half the time the spawn point sits about 20 units left or right of V3_CharOrigin
                // (±5 jitter) with y in [-20, 16]. Otherwise it sits 13 above or 15 below (±3
                // jitter) with x in [-20, 20].
                Vector3 v3Start = V3_CharOrigin;

                if (UnityEngine.Random.Range(0, 2) == 1)
                {
                    v3Start.x += UnityEngine.Random.Range(0, 2) == 1 ? 20 : -20;
                    v3Start.x += UnityEngine.Random.Range(-5.0f, 5.0f);
                    v3Start.y += UnityEngine.Random.Range(-20.0f, 16.0f);
                }
                else
                {
                    v3Start.y += UnityEngine.Random.Range(0, 2) == 1 ? 13 : -15;
                    v3Start.y += UnityEngine.Random.Range(-3.0f, 3.0f);
                    v3Start.x += UnityEngine.Random.Range(-20.0f, 20.0f);
                }

                // One countdown entry is consumed per monster that found a free slot. rand only
                // chooses which entry to drop.
                arrSummons.RemoveAt(rand);

                // z follows y at one tenth. For example, a spawn at y = -12 gets z = -1.2.
                v3Start.z = v3Start.y * 0.1f;

                // On the final wave only elite or boss slots are summoned. Normal slots picked for
                // the remaining indices are skipped, though their countdown entry was already
                // removed.
                if (iWave == iTotalWave)
                {
                    if (ivMonsters[idx].GetCreatureClass() == CreatureBase.eCreatureClass.elite)
                    {
                        ivMonsters[idx].ResetDebuff();
                        ivMonsters[idx].SetStatus(biAtk, biHp, 1000000f, 0, 100000f * fSpd, 1000000f, fRange, false, false, iMonGroup);

                        // The HP bar is chosen by loop index i, not by pool slot idx, so bars are
                        // reused per call in summon order.
                        hpBarEnemies[i].ReSetoffsetY(ivMonsters[idx].GetMonType());

                        // The second argument is true when the character's world x is greater than
                        // the spawn x, i.e. the character lies to the right.
                        ivMonsters[idx].Summon(v3Start, trfChar.position.x > v3Start.x);

                        iMonsterCount++;
                    }
                    if (ivMonsters[idx].GetCreatureClass() == CreatureBase.eCreatureClass.boss)
                    {
                        ivMonsters[idx].ResetDebuff();
                        ivMonsters[idx].SetStatus(biAtk, biHp, 1000000f, 0, 100000f * fSpd, 1000000f, fRange, false, false, iMonGroup);

                        hpBarEnemies[i].ReSetoffsetY(ivMonsters[idx].GetMonType());

                        ivMonsters[idx].Summon(v3Start, trfChar.position.x > v3Start.x);

                        iMonsterCount++;
                    }
                }
                else
                {
                    ivMonsters[idx].ResetDebuff();
                    ivMonsters[idx].SetStatus(biAtk, biHp, 1000000f, 0, 100000f * fSpd, 1000000f, fRange, false, false, iMonGroup);

                    hpBarEnemies[i].ReSetoffsetY(ivMonsters[idx].GetMonType());

                    ivMonsters[idx].Summon(v3Start, trfChar.position.x > v3Start.x);

                    iMonsterCount++;
                }

                // Stops as soon as the countdown is spent, even if iCount passes remain.
                if (arrSummons.Count == 0) return;
            }
        }
    }

    /// <summary>
    /// Spawns one dungeon wave. The first switch sets the wave size and per-class counts from the
    /// dungeon kind and wave. The second switch builds the allowed V3_AddSummons entries and two
    /// offset vectors. The loop then assigns a class to each index, takes a free slot via
    /// GetAvailDgMonsterIndex, and summons it at a jittered, offset spawn entry.
    /// </summary>
    private void SummonMonDungeon()
    {
        int iCount = 10;

        int iNCnt = 0;
        int iN2Cnt = 0;
        int iN3Cnt = 0;
        int iN4Cnt = 0;
        int iECnt = 0;
        int iBCnt = 0;
        int iAwBCnt = 0;

        // Counts per kind: Gold and relic spawn 10, with one boss on the final wave. EnhanceStone
        // spawns 1, whose class depends on the wave. Pet spawns 5 and adds an elite or boss at the
        // end. AwakenStone spawns one awaken boss. Awaken spawns 3 and Guardian spawns one boss.
        switch (DungeonMgr.GetDungeonKind())
        {
            case DungeonMgr.DungeonKind.GoldDG:
                iCount = 10;

                iNCnt = 0;
                iN2Cnt = 0;
                iN3Cnt = 0;
                iN4Cnt = 0;
                iECnt = 0;
                iBCnt = 0;

                if (iWave == iTotalWave)
                {
                    iBCnt = 1;
                }
                break;
            case DungeonMgr.DungeonKind.EnhanceStoneDG:
                iCount = 1;

                iNCnt = 0;
                iN2Cnt = 0;
                iN3Cnt = 0;
                iN4Cnt = 0;
                iECnt = 0;
                iBCnt = 0;

                // Waves 2 to 5 each set one of the four normal counters. Any other wave leaves
                // them all 0, so the single monster falls through to DgN1.
                switch (iWave)
                {
                    case 2:
                        iNCnt = 1;
                        iN2Cnt = 0;
                        iN3Cnt = 0;
                        iN4Cnt = 0;
                        break;
                    case 3:
                        iNCnt = 0;
                        iN2Cnt = 1;
                        iN3Cnt = 0;
                        iN4Cnt = 0;
                        break;
                    case 4:
                        iNCnt = 0;
                        iN2Cnt = 0;
                        iN3Cnt = 1;
                        iN4Cnt = 0;
                        break;
                    case 5:
                        iNCnt = 0;
                        iN2Cnt = 0;
                        iN3Cnt = 0;
                        iN4Cnt = 1;
                        break;
                }
                break;
            case DungeonMgr.DungeonKind.PetDG:
                iCount = 5;

                // Integer Range(1, 4) yields 1, 2 or 3.
                iNCnt = UnityEngine.Random.Range(1, 4);
                iN2Cnt = 0;
                iN3Cnt = 0;
                iN4Cnt = 0;
                iECnt = 0;
                iBCnt = 0;

                if (iWave == iTotalWave)
                {
                    // Every fifth dungeon level (level % 5 == 0) ends in a boss. Other levels end
                    // in an elite.
                    if (DungeonMgr.GetDungeonLevel() % 5 == 0)
                    {
                        iBCnt = 1;
                    }
                    else
                    {
                        iECnt = 1;
                    }
                }
                break;
            case DungeonMgr.DungeonKind.AwakenStoneDG:
                iCount = 1;

                iNCnt = 0;
                iN2Cnt = 0;
                iN3Cnt = 0;
                iN4Cnt = 0;
                iECnt = 0;
                iBCnt = 0;
                // iAwBCnt is non-zero only here, so only AwakenStone uses the DgAwBs slot.
                iAwBCnt = 1;
                break;
            case DungeonMgr.DungeonKind.AwakenDG:
                iCount = 3;
                iNCnt = 1;
                iN2Cnt = 1;
                iN3Cnt = 0;
                iN4Cnt = 0;
                iECnt = 0;
                iBCnt = 0;
                break;
            case DungeonMgr.DungeonKind.GuardianDG:
                iCount = 1;

                iNCnt = 0;
                iN2Cnt = 0;
                iN3Cnt = 0;
                iN4Cnt = 0;
                iECnt = 0;
                iBCnt = 1;
                break;
            case DungeonMgr.DungeonKind.relicDG:
                iCount = 10;
                iNCnt = 0;
                iN2Cnt = 0;
                iN3Cnt = 0;
                iN4Cnt = 0;
                iECnt = 0;
                iBCnt = 0;
                if (iWave == iTotalWave)
                {
                    iBCnt = 1;
                }
                break;
        }

        float fCharX = trfChar.localPosition.x;
        float fCharY = trfChar.localPosition.y;

        Vector3 v3Weight = Vector3.zero;
        Vector3 v3Weight2 = Vector3.zero;

        bool bDiff = true;

        // Holds the indices of V3_AddSummons still free for this wave. Each summon removes one
        // entry, so each entry is used at most once.
        var arrSummons = new List<int>(V3_AddSummons.Length);

        switch (DungeonMgr.GetDungeonKind())
        {
            case DungeonMgr.DungeonKind.GoldDG:
            case DungeonMgr.DungeonKind.PetDG:
            case DungeonMgr.DungeonKind.AwakenDG:
            case DungeonMgr.DungeonKind.relicDG:
                fCharX = trfChar.localPosition.x;
                fCharY = trfChar.localPosition.y;

                v3Weight = Vector3.zero;
                v3Weight2 = Vector3.zero;

                bDiff = true;

                #region GoldDG

                // When the character is near the left edge (x <= -12), v3Weight.x lands 10 to 20
                // units to its right and v3Weight2 15 further right. The right edge (x >= 12)
                // mirrors this. bDiff stays true in both cases.
                if (fCharX <= -12)
                {
                    v3Weight.x = UnityEngine.Random.Range(fCharX + 10.0f, fCharX + 20.0f);

                    v3Weight2.x = v3Weight.x + 15.0f;
                }
                else if (fCharX >= 12)
                {
                    v3Weight.x = UnityEngine.Random.Range(fCharX - 20.0f, fCharX - 10.0f);

                    v3Weight2.x = v3Weight.x - 15.0f;
                }
                else
                {
                    // Near the center, each point is put 10 to 15 units left or right by coin
                    // flips. bDiff turns false only when the two land on opposite sides. Example
                    // at x = 0: a left pick of -12 plus a right pick of 13 gives bDiff false.
                    if (UnityEngine.Random.Range(0, 2) == 1)
                    {
                        v3Weight.x = UnityEngine.Random.Range(fCharX - 15.0f, fCharX - 10.0f);

                        if (UnityEngine.Random.Range(0, 2) == 1)
                        {
                            v3Weight2.x = UnityEngine.Random.Range(fCharX - 15.0f, fCharX - 10.0f);
                        }
                        else
                        {
                            bDiff = false;
                            v3Weight2.x = UnityEngine.Random.Range(fCharX + 10.0f, fCharX + 15.0f);
                        }
                    }
                    else
                    {
                        v3Weight.x = UnityEngine.Random.Range(fCharX + 10.0f, fCharX + 15.0f);

                        if (UnityEngine.Random.Range(0, 2) == 1)
                        {
                            bDiff = false;
                            v3Weight2.x = UnityEngine.Random.Range(fCharX - 15.0f, fCharX - 10.0f);
                        }
                        else
                        {
                            v3Weight2.x = UnityEngine.Random.Range(fCharX + 10.0f, fCharX + 15.0f);
                        }
                    }
                }

                // With bDiff true, at the bottom (y <= -13) both points go above and v3Weight2
                // sits exactly 10 higher. The top (y >= 7) mirrors this. The middle bands split
                // them, one 7 to 12 above and one 7 to 12 below.
                if (bDiff)
                {
                    if (fCharY <= -13)
                    {
                        v3Weight.y = UnityEngine.Random.Range(fCharY + 7.0f, fCharY + 12.0f);
                        v3Weight2.y = v3Weight.y + 10.0f;
                    }
                    else if (fCharY >= 7)
                    {
                        v3Weight.y = UnityEngine.Random.Range(fCharY - 12.0f, fCharY - 7.0f);
                        v3Weight2.y = v3Weight.y - 10.0f;
                    }
                    else if (fCharY <= -3)
                    {
                        v3Weight.y = UnityEngine.Random.Range(fCharY + 7.0f, fCharY + 12.0f);
                        v3Weight2.y = UnityEngine.Random.Range(fCharY - 12.0f, fCharY - 7.0f);
                    }
                    else
                    {
                        v3Weight.y = UnityEngine.Random.Range(fCharY - 12.0f, fCharY - 7.0f);
                        v3Weight2.y = UnityEngine.Random.Range(fCharY + 7.0f, fCharY + 12.0f);
                    }
                }
                else
                {
                    // With bDiff false, the edge bands still force a side. In the middle bands
                    // each point's vertical side is a separate coin flip.
                    if (fCharY <= -13)
                    {
                        v3Weight.y = UnityEngine.Random.Range(fCharY + 7.0f, fCharY + 12.0f);
                        v3Weight2.y = UnityEngine.Random.Range(fCharY + 7.0f, fCharY + 12.0f);
                    }
                    else if (fCharY >= 7)
                    {
                        v3Weight.y = UnityEngine.Random.Range(fCharY - 12.0f, fCharY - 7.0f);
                        v3Weight2.y = UnityEngine.Random.Range(fCharY - 12.0f, fCharY - 7.0f);
                    }
                    else if (fCharY <= -3)
                    {
                        if (UnityEngine.Random.Range(0, 2) == 1)
                        {
                            v3Weight.y = UnityEngine.Random.Range(fCharY + 7.0f, fCharY + 12.0f);
                        }
                        else
                        {
                            v3Weight.y = UnityEngine.Random.Range(fCharY - 12.0f, fCharY - 7.0f);
                        }

                        if (UnityEngine.Random.Range(0, 2) == 1)
                        {
                            v3Weight2.y = UnityEngine.Random.Range(fCharY + 7.0f, fCharY + 12.0f);
                        }
                        else
                        {
                            v3Weight2.y = UnityEngine.Random.Range(fCharY - 12.0f, fCharY - 7.0f);
                        }
                    }
                    else
                    {
                        if (UnityEngine.Random.Range(0, 2) == 1)
                        {
                            v3Weight.y = UnityEngine.Random.Range(fCharY + 7.0f, fCharY + 12.0f);
                        }
                        else
                        {
                            v3Weight.y = UnityEngine.Random.Range(fCharY - 12.0f, fCharY - 7.0f);
                        }

                        if (UnityEngine.Random.Range(0, 2) == 1)
                        {
                            v3Weight2.y = UnityEngine.Random.Range(fCharY + 7.0f, fCharY + 12.0f);
                        }
                        else
                        {
                            v3Weight2.y = UnityEngine.Random.Range(fCharY - 12.0f, fCharY - 7.0f);
                        }
                    }
                }

                // x and z use the regular summon bounds, but y is clamped to the dungeon bounds
                // V3_DgSummonMin/Max.
                v3Weight.x = Mathf.Clamp(v3Weight.x, V3_SummonMin.x, V3_SummonMax.x);
                v3Weight.y = Mathf.Clamp(v3Weight.y, V3_DgSummonMin.y, V3_DgSummonMax.y);
                v3Weight.z = Mathf.Clamp(v3Weight.z, V3_SummonMin.z, V3_SummonMax.z);

                v3Weight2.x = Mathf.Clamp(v3Weight2.x, V3_SummonMin.x, V3_SummonMax.x);
                v3Weight2.y = Mathf.Clamp(v3Weight2.y, V3_DgSummonMin.y, V3_DgSummonMax.y);
                v3Weight2.z = Mathf.Clamp(v3Weight2.z, V3_SummonMin.z, V3_SummonMax.z);

                // These kinds can use every entry of V3_AddSummons. Gold and relic request 10
                // monsters, so a shorter array ends the wave early.
                for (int i = 0; i < V3_AddSummons.Length; i++)
                {
                    arrSummons.Add(i);
                }
                break;
            #endregion
            case DungeonMgr.DungeonKind.AwakenStoneDG:
                // The offset is fixed at x = -5 when the character is left of the origin and x = 5
                // otherwise. y stays 0 and is not clamped in this case.
                var charPosX = trfChar.localPosition.x;
                if (charPosX < 0)
                {
                    fCharX = -5;
                }
                else
                {
                    fCharX = 5;
                }

                fCharY = 0;

                v3Weight = Vector3.zero;
                v3Weight2 = Vector3.zero;

                bDiff = true;

                v3Weight.x = fCharX;
                v3Weight2.x = v3Weight.x;
                v3Weight.z = Mathf.Clamp(v3Weight.z, V3_SummonMin.z, V3_SummonMax.z);
                v3Weight2.z = Mathf.Clamp(v3Weight2.z, V3_SummonMin.z, V3_SummonMax.z);

                // Only entry 1 is offered, so the first summon empties the list.
                arrSummons.Add(1);
                break;
            #region EnhanceStoneDungeon
            case DungeonMgr.DungeonKind.EnhanceStoneDG:
                fCharX = trfChar.localPosition.x;
                fCharY = trfChar.localPosition.y;

                v3Weight = Vector3.zero;
                v3Weight2 = Vector3.zero;

                bDiff = true;

                // The offset moves right by 35 per wave. Wave 1 gives x = 20, v3Weight2 = 21; wave
                // 2 gives 55 and 56. x has no practical upper clamp (999).
                v3Weight.x = -15 + 35 * iWave;
                v3Weight2.x = v3Weight.x + 1;
                v3Weight.x = Mathf.Clamp(v3Weight.x, V3_SummonMin.x, 999);
                // Clamping between 2 and 2 forces y to exactly 2.
                v3Weight.y = Mathf.Clamp(v3Weight.y, 2, 2);
                v3Weight.z = Mathf.Clamp(v3Weight.z, V3_SummonMin.z, V3_SummonMax.z);
                v3Weight2.x = Mathf.Clamp(v3Weight2.x, V3_SummonMin.x, 999);
                v3Weight2.y = Mathf.Clamp(v3Weight2.y, 2, 2);
                v3Weight2.z = Mathf.Clamp(v3Weight2.z, V3_SummonMin.z, V3_SummonMax.z);
                arrSummons.Add(3);
                break;
            #endregion
            #region GuardianDungeon
            case DungeonMgr.DungeonKind.GuardianDG:
                fCharX = trfChar.localPosition.x;
                fCharY = trfChar.localPosition.y;

                v3Weight = Vector3.zero;
                v3Weight2 = Vector3.zero;

                bDiff = true;

                // Guardian uses a fixed offset of (-3.8, -5.6), unless V3_SummonMin.x is larger
                // than -3.8. Only entry 3 is offered.
                v3Weight.x = -3.8f;
                v3Weight2.x = -3.8f;
                v3Weight.x = Mathf.Clamp(v3Weight.x, V3_SummonMin.x, 999);
                v3Weight.y = Mathf.Clamp(v3Weight.y, -5.6f, -5.6f);
                v3Weight.z = Mathf.Clamp(v3Weight.z, V3_SummonMin.z, V3_SummonMax.z);
                v3Weight2.x = Mathf.Clamp(v3Weight2.x, V3_SummonMin.x, 999);
                v3Weight2.y = Mathf.Clamp(v3Weight2.y, -5.6f, -5.6f);
                v3Weight2.z = Mathf.Clamp(v3Weight2.z, V3_SummonMin.z, V3_SummonMax.z);
                arrSummons.Add(3);
                break;
                #endregion
        }

        for (int i = 0; i < iCount; i++)
        {
            int idx;

            BigInteger biAtk;
            BigInteger biHp;

            float fRange;

            float fSpd;

            int iMonGroup;

            // Classes are assigned from the top index down. Index 0 onward gives awaken boss, then
            // boss, then elite, then DgN5 (iN4Cnt), DgN4 (iN3Cnt), DgN3 (iN2Cnt), DgN2 (iNCnt),
            // and DgN1 for the rest. Awaken example (total 2): i = 0 gets DgN3, i = 1 gets DgN2, i
            // = 2 gets DgN1.
            if (i >= (iAwBCnt + iBCnt + iECnt + iNCnt + iN2Cnt + iN3Cnt + iN4Cnt))
            {
                idx = GetAvailDgMonsterIndex(CreatureBase.eDgCreatureClass.DgN1);
                biAtk = biMonAtk;
                biHp = biMonHp;
                fRange = F_MonRangeNormal;
                fSpd = fMonSpeedN[0];

                iMonGroup = iMonGroupN[0];
            }
            else if (i >= (iAwBCnt + iBCnt + iECnt + iN2Cnt + iN3Cnt + iN4Cnt))
            {
                idx = GetAvailDgMonsterIndex(CreatureBase.eDgCreatureClass.DgN2);
                biAtk = biMonAtk;
                biHp = biMonHp;
                fRange = F_MonRangeNormal;
                fSpd = fMonSpeedN[1];

                iMonGroup = iMonGroupN[1];
            }
            else if (i >= (iAwBCnt + iBCnt + iECnt + iN3Cnt + iN4Cnt))
            {
                idx = GetAvailDgMonsterIndex(CreatureBase.eDgCreatureClass.DgN3);
                biAtk = biMonAtk;
                biHp = biMonHp;
                fRange = F_MonRangeNormal;
                fSpd = fMonSpeedN[2];

                iMonGroup = iMonGroupN[2];
            }
            else if (i >= (iAwBCnt + iBCnt + iECnt + iN4Cnt))
            {
                idx = GetAvailDgMonsterIndex(CreatureBase.eDgCreatureClass.DgN4);
                biAtk = biMonAtk;
                biHp = biMonHp;
                fRange = F_MonRangeNormal;
                fSpd = fMonSpeedN[3];

                iMonGroup = iMonGroupN[3];
            }
            else if (i >= (iAwBCnt + iBCnt + iECnt))
            {
                idx = GetAvailDgMonsterIndex(CreatureBase.eDgCreatureClass.DgN5);
                biAtk = biMonAtk;
                biHp = biMonHp;
                fRange = F_MonRangeNormal;
                fSpd = fMonSpeedN[4];

                iMonGroup = iMonGroupN[4];
            }
            else if (i >= (iAwBCnt + iBCnt))
            {
                // Elite and boss stats use the same millionth multipliers as the stage path.
                idx = GetAvailDgMonsterIndex(CreatureBase.eDgCreatureClass.DgE1);
                biAtk = biMonAtk * (BigInteger)DataHandler.Const.monEliteAtk / 1000000;
                biHp = biMonHp * (BigInteger)DataHandler.Const.monEliteHp / 1000000;
                fRange = F_MonRangeElite;
                fSpd = fMonSpeedE[0];

                iMonGroup = iMonGroupE[0];
            }
            else if (i >= iAwBCnt)
            {
                idx = GetAvailDgMonsterIndex(CreatureBase.eDgCreatureClass.DgBs);
                biAtk = biMonAtk * (BigInteger)DataHandler.Const.monBossAtk / 1000000;
                biHp = biMonHp * (BigInteger)DataHandler.Const.monBossHp / 1000000;
                fRange = F_MonRangeBoss;
                fSpd = fMonSpeedB[0];

                iMonGroup = iMonGroupB[0];
            }
            else
            {
                // Reached only while i < iAwBCnt. It always maps to pool slot 27.
                idx = GetAvailDgMonsterIndex(CreatureBase.eDgCreatureClass.DgAwBs);
                biAtk = biMonAtk * (BigInteger)DataHandler.Const.monBossAtk / 1000000;
                biHp = biMonHp * (BigInteger)DataHandler.Const.monBossHp / 1000000;
                fRange = F_MonRangeBoss;
                fSpd = fMonSpeedB[0];

                iMonGroup = iMonGroupB[0];
            }

            // When no free slot exists, nothing is summoned and the spawn entry is not consumed.
            if (idx < 0)
            {

            }
            else
            {
                // A random remaining entry of V3_AddSummons becomes the base point and is removed
                // from the list.
                int rand = UnityEngine.Random.Range(0, arrSummons.Count);
                Vector3 v3Start = V3_AddSummons[arrSummons[rand]];

                arrSummons.RemoveAt(rand);

                // Either offset vector is added with equal chance. x and y then get up to ±0.7
                // jitter.
                v3Start += UnityEngine.Random.Range(0, 2) == 1 ? v3Weight : v3Weight2;
                v3Start.x += UnityEngine.Random.Range(-0.7f, 0.7f);
                v3Start.y += UnityEngine.Random.Range(-0.7f, 0.7f);
                // z is set to twice y, so depth follows vertical position. For example, y = -3
                // gives z = -6.
                v3Start.z = v3Start.y * 2;

                ivMonsters[idx].ResetDebuff();
                ivMonsters[idx].SetStatus(biAtk, biHp, 1000000f, 0, 100000f * fSpd, 1000000f, fRange, false, false, iMonGroup);

                if (battleType == BattleType.AwakenDungeon)
                {
                    if (idx == GetAvailDgMonsterIndex(CreatureBase.eDgCreatureClass.DgN3))
                    {
                        ivMonsters[idx].SetStatus(biAtk, biHp, 1000000f, 0, 100000f * fSpd, 1000000f, fRange, false, false, iMonGroup);
                    }
                }

                // Unlike the stage path, the HP bar is picked by pool slot idx.
                hpBarEnemies[idx].ReSetoffsetY(ivMonsters[idx].GetMonType());

                ivMonsters[idx].Summon(v3Start, trfChar.position.x > v3Start.x);

                iMonsterCount++;

                // Ends the wave once all allowed spawn entries are used. For the single-entry
                // kinds this happens right after the first summon.
                if (arrSummons.Count == 0) return;
            }
        }
    }

    /// <summary>
    /// Returns the first inactive pooled monster in the block for a class, or -1 when the block is
    /// full. Normal type t uses slots t*I_SummonMax up to (t+1)*I_SummonMax - 1. Elites use blocks
    /// of three starting at 100. Boss is a fixed slot.
    /// </summary>
    private int GetAvailMonsterIndex(CreatureBase.eCreatureClass cls, int itype)
    {
        int idx;
        int max;

        switch (cls)
        {
            case CreatureBase.eCreatureClass.normal:
                // Example: with I_SummonMax = 10, type 1 searches slots 10 through 19.
                idx = itype * I_SummonMax;
                max = idx + I_SummonMax;

                for (int i = idx; i < max; i++)
                {
                    if (!goMonsters[i].activeSelf) return i;
                }
                break;
            case CreatureBase.eCreatureClass.elite:
                // Elite type 0 searches 100 to 102 and type 1 searches 103 to 105.
                idx = 100 + itype * 3;
                max = idx + 3;

                for (int i = idx; i < max; i++)
                {
                    if (!goMonsters[i].activeSelf) return i;
                }
                break;
            case CreatureBase.eCreatureClass.boss:
                // Boss always returns 106 without checking whether that monster is already active.
                return 106;
        }

        return -1;
    }

    /// <summary>
    /// Maps each dungeon class to a fixed range of goMonsters and returns its first inactive slot,
    /// or -1 when all are active. The starting idx and max are overwritten by every searching case.
    /// </summary>
    private int GetAvailDgMonsterIndex(CreatureBase.eDgCreatureClass cls)
    {
        int idx = 0;
        int max = 14;

        switch (cls)
        {
            // Ranges: DgN1 uses 0 to 13, DgN2 uses 14 to 21, and DgN3, DgN4, DgN5, DgE1 and DgBs
            // each own one slot from 22 to 26.
            case CreatureBase.eDgCreatureClass.DgN1:
                idx = 0;
                max = 14;

                for (int i = idx; i < max; i++)
                {
                    if (!goMonsters[i].activeSelf) return i;
                }
                break;
            case CreatureBase.eDgCreatureClass.DgN2:
                idx = 14;
                max = 22;

                for (int i = idx; i < max; i++)
                {
                    if (!goMonsters[i].activeSelf) return i;
                }
                break;
            case CreatureBase.eDgCreatureClass.DgN3:
                idx = 22;
                max = 23;

                for (int i = idx; i < max; i++)
                {
                    if (!goMonsters[i].activeSelf) return i;
                }
                break;
            case CreatureBase.eDgCreatureClass.DgN4:
                idx = 23;
                max = 24;

                for (int i = idx; i < max; i++)
                {
                    if (!goMonsters[i].activeSelf) return i;
                }
                break;
            case CreatureBase.eDgCreatureClass.DgN5:
                idx = 24;
                max = 25;

                for (int i = idx; i < max; i++)
                {
                    if (!goMonsters[i].activeSelf) return i;
                }
                break;
            case CreatureBase.eDgCreatureClass.DgE1:
                idx = 25;
                max = 26;

                for (int i = idx; i < max; i++)
                {
                    if (!goMonsters[i].activeSelf) return i;
                }
                break;
            case CreatureBase.eDgCreatureClass.DgBs:
                idx = 26;
                max = 27;

                for (int i = idx; i < max; i++)
                {
                    if (!goMonsters[i].activeSelf) return i;
                }
                break;
            case CreatureBase.eDgCreatureClass.DgAwBs:
                // The awaken boss always returns 27 without an activity check.
                return 27;
        }

        return -1;
    }

    /// <summary>
    /// Ends the battle by switching the player character to its die state.
    /// </summary>
    private void FailTimeOut()
    {
        ivChar.ChangeState(CreatureBase.eState.die);
    }

    /// <summary>
    /// Handles the player's defeat. It shows a talk box, decides whether the area changes, then
    /// closes popups and branches on battleType. PvP returns early into EndPvp. Every other type
    /// grants no reward and restarts seqDieStage.
    /// </summary>
    public void DieFriendly()
    {
        iTalkChar = 1;
        ShowTalkBox();

        // The talk box above was shown with iTalkChar 1. With 50% chance iTalkChar is then
        // re-rolled to a value from 3 up to iTalkMax - 1, since the integer upper bound is
        // excluded.
        if (UnityEngine.Random.Range(0, 2) == 0)
            iTalkChar = UnityEngine.Random.Range(3, iTalkMax);


        // curStage packs stage and area as stage*100 + area. For example, 301 gives iStage 3 and
        // iArea 1, so bChangeArea is true; 101 gives false because iStage is 1.
        var iStage = DataHandler.PlayData.curStage / 100;
        var iArea = DataHandler.PlayData.curStage % 100;

        bChangeArea = iArea == 1 && iStage > 1;

        // Any non-stage battle forces bChangeArea to true regardless of stage number.
        if (battleType != BattleType.Stage)
        {
            bChangeArea = true;
        }

        GameUIMgr.ClosePopupSet();

        switch (battleType)
        {
            // A lost stage is recorded through FailStage. The retry flag is then stored in
            // stageRepeat and saved before SetRetry runs.
            case BattleType.Stage:
                DataHandler.FailStage();
                {
                    bRetry = true;

                    DataHandler.PlayData.stageRepeat = bRetry;
                    DataHandler.PlayData.Save();

                    SetRetry();
                }
                break;
            // Dungeon losses switch battleType back to Stage and restore the UI state. DungeonMgr
            // is then told the run failed.
            case BattleType.GoldDungeon:
            case BattleType.EnhanceStoneDungeon:
            case BattleType.PetDungeon:
            case BattleType.AwakenStoneDungeon:
            case BattleType.AwakenDungeon:
            case BattleType.RelicDungeon:
                battleType = BattleType.Stage;
                GameUIMgr.SSetActiveHotTime(true);
                GameUIMgr.SReturnToPreservePreset();
                GameUIMgr.SOnOffDungeonButton(true);
                DungeonMgr.GetSuccessOrFail(false);
                break;
            case BattleType.GuardianDungeon:
                battleType = BattleType.Stage;
                GameUIMgr.SSetActiveHotTime(true);
                GameUIMgr.SReturnToPreservePreset();
                GameUIMgr.SOnOffDungeonButton(true);
                DungeonMgr.GetSuccessOrFail(false);
                break;
            // PvP returns here, so NoReward and seqDieStage are skipped for it.
            case BattleType.Pvp:
                EndPvp();
                return;
        }

        // Both stage and dungeon losses end here, granting no reward and replaying seqDieStage
        // from its start.
        NoReward();

        seqDieStage.Restart();
    }
}
