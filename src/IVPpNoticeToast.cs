/*
 * Server notice banner. Init caches its CanvasGroup and the message text under imgMask.
 * ServerNoticeOpen shows a message at full opacity, and ServerNoticeClose hides it.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class IVPpNoticeToast : MonoBehaviour
{
    protected CanvasGroup canvasPopup;
    protected TextMeshProUGUI txtMsg;

    public void Init()
    {
        canvasPopup = GetComponent<CanvasGroup>();
        txtMsg = transform.Find("imgMask").transform.Find("txtMsg").GetComponent<TextMeshProUGUI>();
    }
    public bool IsOpen()
    {
        return gameObject.activeSelf;
    }

    public void ServerNoticeOpen(string strmsg)
    {
        // When a notice is already showing, the popup close is reported first and then the new
        // text replaces the old one.
        if (gameObject.activeSelf)
            GameUIMgr.SOnClosePopup();
        txtMsg.text = strmsg;

        // Resetting alpha makes the banner fully visible whatever alpha the group was left at.
        canvasPopup.alpha = 1;

        gameObject.SetActive(true);
    }

    public void ServerNoticeClose()
    {
        gameObject.SetActive(false);
    }
}
