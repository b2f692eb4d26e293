/*
 * Level-up effect that follows a target like other trace targets. It plays the animation named
 * animation once on track 0 of both Spine skeletons, then hides itself after the given time.
 */
using UnityEngine;
using Spine.Unity;

public class LevelUpEffect : IVTraceTarget
{
    GameObject levelUpSet;

    [SerializeField]
    private SkeletonAnimation levelUpEffectUp;
    [SerializeField]
    private SkeletonAnimation levelUpEffectBottom;

    void Start()
    {
        
    }

    public override void SetCameraTarget(Camera cammain, Camera camui, RectTransform trfpr, Transform trftarget, float foffsety)
    {
        base.SetCameraTarget(cammain, camui, trfpr, trftarget, foffsety);
        levelUpSet = trfSelf.gameObject;
    }

    public void ShowLevelUp(float ftime)
    {
        levelUpEffectUp.AnimationState.SetAnimation(0, "animation", false);
        levelUpEffectBottom.AnimationState.SetAnimation(0, "animation", false);
        // Cancelling the pending hide before scheduling a new one means a repeated call restarts
        // the timer, instead of an earlier hide cutting the effect short.
        CancelInvoke("HideObject");
        // Positioning before activation makes the effect appear already at the target.
        SetPosition();
        gameObject.SetActive(true);
        Invoke("HideObject", ftime);
    }

    public void ShowLevelUp(Transform trftarget, float foffsety, float ftime)
    {
        levelUpEffectUp.AnimationState.SetAnimation(0, "animation", false);
        levelUpEffectBottom.AnimationState.SetAnimation(0, "animation", false); ;
        // Retargets the base fields, so later LateUpdate calls follow the new transform.
        trfTarget = trftarget;
        fOffsetY = foffsety;
        CancelInvoke("HideObject");
        SetPosition();
        gameObject.SetActive(true);
        Invoke("HideObject", ftime);
    }

    public void HideObject()
    {
        CancelInvoke("HideObject");
        gameObject.SetActive(false);
    }
}
