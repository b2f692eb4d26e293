/*
 * One-button popup: Init caches the title, message and button texts from named children, and Open
 * fills them, stores the yes callback and can schedule Close after a delay. Subclasses reuse Open
 * and the stored group number to add buttons.
 */
using UnityEngine;
using TMPro;

public class IVPp1Button : MonoBehaviour
{
    protected TextMeshProUGUI txtTitle;
    protected TextMeshProUGUI txtMsg;
    protected TextMeshProUGUI txtBtnYes;

    protected System.Action actionBtnYes;

    protected bool bClose = true;
    protected int iGroup = -1;

    public bool IsOpen()
    {
        return this.gameObject.activeSelf;
    }

    public virtual void Init()
    {
        txtTitle = transform.Find("txtTitle").GetComponent<TextMeshProUGUI>();
        txtMsg = transform.Find("txtMsg").GetComponent<TextMeshProUGUI>();
        txtBtnYes = transform.Find("btnYes").Find("txt").GetComponent<TextMeshProUGUI>();
    }

    public void Open(string strmsg, System.Action actionyes = null, string strtitle = null, string stryes = null, bool bclose = true, float ftime = 0f, int igroup = -1)
    {
        CancelInvoke("Close");
        // An empty title or button text falls back to a localized default.
        if (string.IsNullOrEmpty(strtitle)) strtitle = LocalizationText.GetText("all_confirm");
        if (string.IsNullOrEmpty(stryes)) stryes = LocalizationText.GetText("all_ok");

        txtTitle.text = strtitle;
        txtMsg.text = strmsg;
        txtBtnYes.text = stryes;
        actionBtnYes = actionyes;
        bClose = bclose;
        iGroup = igroup;

        this.gameObject.SetActive(true);

        // A timed Close only hides the popup; the yes callback does not run.
        if (ftime > 0) Invoke("Close", ftime);
    }

    public virtual void CloseGroup(int igroup)
    {
        // Only a popup opened with the same group number responds, so the default -1 matches a
        // CloseGroup(-1) call.
        if (iGroup != igroup) return;

        BtnYesPressed();
    }

    protected void Close()
    {
        GameUIMgr.SOnClosePopup();
        this.gameObject.SetActive(false);
    }

    public void BtnYesPressed()
    {
        SoundMgr.PlaySfx(SoundName.BtnPress);
        CancelInvoke("Close");

        // With bclose false the popup stays open and only the callback runs.
        if (bClose)
        {
            GameUIMgr.SOnClosePopup();
            this.gameObject.SetActive(false);
        }

        if (actionBtnYes != null) actionBtnYes();
    }
}
