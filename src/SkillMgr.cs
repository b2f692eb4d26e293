/*
 * Runs the skill screen: it lists active (251) or passive (252) skill ids in rows of four, tracks
 * one selected skill, puts learned active skills into or out of the preset in use, and sends
 * enhance and awaken requests whose answers are applied to local data. The static S-methods reach
 * the screen through curMgr, the instance whose Awake ran last, and do nothing while it is null.
 * iType and iSelectSkill decide what ShowSelected displays. iLoading blocks further enhance or
 * awaken taps until the pending answer or failure arrives. A preset edit always goes through
 * ApplyPreset, which saves play data, resets the battle presets and redraws the cells.
 */
using System.Collections.Generic;
using EnhancedUI;
using TMPro;
using UnityEngine;

/// <summary>
/// Skill screen: active (251) and passive (252) skill lists, selection, the skill presets (equip into PlayData.skillPresets, switch preset), skill enhance (skill stones) and active-skill awaken (awaken skill stones, with the armor GetSkillAwakenNeeds names owned).
/// </summary>
public class SkillMgr : MonoBehaviour
{
	private static SkillMgr curMgr;

	/// <summary>
	/// A skill at row r and column c is entry r * 4 + c of the sorted id list.
	/// </summary>
	private const int I_Cols = 4;
	private const int I_TypeActive = 251;
	private const int I_TypePassive = 252;
	// Skill stones per enhance (times rarity and level) and awaken skill stones per awaken (times the awaken); Api.Pet.cs asks the same.
	private const int I_EnhanceStones = 1;
	private const int I_AwakenStones = 5;
	// The armor types of GetSkillAwakenNeeds, in its order: hat, cape, shoes.
	private static readonly int[] I_NeedTypes = { 212, 211, 213 };

	/// <summary>
	/// The type code doubles as the goods type for names, levels, rarity and max level.
	/// </summary>
	private int iType = I_TypeActive;
	/// <summary>
	/// -1 means no skill is selected.
	/// </summary>
	private int iSelectSkill = -1;
	/// <summary>
	/// Counts enhance or awaken requests still waiting for an answer.
	/// </summary>
	private int iLoading = 0;

	[SerializeField] private GameObject goPanel;
	[SerializeField] private TextMeshProUGUI txtTitle;
	[SerializeField] private TextMeshProUGUI txtSelName;
	[SerializeField] private TextMeshProUGUI txtSelInfo;
	[SerializeField] private TextMeshProUGUI txtPreset;
	[SerializeField] private TextMeshProUGUI txtEnhanceCost;
	[SerializeField] private TextMeshProUGUI txtAwakenCost;
	[SerializeField] private EScrController escrSkill;

	////////////////////////////////////////////////////////////////////////////////////////////////////

	private void Awake()	{ curMgr = this; }

	private void Start()
	{
		if (goPanel != null) goPanel.SetActive(false);
	}

	/// <summary>
	/// A closed screen is not relocalized here; Localize runs again when TabPress reopens it.
	/// </summary>
	public static void SReLocalize()	{ if (curMgr != null && curMgr.IsOpen()) curMgr.Localize(); }
	private void Localize()
	{
		txtTitle.text = LocalizationText.GetText(iType == I_TypeActive ? "skill_active" : "skill_passive");
		// usePreset is zero-based, so preset 0 is shown as 1.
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
		// Any move type other than skillPassive opens the active tab.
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
		int itype = itab == 0 ? I_TypeActive : I_TypePassive;
		if (itype != iType) iSelectSkill = -1;	// ids repeat across the two lists
		iType = itype;
		SmallList<int> rows = new SmallList<int>();
		// Gives ceil(count / 4) rows; with 9 skills, rows 0, 1 and 2 pass the test (0, 4 and 8 are
		// below 9), and the last row holds one skill.
		for (int i = 0; i * I_Cols < GetSkillIds(iType).Count; ++i) rows.Add(i);
		escrSkill.SetType(iType);
		escrSkill.LoadDatas(rows);
		Localize();
	}

	/// <summary>
	/// Builds a fresh list on each call; a missing dictionary yields an empty list.
	/// </summary>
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
		// Sorting keeps the id order the same on every call, so a row and column always map to the
		// same skill.
		ids.Sort();
		return ids;
	}

	private void ShowSelected()
	{
		txtEnhanceCost.text = "";
		txtAwakenCost.text = "";
		if (iSelectSkill < 0) { txtSelName.text = ""; txtSelInfo.text = ""; return; }
		txtSelName.text = FormatString.GetGoodsName(iType, iSelectSkill);
		int ilevel = GetLevel(iType, iSelectSkill);
		txtSelInfo.text = FormatString.TextLvPerMax(ilevel, DataHandler.GetSkillMaxLv(iType, iSelectSkill));
		// Unlearned skills (level 0) show no costs.
		if (ilevel <= 0) return;
		txtEnhanceCost.text = FormatString.TextCntPer(DataHandler.Goods.skillReinStone.ToString(), GetEnhancePrice(iType, iSelectSkill).ToString());
		TorbeLor.dSkillActive skill = iType == I_TypeActive ? DataHandler.GetSkillActive(iSelectSkill) : null;
		// Awaken cost is shown only for active skills with awaken steps left: the next step
		// number, the next step's level cap, and owned against needed stones.
		if (skill != null && skill.awaken < DataHandler.GetSkillAwakens().Length)
			txtAwakenCost.text = FormatString.StringFormat("{0} {1} {2}", FormatString.StringFormat(LocalizationText.GetText("all_awakenopen"), skill.awaken + 1),
				FormatString.TextLv(DataHandler.GetSkillAwakenNext(iType, iSelectSkill).maxLv), FormatString.TextCntPer(DataHandler.Goods.skillAwakenStone.ToString(), GetAwakenPrice(skill).ToString()));
	}

	/// <summary>
	/// A skill with no data reads as level 0, which the enhance, equip and cost code treats as not
	/// learned.
	/// </summary>
	private static int GetLevel(int itype, int id)
	{
		if (itype == I_TypeActive)
		{
			TorbeLor.dSkillActive skill = DataHandler.GetSkillActive(id);
			return skill != null ? skill.level : 0;
		}
		TorbeLor.dSkillPassive passive = DataHandler.GetSkillPassive(id);
		return passive != null ? passive.level : 0;
	}

	////////////////////////////////////////////////////////////////////////////////////////////////////
	// Skills and presets

	public static int SGetSkillId(int itype, int row, int col)
	{
		List<int> ids = GetSkillIds(itype);
		int index = row * I_Cols + col;
		// Cells past the end get -1; with 9 ids, row 2, column 1 is index 9 and returns -1.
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
		// Toggling needs a second tap on the same id in the active list; the type check keeps a
		// passive id that equals the selected active id from equipping it.
		if (curMgr.iSelectSkill == id && itype == I_TypeActive) curMgr.ToggleEquip(id);
		curMgr.iType = itype;
		curMgr.iSelectSkill = id;
		// Redraws the cells so the selection mark moves.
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
		// A slot value of -1 marks an empty slot: an equipped skill is cleared to -1, otherwise
		// the first -1 slot takes the id.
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
		// An out-of-range preset index is ignored.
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

	////////////////////////////////////////////////////////////////////////////////////////////////////
	// Enhance and awaken

	private static int GetEnhancePrice(int itype, int id)	{ return I_EnhanceStones * DataHandler.GetSkillRarity(itype, id) * GetLevel(itype, id); }
	/// <summary>
	/// Example: at awaken 2 the next awaken costs 10 stones; at awaken 0 it costs nothing.
	/// </summary>
	private static int GetAwakenPrice(TorbeLor.dSkillActive skill)	{ return I_AwakenStones * skill.awaken; }

	/// <summary>
	/// One level of the selected skill for skill stones, up to GetSkillMaxLv (an active skill's cap
	/// rises with its awaken).
	/// </summary>
	public void OnBtnEnhance()
	{
		// Only one enhance or awaken request may be pending at a time.
		if (iLoading > 0 || iSelectSkill < 0) return;
		int ilevel = GetLevel(iType, iSelectSkill);
		if (ilevel <= 0) { GameUIMgr.SOpenToast(LocalizationText.GetText("msg_nothave"), 2f, 1); return; }
		if (ilevel >= DataHandler.GetSkillMaxLv(iType, iSelectSkill)) { GameUIMgr.SOpenToast(LocalizationText.GetText("msg_maxlevel"), 2f, 1); return; }
		if (DataHandler.Goods.skillReinStone < GetEnhancePrice(iType, iSelectSkill)) { GameUIMgr.SOpenToast(LocalizationText.GetText("msg_lackgoods"), 2f, 1); return; }

		// The type is copied because iType can change, for example after a tab switch, before the
		// answer arrives.
		int itype = iType;
		TorbeLor.nIdLv req = new TorbeLor.nIdLv(iSelectSkill);
		req.lv = ilevel + 1;
		RequestGrow(itype == I_TypeActive ? ZenlaVia.UrlApi.SkillEnhanceActive : ZenlaVia.UrlApi.SkillEnhancePassive, req, row =>
		{
			// The stones are taken before LvUpSkill runs, so the price uses the old level and
			// matches the cost that was shown.
			DataHandler.SubSkillStone(GetEnhancePrice(itype, row.sid));
			DataHandler.LvUpSkill(itype, row.sid, row.lv);
			// A higher active level changes its cool time; a higher passive level changes stats.
			if (itype == I_TypeActive) BattleMgr.SRecalcSkillCool(row.sid);
			else BattleMgr.StatRecalc();
		});
	}

	/// <summary>
	/// The next awaken of the selected active skill for awaken skill stones, once the hat, cape and
	/// shoes that GetSkillAwakenNeeds names are owned; it raises the level cap and cuts the cool time.
	/// </summary>
	public void OnBtnAwaken()
	{
		if (iLoading > 0 || iSelectSkill < 0 || iType != I_TypeActive) return;
		TorbeLor.dSkillActive skill = DataHandler.GetSkillActive(iSelectSkill);
		if (skill == null || skill.level <= 0) { GameUIMgr.SOpenToast(LocalizationText.GetText("msg_nothave"), 2f, 1); return; }
		if (skill.awaken >= DataHandler.GetSkillAwakens().Length) { GameUIMgr.SOpenToast(LocalizationText.GetText("msg_maxlevel"), 2f, 1); return; }
		if (DataHandler.Goods.skillAwakenStone < GetAwakenPrice(skill)) { GameUIMgr.SOpenToast(LocalizationText.GetText("msg_lackgoods"), 2f, 1); return; }
		// Entry i of needs is paired with I_NeedTypes[i]; a negative entry needs nothing. The
		// first gear not owned is named in a toast and stops the awaken.
		int[] needs = DataHandler.GetSkillAwakenNeeds(I_TypeActive, iSelectSkill);
		for (int i = 0; i < needs.Length; ++i)
		{
			if (needs[i] < 0 || DataHandler.GetGearEquip(I_NeedTypes[i], needs[i]).have) continue;
			GameUIMgr.SOpenToast(FormatString.StringFormat("{0}: {1}", FormatString.GetGoodsName(I_NeedTypes[i], needs[i]), LocalizationText.GetText("msg_nothave")), 2f, 1);
			return;
		}

		// The price is fixed before sending, so the amount deducted is the pre-awaken price even
		// after AwakenSkill raises the awaken.
		int iprice = GetAwakenPrice(skill);
		TorbeLor.nIdLv req = new TorbeLor.nIdLv(iSelectSkill);
		// For awaken, lv carries the next awaken step, not a level.
		req.lv = skill.awaken + 1;
		RequestGrow(ZenlaVia.UrlApi.SkillAwakenActive, req, row =>
		{
			DataHandler.SubAwakenSkillStone(iprice);
			DataHandler.AwakenSkill(I_TypeActive, row.sid, row.awaken);
			BattleMgr.SRecalcSkillCool(row.sid);
		});
	}

	/// <summary>
	/// Each call holds the cover and raises iLoading once, and both answer paths release and lower
	/// them once. A null reply or a reply without playCharSkill counts as a failure and changes no
	/// local data.
	/// </summary>
	private void RequestGrow(string path, TorbeLor.nIdLv req, System.Action<TorbeLor.nIdLvInfo> succ)
	{
		++iLoading;
		CoverCamera.Hold();
		// Goes out as a data-saving POST, which defers SingleMgr's save while it is open, and is
		// decoded as nSkillReturn on the main thread.
		SvConnectManager.Instance.RequestSvPost(true, 0, ZenlaVia.UrlApi.GetUrl(path), typeof(TorbeLor.nSkillReturn), (result, request) =>
		{
			CoverCamera.Release();
			--iLoading;
			TorbeLor.nSkillReturn ret = result as TorbeLor.nSkillReturn;
			if (ret == null || ret.playCharSkill == null) { GameUIMgr.SOpenToast(LocalizationText.GetText("msg_fail"), 2f, 1); return; }
			succ(ret.playCharSkill);
			SoundMgr.PlaySfx(SoundName.ReinforceSuccess);
			escrSkill.scroller.RefreshActiveCellViews();
			ShowSelected();
		}, (error, request) =>
		{
			CoverCamera.Release();
			--iLoading;
			GameUIMgr.SOpenToast(LocalizationText.GetText("msg_fail"), 2f, 1);
		}, req);
	}
}
