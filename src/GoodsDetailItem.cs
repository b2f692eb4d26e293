/*
 * Reward icon cell that, on Init, also finds a level text and a badge object by child name.
 */
using TMPro;
using UnityEngine;

public class GoodsDetailItem : GoodsItem
{
    protected TextMeshProUGUI txtLv;
    protected GameObject goBadge;

    protected override void Init()
    {
        base.Init();
        txtLv = transform.Find("txtLv").GetComponent<TextMeshProUGUI>();
        goBadge = transform.Find("badge").gameObject;
    }
}
