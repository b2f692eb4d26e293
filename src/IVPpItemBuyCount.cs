/*
 * Adds a quantity picker to the buy popup. Open stores four callbacks for the subtract, add,
 * minimum and maximum buttons, then passes the remaining arguments to the base Open. The popup
 * never changes the count itself: each button plays the press sound and runs its callback. The
 * caller's callback works out the new quantity and sends it back through SetCount, which rewrites
 * the count, the total units and the price on the yes button.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Numerics;
using TMPro;
using Spine.Unity;

public class IVPpItemBuyCount : IVPpItemBuy
{
    protected TextMeshProUGUI txtCount;
    protected TextMeshProUGUI txtTotalCount;
    protected System.Action actionBtnAdd;
    protected System.Action actionBtnSub;
    protected System.Action actionBtnMin;
    protected System.Action actionBtnMax;

    //------------------------------------------------------------------------------------------------
    public override void Init()
    {
        base.Init();
        // Find returns null when a child with this name is missing, and GetComponent on that null
        // throws, so the prefab must contain these children.
        txtCount = transform.Find("txtCount").GetComponent<TextMeshProUGUI>();
        txtTotalCount = transform.Find("txtTotalCount").GetComponent<TextMeshProUGUI>();
    }    
    //------------------------------------------------------------------------------------------------
    public void Open(TorbeLor.nGoods goods, int ibuytype, int ibuyid, int iprice, System.Action actionsub, System.Action actionadd,
                     System.Action actionmin, System.Action actionmax, System.Action actionyes, System.Action actionno=null, string strtitle=null, string strno=null, Sprite sprBtn=null)
    {
        // Callbacks are replaced on every call, so handlers from an earlier opening do not carry
        // over.
        actionBtnSub = actionsub;
        actionBtnAdd = actionadd;
        actionBtnMin = actionmin;
        actionBtnMax = actionmax;
        Open(goods, ibuytype, ibuyid, iprice, actionyes, actionno, strtitle, strno, sprBtn);
    }
    public void SetCount(int icount, int iunitcount, int iprice)
    {
        txtCount.text = icount.ToString();
        // Example: count 3 with unit count 10 puts 30 into the localized "shopbuycnt" template,
        // and price 500 shows 1500 on the yes button.
        txtTotalCount.text = FormatString.StringFormat(LocalizationText.GetText("shopbuycnt"), (iunitcount * icount).ToString());
        txtBtnYes.text = FormatString.TextInt(iprice * icount);
    }
    //------------------------------------------------------------------------------------------------
    public void BtnSubPressed()
    {
        SoundMgr.PlaySfx(SoundName.BtnPress);
        // A null callback makes the button only play its sound.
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
}
