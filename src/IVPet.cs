/*
 * A pet follows a target transform and shows a Spine skeleton loaded through Addressables by key.
 * Init must run first: it caches the skeleton and builds reusable scale tweens, and LateUpdate
 * does nothing until then. SetPet clears the old skeleton, holds the cover camera and starts an
 * asynchronous load. ALoadPetComp then assigns the data, releases the previous handle and calls
 * Summon unless battle is paused. LateUpdate walks the pet toward a random point near the target
 * once it drifts more than 4 units away.
 */
using UnityEngine;
using DG.Tweening;
using Spine.Unity;
using Spine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

public class IVPet : MonoBehaviour
{
    [SerializeField] Transform trfTarget;
    [SerializeField] float fMoveSpeed = 0.1f;
    /// <summary>
    /// v3OffsetRev is not serialized; SetFront uses it when facing left.
    /// </summary>
    [SerializeField] Vector3 v3Offset = Vector3.zero; Vector3 v3OffsetRev = Vector3.zero;

    Vector3 v3posto, v3RandomPos, v3dir; Transform trfSelf;
    Tween twcSummon = null, twcSummonRev = null, twcUnsummon = null, twcUnsummonRev = null, twcMove = null, twcMoveX = null;
    SkeletonAnimation skAnim; Spine.AnimationState anState;
    /// <summary>
    /// Key -1 means no pet is set.
    /// </summary>
    int Key = -1; bool bFrontRight = true; bool bInitNeed = true;
    AsyncOperationHandle<SkeletonDataAsset> handlePet;

    /// <summary>
    /// Becomes true only once skeleton data is assigned; it gates the idle reset in Summon and
    /// movement in LateUpdate.
    /// </summary>
    [SerializeField] bool bSet = true;

    private bool bMove = false, bMoveFlag = false, bSummoning = false;

    public void Init()
    {
        trfSelf = GetComponent<Transform>();
        // Expects the SkeletonAnimation on the first child of the first child.
        skAnim = trfSelf.GetChild(0).GetComponent<Transform>().GetChild(0).GetComponent<Transform>().GetComponent<SkeletonAnimation>();
        // Tweens are paused and not auto-killed, so Restart can replay them; the Rev variants
        // scale with mirrored X so a left-facing pet keeps its flip.
        twcSummon           = trfSelf.DOScale(Global.V3_1, 0.2f).ChangeStartValue(Global.V3_001, -1).SetEase(Ease.OutBack).OnComplete(SummonEnd).SetAutoKill(false).Pause();
        twcSummonRev        = trfSelf.DOScale(Global.V3_1XRev, 0.2f).ChangeStartValue(Global.V3_001XRev, -1).SetEase(Ease.OutBack).OnComplete(SummonEnd).SetAutoKill(false).Pause();
        twcUnsummon         = trfSelf.DOScale(Global.V3_001, 0.2f).ChangeStartValue(Global.V3_1, -1).SetEase(Ease.InBack).OnComplete(UnsummonEnd).SetAutoKill(false).Pause();
        twcUnsummonRev      = trfSelf.DOScale(Global.V3_001XRev, 0.2f).ChangeStartValue(Global.V3_1XRev, -1).SetEase(Ease.InBack).OnComplete(UnsummonEnd).SetAutoKill(false).Pause();
        // The integer Range yields 5 or 6, so the start point lies within that many units of the
        // target.
        trfSelf.position = trfTarget.position + Random.insideUnitSphere * Random.Range(5, 7);
        bInitNeed = false;
    }
    private void SummonEnd()
    {
        twcMove.Play(); twcMoveX.Play();
        bSummoning = false;
    }
    private void UnsummonEnd() { gameObject.SetActive(false); }
    public void Summon()
    {
        if (Key < 0) return;
        // The integer Range yields 3 or 4, which bounds the offset length.
        v3RandomPos = Random.insideUnitCircle * (float)Random.Range(3, 5);
        // z is a tenth of y, so depth follows height, e.g. y 2 gives z 0.2.
        trfSelf.position = new Vector3(trfTarget.position.x + v3RandomPos.x, trfTarget.position.y + v3RandomPos.y, (trfTarget.position.y + v3RandomPos.y) * 0.1f);
        if (bFrontRight) twcSummon.Restart(); else twcSummonRev.Restart();
        gameObject.SetActive(true); anState = skAnim.AnimationState; if (bSet)
        {
            bMove = false; anState.SetAnimation(0, "idle", true);
        }
    }
    /// <summary>
    /// bSummoning stops LateUpdate from moving the pet while it shrinks.
    /// </summary>
    public void Unsummon() { if (Key < 0) return; bSummoning = true; twcMove.Pause(); twcMoveX.Pause(); if (bFrontRight) twcUnsummon.Restart(); else twcUnsummonRev.Restart(); }
    public void OffPet() { twcMove.Pause(); twcMoveX.Pause(); gameObject.SetActive(false); }
    public bool IsPetOn() { return Key >= 0; }
    public void SetPet(int key)
    {
        if (key == Key) return;
        // A negative key clears the current pet, or does nothing if none is set.
        if (key < 0) { if (Key < 0) return; Key = -1; bSet = false; if (skAnim.skeletonDataAsset != null) skAnim.skeletonDataAsset.Clear(); skAnim.ClearState(); gameObject.SetActive(false); return; }
        Key = key; bSet = false;
        // Held until ALoadPetComp releases it.
        CoverCamera.Hold();
        if (skAnim.skeletonDataAsset != null) skAnim.skeletonDataAsset.Clear();
        skAnim.ClearState();

        switch (key)
        {
            // Key stays 33 while the asset for 44 is loaded.
            case 33: key = 44; break;
        }
        // Key 12 loads "pet/12/12_SkeletonData.asset".
        Addressables.LoadAssetAsync<SkeletonDataAsset>(FormatString.StringFormat("pet/{0}/{0}_SkeletonData.asset", key.ToString())).Completed += ALoadPetComp;
    }
    protected void LateUpdate()
    {
        if (bInitNeed || bSummoning) return;
        // bMoveFlag keeps a destination from being re-picked each frame until the pet arrives.
        if (BattleMgr.SCalcDistance(trfTarget.position, trfSelf.position) > 4 && !bMoveFlag)
        {
            if (bFrontRight)
            {
                v3RandomPos = Random.insideUnitCircle * (float)Random.Range(3, 5);
                bMoveFlag = true;
                anState.SetAnimation(0, "move", true);
            }
            else
            {
                    v3RandomPos = Random.insideUnitCircle * (float)Random.Range(3, 5);
                bMoveFlag = true;
                anState.SetAnimation(0, "move", true);
            }
            // With the value as its own minimum, this only caps y at 0: 2.5 becomes 0, -1 stays
            // -1, so the destination is never above the target.
            v3RandomPos.y = Mathf.Clamp(v3RandomPos.y, v3RandomPos.y, 0);
        }
        if (bMoveFlag)
        {
            if (bSet)
            {
                v3posto = new Vector3(trfTarget.position.x + v3RandomPos.x, trfTarget.position.y + v3RandomPos.y, (trfTarget.position.y + v3RandomPos.y) * 0.1f);
                v3dir = (v3posto - trfSelf.position).normalized;
                // Steps 0.1 × fMoveSpeed per frame, 0.01 units at the default speed.
                trfSelf.position += v3dir * (0.1f * fMoveSpeed);
                float f = BattleMgr.SCalcDistance(trfSelf.position, v3posto);
                ChangeFrontToTarget();
                // Within 1.3 units counts as arrived and clears bMoveFlag, allowing a new trip.
                if (f <= 1.3f && bMove) { bMove = false; bMoveFlag = false; anState.SetAnimation(0, "idle", true); }
                if (f > 1.3f && !bMove) { bMove = true; anState.SetAnimation(0, "move", true); }
            }
        }
    }
    public void SetFront(bool bfrontright)
    {
        bFrontRight = bfrontright;
        if (bFrontRight) { trfSelf.localScale = Global.V3_1; trfSelf.position = trfTarget.position + v3Offset; }
        else { trfSelf.localScale = Global.V3_1XRev; trfSelf.position = trfTarget.position + v3OffsetRev; }
    }
    public void ChangeFront(bool bfrontright)
    {
        if (bfrontright == bFrontRight) return;
        bFrontRight = bfrontright;
        if (bFrontRight) trfSelf.localScale = Global.V3_1; else trfSelf.localScale = Global.V3_1XRev;
    }
    public void ChangeFrontToTarget()
    {
        // The 0.1 dead zone keeps the pet from flipping back and forth when nearly level with its
        // destination.
        if (trfSelf.position.x - v3posto.x < -0.1f) trfSelf.localScale = Global.V3_1;
        else if (trfSelf.position.x - v3posto.x > 0.1f) trfSelf.localScale = Global.V3_1XRev;
        else return;
    }
    private void ALoadPetComp(AsyncOperationHandle<SkeletonDataAsset> obj)
    {
        skAnim.skeletonDataAsset = obj.Result;
        skAnim.Initialize(true); anState = skAnim.AnimationState;
        // The previous handle is released only after the new data is in place.
        if (handlePet.IsValid()) { Addressables.Release(handlePet); AddressableMgr.SAddUnload(); }
        handlePet = obj; CoverCamera.Release();
        bSet = true; if (CreatureBase.GetBattlePause()) return; Summon();
    }
}
