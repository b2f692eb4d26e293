/*
 * Plays one skill effect as a timed script. A Start* entry point records the side, crit values,
 * damage and target, places the object, activates it and starts PlaySkill. PlaySkill invokes the
 * inspector-configured UnityEvents in skillSequences, each after its delay, and hides the object
 * once fPlayTime has elapsed. Those events call the public methods here: setters that fill shared
 * fields such as fDistance, fTime, fx, fy and iSplit; shot methods that tween the trfShots
 * transforms with DOTween; and damage, debuff and heal methods that forward to BattleMgr for the
 * side in bFriendlySkill. Init must run first, and a setter's event must come before the shot
 * methods that read its field.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Spine.Unity;
using Spine;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Core.PathCore;
using DG.Tweening.Plugins.Options;
using EXPTableEnum;
using Quaternion = UnityEngine.Quaternion;
using Vector3 = UnityEngine.Vector3;

public class IVSkill : MonoBehaviour
{
    /// <summary>
    /// When set, LateUpdate copies trfTrace's position onto this object every frame, after
    /// Update-driven movement has run.
    /// </summary>
    [Space(10)]
    [SerializeField]
    protected bool bTrace               = false;
    /// <summary>
    /// StartSkill switches on this to decide between one target and a range, and between placing
    /// the skill once and following a transform.
    /// </summary>
    [SerializeField]
    protected TorbeLor.eSkillType skillType = TorbeLor.eSkillType.NONE;
    [SerializeField]
    protected bool bPull                = false;
    /// <summary>
    /// Every Send* damage method applies this debuff kind before dealing damage; Pull is handled
    /// only by DebuffBounds.
    /// </summary>
    [Space(10)]
    [SerializeField]
    protected TorbeLor.eSkillDebuff debuff = TorbeLor.eSkillDebuff.None;
    /// <summary>
    /// A value of 0 enables StartFade and makes ThrowToTarget aim at a BattleMgr target. Any other
    /// value makes ThrowToTarget aim at the player position, and the value is passed on to bullets
    /// and RushToEnemy.
    /// </summary>
    [SerializeField]
    protected int useFrom = 1;
    /// <summary>
    /// Stored scaled by 10000; GetRange divides it back, so the default 1000000 reports 100.
    /// </summary>
    [SerializeField]
    protected int iRange                = 1000000;
    /// <summary>
    /// Total length of one run in seconds. PlaySkill waits out whatever the sequence delays leave
    /// of it, and SetSummon gives the summon this value minus 2.
    /// </summary>
    [SerializeField]
    protected float fPlayTime           = 1.0f;
    /// <summary>
    /// Passed to bullets and to the enemy damage calls together with iVibrato.
    /// </summary>
    [SerializeField]
    protected float ShakeStrength       = 0.0f;
    [SerializeField]
    protected int iVibrato      = 10;
    [Space(10)]
    [SerializeField]
    protected Transform trfShotStart;
    [Space(10)]
    [SerializeField]
    protected Transform[] trfShots;
    /// <summary>
    /// Move tweens per shot slot, kept so StopSkill can pause them and ShotTrainDamage can retarget
    /// slot 0; Init sizes it to trfShots.
    /// </summary>
    protected TweenerCore<Vector3, Vector3, VectorOptions>[] twcShots;
    [Space(10)]
    [SerializeField]
    protected SpriteRenderer[] sprShotItems;
    [Space(10)]
    [SerializeField]
    protected Collider[] colliders;
    [SerializeField]
    protected int iMaxShot;
    /// <summary>
    /// Train counter, reset to 0 by the single-target starts. Launching raises it to 1, and each
    /// hit raises it again: with iMaxShot 3 the hits make it 2, 3 and 4, and the stop happens after
    /// the third hit's damage.
    /// </summary>
    protected int iShot;
    [Space(10)]
    [SerializeField]
    protected IVBullet[] bullets;
    [SerializeField]
    protected IVSummon summon;
    [Space(10)]
    [SerializeField]
    protected stSkillSequence[] skillSequences;
    [System.Serializable]
    public struct stSkillSequence
    {
        /// <summary>
        /// Seconds to wait after the previous step before invoking; zero or negative fires
        /// immediately.
        /// </summary>
        public float time;
        public UnityEvent method;
    }


    /// <summary>
    /// Blocks overlapping runs: every Start* returns early while it is set, and PlaySkill's end and
    /// StopSkill clear it.
    /// </summary>
    protected bool bPlaying             = false;
    /// <summary>
    /// True aims damage, debuffs and targeting at enemies and false at friendlies. The heal methods
    /// use the opposite mapping: true heals friendlies.
    /// </summary>
    protected bool bFriendlySkill       = true;
    /// <summary>
    /// Index of the current target in BattleMgr, -1 for none; most shot methods return early when
    /// it is negative.
    /// </summary>
    protected int iTarget               = -1;
    protected Transform trfTrace        = null;
    protected BattleMgr battleMgr;

    protected Transform trfSelf;

    protected SkeletonAnimation[]   skAnims;
    protected ParticleSystem[]      ptcEffects;
    protected AudioSource[]         asEffects;

    /// <summary>
    /// Passed with damage to BattleMgr, the bullets and the summon.
    /// </summary>
    public int idNumber;

    protected Transform trfObject;

    protected float fCrtDam             = 0.0f;
    protected int iCrtRate              = 0;
    protected BigInteger biDmg          = 0;
    protected float fRate               = 0.0f;
    protected float fPierce             = 0.0f;
    protected float fSummonInterval     = 0.3f;

    /// <summary>
    /// Raised only by AddDamCnt and never reset in this class; it is passed to the non-overlapping
    /// damage, per-second damage and push calls.
    /// </summary>
    protected int iDamCnt       = 0;

    /// <summary>
    /// Targets collected by ShotToTargets, consumed and cleared by SendDamageMultiful.
    /// </summary>
    protected List<int>         iTargets;
    /// <summary>
    /// Set by SetDebuff. DecMov and Push divide it by RateMaxBi, while per-second damage and pull
    /// receive it unchanged.
    /// </summary>
    protected BigInteger        biDebuffValue;
    protected float             fDebuffTime;
    protected bool              bfront;
    protected float             fDistance;
    /// <summary>
    /// Tween duration for CrossScreenToTargetDelay, set by SetBulletTime.
    /// </summary>
    protected float             fTime;
    protected float             fDelayTime;
    /// <summary>
    /// Offset from trfShotStart to the point a crossing shot passes through.
    /// </summary>
    protected float             fx              = 0f;
    protected float             fy              = 0f;
    /// <summary>
    /// Branching factor of the chain throw; it is used as a divisor there, so it must be positive
    /// before that runs.
    /// </summary>
    protected int               iSplit          = 0;

    /// <summary>
    /// Landing points of the chain throw: slot 0 is the first throw and later slots are its
    /// children. Its 13 slots cap how many trfShots the chain can use.
    /// </summary>
    private Vector3[] SavePos = new Vector3[13];

    protected void LateUpdate()
    {
        if (bTrace && trfTrace != null)
            trfSelf.position = trfTrace.position;
    }

    /// <summary>
    /// Runs Init with no manager, so only methods that never touch battleMgr can be used
    /// afterwards.
    /// </summary>
    public void InitTest()
    {
        Init(null);
    }

    /// <summary>
    /// Caches everything the other methods index into; until this runs, skAnims, asEffects,
    /// ptcEffects, twcShots and iTargets are null.
    /// </summary>
    public void Init(BattleMgr mgr)
    {
        battleMgr       = mgr;
        trfSelf         = transform;
        // Passing true includes inactive descendants, so animations and sounds on hidden children
        // are still found.
        skAnims         = trfSelf.GetComponentsInChildren<SkeletonAnimation>(true);
        asEffects       = trfSelf.GetComponentsInChildren<AudioSource>(true);
        twcShots        = new TweenerCore<Vector3, Vector3, VectorOptions>[trfShots.Length];

        // Only direct children are searched for particle systems. An empty result makes every
        // Start* set facing through ChangeFront.
        List<ParticleSystem> ptcs = new List<ParticleSystem>();
        int iChildCount = trfSelf.childCount;
        for (int i = 0; i < iChildCount; i++)
        {
            Transform child = trfSelf.GetChild(i);
            if (child == null)
                continue;

            ParticleSystem ptc = child.GetComponent<ParticleSystem>();
            if (ptc == null)
                continue;
            ptcs.Add(ptc);
        }

        iTargets        = new List<int>();
        ptcEffects      = ptcs.ToArray();
    }

    public int GetRange()
    {
        // Integer division truncates, so 15000 gives 1.
        return iRange / 10000;
    }

    public void SetDebuff(BigInteger bivalue, float ftime)
    {
        biDebuffValue = bivalue;
        fDebuffTime = ftime;
    }

    /// <summary>
    /// Looks up a child named trfObject; if there is none, the previously cached trfObject is moved
    /// instead.
    /// </summary>
    public void MoveToShotPos(int ishotNum)
    {
        if (trfSelf.Find("trfObject") != null)
            trfObject = trfSelf.Find("trfObject");
        trfObject.position = trfShots[ishotNum].position;
    }

    /// <summary>
    /// Stacks every shot 4 units above the launch point and shows it, ready for MoveToShotPos or a
    /// tween.
    /// </summary>
    public void SetTransform()
    {
        for (int i = 0; i < trfShots.Length; i++)
        {
            trfShots[i].position = trfShotStart.position + Vector3.up * 4;
            trfShots[i].gameObject.SetActive(true);
        }
    }

    public void SetSplit(int isplit)
    {
        iSplit = isplit;
    }

    public void SetDistance(float fdt)
    {
        fDistance = fdt;
    }

    public void SetBulletTime(float ftime)
    {
        fTime = ftime;
    }

    public void SetDelayTime(float ftime)
    {
        fDelayTime = ftime;
    }

    public void SetX(float x)
    {
        fx = x;
    }

    public void SetY(float y)
    {
        fy = y;
    }

    public void setDistanceRandom()
    {
        // The int overload of Random.Range excludes the maximum, so this yields a whole number
        // from 5 to 11.
        fDistance = Random.Range(5, 12);
    }

    /// <summary>
    /// Needs battleMgr. The stored bfront also drives CrossScreenToTargetDelay and RushToDir, so
    /// this must run before them.
    /// </summary>
    public void setFront()
    {
        bfront = battleMgr.GetIsFront(bFriendlySkill);
        ChangeFront(bfront);
    }

    public void setSummonAttackInterval(float finterval)
    {
        fSummonInterval = finterval;
    }

    /// <summary>
    /// Acts only when useFrom is 0; a positive inum passes true to SkillFade and zero or negative
    /// passes false.
    /// </summary>
    public void StartFade(int inum)
    {
        if (useFrom == 0)
        {
            if (inum > 0)
                battleMgr.SkillFade(true, false);
            else
                battleMgr.SkillFade(false, false);
        }
    }

    /// <summary>
    /// Faces the effect by mirroring X scale rather than rotating it, which also mirrors child
    /// offsets.
    /// </summary>
    private void ChangeFront(bool bFrontRight)
    {
        if (bFrontRight)
        {
            trfSelf.localScale = Global.V3_1;
        }
        else
        {
            trfSelf.localScale = Global.V3_1XRev;
        }
    }

    public bool IsPlaying()
    {
        return bPlaying;
    }

    /// <summary>
    /// Runs the sequence without touching damage, side or target, so those keep whatever defaults
    /// or earlier run left.
    /// </summary>
    public void PlaySkillTest()
    {
        if (bPlaying)
            return;
        bPlaying = true;
        gameObject.SetActive(true);
        StartCoroutine("PlaySkill");
    }

    /// <summary>
    /// Delays add up along the sequence. With times 0.5, 0 and 1.0 and fPlayTime 3, the first event
    /// fires at 0.5 s, the second at the same moment, the third at 1.5 s, and the object hides
    /// after a further 1.5 s.
    /// </summary>
    protected IEnumerator PlaySkill()
    {
        float ftick = 0.0f;
        for (int i = 0; i < skillSequences.Length; i++)
        {
            // A step with no event is skipped along with its delay, so it does not shift later
            // steps.
            if (skillSequences[i].method == null)
                continue;
            if (skillSequences[i].time > 0.0f)
            {
                ftick += skillSequences[i].time;
                yield return YieldInstructionCache.WaitForSeconds(skillSequences[i].time);
            }
            skillSequences[i].method.Invoke();
        }

        // If the delays already exceed fPlayTime, the run ends right after the last event.
        ftick = fPlayTime - ftick;
        if (ftick > 0.0f)
            yield return YieldInstructionCache.WaitForSeconds(ftick);

        iTarget = -1;
        bPlaying = false;
        gameObject.SetActive(false);
    }
    /// <summary>
    /// The string overload of StopCoroutine works here because PlaySkill is always started by name.
    /// Deactivating the object at the end also halts the coroutines started from enumerators, since
    /// Unity stops them on deactivation.
    /// </summary>
    public void StopSkill()
    {
        if (!bPlaying)
            return;
        StopCoroutine("PlaySkill");

        for (int i = 0; i < skAnims.Length; i++)
            skAnims[i].enabled = false;
        for (int i = 0; i < trfShots.Length; i++)
        {
            // Only tweens stored in twcShots are paused here; they are paused rather than killed.
            if (twcShots[i] != null && twcShots[i].IsPlaying())
                twcShots[i].Pause();
            trfShots[i].gameObject.SetActive(false);
        }
        for (int i = 0; i < ptcEffects.Length; i++)
            ptcEffects[i].Stop();
        for (int i = 0; i < asEffects.Length; i++)
            asEffects[i].Stop();

        iTarget = -1;
        bPlaying = false;
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Always plays the clip named "animation" once on track 0 of the chosen skeleton; out-of-range
    /// indexes are ignored.
    /// </summary>
    public void PlayAnimation(int index)
    {
        if (index < 0 || index >= skAnims.Length)
            return;

        skAnims[index].enabled = true;
        skAnims[index].AnimationState.SetAnimation(0, "animation", false);
    }

    /// <summary>
    /// idle and move loop; any other name plays once on skeleton 0.
    /// </summary>
    public void SetAnimation(string name)
    {
        if (skAnims[0] != null)
        {
            skAnims[0].enabled = true;
            if (name == "idle")
                skAnims[0].AnimationState.SetAnimation(0, "idle", true);
            else if (name == "move")
                skAnims[0].AnimationState.SetAnimation(0, "move", true);
            else
                skAnims[0].AnimationState.SetAnimation(0, name, false);
        }
    }

    public void PlaySound(int index)
    {
        if (index < 0 || index >= asEffects.Length)
            return;
        if (SoundMgr.EfcOn)
        {
            asEffects[index].Play();
        }
    }

    /// <summary>
    /// Picks an index from istartindex up to the last source, since the int overload excludes the
    /// maximum.
    /// </summary>
    public void PlaySoundRandom(int istartindex)
    {
        if (SoundMgr.EfcOn)
        {
            var num = Random.Range(istartindex, asEffects.Length);
            asEffects[num].Play();
        }
    }

    /// <summary>
    /// The four shake helpers differ only in duration: 0.1, 0.3, 0.5 and 1.0 seconds, each with
    /// vibrato 100.
    /// </summary>
    public void ShakeCamera1(float fstrength)
    {
        IVCameraController.SShakeCamera(0.1f, fstrength, 100);
    }

    public void ShakeCamera3(float fstrength)
    {
        IVCameraController.SShakeCamera(0.3f, fstrength, 100);
    }

    public void ShakeCamera5(float fstrength)
    {
        IVCameraController.SShakeCamera(0.5f, fstrength, 100);
    }

    public void ShakeCamera10(float fstrength)
    {
        IVCameraController.SShakeCamera(1.0f, fstrength, 100);
    }

    /// <summary>
    /// Copies the values a Start* call stored, so its event must come after the run has started.
    /// </summary>
    public void SetBullet()
    {
        if (bullets.Length != 0)
        {
            for (int i = 0; i < bullets.Length; i++)
            {
                bullets[i].SetStatus(battleMgr, biDmg, fCrtDam, iCrtRate, idNumber, iDamCnt, ShakeStrength, iVibrato, useFrom);
            }
        }
    }

    /// <summary>
    /// Aims at the target but travels exactly fDistance along that direction. From (0,0) toward
    /// (3,4) with fDistance 10 it flies to (6,8).
    /// </summary>
    public void ShotToFront(float ftime)
    {
        if (iTarget<0 || twcShots.Length<1)
            return;
        Vector3 v3targetpos = battleMgr.GetTargetPos(bFriendlySkill, iTarget);
        Vector3 dir = (v3targetpos - trfShotStart.position).normalized;
        v3targetpos = trfShotStart.position + dir * fDistance;
        trfShots[0].position = trfShotStart.position;
        trfShots[0].right = dir;
        trfShots[0].gameObject.SetActive(true);
        twcShots[0] = trfShots[0].DOMove(v3targetpos, ftime, false).SetEase(Ease.Linear).SetAutoKill(true);
    }

    /// <summary>
    /// Spreads the shots evenly around a circle, each launched 0.02 s after the previous. With 4
    /// shots the angles are 0, -90, -180 and -270 degrees.
    /// </summary>
    IEnumerator ShotToAngle(float ftime)
    {
        float sum = 0.0f;
        float addAngle = 360.0f / trfShots.Length;
        Vector3 dir = Vector3.left;
        for (int i = 0;i<trfShots.Length;i++)
        {
            trfShots[i].position = trfShotStart.position;
            trfShots[i].gameObject.SetActive(true);
            Vector3 direction = Quaternion.Euler(0, 0, sum) * dir; // 왼쪽(-x)을 기준으로 시계방향.
            twcShots[i] 
                = trfShots[i].DOMove(trfShotStart.position + direction * fDistance, ftime, false).SetEase(Ease.Linear).SetAutoKill(true);
            trfShots[i].rotation = Quaternion.Euler(0, 0, sum);
            yield return YieldInstructionCache.WaitForSeconds(0.02f);
            sum -= addAngle;
        }
    }

    /// <summary>
    /// Hides every shot first so the ones still waiting in the stagger are not visible at the
    /// launch point.
    /// </summary>
    public void ShotToAngleDelay(float ftime)
    {
        for (int i = 0; i < trfShots.Length; i++)
        {
            trfShots[i].gameObject.SetActive(false);
        }
        StartCoroutine(ShotToAngle(ftime));
    }

    /// <summary>
    /// The arc height is 0.3 times the distance to the BattleMgr target even when aiming at the
    /// player, so a distance of 10 gives a height of 3. The spin lasts 1 s to a random 120 to 359
    /// degrees.
    /// </summary>
    public void ThrowToTarget(float ftime)
    {
        trfShots[0].position = trfShotStart.position;
        Vector3 v3targetpos;
        if (useFrom == 0)
            v3targetpos = battleMgr.GetTargetPos(true, battleMgr.GetTargetIndex(true, null));
        else
            v3targetpos = battleMgr.GetPlayerPos();
        float fjumppower = Vector3.Distance(trfShotStart.position, battleMgr.GetTargetPos(true, battleMgr.GetTargetIndex(true, null)));
        trfShots[0].rotation = Quaternion.identity;
        trfShots[0].DOJump(v3targetpos, fjumppower * 0.3f, 1, ftime, false).SetEase(Ease.OutCubic);
        trfShots[0].DORotate(new Vector3(0, 0, Random.Range(120, 360)), 1, RotateMode.Fast);
    }

    /// <summary>
    /// Fixed arc height of 4; left or right depends on which side BattleMgr reports as front.
    /// </summary>
    public void ThrowToFront(float ftime)
    {
        trfShots[0].position = trfShotStart.position;
        Vector3 v3targetpos;
        if (battleMgr.GetIsFront(bFriendlySkill))
            v3targetpos = trfShotStart.position + Vector3.right * fDistance;
        else
            v3targetpos = trfShotStart.position + Vector3.left * fDistance;
        trfShots[0].DOJump(v3targetpos, 4f, 1, ftime, false);
    }

    public void ThrowToRandom(float ftime)
    {
        StartCoroutine(ThrowToRandomDelay(ftime));
    }

    /// <summary>
    /// Each shot lands at a random point 8 to 14 units away, 0.1 s after the previous launch.
    /// insideUnitSphere also has a z component, so the depth may change.
    /// </summary>
    public IEnumerator ThrowToRandomDelay(float ftime)
    {
        for (int i = 0; i < trfShots.Length; i++)
        {
            trfShots[i].position = trfShotStart.position;
            Vector3 v3endpos = trfShots[i].position + Random.insideUnitSphere * Random.Range(8, 15);
            trfShots[i].rotation = Quaternion.identity;
            trfShots[i].DOJump(v3endpos, 4f, 1, ftime, false);
            trfShots[i].DORotate(new Vector3(0, 0, Random.Range(120, 360)), 1, RotateMode.Fast);
            yield return YieldInstructionCache.WaitForSeconds(0.1f);
        }
    }

    /// <summary>
    /// Shows only the first item and throws it at a BattleMgr target in 0.5 s; the repeat coroutine
    /// then branches from where it lands.
    /// </summary>
    public void ThrowToRandomChain(float ftime)
    {
        for(int i = 1; i<sprShotItems.Length;i++)
        {
            sprShotItems[i].enabled = false;
        }
        trfShots[0].position = trfShotStart.position;
        SavePos[0] = battleMgr.GetTargetPos(true, battleMgr.GetTargetIndex(true, null));
        trfShots[0].rotation = Quaternion.identity;
        trfShots[0].DOJump(SavePos[0], 2f, 1, 0.5f, false);
        trfShots[0].DORotate(new Vector3(0, 0, Random.Range(120, 360)), 1, RotateMode.Fast);
        StartCoroutine(ThrowToRandomChainRepeat(1, ftime));
    }

    /// <summary>
    /// Shot i starts where shot (i-1)/iSplit landed, building a tree. With iSplit 2, shots 1 and 2
    /// start from slot 0, 3 and 4 from slot 1, and 5 and 6 from slot 2. Each generation moves in
    /// half of ftime.
    /// </summary>
    public IEnumerator ThrowToRandomChainRepeat(int icnt, float ftime)
    {
        // Matches the 0.5 s flight of the first throw, so children start from where it lands.
        yield return new WaitForSeconds(0.5f);
        ftime *= 0.5f;
        int saveCnt = 0;
        int splitNum = 2;
        int throwCnt = iSplit;
        for (int i = icnt; i< trfShots.Length; i++)
        {
            sprShotItems[i].enabled = true;
            trfShots[i].position = SavePos[(i - 1) / iSplit];
            // The spread shrinks with each generation. splitNum 2 gives Random.Range(8, 9), which
            // is always 8, and splitNum 3 gives Random.Range(6, 6), which returns 6.
            SavePos[i] = trfShots[i].position + Random.insideUnitSphere * Random.Range(12 / splitNum + 2 , 14 / splitNum + 2);
            trfShots[i].rotation = Quaternion.identity;
            trfShots[i].DOMove(SavePos[i], ftime, false);
            trfShots[i].DORotate(new Vector3(0, 0, Random.Range(120, 360)), 1, RotateMode.Fast);
            // With iSplit 2, the first wait comes after shot 2. It hides renderers 0 and 1, and
            // throwCnt becomes 2 + 2*2 = 6, so the next wait comes after shot 6.
            if (i >= throwCnt)
            {
                yield return new WaitForSeconds(ftime);
                for (int j = 0; j < throwCnt; j++)
                {
                    sprShotItems[j].enabled = false;
                }
                throwCnt = iSplit + throwCnt * iSplit;
                splitNum++;
            }
            saveCnt++;
        }
    }

    /// <summary>
    /// Travels fDistance straight along X toward the side BattleMgr reports as front, ignoring any
    /// target.
    /// </summary>
    public void ShotToFrontHorizon(float ftime)
    {
        Vector3 v3targetpos;
        if (battleMgr.GetIsFront(bFriendlySkill))
            v3targetpos = trfShotStart.position + Vector3.right * fDistance;
        else
            v3targetpos = trfShotStart.position + Vector3.left * fDistance;
        trfShots[0].position = trfShotStart.position;
        trfShots[0].gameObject.SetActive(true);
        twcShots[0] = trfShots[0].DOMove(v3targetpos, ftime, false).SetEase(Ease.Linear).SetAutoKill(true);
    }

    /// <summary>
    /// Passes horizontally through trfShotStart + (fx, fy), starting fDistance behind it and ending
    /// fDistance ahead. With fDistance 10, fx 2 and bfront true, it runs from start.x - 8 to
    /// start.x + 12 over fTime. The shot sits visible at its start during the delay.
    /// </summary>
    IEnumerator CrossScreenToTargetDelay(int icol, float fdelay)
    {
        Vector3 v3targetpos = trfShotStart.position + new Vector3(fx, fy, 0f);
        Vector3 v3startpos, v3endpos;
        if (bfront)
        {
            v3startpos = v3targetpos + Vector3.left * fDistance;
            v3endpos = v3targetpos + Vector3.right * fDistance;
        }
        else
        {
            v3startpos = v3targetpos + Vector3.right * fDistance;
            v3endpos = v3targetpos + Vector3.left * fDistance;
        }
        trfShots[icol].position = v3startpos;
        trfShots[icol].gameObject.SetActive(true);
        yield return new WaitForSeconds(fdelay);
        twcShots[icol] = trfShots[icol].DOMove(v3endpos, fTime, false).SetEase(Ease.Linear).SetAutoKill(true);
    }

    /// <summary>
    /// Requires a non-negative iTarget even though the target's position is not used; the delay
    /// comes from SetDelayTime.
    /// </summary>
    public void CrossScreenToTarget(int icol)
    {
        if (iTarget < 0 || twcShots.Length < 1)
            return;
        StartCoroutine(CrossScreenToTargetDelay(icol, fDelayTime));
    }

    /// <summary>
    /// Asks BattleMgr for a target passing the current one; a negative result cancels the shot. The
    /// angle is measured from the launch point, so a target 5 units straight up gives 90 degrees.
    /// </summary>
    public void ShotToTarget(float ftime)
    {
        iTarget = battleMgr.GetTargetIndexExcept(bFriendlySkill, iTarget);
        if (iTarget < 0 || twcShots.Length < 1)
            return;
        Vector3 v3targetpos = battleMgr.GetTargetPos(bFriendlySkill, iTarget);
        trfShots[0].position = trfShotStart.position;
        trfShots[0].gameObject.SetActive(true);
        twcShots[0] = trfShots[0].DOMove(v3targetpos, ftime, false).SetEase(Ease.OutQuint).SetAutoKill(true);
        
        float angle = Mathf.Atan2(v3targetpos.y - trfShots[0].position.y, v3targetpos.x - trfShots[0].position.x) * Mathf.Rad2Deg;
        trfShots[0].rotation = Quaternion.AngleAxis(angle, Vector3.forward);
    }

    /// <summary>
    /// Requests up to one target per tween slot, passing the current target. A negative entry hides
    /// that slot's shot, and valid entries are queued in iTargets for SendDamageMultiful.
    /// </summary>
    public void ShotToTargets(float ftime)
    {
        iTarget = battleMgr.GetTargetIndexExcept(bFriendlySkill, iTarget);
        int[] iexcepttargets;
        Vector3[] v3targetposes;
        if (bFriendlySkill)
        {
            iexcepttargets = battleMgr.GetEnemyIndexes(twcShots.Length, iTarget);
            v3targetposes = battleMgr.GetEnemyPoses(iexcepttargets);
        }
        else
        {
            iexcepttargets = battleMgr.GetFriendlyIndexes(twcShots.Length, iTarget);
            v3targetposes = battleMgr.GetFriendlyPoses(iexcepttargets);
        }
        for (int i = 0; i < iexcepttargets.Length; i++)
        {
            if(iexcepttargets[i]<0)
            {
                trfShots[i].gameObject.SetActive(false);
                continue;
            }
            iTargets.Add(iexcepttargets[i]);
            trfShots[i].position = trfShotStart.position;
            trfShots[i].gameObject.SetActive(true);
            twcShots[i] = trfShots[i].DOMove(v3targetposes[i], ftime, false).SetEase(Ease.Linear).SetAutoKill(true);
        }
    }

    /// <summary>
    /// SetAutoKill(false) keeps the tween alive after it completes, so ShotTrainDamage can retarget
    /// and restart it for each hop.
    /// </summary>
    public void ShotToTargetTrain(float ftime)
    {
        if (iTarget < 0 || twcShots.Length < 1)
            return;
        iShot++;
        trfShotStart.position = battleMgr.GetPlayerPos();
        Vector3 v3targetpos = battleMgr.GetTargetPos(bFriendlySkill, iTarget);
        trfShots[0].position = trfShotStart.position;
        trfShots[0].gameObject.SetActive(true);
        twcShots[0] = trfShots[0].DOMove(v3targetpos, ftime, false).SetEase(Ease.Linear).SetAutoKill(false).OnComplete(ShotTrainDamage);
    }

    /// <summary>
    /// After hitting, the train picks another target relative to the shot's current position. It
    /// stops the whole skill when none is found or the next one is more than 12 units away.
    /// ChangeValues with -1 keeps the original duration.
    /// </summary>
    protected void ShotTrainDamage()
    {
        SendDamageSingle();
        iShot++;
        if (iShot > iMaxShot)
        {
            twcShots[0].Kill();
            return;
        }
        iTarget = battleMgr.GetTargetIndexExceptObj(trfShots[0].position, bFriendlySkill, iTarget);
        var fdistance = BattleMgr.SCalcDistance(trfShots[0].position,battleMgr.GetTargetPos(true, iTarget));
        if(iTarget < 0 || fdistance > 12)
        {
            twcShots[0].Kill();
            StopSkill();
            return;
        }
        Vector3 v3targetpos = battleMgr.GetTargetPos(bFriendlySkill, iTarget);
        twcShots[0].ChangeValues(trfShots[0].position, v3targetpos, -1);
        twcShots[0].Restart();
    }

    /// <summary>
    /// Picks a target inside the first collider's bounds and faces it by mirroring scale. If the
    /// target is missing or dead it returns; otherwise it plays attack at triple speed and deals
    /// single damage.
    /// </summary>
    void ShotToBounds()
    {
        iTarget = battleMgr.GetTargetPosInBounds(bFriendlySkill, colliders[0].bounds);
        if (trfSelf.position.x > battleMgr.GetTargetPos(true, iTarget).x)
            trfSelf.localScale = Global.V3_1XRev;
        else
            trfSelf.localScale = Global.V3_1;
        
        if (battleMgr.GetTarget(true,iTarget)==null || battleMgr.GetTarget(true, iTarget).GetDie())
            return;
        
        if(iTarget < 0)
        {
            skAnims[0].timeScale = 1.0f;
            if (skAnims[0].AnimationName != "idle")
            {
                SetAnimation("idle");
                return;
            }
        }
        skAnims[0].timeScale = 3.0f;
        SetAnimation("attack");
        SendDamageSingle();
    }

    /// <summary>
    /// Calls ShotToBounds every 0.2 s until ftime has passed, capped at 100 calls, so at most 20
    /// seconds of attacks.
    /// </summary>
    public IEnumerator ShotToBoundsContinue(float ftime)
    {
        int icount = 0;
        float itick = 0f;
        while (icount < 100 && itick < ftime)
        {
            ShotToBounds();
            ++icount;
            yield return new WaitForSeconds(0.2f);
            itick += 0.2f;
            if (itick >= ftime || icount >= 100)
                StopCoroutine("ShotToBoundsContinue");
        }
    }

    public void corShotToBoundsContinue(float ftime)
    {
        StartCoroutine(ShotToBoundsContinue(ftime));
    }
    /// <summary>
    /// The summon starts at the player position and lives fPlayTime minus 2 seconds, attacking at
    /// fSummonInterval.
    /// </summary>
    public void SetSummon()
    {
        summon.SetStatus(biDmg, fCrtDam, iCrtRate, fPlayTime - 2f, battleMgr.GetPlayerPos(), idNumber, fSummonInterval);
    }


    /// <summary>
    /// The debuff is applied before damage, so effects such as push or stun land first. The
    /// friendly branch's call takes no target.
    /// </summary>
    public void SendDamageAll()
    {
        DebuffAll(debuff);
        if (bFriendlySkill)
        {
            battleMgr.DamageToEnemyAll(biDmg, fCrtDam, iCrtRate);
        }
        else
        {
            battleMgr.DamageToFriendly(biDmg, fCrtDam, iCrtRate);
        }
    }

    public void SendDamageSingle()
    {
        DebuffSingle(debuff);
        if (bFriendlySkill)
        {
            battleMgr.DamageToEnemy(iTarget, biDmg, fCrtDam, iCrtRate, ShakeStrength, iVibrato, idNumber);
        }
        else
        {
            battleMgr.DamageToFriendly(biDmg, fCrtDam, iCrtRate);
        }
    }

    /// <summary>
    /// Damages every target queued by ShotToTargets with zero shake and vibrato 10, then clears the
    /// queue; an empty queue does nothing.
    /// </summary>
    public void SendDamageMultiful()
    {
        for(int i = 0; i < iTargets.Count; i++)
        {
            DebuffSingle(debuff);
            if (bFriendlySkill)
            {
                battleMgr.DamageToEnemy(iTargets[i], biDmg, fCrtDam, iCrtRate, 0, 10, idNumber);
            }
            else
            {
                battleMgr.DamageToFriendly(biDmg, fCrtDam, iCrtRate);
            }
        }
        iTargets.Clear();
    }

    /// <summary>
    /// Passes -1 where the non-overlapping variants pass iDamCnt.
    /// </summary>
    public void SendDamageBounds(int boundindex)
    {
        if (boundindex >= colliders.Length)
            return;
        DebuffBounds(debuff, boundindex);
        if (bFriendlySkill)
        {
            battleMgr.DamageToEnemy(colliders[boundindex].bounds, biDmg, fCrtDam, iCrtRate, idNumber, -1, ShakeStrength, iVibrato);
        }
        else
        {
            battleMgr.DamageToFriendly(colliders[boundindex].bounds, biDmg, fCrtDam, iCrtRate, -1);
        }
    }

    /// <summary>
    /// Same as SendDamageBounds, but fDistance is also passed to the Dt calls.
    /// </summary>
    public void SendDamageBoundsDt(int boundindex)
    {
        if (boundindex >= colliders.Length)
            return;
        DebuffBounds(debuff, boundindex);
        if (bFriendlySkill)
        {
            battleMgr.DamageToEnemyDt(colliders[boundindex].bounds, biDmg, fCrtDam, iCrtRate, idNumber, -1, ShakeStrength, iVibrato, fDistance);
        }
        else
        {
            battleMgr.DamageToFreiendlyDt(colliders[boundindex].bounds, biDmg, fCrtDam, iCrtRate, -1, fDistance);
        }

    }

    public void CorSendDamageBoundsContinue(float ftime)
    {
        StartCoroutine(SendDamageBoundsContinue(ftime));
    }

    /// <summary>
    /// Damages whatever is inside the first collider every 0.2 s while the accumulated time stays
    /// below ftime.
    /// </summary>
    IEnumerator SendDamageBoundsContinue(float ftime)
    {
        float itick = 0f;
        while (ftime > itick)
        {
            DebuffBounds(debuff, 0);
            if (bFriendlySkill)
            {
                battleMgr.DamageToEnemy(colliders[0].bounds, biDmg, fCrtDam, iCrtRate, idNumber, -1, ShakeStrength, iVibrato);
            }
            else
            {
                battleMgr.DamageToFriendly(colliders[0].bounds, biDmg, fCrtDam, iCrtRate, -1);
            }
            yield return YieldInstructionCache.WaitForSeconds(0.2f);
            itick += 0.2f;
        }
    }

    public void corSendDamageBoundsContinueNOL(float ftime)
    {
        StartCoroutine(SendDamageBoundsContinueNOL(ftime));
    }

    /// <summary>
    /// Like SendDamageBoundsContinue, but ticks every 0.1 s and passes iDamCnt instead of -1.
    /// </summary>
    IEnumerator SendDamageBoundsContinueNOL(float ftime)
    {
        float itick = 0f;
        while (ftime > itick)
        {
            DebuffBounds(debuff, 0);
            if (bFriendlySkill)
            {
                battleMgr.DamageToEnemy(colliders[0].bounds, biDmg, fCrtDam, iCrtRate, idNumber, iDamCnt, ShakeStrength, iVibrato);
            }
            else
            {
                battleMgr.DamageToFriendly(colliders[0].bounds, biDmg, fCrtDam, iCrtRate, iDamCnt);
            }
            yield return YieldInstructionCache.WaitForSeconds(0.1f);
            itick += 0.1f;
        }
    }

    /// <summary>
    /// Passes iDamCnt; AddDamCnt changes the value later calls send.
    /// </summary>
    public void SendDamageBoundsNonOverLapping(int boundindex)
    {
        if (boundindex >= colliders.Length)
            return;
        DebuffBounds(debuff, 0);
        if (bFriendlySkill)
        {
            battleMgr.DamageToEnemy(colliders[boundindex].bounds, biDmg, fCrtDam, iCrtRate, idNumber, iDamCnt, ShakeStrength, iVibrato);
        }
        else
        {
            battleMgr.DamageToFriendly(colliders[boundindex].bounds, biDmg, fCrtDam, iCrtRate, iDamCnt);
        }
    }

    public void AddDamCnt()
    {
        iDamCnt++;
    }

    /// <summary>
    /// useFrom 0 uses the one-argument overload; other values are passed through.
    /// </summary>
    public void RushToEnemy(float fdt)
    {
        if (useFrom == 0)
            battleMgr.RushToEnemy(fdt);
        else
            battleMgr.RushToEnemy(fdt, useFrom);
    }

    /// <summary>
    /// Uses fDistance and bfront, so SetDistance and setFront must already have run.
    /// </summary>
    public void RushToDir(int dir)
    {
        battleMgr.RushToDir(dir, fDistance, bfront);
    }

    /// <summary>
    /// Pull has no case here or in DebuffAll, so it has effect only through the bounds-based calls.
    /// </summary>
    public void DebuffSingle(TorbeLor.eSkillDebuff eDebuff)
    {
        switch(eDebuff)
        {
            case TorbeLor.eSkillDebuff.None:
                break;
            case TorbeLor.eSkillDebuff.Stun:
                DebuffStunSingle();
                break;
            case TorbeLor.eSkillDebuff.DecMove:
                DebuffDecMovSingle();
                break;
            case TorbeLor.eSkillDebuff.Push:
                DebuffPushSingle();
                break;
            case TorbeLor.eSkillDebuff.DamageSec:
                DebuffDamageSecSingle();
                break;
        }
    }

    public void DebuffBounds(TorbeLor.eSkillDebuff eDebuff, int boundsIndex)
    {
        switch (eDebuff)
        {
            case TorbeLor.eSkillDebuff.None:
                break;
            case TorbeLor.eSkillDebuff.Stun:
                DebuffStunBounds(boundsIndex);
                break;
            case TorbeLor.eSkillDebuff.DecMove:
                DebuffDecMovBounds(boundsIndex);
                break;
            case TorbeLor.eSkillDebuff.Push:
                DebuffPushBounds(boundsIndex);
                break;
            case TorbeLor.eSkillDebuff.DamageSec:
                DebuffDamageSecBounds(boundsIndex);
                break;
            case TorbeLor.eSkillDebuff.Pull:
                DebuffPushPullBounds(boundsIndex);
                break;
        }
    }

    public void DebuffAll(TorbeLor.eSkillDebuff eDebuff)
    {
        switch (eDebuff)
        {
            case TorbeLor.eSkillDebuff.None:
                break;
            case TorbeLor.eSkillDebuff.Stun:
                DebuffStunAll();
                break;
            case TorbeLor.eSkillDebuff.DecMove:
                DebuffDecMovAll();
                break;
            case TorbeLor.eSkillDebuff.Push:
                DebuffPushAll();
                break;
            case TorbeLor.eSkillDebuff.DamageSec:
                DebuffDamageSecAll();
                break;
        }
    }

    /// <summary>
    /// BigInteger.Divide is integer division, so the result is truncated before the float cast; any
    /// value below RateMaxBi becomes 0.
    /// </summary>
    public void DebuffDecMovAll()
    {
        float fdecpercent = (float)BigInteger.Divide(biDebuffValue, TorbeLor.dConst.RateMaxBi);
        if (bFriendlySkill)
        {
            battleMgr.DecMovToEnemyAll(fDebuffTime, fdecpercent);
        }
        else
        {
            battleMgr.DecMovToFriendlyAll(fDebuffTime, fdecpercent);
        }
    }

    public void DebuffDecMovSingle()
    {
        float fdecpercent = (float)BigInteger.Divide(biDebuffValue, TorbeLor.dConst.RateMaxBi);
        if (bFriendlySkill)
        {
            battleMgr.DecMovToEnemy(iTarget, fDebuffTime, fdecpercent);
        }
        else
        {
            battleMgr.DecMovToFriendly(fDebuffTime, fdecpercent);
        }
    }

    public void DebuffDecMovBounds(int boundindex)
    {
        if (boundindex >= colliders.Length)
            return;
        float fdecpercent = (float)BigInteger.Divide(biDebuffValue, TorbeLor.dConst.RateMaxBi);
        if (bFriendlySkill)
        {
            battleMgr.DecMovToEnemy(colliders[boundindex].bounds, fDebuffTime, fdecpercent);
        }
        else
        {
            battleMgr.DecMovToFriendly(colliders[boundindex].bounds, fDebuffTime, fdecpercent);
        }
    }

    /// <summary>
    /// Per-second damage receives the raw debuff value plus the crit values, unlike DecMov and
    /// Push, which convert it to a fraction.
    /// </summary>
    public void DebuffDamageSecAll()
    {
        if (bFriendlySkill)
        {
            battleMgr.DamageSecToEnemyAll(fDebuffTime, biDebuffValue, fCrtDam, iCrtRate, idNumber);
        }
        else
        {
            battleMgr.DamageSecToFriendlyAll(fDebuffTime, biDebuffValue, fCrtDam, iCrtRate);
        }
    }

    public void DebuffDamageSecSingle()
    {
        if (bFriendlySkill)
        {
            battleMgr.DamageSecToEnemy(iTarget, fDebuffTime, biDebuffValue, fCrtDam, iCrtRate, idNumber);
        }
        else
        {
            battleMgr.DamageSecToFriendly(fDebuffTime, biDebuffValue, fCrtDam, iCrtRate);
        }
    }

    public void DebuffDamageSecBounds(int boundindex)
    {
        if (boundindex >= colliders.Length)
            return;
        if (bFriendlySkill)
        {
            battleMgr.DamageSecToEnemy(colliders[boundindex].bounds, fDebuffTime, biDebuffValue, fCrtDam, iCrtRate, iDamCnt, idNumber);
        }
        else
        {
            battleMgr.DamageSecToFriendly(colliders[boundindex].bounds, fDebuffTime, biDebuffValue, fCrtDam, iCrtRate, iDamCnt);
        }
    }

    public void DebuffStunAll()
    {
        if (bFriendlySkill)
        {
            battleMgr.StunToEnemyAll(fDebuffTime);
        }
        else
        {
            battleMgr.StunToFriendlyAll(fDebuffTime);
        }
    }

    public void DebuffStunSingle()
    {
        if (bFriendlySkill)
        {
            battleMgr.StunToEnemy(iTarget, fDebuffTime);
        }
        else
        {
            battleMgr.StunToFriendly(fDebuffTime);
        }
    }

    public void DebuffStunBounds(int boundindex)
    {
        if (boundindex >= colliders.Length)
            return;
        if (bFriendlySkill)
        {
            battleMgr.StunToEnemy(colliders[boundindex].bounds, fDebuffTime);
        }
        else
        {
            battleMgr.StunToFriendly(colliders[boundindex].bounds, fDebuffTime);
        }
    }

    /// <summary>
    /// Same truncating division as DebuffDecMovAll.
    /// </summary>
    public void DebuffPushAll()
    {
        float fdecpercent = (float)BigInteger.Divide(biDebuffValue, TorbeLor.dConst.RateMaxBi);
        if (bFriendlySkill)
        {
            battleMgr.PushToEnemyAll(fdecpercent);
        }
        else
        {
            battleMgr.PushToFriendlyAll(fdecpercent);
        }
    }

    public void DebuffPushSingle()
    {
        float fdecpercent = (float)BigInteger.Divide(biDebuffValue, TorbeLor.dConst.RateMaxBi);
        if (bFriendlySkill)
        {
            battleMgr.PushToEnemy(iTarget, fdecpercent, iDamCnt);
        }
        else
        {
            battleMgr.PushToFriendly(fdecpercent, iDamCnt);
        }
    }

    public void DebuffPushBounds(int boundindex)
    {
        if (boundindex >= colliders.Length)
            return;
        float fdecpercent = (float)BigInteger.Divide(biDebuffValue, TorbeLor.dConst.RateMaxBi);
        if (bFriendlySkill)
        {
            battleMgr.PushToEnemy(colliders[boundindex].bounds, fdecpercent, iDamCnt);
        }
        else
        {
            battleMgr.PushToFriendly(colliders[boundindex].bounds, fdecpercent, iDamCnt);
        }
    }

    /// <summary>
    /// Pulls toward trfShots[boundindex], so trfShots needs at least as many entries as any
    /// collider index used with Pull.
    /// </summary>
    public void DebuffPushPullBounds(int boundindex)
    {
        if (boundindex >= colliders.Length)
            return;
        if (bFriendlySkill)
        {
            battleMgr.PullToEnemy(colliders[boundindex].bounds, biDebuffValue, trfShots[boundindex]);
        }
        else
        {
            battleMgr.PullToFriendly(colliders[boundindex].bounds, biDebuffValue, trfShots[boundindex]);
        }
    }

    /// <summary>
    /// Heals use the opposite mapping to damage: a friendly skill heals friendlies and an enemy
    /// skill heals all enemies, by fRate.
    /// </summary>
    public void SendHealAll()
    {
        if (bFriendlySkill)
        {
            battleMgr.HealToFriendly(fRate);
        }
        else
        {
            battleMgr.HealToEnemyAll(fRate);
        }
    }

    public void SendHealSingle()
    {
        if (bFriendlySkill)
        {
            battleMgr.HealToFriendly(fRate);
        }
        else
        {
            battleMgr.HealToEnemy(iTarget, fRate);
        }
    }

    public void SendHealRange(int boundindex)
    {
        if (boundindex >= colliders.Length)
            return;
        if (bFriendlySkill)
        {
            battleMgr.HealToFriendly(colliders[boundindex].bounds, fRate);
        }
        else
        {
            battleMgr.HealToEnemy(colliders[boundindex].bounds, fRate);
        }
    }

    /// <summary>
    /// The skill type selects the start variant. The At variants copy a position once; the Trace
    /// variants also store the transform for LateUpdate to follow. Any type not listed, such as
    /// NONE, starts nothing.
    /// </summary>
    public void StartSkill(bool bfriendskill, float fcrtdam, int icrtrate, BigInteger biDmg, Transform trfuse, Transform trftarget, int itarget, bool bright)
    {
        switch (skillType)
        {
            case TorbeLor.eSkillType.RangeValueAtUse:
                StartSkillRange(bfriendskill, trfuse.position, fcrtdam, icrtrate, biDmg, bright);
                break;
            case TorbeLor.eSkillType.RangeValueAtTarget:
                StartSkillRange(bfriendskill, trftarget.position, fcrtdam, icrtrate, biDmg, bright);
                break;
            case TorbeLor.eSkillType.RangeValueTraceUse:
                StartSkillRangeTrace(bfriendskill, trfuse, fcrtdam, icrtrate, biDmg, bright);
                break;
            case TorbeLor.eSkillType.RangeValueTraceTarget:
                StartSkillRangeTrace(bfriendskill, trftarget, fcrtdam, icrtrate, biDmg, bright);
                break;
            case TorbeLor.eSkillType.OneValueAtUse:
                StartSkillTarget(bfriendskill, trfuse.position, fcrtdam, icrtrate, biDmg, bright, itarget);
                break;
            case TorbeLor.eSkillType.OneValueAtTarget:
                StartSkillTarget(bfriendskill, trftarget.position, fcrtdam, icrtrate, biDmg, bright, itarget);
                break;
            case TorbeLor.eSkillType.OneValueTraceUse:
                StartSkillTargetTrace(bfriendskill, trfuse, fcrtdam, icrtrate, biDmg, bright, itarget);
                break;
            case TorbeLor.eSkillType.OneValueTraceTarget:
                StartSkillTargetTrace(bfriendskill, trftarget, fcrtdam, icrtrate, biDmg, bright, itarget);
                break;
        }
    }

    /// <summary>
    /// Returns while a run is active; otherwise it stores the run's values, resets the train
    /// counter and starts PlaySkill by name so StopSkill can stop it.
    /// </summary>
    protected void StartSkillTarget(bool bfriendskill, Vector3 v3pos, float fcrtdam, int icrtrate, BigInteger bidmg, bool bright, int itarget)
    {
        if (bPlaying)
            return;
        bPlaying = true;
        bFriendlySkill = bfriendskill;
        fCrtDam = fcrtdam;
        iCrtRate = icrtrate;
        biDmg = bidmg;
        iTarget = itarget;
        iShot = 0;
        trfSelf.position = v3pos;
        // Facing is applied only to skills without particle children, leaving particle-based
        // skills at their current scale.
        if (ptcEffects.Length == 0)
            ChangeFront(bright);
        gameObject.SetActive(true);
        StartCoroutine("PlaySkill");
    }
        
    /// <summary>
    /// Same as StartSkillTarget, but also records trftrace so LateUpdate can follow it when bTrace
    /// is set.
    /// </summary>
    protected void StartSkillTargetTrace(bool bfriendskill, Transform trftrace, float fcrtdam, int icrtrate, BigInteger bidmg, bool bright, int itarget)
    {
        if (bPlaying)
            return;
        trfTrace = trftrace;
        bPlaying = true;
        bFriendlySkill = bfriendskill;
        fCrtDam = fcrtdam;
        iCrtRate = icrtrate;
        biDmg = bidmg;
        iTarget = itarget;
        iShot = 0;
        trfSelf.position = trftrace.position;
        if (ptcEffects.Length == 0)
            ChangeFront(bright);
        gameObject.SetActive(true);
        StartCoroutine("PlaySkill");
    }

    /// <summary>
    /// The range start leaves iTarget and iShot as they are, so single-target shot methods see the
    /// value the previous run left, normally -1.
    /// </summary>
    protected void StartSkillRange(bool bfriendskill, Vector3 v3pos, float fcrtdam, int icrtrate, BigInteger bidmg, bool bright)
    {
        if (bPlaying)
            return;
        bPlaying = true;
        bFriendlySkill = bfriendskill;
        fCrtDam = fcrtdam;
        iCrtRate = icrtrate;
        biDmg = bidmg;
        trfSelf.position = v3pos;
        if (ptcEffects.Length == 0)
            ChangeFront(bright);
        gameObject.SetActive(true);
        StartCoroutine("PlaySkill");
    }

    /// <summary>
    /// Range counterpart of StartSkillTargetTrace; it records trftrace for LateUpdate and, like
    /// StartSkillRange, leaves iTarget unchanged.
    /// </summary>
    protected void StartSkillRangeTrace(bool bfriendskill, Transform trftrace, float fcrtdam, int icrtrate, BigInteger bidmg, bool bright)
    {
        if (bPlaying)
            return;
        trfTrace = trftrace;
        bPlaying = true;
        bFriendlySkill = bfriendskill;
        fCrtDam = fcrtdam;
        iCrtRate = icrtrate;
        biDmg = bidmg;
        trfSelf.position = trftrace.position;
        if (ptcEffects.Length == 0)
            ChangeFront(bright);
        gameObject.SetActive(true);
        StartCoroutine("PlaySkill");
    }

}
