/*
 * Shows one auto-use effect option as a toggle row. iType 200, 241 or 900 decides which manager,
 * BagMgr, PetMgr or GuardianMgr, supplies the name and selected state and receives toggle changes.
 * Any other iType leaves the row untouched.
 */
using UnityEngine;
using UnityEngine.UI;

using TMPro;

public class EScrEfcOption : EScrCell { // 스킬효과 자동사용 옵션 목록 Scroll View에 쓰임.

	Toggle tglSelect;
	TextMeshProUGUI txtCheck, txtName;
		
	public override void InitCell ()
	{
		tglSelect = GetComponent <Toggle>();
		txtCheck = transform.Find ("check").GetComponent <TextMeshProUGUI>();
		txtName = transform.Find ("txt").GetComponent <TextMeshProUGUI>();
	}

	public override void RefreshCellView ()
	{
		base.RefreshCellView ();
		SetData (itemID);
	}

	public override void SetData (int itemid)
	{
		itemID = itemid;

		if (iType == 200) {
			txtName.text = FormatString.TextEffectTitle (BagMgr.SGetEfcAddAutoType (itemid));
			SetSelected (BagMgr.SGetEfcAddAutoSelect (itemid));
		}
		else if (iType == 241) {
			txtName.text = FormatString.TextEffectTitle (PetMgr.SGetEfcAddAutoType (itemid));
			SetSelected (PetMgr.SGetEfcAddAutoSelect (itemid));
		}
		else if (iType == 900) {
			txtName.text = FormatString.TextEffectTitle (GuardianMgr.SGetEfcAddAutoType (itemid));
			SetSelected (GuardianMgr.SGetEfcAddAutoSelect (itemid));
		}
	}

	public void SetText (string strtext)
	{
		txtName.text = strtext;
	}

	public bool IsSelected ()
	{
		return tglSelect.isOn;
	}

	public void SetSelected (bool bselect)
	{
		txtCheck.enabled = bselect;
		if (bselect)
			txtName.color = Global.CLR_TextYellow;
		else
			txtName.color = Global.CLR_White;
		// Setting the toggle without notify keeps a redraw from firing its change event and
		// writing the same state back through ToggleSelect.
		tglSelect.SetIsOnWithoutNotify (bselect);
	}

	public void SetToggle ()
	{
		tglSelect.isOn = true;
	}

	/// <summary>
	/// Passes the new state to the same manager SetData reads from; the check mark and colour
	/// change only when SetSelected runs.
	/// </summary>
	public void ToggleSelect (bool bselect)
	{
		SoundMgr.PlaySfx (SoundName.BtnPress);
		if (iType == 200) {
			BagMgr.SToggleSelect (itemID, bselect);
		}
		else if (iType == 241) {
			PetMgr.SToggleSelect (itemID, bselect);
		}
		else if (iType == 900) {
			GuardianMgr.SToggleSelect (itemID, bselect);
		}
	}
}
