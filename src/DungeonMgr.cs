using System.Numerics;
using EnhancedUI;
using TMPro;
using UnityEngine;

/// <summary>
/// Dungeon lobby and the dungeon being played: kind and level, ticket check, preset popup, entry into BattleMgr's dungeon battle, clear rewards, the skip of a cleared level and the way back to the stage; entry, clear and skip go through the server ("dg/{kind}", "guardian/dg"), which keeps tickets and levels.
/// </summary>
public class DungeonMgr : MonoBehaviour
{
	public enum DungeonKind
	{
		GoldDG = 0,
		EnhanceStoneDG = 1,
		PetDG = 2,
		AwakenStoneDG = 3,
		AwakenDG = 4,
		GuardianDG = 5,
		relicDG = 6,
	}

	private static DungeonMgr curMgr;

	// The dungeon state is static: BattleMgr and DataHandler read it whether or not the lobby exists.
	private static DungeonKind eKind = DungeonKind.GoldDG;
	private static int iDungeonLevel = 1;
	private static int iSelectDgLv = 0;
	private static int iSelectPetArea = 0;
	private static bool bAutoProgress = false;
	private static bool bContinue = false;

	// The request of each kind, by DungeonKind.
	private static readonly string[] S_Paths = { ZenlaVia.UrlApi.DungeonGold, ZenlaVia.UrlApi.DungeonReinStone, ZenlaVia.UrlApi.DungeonPet,
		ZenlaVia.UrlApi.DungeonAwakenStone, ZenlaVia.UrlApi.DungeonAwaken, ZenlaVia.UrlApi.DungeonGuardian, ZenlaVia.UrlApi.DungeonRelic };
	private int iLoading = 0;


	[SerializeField] private GameObject goPanel;
	[SerializeField] private TextMeshProUGUI txtTitle;
	[SerializeField] private TextMeshProUGUI txtTicket;
	[SerializeField] private TextMeshProUGUI txtReward;
	[SerializeField] private GameObject goBtnDungeonOut;
	[SerializeField] private GameObject[] goTabLocks;
	[SerializeField] private GoodsItem[] goodsRewards;
	[SerializeField] private EScrController escrDungeon;
	[SerializeField] private IVPpPreset ppPreset;

	////////////////////////////////////////////////////////////////////////////////////////////////////

	private void Awake()	{ curMgr = this; }

	private void Start()
	{
		if (goPanel != null) goPanel.SetActive(false);
		if (goBtnDungeonOut != null) goBtnDungeonOut.SetActive(false);
		if (ppPreset != null)
		{
			// The popup's Init reads its layout by child index: 6 preset buttons + 4 skill slots,
			// 6 + 3 pet slots, 3 + 6 awaken slots.
			for (int i = 0; i < 10; ++i) ppPreset.transform.Find("groupSkill").GetChild(i);
			for (int i = 0; i < 9; ++i) ppPreset.transform.Find("groupPet").GetChild(i);
			for (int i = 0; i < 9; ++i) ppPreset.transform.Find("groupAwaken").GetChild(i);
			ppPreset.Init();
			ppPreset.gameObject.SetActive(false);
		}
	}

	public static void SReLocalize()	{ if (curMgr != null && curMgr.IsOpen()) curMgr.Localize(); }
	private void Localize()
	{
		txtTitle.text = LocalizationText.GetText(FormatString.CombineAllString("dungeon_title", ((int)eKind).ToString()));
		txtTicket.text = FormatString.StringFormat(LocalizationText.GetText("dungeon_ticket"), DataHandler.GetDungeonTicketCount(eKind));
		if (ppPreset != null) ppPreset.Localize();
		escrDungeon.Localize();
	}

	private bool IsOpen()	{ return goPanel != null && goPanel.activeSelf; }

	////////////////////////////////////////////////////////////////////////////////////////////////////
	// State read by the battle, the data and the cells

	public static DungeonKind GetDungeonKind()	{ return eKind; }
	public static void SetDungeonKind(DungeonKind kind)	{ eKind = kind; }
	public static int GetDungeonLevel()	{ return iDungeonLevel; }
	public static void SetDungeonLevel(int ilevel)	{ iDungeonLevel = ilevel; }
	public static int GetSelectDgLv()	{ return iSelectDgLv; }
	public static int GetSelectPetArea()	{ return iSelectPetArea; }
	public static bool GetAutoProgress()	{ return bAutoProgress; }

	public static int GetDungeonBg()
	{
		TorbeLor.dDungeonInfo info = DataHandler.GetDungeonTypeInfo(eKind);
		return info != null ? info.bgId : 1;
	}

	public static void OnOffBtnDungeonOut(bool bon)
	{
		if (curMgr != null && curMgr.goBtnDungeonOut != null) curMgr.goBtnDungeonOut.SetActive(bon);
	}

	/// <summary>
	/// Auto progress: true when tickets for n more runs remain; the next run starts once this
	/// clear is paid out (GetSuccessOrFail).
	/// </summary>
	public static bool IsDungeonProgressOK(int n)
	{
		bContinue = !UseTicket() || DataHandler.GetDungeonTicketCount(eKind) >= n;
		return bContinue;
	}

	public void ToggleAutoProgress(bool bon)	{ bAutoProgress = bon; }

	/// <summary>
	/// Locks the lobby tab of every dungeon whose open stage is not cleared yet.
	/// </summary>
	public static void IsUnlock()
	{
		if (curMgr == null || curMgr.goTabLocks == null) return;
		for (int i = 0; i < curMgr.goTabLocks.Length; ++i)
		{
			if (curMgr.goTabLocks[i] == null) continue;
			curMgr.goTabLocks[i].SetActive(!IsKindOpen((DungeonKind)i));
		}
	}

	private static bool IsKindOpen(DungeonKind kind)
	{
		if (kind == DungeonKind.GuardianDG) return true;
		TorbeLor.dDungeonInfo info = DataHandler.GetDungeonTypeInfo(kind);
		return info == null || info.openStage <= 0 || DataHandler.IsClearStage(info.openStage);
	}

	////////////////////////////////////////////////////////////////////////////////////////////////////
	// Lobby

	public static void SMoveDungeon(TorbeLor.eEventMoveType content)
	{
		if (curMgr == null) return;
		switch (content)
		{
			case TorbeLor.eEventMoveType.DgGold:	curMgr.OpenDungeon((int)DungeonKind.GoldDG); break;
			case TorbeLor.eEventMoveType.DgStone:	curMgr.OpenDungeon((int)DungeonKind.EnhanceStoneDG); break;
			case TorbeLor.eEventMoveType.DgAwaken:	curMgr.OpenDungeon((int)DungeonKind.AwakenStoneDG); break;
			case TorbeLor.eEventMoveType.DgPet:		curMgr.OpenDungeon((int)DungeonKind.PetDG); break;
		}
	}

	public void OpenDungeon(int ikind)
	{
		if (!IsKindOpen((DungeonKind)ikind))
		{
			TorbeLor.dDungeonInfo info = DataHandler.GetDungeonTypeInfo((DungeonKind)ikind);
			GameUIMgr.SOpenToast(FormatString.TextOpenStageClear(info.openStage), 2f, 1);
			return;
		}
		if (BattleMgr.GetBattleType() == BattleMgr.BattleType.Stage) eKind = (DungeonKind)ikind;
		goPanel.SetActive(true);
		SoundMgr.PlaySfx(SoundName.BtnPress);
		TabPetArea(iSelectPetArea);
	}

	public void CloseDungeon()
	{
		if (!IsOpen()) return;
		goPanel.SetActive(false);
		SoundMgr.PlaySfx(SoundName.BtnPress);
	}

	/// <summary>
	/// Rebuilds the level list of the current kind; the pet dungeon shows one area at a time.
	/// </summary>
	public void TabPetArea(int iarea)
	{
		iSelectPetArea = eKind == DungeonKind.PetDG ? iarea : 0;
		TorbeLor.dDungeonInfo info = DataHandler.GetDungeonTypeInfo(eKind);
		int icount = info != null && info.diffs != null ? info.diffs.Length : 0;
		if (eKind == DungeonKind.PetDG) icount = Mathf.Min(DataHandler.Const.dungeonPetStageMax, icount - iSelectPetArea * DataHandler.Const.dungeonPetStageMax);

		SmallList<int> list = new SmallList<int>();
		for (int i = 1; i <= icount; ++i) list.Add(i);
		escrDungeon.SetType(iSelectPetArea);
		escrDungeon.LoadDatas(list);

		// The next level to clear is selected; pet levels count across areas.
		int ioffset = iSelectPetArea * DataHandler.Const.dungeonPetStageMax;
		SetRewardList(Mathf.Clamp(DataHandler.GetDungeonClearLevel(eKind) + 1 - ioffset, 1, Mathf.Max(1, icount)) + ioffset);
		Localize();
	}

	/// <summary>
	/// Selects a level of the lobby list and shows its clear rewards.
	/// </summary>
	public static void SetRewardList(int ilevel)
	{
		iSelectDgLv = ilevel;
		if (curMgr == null) return;

		TorbeLor.dDungeonInfo info = DataHandler.GetDungeonTypeInfo(eKind);
		TorbeLor.nReward[] rewards = null;
		if (info != null && info.diffs != null && ilevel >= 1 && ilevel <= info.diffs.Length) rewards = info.diffs[ilevel - 1].rewards;

		string strreward = "";
		for (int i = 0; i < curMgr.goodsRewards.Length; ++i)
		{
			bool bshow = rewards != null && i < rewards.Length;
			curMgr.goodsRewards[i].gameObject.SetActive(bshow);
			if (bshow) curMgr.goodsRewards[i].SetGoods(rewards[i].rewardType, rewards[i].rewardId, rewards[i].rewardCount, false);
		}
		if (rewards != null)
		{
			for (int i = 0; i < rewards.Length; ++i)
				strreward += FormatString.StringFormat("{0} x{1}\n", FormatString.GetGoodsName(rewards[i].rewardType, rewards[i].rewardId), rewards[i].rewardCount);
		}
		curMgr.txtReward.text = strreward;
		curMgr.escrDungeon.scroller.RefreshActiveCellViews();
	}

	////////////////////////////////////////////////////////////////////////////////////////////////////
	// Entry: preset popup, then the battle

	public static void SPresetSetting(int ilevel)	{ if (curMgr != null) curMgr.PresetSetting(ilevel); }
	private void PresetSetting(int ilevel)
	{
		if (BattleMgr.GetBattleType() != BattleMgr.BattleType.Stage)
		{
			GameUIMgr.SOpenToast(LocalizationText.GetText("donot_changedg"), 2f);
			return;
		}
		if (BattleMgr.doNotInterupt)
		{
			GameUIMgr.SOpenToast(LocalizationText.GetText("donot_interupt"), 2f);
			return;
		}
		if (UseTicket() && DataHandler.GetDungeonTicketCount(eKind) <= 0)
		{
			GameUIMgr.SOpenToast(LocalizationText.GetText("dungeon_noticket"), 2f, 1);
			return;
		}

		iDungeonLevel = ilevel;
		ppPreset.PreservePreset(DataHandler.PlayData.usePreset, DataHandler.PlayData.usePetPreset, DataHandler.AwakenSlot.usePreset);
		ppPreset.Localize();
		ppPreset.Open(DataHandler.PlayData.usePreset, DataHandler.PlayData.usePetPreset, DataHandler.AwakenSlot.usePreset, EnterDungeon, null);
	}

	/// <summary>
	/// Yes of the preset popup: applies the chosen presets and asks the server for the entry
	/// (it takes the ticket); the battle starts on its answer.
	/// </summary>
	private void EnterDungeon()
	{
		ApplyPresets(ppPreset.GetSkillPreset(), ppPreset.GetPetPreset(), ppPreset.GetAwakenPreset());

		if (IsOpen()) goPanel.SetActive(false);
		if (EnhanceMgr.SIsOpen()) EnhanceMgr.SCloseEnhance();
		bContinue = false;
		RequestDungeon(new TorbeLor.nDungeonRequest(GetGuardianSid(), iDungeonLevel), AEnterSucc);
	}

	/// <summary>
	/// The entry was taken: the first run of the dungeon starts, or, during auto progress, the
	/// next run of the one being played.
	/// </summary>
	private void AEnterSucc(object result, object request)
	{
		if (!ReleaseLoading(result, request)) return;
		LoadPlayInfo(((TorbeLor.nDungeonReturn)result).playDg);

		if (BattleMgr.GetBattleType() == BattleMgr.BattleType.Stage)
		{
			GameUIMgr.SOnOffDungeonButton(false);
			BattleMgr.SetBattleTypeDungeon((int)eKind);
		}
		else BattleMgr.NoRewardRepeatDungeon();
		BattleMgr.DungeonStart(iDungeonLevel);
	}

	private void RequestDungeon(TorbeLor.nDungeonRequest req, System.Action<object, object> succ)
	{
		++iLoading;
		CoverCamera.Hold();
		SvConnectManager.Instance.RequestSvPost(true, 0, ZenlaVia.UrlApi.GetUrl(S_Paths[(int)eKind]), typeof(TorbeLor.nDungeonReturn), succ, ADungeonFail, req, true, true, -1);
	}

	/// <summary>
	/// Ends the wait of a dungeon request; false (and the fail path) when the answer is empty.
	/// </summary>
	private bool ReleaseLoading(object result, object request)
	{
		if (!(result is TorbeLor.nDungeonReturn))
		{
			ADungeonFail(new ZenlaVia.SvError(ZenlaVia.eErrorCode.NULL_OR_EMPTY), request);
			return false;
		}
		CoverCamera.Release();
		--iLoading;
		return true;
	}

	/// <summary>
	/// A refused request pays nothing. A refused entry leaves the player on the stage with the
	/// presets held before; during auto progress the game goes back to the stage.
	/// </summary>
	private void ADungeonFail(ZenlaVia.SvError error, object request)
	{
		if (iLoading > 0)
		{
			CoverCamera.Release();
			--iLoading;
		}
		GameUIMgr.SOpenToast(LocalizationText.GetText("msg_fail"), 2f, 1);
		TorbeLor.nDungeonRequest req = request as TorbeLor.nDungeonRequest;
		if (req == null || req.skipCnt > 0) return;
		if (BattleMgr.GetBattleType() != BattleMgr.BattleType.Stage)
		{
			BattleMgr.SGoToStage(DataHandler.PlayData.curStage / 100, DataHandler.PlayData.curStage % 100);
			BattleMgr.ChangeBattleTypeNormal();
			GameUIMgr.SOnOffDungeonButton(true);
			OnOffBtnDungeonOut(false);
		}
		else if (req.isClear) return;
		ppPreset.ReturnToPreservePreset();
	}

	private static void ApplyPresets(int iskill, int ipet, int iawaken)
	{
		if (iskill != DataHandler.PlayData.usePreset)
		{
			DataHandler.ChangeSkillPreset(iskill);
			BattleMgr.SResetSkillPreset();
			SkillMgr.SResetPreset();
		}
		if (ipet != DataHandler.PlayData.usePetPreset)
		{
			DataHandler.ChangePetPreset(ipet);
			BattleMgr.SSetPet(ipet);
			DataHandler.CalcPetEquipExtra(ipet);
			PetMgr.SResetPreset();
		}
		if (iawaken != DataHandler.AwakenSlot.usePreset)
		{
			DataHandler.btnAwakenPresetSet(iawaken, true);
			EnhanceMgr.SResetAwakenPreset();
		}
	}

	private static int GetGuardianSid()	{ return eKind == DungeonKind.GuardianDG ? GuardianMgr.GetGuardianId() : 0; }

	/// <summary>
	/// The awaken and guardian dungeons take no ticket.
	/// </summary>
	private static bool UseTicket()	{ return eKind != DungeonKind.AwakenDG && eKind != DungeonKind.GuardianDG; }

	/// <summary>
	/// The server's play row of the current dungeon (tickets, level) replaces the local one.
	/// </summary>
	private static void LoadPlayInfo(TorbeLor.cPlayerDungeonInfo data)
	{
		switch (eKind)
		{
			case DungeonKind.GoldDG:			DataHandler.LoadPlayerDungeonInfoGold(data); break;
			case DungeonKind.EnhanceStoneDG:	DataHandler.LoadPlayerDungeonInfoReinStone(data); break;
			case DungeonKind.PetDG:				DataHandler.LoadPlayerDungeonInfoPet(data); break;
			case DungeonKind.AwakenStoneDG:		DataHandler.LoadPlayerDungeonInfoAwakenStone(data); break;
			case DungeonKind.AwakenDG:			DataHandler.LoadPlayerDungeonInfoAwaken(data); break;
			case DungeonKind.GuardianDG:		DataHandler.LoadPlayerDungeonInfoGuardian(new TorbeLor.cPlayerDungeonInfo[] { data }); break;
			case DungeonKind.relicDG:			DataHandler.LoadPlayerDungeonInfoRelic(data); break;
		}
	}

	/// <summary>
	/// The player's bonus on this dungeon's rewards above x1 (0.1 is +10%), as
	/// BattleMgr.GetClearDungeonSkipReward takes it; the other kinds have none.
	/// </summary>
	private static float GetBonus()
	{
		float fbonus = TorbeLor.dConst.RateMaxFloat;
		switch (eKind)
		{
			case DungeonKind.GoldDG:			fbonus = BuffMgr.Instance.GetDgGoldBonus(); break;
			case DungeonKind.EnhanceStoneDG:	fbonus = BuffMgr.Instance.GetDgReinStoneBonus(); break;
			case DungeonKind.PetDG:				fbonus = BuffMgr.Instance.GetDgPetBonus(); break;
			case DungeonKind.AwakenStoneDG:		fbonus = BuffMgr.Instance.GetDgAwakenStoneBonus(); break;
		}
		return (fbonus - TorbeLor.dConst.RateMaxFloat) / TorbeLor.dConst.RateMaxFloat;
	}

	/// <summary>
	/// The rate the server pays at, summed as GetClearDungeonSkipReward sums it.
	/// </summary>
	private static int GetBonusRate()	{ return (int)((GetBonus() + 1) * 1000000); }

	////////////////////////////////////////////////////////////////////////////////////////////////////
	// Result

	/// <summary>
	/// Called by the battle when a dungeon run ends. A clear is sent to the server, which raises the
	/// clear level and pays the level's rewards (AClearSucc); then either the next run starts (auto
	/// progress, once the server has taken its ticket) or the game goes back to the stage with the
	/// presets held before the dungeon.
	/// </summary>
	public static void GetSuccessOrFail(bool bsuccess)
	{
		if (bsuccess)
		{
			bool bnext = bAutoProgress && bContinue && eKind != DungeonKind.AwakenDG && eKind != DungeonKind.GuardianDG;
			bContinue = false;
			if (curMgr != null)
			{
				TorbeLor.nDungeonRequest req = new TorbeLor.nDungeonRequest(GetGuardianSid(), iDungeonLevel);
				req.isClear = true;
				req.bonus = GetBonusRate();
				curMgr.RequestDungeon(req, bnext ? (System.Action<object, object>)curMgr.AClearNextSucc : curMgr.AClearSucc);
				if (bnext) return;
			}
			BattleMgr.ChangeBattleTypeNormal();
			GameUIMgr.SOnOffDungeonButton(true);
		}
		else
		{
			bContinue = false;
			GameUIMgr.SOpenToast(LocalizationText.GetText("dungeon_fail"), 2f, 1);
		}

		OnOffBtnDungeonOut(false);
		if (curMgr != null && curMgr.ppPreset != null) curMgr.ppPreset.ReturnToPreservePreset();
		if (eKind == DungeonKind.GuardianDG) GuardianMgr.setActiveRobot(false);
		if (curMgr != null && curMgr.IsOpen()) curMgr.TabPetArea(iSelectPetArea);
	}

	/// <summary>
	/// The clear was taken: the level and tickets come from the server; the awaken dungeon opens
	/// its awaken slot, the guardian dungeon levels the guardian up, the others pay the rewards
	/// the server paid (with the dungeon bonus) and show them in the success window.
	/// </summary>
	private void AClearSucc(object result, object request)
	{
		if (!ReleaseLoading(result, request)) return;
		TorbeLor.nDungeonReturn ret = (TorbeLor.nDungeonReturn)result;
		TorbeLor.nDungeonRequest req = (TorbeLor.nDungeonRequest)request;
		int iclear = DataHandler.GetDungeonClearLevel(eKind);
		LoadPlayInfo(ret.playDg);

		switch (eKind)
		{
			case DungeonKind.AwakenDG:
				BattleMgr.SetAwakenRewardNumber(req.lv);
				BattleMgr.AwakenSuccessWindowEnable();
				// Clearing awaken dungeon n opens awaken slot n (six slots).
				if (DataHandler.GetDungeonClearLevel(eKind) > iclear) DataHandler.AwakenSlotUnlock(req.lv);
				break;
			case DungeonKind.GuardianDG:
				GuardianMgr.SClearDungeon(req.lv);
				break;
			default:
				DataHandler.SetGoods(ret.playCurrency, true);
				TorbeLor.nReward[] rewards = new TorbeLor.nReward[ret.result.Length];
				for (int i = 0; i < rewards.Length; ++i)
				{
					rewards[i] = new TorbeLor.nReward();
					rewards[i].rewardType = ret.result[i].propertyType;
					rewards[i].rewardId = ret.result[i].propertyId;
					rewards[i].rewardCount = ret.result[i].propertyCount;
				}
				BattleMgr.SettingDungeonClearReward(rewards);
				BattleMgr.GetClearDungeonReward(rewards);
				break;
		}
		DataHandler.SaveData();
		if (IsOpen()) TabPetArea(iSelectPetArea);
	}

	private void AClearNextSucc(object result, object request)
	{
		AClearSucc(result, request);
		if (result is TorbeLor.nDungeonReturn) RequestDungeon(new TorbeLor.nDungeonRequest(GetGuardianSid(), iDungeonLevel), AEnterSucc);
	}

	////////////////////////////////////////////////////////////////////////////////////////////////////
	// Skip

	/// <summary>
	/// Skips the selected level once it is cleared: a ticket pays its rewards at the dungeon bonus
	/// without the fight.
	/// </summary>
	public void OnBtnSkip()
	{
		if (iLoading > 0) return;
		if (!UseTicket() || iSelectDgLv < 1 || iSelectDgLv > DataHandler.GetDungeonClearLevel(eKind))
		{
			GameUIMgr.SOpenToast(LocalizationText.GetText("dungeon_noskip"), 2f, 1);
			return;
		}
		if (DataHandler.GetDungeonTicketCount(eKind) <= 0)
		{
			GameUIMgr.SOpenToast(LocalizationText.GetText("dungeon_noticket"), 2f, 1);
			return;
		}
		TorbeLor.nDungeonRequest req = new TorbeLor.nDungeonRequest(0, iSelectDgLv);
		req.skipCnt = 1;
		req.bonus = GetBonusRate();
		RequestDungeon(req, ASkipSucc);
	}

	private void ASkipSucc(object result, object request)
	{
		if (!ReleaseLoading(result, request)) return;
		TorbeLor.nDungeonReturn ret = (TorbeLor.nDungeonReturn)result;
		TorbeLor.nDungeonRequest req = (TorbeLor.nDungeonRequest)request;
		LoadPlayInfo(ret.playDg);
		DataHandler.SetGoods(ret.playCurrency, true);
		BattleMgr.GetClearDungeonSkipReward(DataHandler.GetDungeonTypeInfo(eKind).diffs[req.lv - 1].rewards, req.skipCnt, GetBonus());
		DataHandler.SaveData();
		GameUIMgr.SOpenPopupGoods(ret.result, null, LocalizationText.GetText(FormatString.CombineAllString("dungeon_title", ((int)eKind).ToString())));
		TabPetArea(iSelectPetArea);
	}
}
