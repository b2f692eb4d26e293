/*
 * Runs a battle character on top of CreatureBase: it picks a target through battleMgr, chooses
 * between a skill, an attack and a move, and deals damage to the other side. SearchTarget fills
 * iTargetIndex, v3TargetPos and fTargetDistance for CheckSkill and CheckAttack, and consumes ids
 * from stackSkillAvail. Summon plays a paused, reusable scale tween and forces warp_in, while
 * facing lives in bFrontRight and is mirrored through localScale. Start caches the skeleton,
 * renderer and slash particles and greys a fixed set of slots, and the colour and costume methods
 * rely on it having run.
 */
using UnityEngine;
using DG.Tweening;
using Spine.Unity;
using Spine;

public class IVCharacter2 : CreatureBase
{
    [SerializeField] protected Skeleton skeleton;
    protected MeshRenderer mrendAnim;
    protected MaterialPropertyBlock mpbAnim;
    protected ParticleSystem ptcSwing;
    protected ParticleSystem ptcSwing2;
    /// <summary>
    /// Flips between 0 and 1 on each attack so the two slash effects take turns.
    /// </summary>
    int attackState = 0;
    protected override void Start()
    {
        base.Start();
        // skAnim and trfSelf are inherited and read only after base.Start; InitColor needs
        // skeleton to be assigned first.
        skeleton = skAnim.Skeleton;
        mrendAnim = skAnim.GetComponent<MeshRenderer>();
        mpbAnim = new MaterialPropertyBlock();
        mpbAnim.SetTexture("_MainTex", mrendAnim.sharedMaterial.mainTexture);
        ptcSwing = trfSelf.Find("ptcSlash").GetComponent<ParticleSystem>();
        ptcSwing2 = trfSelf.Find("ptcSlash2").GetComponent<ParticleSystem>();
        InitColor();
    }

    protected override void InitTween()
    {
        // Summon tweens use OutElastic and unsummon tweens use InBack, each scaling to the
        // facing-specific scale over 0.8 seconds. With auto-kill off and Pause, the tweens stay
        // alive so they can be replayed with Restart.
        twcSummon = trfSelf.DOScale(Global.V3_1, 0.8f).SetEase(Ease.OutElastic).OnComplete(SummonEnd).SetAutoKill(false).Pause();
        twcSummonRev = trfSelf.DOScale(Global.V3_1XRev, 0.8f).SetEase(Ease.OutElastic).OnComplete(SummonEnd).SetAutoKill(false).Pause();
        twcUnsummon = trfSelf.DOScale(Global.V3_1, 0.8f).SetEase(Ease.InBack).OnComplete(UnsummonEnd).SetAutoKill(false).Pause();
        twcUnsummonRev = trfSelf.DOScale(Global.V3_1XRev, 0.8f).SetEase(Ease.InBack).OnComplete(UnsummonEnd).SetAutoKill(false).Pause();
    }

    protected override void OnDie()
    {
        base.OnDie();
        // An enemy reports its death as charEnemy with 0, while a friendly death goes to a
        // separate call.
        if (bFriendly) battleMgr.DieFriendly();
        else battleMgr.DieEnemy(eCreatureClass.charEnemy, 0);
    }

    protected override void SearchTarget()
    {
        if (!IsBattleAvail()) return;
        if (B_BattlePause)
        {
            ChangeState(eState.idle);
            return;
        }
        // fSearchTick is reset only when a search goes ahead; the early returns above leave it as
        // it is.
        fSearchTick = 0.0f;
        iTargetIndex = battleMgr.GetTargetIndex(bFriendly, null);
        if (iTargetIndex < 0) ChangeState(eState.idle);
        else
        {
            v3TargetPos = battleMgr.GetTargetPos(bFriendly, iTargetIndex);
            fTargetDistance = BattleMgr.SCalcDistance(trfSelf.position, v3TargetPos);
            // 스킬 사용 판단,
            if ((stackSkillAvail.Count > 0 && stackSkillAvail.Peek() == -1))
            {
                // A -1 on top of the stack is a marker, not a skill id. It forces a move and is
                // popped, and in this branch fUseSkillRange keeps its previous value.
                ChangeState(eState.move);
                stackSkillAvail.Pop();
            }
            else 
                fUseSkillRange = stackSkillAvail.Count > 0 ? battleMgr.GetSkillRange(stackSkillAvail.Peek()) : 0;
            // The else above covers only the range assignment, so this check runs in both
            // branches. With an empty stack the range is 0, so only a distance of 0 reaches
            // CheckSkill. For example, with a skill range of 5, fRange of 2 and a distance of 3,
            // CheckSkill runs first and then the character moves.
            if (fTargetDistance <= fUseSkillRange) 
            {
                CheckSkill();
            }
            // Attack or move is decided even after a skill check, so a state set by CheckSkill can
            // be replaced here.
            if (fTargetDistance <= fRange) CheckAttack();
            else ChangeState(eState.move);
        }
    }

    public override void Summon(Vector3 v3pos, bool bfrontright)
    {
        base.Summon(v3pos, bfrontright);
        // The field bFrontRight is passed here, not the parameter, so pets and guardians follow
        // whatever facing base.Summon leaves.
        BattleMgr.SSetPetFront(bFriendly, bFrontRight);
        BattleMgr.SSetGuardianFront(bFriendly, bFrontRight);
    }

    // 소환시에는 backright 값 바꾸면 안됨.
    public override void Summon()
    {
        if (bLoading)
        {
            // While loading, the request is only recorded in bSummonNeed and nothing else changes.
            bSummonNeed = true;
            return;
        }

        bDead = false;
        bSummon = true;
        bAttackable = false;
        fAttackTick = 0.0f;
        iTargetIndex = -1;
        v3TargetPos = Vector3.zero;
        fTargetDistance = 9999.0f;
        // Slash effects are hidden so that none carries over from before the summon.
        ptcSwing.gameObject.SetActive(false);
        ptcSwing2.gameObject.SetActive(false);
        gameObject.SetActive(true);
        ChangeStateForce(eState.warp_in);
        if(bFrontRight) twcSummon.Restart();
        else twcSummonRev.Restart();
        // The animation event handler is subscribed once, guarded by bInitNeed, so a later summon
        // does not add it twice.
        if (bInitNeed)
        {
            bInitNeed = false;
            anState = skAnim.AnimationState;
            anState.Event += HandleAnimEvent;
        }
        BattleMgr.SSetPetFront(bFriendly, bFrontRight);
        BattleMgr.SSetGuardianFront(bFriendly, bFrontRight);
    }

    public override void Unsummon()
    {
        // bSummon is set here too, which makes AttackDamage ignore hits during warp_out.
        bSummon = true;
        bAttackable = false;
        ChangeStateForce(eState.warp_out);
    }

    protected override void ChangeFront()
    {
        // Facing flips only when the target is strictly on the other side; an equal x keeps the
        // current facing.
        if (bFrontRight)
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

    protected override void ChangeFrontControll(float fx)
    {
        // An fx of zero faces right.
        if (fx < 0.0f)
        {
            bFrontRight = false;
            trfSelf.localScale = Global.V3_1XRev;
        }

        else
        {
            bFrontRight = true;
            trfSelf.localScale = Global.V3_1;
        }
    }

    public override void CheckAttack()
    {
        // A stunned character returns without any state change, not even to idle.
        if (bStun) return;
        if (bAttackable && iTargetIndex >= 0)
        {
            ChangeFront();
            ChangeState(eState.attack);
            if (attackState == 0)
            {
                ptcSwing.gameObject.SetActive(true);
                ptcSwing.Play();
                attackState = 1;
            }
            else
            {
                ptcSwing2.gameObject.SetActive(true);
                ptcSwing2.Play();
                attackState = 0;
            }
            // The attack animation plays at motionSpeed times its normal rate.
            skAnim.timeScale = 1.0f * motionSpeed;
        }
        else ChangeState(eState.idle);
    }

    public override void CheckSkill()
    {
        if (bStun) return;
        if (stackSkillAvail.Count > 0 && iTargetIndex >= 0)
        {
            int iskillid = stackSkillAvail.Peek();
            // The result decides what happens to the stack. A positive value consumes the skill,
            // -2 moves closer and keeps the skill for a retry, any other negative value drops it,
            // and 0 leaves both the stack and the state as they are.
            int iisuccess = battleMgr.UseSkill(bFriendly, iskillid, trfSelf, iTargetIndex, battleMgr.GetTrfTarget(bFriendly, iTargetIndex), fCrtDamCalc, (int)iCrtRateCalc, biAtkCalc);
            if (iisuccess > 0)
            {
                stackSkillAvail.Pop();
            }
            else if (iisuccess == -2) ChangeState(eState.move);
            else if (iisuccess < 0) stackSkillAvail.Pop();
        }
    }

    public override void AttackDamage()
    {
        // Hits are ignored while paused, during summon or unsummon, or once dead.
        if (B_BattlePause || bSummon || bDead) return;
        if (bFriendly)
        {
            // Only friendly attackers pass iTargetIndex and shake the camera; an enemy's hit goes
            // to DamageToFriendly without a target index.
            battleMgr.DamageToEnemy(iTargetIndex, biAtkCalc, fCrtDamCalc, (int)iCrtRateCalc, 0f, 10, -1);
            IVCameraController.SShakeCamera(F_SearchTime, 0.15f, 100);
        }
        else battleMgr.DamageToFriendly(biAtkCalc, fCrtDamCalc, (int)iCrtRateCalc);
    }

    public void InitColor()
    {
        // Tints a fixed list of slots grey. None of the slots coloured by SetHairColor,
        // SetTopColor or SetEyeColor appear in it, so those tints are set separately.
        skeleton.FindSlot("star5").SetColor(Color.gray);
        skeleton.FindSlot("star4").SetColor(Color.gray);
        skeleton.FindSlot("star3").SetColor(Color.gray);
        skeleton.FindSlot("star2").SetColor(Color.gray);
        skeleton.FindSlot("star").SetColor(Color.gray);
        skeleton.FindSlot("bubble6").SetColor(Color.gray);
        skeleton.FindSlot("bubble3").SetColor(Color.gray);
        skeleton.FindSlot("bubble5").SetColor(Color.gray);
        skeleton.FindSlot("bubble2").SetColor(Color.gray);
        skeleton.FindSlot("bubble4").SetColor(Color.gray);
        skeleton.FindSlot("bubble").SetColor(Color.gray);
        skeleton.FindSlot("body_front_acc").SetColor(Color.gray);
        skeleton.FindSlot("head_acc_front").SetColor(Color.gray);
        skeleton.FindSlot("hair_acc_front").SetColor(Color.gray);
        skeleton.FindSlot("higlight").SetColor(Color.gray);
        skeleton.FindSlot("head").SetColor(Color.gray);
        skeleton.FindSlot("eyebrow").SetColor(Color.gray);
        skeleton.FindSlot("eye_HL").SetColor(Color.gray);
        skeleton.FindSlot("eye_h").SetColor(Color.gray);
        skeleton.FindSlot("mouse").SetColor(Color.gray);
        skeleton.FindSlot("head").SetColor(Color.gray);
        skeleton.FindSlot("arm_R").SetColor(Color.gray);
        skeleton.FindSlot("dress").SetColor(Color.gray);
        skeleton.FindSlot("upper").SetColor(Color.gray);
        skeleton.FindSlot("leg_R").SetColor(Color.gray);
        skeleton.FindSlot("lower").SetColor(Color.gray);
        skeleton.FindSlot("leg_L").SetColor(Color.gray);
        skeleton.FindSlot("hand_L").SetColor(Color.gray);
        skeleton.FindSlot("weapon").SetColor(Color.gray);
        skeleton.FindSlot("arm_L").SetColor(Color.gray);
        skeleton.FindSlot("body_back_acc").SetColor(Color.gray);
        skeleton.FindSlot("body_back_wing").SetColor(Color.gray);
        skeleton.FindSlot("hair_acc_back").SetColor(Color.gray);
        skeleton.FindSlot("hair_back_acc").SetColor(Color.gray);
        skeleton.FindSlot("head_acc_back").SetColor(Color.gray);
        skeleton.FindSlot("tail_acc").SetColor(Color.gray);
        skeleton.FindSlot("tail_acc2").SetColor(Color.gray);
        skeleton.FindSlot("shadow").SetColor(Color.gray);
    }

    public void SetHairColor(Color clr2x)
    {
        skeleton.FindSlot("hair_side_R").SetColor(clr2x);
        skeleton.FindSlot("hair_t").SetColor(clr2x);
        skeleton.FindSlot("hair_s").SetColor(clr2x);
        skeleton.FindSlot("hair_side_L").SetColor(clr2x);
        skeleton.FindSlot("hair_back").SetColor(clr2x);
        skeleton.FindSlot("tail_light2").SetColor(clr2x);
        skeleton.FindSlot("tail_light").SetColor(clr2x);
        skeleton.FindSlot("tail2").SetColor(clr2x);
        skeleton.FindSlot("tail1").SetColor(clr2x);
        skeleton.FindSlot("ponytail").SetColor(clr2x);
    }

    public void SetTopColor(Color clr2x)
    {
        skeleton.FindSlot("hack").SetColor(clr2x);
    }

    public void SetEyeColor(Color clr2x)
    {
        skeleton.FindSlot("eye").SetColor(clr2x);
    }

    public void SetCostume(Texture2D tx2d)
    {
        if (tx2d == null) return;
        mpbAnim.SetTexture("_MainTex", tx2d);
        for (int i = 0; i < mrendAnim.sharedMaterials.Length; i++)
        {
            // Only materials named jelly_Material receive the block, one material index at a time.
            if(mrendAnim.sharedMaterials[i].name.Equals("jelly_Material")) mrendAnim.SetPropertyBlock(mpbAnim, i);
        }
    }

    public string GetCosInfo()
    {
        // Builds a diagnostic string from the block's _MainTex name and the first material's name,
        // shader and main texture, writing null for a missing texture. It reads index 0, so the
        // renderer needs at least one material.
        string stInfo = FormatString.CombineAllString("mpb[", mpbAnim.GetTexture("_MainTex") == null ? "null" : mpbAnim.GetTexture("_MainTex").name,
            "]:", mrendAnim.sharedMaterials[0].name, "::", mrendAnim.sharedMaterials[0].shader.name, ":::",
            mrendAnim.sharedMaterials[0].mainTexture == null ? "null" : mrendAnim.sharedMaterials[0].mainTexture.name);
        return stInfo;
    }

    // 스파인 객체에서 뿐만 아니라 toolattachment 에서도 호출됨.
    public void SetWeapon(Skin skincustom)
    {
        if (skincustom == null) return;
        skeleton.SetSkin(skincustom);
        // Only slots return to the setup pose, so bones keep their current pose, and Update(0)
        // refreshes the mesh without advancing time.
        skeleton.SetSlotsToSetupPose();
        skAnim.Update(0.0f);
    }

    public Skeleton GetSkeleton()
    {
        return skeleton;
    }
}
