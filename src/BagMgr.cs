using System;
using System.Collections;
using System.Collections.Generic;
using EnhancedUI;
using TMPro;
using UnityEngine;

/// <summary>
/// Bag screen: gear of each slot (select, equip, extra-option reroll and auto-reroll), consumable boxes (select, open through box/open), and the treasure cell buttons handed on to TreasureMgr.
/// </summary>
public class BagMgr : MonoBehaviour
{
	private static BagMgr curMgr;

	// Cells per row of the gear and consumable lists.
	private const int I_Cols = 4;
	private const int I_TabConsume = 7;
	private static readonly int[] I_GearTypes = { 201, 211, 212, 213, 221, 222, 223 };

	private int iTab = -1;
	private int iSelectGear = -1;
	private int iSelectConsume = -1;
	private int iUseCount = 1;
	private TorbeLor.nIdCnt consumePending = null;

	private List<int> listConsume = new List<int>();
	private ExtraOptionReroll reroll = new ExtraOptionReroll();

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
	[SerializeField] private EfcAddItem[] efcItems;
	[SerializeField] private EScrController escrGear;
	[SerializeField] private EScrController escrConsume;
	[SerializeField] private EScrController escrOption;
	[SerializeField] private IVPpItemUse ppItemUse;

	////////////////////////////////////////////////////////////////////////////////////////////////////

	private void Awake()	{ curMgr = this; }

	private void Start()
	{
		if (goPanel != null) goPanel.SetActive(false);
		if (ppItemUse != null) { ppItemUse.Init(); ppItemUse.gameObject.SetActive(false); }
		for (int i = 0; i < efcItems.Length; ++i) efcItems[i].Init();
	}

	public static void SReLocalize()	{ if (curMgr != null && curMgr.IsOpen()) curMgr.Localize(); }
	private void Localize()
	{
		txtTitle.text = LocalizationText.GetText("bag_title");
		escrGear.Localize();
		escrConsume.Localize();
		ShowSelected();
	}

	private bool IsOpen()	{ return goPanel != null && goPanel.activeSelf; }

	////////////////////////////////////////////////////////////////////////////////////////////////////
	// Screen

	public static void SMoveBag(TorbeLor.eEventMoveType content)
	{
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

	public void OpenBag(int itab)
	{
		goPanel.SetActive(true);
		SoundMgr.PlaySfx(SoundName.BtnPress);
		TabPress(itab);
	}

	public void CloseBag()
	{
		if (!IsOpen()) return;
		reroll.StopAuto(this);
		goPanel.SetActive(false);
		SoundMgr.PlaySfx(SoundName.BtnPress);
	}

	/// <summary>
	/// Tabs 0..6 are the gear slots 201..223, tab 7 the consumables.
	/// </summary>
	public void TabPress(int itab)
	{
		if (reroll.bAuto) return;
		iTab = itab;
		for (int i = 0; i < goTabs.Length; ++i) goTabs[i].SetActive(i == itab);

		SmallList<int> rows = new SmallList<int>();
		if (itab == I_TabConsume)
		{
			BuildConsumeList();
			for (int i = 0; i * I_Cols < listConsume.Count; ++i) rows.Add(i);
			escrConsume.LoadDatas(rows);
		}
		else
		{
			int itype = I_GearTypes[itab];
			int icount = GetGearIds(itype).Count;
			for (int i = 0; i * I_Cols < icount; ++i) rows.Add(i);
			escrGear.SetType(itype);
			escrGear.LoadDatas(rows);
			iSelectGear = DataHandler.GetEquipedGear(itype);

			SmallList<int> options = new SmallList<int>();
			for (int i = 0; i < reroll.Count(); ++i) options.Add(i);
			escrOption.SetType(200);
			escrOption.LoadDatas(options);
		}
		Localize();
	}

	private int GetTabGearType()	{ return iTab >= 0 && iTab < I_GearTypes.Length ? I_GearTypes[iTab] : I_GearTypes[0]; }

	private static List<int> GetGearIds(int itype)
	{
		List<int> ids = new List<int>();
		var dic = DataHandler.GetGearEquips(itype);
		if (dic != null) ids.AddRange(dic.Keys);
		ids.Sort();
		return ids;
	}

	private void ShowSelected()
	{
		if (iTab == I_TabConsume)
		{
			if (iSelectConsume < 0) { txtSelName.text = ""; txtSelInfo.text = ""; return; }
			txtSelName.text = FormatString.GetGoodsName(600, iSelectConsume);
			txtSelInfo.text = FormatString.StringFormat("x{0}", DataHandler.GetBoxCount(iSelectConsume));
			return;
		}

		int itype = GetTabGearType();
		TorbeLor.dGear gear = iSelectGear < 0 ? null : DataHandler.GetGearEquip(itype, iSelectGear);
		if (gear == null) { txtSelName.text = ""; txtSelInfo.text = ""; return; }
		txtSelName.text = FormatString.GetGoodsName(itype, iSelectGear);
		txtSelInfo.text = FormatString.CombineAllString(FormatString.TextLv(gear.level), " x", gear.count.ToString());
		for (int i = 0; i < efcItems.Length; ++i)
		{
			bool bopen = gear.extraEffects != null && i < gear.extraEffects.Length && i < gear.awaken;
			efcItems[i].SetOpen(bopen);
			efcItems[i].SetEffect(gear.extraEffects != null && i < gear.extraEffects.Length ? gear.extraEffects[i] : -1);
		}
		SSetEfcAddCost();
	}

	////////////////////////////////////////////////////////////////////////////////////////////////////
	// Gear

	public static int SGetGearId(int itype, int row, int col)
	{
		List<int> ids = GetGearIds(itype);
		int index = row * I_Cols + col;
		return index < ids.Count ? ids[index] : -1;
	}

	public static bool SIsSelectGear(int id)	{ return curMgr != null && id >= 0 && curMgr.iSelectGear == id; }

	/// <summary>
	/// First tap selects the gear, a tap on the selected one equips it.
	/// </summary>
	public static void SSelectGear(int itype, int row, int col)
	{
		if (curMgr == null) return;
		int id = SGetGearId(itype, row, col);
		if (id < 0) return;
		DataHandler.RemoveGearNew(itype, id);
		if (curMgr.iSelectGear == id) curMgr.EquipGear(itype, id);
		curMgr.iSelectGear = id;
		curMgr.escrGear.scroller.RefreshActiveCellViews();
		curMgr.ShowSelected();
	}

	public void OnBtnEquip()	{ if (iSelectGear >= 0) EquipGear(GetTabGearType(), iSelectGear); }

	private void EquipGear(int itype, int id)
	{
		if (!DataHandler.EquipGear(itype, id))
		{
			GameUIMgr.SOpenToast(LocalizationText.GetText("msg_nothave"), 2f, 1);
			return;
		}
		BattleMgr.StatRecalc();
		EnhanceMgr.SCalcMyInfoStat();
		escrGear.scroller.RefreshActiveCellViews();
		SoundMgr.PlaySfx(SoundName.BtnPress);
	}

	////////////////////////////////////////////////////////////////////////////////////////////////////
	// Gear extra options

	private bool[] GetChangable(TorbeLor.dGear gear)	{ return ExtraOptionReroll.GetChangable(gear.extraEffects.Length, gear.awaken, efcItems); }

	private int GetLockedCount(TorbeLor.dGear gear)	{ return ExtraOptionReroll.CountLocked(GetChangable(gear), gear.awaken); }

	private TorbeLor.dGear GetSelectedGear()
	{
		if (iTab < 0 || iTab == I_TabConsume || iSelectGear < 0) return null;
		TorbeLor.dGear gear = DataHandler.GetGearEquip(GetTabGearType(), iSelectGear);
		if (gear == null || !gear.have || gear.extraEffects == null || gear.awaken <= 0) return null;
		return gear;
	}

	public static void SSetEfcAddCost()
	{
		if (curMgr == null) return;
		TorbeLor.dGear gear = curMgr.GetSelectedGear();
		curMgr.txtEfcAddCost.text = gear == null ? "-" : ExtraOptionReroll.GetCost(curMgr.GetLockedCount(gear)).ToString();
	}

	public void OnBtnEfcAdd()
	{
		if (reroll.bAuto) return;
		if (!RerollOnce()) GameUIMgr.SOpenToast(LocalizationText.GetText("msg_lackgoods"), 2f, 1);
	}

	private bool RerollOnce()
	{
		TorbeLor.dGear gear = GetSelectedGear();
		if (gear == null) return false;
		int ilocked = GetLockedCount(gear);
		if (!ExtraOptionReroll.CanPay(ilocked)) return false;
		ExtraOptionReroll.Pay(ilocked);
		DataHandler.ChangeGearExtras(GetTabGearType(), gear.id, ExtraOptionReroll.Reroll(gear.extraEffects, GetChangable(gear)));
		DataHandler.CalcGearEquipExtra(GetTabGearType());
		BattleMgr.StatRecalc();
		ShowSelected();
		SoundMgr.PlaySfx(SoundName.ReinforceSuccess);
		return true;
	}

	public void OnBtnEfcAddAuto()
	{
		if (reroll.bAuto) { reroll.StopAuto(this); return; }
		if (!reroll.HasSelected() || GetSelectedGear() == null) { GameUIMgr.SOpenToast(LocalizationText.GetText("msg_select_option"), 2f, 1); return; }
		reroll.StartAuto(this, () => GetSelectedGear()?.extraEffects, () => GetChangable(GetSelectedGear()), RerollOnce);
	}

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
			foreach (var pair in counts) if (pair.Value > 0) listConsume.Add(pair.Key);
		}
		listConsume.Sort();
	}

	public static int SGetConsumeId(int row, int col)
	{
		if (curMgr == null) return -1;
		int index = row * I_Cols + col;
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
		if (!curMgr.listConsume.Contains(curMgr.iSelectConsume)) curMgr.iSelectConsume = -1;
		if (curMgr.iTab == I_TabConsume) curMgr.TabPress(I_TabConsume);
		SSetBadge();
	}

	public void OnBtnUse()
	{
		if (iSelectConsume < 0 || DataHandler.GetBoxCount(iSelectConsume) <= 0) return;
		iUseCount = 1;
		ppItemUse.Open(new TorbeLor.nGoods(600, iSelectConsume, DataHandler.GetBoxCount(iSelectConsume)),
			() => SetUseCount(iUseCount - 1), () => SetUseCount(iUseCount + 1),
			() => SetUseCount(1), () => SetUseCount(DataHandler.GetBoxCount(iSelectConsume)),
			UseConsume, null);
		SetUseCount(1);
	}

	private void SetUseCount(int icount)
	{
		int ihave = DataHandler.GetBoxCount(iSelectConsume);
		iUseCount = Mathf.Clamp(icount, 1, Mathf.Max(1, ihave));
		ppItemUse.SetCount(ihave, iUseCount);
	}

	/// <summary>
	/// Yes of the use popup: the play data is saved first, then box/open is sent (SUseConsumeSv).
	/// </summary>
	private void UseConsume()
	{
		consumePending = new TorbeLor.nIdCnt(iSelectConsume, iUseCount);
		CoverCamera.Hold();
		SingleMgr.SaveDataBagConsume();
	}

	public static void SUseConsumeSv()	{ if (curMgr != null) curMgr.UseConsumeSv(); }
	private void UseConsumeSv()
	{
		if (consumePending == null) return;
		SvConnectManager.Instance.RequestSvPost(true, 0, ZenlaVia.UrlApi.GetUrl("box/open"), typeof(TorbeLor.nGoodsGet), AUseConsumeSucc, AUseConsumeFail, consumePending, true, true, -1);
	}

	private void AUseConsumeSucc(object result, object request)
	{
		CoverCamera.Release();
		TorbeLor.nGoodsGet ret = result as TorbeLor.nGoodsGet;
		TorbeLor.nIdCnt used = request as TorbeLor.nIdCnt;
		consumePending = null;
		if (ret == null || used == null) { GameUIMgr.SOpenToast(LocalizationText.GetText("msg_fail"), 2f, 1); return; }

		DataHandler.SubBox(used.sid, used.cnt);
		DataHandler.AddGoods(ret.result, ret.playCurrency, true);
		DataHandler.SaveData();
		GameUIMgr.SOpenPopupGoods(ret.result, null, LocalizationText.GetText("all_use"));
		SSetUpdateConsume();
	}

	private void AUseConsumeFail(ZenlaVia.SvError error, object request)
	{
		CoverCamera.Release();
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
		for (int i = 0; !bon && i < I_GearTypes.Length; ++i) bon = DataHandler.IsGearNewHave(I_GearTypes[i]);
		curMgr.goBadge.SetActive(bon);
	}

	////////////////////////////////////////////////////////////////////////////////////////////////////
	// Treasure cells (EScrTreasure) hand on to TreasureMgr

	public static void SOnBtnTreasureEnhanceDown(int key, Action actionsucc, Action actionfail)
	{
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
		TreasureMgr.SOnBtnTreasureEnhanceUp(key);
		if (curMgr == null || curMgr.iTreasureKey != key) return;
		TorbeLor.dTreasure trs = DataHandler.GetGearTreasure(key);
		Action action = trs != null && trs.level > curMgr.iTreasureLevel ? curMgr.actionTreasureSucc : curMgr.actionTreasureFail;
		curMgr.iTreasureKey = -1;
		if (action != null) action();
	}

	public static void SSellTreasure(int key)	{ TreasureMgr.SSellTreasure(key); }
}
