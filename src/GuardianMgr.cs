using System.Collections;
using System.Collections.Generic;
using EnhancedUI;
using TMPro;
using UnityEngine;

/// <summary>
/// Guardian screen and guardian-dungeon context: the chosen guardian, growth with gear materials (exp, kept through "guardian/growth"), its dungeon levels, the awaken panel with its extra options (reroll and auto-reroll), and the guardian beside the hero with its stats.
/// </summary>
public class GuardianMgr : MonoBehaviour
{
	private static GuardianMgr curMgr;

	// First material gear id of every slot type (ids 25..28 are the growth materials).
	private const int I_MaterialFirstId = 25;

	private static int iGuardianId = 1;

	private bool bOpenAwaken = false;
	private int iPendingType = 201;
	private int iLoading = 0;

	// Materials chosen for growth: gear type and id, one entry per piece.
	private List<int> listMatTypes = new List<int>();
	private List<int> listMatIds = new List<int>();

	private ExtraOptionReroll reroll = new ExtraOptionReroll();

	[SerializeField] private GameObject goPanel;
	[SerializeField] private GameObject goAwakenPanel;
	[SerializeField] private GameObject goRobot;
	[SerializeField] private TextMeshProUGUI txtTitle;
	[SerializeField] private TextMeshProUGUI txtLevel;
	[SerializeField] private TextMeshProUGUI txtExp;
	[SerializeField] private TextMeshProUGUI txtAddExp;
	[SerializeField] private TextMeshProUGUI txtEfcAddCost;
	[SerializeField] private GoodsGuardianSlotItem[] slotItems;
	[SerializeField] private EfcAddItem[] efcItems;
	[SerializeField] private EScrController escrGear;
	[SerializeField] private EScrController escrDungeon;
	[SerializeField] private EScrController escrOption;

	////////////////////////////////////////////////////////////////////////////////////////////////////

	private void Awake()	{ curMgr = this; }

	private void Start()
	{
		if (goPanel != null) goPanel.SetActive(false);
		if (goAwakenPanel != null) goAwakenPanel.SetActive(false);
		if (goRobot != null) goRobot.SetActive(false);
		for (int i = 0; i < efcItems.Length; ++i) efcItems[i].Init();
	}

	public static void SReLocalize()	{ if (curMgr != null && curMgr.IsOpen()) curMgr.Localize(); }
	private void Localize()
	{
		txtTitle.text = LocalizationText.GetText(FormatString.CombineAllString("guardian_name", iGuardianId.ToString()));
		ShowGuardian();
	}

	private bool IsOpen()	{ return goPanel != null && goPanel.activeSelf; }

	////////////////////////////////////////////////////////////////////////////////////////////////////
	// Guardian

	public static int GetGuardianId()	{ return iGuardianId; }

	public static bool GetIsOpenAwaken()	{ return curMgr != null && curMgr.bOpenAwaken; }

	public static void setActiveRobot(bool bon)
	{
		if (curMgr != null && curMgr.goRobot != null) curMgr.goRobot.SetActive(bon);
	}

	public void OpenGuardian(int id)
	{
		if (!DataHandler.GetSysGuardians().ContainsKey(id) || DataHandler.GetPlayGuardian(id) == null) return;
		iGuardianId = id;
		goPanel.SetActive(true);
		SoundMgr.PlaySfx(SoundName.BtnPress);

		SmallList<int> rows = new SmallList<int>();
		for (int i = 0; i < 7; ++i) rows.Add(i);
		escrGear.LoadDatas(rows);

		if (BattleMgr.GetBattleType() == BattleMgr.BattleType.Stage) DungeonMgr.SetDungeonKind(DungeonMgr.DungeonKind.GuardianDG);
		// This guardian's dungeon (by guardian id, from 1), one level per guardian level; a level is entered through DungeonMgr.
		TorbeLor.dDungeonInfo[] dungeons = DataHandler.GetSysDungeonGuardians();
		TorbeLor.dDungeonInfo info = dungeons != null && id <= dungeons.Length ? dungeons[id - 1] : null;
		SmallList<int> levels = new SmallList<int>();
		int icount = info != null && info.diffs != null ? info.diffs.Length : 0;
		for (int i = 1; i <= icount; ++i) levels.Add(i);
		escrDungeon.LoadDatas(levels);
		Localize();
	}

	public void CloseGuardian()
	{
		if (!IsOpen()) return;
		reroll.StopAuto(this);
		ClearMaterials();
		CloseAwaken();
		goPanel.SetActive(false);
		if (BattleMgr.GetBattleType() == BattleMgr.BattleType.Stage) DungeonMgr.SetDungeonKind(DungeonMgr.DungeonKind.AwakenDG);
		SoundMgr.PlaySfx(SoundName.BtnPress);
	}

	private void ShowGuardian()
	{
		TorbeLor.cPlayGuardian play = DataHandler.GetPlayGuardian(iGuardianId);
		if (play == null) return;
		txtLevel.text = FormatString.TextLv(play.lv);
		txtExp.text = FormatString.StringFormat("{0}/{1}", play.exp, GetMaxExp(play));
		txtAddExp.text = FormatString.StringFormat("+{0}", GetMaterialExp());
		for (int i = 0; i < slotItems.Length; ++i)
		{
			bool bshow = i < listMatIds.Count;
			slotItems[i].gameObject.SetActive(bshow);
			if (!bshow) continue;
			slotItems[i].SetGoods(listMatTypes[i], listMatIds[i], 1, false);
			slotItems[i].SetItemId(i);
		}
		if (bOpenAwaken) ShowExtras();
	}

	private int GetMaxExp(TorbeLor.cPlayGuardian play)
	{
		TorbeLor.dSysGuardian sys = DataHandler.GetSysGuardian(iGuardianId);
		if (sys == null || sys.levels == null || sys.levels.Length == 0) return 1;
		return sys.levels[Mathf.Clamp(play.lv - 1, 0, sys.levels.Length - 1)].maxExp;
	}

	/// <summary>
	/// The guardian beside the hero: placed by it with the model of the level it reached, and every
	/// guardian's stats for its level on the hero (BuffMgr.SetGuardianStat).
	/// </summary>
	public static void SSetOnField()
	{
		BattleMgr.SinitIVGuardian();
		BattleMgr.SSetGuardian();
		if (BuffMgr.Instance == null) return;
		BuffMgr.Instance.GuardianGrowReset();
		foreach (var pair in DataHandler.GetSysGuardians())
		{
			TorbeLor.cPlayGuardian play = DataHandler.GetPlayGuardian(pair.Key);
			if (play == null || pair.Value.levels == null || pair.Value.levels.Length == 0) continue;
			TorbeLor.dSysGuardian.Level level = pair.Value.levels[Mathf.Clamp(play.lv - 1, 0, pair.Value.levels.Length - 1)];
			for (int i = 0; level.abilityTypes != null && i < level.abilityTypes.Length; ++i)
				BuffMgr.Instance.SetGuardianStat(level.abilityTypes[i], level.abilityValues[i]);
		}
		BuffMgr.Instance.CalcAllStat();
		BattleMgr.StatRecalc();
	}

	////////////////////////////////////////////////////////////////////////////////////////////////////
	// Growth materials

	/// <summary>
	/// A gear cell was tapped: remembers its slot type for the material SetExpGear adds next.
	/// </summary>
	public static void plusMinusGear(int itype, int row, int col)
	{
		if (curMgr != null) curMgr.iPendingType = itype;
	}

	/// <summary>
	/// The cell took one piece of the gear from its count; it becomes a growth material.
	/// </summary>
	public static void SetExpGear(int row, int col, TorbeLor.dGear gear)
	{
		if (curMgr == null || gear == null) return;
		curMgr.listMatTypes.Add(curMgr.iPendingType);
		curMgr.listMatIds.Add(gear.id);
		curMgr.escrGear.scroller.RefreshActiveCellViews();
		curMgr.ShowGuardian();
	}

	/// <summary>
	/// Takes the material at the slot back and returns the piece to the gear count.
	/// </summary>
	public static void DelExpGear(int index)
	{
		if (curMgr == null || index < 0 || index >= curMgr.listMatIds.Count) return;
		TorbeLor.dGear gear = DataHandler.GetGearEquip(curMgr.listMatTypes[index], curMgr.listMatIds[index]);
		if (gear != null) gear.count += 1;
		curMgr.listMatTypes.RemoveAt(index);
		curMgr.listMatIds.RemoveAt(index);
		curMgr.escrGear.scroller.RefreshActiveCellViews();
		curMgr.ShowGuardian();
	}

	private void ClearMaterials()
	{
		while (listMatIds.Count > 0) DelExpGear(listMatIds.Count - 1);
	}

	private int GetMaterialExp()
	{
		int iexp = 0;
		for (int i = 0; i < listMatIds.Count; ++i)
		{
			bool bacc = listMatTypes[i] >= 221;
			switch (listMatIds[i] - I_MaterialFirstId)
			{
				case 0: iexp += bacc ? DataHandler.Const.firstGradeAccExp : DataHandler.Const.firstGradeEquipExp; break;
				case 1: iexp += bacc ? DataHandler.Const.secondGradeAccExp : DataHandler.Const.secondGradeEquipExp; break;
				case 2: iexp += bacc ? DataHandler.Const.thirdGradeAccExp : DataHandler.Const.thirdGradeEquipExp; break;
				case 3: iexp += bacc ? DataHandler.Const.fourthGradeAccExp : DataHandler.Const.fourthGradeEquipExp; break;
			}
		}
		return iexp;
	}

	/// <summary>
	/// Growth through "guardian/growth": the chosen materials are used up and their exp goes to the
	/// guardian. Exp stops at the level's max; the guardian dungeon of the next level then opens
	/// (DungeonMgr).
	/// </summary>
	public void OnBtnGrowth()
	{
		TorbeLor.cPlayGuardian play = DataHandler.GetPlayGuardian(iGuardianId);
		if (play == null || iLoading > 0) return;
		if (listMatIds.Count == 0) { GameUIMgr.SOpenToast(LocalizationText.GetText("msg_select_material"), 2f, 1); return; }
		++iLoading;
		CoverCamera.Hold();
		TorbeLor.nGuardianGrowPost req = new TorbeLor.nGuardianGrowPost();
		req.guardianType = iGuardianId;
		req.gearTypes = listMatTypes.ToArray();
		req.gearIds = listMatIds.ToArray();
		SvConnectManager.Instance.RequestSvPost(true, 0, ZenlaVia.UrlApi.GetUrl(ZenlaVia.UrlApi.GuardianGrow), typeof(TorbeLor.nGuardianGrowReturn), AGrowthSucc, AGrowthFail, req);
	}

	private void AGrowthSucc(object result, object request)
	{
		TorbeLor.nGuardianGrowReturn ret = result as TorbeLor.nGuardianGrowReturn;
		if (ret == null || ret.playGuardian == null) { AGrowthFail(new ZenlaVia.SvError(ZenlaVia.eErrorCode.NULL_OR_EMPTY), request); return; }
		CoverCamera.Release();
		--iLoading;
		// The pieces left the gear counts when chosen: now they are spent.
		listMatTypes.Clear();
		listMatIds.Clear();
		DataHandler.SetPlayGuardian(ret.playGuardian.guardianType, ret.playGuardian);
		SoundMgr.PlaySfx(SoundName.ReinforceSuccess);
		escrGear.scroller.RefreshActiveCellViews();
		escrDungeon.scroller.RefreshActiveCellViews();
		ShowGuardian();
	}

	/// <summary>
	/// A refused growth keeps the materials chosen (a tap on a slot gives one back).
	/// </summary>
	private void AGrowthFail(ZenlaVia.SvError error, object request)
	{
		CoverCamera.Release();
		--iLoading;
		GameUIMgr.SOpenToast(LocalizationText.GetText("msg_fail"), 2f, 1);
	}

	/// <summary>
	/// A guardian dungeon of the current guardian level was cleared: the guardian levels up, and so do
	/// its model and stats beside the hero and its dungeon list.
	/// </summary>
	public static void SClearDungeon(int ilevel)
	{
		TorbeLor.cPlayGuardian play = DataHandler.GetPlayGuardian(iGuardianId);
		if (play == null || curMgr == null) return;
		int imax = curMgr.GetMaxExp(play);
		if (play.exp < imax || ilevel < play.lv) return;
		play.exp -= imax;
		play.lv += 1;
		DataHandler.SetPlayGuardian(iGuardianId, play);
		SSetOnField();
		if (!curMgr.IsOpen()) return;
		curMgr.ShowGuardian();
		curMgr.escrDungeon.scroller.RefreshActiveCellViews();
	}

	////////////////////////////////////////////////////////////////////////////////////////////////////
	// Awaken panel: extra options

	public void OpenAwaken()
	{
		bOpenAwaken = true;
		goAwakenPanel.SetActive(true);
		SmallList<int> options = new SmallList<int>();
		for (int i = 0; i < reroll.Count(); ++i) options.Add(i);
		escrOption.SetType(900);
		escrOption.LoadDatas(options);
		ShowExtras();
	}

	public void CloseAwaken()
	{
		reroll.StopAuto(this);
		bOpenAwaken = false;
		if (goAwakenPanel != null) goAwakenPanel.SetActive(false);
	}

	private void ShowExtras()
	{
		TorbeLor.cPlayGuardian play = DataHandler.GetPlayGuardian(iGuardianId);
		if (play == null || play.extras == null) return;
		for (int i = 0; i < efcItems.Length; ++i)
		{
			efcItems[i].SetCondition(i + 1);
			efcItems[i].SetOpen(i < play.extras.Length && i < play.lv);
			efcItems[i].SetEffect(i < play.extras.Length ? play.extras[i] : -1);
		}
		SSetEfcAddCost();
	}

	private bool[] GetChangable(TorbeLor.cPlayGuardian play)	{ return ExtraOptionReroll.GetChangable(play.extras.Length, play.lv, efcItems); }

	private int GetLockedCount(TorbeLor.cPlayGuardian play)	{ return ExtraOptionReroll.CountLocked(GetChangable(play), play.lv); }

	public static void SSetEfcAddCost()
	{
		if (curMgr == null) return;
		TorbeLor.cPlayGuardian play = DataHandler.GetPlayGuardian(iGuardianId);
		curMgr.txtEfcAddCost.text = play == null || play.extras == null ? "-" : ExtraOptionReroll.GetCost(curMgr.GetLockedCount(play), DataHandler.Const.guardianExtraChangeStonePrice).ToString();
	}

	public void OnBtnEfcAdd()
	{
		if (reroll.bAuto) return;
		if (!RerollOnce()) GameUIMgr.SOpenToast(LocalizationText.GetText("msg_lackgoods"), 2f, 1);
	}

	private bool RerollOnce()
	{
		TorbeLor.cPlayGuardian play = DataHandler.GetPlayGuardian(iGuardianId);
		if (play == null || play.extras == null) return false;
		int ilocked = GetLockedCount(play);
		int iprice = DataHandler.Const.guardianExtraChangeStonePrice;
		if (!ExtraOptionReroll.CanPay(ilocked, iprice)) return false;
		ExtraOptionReroll.Pay(ilocked, iprice);
		int id = iGuardianId;
		int[] before = play.extras;
		bool[] changable = GetChangable(play);
		SetGuardianExtras(id, ExtraOptionReroll.Reroll(before, changable));
		reroll.Send(ZenlaVia.UrlApi.GuardianAwaken, id, before, play.extras, changable, ExtraOptionReroll.GetCost(ilocked, iprice), extras => SetGuardianExtras(id, extras));
		SoundMgr.PlaySfx(SoundName.ReinforceSuccess);
		return true;
	}

	private void SetGuardianExtras(int id, int[] extras)
	{
		DataHandler.SetPlayGuardianExtra(id, extras);
		BuffMgr.Instance.SetGuardianAwakenStat();
		BuffMgr.Instance.CalcAllStat();
		BattleMgr.StatRecalc();
		ShowExtras();
	}

	public void OnBtnEfcAddAuto()
	{
		if (reroll.bAuto) { reroll.StopAuto(this); return; }
		if (!reroll.HasSelected()) { GameUIMgr.SOpenToast(LocalizationText.GetText("msg_select_option"), 2f, 1); return; }
		reroll.StartAuto(this, () => DataHandler.GetPlayGuardian(iGuardianId)?.extras, () => GetChangable(DataHandler.GetPlayGuardian(iGuardianId)), RerollOnce);
	}

	public static eEffectType SGetEfcAddAutoType(int index)	{ return curMgr != null ? curMgr.reroll.GetEffectType(index) : eEffectType.None; }
	public static bool SGetEfcAddAutoSelect(int index)	{ return curMgr != null && curMgr.reroll.IsSelected(index); }
	public static void SToggleSelect(int index, bool bselect)	{ if (curMgr != null) curMgr.reroll.Toggle(index, bselect); }
}
