/*
 * Drives a temporary summoned fighter as a small state machine tied to a Spine skeleton. SetInit
 * must run first to cache components and hook animation events. SetStatus then places the unit,
 * loads its stats and lifetime and activates it, and OnEnable starts warp_in. Update counts the
 * lifetime down and, in idle or move, ticks the attack cooldown and a 0.1 second target search
 * through BattleMgr. Spine events finish each step: they deal damage, search again, return to idle
 * or hide the object after warp_out.
 */
using UnityEngine;
using DG.Tweening;
using Spine;
using Spine.Unity;
using System.Numerics;
using Vector3 = UnityEngine.Vector3;

public class IVSummon : MonoBehaviour
{
    /// <summary>
    /// Spine event names matched in HandleAnimEvent; each must equal the event name in the skeleton
    /// data, and the warp events are CheckPOutState and CheckPInState.
    /// </summary>
    private const string ECheckAttack = "AttackDamage";
    private const string ECheckAttackState = "CheckAttackState";
    private const string ECheckSkillState = "CheckSkillState";
    private const string ECheckDamageState = "CheckDamageState";
    private const string ECheckCeremonyState = "CheckCeremonyState";
    private const string ECheckWarp_outState = "CheckPOutState";
    private const string ECheckWarp_inState = "CheckPInState";

    [SerializeField]
    private AudioSource asNormalAttack;

    [SerializeField]
    protected CreatureBase.eState animState = CreatureBase.eState.idle;

    protected ParticleSystem ptcMuzzle;

    protected BattleMgr battleMgr;
    protected bool bAttackable = false;

    protected bool bFrontRight = true;
    protected bool bFriendly = true;
    protected bool isSummon = false;

    protected int iCrtRate = 0;
    protected int iTargetIndex = 0;

    protected float fCrtDam = 1000000;
    protected float fMov = 1000000;
    protected float fSpd = 1000000;

    /// <summary>
    /// Seconds since the last target search and since the last attack began; they count up only in
    /// idle and move.
    /// </summary>
    protected float fSearchTick = 0;
    protected float fAttackTick = 0;

    protected float fAttackTime = 0.3f;

    /// <summary>
    /// Distance to the target from the last search or move step; the 9999 start keeps a new unit
    /// out of range until a search runs.
    /// </summary>
    protected float fTargetDistance = 9999;
    protected float fRange = 8;

    protected Spine.AnimationState anState;
    protected Spine.Unity.SkeletonAnimation skAnim;

    protected Vector3 v3TargetPos;

    protected float fMovCalc = 10f;

    protected float summonTime = 0;

    protected float fCrtDamCalc = 1000000;
    protected int iCrtRateCalc = 0;

    private Transform trfSelf;

    private Transform trfslefParent;

    /// <summary>
    /// Interval between target searches while idle or moving; MoveToTarget also uses it as the
    /// factor that turns y into depth.
    /// </summary>
    protected const float F_SearchTime = 0.1f;

    protected BigInteger biAtk = 0;

    protected int idnumber;

    /// <summary>
    /// Each activation starts at warp_in, whose CheckPInState event then switches to idle and
    /// searches.
    /// </summary>
    void OnEnable()
    {
        ChangeState(CreatureBase.eState.warp_in);
    }

    public void SetInit(BattleMgr btmgr)
    {
        this.battleMgr = btmgr;

        // Components are looked up and the handler attached only on the first call, so calling
        // SetInit again just swaps the BattleMgr.
        if (trfSelf == null)
        {
            trfSelf = GetComponent<Transform>();
            trfslefParent = transform.parent;
            skAnim = GetComponent<SkeletonAnimation>();
            anState = skAnim.AnimationState;
            anState.Event += HandleAnimEvent;

            // A child named Muzzle is expected whenever the object has any child; its particles
            // play at the start of each attack.
            if (transform.childCount > 0)
                ptcMuzzle = trfSelf.Find("Muzzle").GetComponent<ParticleSystem>();
        }
    }

    /// <summary>
    /// Requires SetInit to have run first, since it uses the cached parent, skeleton and animation
    /// state.
    /// </summary>
    public void SetStatus(BigInteger biatk, float fcrtdam, int crtrate, float smtime, Vector3 summonPos, int idnum, float attckInterval = 0.3f)
    {
        // Puts the unit exactly 3 units from summonPos in a random direction, e.g. (0.3, 0.4)
        // normalizes to (0.6, 0.8) and gives an offset of (1.8, 2.4).
        this.transform.position = summonPos + (Vector3)UnityEngine.Random.insideUnitCircle.normalized * 3f;

        this.trfslefParent.localScale = Global.V3_1XRev;

        this.isSummon = true;
        this.skAnim.enabled = true;

        this.biAtk = biatk;
        this.fCrtDam = fcrtdam;
        this.fCrtDamCalc = fcrtdam;
        // Crit rate and crit damage go into the Calc fields that AttackDamage reads; the crit
        // damage is also kept in fCrtDam.
        this.iCrtRateCalc = crtrate;

        this.summonTime = smtime;

        trfSelf.gameObject.SetActive(true);

        // Removes any existing subscription before adding the handler, so each animation event
        // fires HandleAnimEvent once however many times the unit is summoned.
        anState.Event -= HandleAnimEvent;
        anState.Event += HandleAnimEvent;

        this.idnumber = idnum;

        fAttackTime = attckInterval;
    }

    /// <summary>
    /// Resets the search timer, asks BattleMgr for a target and picks a state: idle when the index
    /// is negative, CheckAttack when within fRange, otherwise move.
    /// </summary>
    public void SearchTarget()
    {
        fSearchTick = 0f;

        this.iTargetIndex = battleMgr.GetTargetIndex(this.bFriendly, this.transform);

        if (iTargetIndex < 0)
        {
            this.ChangeState(CreatureBase.eState.idle);
        }
        else
        {
            v3TargetPos = battleMgr.GetTargetPos(this.bFriendly, this.iTargetIndex);
            this.fTargetDistance = BattleMgr.SCalcDistance(trfSelf.position, v3TargetPos);

            if (fTargetDistance <= this.fRange)
            {
                // Doubles skeleton playback speed while fighting; CheckAttackState and a forced
                // warp_out set it back to 1.
                skAnim.timeScale = 2f;
                CheckAttack();
            }
            else
            {
                this.ChangeState(CreatureBase.eState.move);
            }
        }
    }

    /// <summary>
    /// Steps toward the last searched position at fMovCalc units per second and returns the
    /// remaining distance. Depth follows height, so y = 15 gives z = 1.5.
    /// </summary>
    protected virtual float MoveToTarget()
    {
        ChangeFront();
        Vector3 v3newpos = Vector3.MoveTowards(this.trfSelf.position, this.v3TargetPos, this.fMovCalc * Time.deltaTime);
        v3newpos.z = (v3newpos.y) * F_SearchTime;
        this.trfSelf.position = v3newpos;
        this.fTargetDistance = Vector3.Distance(v3newpos, this.v3TargetPos);

        return this.fTargetDistance;
    }

    /// <summary>
    /// Attacks only once the cooldown has set bAttackable; otherwise it waits in idle while Update
    /// keeps ticking.
    /// </summary>
    public virtual void CheckAttack()
    {
        if (bAttackable)
        {
            if (ptcMuzzle != null) ptcMuzzle.Play();
            ChangeFront();
            ChangeState(CreatureBase.eState.attack);
        }
        else
        {
            ChangeState(CreatureBase.eState.idle);
        }
    }

    protected void HandleAnimEvent(Spine.TrackEntry trackEntry, Spine.Event e)
    {
        if (e.Data.Name.Equals(ECheckAttack)) AttackDamage();
        else if (e.Data.Name.Equals(ECheckAttackState)) CheckAttackState();
        else if (e.Data.Name.Equals(ECheckDamageState)) CheckDamageState();
        else if (e.Data.Name.Equals(ECheckSkillState)) CheckSkillState();
        else if (e.Data.Name.Equals(ECheckCeremonyState)) CheckCeremonyState();
        else if (e.Data.Name.Equals(ECheckWarp_outState)) CheckWarp_outState();
        else if (e.Data.Name.Equals(ECheckWarp_inState)) CheckWarp_inState();
    }

    public void ChangeState(CreatureBase.eState changestate)
    {
        // Repeating the current state is a no-op, so looping idle and move are not restarted each
        // frame, but attack and skill always replay their animation and events.
        if (changestate == animState && changestate != CreatureBase.eState.attack && changestate != CreatureBase.eState.skill) return;

        this.animState = changestate;

        switch (this.animState)
        {
            case CreatureBase.eState.idle:
                this.anState.SetAnimation(0, "idle", true);
                break;
            case CreatureBase.eState.move:
                this.anState.SetAnimation(0, "move", true);
                break;
            case CreatureBase.eState.attack:
                this.bAttackable = false;
                this.fAttackTick = 0f;
                this.anState.SetAnimation(0, "attack", false);
                break;
            case CreatureBase.eState.attack2:
                this.bAttackable = false;
                this.fAttackTick = 0f;
                this.anState.SetAnimation(0, "attack2", false);
                break;
            case CreatureBase.eState.die:
                this.anState.SetAnimation(0, "die", false);
                break;
            case CreatureBase.eState.skill:
                this.bAttackable = false;
                this.fAttackTick = 0f;
                this.anState.SetAnimation(0, "attack", false);
                break;
            case CreatureBase.eState.ceremony:
                this.anState.SetAnimation(0, "ceremony", false);
                break;
            case CreatureBase.eState.warp_in:
                this.anState.SetAnimation(0, "warp_in", false);
                break;
            case CreatureBase.eState.warp_out:
                this.anState.SetAnimation(0, "warp_out", false);
                break;
            case CreatureBase.eState.rush:
                this.anState.SetAnimation(0, "rush", false);
                break;
            case CreatureBase.eState.damage:
                this.anState.SetAnimation(0, "damage", false);
                break;
        }
    }

    /// <summary>
    /// Sets the state and animation without the same-state check; it does nothing before SetInit
    /// has cached the animation state.
    /// </summary>
    public void ChangeStateForce(CreatureBase.eState changestate)
    {
        if (anState == null) return;
        this.animState = changestate;

        switch (this.animState)
        {
            case CreatureBase.eState.idle:
                this.anState.SetAnimation(0, "idle", true);
                break;
            case CreatureBase.eState.move:
                this.anState.SetAnimation(0, "move", true);
                break;
            case CreatureBase.eState.attack:
                this.bAttackable = false;
                this.fAttackTick = 0f;
                this.anState.SetAnimation(0, "attack", false);
                break;
            case CreatureBase.eState.attack2:
                this.bAttackable = false;
                this.fAttackTick = 0f;
                this.anState.SetAnimation(0, "attack2", false);
                break;
            case CreatureBase.eState.die:
                this.anState.SetAnimation(0, "die", false);
                break;
            case CreatureBase.eState.skill:
                this.bAttackable = false;
                this.fAttackTick = 0f;
                this.anState.SetAnimation(0, "attack", false);
                break;
            case CreatureBase.eState.ceremony:
                this.anState.SetAnimation(0, "ceremony", false);
                break;
            case CreatureBase.eState.warp_in:
                this.anState.SetAnimation(0, "warp_in", false);
                break;
            case CreatureBase.eState.warp_out:
                skAnim.timeScale = 1f;
                this.anState.SetAnimation(0, "warp_out", false);
                break;
            case CreatureBase.eState.rush:
                this.anState.SetAnimation(0, "rush", false);
                break;
            case CreatureBase.eState.damage:
                this.anState.SetAnimation(0, "damage", false);
                break;
        }
    }

    protected virtual void ChangeFront()
    {
        // Flips only when the target crosses sides: facing right with the target further left
        // switches to Vector3.one scale, and the reverse switches to Global.oneRev.
        if (this.bFrontRight)
        {
            if (this.trfSelf.position.x > this.v3TargetPos.x)
            {
                this.bFrontRight = false;
                this.trfSelf.localScale = Vector3.one;
            }
        }
        else
        {
            if (this.trfSelf.position.x < this.v3TargetPos.x)
            {
                this.bFrontRight = true;
                this.trfSelf.localScale = Global.oneRev;
            }
        }
    }

    /// <summary>
    /// A negative lifetime makes the next Update clear isSummon and force warp_out.
    /// </summary>
    public void ForceUnSummon()
    {
        this.summonTime = -1f;
    }

    void Update()
    {
        // Example: with 0.05 seconds left and a 0.1 second frame, summonTime becomes -0.05, so the
        // block below ends the summon on this same frame.
        if (this.summonTime > 0f)
            this.summonTime -= Time.deltaTime;

        if (this.summonTime < 0f)
        {
            // Resetting to 0 stops this block from firing again; the forced change plays warp_out
            // whatever the current state is.
            this.isSummon = false;
            this.summonTime = 0f;

            if (!this.isSummon)
                this.ChangeStateForce(CreatureBase.eState.warp_out);
        }

        if (this.isSummon)
        {
            switch (this.animState)
            {
                case CreatureBase.eState.idle:
                    // Once fAttackTick reaches fAttackTime it stops growing, and bAttackable stays
                    // true until the next attack clears it.
                    if (this.fAttackTick < this.fAttackTime)
                    {
                        this.fAttackTick += Time.deltaTime;
                        if (this.fAttackTick >= this.fAttackTime)
                            this.bAttackable = true;
                    }
                    // SearchTarget resets fSearchTick to 0, so a search runs about every 0.1
                    // seconds.
                    if (this.fSearchTick < F_SearchTime)
                    {
                        this.fSearchTick += Time.deltaTime;
                        if (this.fSearchTick >= F_SearchTime)
                            this.SearchTarget();
                    }

                    // Rechecked because SearchTarget may have changed the state; units with zero
                    // attack never start attacks here.
                    if (this.animState == CreatureBase.eState.idle && this.fTargetDistance <= this.fRange && this.biAtk != 0)
                        this.CheckAttack();
                    break;
                case CreatureBase.eState.move:
                    if (this.fAttackTick < this.fAttackTime)
                    {
                        this.fAttackTick += Time.deltaTime;
                        if (this.fAttackTick >= this.fAttackTime)
                            this.bAttackable = true;
                    }
                    if (this.fSearchTick < F_SearchTime)
                    {
                        this.fSearchTick += Time.deltaTime;
                        if (this.fSearchTick >= F_SearchTime)
                            this.SearchTarget();
                    }

                    if (this.animState == CreatureBase.eState.move && this.MoveToTarget() <= this.fRange && this.biAtk != 0)
                    {
                        this.CheckAttack();
                    }
                    break;


            }
        }
    }

    /// <summary>
    /// Runs on the attack animation's AttackDamage event, so damage lands at that frame. Friendly
    /// units hit the enemy at the stored target index and pass idnumber; otherwise damage goes to
    /// the friendly side with no index.
    /// </summary>
    public void AttackDamage()
    {
        if (SoundMgr.EfcOn && asNormalAttack != null) asNormalAttack.Play();

        if (this.bFriendly)
            this.battleMgr.DamageToEnemy(iTargetIndex, biAtk, fCrtDamCalc, iCrtRateCalc, idnumber);
        else
            this.battleMgr.DamageToFriendly(biAtk, fCrtDamCalc, iCrtRateCalc);
    }

    /// <summary>
    /// Runs as the attack animation finishes: it restores normal speed, and a fresh search decides
    /// the next state.
    /// </summary>
    public void CheckAttackState()
    {
        skAnim.timeScale = 1f;
        this.SearchTarget();
    }

    public void CheckSkillState()
    {
        this.SearchTarget();
    }
    public void CheckDamageState()
    {
        this.ChangeState(CreatureBase.eState.idle);
    }
    public void CheckDieState()
    {
    }

    public void CheckCeremonyState()
    {
        this.ChangeState(CreatureBase.eState.idle);
    }

    public void CheckWarp_outState()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Warp_in ends by entering idle and searching at once instead of waiting for the search timer.
    /// </summary>
    public void CheckWarp_inState()
    {
        this.ChangeState(CreatureBase.eState.idle);
        this.SearchTarget();
    }
}
