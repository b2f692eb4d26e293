/*
 * Fills a single pack shop cell. InitCell caches its named parts, and SetData reads the record for
 * ShopMgr.SSGetPackKey(itemid). SetData then shows either a costume-pack layout or a grid of
 * reward GoodsItem entries, plus the limit, price, mileage and a closed overlay. RefreshCellView
 * reruns SetData with the stored itemID, ReleaseResources clears the pack image, and SetFloat sets
 * its shine. OnBtnInfo and OnBtnBuy both do nothing while the overlay is active, and otherwise
 * pass the pack key to ShopMgr.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Coffee.UIEffects;

using TorbeLor;

public class EScrShopPack : EScrCell
{
  private GameObject goMileage;
  private GameObject goClose;
  private GridLayoutGroup glgList;
  private ButtonIV btnPrice;
  private RectTransform rtrfReward;
  private Image imgItem;
  private Image imgCosBg;
  private UIShiny shinyItem;
  private TextMeshProUGUI txtName;
  private TextMeshProUGUI txtLimit;
  private TextMeshProUGUI txtMileage;
  private TextMeshProUGUI txtClose;
  private TextMeshProUGUI txtPrice;

  private GoodsItem[] goodsItems;

  public override void InitCell()
  {
    var trfSelf = this.transform;

    this.rtrfReward = trfSelf.Find("reward").GetComponent<RectTransform>();

    this.goMileage = trfSelf.Find("goMileage").gameObject;
    this.goClose = trfSelf.Find("goClose").gameObject;
    this.glgList = trfSelf.Find("groupList").GetComponent<GridLayoutGroup>();
    this.btnPrice = trfSelf.Find("btnBuy").GetComponent<ButtonIV>();
    this.imgItem = rtrfReward.Find("img").GetComponent<Image>();
    this.imgCosBg = trfSelf.Find("bgcos").GetComponent<Image>();
    this.shinyItem = imgItem.GetComponent<UIShiny>();
    this.txtName = trfSelf.Find("txtName").GetComponent<TextMeshProUGUI>();
    this.txtLimit = trfSelf.Find("txtLimit").GetComponent<TextMeshProUGUI>();
    this.txtMileage = goMileage.transform.Find("txt").GetComponent<TextMeshProUGUI>();
    this.txtClose = goClose.transform.Find("txt").GetComponent<TextMeshProUGUI>();
    this.txtPrice = btnPrice.transform.Find("txt").GetComponent<TextMeshProUGUI>();

    // Without the includeInactive flag, only GoodsItem components active at this point are
    // collected, and the array length caps how many rewards SetData can show.
    this.goodsItems = glgList.transform.GetComponentsInChildren<GoodsItem>();
  }
  public override void ReleaseResources()
  {
    this.imgItem.sprite = null;
  }

  public override void RefreshCellView()
  {
    SetData(this.itemID);
  }

  public override void SetFloat(float fvalue)
  {
    this.shinyItem.effectFactor = fvalue;
  }

  public override void SetData(int itemid)
  {
    this.itemID = itemid;

    int idx = ShopMgr.SSGetPackKey(itemid);
    // A negative key returns early and leaves whatever the cell showed before.
    if (idx < 0) return;

    var dShop = DataHandler.GetShop(idx);
    this.txtName.text = LocalizationText.GetText(FormatString.CombineAllString("shop", idx.ToString()));
    this.imgItem.sprite = ShopMgr.SGetShopImg(dShop.path);
    this.imgItem.SetNativeSize();

    // Costume packs lower the reward image, hide the goods grid, show the costume background and
    // hold the shine at full strength.
    if (dShop.shopType == eShopType.CostumePack)
    {
      this.rtrfReward.anchoredPosition = V2_RewPosDown;
      this.glgList.gameObject.SetActive(false);
      this.imgCosBg.gameObject.SetActive(true);

      this.shinyItem.effectFactor = 1f;
    }
    else
    {
      // Slots beyond the reward count are hidden, and rewards beyond the slot count are not shown.
      for (int i = 0; i < this.goodsItems.Length; i++)
      {
        if (i >= dShop.rewards.Length)
        {
          this.goodsItems[i].gameObject.SetActive(false);
          continue;
        }

        var nRew = dShop.rewards[i];
        this.goodsItems[i].SetGoods(nRew.rewardType, nRew.rewardId, nRew.rewardCount);
        this.goodsItems[i].gameObject.SetActive(true);
      }

      // Up to four rewards use their own count as the grid constraint. Larger counts are halved
      // rounding up, e.g. 5 gives 3, 6 gives 3 and 8 gives 4.
      int goodslen = dShop.rewards.Length;
      if (goodslen > 4) goodslen = (goodslen + 1) / 2;
      this.glgList.constraintCount = goodslen;

      this.rtrfReward.anchoredPosition = V2_RewPosUp;
      this.glgList.gameObject.SetActive(true);
      this.imgCosBg.gameObject.SetActive(false);
    }

    if (dShop.refreshType == eRefreshType.None)
    {
      this.txtLimit.enabled = false;
    }
    else
    {
      this.txtLimit.enabled = true;
      this.txtLimit.text = FormatString.TextShopLimit(dShop.refreshType, dShop.refreshValue, dShop.limitCnt - dShop.buyCnt, dShop.limitCnt);
    }

    // The price button gets no interactable or colour change in this cell.
    this.txtPrice.text = DataHandler.GetShopPrice(idx, 1);

    if (dShop.mileage > 0)
    {
      this.txtMileage.text = FormatString.TextAddInt(dShop.mileage);
      this.goMileage.SetActive(true);
    }
    else
    {
      this.goMileage.SetActive(false);
    }

    // The overlay follows the same rule as the row cells, with larger fonts of 26 and 32: the
    // stage lock comes first, then sold out for limited packs.
    if (!DataHandler.IsClearStage(dShop.openStage))
    {
      this.txtClose.fontSizeMax = 26;
      this.txtClose.color = Global.CLR_TextYellow;
      this.txtClose.text = FormatString.TextCondition(eCondition.StageClear, dShop.openStage);
      this.goClose.SetActive(true);
    }
    else if (dShop.refreshType != eRefreshType.None && dShop.buyCnt >= dShop.limitCnt)
    {
      this.txtClose.fontSizeMax = 32;
      this.txtClose.color = Global.CLR_White;
      this.txtClose.text = LocalizationText.GetText("all_buycomp");
      this.goClose.SetActive(true);
    }
    else
    {
      this.goClose.SetActive(false);
    }
  }

  public void OnBtnInfo()
  {
    // Opens pack details for the same key the buy path uses.
    if (this.goClose.activeSelf) return;

    SoundMgr.PlaySfx(SoundName.BtnPress);
    ShopMgr.SOpenPackInfo(ShopMgr.SSGetPackKey(itemID));
  }

  public void OnBtnBuy()
  {
    if (this.goClose.activeSelf) return;

    SoundMgr.PlaySfx(SoundName.BtnPress);
    ShopMgr.STryBuy(ShopMgr.SSGetPackKey(itemID), null);
  }

  private static readonly string CosBg = "cosbg";
  private static readonly Vector2 V2_RewPosUp = new Vector2(0, 126);
  private static readonly Vector2 V2_RewPosDown = new Vector2(0, 10);
}
