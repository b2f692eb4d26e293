/*
 * A row of consumable slots from BagMgr. Each slot shows a box item with its count and a "new"
 * badge. Slots whose id is negative are hidden and their data released. A selection marker moves
 * onto the slot BagMgr reports as selected. Clicking a slot plays a sound and tells BagMgr which
 * row and slot were picked.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using TorbeLor;
using System.Numerics;

public class EScrConsume:EScrCell
{
    RectTransform  rtrfSelect;
    GoodsItem[]    goodsItems;
    RectTransform[] rtrfGoodsItems;
    GameObject[] objBadges;

    public override void InitCell() {
        Transform trfItem = transform;
        rtrfSelect = trfItem.Find("select").GetComponent<RectTransform>();

        Transform trfBadges = trfItem.Find("badges");
        // Four badges are indexed by the same slot index as the goods items, so the row expects at
        // most four goods items.
        objBadges = new GameObject[4];
        objBadges[0] = trfBadges.Find("badge0").gameObject;
        objBadges[1] = trfBadges.Find("badge1").gameObject;
        objBadges[2] = trfBadges.Find("badge2").gameObject;
        objBadges[3] = trfBadges.Find("badge3").gameObject;

        // includeInactive is true, so slots hidden by an earlier SetData are still found.
        goodsItems = trfItem.GetComponentsInChildren<GoodsItem>(true);
        rtrfGoodsItems = new RectTransform[goodsItems.Length];
        for (int key = 0; key < rtrfGoodsItems.Length; ++key) rtrfGoodsItems[key] = goodsItems[key].GetComponent<RectTransform>();         
    }

    public override void RefreshCellView() {
        SetData(itemID);
    }

    public override void SetData(int itemid) {
        itemID = itemid;
        int    iSelIndex = -1;

        for (int key = 0; key < goodsItems.Length; ++key) {
            int iConId = BagMgr.SGetConsumeId(itemid, key);
            if (iConId < 0) {
                goodsItems[key].gameObject.SetActive(false);
                // Releases the slot's goods data as well as hiding it, so an empty slot keeps no
                // old item.
                goodsItems[key].ReleaseData();
                objBadges[key].SetActive(false);
            }
            else {
                dBox boxData = DataHandler.GetBox(iConId);
                BigInteger biCount = DataHandler.GetBoxCount(iConId);

                goodsItems[key].gameObject.SetActive(true);
                goodsItems[key].SetGoods(600, iConId, biCount, false);
                // The badge shows only for boxes DataHandler marks as new.
                objBadges[key].SetActive(DataHandler.IsBoxNew(iConId));
                // With several selected slots, the last one gets the marker.
                if (BagMgr.SIsSelectConsume(iConId)) iSelIndex = key;
            }
        }

        if (iSelIndex >= 0) {
            rtrfSelect.anchoredPosition = rtrfGoodsItems[iSelIndex].anchoredPosition;
            rtrfSelect.gameObject.SetActive(true);
        }
        else {
            rtrfSelect.gameObject.SetActive(false);
        }
    }

    public void OnBtnSelect(int ichildindex) {
        SoundMgr.PlaySfx(SoundName.BtnPress, SoundName.none, SoundName.none);
        BagMgr.SSelectConsume(itemID, ichildindex);
    }
}
