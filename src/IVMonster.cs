/*
 * Drives an enemy creature built on CreatureBase. SetMonsterAni installs a Spine skeleton, keeping
 * the current one when the new asset is null or has the same name, and runs any pending summon.
 * SearchTarget reads the target position and distance, then attacks within fRange or switches to
 * moving. Coming within recognition range sets alertPlayer, which removes the enemySlowSpeed
 * factor in MoveToTarget. On death the monster stops its hit particles, fades the skeleton's alpha
 * and reports itself to battleMgr.
 */
using DG.Tweening;
using UnityEngine;

public class IVMonster : CreatureBase
{
    private ParticleSystem ptcDieEffect;
    private ParticleSystem ptcHit2;
    private ParticleSystem ptcHit3;

    protected override void Start()
    {
        base.Start();

        // Needs children named "ptcDie", "hit2" and "hit3"; if one is missing, Find returns null
        // and GetComponent throws.
        ptcDieEffect = trfSelf.Find("ptcDie").GetComponent<ParticleSystem>();
        ptcHit2 = trfSelf.Find("hit2").GetComponent<ParticleSystem>();
        ptcHit3 = trfSelf.Find("hit3").GetComponent<ParticleSystem>();
    }

    public void SetMonsterAni(Spine.Unity.SkeletonDataAsset skdata)
    {
        // Assets are matched by name, so reloading the same asset only clears the loading flag and
        // runs a pending summon.
        if (skdata == null || (skAnim.skeletonDataAsset != null && skdata.name.Equals(skAnim.skeletonDataAsset.name)))
        {
            bLoading = false;
            if (bSummonNeed)
            {
                bSummonNeed = false;
                Summon();
            }
        }
        else
        {
            // The old asset is cleared before the new one is initialized. The state is forced to
            // idle, and bInitNeed is raised for CreatureBase.
            if (skAnim.skeletonDataAsset != null)
                skAnim.skeletonDataAsset.Clear();
            skAnim.ClearState();
            
            skAnim.skeletonDataAsset = skdata;
            skAnim.Initialize(true, false);
            
            ChangeStateForce(eState.idle);
            bInitNeed = true;
            
            bLoading = false;
            if (bSummonNeed)
            {
                bSummonNeed = false;
                Summon();
            }
            
            if (BattleMgr.GetBattleType() == BattleMgr.BattleType.GuardianDungeon)
            {
                skAnim.gameObject.SetActive(true);
            }
            else
            {
                skAnim.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Hit particles stop before the fade begins; PushFrameForce(10) and DieEnemy then run right
    /// away, without waiting for the fade.
    /// </summary>
    protected override void OnDie()
    {
        base.OnDie();
        
        ptcHit2.Stop();
        ptcHit3.Stop();
        
        StartCoroutine(fadeOut());
        PushFrameForce(10);

        alertPlayer = false;

        battleMgr.DieEnemy(creatureClass, iIndex);
    }
   
    /// <summary>
    /// Pushes 10 units away from the facing over 0.3 seconds; for example, at x = 5 facing right
    /// the tween ends at x = -5.
    /// </summary>
    protected void KnockBack()
    {
        var iFont = 1;
        var fKnockDist = 10f;
        
        if (bFrontRight) iFont = -1;
        
        transform.DOMoveX(transform.position.x + iFont * fKnockDist, 0.3f);
    }

    /// <summary>
    /// After 0.6 seconds, plays the death effect except for SmallObject types. It then lowers alpha
    /// by 0.05 every 0.05 seconds, so a fade from 1 takes about 20 steps, or one second.
    /// </summary>
    private System.Collections.IEnumerator fadeOut()
    {
        var sk = skAnim.skeleton;

        yield return new WaitForSeconds(0.6f);
        
        if (eType != TorbeLor.eMonsterType.SmallObject)
        {
            ptcDieEffect.Play();
        }
        

        while (sk.A > 0f)
        {
            sk.A -= 0.05f;
            yield return new WaitForSeconds(0.05f);
        }

        yield return null;
    }

    /// <summary>
    /// A monster that is not a coward and has no move speed returns its distance without moving;
    /// cowards always step.
    /// </summary>
    protected override float MoveToTarget()
    {
        if (!bcoward)
        {
            if (fMovCalc <= 0f) return fTargetDistance;
        }

        ChangeFront();
        
        Vector3 movVector3;
        
        if (!alertPlayer) movVector3 = Vector3.MoveTowards(trfSelf.position, v3TargetPos, fMovCalc * enemySlowSpeed * Time.deltaTime);
        else movVector3 = Vector3.MoveTowards(trfSelf.position, v3TargetPos, fMovCalc * Time.deltaTime);

        // Coward moves are clamped to a square from -25 to 25 on x and y.
        if (bcoward)
        {
            if (movVector3.x < -25)
            {
                movVector3.x = -25;
            }
            
            if (movVector3.x > 25)
            {
                movVector3.x = 25;
            }
            
            if (movVector3.y < -25)
            {
                movVector3.y = -25;
            }
            
            if (movVector3.y > 25)
            {
                movVector3.y = 25;
            }
        }
        
        // z follows y scaled by F_SearchTime.
        movVector3.z = movVector3.y * F_SearchTime;
        
        trfSelf.position = movVector3;
        
        // The distance is measured after the step, so the caller sees the distance that remains.
        fTargetDistance = Vector3.Distance(movVector3, v3TargetPos);
        
        return fTargetDistance;
    }

    /// <summary>
    /// Flips only when the target crosses to the other side. Scale stays Global.V3_1, and the
    /// facing comes from rotation, using Global.V3_RotRev when facing left.
    /// </summary>
    protected override void ChangeFront()
    {
        if (bFrontRight)
        {
            if (trfSelf.position.x > v3TargetPos.x )
            {
                bFrontRight = false;
                trfSelf.localScale = Global.V3_1;
                trfSelf.rotation = Quaternion.Euler(Global.V3_RotRev);
            }
        }
        else
        {
            if (trfSelf.position.x < v3TargetPos.x )
            {
                bFrontRight = true;
                trfSelf.localScale = Global.V3_1;
                trfSelf.rotation = Quaternion.Euler(Vector3.zero);
            }
        }
    }

    /// <summary>
    /// Only small, medium and big monster types show hit effects; hit2 restarts on every hit, while
    /// hit3 starts only when not already playing.
    /// </summary>
    public override void GetDamage(System.Numerics.BigInteger biatk, float fcrtdam, int icrtrate, int idnum = -1)
    {
        base.GetDamage(biatk, fcrtdam, icrtrate, idnum);
        
        if (eType == TorbeLor.eMonsterType.SmalllMonster 
            || eType == TorbeLor.eMonsterType.MediumMonster 
            || eType == TorbeLor.eMonsterType.BigMonster)
        {
            ptcHit2.Play();
            if(!ptcHit3.isPlaying) ptcHit3.Play();
        }
            
    }

    protected override void SearchTarget()
    {
        if (!IsBattleAvail())
        {
            return;
        }

        if (B_BattlePause)
        {
            ChangeState(eState.idle);
            return;
        }
        
        // Resets the search timer before measuring, so each call counts as a fresh search.
        fSearchTick = 0;
        
        v3TargetPos = battleMgr.GetTargetPos(bFriendly, iTargetIndex);
        
        fTargetDistance = BattleMgr.SCalcDistance(trfSelf.position, v3TargetPos);

        if (BattleMgr.GetBattleType() == BattleMgr.BattleType.GuardianDungeon)
        {
            // 9999 makes any distance count as in range in this dungeon type.
            fRange = 9999;
        }
        else
        {
            fRange = 3;
        }
        
        // 적 공격력 0이면 앞으로 진격
        if (fTargetDistance <= fRange && biAtk != 0)
        {
            CheckAttack();
        }
        else
        {
            // alertPlayer drops the enemySlowSpeed factor, so a monster inside recognition range
            // moves at full speed.
            if (fTargetDistance <= frecogRange)
            {
                alertPlayer = true;
                ChangeState(eState.move);
                
            }
            else
            {
                ChangeState(eState.move);
            }
        }
    }

    /// <summary>
    /// Deals no damage while paused, summoning or dead. Friendly creatures hit the enemy at
    /// iTargetIndex; others hit the friendly side.
    /// </summary>
    public override void AttackDamage()
    {
        if (B_BattlePause || bSummon || bDead) return;

        if (bFriendly)
        {
            battleMgr.DamageToEnemy(iTargetIndex, biAtkCalc, fCrtDamCalc, iCrtRateCalc);
        }
        else
        {
            battleMgr.DamageToFriendly(biAtkCalc, fCrtDamCalc, iCrtRateCalc);
        }
    }
}
