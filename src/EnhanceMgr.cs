using System;
using System.Collections;
using System.Collections.Generic;
using System.Numerics;
using EnhancedUI;
using TMPro;
using UnityEngine;

/// <summary>
/// Character enhance screen: gold stats, level-point stats (synced with char/enhance/point) and their reset, awaken slots with their presets (opened through "awaken"), reroll and auto-reroll (kept through "awaken/change"), and the enhance badge.
/// </summary>
public class EnhanceMgr : MonoBehaviour
{
	private static EnhanceMgr curMgr;

	private static readonly int[] I_Multis = { 1, 10, 100 };

	private int iLoading = 0;
	private int iTab = -1;
	private int iMultiGold = 1;
	private int iMultiPoint = 1;
	private int iSelected = 1;
	private bool bBadge = false;

	private TorbeLor.nIdEnhance pointPending = null;
	private bool bResetPending = false;

	// The awaken reroll waiting for its answer (one at a time): the lines it replaced and the stones it took, given back if refused.
	private int[] rerollBefore = null;
	private int iRerollCost = 0;

	private ExtraOptionReroll reroll = new ExtraOptionReroll();

	[SerializeField] private GameObject goPanel;
	[SerializeField] private GameObject goBadge;
	[SerializeField] private GameObject[] goTabs;
	[SerializeField] private TextMeshProUGUI txtTitle;
	[SerializeField] private TextMeshProUGUI txtPlayerLv;
	[SerializeField] private TextMeshProUGUI txtPlayerExp;
	[SerializeField] private TextMeshProUGUI txtAtk;
	[SerializeField] private TextMeshProUGUI txtHp;
	[SerializeField] private TextMeshProUGUI txtCrtDam;
	[SerializeField] private TextMeshProUGUI txtCrtRate;
	[SerializeField] private TextMeshProUGUI txtRerollCost;
	[SerializeField] private AwakenItem[] awakenItems;
	[SerializeField] private RareityAutoReroll[] rareityRerolls;
	[SerializeField] private EScrController escrGold;
	[SerializeField] private EScrController escrPoint;
	[SerializeField] private EScrController escrAwaken;
	[SerializeField] private EScrController escrAutoOption;

	////////////////////////////////////////////////////////////////////////////////////////////////////

	private void Awake()	{ curMgr = this; }

	private void Start()
	{
		if (goPanel != null) goPanel.SetActive(false);
		for (int i = 0; i < awakenItems.Length; ++i) { awakenItems[i].SetKey(i + 1); awakenItems[i].FirstOpen(); }
		foreach (RareityAutoReroll r in rareityRerolls) r.Init();
		SResetAwakenPreset();
		CheckBedge();
	}

	public static void SReLocalize()	{ if (curMgr != null && curMgr.IsOpen()) curMgr.Localize(); }
	private void Localize()
	{
		txtTitle.text = LocalizationText.GetText(FormatString.CombineAllString("enhance_tab", iTab.ToString()));
		escrGold.Localize();
		escrPoint.Localize();
		escrAwaken.Localize();
		foreach (AwakenItem item in awakenItems) item.Localize();
		foreach (RareityAutoReroll r in rareityRerolls) r.Localize();
		RefreshPlayerExpInfo();
		SCalcMyInfoStat();
		RecalculateRerollCost();
	}

	private bool IsOpen()	{ return goPanel != null && goPanel.activeSelf; }
	public static bool SIsOpen()	{ return curMgr != null && curMgr.IsOpen(); }

	////////////////////////////////////////////////////////////////////////////////////////////////////
	// Screen

	public static void SMoveEnhance(TorbeLor.eEventMoveType content)
	{
		if (curMgr == null) return;
		switch (content)
		{
			case TorbeLor.eEventMoveType.EnhnaceGold:	curMgr.OpenEnhance(0); break;
			case TorbeLor.eEventMoveType.EnhancePoint:	curMgr.OpenEnhance(1); break;
			case TorbeLor.eEventMoveType.EnhanceAwakne:	curMgr.OpenEnhance(2); break;
		}
	}

	public void OpenEnhance(int itab)
	{
		goPanel.SetActive(true);
		SoundMgr.PlaySfx(SoundName.BtnPress);
		TabPress(itab);
	}

	public static void SCloseEnhance()	{ if (curMgr != null) curMgr.CloseEnhance(); }
	public void CloseEnhance()
	{
		if (!IsOpen()) return;
		goPanel.SetActive(false);
		SoundMgr.PlaySfx(SoundName.BtnPress);
	}

	/// <summary>
	/// 0 gold stats, 1 level-point stats, 2 awaken slots and the awaken dungeon.
	/// </summary>
	public void TabPress(int itab)
	{
		iTab = itab;
		for (int i = 0; i < goTabs.Length; ++i) goTabs[i].SetActive(i == itab);

		SmallList<int> list = new SmallList<int>();
		switch (itab)
		{
			case 0:
				foreach (int key in DataHandler.GetCharStats().Keys) list.Add(key);
				escrGold.LoadDatas(list);
				break;
			case 1:
				foreach (int key in DataHandler.GetCharLvPoints().Keys) list.Add(key);
				escrPoint.LoadDatas(list);
				break;
			case 2:
				if (BattleMgr.GetBattleType() == BattleMgr.BattleType.Stage) DungeonMgr.SetDungeonKind(DungeonMgr.DungeonKind.AwakenDG);
				TorbeLor.dDungeonInfo info = DataHandler.GetDungeonTypeInfo(DungeonMgr.GetDungeonKind());
				int icount = info != null && info.diffs != null ? info.diffs.Length : 0;
				for (int i = 1; i <= icount; ++i) list.Add(i);
				escrAwaken.LoadDatas(list);
				SmallList<int> options = new SmallList<int>();
				for (int i = 0; i < reroll.Count(); ++i) options.Add(i);
				escrAutoOption.LoadDatas(options);
				break;
		}
		Localize();
	}

	public void OnBtnMultiGold(int index)	{ iMultiGold = I_Multis[Mathf.Clamp(index, 0, I_Multis.Length - 1)]; escrGold.scroller.RefreshActiveCellViews(); }
	public void OnBtnMultiPoint(int index)	{ iMultiPoint = I_Multis[Mathf.Clamp(index, 0, I_Multis.Length - 1)]; escrPoint.scroller.RefreshActiveCellViews(); }

	public static int GetMultifulGoldEnhance()	{ return curMgr != null ? curMgr.iMultiGold : 1; }
	public static int GetMultifulLvPointEnhance()	{ return curMgr != null ? curMgr.iMultiPoint : 1; }

	public static void RefreshGoldAll()
	{
		if (curMgr == null) return;
		curMgr.escrGold.scroller.RefreshActiveCellViews();
	}

	public static void levelUpScrolRefresh()	{ if (curMgr != null) curMgr.escrPoint.scroller.RefreshActiveCellViews(); }

	public static void RefreshPlayerExpInfo()
	{
		if (curMgr == null) return;
		curMgr.txtPlayerLv.text = FormatString.TextLv(DataHandler.PlayData.playerLv);
		curMgr.txtPlayerExp.text = FormatString.StringFormat("{0:0.00}%", DataHandler.GetPlayerExpRate() * 100f);
	}

	public static void SCalcMyInfoStat()
	{
		if (curMgr == null || BuffMgr.Instance == null) return;
		curMgr.txtAtk.text = FormatString.BigIntString1(BuffMgr.Instance.GetCharAtk());
		curMgr.txtHp.text = FormatString.BigIntString1(BuffMgr.Instance.GetCharHp());
		curMgr.txtCrtDam.text = BuffMgr.Instance.GetCharCrtDam().ToString();
		curMgr.txtCrtRate.text = BuffMgr.Instance.GetCharCrtRate().ToString();
	}

	////////////////////////////////////////////////////////////////////////////////////////////////////
	// Badge

	public static bool IsMainEnhanceBedgeOn()	{ return curMgr != null && curMgr.bBadge; }

	/// <summary>
	/// The badge shows while any stat can be raised with the gold or points at hand.
	/// </summary>
	public static void CheckBedge()
	{
		if (curMgr == null) return;
		bool bon = false;
		var stats = DataHandler.GetCharStats();
		if (stats != null)
		{
			foreach (var pair in stats)
			{
				if (pair.Value.level < pair.Value.maxLv && GoldPrice(pair.Value, pair.Value.level) <= DataHandler.Goods.gold) { bon = true; break; }
			}
		}
		var points = DataHandler.GetCharLvPoints();
		if (!bon && points != null && DataHandler.Goods.point > 0)
		{
			foreach (var pair in points)
			{
				if (pair.Value.level < pair.Value.maxLv) { bon = true; break; }
			}
		}
		curMgr.bBadge = bon;
		if (curMgr.goBadge != null) curMgr.goBadge.SetActive(bon);
	}

	////////////////////////////////////////////////////////////////////////////////////////////////////
	// Gold stats

	/// <summary>
	/// Price of one level from ilevel: the base count grown by buyingCntInc (per million) per level.
	/// </summary>
	private static BigInteger GoldPrice(TorbeLor.dCharStat stat, int ilevel)
	{
		double dratio = Math.Pow(stat.buyingCntInc / 1000000.0, Math.Max(0, ilevel - 1));
		return stat.buyingCount * (BigInteger)(dratio * 1000000) / 1000000;
	}

	/// <summary>
	/// Gold for the next step of the stat at the chosen multiplier (clamped at the max level).
	/// </summary>
	public static BigInteger SSingleRecalcGoldPrice(int id)
	{
		TorbeLor.dCharStat stat = DataHandler.GetCharStat(id);
		if (stat == null) return 0;
		int imulti = Mathf.Max(1, Mathf.Min(GetMultifulGoldEnhance(), stat.maxLv - stat.level));
		BigInteger price = 0;
		for (int i = 0; i < imulti; ++i) price += GoldPrice(stat, stat.level + i);
		return price;
	}

	/// <summary>
	/// Applies a gold level-up locally; a negative addLv is the rollback after a refused enhance
	/// (the cell gives back the gold it summed in useGoods, so none is taken here).
	/// </summary>
	public static void SLevelUpCharStatServer(int id, int addlv, BigInteger price, int nextvalue)
	{
		DataHandler.LvUpCharStatServer(id, DataHandler.GetCharStatLevel(id) + addlv, addlv >= 0 ? price : 0, nextvalue);
		BattleMgr.StatRecalc();
	}

	////////////////////////////////////////////////////////////////////////////////////////////////////
	// Level-point stats

	public static bool IsILoadingSetOne()
	{
		if (curMgr == null) return false;
		if (curMgr.iLoading > 0) return true;
		curMgr.iLoading = 1;
		return false;
	}

	public static void MinusILoading()	{ if (curMgr != null && curMgr.iLoading > 0) --curMgr.iLoading; }

	public static void SLevelUpCharPointServer(int id, int addlv, int price, int nextvalue)
	{
		DataHandler.LvUpCharPointServer(id, DataHandler.GetCharLvPointLevel(id) + addlv, price, nextvalue);
		BattleMgr.StatRecalc();
	}

	/// <summary>
	/// Release of a held point enhance: the pending levels are sent once the play data is saved.
	/// </summary>
	public static void TrySVPointEnhance(TorbeLor.nIdEnhance data)
	{
		if (curMgr == null) return;
		if (data == null || data.aftLv == data.befLv) { MinusILoading(); return; }
		curMgr.pointPending = data;
		SingleMgr.SaveDataPointEnhanceConsume();
	}

	public static void SAPointEnhance()	{ if (curMgr != null) curMgr.APointEnhance(); }
	private void APointEnhance()
	{
		if (bResetPending) { APointReset(); return; }
		if (pointPending == null) { MinusILoading(); return; }
		CoverCamera.Hold();
		SvConnectManager.Instance.RequestSvPost(true, 0, ZenlaVia.UrlApi.GetUrl("char/enhance/point"), typeof(TorbeLor.nCharEnhanceGoldReturn), APointEnhanceSucc, APointEnhanceFail, pointPending, true, true, -1);
	}

	private void APointEnhanceSucc(object result, object request)
	{
		CoverCamera.Release();
		pointPending = null;
		MinusILoading();
		SCalcMyInfoStat();
		CheckBedge();
		levelUpScrolRefresh();
		DataHandler.Goods.Save(DataHandler.PlayData.server);
	}

	private void APointEnhanceFail(ZenlaVia.SvError error, object request)
	{
		CoverCamera.Release();
		TorbeLor.nIdEnhance data = pointPending;
		pointPending = null;
		if (data != null)
		{
			TorbeLor.dCharStat stat = DataHandler.GetCharLvPoint(data.sid);
			DataHandler.AddLvPoint((int)data.useGoods);
			if (stat != null) SLevelUpCharPointServer(data.sid, data.befLv - stat.level, 0, stat.abilityValue + stat.abilityValueInc * data.befLv);
		}
		MinusILoading();
		CheckBedge();
		levelUpScrolRefresh();
	}

	/// <summary>
	/// Level-point reset: every point stat back to level 1 and the points it took given back, for
	/// lvPointResetPrice dia, once confirmed.
	/// </summary>
	public void OnBtnPointReset()
	{
		if (iLoading > 0) return;
		if (DataHandler.Dia < DataHandler.Const.lvPointResetPrice) { GameUIMgr.SOpenToast(LocalizationText.GetText("msg_nogood"), 2f, 1); return; }
		GameUIMgr.SOpenPopup2Button(FormatString.StringFormat(LocalizationText.GetText("msg_point_reset"), DataHandler.Const.lvPointResetPrice), PointReset);
	}

	/// <summary>
	/// As a point enhance, the play data (the points earned by levels) is saved first; the reset goes
	/// out once it is (SAPointEnhance).
	/// </summary>
	private void PointReset()
	{
		if (IsILoadingSetOne()) return;
		bResetPending = true;
		SingleMgr.SaveDataPointEnhanceConsume();
	}

	private void APointReset()
	{
		bResetPending = false;
		CoverCamera.Hold();
		SvConnectManager.Instance.RequestSvPost(true, 0, ZenlaVia.UrlApi.GetUrl(ZenlaVia.UrlApi.PointReset), typeof(TorbeLor.nPointResetReturn), APointResetSucc, APointResetFail, new TorbeLor.nIdCnt());
	}

	private void APointResetSucc(object result, object request)
	{
		TorbeLor.nPointResetReturn ret = result as TorbeLor.nPointResetReturn;
		if (ret == null || ret.playCurrency == null) { APointResetFail(new ZenlaVia.SvError(ZenlaVia.eErrorCode.NULL_OR_EMPTY), request); return; }
		CoverCamera.Release();
		MinusILoading();

		DataHandler.AllResetLvPoint();
		DataHandler.SetDia(ret.playCurrency.diaPaid, ret.playCurrency.diaFree);
		DataHandler.SetLvPoint(ret.playCurrency.point);
		// The stats follow the levels, as on load (DataHandler.LoadCharLvPointsPlay): the open ones only.
		foreach (var pair in DataHandler.GetCharLvPoints())
		{
			if (DataHandler.PlayData.playerLv >= pair.Value.condValue)
				BuffMgr.Instance.ChangeCharLvPoint(pair.Value.abilityType, pair.Value.abilityValue + pair.Value.abilityValueInc * pair.Value.level, true);
		}
		BattleMgr.StatRecalc();
		SCalcMyInfoStat();
		CheckBedge();
		levelUpScrolRefresh();
		SoundMgr.PlaySfx(SoundName.ReinforceSuccess);
	}

	private void APointResetFail(ZenlaVia.SvError error, object request)
	{
		CoverCamera.Release();
		MinusILoading();
		GameUIMgr.SOpenToast(LocalizationText.GetText("msg_fail"), 2f, 1);
	}

	////////////////////////////////////////////////////////////////////////////////////////////////////
	// Awaken slots

	public static int GetSelected()	{ return curMgr != null ? curMgr.iSelected : 1; }

	public static void SetSelected(int key)
	{
		if (curMgr == null) return;
		curMgr.iSelected = key;
		curMgr.escrAwaken.scroller.RefreshActiveCellViews();
	}

	/// <summary>
	/// Opens awaken slots up to key (slot count of cAwakenData.awaken) through "awaken": the server
	/// opens as many as the awaken dungeon levels cleared, and its slots are kept. The preset in use
	/// and the line locks go with the request.
	/// </summary>
	public static void UnlockSlot(int key)
	{
		cAwakenData slot = DataHandler.AwakenSlot;
		if (slot == null || slot.awaken >= key || curMgr == null) return;
		cAwakenData req = new cAwakenData();
		req.awaken = Mathf.Min(key, cAwakenData.SlotCount);
		req.usePreset = slot.usePreset;
		req.extras = slot.extras;
		req.awakenUnlock = slot.awakenUnlock;
		CoverCamera.Hold();
		SvConnectManager.Instance.RequestSvPost(true, 0, ZenlaVia.UrlApi.GetUrl(ZenlaVia.UrlApi.AwakenUp), typeof(TorbeLor.nAwakenReturn), curMgr.AUnlockSlotSucc, curMgr.AUnlockSlotFail, req);
	}

	private void AUnlockSlotSucc(object result, object request)
	{
		if (!ApplyAwaken(result)) { AUnlockSlotFail(new ZenlaVia.SvError(ZenlaVia.eErrorCode.NULL_OR_EMPTY), request); return; }
		CoverCamera.Release();
		cAwakenData slot = DataHandler.AwakenSlot;
		for (int i = 0; i < awakenItems.Length && i < slot.awaken; ++i)
		{
			if (awakenItems[i].GetIsUnlock()) continue;
			awakenItems[i].UnlockAbilitySlot();
			awakenItems[i].RefreshUnlock();
		}
		SResetAwakenPreset();
	}

	private void AUnlockSlotFail(ZenlaVia.SvError error, object request)
	{
		CoverCamera.Release();
		GameUIMgr.SOpenToast(LocalizationText.GetText("msg_fail"), 2f, 1);
	}

	/// <summary>
	/// The server's awaken slots become the ones kept and saved; the preset in use stays the one
	/// chosen here.
	/// </summary>
	private static bool ApplyAwaken(object result)
	{
		TorbeLor.nAwakenReturn ret = result as TorbeLor.nAwakenReturn;
		if (ret == null || ret.playAwaken == null) return false;
		DataHandler.SetServerAwakenSlot(ret.playAwaken, DataHandler.AwakenSlot.usePreset);
		DataHandler.SaveAwakenPreset();
		if (ret.playCurrency != null) DataHandler.SetChangeStone(ret.playCurrency.changeStone);
		return true;
	}

	/// <summary>
	/// The test panel's change-stone grant: the reroll cost is shown again for the stones it brings.
	/// </summary>
	public static void TestSettingAwakenBtnTrue()	{ RecalculateRerollCost(); }

	/// <summary>
	/// Applies the awaken options of the preset in use to the character's stats (data load).
	/// </summary>
	public static void StartSetAwakenPreset()
	{
		ApplyAwakenStats();
		SResetAwakenPreset();
	}

	/// <summary>
	/// Another awaken preset became active: stats and slot views follow it.
	/// </summary>
	public static void SResetAwakenPreset()
	{
		ApplyAwakenStats();
		if (curMgr == null) return;
		cAwakenData slot = DataHandler.AwakenSlot;
		for (int i = 0; i < curMgr.awakenItems.Length; ++i)
		{
			curMgr.awakenItems[i].RefreshView();
			// The lock toggles follow the preset's saved locks (a filled line only: an empty one shows no lock).
			if (i < slot.awaken && slot.extras[slot.usePreset][i] >= 0) curMgr.awakenItems[i].SetIsUnlock(slot.awakenUnlock[slot.usePreset][i]);
		}
		RecalculateRerollCost();
	}

	private static void ApplyAwakenStats()
	{
		cAwakenData slot = DataHandler.AwakenSlot;
		if (slot == null || slot.extras == null || BuffMgr.Instance == null) return;
		BuffMgr.Instance.AwakenReset();
		int[] extras = slot.extras[slot.usePreset];
		for (int i = 0; i < extras.Length && i < slot.awaken; ++i)
		{
			TorbeLor.dExtraAbility ab = extras[i] < 0 ? null : DataHandler.GetExtraAbility(extras[i]);
			if (ab != null) BuffMgr.Instance.ChangeAwakenStat(ab.abilityType, ab.abilityValue, false);
		}
		BuffMgr.Instance.CalcAllStat();
		SCalcMyInfoStat();
		// The data also loads on the title scene, where there is no battle yet.
		if (FindObjectOfType<BattleMgr>() != null) BattleMgr.StatRecalc();
	}

	private static bool[] GetChangable()
	{
		cAwakenData slot = DataHandler.AwakenSlot;
		int[] extras = slot.extras[slot.usePreset];
		bool[] changable = new bool[extras.Length];
		for (int i = 0; i < extras.Length; ++i)
			changable[i] = i < slot.awaken && (extras[i] < 0 || slot.awakenUnlock == null || slot.awakenUnlock[slot.usePreset][i]);
		return changable;
	}

	/// <summary>
	/// Locked lines: for the cost shown, filled lines whose lock toggle is on (AwakenLockButton
	/// recalculates before it writes the saved flag); for the cost paid, the saved flags.
	/// </summary>
	private static int GetLockedCount(bool bshown)
	{
		bool[] changable = GetChangable();
		cAwakenData slot = DataHandler.AwakenSlot;
		int ilocked = 0;
		for (int i = 0; i < changable.Length && i < slot.awaken; ++i)
		{
			bool blocked = bshown && curMgr != null && i < curMgr.awakenItems.Length ? curMgr.awakenItems[i].GetIsAbilityLock() && slot.extras[slot.usePreset][i] >= 0 : !changable[i];
			if (blocked) ++ilocked;
		}
		return ilocked;
	}

	/// <summary>
	/// Change stones for one reroll: awakenChangeStonePrice, and awakenChangeStoneInc more for every
	/// locked line.
	/// </summary>
	private static int RerollCost(int ilocked)	{ return DataHandler.Const.awakenChangeStonePrice + DataHandler.Const.awakenChangeStoneInc * ilocked; }

	public static void RecalculateRerollCost()
	{
		if (curMgr == null || DataHandler.AwakenSlot == null) return;
		curMgr.txtRerollCost.text = RerollCost(GetLockedCount(true)).ToString();
	}

	/// <summary>
	/// One reroll of every unlocked, unlocked-line awaken slot of the preset in use, rolled here and
	/// kept through "awaken/change" (which takes the stones on the server too).
	/// </summary>
	public void OnBtnAwakenReroll()
	{
		if (reroll.bAuto) return;
		if (!RerollOnce()) GameUIMgr.SOpenToast(LocalizationText.GetText("msg_lackgoods"), 2f, 1);
	}

	private bool RerollOnce()
	{
		cAwakenData slot = DataHandler.AwakenSlot;
		if (slot == null || slot.awaken <= 0) return false;
		// The last reroll is not answered yet: an auto reroll waits for it.
		if (rerollBefore != null) return true;
		int icost = RerollCost(GetLockedCount(false));
		if (DataHandler.Goods.changeStone < icost) return false;
		DataHandler.SubChangeStone(icost);
		rerollBefore = slot.extras[slot.usePreset];
		iRerollCost = icost;
		slot.extras[slot.usePreset] = ExtraOptionReroll.Reroll(rerollBefore, GetChangable());
		CoverCamera.Hold();
		SvConnectManager.Instance.RequestSvPost(true, 0, ZenlaVia.UrlApi.GetUrl(ZenlaVia.UrlApi.AwakenEnhance), typeof(TorbeLor.nAwakenReturn), ARerollSucc, ARerollFail, slot);
		SResetAwakenPreset();
		SoundMgr.PlaySfx(SoundName.ReinforceSuccess);
		return true;
	}

	private void ARerollSucc(object result, object request)
	{
		if (!ApplyAwaken(result)) { ARerollFail(new ZenlaVia.SvError(ZenlaVia.eErrorCode.NULL_OR_EMPTY), request); return; }
		CoverCamera.Release();
		rerollBefore = null;
		SResetAwakenPreset();
		// Every open line holds an option now: its lock shows.
		for (int i = 0; i < awakenItems.Length && i < DataHandler.AwakenSlot.awaken; ++i) awakenItems[i].UnlockLockButton();
	}

	/// <summary>
	/// A refused reroll gives back its stones and the lines it replaced, and stops an auto reroll.
	/// </summary>
	private void ARerollFail(ZenlaVia.SvError error, object request)
	{
		CoverCamera.Release();
		reroll.StopAuto(this);
		cAwakenData slot = request as cAwakenData;
		if (slot != null && rerollBefore != null)
		{
			slot.extras[slot.usePreset] = rerollBefore;
			DataHandler.AddChangeStone(iRerollCost);
		}
		rerollBefore = null;
		SResetAwakenPreset();
		GameUIMgr.SOpenToast(LocalizationText.GetText("msg_fail"), 2f, 1);
	}

	public static bool GetAutoReroll()	{ return curMgr != null && curMgr.reroll.bAuto; }

	/// <summary>
	/// Auto reroll: rerolls until a wanted option of the chosen rarity appears or stones run out.
	/// </summary>
	public void OnBtnAutoReroll()
	{
		if (reroll.bAuto) { reroll.StopAuto(this); return; }
		if (!reroll.HasSelected()) { GameUIMgr.SOpenToast(LocalizationText.GetText("msg_select_option"), 2f, 1); return; }
		reroll.StartAuto(this, () => DataHandler.AwakenSlot.extras[DataHandler.AwakenSlot.usePreset], GetChangable, RerollOnce);
	}

	public static void SetAutoRareity(TorbeLor.eRarity rarity)	{ if (curMgr != null) curMgr.reroll.iStopRarity = (int)rarity; }
	public static eEffectType SGetEfcAddAutoType(int index)	{ return curMgr != null ? curMgr.reroll.GetEffectType(index) : eEffectType.None; }
	public static bool SGetEfcAddAutoSelect(int index)	{ return curMgr != null && curMgr.reroll.IsSelected(index); }
	public static void SToggleSelect(int index, bool bselect)	{ if (curMgr != null) curMgr.reroll.Toggle(index, bselect); }
}
