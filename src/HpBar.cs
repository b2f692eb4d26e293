/*
 * Shows a health slider that follows a target through its base class and hides itself 0.6 seconds
 * after the latest update.
 */
using UnityEngine;
using UnityEngine.UI;

public class HpBar : IVTraceTarget
{
    Slider sldHp;
    const float fMinHp = 0.06f;

    public override void SetCameraTarget(Camera cammain, Camera camui, RectTransform trfpr, Transform trftarget, float foffsety)
    {
        base.SetCameraTarget(cammain, camui, trfpr, trftarget, foffsety);

        sldHp = GetComponent<Slider>();
    }

    public void ShowHpBar(float fhp)
    {

        // Any value at or below 0.06 is shown as 0.06, so a nearly empty or zero bar keeps a
        // visible sliver.
        if (fhp <= fMinHp) sldHp.value = fMinHp;
        else if (fhp <= 0) sldHp.value = 0;
        else sldHp.value = fhp;

        if (!this.gameObject.activeSelf)
        {
            SetPosition();
            this.gameObject.SetActive(true);
        }
        else
        {
            // Cancelling the pending hide restarts the 0.6 second timer on every update.
            CancelInvoke("HideHpBar");
        }

        Invoke("HideHpBar", 0.6f);
    }






    // 타겟 표시기 숨기기
    public void HideHpBar()
    {
        CancelInvoke("HideHpBar");

        this.gameObject.SetActive(false);
    }
}
