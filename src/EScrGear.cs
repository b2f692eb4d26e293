/*
 * Shows a row of gear slots for gear type iType. A selection marker and an equipped marker move
 * onto whichever slot holds the matching gear. InitCell collects the GoodsItem children and the
 * lock, level and badge widgets. SetData asks BagMgr for the gear id in each slot, then fills or
 * clears that slot. The arrays are read by the same slot index, so the lock, level and badge
 * children must follow the GoodsItem order and be at least as many.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Numerics;

using TMPro;

public class EScrGear : EScrCell {

	RectTransform rtrfSelect, rtrfSet;
	GoodsItem[] goodsItems;
	RectTransform[] rtrfGoodsItems;
	GameObject[] objBadges;
	Image[] imgLocks, imgLvBgs;
	TextMeshProUGUI[] txtLvs;
	
	public override void InitCell ()
	{
		Transform tfRoot = transform;
		rtrfSelect = tfRoot.Find ("select").GetComponent <RectTransform> ();
		rtrfSet = tfRoot.Find ("set").GetComponent <RectTransform> ();
		rtrfSet.GetChild(0).Find ("txt").GetComponent<TextMeshProUGUI> ().text = LocalizationText.GetText ("all_equiping");

		Transform tfBadges = tfRoot.Find ("badges");
		// Exactly four badges are cached, so SetData can handle at most four GoodsItem slots.
		objBadges = new GameObject[4];
		objBadges[0] = tfBadges.Find ("badge0").gameObject;
		objBadges[1] = tfBadges.Find ("badge1").gameObject;
		objBadges[2] = tfBadges.Find ("badge2").gameObject;
		objBadges[3] = tfBadges.Find ("badge3").gameObject;

		// Passing true includes inactive objects, so hidden slots keep their array positions.
		imgLocks = tfRoot.Find ("locks").GetComponentsInChildren <Image> (true);
		imgLvBgs = tfRoot.Find ("lvs").GetComponentsInChildren <Image> (true);
		txtLvs = tfRoot.Find ("lvs").GetComponentsInChildren <TextMeshProUGUI> (true);

		goodsItems = tfRoot.GetComponentsInChildren <GoodsItem> (true);
		rtrfGoodsItems = new RectTransform[goodsItems.Length];
		for (int i = 0; i < rtrfGoodsItems.Length; i++) {
			rtrfGoodsItems[i] = goodsItems[i].GetComponent <RectTransform> ();
		}
	}

	public override void Localize ()
	{
		rtrfSet.GetChild(0).Find ("txt").GetComponent<TextMeshProUGUI> ().text = LocalizationText.GetText ("all_equiping");

	}
	
	public override void RefreshCellView ()
	{
		SetData (itemID);
	}
	
	public override void SetData (int itemid)
	{
		itemID = itemid;
		
		int nSelect = -1;
		int nSet = -1;
		TorbeLor.dGear tgSet = DataHandler.GetGearEquip (iType, DataHandler.GetEquipedGear (iType));
		
		int lastId = DataHandler.GetGearLastHaveId (iType);
		int lastGr;
		int setGr;
		
		// With nothing equipped, setGr and lastGr are both 0.
		if(tgSet==null)
		{
			setGr = 0;
			lastGr = 0;
		}
		else {
			setGr = tgSet.id;
			// Rank packs rarity and grade into one number: rarity 3 and grade 5 give 305, which
			// outranks any rarity 2 gear if grades stay below 100.
			lastGr = (tgSet.rarity * 100) + tgSet.grade;
		}

		for (int i = 0; i < goodsItems.Length; i++) {

			int HaveGrd = BagMgr.SGetGearId (iType, itemid, i);

			// A negative id marks an empty slot, which is hidden, released and stripped of its
			// level, lock and badge.
			if (HaveGrd < 0) {
				goodsItems[i].gameObject.SetActive (false);
				goodsItems[i].ReleaseData ();
				imgLvBgs[i].enabled = false;
				txtLvs[i].text = null;
				imgLocks[i].enabled = false;
				objBadges[i].SetActive (false);
			}
			else{
				
				TorbeLor.dGear gear = DataHandler.GetGearEquip (iType, HaveGrd);
				int curGr = (gear.rarity * 100) + gear.grade;

				goodsItems[i].gameObject.SetActive (true);
				goodsItems[i].SetGoods (iType, HaveGrd, gear.count, false);
				imgLvBgs[i].color = Global.CLR_RarityFront[gear.rarity];
			    imgLvBgs[i].enabled = true;
				
				txtLvs[i].text = FormatString.TextLv (gear.level);
				imgLocks[i].enabled = !gear.have;
				
				// The badge shows on owned gear that is either new, or is the last gear obtained
				// and ranks above the equipped one.
				objBadges[i].SetActive (gear.have && (DataHandler.IsGearNew (iType, HaveGrd) || (HaveGrd == lastId && lastGr < curGr)));
				
				// If several slots match, the later index wins for each marker.
				if (BagMgr.SIsSelectGear(HaveGrd)) nSelect = i;
				if (HaveGrd == setGr) nSet = i;
			}
		}

		if (nSelect >= 0) {
			// The marker copies the slot's anchoredPosition to sit over it.
			rtrfSelect.anchoredPosition = rtrfGoodsItems[nSelect].anchoredPosition;
			rtrfSelect.gameObject.SetActive (true);
		}
		else
			rtrfSelect.gameObject.SetActive (false);
		
		if (nSet >= 0) {
			rtrfSet.anchoredPosition = rtrfGoodsItems[nSet].anchoredPosition;
			rtrfSet.gameObject.SetActive (true);
		}
		else
			rtrfSet.gameObject.SetActive (false);
	}

	public void OnBtnSelect (int ichildindex)
	{
		// Taps are ignored while BagMgr's auto-effect mode is on.
		if (BagMgr.GetEfcAddAuto())
			return;

		SoundMgr.PlaySfx (SoundName.BtnPress);

		BagMgr.SSelectGear (iType, itemID, ichildindex);
	}
}
