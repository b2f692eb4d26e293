/*
 * Drives one Spine-animated combat character on top of CreatureBase. Start caches the skeleton,
 * renderer, property block, muzzle particles and damage collider. SearchTarget asks BattleMgr for
 * a target and then picks skill, attack or move. Those choices share iTargetIndex, v3TargetPos,
 * fTargetDistance and the stackSkillAvail stack, and CheckSkill and CheckAttack rely on that
 * state. Summon and unsummon run scale tweens. SetCostume and SetWeapon change the look through a
 * material property block and a Spine skin.
 */
using System.Numerics;
using DG.Tweening;
using Spine;
using Spine.Unity;
using UnityEngine;
using Vector2 = UnityEngine.Vector2;
using Vector3 = UnityEngine.Vector3;

public class IVCharacter : CreatureBase
{
    [SerializeField] protected Spine.Skeleton skeleton;
    [SerializeField] AudioSource asNormalAttack = null;
    [SerializeField] Transform colObj = null;
    BoxCollider col;

    protected MeshRenderer mrendAnim;
    protected MaterialPropertyBlock mpbAnim;

    protected ParticleSystem ptcMuzzle;
    protected ParticleSystem ptcSwing2;

    int[] enemyArr;
    /// <summary>
    /// Flips between 0 and 1 on each CheckAttack call.
    /// </summary>
    int attackState = 0;

    public MeshRenderer GetmrendAnim() { return mrendAnim; }

    protected override void Start()
    {
        base.Start();

        skeleton = skAnim.Skeleton;
        mrendAnim = skAnim.GetComponent<MeshRenderer>();
        mpbAnim = new MaterialPropertyBlock();
        // Seeds the block with the shared material's texture, so GetCosInfo reports it until
        // SetCostume replaces it.
        mpbAnim.SetTexture("_MainTex", mrendAnim.sharedMaterial.mainTexture);

        // Requires a child named "Muzzle" with a ParticleSystem, and colObj's first child with a
        // BoxCollider; otherwise Start throws.
        ptcMuzzle = trfSelf.Find("Muzzle").GetComponent<ParticleSystem>();
        col = colObj.GetChild(0).GetComponent<BoxCollider>();
    }

    protected override void InitTween()
    {
        // Tweens are built paused and not auto-killed, so Summon can Restart them each time. The
        // Rev variants scale to the mirrored vector for left-facing characters. Summon and
        // unsummon share targets and differ only in ease and completion callback.
        twcSummon = trfSelf.DOScale(Global.V3_1, 1.1f).SetEase(Ease.OutQuad).OnComplete(SummonEnd).SetAutoKill(false).Pause();
        twcSummonRev = trfSelf.DOScale(Global.V3_1XRev, 1.1f).SetEase(Ease.OutQuad).OnComplete(SummonEnd).SetAutoKill(false).Pause();

        twcUnsummon = trfSelf.DOScale(Global.V3_1, 1.1f).SetEase(Ease.InQuad).OnComplete(UnsummonEnd).SetAutoKill(false).Pause();
        twcUnsummonRev = trfSelf.DOScale(Global.V3_1XRev, 1.1f).SetEase(Ease.InQuad).OnComplete(UnsummonEnd).SetAutoKill(false).Pause();
    }

    protected override void OnDie()
    {
        base.OnDie();

        if (bFriendly)
            battleMgr.DieFriendly();
        else
            battleMgr.DieEnemy(eCreatureClass.charEnemy, 0);
    }

    protected override void SearchTarget()
    {
        if (!IsBattleAvail()) return;

        if (B_BattlePause)
        {
            ChangeState(eState.idle);
            return;
        }

        // Resets the search timer before querying a target.
        fSearchTick = 0f;
        iTargetIndex = battleMgr.GetTargetIndex(bFriendly, null);

        // A negative index means BattleMgr found no target.
        if (iTargetIndex < 0)
        {
            ChangeState(eState.idle);
        }
        else
        {
            v3TargetPos = battleMgr.GetTargetPos(bFriendly, iTargetIndex);
            fTargetDistance = BattleMgr.SCalcDistance(trfSelf.position, v3TargetPos);

            // A -1 at the top of the skill stack is a marker: the character moves and the marker
            // is discarded. In that branch fUseSkillRange keeps its previous value.
            if (stackSkillAvail.Count > 0 && stackSkillAvail.Peek() == -1)
            {
                ChangeState(eState.move);
                stackSkillAvail.Pop();
            }
            else
                fUseSkillRange = stackSkillAvail.Count > 0 ? battleMgr.GetSkillRange(stackSkillAvail.Peek()) : 0f;

            // No return follows, so the rush, attack and move checks below still run in this same
            // call.
            if (fTargetDistance <= fUseSkillRange)
            {
                ChangeState(eState.skill);
                CheckSkill();
            }

            // While rushing, the character attacks only when not dashing and never switches to
            // move.
            if (animState == eState.rush)
            {
                if (isdash!=true)
                {
                    CheckAttack();
                }
                return;
            }

            if (fTargetDistance <= fRange)
            {
                CheckAttack();
            }
            else
            {
                ChangeState(eState.move);
            }
        }
    }

    public override void Summon(Vector3 v3pos, bool bfrontright)
    {
        base.Summon(v3pos, bfrontright);

        // Re-syncs pet and guardian facing after the base class sets the position and direction.
        BattleMgr.SSetPetFront(bFriendly, bFrontRight);
        BattleMgr.SSetGuardianFront(bFriendly, bFrontRight);
    }

    public override void Summon()
    {
        // While loading, the summon is only flagged through bSummonNeed and nothing else changes.
        if (bLoading)
        {
            bSummonNeed = true;
        }
        else
        {
            bDead = false;

            bSummon = true;
            bAttackable = false;
            fAttackTick = 0f;

            iTargetIndex = -1;
            v3TargetPos = Vector3.zero;
            // A large distance stands for "no target measured yet" until the next search.
            fTargetDistance = 9999f;

            gameObject.SetActive(true);

            ChangeStateForce(eState.warp_in);
            BattleMgr.SRefreshCharCloth();

            if (bFrontRight)
                twcSummon.Restart();
            else
                twcSummonRev.Restart();

            // bInitNeed ensures the animation event handler is subscribed only once across
            // repeated summons.
            if (bInitNeed)
            {
                bInitNeed = false;

                anState = skAnim.AnimationState;
                anState.Event += HandleAnimEvent;
            }

            BattleMgr.SSetPetFront(bFriendly, bFrontRight);
            BattleMgr.SSetGuardianFront(bFriendly, bFrontRight);
        }
    }

    public override void Unsummon()
    {
        // bSummon is set here too, which makes AttackDamage return early during warp-out.
        bSummon = true;
        bAttackable = false;
        ChangeStateForce(eState.warp_out);
    }

    /// <summary>
    /// Faces the target by comparing x. For example, at x=2 facing right with the target at x=1,
    /// the character turns left and uses V3_1XRev.
    /// </summary>
    protected override void ChangeFront()
    {
        if (bFrontRight == true)
        {
            if (trfSelf.position.x > v3TargetPos.x)
            {
                bFrontRight = false;
                trfSelf.localScale = Global.V3_1XRev;
            }
        }
        else
        {
            if (trfSelf.position.x < v3TargetPos.x)
            {
                bFrontRight = true;
                trfSelf.localScale = Global.V3_1;
            }
        }
    }

    protected override float MoveToTarget()
    {
        if (bcoward == false)
        {
            // A non-coward with zero or negative speed stays put. A coward still moves, and
            // Vector3.MoveTowards with a negative step moves away from the target.
            if (fMovCalc <= 0) return fTargetDistance;
        }

        ChangeFront();

        Vector3 finpos;

        finpos = Vector3.MoveTowards(trfSelf.position, v3TargetPos, fMovCalc * Time.deltaTime);
        // z is derived before clamping, so it uses the unclamped y. For example, y=5 clamped to
        // maxArea.y=4 still sets z from 5.
        finpos.z = finpos.y * F_SearchTime;

        finpos.x = Mathf.Clamp(finpos.x, minArea.x, maxArea.x);
        finpos.y = Mathf.Clamp(finpos.y, minArea.y, maxArea.y);

        trfSelf.position = finpos;
        fTargetDistance = Vector3.Distance(finpos, v3TargetPos);

        return fTargetDistance;
    }

    public override void MoveToDir(Vector2 moveVec)
    {
        // Manual movement is ignored while dying, fever casting, using a skill or rushing.
        switch (animState)
        {
            case eState.die:
            case eState.fever_casting:
            case eState.skill:
            case eState.rush:
                return;
        }

        Vector3 finpos;

        // Aims one moveVec away from the current position, with each frame's step capped at
        // fMovCalc times deltaTime.
        finpos = Vector3.MoveTowards(trfSelf.position, trfSelf.position + (Vector3)moveVec, fMovCalc * Time.deltaTime);
        finpos.z = finpos.y * 2f;

        finpos.x = Mathf.Clamp(finpos.x, minArea.x, maxArea.x);
        finpos.y = Mathf.Clamp(finpos.y, minArea.y, maxArea.y);

        transform.position = finpos;

        ChangeFrontControll(moveVec.x);
    }

    public override void CheckAttack()
    {
        if (bStun) return;

        if (!bAttackable || iTargetIndex < 0)
        {
            ChangeState(eState.idle);
            return;
        }

        ChangeFront();
        ChangeState(eState.attack);

        // The normal attack sound is played only when SoundMgr.EfcOn is true.
        if (SoundMgr.EfcOn) asNormalAttack.Play();

        if (attackState == 0)
        {
            ptcMuzzle.Play();
            attackState = 1;
        }
        else
        {
            ptcMuzzle.Play();
            attackState = 0;
        }

        // Ties animation playback speed to motionSpeed.
        skAnim.timeScale = 1f * motionSpeed;
        backAllowed = 1;
    }

    public override void CheckSkill()
    {
        if (bStun) return;

        if (stackSkillAvail.Count <= 0 || iTargetIndex < 0) return;

        int useskillid;
        useskillid = stackSkillAvail.Peek();

        // In manual mode, a stacked skill that differs from the player's chosen skill is discarded
        // without being used.
        if (BattleMgr.GetAuto() == false && useskillid != BattleMgr.GetUseSkillid())
        {
            stackSkillAvail.Pop();
            return;
        }

        int result;

        result = battleMgr.UseSkill(bFriendly, useskillid, trfSelf, iTargetIndex, battleMgr.GetTrfTarget(bFriendly, iTargetIndex), fCrtDamCalc, iCrtRateCalc, biAtkCalc);

        // A positive result consumes the skill. -2 keeps it and moves the character closer. Other
        // negatives discard it. 0 leaves the stack unchanged for a later retry.
        if (result > 0)
        {
            stackSkillAvail.Pop();
        }
        else if (result == -2)
        {
            ChangeState(eState.move);
        }
        else if (result < 0)
        {
            stackSkillAvail.Pop();
        }
    }

    public override void AttackDamage()
    {
        // No damage is dealt while paused, dead, or mid summon or unsummon.
        if (B_BattlePause || bDead || bSummon) return;

        if (bFriendly)
        {
            // Moves the hit box onto the target first, so the bounds passed next are centred on
            // it.
            colObj.position = battleMgr.GetTargetPos(true, iTargetIndex);
            battleMgr.DamageToEnemyTargets(col.bounds, iTargetIndex, 3, biAtkCalc, fCrtDamCalc, iCrtRateCalc, 0.3f, 0);
        }
        else
        {
            // Enemy-side characters damage friendlies without using the collider.
            battleMgr.DamageToFriendly(biAtkCalc, fCrtDamCalc, iCrtRateCalc);
        }
    }

    public void InitColor()
    {
    }

    public void SetHairColor(Color clr2x)
    {
    }

    public void SetTopColor(Color clr2x)
    {
    }

    public void SetEyeColor(Color clr2x)
    {
    }

    /// <summary>
    /// A null texture leaves the current costume as it is.
    /// </summary>
    public void SetCostume(Texture2D tx2d)
    {
        if (tx2d == null) return;

        // 텍스쳐를 바꾸고
        mpbAnim.SetTexture("_MainTex", tx2d);

        // 혹시 아틀라스 쓰는 머터리얼에 대고 변경할까봐 jelly_Material 머터리얼을 찾아서 변경하도록 한다
        for (int j = 0; j < mrendAnim.sharedMaterials.Length; ++j)
        {
            // If no slot is named jelly_Material, the block still holds the new texture but
            // nothing on screen changes.
            if (mrendAnim.sharedMaterials[j].name.Equals("jelly_Material"))
                mrendAnim.SetPropertyBlock(mpbAnim, j);
        }
    }

    public string GetCosInfo()
    {
        // Reports the block texture name, then slot 0's material name, shader name and main
        // texture name, writing "null" for missing textures.
        return string.Format("mpb[{0}]:{1}::{2}:::{3}", mpbAnim.GetTexture("_MainTex")==null? "null" : mpbAnim.GetTexture("_MainTex").name
            , mrendAnim.sharedMaterials[0].name, mrendAnim.sharedMaterials[0].shader.name
            , mrendAnim.sharedMaterials[0].mainTexture == null? "null" : mrendAnim.sharedMaterials[0].mainTexture.name);
    }

    public void SetWeapon(Skin skincustom)
    {
        if (skincustom == null) return;
        // Resetting the slots to setup pose makes the new skin's attachments show, and Update(0)
        // applies them before the next frame.
        skeleton.SetSkin(skincustom);
        skeleton.SetSlotsToSetupPose();
        skAnim.Update(0);
    }

    public Spine.Skeleton GetSkeleton()
    {
        if (skeleton == null)
        {
            return null;
        }
        return skeleton;
    }
}
