/*
 * Fills a row-based costume shop cell whose direct children are item slots, cached by name in
 * InitCell. SetData takes each slot's key from ShopMgr.SSGetCosKey, reads the shop record and then
 * the costume record of its first reward. It then sets the name, icon, background, ability effect
 * text, limit text, Dia price and a closed overlay. Localize rewrites the effect title label that
 * InitCell first sets. OnBtnBuy does nothing while the slot's overlay is active, and otherwise
 * sends the slot's key to ShopMgr.STryBuy.
 */
using System.Numerics;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

using TorbeLor;

public class EScrShopCos : EScrCell
{
  private GameObject[] goItems;
  private GameObject[] goCloses;
  private ButtonIV[] btnPrices;
  private Image[] imgItems;
  private Image[] imgBg;
  private TextMeshProUGUI[] txtNames;
  private TextMeshProUGUI[] txtLimits;
  private TextMeshProUGUI[] txtCloses;
  private TextMeshProUGUI[] txtPrices;
  private TextMeshProUGUI[] txtEfcs;

  public override void InitCell()
  {
    var trfSelf = this.transform;
    int cnt = trfSelf.childCount;

    this.goItems = new GameObject[cnt];
    this.goCloses = new GameObject[cnt];
    this.btnPrices = new ButtonIV[cnt];
    this.imgItems = new Image[cnt];
    this.imgBg = new Image[cnt];
    this.txtNames = new TextMeshProUGUI[cnt];
    this.txtLimits = new TextMeshProUGUI[cnt];
    this.txtCloses = new TextMeshProUGUI[cnt];
    this.txtPrices = new TextMeshProUGUI[cnt];
    this.txtEfcs = new TextMeshProUGUI[cnt];

    for (int i = 0; i < cnt; i++)
    {
      // Each child needs goClose with txt, btnBuy with txt, img, imgBg, txtName, txtLimit, and
      // Effect with txt and txtT. Find returns null on a missing name, and the call after it
      // throws.
      var trfItem = trfSelf.GetChild(i);
      this.goItems[i] = trfItem.gameObject;
      this.goCloses[i] = trfItem.Find("goClose").gameObject;
      this.btnPrices[i] = trfItem.Find("btnBuy").GetComponent<ButtonIV>();
      this.imgItems[i] = trfItem.Find("img").GetComponent<Image>();
      this.imgBg[i] = trfItem.Find("imgBg").GetComponent<Image>();
      this.txtNames[i] = trfItem.Find("txtName").GetComponent<TextMeshProUGUI>();
      this.txtLimits[i] = trfItem.Find("txtLimit").GetComponent<TextMeshProUGUI>();
      this.txtCloses[i] = this.goCloses[i].transform.Find("txt").GetComponent<TextMeshProUGUI>();
      this.txtPrices[i] = trfItem.Find("btnBuy").Find("txt").GetComponent<TextMeshProUGUI>();
      this.txtEfcs[i] = trfItem.Find("Effect").Find("txt").GetComponent<TextMeshProUGUI>();
      trfSelf.GetChild(i).Find("Effect").Find("txtT").GetComponent<TextMeshProUGUI>().text = LocalizationText.GetText("own_effect_title");
    }
  }

  /// <summary>
  /// Reapplies to every slot the same localized title that InitCell set, so the label follows a
  /// language change.
  /// </summary>
  public override void Localize()
  {
    Transform trfSelf = this.transform;
    int cnt = trfSelf.childCount;
    for (int i = 0; i < cnt; i++)
    {
      trfSelf.GetChild(i).Find("Effect").Find("txtT").GetComponent<TextMeshProUGUI>().text = LocalizationText.GetText("own_effect_title");
    }
  }

  public override void RefreshCellView()
  {
    SetData(this.itemID);
  }

  public override void SetData(int itemid)
  {
    this.itemID = itemid;

    // The first slot with a negative key is hidden and ends the loop.
    for (int i = 0; i < this.goCloses.Length; i++)
    {
      int idx = ShopMgr.SSGetCosKey(itemid, i);
      if (idx < 0)
      {
        this.goItems[i].SetActive(false);
        break;
      }
      this.goItems[i].SetActive(true);

      var dShop = DataHandler.GetShop(idx);
      int goodsType = dShop.rewards[0].rewardType;
      int goodsId = dShop.rewards[0].rewardId;
      this.txtNames[i].text = FormatString.GetGoodsName(goodsType, goodsId);
      // The icon is first set from the reward. Type 421 then replaces it with the icon for type
      // 800 and hides the background, while type 422 shows the background.
      this.imgItems[i].sprite = AddressableMgr.GetIcon(goodsType, goodsId);
      if(goodsType == 421)
      {
        this.imgItems[i].sprite = AddressableMgr.GetIcon(800, goodsId);
        this.imgBg[i].gameObject.SetActive(false);
      }
      else if(goodsType == 422)
      {
        this.imgBg[i].gameObject.SetActive(true);
      }
      // rewardType 421 reads cloth data and any other type reads weapon data. Both lookups give
      // one record type, so the same two ability pairs feed the effect text.
      var dCostume = dShop.rewards[0].rewardType == 421 ?
          DataHandler.GetCosCloth(goodsId) :
          DataHandler.GetCosWeapon(goodsId);

      this.txtEfcs[i].text = FormatString.TextEffectTitleValuesBreakline((eAbilityType)dCostume.abilityType1, dCostume.abilityValue1, (eAbilityType)dCostume.abilityType2, dCostume.abilityValue2);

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
      // Every slot is priced against Dia alone, and the red price colour marks an item the player
      // cannot afford.
      this.btnPrices[i].interactable = DataHandler.Dia >= dShop.buyingCnt;
      if (this.btnPrices[i].interactable) this.txtPrices[i].color = Global.CLR_White;
      else this.txtPrices[i].color = Global.CLR_TextRed;

      // The stage lock takes priority over the sold-out overlay, which needs a limited refreshType
      // and buyCnt at or above limitCnt.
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

  public void OnBtnBuy(int irow)
  {
    if (this.goCloses[irow].activeSelf)
      return;

    SoundMgr.PlaySfx(SoundName.BtnPress);
    // No sprite is passed to STryBuy here, while EScrShop passes its price background.
    ShopMgr.STryBuy(ShopMgr.SSGetCosKey(this.itemID, irow), null);
  }
}
