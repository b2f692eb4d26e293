using System.Numerics;
using EnhancedUI;
using TMPro;
using UnityEngine;

/// <summary>
/// Dungeon lobby and the dungeon being played: kind and level, ticket check, preset popup, entry into BattleMgr's dungeon battle, clear rewards and the way back to the stage.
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
	/// Yes of the preset popup: applies the chosen presets, pays a ticket and starts the battle.
	/// </summary>
	private void EnterDungeon()
	{
		ApplyPresets(ppPreset.GetSkillPreset(), ppPreset.GetPetPreset(), ppPreset.GetAwakenPreset());

		PayTicket();
		if (IsOpen()) goPanel.SetActive(false);
		if (EnhanceMgr.SIsOpen()) EnhanceMgr.SCloseEnhance();
		bContinue = false;

		GameUIMgr.SOnOffDungeonButton(false);
		BattleMgr.SetBattleTypeDungeon((int)eKind);
		BattleMgr.DungeonStart(iDungeonLevel);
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

	private static TorbeLor.cPlayerDungeonInfo GetPlayInfo()
	{
		if (eKind == DungeonKind.GuardianDG)
		{
			var dic = DataHandler.GetPlayDungeonGuardians();
			int id = GuardianMgr.GetGuardianId();
			if (dic == null || !dic.ContainsKey(id)) return null;
			return dic[id];
		}
		return DataHandler.GetPlayerDungeonInfoKind(eKind, 0);
	}

	/// <summary>
	/// The awaken and guardian dungeons take no ticket.
	/// </summary>
	private static bool UseTicket()	{ return eKind != DungeonKind.AwakenDG && eKind != DungeonKind.GuardianDG; }

	private static void PayTicket()
	{
		TorbeLor.cPlayerDungeonInfo info = GetPlayInfo();
		if (info == null) return;
		if (UseTicket()) info.ticket -= 1;
		info.totalTry += 1;
	}

	////////////////////////////////////////////////////////////////////////////////////////////////////
	// Result

	/// <summary>
	/// Called by the battle when a dungeon run ends. A clear pays the level's rewards and raises the
	/// clear level; then either the next run starts (auto progress) or the game goes back to the
	/// stage with the presets held before the dungeon.
	/// </summary>
	public static void GetSuccessOrFail(bool bsuccess)
	{
		TorbeLor.cPlayerDungeonInfo info = GetPlayInfo();

		if (bsuccess)
		{
			if (info != null) info.totalClear += 1;
			TorbeLor.dDungeonInfo sysinfo = DataHandler.GetDungeonTypeInfo(eKind);

			switch (eKind)
			{
				case DungeonKind.AwakenDG:
					BattleMgr.SetAwakenRewardNumber(iDungeonLevel);
					BattleMgr.AwakenSuccessWindowEnable();
					break;
				case DungeonKind.GuardianDG:
					GuardianMgr.SClearDungeon(iDungeonLevel);
					break;
				default:
					if (sysinfo != null && iDungeonLevel >= 1 && iDungeonLevel <= sysinfo.diffs.Length)
						BattleMgr.GetClearDungeonReward(sysinfo.diffs[iDungeonLevel - 1].rewards);
					break;
			}

			if (info != null && iDungeonLevel >= info.lv)
			{
				info.lv = iDungeonLevel + 1;
				if (eKind == DungeonKind.AwakenDG)
				{
					BuffMgr.Instance.ChangeAwakenDungeonStat(info.lv - 1);
					// Clearing awaken dungeon n opens awaken slot n (six slots).
					DataHandler.AwakenSlotUnlock(iDungeonLevel);
				}
			}

			bool bnext = bAutoProgress && bContinue && eKind != DungeonKind.AwakenDG && eKind != DungeonKind.GuardianDG;
			bContinue = false;
			if (bnext)
			{
				PayTicket();
				BattleMgr.NoRewardRepeatDungeon();
				BattleMgr.DungeonStart(iDungeonLevel);
				return;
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
}
