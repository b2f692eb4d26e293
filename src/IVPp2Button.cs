/*
 * Two-button popup built on the one-button popup: it adds a no button text and callback and passes
 * the rest to the base Open, which closes on a press and sets no timer.
 */
using UnityEngine;
using TMPro;

public class IVPp2Button : IVPp1Button
{
    protected TextMeshProUGUI txtBtnNo;

    protected System.Action actionBtnNo;


    public override void Init()
    {
        base.Init();

        txtBtnNo = transform.Find("btnNo").Find("txt").GetComponent<TextMeshProUGUI>();
    }

    public void Open(string strmsg, System.Action actionyes = null, System.Action actionno = null, string strtitle = null, string stryes = null, string strno = null, int igroup = -1)
    {
        // Yes and no defaults are set here, before the base call, so the base fallback for the yes
        // text is skipped.
        if (string.IsNullOrEmpty(stryes)) stryes = LocalizationText.GetText("all_yes");
        if (string.IsNullOrEmpty(strno)) strno = LocalizationText.GetText("all_no");
        txtBtnNo.text = strno;

        actionBtnNo = actionno;

        Open(strmsg, actionyes, strtitle, stryes, true, 0f, igroup);
    }

    public override void CloseGroup(int igroup)
    {
        if (iGroup != igroup) return;

        // A group close here counts as the no answer, not yes.
        BtnNoPressed();
    }

    public void BtnNoPressed()
    {
        SoundMgr.PlaySfx(SoundName.BtnPress);
        CancelInvoke("Close");

        if (bClose)
        {
            GameUIMgr.SOnClosePopup();
            this.gameObject.SetActive(false);
        }


        if (actionBtnNo != null) actionBtnNo();
    }
}
