/*
 * Adds a name label to the base goods slot: Init caches it after the base parts, and SetGoods
 * fills it from type and code and left-aligns the count.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Numerics;

public class GoodsNameItem : GoodsItem
{
    protected TextMeshProUGUI txtName;
    
    protected override void Init()
    {
        base.Init();
        txtName = transform.Find("txtName").GetComponent<TextMeshProUGUI>();
    }

    public override void ReleaseData()
    {
        base.ReleaseData();

        txtName.text = null;
    }

    public override void SetGoods(int itype, int icode, BigInteger icount, bool bpvp = false)
    {
        base.SetGoods(itype, icode, icount);

        txtName.text = FormatString.GetGoodsName(itype, icode);
        txtCount.alignment = TextAlignmentOptions.Left;
    }
}
