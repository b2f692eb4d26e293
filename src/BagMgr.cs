/*
 * Runs the bag screen through one live instance kept in curMgr; the list cells and other screens
 * reach it through static S* methods, which mostly return early while no instance exists. Cells
 * map a row and column to an id at four per row, and gear ids come from the sorted ids of the
 * tab's type. Enhance, awaken, compose and compose-all go through SendGear, which raises iLoading
 * and holds the cover. Each reply then ends in GearChanged or AGearFail, which release both.
 * Extra-option rerolls pay and apply locally before the server answers, while box use saves play
 * data first and only then posts box/open.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using EnhancedUI;
using TMPro;
using UnityEngine;

/// <summary>
/// Bag screen: gear of each slot (select, equip, enhance, awaken, compose and compose all, extra-option reroll and auto-reroll kept through gear/*), consumable boxes (select, open through box/open), and the treasure cell buttons handed on to TreasureMgr.
/// </summary>
public class BagMgr : MonoBehaviour
{
	/// <summary>
	/// Set in Awake; the static entry points use it to reach the screen, so only the latest
	/// awakened instance is driven.
	/// </summary>
	private static BagMgr curMgr;

	// Cells per row of the gear and consumable lists.
	private const int I_Cols = 4;
	/// <summary>
	/// The consumable tab comes right after the seven gear tabs, so it equals the length of
	/// I_GearTypes.
	/// </summary>
	private const int I_TabConsume = 7;
	/// <summary>
	/// Gear type codes by tab index (tab 0 is 201, tab 6 is 223); S_GearPaths runs in the same
	/// order.
	/// </summary>
	private static readonly int[] I_GearTypes = { 201, 211, 212, 213, 221, 222, 223 };
	// The path segment of each gear type in the gear/* requests.
	private static readonly string[] S_GearPaths = { ZenlaVia.UrlApi.BagWeapon, ZenlaVia.UrlApi.BagCape, ZenlaVia.UrlApi.BagHat, ZenlaVia.UrlApi.BagShoes, ZenlaVia.UrlApi.BagEar, ZenlaVia.UrlApi.BagNeck, ZenlaVia.UrlApi.BagRing };

	/// <summary>
	/// Starts at 1 so every button guarded by iLoading &gt; 0 stays idle until Start brings it to
	/// 0; SendGear adds one per request and GearChanged or AGearFail takes it back.
	/// </summary>
	private int iLoading = 1;
	/// <summary>
	/// Captured by SendGear at send time; the success handlers apply the reply to this type, not to
	/// whatever tab is showing when it arrives.
	/// </summary>
	private int iGearType = 201;
	/// <summary>
	/// How many compose operations the count popup holds, from 1 to the copies divided by
	/// gearComposePrice.
	/// </summary>
	private int iComposeCount = 1;

	/// <summary>
	/// -1 until the first TabPress.
	/// </summary>
	private int iTab = -1;
	/// <summary>
	/// Gear id of the selection, -1 for none; each gear tab press resets it to the equipped gear of
	/// that type.
	/// </summary>
	private int iSelectGear = -1;
	/// <summary>
	/// Box id of the selection, -1 for none; it survives tab changes and is cleared by
	/// SSetUpdateConsume once the box is gone.
	/// </summary>
	private int iSelectConsume = -1;
	private int iUseCount = 1;
	/// <summary>
	/// The box/open request built on the popup's yes and held while play data is saved; null means
	/// nothing is waiting to be sent.
	/// </summary>
	private TorbeLor.nIdCnt consumePending = null;

	/// <summary>
	/// Sorted ids of boxes with a positive count, rebuilt by BuildConsumeList; consumable cells
	/// index it as row * 4 + col.
	/// </summary>
	private List<int> listConsume = new List<int>();
	/// <summary>
	/// Holds the auto-reroll run and which options it is looking for.
	/// </summary>
	private ExtraOptionReroll reroll = new ExtraOptionReroll();

	/// <summary>
	/// Treasure key whose enhance press is in progress, -1 for none, with its level taken at press
	/// time so the release can tell whether it rose.
	/// </summary>
	private int iTreasureKey = -1;
	private int iTreasureLevel = 0;
	private Action actionTreasureSucc;
	private Action actionTreasureFail;

	[SerializeField] private GameObject goPanel;
	[SerializeField] private GameObject goBadge;
	[SerializeField] private GameObject[] goTabs;
	[SerializeField] private TextMeshProUGUI txtTitle;
	[SerializeField] private TextMeshProUGUI txtSelName;
	[SerializeField] private TextMeshProUGUI txtSelInfo;
	[SerializeField] private TextMeshProUGUI txtEfcAddCost;
	[SerializeField] private TextMeshProUGUI txtEnhanceCost;
	[SerializeField] private TextMeshProUGUI txtAwakenCost;
	[SerializeField] private EfcAddItem[] efcItems;
	[SerializeField] private EScrController escrGear;
	[SerializeField] private EScrController escrConsume;
	[SerializeField] private EScrController escrOption;
	[SerializeField] private IVPpItemUse ppItemUse;
	[SerializeField] private IVPpItemUseTo ppItemUseTo;

	////////////////////////////////////////////////////////////////////////////////////////////////////

	private void Awake()	{ curMgr = this; }

	/// <summary>
	/// Hides the panel and both popups, initialises them and the extra-option items, then drops
	/// iLoading from 1 to 0 to unlock the gear buttons.
	/// </summary>
	private void Start()
	{
		if (goPanel != null) goPanel.SetActive(false);
		if (ppItemUse != null) { ppItemUse.Init(); ppItemUse.gameObject.SetActive(false); }
		if (ppItemUseTo != null) { ppItemUseTo.Init(); ppItemUseTo.gameObject.SetActive(false); }
		for (int i = 0; i < efcItems.Length; ++i) efcItems[i].Init();
		--iLoading;
	}

	/// <summary>
	/// Redraws texts only while the panel is open; a closed bag relocalizes on its next TabPress.
	/// </summary>
	public static void SReLocalize()	{ if (curMgr != null && curMgr.IsOpen()) curMgr.Localize(); }
	private void Localize()
	{
		txtTitle.text = LocalizationText.GetText("bag_title");
		escrGear.Localize();
		escrConsume.Localize();
		// The selected item's texts also hold localized strings, so they are rebuilt here too.
		ShowSelected();
	}

	private bool IsOpen()	{ return goPanel != null && goPanel.activeSelf; }

	////////////////////////////////////////////////////////////////////////////////////////////////////
	// Screen

	public static void SMoveBag(TorbeLor.eEventMoveType content)
	{
		// Event types map to tab indices in I_GearTypes order; event types not listed here leave
		// the bag as it is.
		if (curMgr == null) return;
		switch (content)
		{
			case TorbeLor.eEventMoveType.BagWeapon:		curMgr.OpenBag(0); break;
			case TorbeLor.eEventMoveType.BagArmorCape:	curMgr.OpenBag(1); break;
			case TorbeLor.eEventMoveType.BagArmorHat:	curMgr.OpenBag(2); break;
			case TorbeLor.eEventMoveType.BagArmorShoes:	curMgr.OpenBag(3); break;
			case TorbeLor.eEventMoveType.BagAccEar:		curMgr.OpenBag(4); break;
			case TorbeLor.eEventMoveType.BagAccNeck:	curMgr.OpenBag(5); break;
			case TorbeLor.eEventMoveType.BagAccRing:	curMgr.OpenBag(6); break;
			case TorbeLor.eEventMoveType.BagConsume:	curMgr.OpenBag(I_TabConsume); break;
		}
	}

	/// <summary>
	/// The panel must be active before TabPress so the lists it loads are shown.
	/// </summary>
	public void OpenBag(int itab)
	{
		goPanel.SetActive(true);
		SoundMgr.PlaySfx(SoundName.BtnPress);
		TabPress(itab);
	}

	public void CloseBag()
	{
		if (!IsOpen()) return;
		// Auto reroll is stopped first, so no reroll runs on after the screen is hidden.
		reroll.StopAuto(this);
		goPanel.SetActive(false);
		SoundMgr.PlaySfx(SoundName.BtnPress);
	}

	/// <summary>
	/// Tabs 0..6 are the gear slots 201..223, tab 7 the consumables.
	/// </summary>
	public void TabPress(int itab)
	{
		// Refused during auto reroll, because its callbacks read the selected gear through iTab
		// and iSelectGear, and a tab change would point them at other gear.
		if (reroll.bAuto) return;
		iTab = itab;
		for (int i = 0; i < goTabs.Length; ++i) goTabs[i].SetActive(i == itab);

		// One entry per row of four cells: with 9 items, i = 0, 1, 2 pass (0, 4 and 8 are below
		// 9), giving three rows.
		SmallList<int> rows = new SmallList<int>();
		if (itab == I_TabConsume)
		{
			BuildConsumeList();
			for (int i = 0; i * I_Cols < listConsume.Count; ++i) rows.Add(i);
			escrConsume.LoadDatas(rows);
		}
		else
		{
			// itab must be 0..6 here; any other value indexes past I_GearTypes.
			int itype = I_GearTypes[itab];
			int icount = GetGearIds(itype).Count;
			for (int i = 0; i * I_Cols < icount; ++i) rows.Add(i);
			escrGear.SetType(itype);
			escrGear.LoadDatas(rows);
			// The selection jumps to the gear equipped in this slot, which may be -1 when none is.
			iSelectGear = DataHandler.GetEquipedGear(itype);

			// The option list gets one row per reroll option and shares the scroller type 200.
			SmallList<int> options = new SmallList<int>();
			for (int i = 0; i < reroll.Count(); ++i) options.Add(i);
			escrOption.SetType(200);
			escrOption.LoadDatas(options);
		}
		Localize();
	}

	/// <summary>
	/// Falls back to 201 while iTab is -1 or on the consumable tab, so callers always get a valid
	/// gear type.
	/// </summary>
	private int GetTabGearType()	{ return iTab >= 0 && iTab < I_GearTypes.Length ? I_GearTypes[iTab] : I_GearTypes[0]; }

	/// <summary>
	/// IndexOf gives -1 for a type not in I_GearTypes; Max turns that into 0, so such a type gets
	/// the weapon path.
	/// </summary>
	private static string GetGearPath(int itype)	{ return S_GearPaths[Mathf.Max(0, System.Array.IndexOf(I_GearTypes, itype))]; }

	/// <summary>
	/// Built again on every call, so a cell's row and column always map into the current ids in
	/// ascending order; a missing dictionary gives an empty list.
	/// </summary>
	private static List<int> GetGearIds(int itype)
	{
		List<int> ids = new List<int>();
		var dic = DataHandler.GetGearEquips(itype);
		if (dic != null) ids.AddRange(dic.Keys);
		ids.Sort();
		return ids;
	}

	/// <summary>
	/// Both costs start as "-" and get a number only when the action is possible for owned gear.
	/// </summary>
	private void ShowSelected()
	{
		txtEnhanceCost.text = "-";
		txtAwakenCost.text = "-";
		if (iTab == I_TabConsume)
		{
			// Boxes are named as goods of type 600, and their info line is the owned count.
			if (iSelectConsume < 0) { txtSelName.text = ""; txtSelInfo.text = ""; return; }
			txtSelName.text = FormatString.GetGoodsName(600, iSelectConsume);
			txtSelInfo.text = FormatString.StringFormat("x{0}", DataHandler.GetBoxCount(iSelectConsume));
			return;
		}

		int itype = GetTabGearType();
		// Nothing is shown when there is no selection or the data has no such gear.
		TorbeLor.dGear gear = iSelectGear < 0 ? null : DataHandler.GetGearEquip(itype, iSelectGear);
		if (gear == null) { txtSelName.text = ""; txtSelInfo.text = ""; return; }
		txtSelName.text = FormatString.GetGoodsName(itype, iSelectGear);
		txtSelInfo.text = FormatString.CombineAllString(FormatString.TextLvPerMax(gear.level, DataHandler.GetGearMaxLv(itype, gear.id)), " ",
			FormatString.StringFormat(LocalizationText.GetText("all_awakenopen"), gear.awaken), " x", gear.count.ToString());
		// The level cap comes from DataHandler for this gear, so a maxed gear keeps "-" as its
		// enhance cost.
		if (gear.have && gear.level < DataHandler.GetGearMaxLv(itype, gear.id)) txtEnhanceCost.text = GetEnhanceCost(gear).ToString();
		if (gear.have && gear.awaken < gear.maxAwaken) txtAwakenCost.text = GetAwakenCost(gear).ToString();
		for (int i = 0; i < efcItems.Length; ++i)
		{
			// Extra lines count from awaken 2 on (DataHandler.CalcGearEquipExtra): line i opens at awaken i + 2.
			bool bopen = gear.extraEffects != null && i < gear.extraEffects.Length && i < gear.awaken - 1;
			// Each item shows the awaken it needs (i + 2); with awaken 3 items 0 and 1 are open
			// and item 2 shows 4; past the end of extraEffects the effect is -1.
			efcItems[i].SetCondition(i + 2);
			efcItems[i].SetOpen(bopen);
			efcItems[i].SetEffect(gear.extraEffects != null && i < gear.extraEffects.Length ? gear.extraEffects[i] : -1);
		}
		// The reroll cost depends on the locked lines of this gear, so it is redrawn with it.
		SSetEfcAddCost();
	}

	////////////////////////////////////////////////////////////////////////////////////////////////////
	// Gear

	public static int SGetGearId(int itype, int row, int col)
	{
		// Static and free of curMgr: row 2, col 1 gives index 9, and -1 comes back past the last
		// id.
		List<int> ids = GetGearIds(itype);
		int index = row * I_Cols + col;
		return index < ids.Count ? ids[index] : -1;
	}

	/// <summary>
	/// A negative id never matches, so empty cells are never drawn as selected.
	/// </summary>
	public static bool SIsSelectGear(int id)	{ return curMgr != null && id >= 0 && curMgr.iSelectGear == id; }

	/// <summary>
	/// First tap selects the gear, a tap on the selected one equips it.
	/// </summary>
	public static void SSelectGear(int itype, int row, int col)
	{
		// The new mark is cleared on any tap of a real cell, and the id is compared before it is
		// stored, so only a second tap on the same gear equips it.
		if (curMgr == null) return;
		int id = SGetGearId(itype, row, col);
		if (id < 0) return;
		DataHandler.RemoveGearNew(itype, id);
		if (curMgr.iSelectGear == id) curMgr.EquipGear(itype, id);
		curMgr.iSelectGear = id;
		curMgr.escrGear.scroller.RefreshActiveCellViews();
		curMgr.ShowSelected();
	}

	/// <summary>
	/// Equips the selection of the current tab; nothing happens without a selection.
	/// </summary>
	public void OnBtnEquip()	{ if (iSelectGear >= 0) EquipGear(GetTabGearType(), iSelectGear); }

	private void EquipGear(int itype, int id)
	{
		// When DataHandler refuses, for example for gear not owned, a toast shows and stats stay
		// as they are.
		if (!DataHandler.EquipGear(itype, id))
		{
			GameUIMgr.SOpenToast(LocalizationText.GetText("msg_nothave"), 2f, 1);
			return;
		}
		// Battle stats and the info screen are recomputed after every equip, then the cells redraw
		// to move the equipped mark.
		BattleMgr.StatRecalc();
		EnhanceMgr.SCalcMyInfoStat();
		escrGear.scroller.RefreshActiveCellViews();
		SoundMgr.PlaySfx(SoundName.BtnPress);
	}

	////////////////////////////////////////////////////////////////////////////////////////////////////
	// Gear enhance, awaken, compose

	/// <summary>
	/// Enhance stones for one level: the gear's level (Lv.N to N + 1 takes N).
	/// </summary>
	private static int GetEnhanceCost(TorbeLor.dGear gear)	{ return Mathf.Max(1, gear.level); }

	/// <summary>
	/// Awaken stones for the next awaken: the awaken it has (N to N + 1 takes N).
	/// </summary>
	private static int GetAwakenCost(TorbeLor.dGear gear)	{ return Mathf.Max(1, gear.awaken); }

	/// <summary>
	/// Null on the consumable tab, with no selection, or for gear not owned; enhance, awaken and
	/// compose act only on what this returns.
	/// </summary>
	private TorbeLor.dGear GetOwnedGear()
	{
		if (iTab < 0 || iTab == I_TabConsume || iSelectGear < 0) return null;
		TorbeLor.dGear gear = DataHandler.GetGearEquip(GetTabGearType(), iSelectGear);
		return gear != null && gear.have ? gear : null;
	}

	/// <summary>
	/// The gear that composing this one makes: the next grade, or grade 1 of the next rarity; -1 for the last gear.
	/// </summary>
	private static int GetComposeTo(int itype, TorbeLor.dGear gear)
	{
		// The last gear composes into nothing; below gradeMax the grade goes up, and at gradeMax
		// the rarity goes up at grade 1.
		if (gear.id == DataHandler.GetGearEquipLast(itype)) return -1;
		if (gear.grade < DataHandler.Const.gradeMax) return DataHandler.GetGearEquipByGrade(itype, gear.rarity, gear.grade + 1);
		return DataHandler.GetGearEquipByGrade(itype, gear.rarity + 1, 1);
	}

	/// <summary>
	/// 201 counts as weapon, 211 to 213 (below 220) as armor, and 221 to 223 as accessory.
	/// </summary>
	private static TorbeLor.eCondition GetComposeRecord(int itype)
	{
		if (itype == 201) return TorbeLor.eCondition.EquipComposeWeapon;
		return itype < 220 ? TorbeLor.eCondition.EquipComposeArmor : TorbeLor.eCondition.EquipComposeAcc;
	}

	/// <summary>
	/// Every call must be matched by GearChanged or AGearFail, which release the cover and take
	/// back the iLoading count; without that the gear buttons stay locked.
	/// </summary>
	private void SendGear(string url, Action<object, object> actionsucc, object request)
	{
		++iLoading;
		iGearType = GetTabGearType();
		CoverCamera.Hold();
		SvConnectManager.Instance.RequestSvPost(true, 0, ZenlaVia.UrlApi.GetUrl(url), typeof(TorbeLor.nGearReturn), actionsucc, AGearFail, request, true, true, -1);
	}

	/// <summary>
	/// The selected gear goes up one level for its enhance stones, up to the cap of its awaken.
	/// </summary>
	public void OnBtnEnhance()
	{
		// No second request while one is in flight or auto reroll runs.
		if (iLoading > 0 || reroll.bAuto) return;
		TorbeLor.dGear gear = GetOwnedGear();
		if (gear == null) return;
		// Cap and stones are checked locally first, so a request is sent only when it can succeed
		// here.
		if (gear.level >= DataHandler.GetGearMaxLv(GetTabGearType(), gear.id)) { GameUIMgr.SOpenToast(LocalizationText.GetText("msg_maxlv"), 2f, 1); return; }
		if (DataHandler.Goods.gearReinStone < GetEnhanceCost(gear)) { GameUIMgr.SOpenToast(LocalizationText.GetText("msg_lackgoods"), 2f, 1); return; }
		// The URL is the enhance prefix joined with the type's path, and the request asks for one
		// level.
		SendGear(FormatString.CombineAllString(ZenlaVia.UrlApi.BagGearEnhance, GetGearPath(GetTabGearType())), AEnhanceSucc, new TorbeLor.nIdCnt(gear.id, 1));
	}

	private void AEnhanceSucc(object result, object request)
	{
		TorbeLor.nGearReturn ret = result as TorbeLor.nGearReturn;
		// An empty reply goes down the failure path, so the cover and iLoading are still released.
		if (ret == null || ret.playGear == null) { AGearFail(new ZenlaVia.SvError(ZenlaVia.eErrorCode.NULL_OR_EMPTY), request); return; }
		DataHandler.SetGoods(ret.playCurrency);
		// Each returned gear gets its new level under the type captured at send time.
		for (int i = 0; i < ret.playGear.Length; ++i) DataHandler.LvUpGearEquip(iGearType, ret.playGear[i].sid, ret.playGear[i].lv, true);
		GearChanged(SoundName.ReinforceSuccess);
	}

	/// <summary>
	/// The selected gear awakens one step (a higher level cap, one more extra line) for one spare copy
	/// of itself and of each gear GetGearAwakenNeeds names, and awaken stones.
	/// </summary>
	public void OnBtnAwaken()
	{
		if (iLoading > 0 || reroll.bAuto) return;
		TorbeLor.dGear gear = GetOwnedGear();
		if (gear == null) return;
		int itype = GetTabGearType();
		if (gear.awaken >= gear.maxAwaken) { GameUIMgr.SOpenToast(LocalizationText.GetText("msg_maxawaken"), 2f, 1); return; }
		// Stones are checked first, then every id in needs must have a spare copy; &= keeps any
		// shortfall, and negative ids are skipped.
		bool bhave = DataHandler.Goods.gearAwakenStone >= GetAwakenCost(gear);
		int[] needs = DataHandler.GetGearAwakenNeeds(itype, gear.id);
		for (int i = 0; i < needs.Length; ++i) bhave &= needs[i] < 0 || DataHandler.GetGearEquip(itype, needs[i]).count >= 1;
		if (!bhave) { GameUIMgr.SOpenToast(LocalizationText.GetText("msg_lackgoods"), 2f, 1); return; }
		SendGear(FormatString.CombineAllString(ZenlaVia.UrlApi.BagGearAwaken, GetGearPath(itype)), AAwakenSucc, new TorbeLor.nIdCnt(gear.id, 1));
	}

	private void AAwakenSucc(object result, object request)
	{
		TorbeLor.nGearReturn ret = result as TorbeLor.nGearReturn;
		if (ret == null || ret.playGear == null) { AGearFail(new ZenlaVia.SvError(ZenlaVia.eErrorCode.NULL_OR_EMPTY), request); return; }
		DataHandler.SetGoods(ret.playCurrency);
		// The extra lines are recomputed after the update, since an awaken opens one more of them.
		DataHandler.UpdateGearEquipsPlay(iGearType, ret.playGear);
		DataHandler.CalcGearEquipExtra(iGearType);
		GearChanged(SoundName.ReinforceSuccess);
	}

	/// <summary>
	/// Composes the selected gear: the count popup turns gearComposePrice copies into one of the next gear, as many times as chosen.
	/// </summary>
	public void OnBtnCompose()
	{
		if (iLoading > 0 || reroll.bAuto) return;
		TorbeLor.dGear gear = GetOwnedGear();
		if (gear == null) return;
		int ito = GetComposeTo(GetTabGearType(), gear);
		// Composing needs a next gear and at least gearComposePrice copies.
		if (ito < 0 || gear.count < DataHandler.Const.gearComposePrice) { GameUIMgr.SOpenToast(LocalizationText.GetText("msg_lackgoods"), 2f, 1); return; }
		// Each opening starts at one compose.
		iComposeCount = 1;
		string strcompose = LocalizationText.GetText("bag_compose");
		// The callbacks are minus, plus, minimum and maximum (int.MaxValue, clamped in
		// SetComposeCount), then yes runs ComposeGear.
		ppItemUseTo.Open(new TorbeLor.nGoods(GetTabGearType(), gear.id, gear.count), new TorbeLor.nGoods(GetTabGearType(), ito, 1),
			() => SetComposeCount(iComposeCount - 1), () => SetComposeCount(iComposeCount + 1),
			() => SetComposeCount(1), () => SetComposeCount(int.MaxValue),
			ComposeGear, null, strcompose, strcompose, null);
		SetComposeCount(1);
	}

	private void SetComposeCount(int icount)
	{
		TorbeLor.dGear gear = GetOwnedGear();
		if (gear == null) return;
		// With 7 copies and a price of 3 the top is 7 / 3 = 2, so int.MaxValue becomes 2; below
		// the price, Max keeps the range at 1.
		iComposeCount = Mathf.Clamp(icount, 1, Mathf.Max(1, gear.count / DataHandler.Const.gearComposePrice));
		// The popup gets the copies owned, the copies used (count times price) and the number of
		// composes.
		ppItemUseTo.SetCount(gear.count, iComposeCount * DataHandler.Const.gearComposePrice, iComposeCount);
	}

	private void ComposeGear()
	{
		TorbeLor.dGear gear = GetOwnedGear();
		// Selection and iLoading are read again, because yes can come after other actions changed
		// them.
		if (gear == null || iLoading > 0) return;
		SendGear(FormatString.CombineAllString(ZenlaVia.UrlApi.BagGearCompose, GetGearPath(GetTabGearType())), AComposeSucc, new TorbeLor.nIdCnt(gear.id, iComposeCount));
	}

	/// <summary>
	/// Composes every gear of the tab's type that has gearComposePrice spare copies, lowest first.
	/// </summary>
	public void OnBtnComposeAll()
	{
		if (iLoading > 0 || reroll.bAuto || iTab < 0 || iTab == I_TabConsume) return;
		if (!DataHandler.IsGearComposable(GetTabGearType())) { GameUIMgr.SOpenToast(LocalizationText.GetText("msg_lackgoods"), 2f, 1); return; }
		// This path is built with StringFormat rather than joined, and the request carries the
		// gear type instead of a gear id.
		SendGear(FormatString.StringFormat(ZenlaVia.UrlApi.BagGearComposeAll, GetGearPath(GetTabGearType())), AComposeSucc, new TorbeLor.nIdCnt(GetTabGearType()));
	}

	private void AComposeSucc(object result, object request)
	{
		TorbeLor.nGearReturn ret = result as TorbeLor.nGearReturn;
		if (ret == null || ret.playGear == null) { AGearFail(new ZenlaVia.SvError(ZenlaVia.eErrorCode.NULL_OR_EMPTY), request); return; }
		DataHandler.SetGoods(ret.playCurrency);
		DataHandler.UpdateGearEquipsPlay(iGearType, ret.playGear);
		int imade = 0;
		// The number made is the sum of propertyCount over the returned goods, and it is recorded
		// under the condition for this gear type.
		for (int i = 0; ret.result != null && i < ret.result.Length; ++i) imade += (int)ret.result[i].propertyCount;
		DataHandler.AddRecord(GetComposeRecord(iGearType), imade);
		MissionMgr.SRefreshMission();
		// Missions are refreshed and play data saved before the result popup opens, then the badge
		// is redrawn for the new gear.
		SingleMgr.CheckSaveData(true);
		GearChanged(SoundName.ReinforceSuccess);
		GameUIMgr.SOpenPopupGoods(ret.result, null, LocalizationText.GetText("bag_compose"));
		SSetBadge();
	}

	/// <summary>
	/// Releases what SendGear took and shows a failure toast; local gear and goods are left
	/// unchanged.
	/// </summary>
	private void AGearFail(ZenlaVia.SvError error, object request)
	{
		CoverCamera.Release();
		--iLoading;
		GameUIMgr.SOpenToast(LocalizationText.GetText("msg_fail"), 2f, 1);
	}

	/// <summary>
	/// The shared end of every gear success: release, recompute stats, redraw the list on a gear
	/// tab and the selected panel, then play the given sound.
	/// </summary>
	private void GearChanged(SoundName strsfx)
	{
		CoverCamera.Release();
		--iLoading;
		BattleMgr.StatRecalc();
		EnhanceMgr.SCalcMyInfoStat();
		if (iTab >= 0 && iTab != I_TabConsume) escrGear.scroller.RefreshActiveCellViews();
		ShowSelected();
		SoundMgr.PlaySfx(strsfx);
	}

	////////////////////////////////////////////////////////////////////////////////////////////////////
	// Gear extra options

	private bool[] GetChangable(TorbeLor.dGear gear)	{ return ExtraOptionReroll.GetChangable(gear.extraEffects.Length, gear.awaken - 1, efcItems); }

	/// <summary>
	/// awaken - 1 is the number of open lines, e.g. awaken 3 opens 2.
	/// </summary>
	private int GetLockedCount(TorbeLor.dGear gear)	{ return ExtraOptionReroll.CountLocked(GetChangable(gear), gear.awaken - 1); }

	/// <summary>
	/// Like GetOwnedGear, but the gear must also have extra effects and awaken above 1, i.e. at
	/// least one open line.
	/// </summary>
	private TorbeLor.dGear GetSelectedGear()
	{
		if (iTab < 0 || iTab == I_TabConsume || iSelectGear < 0) return null;
		TorbeLor.dGear gear = DataHandler.GetGearEquip(GetTabGearType(), iSelectGear);
		if (gear == null || !gear.have || gear.extraEffects == null || gear.awaken <= 1) return null;
		return gear;
	}

	public static void SSetEfcAddCost()
	{
		if (curMgr == null) return;
		TorbeLor.dGear gear = curMgr.GetSelectedGear();
		// The cost grows with the number of locked lines and shows "-" when no gear can be
		// rerolled.
		curMgr.txtEfcAddCost.text = gear == null ? "-" : ExtraOptionReroll.GetCost(curMgr.GetLockedCount(gear), DataHandler.Const.gearExtraChangeStonePrice).ToString();
	}

	public void OnBtnEfcAdd()
	{
		if (reroll.bAuto) return;
		// A false from RerollOnce, no gear or not enough to pay, is shown as lacking goods.
		if (!RerollOnce()) GameUIMgr.SOpenToast(LocalizationText.GetText("msg_lackgoods"), 2f, 1);
	}

	/// <summary>
	/// Rolls, pays and shows at once; gear/extra/{type} keeps it (a refusal puts it back).
	/// </summary>
	private bool RerollOnce()
	{
		TorbeLor.dGear gear = GetSelectedGear();
		if (gear == null) return false;
		// The lock count is taken before paying, so the price checked, paid and reported to the
		// server is the same.
		int ilocked = GetLockedCount(gear);
		int iprice = DataHandler.Const.gearExtraChangeStonePrice;
		if (!ExtraOptionReroll.CanPay(ilocked, iprice)) return false;
		ExtraOptionReroll.Pay(ilocked, iprice);
		int itype = GetTabGearType();
		int id = gear.id;
		// The old lines are kept so the server call can send them and put them back on refusal.
		int[] before = gear.extraEffects;
		bool[] changable = GetChangable(gear);
		// Only changable lines get new values; gear.extraEffects is read after this, so the rolled
		// lines are what get sent.
		SetGearExtras(itype, id, ExtraOptionReroll.Reroll(before, changable));
		reroll.Send(FormatString.CombineAllString(ZenlaVia.UrlApi.BagGearEfcAdd, GetGearPath(itype)), id, before, gear.extraEffects, changable,
			ExtraOptionReroll.GetCost(ilocked, iprice), extras => SetGearExtras(itype, id, extras));
		SoundMgr.PlaySfx(SoundName.ReinforceSuccess);
		return true;
	}

	/// <summary>
	/// The order matters: store the lines, recompute the gear type's extras, recompute battle
	/// stats, then redraw.
	/// </summary>
	private void SetGearExtras(int itype, int id, int[] extras)
	{
		DataHandler.ChangeGearExtras(itype, id, extras);
		DataHandler.CalcGearEquipExtra(itype);
		BattleMgr.StatRecalc();
		ShowSelected();
	}

	public void OnBtnEfcAddAuto()
	{
		// The same button starts and stops auto reroll.
		if (reroll.bAuto) { reroll.StopAuto(this); return; }
		if (!reroll.HasSelected() || GetSelectedGear() == null) { GameUIMgr.SOpenToast(LocalizationText.GetText("msg_select_option"), 2f, 1); return; }
		// The callbacks re-read the selected gear on every step, and RerollOnce returning false
		// tells the run it cannot pay.
		reroll.StartAuto(this, () => GetSelectedGear()?.extraEffects, () => GetChangable(GetSelectedGear()), RerollOnce);
	}

	/// <summary>
	/// Static accessors let the option cells read and toggle the auto-reroll targets.
	/// </summary>
	public static bool GetEfcAddAuto()	{ return curMgr != null && curMgr.reroll.bAuto; }
	public static eEffectType SGetEfcAddAutoType(int index)	{ return curMgr != null ? curMgr.reroll.GetEffectType(index) : eEffectType.None; }
	public static bool SGetEfcAddAutoSelect(int index)	{ return curMgr != null && curMgr.reroll.IsSelected(index); }
	public static void SToggleSelect(int index, bool bselect)	{ if (curMgr != null) curMgr.reroll.Toggle(index, bselect); }

	////////////////////////////////////////////////////////////////////////////////////////////////////
	// Consumables

	private void BuildConsumeList()
	{
		listConsume.Clear();
		var counts = DataHandler.GetBoxCounts();
		if (counts != null)
		{
			// Boxes with a count of zero or less are left out, so an empty box gets no cell.
			foreach (var pair in counts) if (pair.Value > 0) listConsume.Add(pair.Key);
		}
		listConsume.Sort();
	}

	public static int SGetConsumeId(int row, int col)
	{
		if (curMgr == null) return -1;
		int index = row * I_Cols + col;
		// -1 past the end of the list marks an empty cell.
		return index < curMgr.listConsume.Count ? curMgr.listConsume[index] : -1;
	}

	public static bool SIsSelectConsume(int id)	{ return curMgr != null && id >= 0 && curMgr.iSelectConsume == id; }

	/// <summary>
	/// First tap selects the box, a tap on the selected one opens the use popup.
	/// </summary>
	public static void SSelectConsume(int row, int col)
	{
		if (curMgr == null) return;
		int id = SGetConsumeId(row, col);
		if (id < 0) return;
		DataHandler.RemoveBoxNew(id);
		// Captured before the assignment, so only a second tap on the same box opens the use
		// popup.
		bool bsecond = curMgr.iSelectConsume == id;
		curMgr.iSelectConsume = id;
		curMgr.escrConsume.scroller.RefreshActiveCellViews();
		curMgr.ShowSelected();
		if (bsecond) curMgr.OnBtnUse();
	}

	public static void SSetUpdateConsume()
	{
		if (curMgr == null) return;
		curMgr.BuildConsumeList();
		// A selection whose box ran out is dropped, so the panel does not show a box that is gone.
		if (!curMgr.listConsume.Contains(curMgr.iSelectConsume)) curMgr.iSelectConsume = -1;
		// The list reloads only while the consumable tab is showing.
		if (curMgr.iTab == I_TabConsume) curMgr.TabPress(I_TabConsume);
		SSetBadge();
	}

	public void OnBtnUse()
	{
		// No popup without a selected box that is still owned.
		if (iSelectConsume < 0 || DataHandler.GetBoxCount(iSelectConsume) <= 0) return;
		iUseCount = 1;
		// The callbacks are minus, plus, minimum, maximum (all owned boxes) and yes (UseConsume).
		ppItemUse.Open(new TorbeLor.nGoods(600, iSelectConsume, DataHandler.GetBoxCount(iSelectConsume)),
			() => SetUseCount(iUseCount - 1), () => SetUseCount(iUseCount + 1),
			() => SetUseCount(1), () => SetUseCount(DataHandler.GetBoxCount(iSelectConsume)),
			UseConsume, null);
		SetUseCount(1);
	}

	private void SetUseCount(int icount)
	{
		int ihave = DataHandler.GetBoxCount(iSelectConsume);
		// With 5 boxes a request of 9 becomes 5 and a request of 0 becomes 1.
		iUseCount = Mathf.Clamp(icount, 1, Mathf.Max(1, ihave));
		ppItemUse.SetCount(ihave, iUseCount);
	}

	/// <summary>
	/// Yes of the use popup: the play data is saved first, then box/open is sent (SUseConsumeSv).
	/// </summary>
	private void UseConsume()
	{
		// The count is fixed at yes; the cover stays held until the reply to box/open arrives.
		consumePending = new TorbeLor.nIdCnt(iSelectConsume, iUseCount);
		CoverCamera.Hold();
		SingleMgr.SaveDataBagConsume();
	}

	public static void SUseConsumeSv()	{ if (curMgr != null) curMgr.UseConsumeSv(); }
	private void UseConsumeSv()
	{
		// With nothing pending no request is made, so a save that completes without a prior yes
		// sends nothing.
		if (consumePending == null) return;
		SvConnectManager.Instance.RequestSvPost(true, 0, ZenlaVia.UrlApi.GetUrl("box/open"), typeof(TorbeLor.nGoodsGet), AUseConsumeSucc, AUseConsumeFail, consumePending, true, true, -1);
	}

	private void AUseConsumeSucc(object result, object request)
	{
		// The cover is released first, so it comes down even when the reply is empty.
		CoverCamera.Release();
		TorbeLor.nGoodsGet ret = result as TorbeLor.nGoodsGet;
		TorbeLor.nIdCnt used = request as TorbeLor.nIdCnt;
		consumePending = null;
		if (ret == null || used == null) { GameUIMgr.SOpenToast(LocalizationText.GetText("msg_fail"), 2f, 1); return; }

		// The requested count is taken off locally, the rewards added and the data saved before
		// the list rebuilds.
		DataHandler.SubBox(used.sid, used.cnt);
		DataHandler.AddGoods(ret.result, ret.playCurrency, true);
		DataHandler.SaveData();
		GameUIMgr.SOpenPopupGoods(ret.result, null, LocalizationText.GetText("all_use"));
		SSetUpdateConsume();
	}

	private void AUseConsumeFail(ZenlaVia.SvError error, object request)
	{
		CoverCamera.Release();
		// Nothing pending remains, and local boxes keep their count.
		consumePending = null;
		GameUIMgr.SOpenToast(LocalizationText.GetText("msg_fail"), 2f, 1);
	}

	////////////////////////////////////////////////////////////////////////////////////////////////////
	// Badge

	/// <summary>
	/// The bag badge shows while any new gear or box is owned.
	/// </summary>
	public static void SSetBadge()
	{
		if (curMgr == null || curMgr.goBadge == null) return;
		bool bon = DataHandler.IsBoxNewHave();
		// The loop stops at the first gear type with something new.
		for (int i = 0; !bon && i < I_GearTypes.Length; ++i) bon = DataHandler.IsGearNewHave(I_GearTypes[i]);
		curMgr.goBadge.SetActive(bon);
	}

	////////////////////////////////////////////////////////////////////////////////////////////////////
	// Treasure cells (EScrTreasure) hand on to TreasureMgr

	public static void SOnBtnTreasureEnhanceDown(int key, Action actionsucc, Action actionfail)
	{
		// The key, current level and callbacks are kept for the release; TreasureMgr gets the
		// press even when no bag instance exists.
		if (curMgr != null)
		{
			TorbeLor.dTreasure trs = DataHandler.GetGearTreasure(key);
			curMgr.iTreasureKey = key;
			curMgr.iTreasureLevel = trs != null ? trs.level : 0;
			curMgr.actionTreasureSucc = actionsucc;
			curMgr.actionTreasureFail = actionfail;
		}
		TreasureMgr.SOnBtnTreasureEnhanceDown(key);
	}

	/// <summary>
	/// On release the cell plays its success effect when the held enhance raised the level.
	/// </summary>
	public static void SOnBtnTreasureEnhanceUp(int key)
	{
		// TreasureMgr handles the release first, so the level read next includes its last step.
		TreasureMgr.SOnBtnTreasureEnhanceUp(key);
		if (curMgr == null || curMgr.iTreasureKey != key) return;
		TorbeLor.dTreasure trs = DataHandler.GetGearTreasure(key);
		Action action = trs != null && trs.level > curMgr.iTreasureLevel ? curMgr.actionTreasureSucc : curMgr.actionTreasureFail;
		// The key is cleared before the callback runs, so a second release of the same press does
		// nothing.
		curMgr.iTreasureKey = -1;
		if (action != null) action();
	}

	/// <summary>
	/// Sale is handled by TreasureMgr alone.
	/// </summary>
	public static void SSellTreasure(int key)	{ TreasureMgr.SSellTreasure(key); }
}
