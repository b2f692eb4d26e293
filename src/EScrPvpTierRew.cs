/*
 * Fills one row of a PvP tier reward list: the tier badge and name, the reward item, and markers
 * telling whether the reward is claimable or already cleared. SetData compares the row's tier id
 * with the player's current tier and with pvpPlay.rewardTier. BtnGetReward reads the marker states
 * that SetData left, so it acts on the data as of the last refresh. SetFloat drives the shine
 * effect on the reward icon.
 */
using UnityEngine;
using EnhancedScrollerDemos.CellSize1;
using TMPro;

using Coffee.UIEffects;

public class EScrPvpTierRew : EScrCell
{
    #region Components, values
    private UnityEngine.UI.Image imgTier;
    private UnityEngine.UI.Image imgTierNum;
    private TextMeshProUGUI txtTier;
    private GoodsItem goodsRew;
    private UIShiny shinyRew;

    private GameObject goBadge;
    private GameObject goClose;
    private GameObject goClear;
    
    #endregion Components, values

    public override void InitCell()
    {
        var tr = transform;
        imgTier = tr.Find("imgTier").GetComponent<UnityEngine.UI.Image>();
        imgTierNum = tr.Find("imgTierNum").GetComponent<UnityEngine.UI.Image>();
        txtTier = tr.Find("txtTier").GetComponent<TextMeshProUGUI>();
        goodsRew = tr.Find("GoodsItem").GetComponent<GoodsItem>();
        // The shine effect sits on the reward item's child named icon, so the GoodsItem prefab
        // must keep that child with a UIShiny component.
        shinyRew = goodsRew.transform.Find("icon").GetComponent<UIShiny>();
        goBadge = tr.Find("badge").gameObject;
        goClose = tr.Find("close").gameObject;
        goClear = tr.Find("clear").gameObject;
    }
    public override void ReleaseResources()
    {
        imgTier.sprite = null;
        imgTierNum.sprite = null;
    }
    /// <summary>
    /// 뷰화면 안에 나와있을 때 지속적으로 갱신하고 싶다면 호출
    /// </summary>
    public override void RefreshCellView()
    {
        SetData(itemID);
    }

    /// <summary>
    /// The value goes straight to UIShiny.effectFactor; nothing here clamps it.
    /// </summary>
    public override void SetFloat(float fvalue)
    {
        shinyRew.effectFactor = fvalue;
    }

    public override void SetData(int itemid)
    {
        itemID = itemid;

        // No null check here, so itemid must be a tier that GetPvpTier can find.
        TorbeLor.dPvpTier mydata = DataHandler.GetPvpTier(itemid);
        imgTier.sprite = PvpMgr.SGetTierImg(mydata.id);
        imgTierNum.sprite = PvpMgr.SGetTierNumImg(mydata.id);
        txtTier.text = LocalizationText.GetText(FormatString.CombineAllString("tier",mydata.id.ToString()));

        // Positions the number image from imgTier's position with the same offsets as the tier
        // list row. For tier 55 it sits 5 units below imgTier.
        switch (mydata.id)
        {
            case 1:
            case 2:
            case 3:
            case 4:
            case 5:
            case 6:
            case 7:
            case 8:
            case 9:
                imgTierNum.rectTransform.anchoredPosition = new Vector3(imgTier.rectTransform.anchoredPosition.x - 4, imgTier.rectTransform.anchoredPosition.y + 3,0);
                break;
            case 10:
            case 11:
            case 12:
                imgTierNum.rectTransform.anchoredPosition = new Vector3(imgTier.rectTransform.anchoredPosition.x - 1, imgTier.rectTransform.anchoredPosition.y + 7,0);
                break;
            case 13:
            case 14:
            case 15:
            case 16:
            case 17:
            case 18:
            case 19:
            case 20:
            case 21:
            case 22:
            case 23:
            case 24:
            case 25:
            case 26:
            case 27:
            case 28:
            case 29:
            case 30:
            case 49:
            case 50:
            case 51:
                imgTierNum.rectTransform.anchoredPosition = new Vector3(imgTier.rectTransform.anchoredPosition.x, imgTier.rectTransform.anchoredPosition.y + 2,0);
                break;
            case 43:
            case 44:
            case 45:
            case 46:
            case 47:
            case 48:
                imgTierNum.rectTransform.anchoredPosition = new Vector3(imgTier.rectTransform.anchoredPosition.x, imgTier.rectTransform.anchoredPosition.y,0);
                break;
            case 52:
            case 53:
            case 54:
            case 55:
            case 56:
            case 57:
                imgTierNum.rectTransform.anchoredPosition = new Vector3(imgTier.rectTransform.anchoredPosition.x, imgTier.rectTransform.anchoredPosition.y - 5,0);
                break;
            default:
                imgTierNum.rectTransform.anchoredPosition = new Vector3(imgTier.rectTransform.anchoredPosition.x, imgTier.rectTransform.anchoredPosition.y,0);
                break;
        }
        
        
        goodsRew.SetGoods(mydata.rewardType, mydata.rewardId, mydata.rewardCount,true);
        var mytier = DataHandler.pvpMyRank.tier;
        var clearTier = DataHandler.pvpPlay.rewardTier;
        
        // The badge marks a tier the player has reached that is still above rewardTier. With the
        // player on tier 10 and rewardTier 7, tiers 8 to 10 show the badge, tiers 1 to 7 show
        // clear and close, and tiers 11 and up show neither.
        goBadge.SetActive(clearTier < mydata.id && mytier >= mydata.id);
        goClear.SetActive(clearTier >= mydata.id);
        // The close marker always mirrors clear after SetData, which is what BtnGetReward's close
        // check relies on.
        goClose.SetActive(goClear.activeSelf);
    }

    public void BtnGetReward()
    {
        // A click only claims when the badge is on and the close marker is off; otherwise it does
        // nothing. No tier is passed, so PvpMgr decides what is claimed.
        if( !goClose.activeSelf && goBadge.activeSelf )
        {
            SoundMgr.PlaySfx(SoundName.BtnPress);
            PvpMgr.SGetTierReward();
        }
    }

}
