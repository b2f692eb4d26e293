/*
 * Makes a follower creature walk after a target character and swaps its Spine skeleton by numeric
 * key. SetGuardian holds the cover camera while the skeleton asset loads through Addressables.
 * ALoadGuardianComp then installs the new asset, releases the previous handle and summons unless
 * the battle is paused. Summon and Unsummon replay prebuilt scale tweens, picking the mirrored
 * pair when bFrontRight is false. After Init has run, LateUpdate recomputes a goal point beside
 * the target each frame and steps toward it, switching between "move" and "idle". bSummoning
 * pauses following from Unsummon until SummonEnd.
 */
using DG.Tweening;
using Spine.Unity;
using UnityEngine;
using UnityEngine.AddressableAssets;

public class IVGuardian : MonoBehaviour
{
    /// <summary>
    /// The followed character: its position anchors every placement, and its IVCharacter component
    /// decides which side the goal point sits on.
    /// </summary>
    [SerializeField] private Transform trfTarget;

    private IVCharacter ivchar;

    /// <summary>
    /// The follow goal, rebuilt every LateUpdate and compared against by ChangeFrontToTarget.
    /// </summary>
    private Vector3 v3posto;
    /// <summary>
    /// Random.Range with int arguments excludes the max, so the circle radius is scaled by 3 or 4.
    /// </summary>
    private Vector3 v3RandomPos;
    private Vector3 v3dir;
    /// <summary>
    /// SetFront places the guardian at target plus this offset when facing right, and plus
    /// v3OffsetRev otherwise.
    /// </summary>
    [SerializeField] private Vector3 v3Offset = Vector3.zero;
    private Vector3 v3OffsetRev = Vector3.zero;

    
    private Transform trfSelf;

    [SerializeField] private SkeletonAnimation skAnim;
    private Spine.AnimationState anState;

    
    /// <summary>
    /// LateUpdate steps 0.1 * fMoveSpeed per frame, so the default 0.1 moves 0.01 units each frame
    /// regardless of frame time.
    /// </summary>
    [SerializeField] private float fMoveSpeed = 0.1f;

    /// <summary>
    /// Built once in Init with auto-kill off and paused, so Restart can replay them on every
    /// summon.
    /// </summary>
    private Tweener twcSummon = null;
    private Tweener twcSummonRev = null;
    private Tweener twcUnsummon = null;
    private Tweener twcUnsummonRev = null;

    private Tweener twcMove = null;
    private Tweener twcMoveX = null;

    private UnityEngine.ResourceManagement.AsyncOperations.AsyncOperationHandle<SkeletonDataAsset> handlePet;

    /// <summary>
    /// -1 means no guardian is loaded, and Summon and Unsummon return early in that case.
    /// </summary>
    private int Key = -1;

    private bool bFrontRight = true;
    /// <summary>
    /// Horizontal offset of the goal from the target, set to +1.5 or -1.5 each frame.
    /// </summary>
    private float bFrontRightCahr = -1f;

    /// <summary>
    /// Stays true until Init runs, which keeps LateUpdate from touching unset references.
    /// </summary>
    private bool bInitNeed = true;

    /// <summary>
    /// True only once a skeleton has finished loading; Summon resets to idle only then.
    /// </summary>
    [SerializeField] private bool bSet = true;
    
    private bool bMove = false;
    /// <summary>
    /// True while walking toward v3posto; it is cleared once within 0.6 units.
    /// </summary>
    private bool bMoveFlag = false;

    private bool bSummoning = false;

    /// <summary>
    /// Must run before Summon, Unsummon or SetFront, since they use trfSelf and the tweens built
    /// here.
    /// </summary>
    public void Init()
    {
        trfSelf = GetComponent<Transform>();

        var child0 = trfSelf.GetChild(0).GetComponent<Transform>();
        var child1 = child0.GetChild(0).GetComponent<Transform>();
        
        // ChangeStartValue pins the start scale, so every Restart grows from the same small size
        // to 0.3 over 0.2 seconds.
        twcSummon = trfSelf.DOScale(Vector3.one * 0.3f, 0.2f)
            .ChangeStartValue(Global.V3_001, -1)
            .SetEase(Ease.OutQuad)
            .OnComplete(SummonEnd)
            .SetAutoKill(false)
            .Pause();
        
        twcSummonRev = trfSelf.DOScale(Global.oneRev * 0.3f, 0.2f)
            .ChangeStartValue(Global.V3_001XRev, -1)
            .SetEase(Ease.OutQuad)
            .OnComplete(SummonEnd)
            .SetAutoKill(false)
            .Pause();

        twcUnsummon = trfSelf.DOScale(Global.V3_001, 0.2f)
            .ChangeStartValue(Vector3.one * 0.3f, -1)
            .SetEase(Ease.InQuad)
            .OnComplete(UnsummonEnd)
            .SetAutoKill(false)
            .Pause();

        twcUnsummonRev = trfSelf.DOScale(Global.V3_001XRev, 0.2f)
            .ChangeStartValue(Global.oneRev * 0.3f, -1)
            .SetEase(Ease.InQuad)
            .OnComplete(UnsummonEnd)
            .SetAutoKill(false)
            .Pause();

        
        // The int range gives a radius of 5 or 6, and the sphere also offsets z.
        trfSelf.position = trfTarget.position + Random.insideUnitSphere * Random.Range(5, 7);
        
        ivchar = trfTarget.GetComponent<IVCharacter>();

        bInitNeed = false;
    }

    /// <summary>
    /// Hides at once, without playing the shrink tween.
    /// </summary>
    public void OffGuardian()
    {
        twcMove.Pause();
        twcMoveX.Pause();
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Clearing bSummoning lets LateUpdate resume following.
    /// </summary>
    private void SummonEnd()
    {
        twcMove.Play();
        twcMoveX.Play();
        bSummoning = false;
    }

    private void UnsummonEnd()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// bSummoning is set first so LateUpdate stops moving the guardian while it shrinks;
    /// UnsummonEnd deactivates it at the end.
    /// </summary>
    public void Unsummon()
    {
        if(Key < 0) return;
        
        bSummoning = true;
        
        twcMove.Pause();
        twcMoveX.Pause();

        if (bFrontRight)
            twcUnsummon.Restart();
        else
            twcUnsummonRev.Restart();
    }

    public void Summon()
    {
        if(Key < 0) return;
        v3RandomPos = Random.insideUnitCircle * Random.Range(3, 5);
        // z is a tenth of y, the same rule used for v3posto; for example y = 4 gives z = 0.4.
        trfSelf.position = new Vector3(trfTarget.position.x + v3RandomPos.x, trfTarget.position.y + v3RandomPos.y, (trfTarget.position.y + v3RandomPos.y) * 0.1f);

        if (bFrontRight)
            twcSummon.Restart();
        else
            twcSummonRev.Restart();
        
        gameObject.SetActive(true);
        
        // Fetched again because a finished load may have reinitialized the skeleton.
        anState = skAnim.AnimationState;
        
        if (bSet)
        {
            bMove = false;
            anState.SetAnimation(0, "idle", true);
        }

    }

    /// <summary>
    /// Key is stored before the load completes, so repeating the same key during a load returns
    /// early; a negative key clears a loaded guardian.
    /// </summary>
    public void SetGuardian(int key)
    {
        if (key == Key) return;
        
        if (key < 0)
        {
            if (Key >= 0)
            {
                Key = -1;
                bSet = false;

                if (skAnim.skeletonDataAsset != null)
                    skAnim.skeletonDataAsset.Clear();
                
                skAnim.ClearState();
                
                gameObject.SetActive(false);
            }
        }
        else
        {
            Key = key;
            bSet = false;

            // Paired with CoverCamera.Release in ALoadGuardianComp.
            CoverCamera.Hold();
            
            if (skAnim.skeletonDataAsset != null)
                skAnim.skeletonDataAsset.Clear();
            
            skAnim.ClearState();
            
            switch (key)
            {
                // Key keeps 33, but the asset is loaded from folder 44.
                case 33:
                    key = 44;
                    break;
            }
            
            // For key 12 the path is "spine/Guardian/12/12_SkeletonData.asset".
            Addressables.LoadAssetAsync<SkeletonDataAsset>(
                    FormatString.StringFormat("spine/Guardian/{0}/{0}_SkeletonData.asset",
                        key.ToString()))
                .Completed += ALoadGuardianComp;
        }
    }

    /// <summary>
    /// Snaps both scale and position; ChangeFront flips only the scale and returns early when the
    /// facing is unchanged.
    /// </summary>
    public void SetFront(bool bfrontright)
    {
        bFrontRight = bfrontright;
        if (bFrontRight)
        {
            trfSelf.localScale = Vector3.one * 0.3f;
            trfSelf.position = trfTarget.position + v3Offset;
        }
        else
        {
            trfSelf.localScale = Global.oneRev * 0.3f;
            trfSelf.position = trfTarget.position + v3OffsetRev;
        }
    }
    
    public void ChangeFront(bool bfrontright)
    {
        if (bfrontright == bFrontRight) return;
        
        bFrontRight = bfrontright;
        if (bFrontRight)
        {
            trfSelf.localScale = Vector3.one * 0.3f;
        }
        else
        {
            trfSelf.localScale = Global.oneRev * 0.3f;
        }
    }

    /// <summary>
    /// Uses a 0.1 dead zone. For example, x = 2 with goal x 3.5 gives -1.5, so the normal scale is
    /// used; between -0.1 and 0.1 the scale is left as is. bFrontRight is not changed.
    /// </summary>
    public void ChangeFrontToTarget()
    {
        if (trfSelf.position.x - v3posto.x < -0.1f)
        {
            trfSelf.localScale = Vector3.one * 0.3f;
        }
        else if (trfSelf.position.x - v3posto.x > 0.1f)
        {
            trfSelf.localScale = Global.oneRev * 0.3f;
        }
    }
    
    protected void LateUpdate()
    {
        if (bInitNeed || bSummoning) return;

        if (ivchar.GetisFront()) bFrontRightCahr = 1.5f;
        else bFrontRightCahr = -1.5f;
        
        // The goal sits 1.5 units to one side of the target and 2 units above it.
        v3posto = new Vector3(trfTarget.position.x + bFrontRightCahr, trfTarget.position.y + 2f, (trfTarget.position.y + 2f) * 0.1f);

        // Starts walking only past 2.5 units from the hero while not within 0.6 of the goal, and
        // stops under 0.6, so the pet does not jitter between idle and move near the hero.
        if (BattleMgr.SCalcDistance(trfTarget.position, trfSelf.position) > 2.5f
            && BattleMgr.SCalcDistance(trfSelf.position, v3posto) > 0.6f && !bMoveFlag)
        {
            bMoveFlag = true;
            anState.SetAnimation(0, "move", true);
        }

        if (bMoveFlag)
        {
            // Each step has a fixed length of 0.01 by default, far below the 0.6 stop radius, so
            // the guardian stops before it can overshoot.
            v3dir = (v3posto - trfSelf.position).normalized;

            trfSelf.position = trfSelf.position + v3dir * (0.1f * fMoveSpeed);

            var fts = BattleMgr.SCalcDistance(trfSelf.position, v3posto);

            ChangeFrontToTarget();

            if (fts <= 0.6f)
            {
                bMoveFlag = false;
                
                anState.SetAnimation(0, "idle", true);
            }
        }
    }

    /// <summary>
    /// The previous handle is released only after the new asset is installed, so one loaded handle
    /// is kept at a time.
    /// </summary>
    private void ALoadGuardianComp(UnityEngine.ResourceManagement.AsyncOperations.AsyncOperationHandle<SkeletonDataAsset> obj)
    {
        skAnim.skeletonDataAsset = obj.Result;
        
        skAnim.Initialize(true, false);
        
        anState = skAnim.AnimationState;
        
        if (handlePet.IsValid())
        {
            Addressables.Release(handlePet);
            AddressableMgr.SAddUnload();
        }

        handlePet = obj;
        
        CoverCamera.Release();
        
        bSet = true;

        // When the battle is paused, the guardian stays loaded but unsummoned.
        if (CreatureBase.GetBattlePause()) return;
        
        Summon();
    }
}
