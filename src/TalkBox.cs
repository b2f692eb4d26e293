/*
 * Speech bubble that follows a target like other trace targets, shows the given text and hides
 * itself after the given time; each new show cancels any pending hide first.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

public class TalkBox : IVTraceTarget
{
    TextMeshProUGUI txtTalk;

    public override void SetCameraTarget(Camera cammain, Camera camui, RectTransform trfpr, Transform trftarget, float foffsety)
    {
        base.SetCameraTarget(cammain, camui, trfpr, trftarget, foffsety);

        // The text is looked up on the first child of this object's first child.
        txtTalk = trfSelf.GetChild(0).GetChild(0).GetComponent<TextMeshProUGUI>();
    }

    public void ShowTalkBox(string strtext, float ftime)
    {
        CancelInvoke("HideObject");
        txtTalk.text = strtext;
        SetPosition();
        gameObject.SetActive(true);
        Invoke("HideObject", ftime);
    }

    public void ShowTalkBox(Transform trftarget, float foffsety, string strtext, float ftime)
    {
        trfTarget = trftarget;
        fOffsetY = foffsety;
        CancelInvoke("HideObject");
        txtTalk.text = strtext;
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
