/*
 * Confirm popup for using some quantity of one item. Init caches the title, the button labels, the
 * item slot and the use and count texts by child name. Open fills them in, falls back to localized
 * defaults for empty strings, stores six callbacks and activates the object. The quantity buttons
 * only play a sound and run the caller's callback, which reports the chosen amount back through
 * SetCount. Yes and No close the popup through GameUIMgr, deactivate it and then run their
 * callback.
 */
using System;
using TMPro;
using Spine.Unity;
using UnityEngine;
using System.Numerics;
using UnityEngine.UI;

public class IVPpItemUse : MonoBehaviour
{
    protected TextMeshProUGUI txtTitle;    
    protected TextMeshProUGUI txtBtnYes;
    protected TextMeshProUGUI txtBtnNo;
    protected GoodsItem goodsItemUse;
    protected TextMeshProUGUI txtUse;
    protected TextMeshProUGUI txtCount;

    protected System.Action actionBtnAdd;
    protected System.Action actionBtnSub;
    protected System.Action actionBtnMin;
    protected System.Action actionBtnMax;

    protected System.Action actionBtnYes;
    protected System.Action actionBtnNo;

    public bool IsOpen()
    {
        // activeSelf reads only this object's own flag, so IsOpen can be true while an inactive
        // parent keeps the popup hidden.
        return this.gameObject.activeSelf;
    }

    /// <summary>
    /// Virtual so a subclass such as IVPpItemUseTo can call this first and then look up its extra
    /// children.
    /// </summary>
    public virtual void Init()
    {
        txtTitle = transform.Find("txtTitle").GetComponent<TextMeshProUGUI>();
        txtBtnYes = transform.Find("btnYes").Find("txt").GetComponent<TextMeshProUGUI>();
        txtBtnNo = transform.Find("btnNo").Find("txt").GetComponent<TextMeshProUGUI>();
        goodsItemUse = transform.Find("GoodsItemUse").GetComponent<GoodsItem>();
        txtUse = transform.Find("txtUse").GetComponent<TextMeshProUGUI>();
        txtCount = transform.Find("txtCount").GetComponent<TextMeshProUGUI>();
    }

    public void Open(TorbeLor.nGoods goodsuse, System.Action actionsub, System.Action actionadd, System.Action actionmin, System.Action actionmax, System.Action actionyes, System.Action actionno=null, string strtitle=null, string stryes=null, string strno=null)
    {
        // Null and empty are treated alike, so passing "" gives the same default as leaving the
        // argument out.
        if (string.IsNullOrEmpty(strtitle)) strtitle = LocalizationText.GetText("all_use");
        if (string.IsNullOrEmpty(stryes)) stryes = LocalizationText.GetText("all_use");
        if (string.IsNullOrEmpty(strno)) strno = LocalizationText.GetText("all_cancel");

        txtTitle.text = strtitle;
        txtBtnYes.text = stryes;
        txtBtnNo.text = strno;
        goodsItemUse.SetData(goodsuse);

        actionBtnSub = actionsub;
        actionBtnAdd = actionadd;
        actionBtnMin = actionmin;
        actionBtnMax = actionmax;
        actionBtnYes = actionyes;
        // actionno defaults to null, and then No only closes the popup.
        actionBtnNo = actionno;

        // Activation comes last, after the labels and callbacks are in place.
        gameObject.SetActive(true);
    }
    public void SetCount(int icount, int iuse)
    {
        txtCount.text = icount.ToString();
        // The custom format "-0" writes a literal minus before the digits: a use of 5 shows "-5".
        txtUse.text = iuse.ToString("-0");
    }

    public void BtnSubPressed()
    {
        SoundMgr.PlaySfx(SoundName.BtnPress);
        if (actionBtnSub != null) actionBtnSub();
    }
    public void BtnAddPressed()
    {
        SoundMgr.PlaySfx(SoundName.BtnPress);
        if (actionBtnAdd != null) actionBtnAdd();
    }
    public void BtnMinPressed()
    {
        SoundMgr.PlaySfx(SoundName.BtnPress);
        if (actionBtnMin != null) actionBtnMin();
    }
    public void BtnMaxPressed()
    {
        SoundMgr.PlaySfx(SoundName.BtnPress);
        if (actionBtnMax != null) actionBtnMax();
    }
    public void BtnYesPressed()
    {
        SoundMgr.PlaySfx(SoundName.BtnPress);
        GameUIMgr.SOnClosePopup();
        // Deactivating before the callback means a callback that calls Open again is not hidden
        // straight afterwards, because Open reactivates the object.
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
