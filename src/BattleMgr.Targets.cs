/*
 * Routes battle effects and queries to whichever side a call targets. In Pvp mode the enemy is the
 * single ivCharEnemy; in other modes it is one of the first I_ObjMonCnt entries of
 * ivMonsters/trfMonsters, and a monster counts only while IsBattleAvail() is true. Targeting
 * helpers return monster indexes, or 0 and -1 for the single Pvp enemy or the player, and the
 * position helpers turn those indexes into positions. Distances ignore z. The rest of the code
 * rolls critical hits and stage-clear drops and drives the skill fade, particle pools and the
 * stage and wave HUD.
 */
using System;
using System.Linq;
using DG.Tweening;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
 using BigInteger = System.Numerics.BigInteger;

public partial class BattleMgr : SerializedMonoBehaviour
{

  /// <summary>
  /// Applies a stun to one target. In Pvp the index is ignored and ivCharEnemy is stunned.
  /// Otherwise an out-of-range index or an unavailable monster is skipped. Either way the stun runs
  /// only while SoundMgr.EfcOn is set.
  /// </summary>
  public void StunToEnemy(int index, float ftime)
  {
    if(battleType == BattleType.Pvp) {
      if( SoundMgr.EfcOn ) ivCharEnemy.SetStun(ftime);
    } else {
      if(index < 0 || index >= I_ObjMonCnt) return;
      if( !ivMonsters[index].IsBattleAvail() ) return;

      if( SoundMgr.EfcOn ) ivMonsters[index].SetStun(ftime);
    }
  }
  /// <summary>
  /// Stuns every target whose position lies inside bounds. Unlike the indexed overload, this one
  /// does not check SoundMgr.EfcOn.
  /// </summary>
  public void StunToEnemy(Bounds bounds, float ftime)
  {
    if(battleType == BattleType.Pvp) {
      if( !bounds.Contains(trfCharEnemy.position) ) return;

      ivCharEnemy.SetStun(ftime);
    } else {
      for(int i0=0; i0<I_ObjMonCnt; i0++) {
        if( !ivMonsters[i0].IsBattleAvail() ) continue;

        if( !bounds.Contains(trfMonsters[i0].position) ) continue;
        ivMonsters[i0].SetStun(ftime);
      }
    }
  }

  /// <summary>
  /// Pushing does nothing in GuardianDungeon; in Pvp the single enemy is pushed, otherwise every
  /// available monster.
  /// </summary>
  public void PushToEnemyAll(float fvalue)
  {
    if(battleType == BattleType.GuardianDungeon) {
    } else if(battleType == BattleType.Pvp) {
      ivCharEnemy.PushFrame(fvalue);
    } else {
      for(int i0=0; i0<I_ObjMonCnt; i0++) {
        if( !ivMonsters[i0].IsBattleAvail() ) continue;

        ivMonsters[i0].PushFrame(fvalue);
      }
    }
  }
  /// <summary>
  /// A target whose GetIsDamaged() equals iDamCnt is left alone. The default of -1 only skips
  /// targets that report -1.
  /// </summary>
  public void PushToEnemy(int index, float fvalue, int iDamCnt = -1)
  {
    if(battleType == BattleType.GuardianDungeon) {
    } else if(battleType == BattleType.Pvp) {
      if( ivCharEnemy.GetIsDamaged() == iDamCnt ) return;

      if( SoundMgr.EfcOn ) ivCharEnemy.PushFrame(fvalue);
    } else {
      if(index < 0 || index >= I_ObjMonCnt) return;
      if( !ivMonsters[index].IsBattleAvail() ) return;
      if( ivMonsters[index].GetIsDamaged() == iDamCnt ) return;

      if( SoundMgr.EfcOn ) ivMonsters[index].PushFrame(fvalue);
    }
  }
  /// <summary>
  /// Same filtering as the indexed push, plus the bounds test, applied to every monster in the
  /// area; still a no-op in GuardianDungeon.
  /// </summary>
  public void PushToEnemy(Bounds bounds, float fvalue, int iDamCnt)
  {
    if(battleType == BattleType.GuardianDungeon) {
    } else if(battleType == BattleType.Pvp) {
      if( !bounds.Contains(trfCharEnemy.position) ) return;
      if( ivCharEnemy.GetIsDamaged() == iDamCnt ) return;

      ivCharEnemy.PushFrame(fvalue);
    } else {
      for(int i0=0; i0<I_ObjMonCnt; i0++) {
        if( !ivMonsters[i0].IsBattleAvail() ) continue;

        if( !bounds.Contains(trfMonsters[i0].position) ) continue;
        if( ivMonsters[i0].GetIsDamaged() == iDamCnt ) continue;
        ivMonsters[i0].PushFrame(fvalue);
      }
    }
  }

  /// <summary>
  /// Forwards the BigInteger value and the anchor transform to SetPull on each target inside
  /// bounds; nothing happens in GuardianDungeon.
  /// </summary>
  public void PullToEnemy(Bounds bounds, BigInteger bivalue, Transform trfpos)
  {
    if(battleType == BattleType.GuardianDungeon) {
    } else if(battleType == BattleType.Pvp) {
      if( !bounds.Contains(trfCharEnemy.position) ) return;

      ivCharEnemy.SetPull(bivalue, trfpos);
    } else {
      for(int i0=0; i0<I_ObjMonCnt; i0++) {
        if( !ivMonsters[i0].IsBattleAvail() ) continue;

        if( !bounds.Contains(trfMonsters[i0].position) ) continue;
        ivMonsters[i0].SetPull(bivalue, trfpos);
      }
    }
  }

  /// <summary>
  /// Converts an absolute heal into a rate per million of the character's HP from BuffMgr: hpCalc
  /// 500 with 10000 HP gives 50000. It is then applied through the static curMgr instance.
  /// </summary>
  public static void EnhanceHeal(int hpCalc)
  {
    float frate = (float)hpCalc / (float)BuffMgr.Instance.GetCharHp() * 1000000f;

    curMgr.HealToFriendly(frate);
  }
  public void HealToFriendly(float frate)
  {
    // The player is healed only while able to fight.
    if( !ivChar.IsBattleAvail() ) return;
    ivChar.GetHeal(frate);
  }
  public void HealToFriendly(Bounds bounds, float frate)
  {
    if( !ivChar.IsBattleAvail() ) return;
    if( !bounds.Contains(trfChar.position) ) return;
    ivChar.GetHeal(frate);
  }

  /// <summary>
  /// Heals the Pvp enemy or every available monster by the same rate.
  /// </summary>
  public void HealToEnemyAll(float frate)
  {
    if(battleType == BattleType.Pvp) {
      ivCharEnemy.GetHeal(frate);
    } else {
      for(int i0=0; i0<I_ObjMonCnt; i0++) {
        if( !ivMonsters[i0].IsBattleAvail() ) continue;
        ivMonsters[i0].GetHeal(frate);
      }
    }
  }
  /// <summary>
  /// In Pvp the index is ignored and the enemy is healed without an availability check.
  /// </summary>
  public void HealToEnemy(int index, float frate)
  {
    if(battleType == BattleType.Pvp) {
      ivCharEnemy.GetHeal(frate);
    } else {
      if(index < 0 || index >= I_ObjMonCnt) return;
      if( !ivMonsters[index].IsBattleAvail() ) return;
      ivMonsters[index].GetHeal(frate);
    }
  }
  /// <summary>
  /// Heals each available target inside bounds; in Pvp only the position check applies.
  /// </summary>
  public void HealToEnemy(Bounds bounds, float frate)
  {
    if(battleType == BattleType.Pvp) {
      if( !bounds.Contains(trfCharEnemy.position) ) return;
      ivCharEnemy.GetHeal(frate);
    } else {
      for(int i0=0; i0<I_ObjMonCnt; i0++) {
        if( !ivMonsters[i0].IsBattleAvail() ) continue;

        if( !bounds.Contains(trfMonsters[i0].position) ) continue;
        ivMonsters[i0].GetHeal(frate);
      }
    }
  }

  /// <summary>
  /// A true bfriend returns the enemy side's transform, which is the Pvp enemy or the monster at
  /// index; false returns the player's transform. An out-of-range index gives null.
  /// </summary>
  public Transform GetTrfTarget(bool bfriend, int index)
  {
    if(bfriend) {
      if(battleType == BattleType.Pvp) {
        return trfCharEnemy;
      } else {
        if(index < 0 || index >= I_ObjMonCnt) return null;
        return trfMonsters[index];
      }
    } else {
      return trfChar;
    }
  }
  /// <summary>
  /// Same choice as GetTrfTarget, but returns the CreatureBase; an out-of-range monster index gives
  /// null.
  /// </summary>
  public CreatureBase GetTarget(bool bfriend, int index)
  {
    if(bfriend) {
      if(battleType == BattleType.Pvp) {
        return ivCharEnemy;
      } else {
        if(index < 0 || index >= I_ObjMonCnt) return null;
        return ivMonsters[index];
      }
    } else {
      return ivChar;
    }
  }
  public Vector3 GetPlayerPos()
  {
    return ivChar.transform.position;
  }
  /// <summary>
  /// Same choice again, as a position; an out-of-range index yields Vector3.zero, which callers
  /// cannot tell apart from a real origin.
  /// </summary>
  public Vector3 GetTargetPos(bool bfriend, int index)
  {
    if(bfriend) {
      if(battleType == BattleType.Pvp) {
        return trfCharEnemy.position;
      } else {
        if(index < 0 || index >= I_ObjMonCnt) return Vector3.zero;
        return trfMonsters[index].position;
      }
    } else {
      return trfChar.position;
    }
  }
  /// <summary>
  /// Returns an index, not a position. In Pvp a true flag tests the player and gives 0 or -1.
  /// Otherwise the result is the available monster inside bounds that is nearest the player.
  /// </summary>
  public int GetTargetPosInBounds(bool bfriendly, Bounds bounds)
  {
    if(bfriendly) {
      if(battleType == BattleType.Pvp) {
        int itarget = -1;
        if( ivChar.IsBattleAvail() ) {
          if( bounds.Contains(trfChar.position) ) {
            itarget = 0;
          }
        }
        return itarget;
      } else {
        int itarget = -1;
        // Sentinel distance; a monster 99999 units or more from the player is never picked.
        float fdist = 99999;
        for(int i0=0; i0<I_ObjMonCnt; i0++) {
          if( ivMonsters[i0].IsBattleAvail() ) {
            float fdist0 = SCalcDistance(trfChar.position, trfMonsters[i0].position);
            if( bounds.Contains(trfMonsters[i0].position) ) {
              // Strict less-than keeps the lowest index when two monsters are equally near.
              if(fdist0 < fdist) {
                fdist = fdist0;
                itarget = i0;
              }
            }
          }
        }
        return itarget;
      }
    } else {
      // A live Pvp enemy inside bounds returns 0 at once, and an unavailable one returns -1. A
      // live enemy outside bounds falls through to the monster scan below.
      if(battleType == BattleType.Pvp) {
        if( !ivCharEnemy.IsBattleAvail() ) return -1;
        if( bounds.Contains(trfCharEnemy.position) ) return 0;
      }

      int itarget = -1;
      float fdist = 99999;
      for(int i0=0; i0<I_ObjMonCnt; i0++) {
        if( ivMonsters[i0].IsBattleAvail() ) {
          float fdist0 = SCalcDistance(trfChar.position, trfMonsters[i0].position);
          if( bounds.Contains(trfMonsters[i0].position) ) {
            if(fdist0 < fdist) {
              fdist = fdist0;
              itarget = i0;
            }
          }
        }
      }
      return itarget;
    }
  }

  /// <summary>
  /// Ignores indexes and always returns a one-element array holding the player's position.
  /// </summary>
  public Vector3[] GetFriendlyPoses(int[] indexes)
  {
    Vector3[] pos = new Vector3[1];

    pos[0] = trfChar.position;
    return pos;
  }

  //return the target index (not position)
  public int GetTargetIndex(bool bfriendly, Transform trf = null)
  {
    // Picks the available monster nearest trf, or nearest the player when trf is null, and returns
    // -1 if none is available. Pvp has only index 0, and the player side likewise returns 0 or -1.
    if(bfriendly) {
      if(battleType == BattleType.Pvp) {
        if( ivCharEnemy.IsBattleAvail() ) return 0;
        return -1;
      } else {
        int itarget = -1;
        float fdist = 99999;
        for(int i0=0; i0<I_ObjMonCnt; i0++) {
          if( ivMonsters[i0].IsBattleAvail() ) {
            if(trf == null) {
              float fdist0 = SCalcDistance(trfChar.position, trfMonsters[i0].position);
              if(fdist0 < fdist) {
                fdist = fdist0;
                itarget = i0;
              }
            } else {
              float fdist0 = SCalcDistance(trf.position, trfMonsters[i0].position);
              if(fdist0 < fdist) {
                fdist = fdist0;
                itarget = i0;
              }
            }
          }
        }
        return itarget;
      }
    } else {
      if( ivChar.IsBattleAvail() ) return 0;
      return -1;
    }
  }
  /// <summary>
  /// Like GetTargetIndex measured from the player, but never returns icurtarget. With one candidate
  /// in Pvp, excluding 0 leaves nothing, so the result is -1.
  /// </summary>
  public int GetTargetIndexExcept(bool bfriendly, int icurtarget)
  {
    if(bfriendly) {
      if(battleType == BattleType.Pvp) {
        if(icurtarget == 0) return -1;
        else if( ivCharEnemy.IsBattleAvail() ) return 0;
        return -1;
      } else {
        int itarget = -1;
        float fdist = 99999;
        for(int i0=0; i0<I_ObjMonCnt; i0++) {
          if(i0 == icurtarget) continue;

          if( ivMonsters[i0].IsBattleAvail() ) {
            float fdist0 = SCalcDistance(trfChar.position, trfMonsters[i0].position);
            if(fdist0 < fdist) {
              fdist = fdist0;
              itarget = i0;
            }
          }
        }
        return itarget;
      }
    } else {
      if(icurtarget == 0) return -1;
      else if( ivChar.IsBattleAvail() ) return 0;
      return -1;
    }
  }
  /// <summary>
  /// Same as GetTargetIndexExcept, but distances are measured from objPos instead of the player.
  /// </summary>
  public int GetTargetIndexExceptObj(Vector3 objPos, bool bfriendly, int icurtarget)
  {
    if(bfriendly) {
      if(battleType == BattleType.Pvp) {
        if(icurtarget == 0) return -1;
        else if( ivCharEnemy.IsBattleAvail() ) return 0;
        return -1;
      } else {
        int itarget = -1;
        float fdist = 99999;
        for(int i0=0; i0<I_ObjMonCnt; i0++) {
          if(i0 == icurtarget) continue;

          if( ivMonsters[i0].IsBattleAvail() ) {
            float fdist0 = SCalcDistance(objPos, trfMonsters[i0].position);
            if(fdist0 < fdist) {
              fdist = fdist0;
              itarget = i0;
            }
          }
        }
        return itarget;
      }
    } else {
      if(icurtarget == 0) return -1;
      else if( ivChar.IsBattleAvail() ) return 0;
      return -1;
    }
  }

  /// <summary>
  /// Builds an icount-long list with slots 1 and up set to -1. Slot 0 is 0 when the player is
  /// available, otherwise ibasetarget. icount must be at least 1.
  /// </summary>
  public int[] GetFriendlyIndexes(int icount, int ibasetarget)
  {
    int[] indexes = new int[icount];
    for(int i1=1; i1<icount; i1++) {
      indexes[i1] = -1;
    }

    indexes[0] = ibasetarget;
    if( ivChar.IsBattleAvail() ) indexes[0] = 0;

    return indexes;
  }

  /// <summary>
  /// Maps indexes to positions. In Pvp only slot 0 is filled and the rest stay Vector3.zero. An
  /// out-of-range monster index also gives Vector3.zero.
  /// </summary>
  public Vector3[] GetEnemyPoses(int[] indexes)
  {
    Vector3[] pos = new Vector3[indexes.Length];

    if(battleType == BattleType.Pvp) {
      pos[0] = trfCharEnemy.position;
      return pos;
    } else {
      for(int i0=0; i0<indexes.Length; i0++) {
        if(indexes[i0] < 0 || indexes[i0] >= I_ObjMonCnt) pos[i0] = Vector3.zero;
        else pos[i0] = trfMonsters[indexes[i0]].position;
      }
      return pos;
    }
  }
  /// <summary>
  /// Slot 0 holds ibasetarget. Slots 1 and up are filled with available monsters in ascending
  /// distance from the player, each farther than the base target.
  /// </summary>
  public int[] GetEnemyIndexes(int icount, int ibasetarget)
  {
    int[] indexes = new int[icount];
    float[] ddist = new float[icount];
    for(int i1=1; i1<icount; i1++) {
      indexes[i1] = -1;
      ddist[i1] = 99999;
    }
    indexes[0] = ibasetarget;
    // Reads trfMonsters[ibasetarget] before the Pvp check, so ibasetarget must be a valid monster
    // index here.
    ddist[0] = SCalcDistance(trfChar.position, trfMonsters[ibasetarget].position);

    if(battleType == BattleType.Pvp) {
      if( ivCharEnemy.IsBattleAvail() ) indexes[0] = 0;
      return indexes;
    } else {
      for(int i0=0; i0<I_ObjMonCnt; i0++) {
        if( !ivMonsters[i0].IsBattleAvail() ) continue;

        float fdist = SCalcDistance(trfChar.position, trfMonsters[i0].position);

        int itmpidx = i0;
        for(int i1=1; i1<icount; i1++) {
          // Insertion keeps ddist ascending. Example with icount 3 and a base distance of 2: a
          // monster at 5 goes to slot 1, then a monster at 3 also fits at slot 1 and shifts the 5
          // into slot 2. A monster no farther than the base, including the base target itself, or
          // one tied with a slot's distance, is not inserted.
          if(fdist < ddist[i1] && fdist > ddist[i1-1]) {
            // Shifts later entries down one slot, dropping the last, to open slot i1.
            for(int i2=icount-1; i2>i1; i2--) {
              indexes[i2] = indexes[i2-1];
              ddist[i2] = ddist[i2-1];
            }
            indexes[i1] = itmpidx;
            ddist[i1] = fdist;
            break;
          }
        }
      }
      return indexes;
    }
  }

  /// <summary>
  /// Planar distance: z is zeroed on the local copies, so (0,0,5) and (3,4,-2) are 5 apart.
  /// </summary>
  public static float SCalcDistance(Vector3 v3pos1, Vector3 v3pos2)
  {
    v3pos1.z = 0;
    v3pos2.z = 0;
    return Vector3.Distance(v3pos1, v3pos2);
  }

  /// <summary>
  /// The crit rate is in millionths, and only the remainder below one million is the roll chance.
  /// For example, 2500000 gives 500000, a 50% chance.
  /// </summary>
  public static bool SIsCritical(int icrtrate)
  {
    if(icrtrate <= 0) return false;

    int icrt = icrtrate % 1000000;
    // Random.Range with ints excludes the upper bound, so the roll is 0 to 999999.
    if( UnityEngine.Random.Range(0, 1000000) < icrt) {
      return true;
    }
    return false;
  }
  /// <summary>
  /// The damage multiplier is the whole millions of icrtrate, at least 1, plus 1 on a crit. For
  /// example, 2500000 with a crit gives 2+1=3, so the result is biatk*3.
  /// </summary>
  public static BigInteger SCalcCrtDam(BigInteger biatk, float fcrtdam, int icrtrate, bool bcrt)
  {
    int ilvl = icrtrate / 1000000;
    ilvl = ilvl < 1 ? 1 : ilvl;
    if(bcrt) ilvl++;

    BigInteger bicalc = (biatk * ilvl);
    return bicalc;
  }

  // Lv Up Particle Show
  private void PlayPtcLvUp(Vector3 v3worldpos)
  {
    trfLvUpChar.position = v3worldpos;
    ptcLvUpChar.Play();
  }

  // GoldDrop Particle Show
  private void PlayPtcGoldDrop(Vector3 v3worldpos)
  {
    // Uses the first gold-drop particle in the pool that is not playing; if all are playing, the
    // drop shows no particle.
    for(int i0=0; i0<ptcGoldDrops.Length; i0++) {
      if(ptcGoldDrops[i0].isPlaying) continue;

      trfGoldDrops[i0].position = v3worldpos;
      // Resets scale, because a pooled transform is reused from an earlier drop.
      trfGoldDrops[i0].localScale = Global.V3_1;
      ptcGoldDrops[i0].Play();
      break;
    }
  }

  // return bOnSkillEffect
  public static bool SGetOnSkillEffect()
  {
    return curMgr.bOnSkillEffect;
  }
  // set this scene's bOnSkillEffect
  public static void SSetOnSkillEffect(bool bSkill)
  {
    curMgr.bOnSkillEffect = bSkill;
  }

  // return bOnDamageText
  public static bool SGetOnDamageText()
  {
    return curMgr.bOnDamageText;
  }
  // set this scene's bOnDamageText
  public static void SSetOnDamageText(bool bDamage)
  {
    curMgr.bOnDamageText = bDamage;
  }

  // Skill Fade In & Out
  public void SkillFade(bool bfade, bool bforce = false)
  {
    if(bfade) {
      iFadeCnt++;
      // Each fade-in tweens the overlay to 0.6 alpha over 0.5 seconds, even when it is already
      // dimmed.
      srSkillFade.DOFade(0.6f, 0.5f);
    } else {
      iFadeCnt--;
      if(iFadeCnt == 0 || bforce) {
        srSkillFade.DOFade(0.0f, 0.5f);
        iFadeCnt = 0;
      }
    }
  }
  /// <summary>
  /// Clears the counter and sets the overlay fully transparent at once, with no tween.
  /// </summary>
  public void ResetFade()
  {
    iFadeCnt = 0;
    srSkillFade.color = Color.clear;
  }

  // get the wave total per stage
  private int GetWaveTotal()
  {
    var data = DataHandler.GetArea(DataHandler.PlayData.curStage);
    return data.wave;
  }

  //Get item values by stage
  private void GetStageItemGetPercent()
  {
    // Fills the stage-clear reward row. Slot 0 is gold, slot 1 is exp, slots 2 to 5 are chest
    // kinds and slots 6 to 8 are event items. Every slot is hidden first, so a slot stays visible
    // only when its own rule shows it.
    var get = DataHandler.GetArea(DataHandler.PlayData.curStage);

    for (int iCnt = 0; iCnt < stageSuccessGoodsItem.Length; iCnt++)
    {
      stageSuccessGoodsItem[iCnt].gameObject.SetActive(false);
    }

    stageSuccessGoodsItem[0].SetGoods(100,11,get.gold, false);
    stageSuccessGoodsItem[0].gameObject.SetActive(get.gold != 0);

    stageSuccessGoodsItem[1].SetGoods(101,00,get.exp, false);
    stageSuccessGoodsItem[1].gameObject.SetActive(get.exp != 0);

    //Chest Rendering Code
    if (get.normalBoxCnt > 0 && get.normalBox != 0)
    {
      // The base chest rate per million is scaled up by the chest-drop buff: a rate of 100000 with
      // a buff of 500000 gives 150000, a 15% chance.
      float chestbonus = DataHandler.Const.normalBoxRate * (BuffMgr.Instance.GetChestDropRate() + 1000000f) / 1000000f;
      stageSuccessGoodsItem[2].SetGoods(600, get.normalBox, get.normalBoxCnt, false);
      stageSuccessGoodsItem[2].gameObject.SetActive(get.exp != 0);

      if (UnityEngine.Random.Range(0, 1000000) < chestbonus)
      {
        // A dropped chest raises the shared chest counter in dropItemCount[2] and pushes its key
        // onto dropChestKey; the roll then decides whether the slot stays visible.
        dropItemCount[2]++;
        dropChestKey.Push(get.normalBox);
        stageSuccessGoodsItem[2].gameObject.SetActive(true);
      }
      else
        stageSuccessGoodsItem[2].gameObject.SetActive(false);
    }
    else
      stageSuccessGoodsItem[2].gameObject.SetActive(false);

    if (get.gearBoxCnt > 0 && get.gearBox != 0)
    {
      // Gear chests follow the same roll and bookkeeping, with gearBoxRate.
      float chestbonus = DataHandler.Const.gearBoxRate * (BuffMgr.Instance.GetChestDropRate() + 1000000f) / 1000000f;
      stageSuccessGoodsItem[3].SetGoods(600, get.gearBox, get.gearBoxCnt, false);
      stageSuccessGoodsItem[3].gameObject.SetActive(get.exp != 0);

      if (UnityEngine.Random.Range(0, 1000000) < chestbonus)
      {
        dropItemCount[2]++;
        dropChestKey.Push(get.gearBox);
        stageSuccessGoodsItem[3].gameObject.SetActive(true);
      }
      else
        stageSuccessGoodsItem[3].gameObject.SetActive(false);
    }
    else
      stageSuccessGoodsItem[3].gameObject.SetActive(false);

    if (get.accBoxCnt > 0 && get.accBox != 0)
    {
      // The accessory chest roll also uses gearBoxRate.
      float chestbonus = DataHandler.Const.gearBoxRate * (BuffMgr.Instance.GetChestDropRate() + 1000000f) / 1000000f;
      stageSuccessGoodsItem[4].SetGoods(600, get.accBox, get.accBoxCnt, false);
      stageSuccessGoodsItem[4].gameObject.SetActive(get.exp != 0);

      if (UnityEngine.Random.Range(0, 1000000) < chestbonus)
      {
        dropItemCount[2]++;
        dropChestKey.Push(get.accBox);
        stageSuccessGoodsItem[4].gameObject.SetActive(true);
      }
      else
        stageSuccessGoodsItem[4].gameObject.SetActive(false);
    }
    else
      stageSuccessGoodsItem[4].gameObject.SetActive(false);

    if (get.petBoxCnt > 0 && get.petBox != 0)
    {
      // Pet chests follow the same roll, with petBoxRate.
      float chestbonus = DataHandler.Const.petBoxRate * (BuffMgr.Instance.GetChestDropRate() + 1000000f) / 1000000f;
      stageSuccessGoodsItem[5].SetGoods(600, get.petBox, get.petBoxCnt, false);
      stageSuccessGoodsItem[5].gameObject.SetActive(get.exp != 0);

      if (UnityEngine.Random.Range(0, 1000000) < chestbonus)
      {
        dropItemCount[2]++;
        dropChestKey.Push(get.petBox);
        stageSuccessGoodsItem[5].gameObject.SetActive(true);
      }
      else
        stageSuccessGoodsItem[5].gameObject.SetActive(false);
    }
    else
      stageSuccessGoodsItem[5].gameObject.SetActive(false);

    //Trade Event
    if (DataHandler.GetSysEventTrade().id != 0)
    {
      // Event entry 4 supplies the trade drop chance per million in scale1 and the count range in
      // scale2 and scale3, with scale3 excluded.
      tradeEventMaxRate    = DataHandler.GetEvents()[4].scale1;
      tradeEventRandomRate = UnityEngine.Random.Range(0, 1000000);

      if (tradeEventRandomRate < tradeEventMaxRate)
      {
        tradeEventItemCount = UnityEngine.Random.Range(DataHandler.GetEvents()[4].scale2, DataHandler.GetEvents()[4].scale3);
        stageSuccessGoodsItem[6].SetGoods(700, 1, tradeEventItemCount, false);
        stageSuccessGoodsItem[6].gameObject.SetActive(true);
        // Adds the count divided by a third of scale3, plus one. For example, scale3 30 and a
        // count of 25 give 25/10+1 = 3. Mathf.Max keeps the divisor at least 1.
        dropItemCount[5] += (tradeEventItemCount / Mathf.Max(DataHandler.GetEvents()[4].scale3 / 3, 1)) + 1;
      }
      else
      {
        stageSuccessGoodsItem[6].gameObject.SetActive(false);
      }
    }

    //Raise Event
    if (DataHandler.GetSysEventRaise().id != 0)
    {
      raiseEventMaxRate    = DataHandler.GetEvents()[7].scale1;
      raiseEventRandomRate = UnityEngine.Random.Range(0, 1000000);

      if (raiseEventRandomRate < raiseEventMaxRate)
      {
        // Count is 1 up to scale2 minus one, because the int Range excludes its upper bound.
        raiseEventItemCount = UnityEngine.Random.Range(1, DataHandler.GetEvents()[7].scale2);
        stageSuccessGoodsItem[7].SetGoods(701, 1, raiseEventItemCount, false);
        stageSuccessGoodsItem[7].gameObject.SetActive(true);
        // Assigns rather than adds, unlike the trade event, using the same
        // divide-by-a-third-plus-one rule.
        dropItemCount[6] = (raiseEventItemCount / Mathf.Max(DataHandler.GetEvents()[7].scale2 / 3, 1))+1;
      }
      else
      {
        stageSuccessGoodsItem[7].gameObject.SetActive(false);
      }
    }

    //Golden Point Roulette Event
    if (DataHandler.GetSysEventRoulette().id != 0)
    {
      rouletteEventMaxRate    = DataHandler.GetEvents()[6].scale1;
      rouletteEventRandomRate = UnityEngine.Random.Range(0, 1000000);

      if (rouletteEventRandomRate < rouletteEventMaxRate)
      {
        rouletteEventItemCount = UnityEngine.Random.Range(1, DataHandler.GetEvents()[6].scale2);
        stageSuccessGoodsItem[8].SetGoods(702, 1, rouletteEventItemCount, false);
        stageSuccessGoodsItem[8].gameObject.SetActive(true);
        // Roulette uses event entry 6 and the same rule, stored in dropItemCount[7].
        dropItemCount[7] = (rouletteEventItemCount / Mathf.Max(DataHandler.GetEvents()[6].scale2 / 3, 1))+1;
      }
      else
      {
        stageSuccessGoodsItem[8].gameObject.SetActive(false);
      }
    }

    for (int i = 6; i < stageSuccessGoodsItem.Length; i++)
    {
      if (stageSuccessGoodsItem[i] == null) stageSuccessGoodsItem[i].gameObject.SetActive(false);
    }
  }

  //Wave Capsule Set
  private void SetWaveCapsule(int wave)
  {
    // Shows a capsule for each wave before the current one, plus the first capsule on wave 1. For
    // example, wave 5 shows capsules 0 to 3. All capsules are reset to white with their arrows
    // off.
    goWaveBossArrow.SetActive(false);

    for(int i0=0; i0<imgWaveCapsule.Length; i0++)
    {
      imgWaveCapsule[i0].color = Color.white;
      goWaveCapsuleArrow[i0].SetActive(false);

      if(i0 < wave-1)
      {
        imgWaveCapsule[i0].gameObject.SetActive(true);
      }
      else
      {
        imgWaveCapsule[i0].gameObject.SetActive(false);
      }

      if(wave == 1)
      {
        imgWaveCapsule[0].gameObject.SetActive(true);
      }
    }
  }

  //Set current Stage and wave
  private void SetStageAreaWave(int iareastage, int iwave)
  {
    // Splits the stage code, so 1203 becomes area 12 and stage 3 and is shown as "12-3". The area
    // data itself is looked up from PlayData.curStage.
    var idx = iareastage / 100;
    var num = iareastage % 100;

    var data = DataHandler.GetArea(DataHandler.PlayData.curStage);

    biMonAtk = data.atk;
    biMonHp = data.hp;

    // Speed and group arrays are rebuilt to match the normal, epic and boss monster lists of the
    // area, one entry per monster id.
    fMonSpeedN = new float[data.monsterNormal.Length  ];
    fMonSpeedE = new float[data.monsterEpic.Length  ];
    fMonSpeedB = new float[data.monsterBoss.Length  ];
    iMonGroupN = new int[data.monsterNormal.Length  ];
    iMonGroupE = new int[data.monsterEpic.Length  ];
    iMonGroupB = new int[data.monsterBoss.Length  ];
    
    for (int i = 0; i < data.monsterNormal.Length; i++)
    {
      fMonSpeedN[i] = DataHandler.GetMonsterSpeed(data.monsterNormal[i]);
      iMonGroupN[i] = DataHandler.GetMonsterGroup(data.monsterNormal[i]);
    }
      
    for (int i = 0; i < data.monsterEpic.Length; i++)
    {
      fMonSpeedE[i] = DataHandler.GetMonsterSpeed(data.monsterEpic[i]);
      iMonGroupE[i] = DataHandler.GetMonsterGroup(data.monsterEpic[i]);
    }
      
    for (int i = 0; i < data.monsterBoss.Length; i++)
    {
      fMonSpeedB[i] = DataHandler.GetMonsterSpeed(data.monsterBoss[i]);
      iMonGroupB[i] = DataHandler.GetMonsterGroup(data.monsterBoss[i]);
    }

    txtBattleStage.text = FormatString.StringFormat("{0:#,0}-{1}", idx, num.ToString());

    // Progress runs from 0 on the first wave to 1 on the last: wave 3 of 5 gives 0.5.
    imgBattleWave.fillAmount = (iwave-1) / (iTotalWave-1f);
    // Uses the field iWave to turn off the previous wave's capsule arrow; iWave must be at least
    // 1.
    if(iWave != 1 )
    {
      goWaveCapsuleArrow[iWave-2].SetActive(false);
    }

    // A bar below full marks the current capsule and its arrow. A full bar means the last wave, so
    // the boss arrow is shown instead.
    if(imgBattleWave.fillAmount != 1.0f)
    {
      SettingBossImage(num);
      imgWaveCapsule[iWave-1].color = Global.CLR_WaveProgress;
      goWaveCapsuleArrow[iWave-1].SetActive(true);
    }
    else
    {
      goWaveBossArrow.SetActive(true);
    }
  }
  //Set current dungeon and wave
  private void SetDungeonWave(int level, int iwave)
  {
    // Each dungeon kind loads its stats and, for most kinds, its clear rewards from
    // diffs[level-1], so level is 1-based. AwakenDungeon and GuardianDungeon set no clear reward
    // here.
    switch(battleType)
    {
    case BattleType.GoldDungeon:
      SettingDungeonStat(level, DungeonMgr.DungeonKind.GoldDG);
      SettingDungeonClearReward(DataHandler.GetDungeonTypeInfo(DungeonMgr.DungeonKind.GoldDG).diffs[level-1].rewards);
      txtBattleStage.text = FormatString.StringFormat(LocalizationText.GetText("gold_dungeon_leftup"),level.ToString());
      break;
    case BattleType.EnhanceStoneDungeon:
      SettingDungeonStat(level,DungeonMgr.DungeonKind.EnhanceStoneDG);
      SettingDungeonClearReward(DataHandler.GetDungeonTypeInfo(DungeonMgr.DungeonKind.EnhanceStoneDG).diffs[level - 1].rewards);
      txtBattleStage.text = FormatString.StringFormat(LocalizationText.GetText("enhance_dungeon_leftup"),level.ToString());
      break;
    case BattleType.PetDungeon:
      SettingDungeonStat(level, DungeonMgr.DungeonKind.PetDG);
      SettingDungeonClearReward(DataHandler.GetDungeonTypeInfo(DungeonMgr.DungeonKind.PetDG).diffs[level-1].rewards);
      // The pet dungeon shows level in groups of ten. Level 23 gives ceil(2.3)=3 and 23-20=3, and
      // level 20 gives group 2 and step 10.
      txtBattleStage.text = FormatString.StringFormat(LocalizationText.GetText("pet_dungeon_leftup"),Mathf.Ceil(level/10f), level - (Mathf.Ceil(level /10f)-1)*10);
      break;
    case BattleType.AwakenStoneDungeon:
      SettingDungeonStat(level, DungeonMgr.DungeonKind.AwakenStoneDG);
      SettingDungeonClearReward(DataHandler.GetDungeonTypeInfo(DungeonMgr.DungeonKind.AwakenStoneDG).diffs[level - 1].rewards);
      txtBattleStage.text = FormatString.StringFormat(LocalizationText.GetText("awaken_stone_dungeon_leftup"),level.ToString());
      break;
    case BattleType.AwakenDungeon:
      SettingDungeonStat(level, DungeonMgr.DungeonKind.AwakenDG);
      txtBattleStage.text = FormatString.StringFormat(LocalizationText.GetText("awaken_dungeon_leftup"),level.ToString());
      break;
    case BattleType.GuardianDungeon:
      SettingDungeonStat(level, DungeonMgr.DungeonKind.GuardianDG);
      txtBattleStage.text = FormatString.StringFormat(LocalizationText.GetText("guardian_dungeon_leftup"),level.ToString());
      break;
    case BattleType.RelicDungeon:
      SettingDungeonStat(level,DungeonMgr.DungeonKind.relicDG);
      SettingDungeonClearReward(DataHandler.GetDungeonTypeInfo(DungeonMgr.DungeonKind.relicDG).diffs[level - 1].rewards);
      txtBattleStage.text = FormatString.StringFormat(LocalizationText.GetText("relic_dungeon_leftup"),level.ToString());
      break;
    }
    
    // A single-wave dungeon shows a full bar and colours its only capsule, which also sends it to
    // the boss-arrow branch below.
    if(iTotalWave == 1)
    {
      imgBattleWave.fillAmount = 1f;
      imgWaveCapsule[iWave-1].color = Global.CLR_WaveProgress;
    }
    else
    {
      imgBattleWave.fillAmount = (iwave-1) / (iTotalWave-1f);
    }
    
    if(iWave != 1 )
    {
      goWaveCapsuleArrow[iWave-2].SetActive(false);
    }
    if(imgBattleWave.fillAmount != 1.0f)
    {
      SettingBossImage(0);
      imgWaveCapsule[iWave-1].color = Global.CLR_WaveProgress;
      goWaveCapsuleArrow[iWave-1].SetActive(true);
    }
    else
    {
      goWaveBossArrow.SetActive(true);
    }
  }
}
