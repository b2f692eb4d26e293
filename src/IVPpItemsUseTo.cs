/*
 * Confirm popup that spends several input items to produce one target item. Init collects the
 * input slots under "uses" and pairs each one by index with its txtUse label. Open shows as many
 * slots as there are input goods and hides the rest. SetCount writes have/need for each slot and
 * enables Yes only when each slot it checks has enough. Yes and No close through GameUIMgr,
 * deactivate and then run the stored callback.
 */
using System;
using TMPro;
using Spine.Unity;
using UnityEngine;
using System.Numerics;
using UnityEngine.UI;

public class IVPpItemsUseTo : MonoBehaviour
{
    protected TextMeshProUGUI txtTitle;
    protected TextMeshProUGUI txtMsg;    
    protected TextMeshProUGUI txtBtnYes;
    protected TextMeshProUGUI txtBtnNo;
    protected GoodsItem goodsItemTo;
    protected GoodsItem[] goodsItemUses;
    protected TextMeshProUGUI[] txtItemUses;
    protected ButtonIV btnYes;

    protected System.Action actionBtnYes;
    protected System.Action actionBtnNo;

    public bool IsOpen()
    {
        return this.gameObject.activeSelf;
    }

    public virtual void Init()
    {
        txtTitle = transform.Find("txtTitle").GetComponent<TextMeshProUGUI>();
        txtMsg = transform.Find("txtMsg").GetComponent<TextMeshProUGUI>();
        btnYes = transform.Find("btnYes").GetComponent<ButtonIV>();
        txtBtnYes = btnYes.transform.Find("txt").GetComponent<TextMeshProUGUI>();
        txtBtnNo = transform.Find("btnNo").Find("txt").GetComponent<TextMeshProUGUI>();
        goodsItemTo = transform.Find("GoodsItemTo").GetComponent<GoodsItem>();
        // includeInactive is true, so slots hidden by an earlier Open are still found; hierarchy
        // order decides which slot receives goodsuses[i].
        goodsItemUses = transform.Find("uses").GetComponentsInChildren<GoodsItem>(true);
        txtItemUses = new TextMeshProUGUI[goodsItemUses.Length];
        for (int i = 0; i < goodsItemUses.Length; i++)
        {
            // Each input slot needs a txtUse child, and txtItemUses[i] belongs to
            // goodsItemUses[i].
            txtItemUses[i] = goodsItemUses[i].transform.Find("txtUse").GetComponent<TextMeshProUGUI>();
        }
    }

    public void Open(TorbeLor.nGoods[] goodsuses, TorbeLor.nGoods goodsto, System.Action actionyes, System.Action actionno=null, string strtitle=null, string strmsg=null, string stryes=null, string strno=null)
    {
        if (string.IsNullOrEmpty(strtitle)) strtitle = LocalizationText.GetText("all_use");
        if (string.IsNullOrEmpty(stryes)) stryes = LocalizationText.GetText("all_use");
        if (string.IsNullOrEmpty(strno)) strno = LocalizationText.GetText("all_cancel");

        txtTitle.text = strtitle;
        // The message has no fallback and is assigned exactly as given.
        txtMsg.text = strmsg;
        txtBtnYes.text = stryes;
        txtBtnNo.text = strno;
        for (int i = 0; i < goodsItemUses.Length; i++)
        {
            // Example: with 4 slots and 2 goods, slots 0 and 1 are shown and filled, and slots 2
            // and 3 are hidden; goods beyond the slot count are not displayed.
            if (i >= goodsuses.Length)
            {
                goodsItemUses[i].gameObject.SetActive(false);
                continue;
            }
            goodsItemUses[i].gameObject.SetActive(true);
            goodsItemUses[i].SetData(goodsuses[i]);
        }
        goodsItemTo.SetData(goodsto);

        actionBtnYes = actionyes;
        actionBtnNo = actionno;
        gameObject.SetActive(true);
    }
    public void SetCount(int[] icnthaves, int[] icntneeds)
    {
        // Starts true, so an empty icnthaves leaves Yes enabled.
        bool enough = true;
        for (int i = 0; i < txtItemUses.Length; ++i)
        {
            // The loop stops at the shorter of the labels and icnthaves; icntneeds is read at the
            // same index.
            if (i >= icnthaves.Length) break;
            txtItemUses[i].text = FormatString.TextCntPerRed(icnthaves[i], icntneeds[i]);
            // Example: have 3 and need 5 disables Yes; equal counts pass.
            if (icnthaves[i] < icntneeds[i])
                enough = false;
        }
        btnYes.interactable = enough;
    }

    public void BtnYesPressed()
    {
        SoundMgr.PlaySfx(SoundName.BtnPress);
        GameUIMgr.SOnClosePopup();
        // Deactivated before the callback so that a callback which reopens the popup is not hidden
        // again afterwards.
        gameObject.SetActive(false);
        if (actionBtnYes != null) actionBtnYes();
    }
    public void BtnNoPressed()
    {
        SoundMgr.PlaySfx(SoundName.BtnPress);
        GameUIMgr.SOnClosePopup();
        gameObject.SetActive(false);
        if (actionBtnNo != null) actionBtnNo();
    }
}
