/*
 * Drives one battle creature, friendly or enemy, as a Spine-animated state machine. Update first
 * runs timed debuffs (slow, damage over time, stun) and then, by animState, counts down the attack
 * timer, moves toward the target and starts attacks. ChangeState and ChangeStateForce are the
 * single place where a state picks its animation, and HandleAnimEvent returns control from
 * animation events to state changes. Summon, Unsummon and OnDie run paused scale tweens built once
 * in InitTween. A static pause flag shared by every creature stops all behaviour and all incoming
 * damage, healing and debuffs.
 */
using UnityEngine;
using DG.Tweening;
using Spine.Unity;
using System.Collections;
using System.Collections.Generic;
using BigInteger = System.Numerics.BigInteger;

public class CreatureBase : MonoBehaviour
{
	#region string
	/// <summary>
	/// Spine event names that HandleAnimEvent compares against e.Data.Name; a renamed event in the
	/// skeleton data no longer reaches its handler.
	/// </summary>
	private const string EAttackDamage = "AttackDamage";
	private const string ESkillEffect = "SkillEffect";
	private const string ECheckAttackState = "CheckAttackState";
	private const string ECheckSkillState = "CheckSkillState";
	private const string ECheckDamageState = "CheckDamageState";
	private const string ECheckDieState = "CheckDieState";
	private const string ECheckCeremonyState = "CheckCeremonyState";
	private const string ECheckWarp_outState = "CheckWarp_outState";
	#endregion

	#region enum
	/// <summary>
	/// Values index nothing here; rush is pinned to 11 so adding members before it cannot shift its
	/// number.
	/// </summary>
	public enum eState
	{
		idle,
		move,
		attack,
		damage,
		die,
		skill,
		ceremony,
		warp_in,
		warp_out,
		attack2,
		fever_casting,
        rush = 11,
    }

	/// <summary>
	/// Only normal, elite and boss change the skeleton scale in SetClassIndex; boss also gets the
	/// stun and push cooldown.
	/// </summary>
	public enum eCreatureClass
	{
		charEnemy = -2,
		character = -1,
		normal,
		elite,
		boss,
		bigboss,
		summon = 10,
	}
	public enum eDgCreatureClass
	{
		DgN1,
		DgN2,
		DgN3,
		DgN4,
		DgN5,
		DgE1,
		DgBs,
		DgAwBs,
	}
	#endregion

	#region valuable
	protected BattleMgr battleMgr;
	protected Transform trfSelf;
	protected ParticleSystem ptcHit;
	protected SkeletonAnimation skAnim;
	protected Spine.AnimationState anState;
	protected HpBar hpBar;
	protected const float F_SearchTime = 0.1f;
	protected BoxCollider areaSize;
	protected Vector3 minArea;
	protected Vector3 maxArea;
	/// <summary>
	/// Skill indices queued by AddSkillAvail; CheckSkill always tries the most recently pushed one
	/// first.
	/// </summary>
	protected Stack<int> stackSkillAvail;
	protected TorbeLor.eMonsterType eType;

	protected DG.Tweening.Core.TweenerCore<Vector3, Vector3, DG.Tweening.Plugins.Options.VectorOptions> twcSummon = null;
	protected DG.Tweening.Core.TweenerCore<Vector3, Vector3, DG.Tweening.Plugins.Options.VectorOptions> twcSummonRev = null;
	protected DG.Tweening.Core.TweenerCore<Vector3, Vector3, DG.Tweening.Plugins.Options.VectorOptions> twcUnsummon = null;
	protected DG.Tweening.Core.TweenerCore<Vector3, Vector3, DG.Tweening.Plugins.Options.VectorOptions> twcUnsummonRev = null;

	protected int iIndex = -1;
	protected bool bInitNeed = true;
	protected bool bLoading = false;
	protected bool bSummonNeed = false;

	protected bool bFriendly = false;
	protected bool bcoward = false;

	protected int isDamaged = 0;

	[SerializeField]
	protected eState animState = eState.idle;

	[SerializeField]
	protected eCreatureClass creatureClass = eCreatureClass.normal;

	protected int iTargetIndex = -1;
	protected Vector3 v3TargetPos = Vector3.zero;
	/// <summary>
	/// Starts far out of range so a freshly summoned creature does not attack before a target
	/// search sets a real distance.
	/// </summary>
	protected float fTargetDistance = 9999f;
	protected float fUseSkillRange = 0f;

	protected bool bCanMove = true;
	protected bool bCanAttack = true;
	protected bool bDead = false;
	protected bool bSummon = false;
	protected bool bAttackable = false;
	protected bool bFrontRight = true;

	[SerializeField]
	protected float fAttackTick = 0f;
	protected float fAttackTime = 1.2f;
	protected float fSearchTick = 0f;
	[Range(0.1f, 1f)]
	protected float atkSpeed = 1f;
	[Range(1f, 4f)]
	protected float motionSpeed = 1f;
	protected float fRange = 7f;

	protected float frecogRange = 10f;
	protected float enemySlowSpeed = 0.2f;
	protected bool alertPlayer = false;

	// 기본치
	protected BigInteger biAtk = 0;
	protected BigInteger biHp = 10;
	protected float fCrtDam = 1000000;
	protected int iCrtRate = 0;
	protected float fMov = 1000000;
	protected float fSpd = 1000000;

	// 계산치
	protected BigInteger biAtkCalc = 1;
	protected BigInteger biHpCalc = 10;
	protected BigInteger biHpCur = 10;
	protected float fCrtDamCalc = 1000000;
	protected int iCrtRateCalc = 0;
	protected float fMovCalc = 3f;
	protected float fSpdCalc = 1000000;
	protected float fPierceCalc = 0f;
	protected float fDecMov = 0f;
	protected float fDecMovTime = 0f;
	protected int iDamageSecCnt = 0;
	/// <summary>
	/// Exactly two damage-over-time slots; a slot is free when its time is zero or below, and
	/// SetDamageSec drops a new effect when both are busy.
	/// </summary>
	protected cDamage[] damageSecs = new cDamage[2] { new cDamage(), new cDamage() };
	public class cDamage
	{
		public int sec;
		public float time;
		public BigInteger atk;
		public float crtdam;
		public int crtrate;
		public int idnum;
	}
	protected bool bStun = false;
	protected float fStunTime = 0f;
	/// <summary>
	/// Counts down only while not stunned; while above zero, both SetStun and PushFrame are
	/// ignored.
	/// </summary>
	protected float fStunPushCool = 0f;
    
    protected static readonly Vector3 V3_MonSizeNormal = new Vector3(0.75f, 0.75f, 0.75f);
	protected static readonly Vector3 V3_MonSizeElite = new Vector3( 0.8f,  0.8f,  0.8f);
	protected static readonly Vector3 V3_MonSizeBoss = new Vector3(1f, 1f, 1f);

	/// <summary>
	/// Decremented every frame in rush state and not read in this class.
	/// </summary>
	protected int backAllowed = 1;
	[SerializeField]
	private float backtime = 0f;	
	protected bool isdash = false;
	
	#endregion

	#region application
	/// <summary>
	/// Event hookup is skipped while loading; Summon hooks it later, and bInitNeed keeps the
	/// handler from being added twice.
	/// </summary>
	protected virtual void Start()
	{
		Init();
        if (bInitNeed && !bLoading)
        {
			bInitNeed = false;
			anState = skAnim.AnimationState;
			anState.Event += HandleAnimEvent;
		}
    }
    /// <summary>
    /// Shared by every creature and true at start, so nothing moves or takes damage until
    /// SetBattlePause(false).
    /// </summary>
    protected static bool B_BattlePause = true;
	protected void Update()
	{
		// Runs before the pause check so the attack playback speed still follows the state while
		// paused or summoning.
		initAnimTimeScale();
		if ((B_BattlePause || bSummon) || bDead)
		{
			return;
		}

		float fdt = Time.deltaTime;

		// When the slow expires, speed is rebuilt from the base value, e.g. fMov 1000000 gives
		// 1000000 * 12 / 1000000 = 12.
		if (fDecMovTime > 0f)
		{
			fDecMovTime -= fdt;
			if (fDecMovTime <= 0f)
			{
				fDecMov = 0f;
				fMovCalc = fMov * 12f / 1000000f;
			}
		}
		// Each slot hits once every time its whole-second count drops and once more when it runs
		// out. With ftime 3 the slot starts at 2.95 with sec 3: the first frame gives (int)2.9x =
		// 2 and a hit, then hits follow at 1 and 0, and a last hit when time reaches zero, four in
		// all.
		if (iDamageSecCnt > 0)
		{
			for (int i = 0; i < damageSecs.Length; ++i)
			{
				if (damageSecs[i].time <= 0f) continue;
				damageSecs[i].time -= fdt;
				if (damageSecs[i].time <= 0f)
				{
					GetDamage(damageSecs[i].atk, damageSecs[i].crtdam, damageSecs[i].crtrate, damageSecs[i].idnum);
					iDamageSecCnt -= 1;
				}
				else
				{
					int isec = (int)damageSecs[i].time;
					if (isec < damageSecs[i].sec)
					{
						damageSecs[i].sec = isec;
						GetDamage(damageSecs[i].atk, damageSecs[i].crtdam, damageSecs[i].crtrate, damageSecs[i].idnum);
					}
				}
			}
		}

		// Stun time counts down first; the push cooldown only counts down on frames that begin
		// unstunned.
		if (bStun)
		{
			fStunTime -= fdt;
			if (fStunTime <= 0f)
			{
				bStun = false;
			}
		}
		else
		{
			if (fStunPushCool > 0f)
			{
				fStunPushCool -= fdt;
			}
		}
		// A stunned creature keeps its timers frozen and skips all behaviour below.
		if (bStun) return;

		// A friendly creature on a touch screen is held in move state; its motion comes from
		// MoveToDir, not from the switch below.
		if (bFriendly && VirtualPad.isTouchScreen())
		{
			if (animState != eState.move)
				ChangeStateForce(eState.move);
		}
		else
		{
			switch (animState)
			{
				case eState.idle:
					// fAttackTick only rises up to fAttackTime and then arms bAttackable;
					// ChangeState resets it when an attack starts.
					if (fAttackTick < fAttackTime)
					{
						fAttackTick += Time.deltaTime;
						if (fAttackTick >= fAttackTime)
							bAttackable = true;
					}
					// The search counter stops once it reaches 0.1 s, so SearchTarget fires here
					// once until the counter is reset elsewhere, as this class never does it.
					if (fSearchTick < F_SearchTime)
					{
						fSearchTick += Time.deltaTime;
						if (fSearchTick >= F_SearchTime)
							SearchTarget();
					}
					// A creature with zero attack never leaves idle through CheckAttack.
					if (animState == eState.idle && fTargetDistance <= fRange && biAtk != 0)
						CheckAttack();
					break;
				case eState.move:
					if (fAttackTick < fAttackTime)
					{
						fAttackTick += Time.deltaTime;
						if (fAttackTick >= fAttackTime)
							bAttackable = true;
					}
					if (fSearchTick < F_SearchTime)
					{
						fSearchTick += Time.deltaTime;
						if (fSearchTick >= F_SearchTime)
							SearchTarget();
					}
					// MoveToTarget both steps the position and returns the new distance, so the
					// range check uses this frame's position.
					if (animState == eState.move && MoveToTarget() <= fRange && biAtk != 0)
						CheckAttack();
					break;
				// Rush ends 0.4 s after it began: CheckAttack then switches to attack or idle and
				// the counter is cleared for the next rush.
				case eState.rush:
					backAllowed--;
					backtime += Time.deltaTime;

					if (fAttackTick < fAttackTime)
                    {
						fAttackTick += Time.deltaTime;
						if (fAttackTick >= fAttackTime)
							bAttackable = true;
					}
					if (backtime > 0.4f)
                    {
						CheckAttack();
						backtime = 0f;
						isdash = false;
					}
					break;
			}
		}
	}
	#endregion

	#region public
	/// <summary>
	/// Static, so one call pauses or resumes every creature at once.
	/// </summary>
	public static void SetBattlePause(bool bpause)
	{
		B_BattlePause = bpause;
	}

	public static bool GetBattlePause()
	{
		return B_BattlePause;
	}

	public void SetComponent(BattleMgr mgr, HpBar hpbar)
	{
		battleMgr = mgr;
		hpBar = hpbar;
	}

    public void SetFriendly(bool bfriendly)
    {
		bFriendly = bfriendly;
    }

	/// <summary>
	/// Scales only the skeleton child; ChangeStateForce(idle) later sets that same scale again and
	/// replaces this value.
	/// </summary>
	public void SetClassIndex(eCreatureClass cls, int index = -1)
	{
		creatureClass = cls;
		iIndex = index;
		switch (creatureClass)
		{
			case eCreatureClass.normal:
				skAnim.transform.localScale = V3_MonSizeNormal;
				break;
			case eCreatureClass.elite:
				skAnim.transform.localScale = V3_MonSizeElite;
				break;
			case eCreatureClass.boss:
				skAnim.transform.localScale = V3_MonSizeBoss;
				break;
		}
	}

	/// <summary>
	/// Guarded by trfSelf so repeated calls do nothing; the object needs children named "spine" and
	/// "hit".
	/// </summary>
	public void Init()
	{
        if (trfSelf == null)
        {
			trfSelf = GetComponent<Transform>();
			skAnim = trfSelf.Find("spine").GetComponent<SkeletonAnimation>();
			ptcHit = trfSelf.Find("hit").GetComponent<ParticleSystem>();
			InitTween();
			stackSkillAvail = new Stack<int>();
		}
	}

	/// <summary>
	/// Tweens are built once, paused and kept alive (SetAutoKill false) so Summon, Unsummon and
	/// OnDie can replay them with Restart. Summon grows from Global.V3_001 over 0.8 s and calls
	/// SummonEnd; unsummon runs 2 s and calls UnsummonEnd.
	/// </summary>
	protected virtual void InitTween()
	{
		twcSummon = trfSelf.DOScale(Global.V3_1, 0.8f).ChangeStartValue(Global.V3_001, -1)
			.SetEase(Ease.OutQuad)
			.OnComplete(SummonEnd)
			.SetAutoKill(false)
			.Pause();
		twcSummonRev = trfSelf.DOScale(Global.V3_1, 0.8f).ChangeStartValue(Global.V3_001, -1)
			.SetEase(Ease.OutQuad)
			.OnComplete(SummonEnd)
			.SetAutoKill(false)
			.Pause();

		twcUnsummon = trfSelf.DOScale(Global.V3_1, 2f)
			.SetEase(Ease.InQuad)
			.OnComplete(UnsummonEnd)
			.SetAutoKill(false)
			.Pause();
		twcUnsummonRev = trfSelf.DOScale(Global.V3_1, 2f)
			.SetEase(Ease.InQuad)
			.OnComplete(UnsummonEnd)
			.SetAutoKill(false)
			.Pause();
	}

	/// <summary>
	/// Base stats are copied into the calculated ones with no modifiers, except that an active slow
	/// still lowers move speed.
	/// </summary>
	public void SetStatus(BigInteger fatk, BigInteger fhp, float fcrtdam, int icrtrate, float fmov, float fspd, float frange, bool bhpcurkeep = false, bool isrunaway = false, int igroup = 1)
	{
        biAtk = fatk;
        biHp = fhp;
        fCrtDam = fcrtdam;
        iCrtRate = icrtrate;
        fMov = fmov;
        fSpd = fspd;
        eType = (TorbeLor.eMonsterType)igroup;

        biAtkCalc = biAtk;
        biHpCalc = biHp;
        // With bhpcurkeep, current HP survives a stat change; GetDamage clamps it down if the new
        // maximum is lower.
        if (!bhpcurkeep) biHpCur = biHpCalc;
        fCrtDamCalc = fCrtDam;
        iCrtRateCalc = iCrtRate;
        fSpdCalc = fSpd;
        // Range uses the same 1000000 divisor, e.g. frange 7000000 gives a range of 7.
        fMovCalc = fMov * 12f / 1000000f;
        if (fDecMov > 0f) fMovCalc *= 1f - fDecMov;
        fRange = frange / 1000000f;
        
		// Mathf.Lerp clamps tick to 0..1. With fSpd 1000000, tick is 1, so atkSpeed 0.75,
		// motionSpeed 1.5 and fAttackTime 0.375 s. With fSpd 2000000, tick is 0.5, giving 0.425,
		// 2.75 and about 0.21 s. Any fSpd at or below 1000000 gives the slowest values.
		float tick = 1000000 / (float)fSpdCalc;
		atkSpeed = Mathf.Lerp(0.1f, 0.75f, tick);
        motionSpeed = Mathf.Lerp(4.0f, 1.5f, tick);
        fAttackTime = 0.5f * atkSpeed;
        
        // Cowardly creatures keep moving even at zero speed, see MoveToTarget and BackToTarget.
        bcoward = false;
        if (isrunaway)
        {
			bcoward = true;
        }

        // Battle area bounds are read from the background collider on every stat set.
        areaSize = BattleMgr.SGetBgSize();
		minArea = areaSize.bounds.min;
		maxArea = areaSize.bounds.max;
    }

	public eCreatureClass GetCreatureClass()
	{
		return creatureClass;
	}

	public BigInteger GetAtk()
	{
		return biAtkCalc;
	}

	public float GetCrtDam()
	{
		return fCrtDamCalc;
	}

	public int GetCrtRate()
	{
		return iCrtRateCalc;
	}

	public TorbeLor.eMonsterType GetMonType()
	{
		return eType;
	}

	public bool GetDie()
	{
		return bDead;
	}

	public Vector3 GetPos()
	{
		return trfSelf.position;
	}

	public bool GetisFront()
	{
		return bFrontRight;
	}

	/// <summary>
	/// Flips only when the target is on the other side of the current facing, so a target at the
	/// same x keeps the facing.
	/// </summary>
	protected virtual void ChangeFront()
	{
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

	/// <summary>
	/// fx of exactly 0 counts as facing right.
	/// </summary>
	protected virtual void ChangeFrontControll(float fx)
	{
		if (fx < 0)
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

	/// <summary>
	/// Friendly creatures step along moveVec; others step toward v3TargetPos, but facing follows
	/// moveVec.x for both.
	/// </summary>
	public virtual void MoveToDir(Vector2 moveVec)
	{
		if (animState == eState.die || animState == eState.warp_in || animState == eState.warp_out || animState == eState.rush)
			return;

		Vector3 pos;

		if(bFriendly)
			pos = Vector3.MoveTowards(trfSelf.position, (trfSelf.position + (Vector3)moveVec), fMovCalc * Time.deltaTime);
		else
			pos = Vector3.MoveTowards(trfSelf.position, v3TargetPos, fMovCalc * Time.deltaTime);

		// Depth is taken from height here and in BackToTarget (y * 2), while MoveToTarget uses y *
		// 0.1.
		pos.z = pos.y * 2;
		transform.position = pos;

		ChangeFrontControll(moveVec.x);
	}
	
	/// <summary>
	/// Returns the stored distance without moving when speed is zero, unless the creature is
	/// cowardly.
	/// </summary>
	protected virtual float MoveToTarget()
    {
		if (!bcoward)
		{
			if (fMovCalc <= 0f)
				return fTargetDistance;
		}

		ChangeFront();

		//creature move to target position.
		Vector3 pos = Vector3.MoveTowards(trfSelf.position, v3TargetPos, fMovCalc * Time.deltaTime);
		pos.z = pos.y * 0.1f;
		trfSelf.position = pos;

		// move & attack
		fTargetDistance = Vector3.Distance(pos, v3TargetPos);

		return fTargetDistance;
	}
    /// <summary>
    /// Steps away from the target by fMovCalc * 0.02 per call without Time.deltaTime; only cowardly
    /// creatures are clamped to ±25 on x and y. The returned distance is the stored one, not
    /// measured after the step.
    /// </summary>
    protected float BackToTarget()
    {
		if (!bcoward)
		{
			if (fMovCalc <= 0f)
				return fTargetDistance;
		}

		float dash = 0.02f;

		ChangeFront();

		Vector3 inv = -(v3TargetPos - base.transform.position).normalized;
		transform.Translate(inv * fMovCalc * dash);

		Vector3 pos = trfSelf.position;
		if (bcoward)
		{
			if (pos.x < -25.0f)
			{
				dash = 0f;
				pos.x = -25.0f;
			}
			else if (pos.x > 25.0f)
			{
				dash = 0f;
				pos.x = 25.0f;
			}
			if (pos.y < -25.0f)
			{
				dash = 0f;
				pos.y = -25.0f;
			}
			else if (pos.y > 25.0f)
			{
				dash = 0f;
				pos.y = 25.0f;
			}
		}

		pos.z = pos.y * 2;
		trfSelf.position = pos;

		return fTargetDistance;
	}

	//슬라임용 러시
	public void FrontToTarget(float fdt)
	{
		// Enters rush before the tween starts so Update counts down the 0.4 s that ends it.
		isdash = true;
		ChangeState(eState.rush);

		//적방향으로 일정 거리 러시
		float dash = 0.04f;

        ChangeFront();

		// Moves fdt units toward the target over 0.8 s; InitPos then recomputes the target
		// distance at the new spot.
		Vector3 tomove = (v3TargetPos - transform.position).normalized * fdt;
        trfSelf.DOMove(transform.position + tomove, 0.8f).SetEase(Ease.OutQuart).OnComplete(InitPos);
	}
	public void InitPos()
    {
		MoveToTarget();
    }
	/// <summary>
	/// Same rush setup as FrontToTarget but moves fdt units away from the target and runs nothing
	/// when the tween ends.
	/// </summary>
	public void FrontToTargetR(float fdt)
	{
		isdash = true;
		ChangeState(eState.rush);
		//적방향으로부터 일정 거리 후퇴
		float dash = 0.04f;

		Vector3 tomove = -((v3TargetPos - transform.position).normalized * fdt);
		trfSelf.DOMove(transform.position + tomove, 0.8f).SetEase(Ease.OutQuart);
	}
	/// <summary>
	/// dir works like a clock face: 0 up, 3 right, 6 down, 9 left, the others a third or two thirds
	/// between. Any other value aims at the target, and bright false mirrors x, so dir 3 then moves
	/// left. The 0.2 s tween ignores state.
	/// </summary>
	public virtual void MoveToRush(int dir, float fdt, bool bright)
	{
		//이동 방향을 구해서.. 몇시방향이냐?
		//이동 방향
		Vector3 dirVec;
		switch (dir)
		{
			case 0:
				dirVec = Vector3.up;
				break;
			case 1:
				dirVec = Vector3.Lerp(Vector3.up, Vector3.right, 0.33f).normalized;
				break;
			case 2:
				dirVec = Vector3.Lerp(Vector3.up, Vector3.right, 0.66f).normalized;
				break;
			case 3:
				dirVec = Vector3.right;
				break;
			case 4:
				dirVec = Vector3.Lerp(Vector3.right, Vector3.down, 0.33f).normalized;
				break;
			case 5:
				dirVec = Vector3.Lerp(Vector3.right, Vector3.down, 0.66f).normalized;
				break;
			case 6:
				dirVec = Vector3.down;
				break;
			case 7:
				dirVec = Vector3.Lerp(Vector3.down, Vector3.left, 0.33f).normalized;
				break;
			case 8:
				dirVec = Vector3.Lerp(Vector3.down, Vector3.left, 0.66f).normalized;
				break;
			case 9:
				dirVec = Vector3.left;
				break;
			case 10:
				dirVec = Vector3.Lerp(Vector3.left, Vector3.up, 0.33f).normalized;
				break;
			case 11:
				dirVec = Vector3.Lerp(Vector3.left, Vector3.up, 0.66f).normalized;
				break;
			default:
				dirVec = (v3TargetPos - transform.position).normalized;
				break;
		}
		dirVec = bright ? dirVec : new Vector3(dirVec.x * -1, dirVec.y, dirVec.z);


		Vector3 tomove = dirVec * fdt;
		trfSelf.DOMove(transform.position + tomove, 0.2f).SetEase(Ease.OutQuart);
	}

	/// <summary>
	/// A creature still growing in from Summon or shrinking out is not a valid battle participant.
	/// </summary>
	public bool IsBattleAvail()
	{
		return gameObject.activeSelf && !bDead && !bSummon;
	}

	public bool IsSkillAvail()
	{
		return fTargetDistance <= fRange && (animState == eState.idle || animState == eState.attack);
	}

	public void SetLoading()
    {
		bLoading = true;
    }

	/// <summary>
	/// Non-friendly creatures facing left keep the unflipped scale; Summon() turns them with
	/// rotation instead.
	/// </summary>
	public virtual void Summon(Vector3 v3pos, bool bfrontright)
	{
		trfSelf.localPosition = v3pos;
		bFrontRight = bfrontright;
		if (bFrontRight)
        {
			trfSelf.localScale = Global.V3_1;
		}
		else
        {
			if(bFriendly)
				trfSelf.localScale = Global.V3_1XRev;
			else
				trfSelf.localScale = Global.V3_1;
		}
		skAnim.skeleton.A = 1f;
		Summon();
	}
	/// <summary>
	/// While loading, the summon is only flagged in bSummonNeed and nothing else changes. Otherwise
	/// targeting and the attack timer are reset, and bSummon stays true until SummonEnd, which
	/// keeps Update idle during the grow-in.
	/// </summary>
	public virtual void Summon()
	{
		if (bLoading)
		{
			bSummonNeed = true;
			return;
		}

		bDead = false;
		bSummon = true;
		bAttackable = false;
		fAttackTick = 0f;
		iTargetIndex = -1;
		v3TargetPos = Vector3.zero;
		fTargetDistance = 9999f;

		gameObject.SetActive(true);

		if (!bFriendly)
		{
			if (creatureClass != eCreatureClass.character && creatureClass != eCreatureClass.charEnemy)
			{
				if (bFrontRight)
					trfSelf.rotation = Quaternion.Euler(Vector3.zero);
				else
					trfSelf.rotation = Quaternion.Euler(Global.V3_RotRev);

			}
		}

		// The reversed tween ends on the flipped scale only for friendly creatures, matching the
		// scale chosen in Summon(pos, ...).
		if (bFrontRight)
			twcSummon.Restart();
		else
		{
			twcSummonRev.ChangeEndValue(bFriendly ? Global.V3_1XRev : Global.V3_1, -1);
			twcSummonRev.Restart();
		}

		// Hooks animation events here when Start skipped it because of loading.
		if (bInitNeed)
		{
			bInitNeed = false;
			anState = skAnim.AnimationState;
			anState.Event += HandleAnimEvent;
		}
		ChangeStateForce(eState.idle);
	}
	/// <summary>
	/// Runs when the summon tween finishes; clearing bSummon lets Update and incoming damage act
	/// again.
	/// </summary>
	public void SummonEnd()
	{
		bSummon = false;

		if (!bFriendly)
		{
			if (creatureClass != eCreatureClass.character && creatureClass != eCreatureClass.charEnemy)
			{
				if (bFrontRight)
					trfSelf.rotation = Quaternion.Euler(Vector3.zero);
				else
					trfSelf.rotation = Quaternion.Euler(Global.V3_RotRev);
			}

		}

		SearchTarget();
	}
	/// <summary>
	/// bSummon blocks Update and all incoming effects during the shrink; UnsummonEnd then goes idle
	/// and deactivates the object.
	/// </summary>
	public virtual void Unsummon()
	{
		bSummon = true;
		bAttackable = false;
		if (bFrontRight)
			twcUnsummon.Restart();
		else
			twcUnsummonRev.Restart();
	}
	public void UnsummonEnd()
	{
		ChangeState(eState.idle);
		gameObject.SetActive(false);
	}

	public void AddSkillAvail(int idx)
	{
		stackSkillAvail.Push(idx);
	}

	public void ClearSkillAvail()
	{
		stackSkillAvail.Clear();
	}

	/// <summary>
	/// Needs a queued skill and a target. A positive or negative result from UseSkill removes the
	/// skill; zero leaves it queued for the next call.
	/// </summary>
	public virtual void CheckSkill()
	{
		if (bStun) return;

		if (stackSkillAvail.Count > 0 && iTargetIndex >= 0)
		{
			int skidx = stackSkillAvail.Peek();
			int isrc = battleMgr.UseSkill(bFriendly, skidx, trfSelf, iTargetIndex, battleMgr.GetTrfTarget(bFriendly, iTargetIndex), fCrtDamCalc, iCrtRateCalc, biAtkCalc);
			if (isrc > 0)
			{
				stackSkillAvail.Pop();
			}
			else if (isrc < 0)
			{
				stackSkillAvail.Pop();
			}
		}
	}

	/// <summary>
	/// Facing is set before the attack animation starts; without an armed attack the creature drops
	/// back to idle.
	/// </summary>
	public virtual void CheckAttack()
	{
		if (bStun) return;
		if (bAttackable)
		{
			// caution order
			ChangeFront();
			ChangeState(eState.attack);
		}
		else
		{
			ChangeState(eState.idle);
		}
	}

	/// <summary>
	/// Ignored while paused, summoning or dead. Critical chance and damage are applied first, then
	/// HP is reduced. At zero or below the creature dies through ChangeState(die); otherwise the HP
	/// bar gets the remaining fraction.
	/// </summary>
	public virtual void GetDamage(BigInteger biatk, float fcrtdam, int icrtrate, int idnum = -1)
	{
        if ((B_BattlePause || bSummon) || bDead)
        {
            return;
        }

        bool bcrt = BattleMgr.SIsCritical(icrtrate);
		biatk = BattleMgr.SCalcCrtDam(biatk, fcrtdam, icrtrate, bcrt);

		// Clamps HP that exceeds a lowered maximum before subtracting.
		if (biHpCur >= biHpCalc) biHpCur = biHpCalc;
		if (idnum != -1) BattleMgr.SSetTotalDamage(biatk, idnum);

        biHpCur -= biatk;

		if (biHpCur <= 0)
		{
			hpBar.ShowHpBar(0f);
			battleMgr.AddPvpDamage(bFriendly, biatk, 0f);
			ChangeState(eState.die);
		}
		else
		{
			// Integer division keeps four decimals, e.g. 333 of 1000 gives 3330000 / 1000 = 3330,
			// then 0.333.
			float rate = (float)(biHpCur * 10000 / biHpCalc) / 10000f;
			hpBar.ShowHpBar(rate);
			battleMgr.AddPvpDamage(bFriendly, biatk, rate);

			// SmallObject monsters play the damage animation, which returns to idle by its event;
			// the others only flash red.
			if (eType == TorbeLor.eMonsterType.SmallObject)
			{
				ChangeState(eState.damage);
			}
			else
			{
				StartCoroutine(DamagedRed());
			}
		}
		battleMgr.ShowDamage(creatureClass, trfSelf.position, biatk, bcrt);

		if (!ptcHit.isPlaying)
		{
			ptcHit.Play();
		}
	}

	/// <summary>
	/// Tints the whole skeleton red for 0.2 s and then sets it to white, not to any earlier color.
	/// </summary>
	IEnumerator DamagedRed()
	{
		Spine.Skeleton sk = skAnim.skeleton;
		sk.SetColor(Color.red);
		yield return new WaitForSeconds(0.2f);
		sk.SetColor(Color.white);
	}

	/// <summary>
	/// frate becomes a BigInteger, dropping any fraction, and the heal is that share of max HP over
	/// RateMaxBi; HP never goes over the maximum.
	/// </summary>
	public void GetHeal(float frate)
	{
        if ((B_BattlePause || bSummon) || bDead)
        {
            return;
        }

        BigInteger rate = new BigInteger(frate);
        BigInteger value = biHpCalc * rate / TorbeLor.dConst.RateMaxBi;
        biHpCur += value;
		if (biHpCur > biHpCalc) biHpCur = biHpCalc;
	}

	//hp가 0보다 작아지면 실행
	protected virtual void OnDie()
	{
		// Reached only through the die state; it plays the unsummon tween, which ends by
		// deactivating the object.
		bDead = true;
		bAttackable = false;
		SetIsDamaged(0);
		if (bFrontRight)
			twcUnsummon.Restart();
		else
			twcUnsummonRev.Restart();
	}

	public int GetIsDamaged()
	{
		return isDamaged;
	}
	public void SetIsDamaged(int idamcnt)
    {
		isDamaged = idamcnt;
    }
	/// <summary>
	/// Also stops any damage over time in progress without its remaining hits.
	/// </summary>
	public void ResetDebuff()
	{
		fDecMov = 0f;
		fDecMovTime = 0f;
		damageSecs[0].time = 0f;
		damageSecs[1].time = 0f;
		bStun = false;
		fStunTime = 0f;
		fStunPushCool = 0f;
	}
	/// <summary>
	/// A weaker slow never replaces a stronger one; an equal or stronger one resets the duration.
	/// fMov 1000000 with fvalue 0.3 gives 12 * 0.7 = 8.4.
	/// </summary>
	public void SetDecMove(float ftime, float fvalue)
	{
        if ((B_BattlePause || bSummon) || bDead)
        {
            return;
        }

		if (fvalue < fDecMov) return;

		fDecMov = fvalue;
		fDecMovTime = ftime;
		fMovCalc = fMov * 12f / 1000000f;
		if (fDecMov > 0f) fMovCalc *= 1f - fDecMov;
	}
	/// <summary>
	/// Durations under one second are rejected; see Update for how many hits a duration gives.
	/// </summary>
	public virtual void SetDamageSec(float ftime, BigInteger fatk, float fcrtdam, int icrtrate, int idnum = -1)
	{
        if ((B_BattlePause || bSummon) || bDead)
        {
            return;
        }

		if (ftime < 1f) return;

        int idx = -1;
		for (int i = 0; i < damageSecs.Length; ++i)
		{
			if (damageSecs[i].time <= 0)
			{
				idx = i;
				break;
			}
		}
		if (idx < 0) return;

		damageSecs[idx].time = ftime - 0.05f;
		damageSecs[idx].sec = (int)ftime;
		damageSecs[idx].atk = fatk;
		damageSecs[idx].crtdam = fcrtdam;
		damageSecs[idx].crtrate = icrtrate;
		damageSecs[idx].idnum = idnum;
		iDamageSecCnt += 1;
	}
	/// <summary>
	/// Re-stunning an already stunned creature only resets the time. A boss gets the 10 s cooldown
	/// only when a new stun starts.
	/// </summary>
	public void SetStun(float ftime)
	{
        if ((B_BattlePause || bSummon) || bDead)
        {
            return;
        }

		if (fStunPushCool > 0f) return;
		if (!bStun)
		{
			bStun = true;
			ChangeStateForce(eState.idle);

			if (creatureClass == eCreatureClass.boss)
				fStunPushCool = 10f;
		}
		fStunTime = ftime;
	}

	/// <summary>
	/// Boss cooldown is set even in GuardianDungeon, where the push itself does nothing.
	/// </summary>
	public void PushFrame(float fpushforce)
	{
        if (!(B_BattlePause || bSummon || bDead) && fStunPushCool <= 0f)
        {
            if (BattleMgr.GetBattleType() != BattleMgr.BattleType.GuardianDungeon)
                PushFrameForce(fpushforce);

			if (creatureClass == eCreatureClass.boss)
			    fStunPushCool = 10f;
		}
	}

	/// <summary>
	/// Aims 10 units behind the facing direction and moves at most half the force, e.g. force 4
	/// facing right tweens x by -2 over 0.5 s; y and z stay.
	/// </summary>
	protected void PushFrameForce(float fpushforce)
	{
		if (BattleMgr.GetBattleType() == BattleMgr.BattleType.GuardianDungeon)
		{
			return;
		}

		Vector3 pos = trfSelf.position;
		fpushforce *= 0.5f;

		if (bFrontRight)
		{
			pos.x -= 10;
		}
		else
		{
			pos.x += 10;
		}

		Vector3 push = Vector3.MoveTowards(trfSelf.position, pos, fpushforce);
		Vector3 add = push - trfSelf.position;
		add.y = 0f;
		add.z = 0f;
		if (gameObject.activeSelf)
		{
			trfSelf.DOLocalMoveX(transform.position.x + add.x, 0.5f).SetEase(Ease.OutExpo);
		}
	}

    /// <summary>
    /// Only in GuardianDungeon. bivalue over 1000000 is the fraction of the way toward trf, e.g.
    /// 500000 moves halfway.
    /// </summary>
    public void SetPull(BigInteger bivalue, Transform trf)
	{
		if (BattleMgr.GetBattleType() != BattleMgr.BattleType.GuardianDungeon)
			return;

		float fvalue = (int)bivalue / 1000000f;
		Vector3 pos = Vector3.Lerp(trfSelf.position, trf.position, fvalue);
		if (gameObject.activeSelf)
		{
			trfSelf.DOLocalMove(pos, 0.5f).SetEase(Ease.Linear);
		}
	}
	#endregion

	#region protected
	/// <summary>
	/// Empty here; target choice and distance come from overrides.
	/// </summary>
	protected virtual void SearchTarget()
	{
	}

	#endregion

	#region anim event
	/// <summary>
	/// Unknown event names are ignored.
	/// </summary>
	protected void HandleAnimEvent(Spine.TrackEntry trackEntry, Spine.Event e)
	{
		if (e.Data.Name.Equals(EAttackDamage))
			AttackDamage();
		else if (e.Data.Name.Equals(ECheckAttackState))
			CheckAttackState();
		else if (e.Data.Name.Equals(ECheckDamageState))
			CheckDamageState();
		else if (e.Data.Name.Equals(ECheckDieState))
			CheckDieState();
		else if (e.Data.Name.Equals(ESkillEffect))
			SkillEffect();
		else if (e.Data.Name.Equals(ECheckSkillState))
			CheckSkillState();
		else if (e.Data.Name.Equals(ECheckCeremonyState))
			CheckCeremonyState();
		else if (e.Data.Name.Equals(ECheckWarp_outState))
			CheckWarp_outState();
	}
	/// <summary>
	/// Repeating the current state is ignored, except attack and skill, which restart their
	/// animation and timer. Entering die also runs OnDie.
	/// </summary>
	public void ChangeState(eState changestate)
	{
		if (changestate == animState
			&& changestate != eState.attack && changestate != eState.skill)
			return;

		animState = changestate;

		switch (animState)
		{
			case eState.idle:
				anState.SetAnimation(0, "idle", true);
				break;
			case eState.move:
				anState.SetAnimation(0, "move", true);
				break;
			case eState.attack:
				bAttackable = false;
				fAttackTick = 0f;
				anState.SetAnimation(0, "attack", false);
				break;
			case eState.attack2:
				bAttackable = false;
				fAttackTick = 0f;
				anState.SetAnimation(0, "attack2", false);
				break;
			case eState.die:
				anState.SetAnimation(0, "die", false);
				OnDie();
				break;
			case eState.skill:
				bAttackable = false;
				fAttackTick = 0f;
				anState.SetAnimation(0, "attack", false);
				break;
			case eState.ceremony:
				anState.SetAnimation(0, "ceremony", false);
				break;
			case eState.warp_in:
				anState.SetAnimation(0, "warp_in", false);
				break;
			case eState.warp_out:
				anState.SetAnimation(0, "warp_out", false);
				break;
			case eState.rush:
				anState.SetAnimation(0, "rush", false);
				break;
			case eState.damage:
				anState.SetAnimation(0, "damage", false);
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// Skips the same-state check, and does nothing before anState is hooked. Idle also turns the
	/// skeleton back on and resets its scale.
	/// </summary>
	public void ChangeStateForce(eState changestate)
	{
		if (anState == null) return;
		animState = changestate;

		switch (animState)
		{
			case eState.idle:
				anState.SetAnimation(0, "idle", true);

				if (BattleMgr.GetBattleType() == BattleMgr.BattleType.GuardianDungeon)
				{
					skAnim.gameObject.SetActive(true);
					skAnim.transform.localScale = Global.V3_1G;
				}
				else
				{
					skAnim.gameObject.SetActive(true);
					skAnim.transform.localScale = Global.V3_1;
				}

				break;
			case eState.move:
				anState.SetAnimation(0, "move", true);
				break;
			case eState.attack:
				bAttackable = false;
				fAttackTick = 0f;
				anState.SetAnimation(0, "attack", false);
				break;
			case eState.attack2:
				bAttackable = false;
				fAttackTick = 0f;
				anState.SetAnimation(0, "attack2", false);
				break;
			case eState.die:
				anState.SetAnimation(0, "die", false);
				OnDie();
				break;
			case eState.skill:
				bAttackable = false;
				fAttackTick = 0f;
				anState.SetAnimation(0, "attack", false);
				break;
			case eState.ceremony:
				anState.SetAnimation(0, "ceremony", false);
				break;
			case eState.warp_in:
				anState.SetAnimation(0, "warp_in", false);
				break;
			case eState.warp_out:
				anState.SetAnimation(0, "warp_out", false);
				break;
			case eState.rush:
				anState.SetAnimation(0, "rush", false);
				break;
			case eState.damage:
				anState.SetAnimation(0, "damage", false);
				break;
			default:
				break;
		}
	}
	/// <summary>
	/// Attacks play at motionSpeed, e.g. 1.5 for a creature with fSpd 1000000; every other state
	/// plays at normal speed.
	/// </summary>
	public void initAnimTimeScale()
	{
        if (animState == eState.attack || animState == eState.attack2)
            skAnim.timeScale = 1f * motionSpeed;
        else
            skAnim.timeScale = 1f;
    }
	/// <summary>
	/// Each attack ending starts a fresh target search.
	/// </summary>
	public void CheckAttackState()
	{
		SearchTarget();
	}

	public void CheckSkillState()
	{
		SearchTarget();
	}

	/// <summary>
	/// The damage and ceremony animations return to idle; warp_out does too.
	/// </summary>
	public void CheckDamageState()
	{
		ChangeState(eState.idle);
	}

	public void CheckDieState()
	{
	}

	public void CheckCeremonyState()
	{
		ChangeState(eState.idle);
	}

	public void CheckWarp_outState()
	{
		ChangeState(eState.idle);
	}

	/// <summary>
	/// Attack and skill hits do nothing here; subclasses apply them on the animation event.
	/// </summary>
	public virtual void AttackDamage()
	{
	}

	public virtual void SkillEffect()
	{
	}
	#endregion
}
