/*
 * Fills a row-based shop cell in which each direct child of the cell is one item slot. InitCell
 * caches each slot's parts by child name into parallel arrays indexed by slot. SetData maps the
 * cell's itemid and slot index to a shop key through ShopMgr.SSGetItemKey, reads the shop record,
 * and sets the name, icon, reward count, purchase limit, price button style, mileage badge and a
 * closed overlay. RefreshCellView reruns SetData with the stored itemID, ReleaseResources drops
 * the item sprites, and SetFloat drives the shine effect. OnBtnBuy does nothing while a slot's
 * overlay is up, and otherwise sends the slot's key to ShopMgr.STryBuy.
 */
using UnityEngine;
using UnityEngine.UI;
using SpineC = Spine.Unity.SkeletonGraphic;
using TMPro;
using Coffee.UIEffects;

using TorbeLor;

public class EScrShop : EScrCell
{
  private GameObject[] goItems;
  private GameObject[] goMileages;
  private GameObject[] goCloses;
  private ButtonIV[] btnPrices;
  private RectTransform[] rtrfRewards;
  private RectTransform[] rtrfItems;
  private RectTransform[] rtrfPrices;
  private Image[] imgPriceBgs;
  private Image[] imgPrices;
  private Image[] imgItems;
  private UIShiny[] shinyItems;
  private TextMeshProUGUI[] txtNames;
  private TextMeshProUGUI[] txtLimits;
  private TextMeshProUGUI[] txtMileages;
  private TextMeshProUGUI[] txtCloses;
  private TextMeshProUGUI[] txtCounts;
  private TextMeshProUGUI[] txtPrices;

  /// <summary>
  /// Price button backgrounds picked by SetData: index 3 for buyingType 1, index 2 for buyingType
  /// 2, index 1 for the mileage price and index 0 for the Dia price, so the array needs at least
  /// four entries.
  /// </summary>
  [SerializeField]
  private Sprite[] sprBtn;

  public override void InitCell()
  {
    var trfSelf = this.transform;
    // The slot count is the number of direct children, every array below has that length, and
    // index i always refers to child i.
    int cnt = trfSelf.childCount;

    this.goItems = new GameObject[cnt];
    this.goMileages = new GameObject[cnt];
    this.goCloses = new GameObject[cnt];
    this.btnPrices = new ButtonIV[cnt];
    this.rtrfRewards = new RectTransform[cnt];
    this.rtrfItems = new RectTransform[cnt];
    this.rtrfPrices = new RectTransform[cnt];
    this.imgPriceBgs = new Image[cnt];
    this.imgPrices = new Image[cnt];
    this.imgItems = new Image[cnt];
    this.shinyItems = new UIShiny[cnt];
    this.txtNames = new TextMeshProUGUI[cnt];
    this.txtLimits = new TextMeshProUGUI[cnt];
    this.txtMileages = new TextMeshProUGUI[cnt];
    this.txtCloses = new TextMeshProUGUI[cnt];
    this.txtCounts = new TextMeshProUGUI[cnt];
    this.txtPrices = new TextMeshProUGUI[cnt];

    for (int i = 0; i < cnt; i++)
    {
      // Each child must contain goMileage, goClose, btnBuy (with txt and icon), reward (with img
      // and txtCount), txtName and txtLimit. A missing name makes Find return null, and the member
      // access after it throws.
      var trfItem = trfSelf.GetChild(i);
      this.goItems[i] = trfItem.gameObject;
      this.goMileages[i] = trfItem.Find("goMileage").gameObject;
      this.goCloses[i] = trfItem.Find("goClose").gameObject;
      this.btnPrices[i] = trfItem.Find("btnBuy").GetComponent<ButtonIV>();
      this.rtrfRewards[i] = trfItem.Find("reward").GetComponent<RectTransform>();
      this.rtrfItems[i] = this.rtrfRewards[i].Find("img").GetComponent<RectTransform>();
      this.rtrfPrices[i] = this.btnPrices[i].transform.Find("txt").GetComponent<RectTransform>();
      this.imgPriceBgs[i] = this.btnPrices[i].GetComponent<Image>();
      this.imgPrices[i] = this.btnPrices[i].transform.Find("icon").GetComponent<Image>();
      this.imgItems[i] = this.rtrfItems[i].GetComponent<Image>();
      this.shinyItems[i] = this.imgItems[i].GetComponent<UIShiny>();
      this.txtNames[i] = trfItem.Find("txtName").GetComponent<TextMeshProUGUI>();
      this.txtLimits[i] = trfItem.Find("txtLimit").GetComponent<TextMeshProUGUI>();
      this.txtMileages[i] = this.goMileages[i].transform.Find("txt").GetComponent<TextMeshProUGUI>();
      this.txtCloses[i] = this.goCloses[i].transform.Find("txt").GetComponent<TextMeshProUGUI>();
      this.txtCounts[i] = this.rtrfRewards[i].Find("txtCount").GetComponent<TextMeshProUGUI>();
      this.txtPrices[i] = this.rtrfPrices[i].GetComponent<TextMeshProUGUI>();
    }
  }
  
  public override void ReleaseResources()
  {
    // Clears the sprite reference of every slot; SetData assigns fresh sprites, so the cell can be
    // shown again after this.
    for (int i = 0; i < imgItems.Length; i++)
    {
      this.imgItems[i].sprite = null;
    }
  }

  public override void RefreshCellView()
  {
    SetData(this.itemID);
  }

  public override void SetFloat(float fvalue)
  {
    // Sets the same shine factor on all slots at once.
    for (int i = 0; i < this.shinyItems.Length; i++)
      this.shinyItems[i].effectFactor = fvalue;
  }

  public override void SetData(int itemid)
  {
    this.itemID = itemid;

    // Slots are filled in order, and the first slot whose key is negative is hidden and ends the
    // loop.
    for (int i = 0; i < this.goCloses.Length; i++)
    {
      int idx = ShopMgr.SSGetItemKey(itemid, i);
      if (idx < 0)
      {
        this.goItems[i].SetActive(false);
        break;
      }
      this.goItems[i].SetActive(true);

      var dShop = DataHandler.GetShop(idx);

      this.txtNames[i].text = LocalizationText.GetText(FormatString.CombineAllString("shop", idx.ToString()));
      // With no image path the reward's own icon is used at a fixed 108x108, and with a path the
      // shop image keeps its native size. Index 0 of rewards is read here, so the record must hold
      // at least one reward.
      if (string.IsNullOrEmpty(dShop.path))
      {
        this.rtrfItems[i].sizeDelta = V2_ItemSize;
        this.imgItems[i].sprite = AddressableMgr.GetIcon(dShop.rewards[0].rewardType, dShop.rewards[0].rewardId);
      }
      else
      {
        this.imgItems[i].sprite = ShopMgr.SGetShopImg(dShop.path);
        this.imgItems[i].SetNativeSize();
      }
      this.txtCounts[i].text = FormatString.TextInt(dShop.rewards[0].rewardCount);

      // The limit text gets the remaining and total purchases, e.g. limitCnt 5 and buyCnt 2 pass 3
      // and 5.
      if (dShop.refreshType == eRefreshType.None)
      {
        this.txtLimits[i].enabled = false;
      }
      else
      {
        this.txtLimits[i].enabled = true;
        this.txtLimits[i].text = FormatString.TextShopLimit(dShop.refreshType, dShop.refreshValue, dShop.limitCnt - dShop.buyCnt, dShop.limitCnt);
      }

      this.txtPrices[i].text = DataHandler.GetShopPrice(idx, 1);
      // buyingType 1 and 2 keep the button always enabled. Any other type enables it only when the
      // matching balance (mileage or Dia) is at least buyingCnt.
      if (dShop.buyingType == 1)
      {
        this.imgPriceBgs[i].sprite = this.sprBtn[3];
        this.btnPrices[i].interactable = true;

        this.imgPrices[i].enabled = false;

        // sizeDelta is added to the anchor span, so the text-only layouts get a price rect 26
        // units narrower than the icon-and-amount layout at -70.
        this.rtrfPrices[i].sizeDelta = V2_PriceSizeText;
        this.txtPrices[i].horizontalAlignment = HorizontalAlignmentOptions.Center;
        this.txtPrices[i].color = Global.CLR_White;
      }
      else if (dShop.buyingType == 2)
      {
        this.imgPriceBgs[i].sprite = this.sprBtn[2];
        this.btnPrices[i].interactable = true;

        this.imgPrices[i].sprite = AddressableMgr.GetIcon(dShop.buyingType, dShop.buyingId);
        this.imgPrices[i].enabled = true;

        this.rtrfPrices[i].sizeDelta = V2_PriceSizeText;
        this.txtPrices[i].horizontalAlignment = HorizontalAlignmentOptions.Center;
        this.txtPrices[i].color = Global.CLR_TextYellow;
      }
      else
      {
        if (dShop.buyingId == 99) //마일리지일 때
        {
          this.imgPriceBgs[i].sprite = this.sprBtn[1];
          this.btnPrices[i].interactable = DataHandler.Goods.mileage >= dShop.buyingCnt;
        }
        else
        {
          this.imgPriceBgs[i].sprite = this.sprBtn[0];
          this.btnPrices[i].interactable = DataHandler.Dia >= dShop.buyingCnt;
        }

        this.imgPrices[i].sprite = AddressableMgr.GetIcon(dShop.buyingType, dShop.buyingId);
        this.imgPrices[i].enabled = true;

        this.rtrfPrices[i].sizeDelta = V2_PriceSizeInt;
        this.txtPrices[i].horizontalAlignment = HorizontalAlignmentOptions.Right;
        // The colour follows the interactable state set just above, white when affordable and red
        // otherwise.
        if (this.btnPrices[i].interactable) this.txtPrices[i].color = Global.CLR_White;
        else this.txtPrices[i].color = Global.CLR_TextRed;
      }

      if (dShop.mileage > 0)
      {
        this.txtMileages[i].text = FormatString.TextAddInt(dShop.mileage);
        this.goMileages[i].SetActive(true);
      }
      else
      {
        this.goMileages[i].SetActive(false);
      }

      // The stage lock is checked first, so an item whose stage is not cleared shows the condition
      // text even when sold out. The sold-out case applies only to limited items, e.g. buyCnt 5
      // against limitCnt 5.
      if (!DataHandler.IsClearStage(dShop.openStage))
      {
        this.txtCloses[i].fontSizeMax = 22;
        this.txtCloses[i].color = Global.CLR_TextYellow;
        this.txtCloses[i].text = FormatString.TextCondition(eCondition.StageClear, dShop.openStage);
        this.goCloses[i].SetActive(true);
      }
      else if (dShop.refreshType != eRefreshType.None && dShop.buyCnt >= dShop.limitCnt)
      {
        this.txtCloses[i].fontSizeMax = 26;
        this.txtCloses[i].color = Global.CLR_White;
        this.txtCloses[i].text = LocalizationText.GetText("all_buycomp");
        this.goCloses[i].SetActive(true);
      }
      else
      {
        this.goCloses[i].SetActive(false);
      }
    }
  }

  /// <summary>
  /// The overlay set by SetData doubles as the purchase gate. The key is looked up again from
  /// itemID and irow, and the price background sprite chosen in SetData is passed with it.
  /// </summary>
  public void OnBtnBuy(int irow)
  {
    if (this.goCloses[irow].activeSelf)
      return;

    SoundMgr.PlaySfx(SoundName.BtnPress);
    ShopMgr.STryBuy(ShopMgr.SSGetItemKey(this.itemID, irow), this.imgPriceBgs[irow].sprite);
  }

  private static readonly Vector2 V2_ItemSize = new Vector2(108, 108);
  private static readonly Vector2 V2_RewPosUp = Vector2.zero;
  private static readonly Vector2 V2_RewPosDown = new Vector2(0, -16);
  private static readonly Vector2 V2_PriceSizeInt = new Vector2(-70, -8);
  private static readonly Vector2 V2_PriceSizeText = new Vector2(-96, -8);
}
