/*
 * A list cell for one pass level, with a free and a paid reward track. SetData derives each
 * track's state from PassMgr's pass data: claimed levels show the cleared mark, claimable levels
 * show a badge, and the paid track is covered while its page is unpaid. The claim buttons act only
 * while the matching badge is on and the cover is off. SetFloat drives the shine effect on both
 * reward icons.
 */
using Coffee.UIEffects;
using TMPro;
using UnityEngine;

public class EScrPass : EScrCell
{
    private GoodsItem goodsRewPaid, goodsRewFree;
    private UIShiny shinyPaid, shinyFree;
    private GameObject goBadgePaid, goBadgeFree, goClosePaid, goCloseFree, goClearPaid, goClearFree, goLockPaid;
    private TextMeshProUGUI txtCond;
    public override void InitCell()
    {
        goodsRewPaid = transform.Find("GoodsItemPaid").GetComponent<GoodsItem>();
        goodsRewFree = transform.Find("GoodsItemFree").GetComponent<GoodsItem>();
        shinyPaid = goodsRewPaid.transform.Find("icon").GetComponent<UIShiny>();
        shinyFree = goodsRewFree.transform.Find("icon").GetComponent<UIShiny>();
        goBadgePaid = transform.Find("badgePaid").gameObject;
        goBadgeFree = transform.Find("badgeFree").gameObject;
        goClosePaid = transform.Find("closePaid").gameObject;
        goCloseFree = transform.Find("closeFree").gameObject;
        goClearPaid = transform.Find("clearPaid").gameObject;
        goClearFree = transform.Find("clearFree").gameObject;
        goLockPaid = transform.Find("lockPaid").gameObject;
        txtCond = transform.Find("txtCond").GetComponent<TextMeshProUGUI>();

    }
    public override void RefreshCellView()
    {
        SetData(itemID);
    }
    /// <summary>
    /// Sets both shine effects to the same factor, so an outside caller can animate them together.
    /// </summary>
    public override void SetFloat(float fvalue)
    {
        shinyPaid.effectFactor = fvalue;
        shinyFree.effectFactor = fvalue;
    }
    public override void SetData(int itemid)
    {
        itemID = itemid;
        TorbeLor.dPass dpass = PassMgr.SGetPass();
        TorbeLor.dPassLevel dplv = PassMgr.SGetLevel(itemid);
        int ipageindex = PassMgr.SGetPageIndex(itemid);
        int ilevelindex = PassMgr.SGetLevelIndex(itemid);

        txtCond.text = FormatString.TextConditionValue(dpass.condType, dplv.condValue);

        goodsRewPaid.SetGoods(dplv.paidRewardType, dplv.paidRewardId, dplv.paidReward, false);
        goodsRewFree.SetGoods(dplv.freeRewardType, dplv.freeRewardId, dplv.freeReward, false);

        goLockPaid.SetActive(!dpass.isPaid[ipageindex]);
        // A level counts as claimed when its index is below the claimed count. For example, with 3
        // claimed and 5 available, indexes 0–2 are cleared, 3–4 get a badge, and 5 and up show
        // neither.
        goBadgeFree.SetActive(dpass.haveLvFrees[ipageindex] <= ilevelindex && dpass.availLevel > ilevelindex);
        // The paid badge ignores purchase state, so a locked paid level can show a badge. The
        // cover set below is what blocks the claim.
        goBadgePaid.SetActive(dpass.haveLvPaids[ipageindex] <= ilevelindex && dpass.availLevel > ilevelindex);
        goClearFree.SetActive((dpass.haveLvFrees[ipageindex] > ilevelindex));
        goClearPaid.SetActive((dpass.haveLvPaids[ipageindex] > ilevelindex));
        goCloseFree.SetActive(goClearFree.activeSelf);
        // The paid cover shows when the page is unpaid or the level is already claimed; the free
        // cover shows only when claimed.
        goClosePaid.SetActive(goLockPaid.activeSelf || goClearPaid.activeSelf);
    }
    /// <summary>
    /// Claims only when the free reward is pending; PassMgr.SGetPassReward takes no level, so which
    /// rewards it grants is decided there.
    /// </summary>
    public void BtnGetRewardFree()
    {
        if (!goCloseFree.activeSelf && goBadgeFree.activeSelf)
        {
            SoundMgr.PlaySfx(SoundName.BtnPress, SoundName.none, SoundName.none);
            PassMgr.SGetPassReward();
        }
    }
    public void BtnGetRewardPaid()
    {
        if (!goClosePaid.activeSelf && goBadgePaid.activeSelf)
        {
            SoundMgr.PlaySfx(SoundName.BtnPress, SoundName.none, SoundName.none);
            PassMgr.SGetPassReward();
        }
    }

}
