/*
 * Shows one costume set as a row of item buttons, with its name, bonus effect, a selection bubble
 * and an equipped mark. When iType is 0 it reads outfit sets; any other value reads weapon sets.
 * Both branches run the same loop and differ only in the DataHandler and AddressableMgr calls. The
 * effect text and its background use the bright colours only when every shown item is owned. All
 * arrays follow button order.
 */
using UnityEngine;
using UnityEngine.UI;

using TMPro;

public class EScrCostume : EScrCell {
	// Костюм ?

	TextMeshProUGUI txtName, txtEffect;
	Image effectBg;
	RectTransform rtrfSelect,		// 선택 말풍선 표시용.
					rtrfSet;		// 장착 마크 표시용.
	RectTransform[] rtrfItems;
	Button[] btnItems;
	
	Image[] imgBg, imgIcons, imgNotHaves, imgBadges;

	public override void InitCell ()
	{
		Transform tfRoot = this.transform;
		txtName 	= tfRoot.Find ("txtName").GetComponent <TextMeshProUGUI> ();
		txtEffect 	= tfRoot.Find ("txtEffect").GetComponent <TextMeshProUGUI> ();
		effectBg 	= tfRoot.Find ("txtbg").GetComponent <Image> ();

		rtrfSelect 	= tfRoot.Find ("select").GetComponent <RectTransform>();
		rtrfSet 	= tfRoot.Find ("set").GetComponent <RectTransform>();

		rtrfSet.GetChild(0).Find ("txt").GetComponent<TextMeshProUGUI>().text = LocalizationText.GetText ("all_equiping");

		// Passing true includes inactive buttons, so each slot keeps its index while hidden; each
		// button needs imgIcon, goNotHave and badge children.
		btnItems = tfRoot.GetComponentsInChildren <Button> (true);
		int nArrLength = btnItems.Length;

		rtrfItems = new RectTransform[nArrLength];
		imgBg = new Image[nArrLength];
		imgIcons = new Image[nArrLength];
		imgNotHaves = new Image[nArrLength];
		imgBadges = new Image[nArrLength];
		
		for (int i = 0; i < nArrLength; i++) {
			rtrfItems[i] = btnItems[i].GetComponent <RectTransform>();
			imgBg[i] = btnItems[i].GetComponent <Image>();
			imgIcons[i] = rtrfItems[i].Find ("imgIcon").GetComponent <Image>();
			imgNotHaves[i] = rtrfItems[i].Find ("goNotHave").GetComponent <Image>();
			imgBadges[i] = rtrfItems[i].Find ("badge").GetComponent <Image>();
		}
	}
	
	public override void Localize ()
	{
		rtrfSet.GetChild(0).Find ("txt").GetComponent<TextMeshProUGUI>().text = LocalizationText.GetText ("all_equiping");
	}

	public override void RefreshCellView ()
	{
		SetData (itemID);
	}
	
	public override void SetData (int itemid)
	{
		itemID = itemid;

		bool bAllHave = true;
		int nSelect = -1;
		int nSet = -1;
		
		if (iType == 0) { // 코스튬
			
			TorbeLor.dCostumeSet cset = DataHandler.GetCosClothSet (itemid);
			// An unknown set id returns at once, leaving the widgets as the previous SetData left
			// them.
			if (cset == null) return;

			txtName.text = FormatString.GetSetName (421, itemid);
			txtEffect.text = FormatString.TextEffectTitleValue (cset.abilityType, cset.abilityValue);
			
			for (int i = 0 ; i < imgIcons.Length ; i++) {
				// Slots beyond the set's length or holding a negative id are hidden; five buttons
				// with a three-entry set hide buttons 3 and 4.
				if(i >= cset.set.Length || cset.set[i] < 0){
					btnItems[i].gameObject.SetActive (false);
				}
				else{				
					int nClothId = cset.set[i];
					if (CustomizeMgr.SIsSelectCostume (iType, nClothId)) nSelect = i;
					// The equipped mark follows the player's current outfitId.
					if (DataHandler.PlayCostume.outfitId == nClothId) nSet = i;
					
					imgIcons[i].sprite = AddressableMgr.GetCosClothIcon (nClothId);
					imgNotHaves[i].enabled = !DataHandler.IsCosClothHave (nClothId);
					// Only the button of the selected item is disabled, because nSelect equals i
					// only on the pass that set it.
					btnItems[i].interactable = nSelect != i;
					btnItems[i].gameObject.SetActive (true);
					
					if (imgNotHaves[i].enabled) bAllHave = false;
				}
			}
		}
		else { // 무기
			
			TorbeLor.dCostumeSet cset = DataHandler.GetCosWeaponSet (itemid);
			if (cset == null) return;
			
			txtName.text = FormatString.GetSetName (422, itemid);
			txtEffect.text = FormatString.TextEffectTitleValue (cset.abilityType, cset.abilityValue);

			// Same loop as the outfit branch, with the equipped check made against weaponId
			// instead.
			for (int i = 0 ; i < imgIcons.Length ; i++) {
				if(i >= cset.set.Length || cset.set[i] < 0){
					btnItems[i].gameObject.SetActive (false);
				}
				else{
					int nWpnId = cset.set[i];
					if (CustomizeMgr.SIsSelectCostume (iType, nWpnId)) nSelect = i;
					if (DataHandler.PlayCostume.weaponId == nWpnId) nSet = i;

					imgIcons[i].sprite = AddressableMgr.GetCosWeaponIcon (nWpnId);
					imgNotHaves[i].enabled = !DataHandler.IsCosWeaponHave (nWpnId);
					btnItems[i].interactable = nSelect != i;
					btnItems[i].gameObject.SetActive (true);
					
					if (imgNotHaves[i].enabled) bAllHave = false;
				}
			}
		}

		// bAllHave also stays true when no slot is shown.
		if (bAllHave) {
			txtEffect.color = Global.CLR_White;
			effectBg.color = new Color (1f, 0.9294118f, 0.3764706f, 1.0f);
		}
		else {
			txtEffect.color = Global.CLR_FrontNotHave;
			effectBg.color = new Color (0.5568628f, 0.4470588f, 0.1843137f, 1.0f);
		}

		// Each marker moves onto its slot by copying the slot's anchoredPosition and is hidden
		// when no slot matched.
		if (nSelect >= 0) {
			rtrfSelect.anchoredPosition = rtrfItems[nSelect].anchoredPosition;
			rtrfSelect.gameObject.SetActive (true);
		}
		else
			rtrfSelect.gameObject.SetActive (false);
		
		if (nSet >= 0) {
			rtrfSet.anchoredPosition = rtrfItems[nSet].anchoredPosition;
			rtrfSet.gameObject.SetActive (true);
		}
		else
			rtrfSet.gameObject.SetActive (false);
	}

	public void OnBtnSelect (int ichildindex)
	{
		SoundMgr.PlaySfx (SoundName.BtnPress);
		// Passes the type, the set id and the tapped child index so CustomizeMgr can look up the
		// item.
		CustomizeMgr.SSelectCostume (iType, itemID, ichildindex);
	}
}
