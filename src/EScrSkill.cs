/*
 * Fills one row of a skill list. InitCell gathers the row's goods items, lock icons, level badges
 * and equipped markers into arrays that SetData reads in parallel by slot index. SetData asks
 * SkillMgr.SGetSkillId for each slot's skill from iType, itemid and slot, and loads active or
 * passive skill data. It shows the icon, rarity-coloured level, lock and equipped marker, then
 * moves the single select frame onto the selected slot. OnBtnSelect forwards the tapped slot to
 * SkillMgr.SSelectSkill.
 */
using System.Numerics;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

using TorbeLor;

public class EScrSkill : EScrCell
{
  private RectTransform rtrfSelect;

  private GoodsItem[] goodsItems;
  private RectTransform[] rtrfGoodsItems;
  private GameObject[] goSets;
  private Image[] imgLocks;
  private Image[] imgLvBgs;
  private TextMeshProUGUI[] txtLvs;

  public override void InitCell()
  {
    var trfSelf = this.transform;

    this.rtrfSelect = trfSelf.Find("select").GetComponent<RectTransform>();
    // The true flag also collects inactive children. locks, lvs and sets must list their parts in
    // the same order as the goods items, with at least as many entries, since one index addresses
    // all of them.
    this.imgLocks = trfSelf.Find("locks").GetComponentsInChildren<Image>(true);
    this.imgLvBgs = trfSelf.Find("lvs").GetComponentsInChildren<Image>(true);
    this.txtLvs = trfSelf.Find("lvs").GetComponentsInChildren<TextMeshProUGUI>(true);

    this.goodsItems = trfSelf.GetComponentsInChildren<GoodsItem>(true);
    this.rtrfGoodsItems = new RectTransform[this.goodsItems.Length];
    for (int i = 0; i < this.rtrfGoodsItems.Length; i++)
    {
      this.rtrfGoodsItems[i] = this.goodsItems[i].GetComponent<RectTransform>();
    }

    // Each set marker's first child must carry a TextMeshProUGUI, which gets the equipped label
    // here and again in Localize.
    var arrImage = trfSelf.Find("sets").GetComponentsInChildren<Image>(true);
    this.goSets = new GameObject[arrImage.Length];
    for (int i = 0; i < arrImage.Length; i++)
    {
      this.goSets[i] = arrImage[i].gameObject;
      this.goSets[i].transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = LocalizationText.GetText("all_equiping");
    }
  }

  public override void Localize()
  {
    for (int i = 0; i < this.goSets.Length; i++)
    {
      this.goSets[i].transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = LocalizationText.GetText("all_equiping");
    }
  }

  public override void RefreshCellView()
  {
    SetData(this.itemID);
  }

  public override void SetData(int itemid)
  {
    this.itemID = itemid;

    int irowSelect = -1;

    for (int i = 0; i < this.goodsItems.Length; i++)
    {
      int skillId = SkillMgr.SGetSkillId(this.iType, itemid, i);
      // A negative id empties the slot fully, including ReleaseData on its goods item, so no
      // earlier skill stays shown.
      if (skillId < 0)
      {
        this.goodsItems[i].gameObject.SetActive(false);
        this.goodsItems[i].ReleaseData();
        this.imgLvBgs[i].enabled = false;
        this.txtLvs[i].text = null;
        this.imgLocks[i].enabled = false;
        this.goSets[i].SetActive(false);
        continue;
      }

      int rarity = 0;
      bool isActive = false;
      int level = 0;
      // iType 251 reads active-skill data and shows the equipped marker from SkillMgr.SIsSetSkill.
      // Any other iType reads passive data and never shows the marker.
      if (this.iType == 251)
      {
        var dActive = DataHandler.GetSkillActive(skillId);
        rarity = dActive.rarity;
        isActive = dActive.level > 0;
        level = dActive.level;
        this.goSets[i].SetActive(SkillMgr.SIsSetSkill(skillId));
      }
      else
      {
        var dPassive = DataHandler.GetSkillPassive(skillId);
        rarity = dPassive.rarity;
        isActive = dPassive.level > 0;
        level = dPassive.level;
        this.goSets[i].SetActive(false);
      }

      this.goodsItems[i].gameObject.SetActive(true);
      this.goodsItems[i].SetGoods(this.iType, skillId, 0, false);

      // rarity indexes Global.CLR_RarityFront, so it must stay within that array's range.
      this.imgLvBgs[i].color = Global.CLR_RarityFront[rarity];
      this.imgLvBgs[i].enabled = true;
      this.txtLvs[i].text = FormatString.TextLv(level);

      // Level 0 counts as not owned and shows the lock.
      this.imgLocks[i].enabled = !isActive;

      // If several slots report selected, the last one wins.
      if (SkillMgr.SIsSelectSkill(skillId)) irowSelect = i;
    }

    if (irowSelect >= 0)
    {
      // The frame copies the slot's anchored position, so it sits at the same coordinates as that
      // item.
      this.rtrfSelect.anchoredPosition = this.rtrfGoodsItems[irowSelect].anchoredPosition;
      this.rtrfSelect.gameObject.SetActive(true);
    }
    else
    {
      this.rtrfSelect.gameObject.SetActive(false);
    }
  }

  public void OnBtnSelect(int ichildindex)
  {
    // Only plays the sound and forwards the tap; no view refresh happens here.
    SoundMgr.PlaySfx(SoundName.BtnPress);

    SkillMgr.SSelectSkill(this.iType, this.itemID, ichildindex);
  }
}
