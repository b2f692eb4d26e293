using System.Collections.Generic;
using EnhancedUI;
using TMPro;
using UnityEngine;

/// <summary>
/// Skill screen: active (251) and passive (252) skill lists, selection, and the skill presets (equip into PlayData.skillPresets, switch preset).
/// </summary>
public class SkillMgr : MonoBehaviour
{
	private static SkillMgr curMgr;

	private const int I_Cols = 4;
	private const int I_TypeActive = 251;
	private const int I_TypePassive = 252;

	private int iType = I_TypeActive;
	private int iSelectSkill = -1;

	[SerializeField] private GameObject goPanel;
	[SerializeField] private TextMeshProUGUI txtTitle;
	[SerializeField] private TextMeshProUGUI txtSelName;
	[SerializeField] private TextMeshProUGUI txtSelInfo;
	[SerializeField] private TextMeshProUGUI txtPreset;
	[SerializeField] private EScrController escrSkill;

	////////////////////////////////////////////////////////////////////////////////////////////////////

	private void Awake()	{ curMgr = this; }

	private void Start()
	{
		if (goPanel != null) goPanel.SetActive(false);
	}

	public static void SReLocalize()	{ if (curMgr != null && curMgr.IsOpen()) curMgr.Localize(); }
	private void Localize()
	{
		txtTitle.text = LocalizationText.GetText(iType == I_TypeActive ? "skill_active" : "skill_passive");
		txtPreset.text = FormatString.StringFormat(LocalizationText.GetText("preset_num"), DataHandler.PlayData.usePreset + 1);
		escrSkill.Localize();
		ShowSelected();
	}

	private bool IsOpen()	{ return goPanel != null && goPanel.activeSelf; }

	////////////////////////////////////////////////////////////////////////////////////////////////////
	// Screen

	public static void SMoveSkill(TorbeLor.eEventMoveType content)
	{
		if (curMgr == null) return;
		curMgr.OpenSkill(content == TorbeLor.eEventMoveType.skillPassive ? 1 : 0);
	}

	public void OpenSkill(int itab)
	{
		goPanel.SetActive(true);
		SoundMgr.PlaySfx(SoundName.BtnPress);
		TabPress(itab);
	}

	public void CloseSkill()
	{
		if (!IsOpen()) return;
		goPanel.SetActive(false);
		SoundMgr.PlaySfx(SoundName.BtnPress);
	}

	/// <summary>
	/// 0 active skills, 1 passive skills.
	/// </summary>
	public void TabPress(int itab)
	{
		iType = itab == 0 ? I_TypeActive : I_TypePassive;
		SmallList<int> rows = new SmallList<int>();
		for (int i = 0; i * I_Cols < GetSkillIds(iType).Count; ++i) rows.Add(i);
		escrSkill.SetType(iType);
		escrSkill.LoadDatas(rows);
		Localize();
	}

	private static List<int> GetSkillIds(int itype)
	{
		List<int> ids = new List<int>();
		if (itype == I_TypeActive)
		{
			var dic = DataHandler.GetSkillActives();
			if (dic != null) ids.AddRange(dic.Keys);
		}
		else
		{
			var dic = DataHandler.GetSkillPassives();
			if (dic != null) ids.AddRange(dic.Keys);
		}
		ids.Sort();
		return ids;
	}

	private void ShowSelected()
	{
		if (iSelectSkill < 0) { txtSelName.text = ""; txtSelInfo.text = ""; return; }
		txtSelName.text = FormatString.GetGoodsName(iType, iSelectSkill);
		int ilevel = 0;
		if (iType == I_TypeActive)
		{
			TorbeLor.dSkillActive skill = DataHandler.GetSkillActive(iSelectSkill);
			if (skill != null) ilevel = skill.level;
		}
		else
		{
			TorbeLor.dSkillPassive skill = DataHandler.GetSkillPassive(iSelectSkill);
			if (skill != null) ilevel = skill.level;
		}
		txtSelInfo.text = FormatString.TextLv(ilevel);
	}

	////////////////////////////////////////////////////////////////////////////////////////////////////
	// Skills and presets

	public static int SGetSkillId(int itype, int row, int col)
	{
		List<int> ids = GetSkillIds(itype);
		int index = row * I_Cols + col;
		return index < ids.Count ? ids[index] : -1;
	}

	public static bool SIsSelectSkill(int id)	{ return curMgr != null && id >= 0 && curMgr.iSelectSkill == id; }

	/// <summary>
	/// True when the active skill is in the preset in use.
	/// </summary>
	public static bool SIsSetSkill(int id)
	{
		if (id < 0) return false;
		return System.Array.IndexOf(DataHandler.PlayData.skillPresets[DataHandler.PlayData.usePreset], id) >= 0;
	}

	/// <summary>
	/// First tap selects the skill; a tap on the selected, learned active skill puts it into the
	/// preset in use (or takes it out).
	/// </summary>
	public static void SSelectSkill(int itype, int row, int col)
	{
		if (curMgr == null) return;
		int id = SGetSkillId(itype, row, col);
		if (id < 0) return;
		if (curMgr.iSelectSkill == id && itype == I_TypeActive) curMgr.ToggleEquip(id);
		curMgr.iType = itype;
		curMgr.iSelectSkill = id;
		curMgr.escrSkill.scroller.RefreshActiveCellViews();
		curMgr.ShowSelected();
	}

	public void OnBtnEquip()	{ if (iSelectSkill >= 0 && iType == I_TypeActive) ToggleEquip(iSelectSkill); }

	private void ToggleEquip(int id)
	{
		TorbeLor.dSkillActive skill = DataHandler.GetSkillActive(id);
		if (skill == null || skill.level <= 0) { GameUIMgr.SOpenToast(LocalizationText.GetText("msg_nothave"), 2f, 1); return; }

		int ipreset = DataHandler.PlayData.usePreset;
		int[] slots = DataHandler.PlayData.skillPresets[ipreset];
		int iset = System.Array.IndexOf(slots, id);
		if (iset >= 0)
		{
			DataHandler.EditSkillPreset(ipreset, iset, -1);
		}
		else
		{
			int iempty = System.Array.IndexOf(slots, -1);
			if (iempty < 0) { GameUIMgr.SOpenToast(LocalizationText.GetText("skill_slot_full"), 2f, 1); return; }
			DataHandler.EditSkillPreset(ipreset, iempty, id);
		}
		ApplyPreset();
		SoundMgr.PlaySfx(SoundName.BtnPress);
	}

	public void OnBtnPreset(int ipreset)
	{
		if (ipreset < 0 || ipreset >= DataHandler.PlayData.skillPresets.Length) return;
		DataHandler.ChangeSkillPreset(ipreset);
		ApplyPreset();
		Localize();
	}

	private void ApplyPreset()
	{
		DataHandler.PlayData.Save();
		BattleMgr.SResetSkillPreset();
		escrSkill.scroller.RefreshActiveCellViews();
	}

	/// <summary>
	/// The preset in use was changed elsewhere (preset popup): the list follows it.
	/// </summary>
	public static void SResetPreset()
	{
		if (curMgr == null) return;
		curMgr.escrSkill.scroller.RefreshActiveCellViews();
		curMgr.txtPreset.text = FormatString.StringFormat(LocalizationText.GetText("preset_num"), DataHandler.PlayData.usePreset + 1);
	}
}
