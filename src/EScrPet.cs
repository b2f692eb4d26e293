/*
 * A list cell that shows one row of pet slots, with the row chosen by itemid and each slot's pet
 * supplied by PetMgr. SetData runs in one of two modes picked by PetMgr.SGetSvType: petParts shows
 * owned state, level, equipped and new marks, and any other mode shows soul counts. A selection
 * frame is moved over whichever slot holds the selected pet. The slot, lock, level, set and badge
 * arrays are indexed together by slot position.
 */
using System.Numerics;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class EScrPet : EScrCell
{
    private RectTransform rtrfSelect;
    private GoodsItem[] goodsItems;
    private RectTransform[] rtrfGoodsItems;
    private GameObject[] goSets, objBadges;
    private Image[] imgLocks;
    private TextMeshProUGUI[] txtLvs;
    public override void InitCell()
    {
        Transform thiscell = transform;
        rtrfSelect = thiscell.Find("select").GetComponent<RectTransform>();
        Transform tr_badge = thiscell.Find("badges");
        // Fixed at four badges, so a row can hold at most four slots without indexing past this
        // array.
        objBadges = new GameObject[4];
        objBadges[0] = tr_badge.Find("badge0").gameObject;
        objBadges[1] = tr_badge.Find("badge1").gameObject;
        objBadges[2] = tr_badge.Find("badge2").gameObject;
        objBadges[3] = tr_badge.Find("badge3").gameObject;
        imgLocks = thiscell.Find("locks").GetComponentsInChildren<Image>(true);
        txtLvs = thiscell.Find("lvs").GetComponentsInChildren<TextMeshProUGUI>(true);
        // Collected across the whole cell, including inactive ones. Their order sets the slot
        // index used for every other array.
        goodsItems = thiscell.GetComponentsInChildren<GoodsItem>(true);
        rtrfGoodsItems = new RectTransform[goodsItems.Length];
        for (int i = 0; i < rtrfGoodsItems.Length; ++i)
        {
            rtrfGoodsItems[i] = goodsItems[i].GetComponent<RectTransform>();
        }
        // Each set marker is an Image under "sets", and its first child is the label.
        Image[] goSel = thiscell.Find("sets").GetComponentsInChildren<Image>(true);
        goSets = new GameObject[goSel.Length];
        for (int i = 0; i < goSel.Length; ++i)
        {
            goSets[i] = goSel[i].gameObject;
            goSets[i].transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = LocalizationText.GetText("all_equiping");
        }
    }
    /// <summary>
    /// Re-applies the equipped label after a language change, matching InitCell.
    /// </summary>
    public override void Localize()
    {
        for (int i = 0; i < goSets.Length; ++i)
        {
            goSets[i].transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = LocalizationText.GetText("all_equiping");
        }
    }
    public override void RefreshCellView()
    {
        SetData(itemID);
    }
    public override void SetData(int itemid)
    {
        itemID = itemid;
        int iselectchild = -1;
        bool bequip = PetMgr.SGetSvType() == TorbeLor.eItemType.petParts;
        for (int i = 0; i < goodsItems.Length; ++i)
        {
            // A negative id means the slot is empty, so the slot is hidden, its data released and
            // every marker cleared.
            int ipetid = PetMgr.SGetPetId(itemid, i);
            if (ipetid < 0)
            {
                goodsItems[i].gameObject.SetActive(false);
                goodsItems[i].ReleaseData();
                txtLvs[i].text = null;
                imgLocks[i].enabled = false;
                goSets[i].SetActive(false);
                objBadges[i].SetActive(false);
            }
            else
            {
                TorbeLor.dPet data = DataHandler.GetPet(ipetid);
                if (bequip)
                {
                    goodsItems[i].SetGoods((int)TorbeLor.eItemType.petParts, ipetid, (BigInteger)(-1), false);
                    goodsItems[i].gameObject.SetActive(true);
                    // In parts mode the lock shows for pets not owned. In soul mode it shows when
                    // the count is zero or below.
                    imgLocks[i].enabled = !data.have;
                    txtLvs[i].text = FormatString.TextLv(data.level);
                    txtLvs[i].enabled = true;
                    goSets[i].SetActive(PetMgr.SIsSetPet(ipetid));
                    objBadges[i].SetActive(DataHandler.IsPetNew(ipetid));
                }
                else
                {
                    goodsItems[i].SetGoods((int)TorbeLor.eItemType.petSoul, ipetid, (BigInteger)data.count, false);
                    goodsItems[i].gameObject.SetActive(true);
                    imgLocks[i].enabled = data.count <= 0;
                    txtLvs[i].enabled = false;
                    goSets[i].SetActive(false);
                    objBadges[i].SetActive(false);
                }
                // If more than one slot reports selected, the last one wins.
                if (PetMgr.SIsSelectPet(ipetid)) iselectchild = i;
            }
        }
        // The frame takes the selected item's anchored position, which assumes both share the same
        // parent space.
        if (iselectchild >= 0)
        {
            rtrfSelect.anchoredPosition = rtrfGoodsItems[iselectchild].anchoredPosition;
            rtrfSelect.gameObject.SetActive(true);
        }
        else
        {
            rtrfSelect.gameObject.SetActive(false);
        }
    }
    public void OnBtnSelect(int ichildindex)
    {
        // Selection is ignored while PetMgr.GetEfcAddAuto is true.
        if(PetMgr.GetEfcAddAuto()) return;
        SoundMgr.PlaySfx(SoundName.BtnPress, SoundName.none, SoundName.none);
        PetMgr.SSelectPet(itemID, ichildindex);
    }
}
