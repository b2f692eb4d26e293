/*
 * Variant of the use popup that also shows the item received in exchange. Open fills the target
 * slot and then delegates to the base Open. The three-argument SetCount adds a "+" amount for the
 * target next to the base count and the "-" use amount.
 */
using System;
using TMPro;
using Spine.Unity;
using UnityEngine;
using System.Numerics;
using UnityEngine.UI;

public class IVPpItemUseTo : IVPpItemUse
{
    protected GoodsItem goodsItemTo;
    protected TextMeshProUGUI txtTo;

    public override void Init()
    {
        base.Init();
        goodsItemTo = transform.Find("GoodsItemTo").GetComponent<GoodsItem>();
        txtTo = transform.Find("txtTo").GetComponent<TextMeshProUGUI>();
    }
    public void Open(TorbeLor.nGoods goodsuse, TorbeLor.nGoods goodsto, System.Action actionsub, System.Action actionadd, System.Action actionmin, System.Action actionmax, System.Action actionyes, System.Action actionno, string strtitle, string stryes, string strno)
    {
        if (string.IsNullOrEmpty(strtitle)) strtitle = LocalizationText.GetText("all_use");
        if (string.IsNullOrEmpty(stryes)) stryes = LocalizationText.GetText("all_use");
        if (string.IsNullOrEmpty(strno)) strno = LocalizationText.GetText("all_cancel");
        goodsItemTo.SetData(goodsto);

        // Unlike the base Open, every argument here is required; the defaults resolved above are
        // passed on as non-empty strings.
        Open(goodsuse, actionsub, actionadd, actionmin, actionmax, actionyes, actionno, strtitle, stryes, strno);
    }
    public void SetCount(int icount, int iuse, int ito)
    {
        txtCount.text = icount.ToString();
        txtUse.text = iuse.ToString("-0");
        // Example: ito 4 shows "+4" next to the target item.
        txtTo.text = ito.ToString("+0");
    }
}
