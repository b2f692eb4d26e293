/*
 * Runs the summon screen for four kinds of goods. A tab picks the kind, and a summon button posts
 * a count of 1, 10 or 30 to the server. The reply's goods, summon level and exp are then stored,
 * saved and shown in a popup. The first three kinds also have a summon level whose rewards are
 * claimed one level at a time. Every handler uses iTab as the kind index into the path, record and
 * reward tables. iLoading lets only one request run, blocking new summons, claims and closing
 * until the answer arrives.
 */
using TMPro;
using UnityEngine;

/// <summary>
/// Summon screen: weapon, armor, accessory and treasure tabs; a summon of 1/10/30 is rolled by the server (gacha/{kind}/{count}), its goods are added and shown, and it counts in the records and the summon level; a reached level's reward is claimed (gacha/reward/{kind}).
/// </summary>
public class GachaMgr : MonoBehaviour
{
	/// <summary>
	/// Set in Awake; the static entry points do nothing while it is null.
	/// </summary>
	private static GachaMgr curMgr;

	/// <summary>
	/// Indexed by tab, and the summon count is appended, so tab 1 with 10 posts to
	/// "gacha/armor/10".
	/// </summary>
	private static readonly string[] S_Paths = { "gacha/weapon/", "gacha/armor/", "gacha/acc/", "gacha/treasure/" };
	/// <summary>
	/// Has only three entries, so the treasure tab (3) has no level reward; OnBtnLvReward checks
	/// the tab against this length.
	/// </summary>
	private static readonly string[] S_RewardPaths = { ZenlaVia.UrlApi.GachaRewardWeapon, ZenlaVia.UrlApi.GachaRewardArmor, ZenlaVia.UrlApi.GachaRewardAcce };
	private static readonly TorbeLor.eCondition[] E_Records = { TorbeLor.eCondition.GachaWeapon, TorbeLor.eCondition.GachaArmor, TorbeLor.eCondition.GachaAcc, TorbeLor.eCondition.GachaTreasure };
	private static readonly int[] I_Counts = { 1, 10, 30 };

	private int iTab = 0;
	/// <summary>
	/// Requests in flight; summon, claim and close all refuse while it is above zero.
	/// </summary>
	private int iLoading = 0;

	[SerializeField] private GameObject goPanel;
	[SerializeField] private GameObject[] goTabs;
	[SerializeField] private TextMeshProUGUI txtTitle;
	[SerializeField] private TextMeshProUGUI txtLevel;
	[SerializeField] private TextMeshProUGUI txtExp;
	[SerializeField] private TextMeshProUGUI txtLvReward;

	////////////////////////////////////////////////////////////////////////////////////////////////////

	private void Awake()	{ curMgr = this; }

	private void Start()
	{
		if (goPanel != null) goPanel.SetActive(false);
	}

	public static void SReLocalize()	{ if (curMgr != null && curMgr.IsOpen()) curMgr.Localize(); }
	private void Localize()
	{
		txtTitle.text = LocalizationText.GetText(FormatString.CombineAllString("summon_tab", iTab.ToString()));
		int ilevel = GetLv(iTab);
		// Treasure (tab 3) has no summon level, so its level and exp lines stay empty.
		txtLevel.text = iTab < 3 ? FormatString.TextLv(ilevel) : "";
		txtExp.text = "";
		if (iTab < 3)
		{
			// At or above the table's max level, the exp line shows the level over itself; below
			// it, the line shows current exp over the exp of the current level's entry.
			if (ilevel >= DataHandler.GetGachaMaxLv(iTab)) txtExp.text = FormatString.TextLvPerMax(ilevel, ilevel);
			else txtExp.text = FormatString.TextCntPer(GetExp(iTab).ToString(), DataHandler.GetGachaLv(iTab, ilevel).exp.ToString());
		}
		// The reward of the next unclaimed level shows while one is waiting.
		bool breward = iTab < 3 && GetReward(iTab) < ilevel;
		txtLvReward.gameObject.SetActive(breward);
		// Claimed levels count up from zero, so at level 5 with 3 claimed the text offers the
		// level 4 reward.
		if (breward) txtLvReward.text = FormatString.CombineAllString(LocalizationText.GetText("all_reward"), " ", FormatString.TextLv(GetReward(iTab) + 1));
	}

	// Level, exp and claimed reward levels of summon kind itype (eGachaTarget).
	private static int GetLv(int itype)
	{
		switch (itype)
		{
			case 0: return DataHandler.PlayData.gachaWeaponLv;
			case 1: return DataHandler.PlayData.gachaArmorLv;
			case 2: return DataHandler.PlayData.gachaAccLv;
		}
		// A kind without a level reads as level 1 with 0 claimed; Localize and OnBtnLvReward both
		// gate on the tab, so treasure never offers a reward.
		return 1;
	}

	private static int GetExp(int itype)
	{
		switch (itype)
		{
			case 0: return DataHandler.PlayData.gachaWeaponExp;
			case 1: return DataHandler.PlayData.gachaArmorExp;
			case 2: return DataHandler.PlayData.gachaAccExp;
		}
		return 0;
	}

	private static int GetReward(int itype)
	{
		switch (itype)
		{
			case 0: return DataHandler.PlayData.gachaWeaponReward;
			case 1: return DataHandler.PlayData.gachaArmorReward;
			case 2: return DataHandler.PlayData.gachaAccReward;
		}
		return 0;
	}

	private bool IsOpen()	{ return goPanel != null && goPanel.activeSelf; }

	////////////////////////////////////////////////////////////////////////////////////////////////////
	// Screen

	public static void SMoveGacha(TorbeLor.eEventMoveType content)
	{
		if (curMgr == null) return;
		switch (content)
		{
			case TorbeLor.eEventMoveType.SummonWeapon:		curMgr.OpenGacha(0); break;
			case TorbeLor.eEventMoveType.SummonArmor:		curMgr.OpenGacha(1); break;
			case TorbeLor.eEventMoveType.SummonAcc:			curMgr.OpenGacha(2); break;
			case TorbeLor.eEventMoveType.SummonTreasure:	curMgr.OpenGacha(3); break;
		}
	}

	public void OpenGacha(int itab)
	{
		goPanel.SetActive(true);
		SoundMgr.PlaySfx(SoundName.BtnPress);
		TabPress(itab);
	}

	public void CloseGacha()
	{
		if (!IsOpen() || iLoading > 0) return;
		goPanel.SetActive(false);
		SoundMgr.PlaySfx(SoundName.BtnPress);
	}

	/// <summary>
	/// 0 weapons, 1 armor, 2 accessories, 3 treasures.
	/// </summary>
	public void TabPress(int itab)
	{
		// Clamped to the four paths because iTab indexes S_Paths and E_Records directly.
		iTab = Mathf.Clamp(itab, 0, S_Paths.Length - 1);
		for (int i = 0; i < goTabs.Length; ++i) goTabs[i].SetActive(i == iTab);
		Localize();
	}

	////////////////////////////////////////////////////////////////////////////////////////////////////
	// Summon

	/// <summary>
	/// Summons 1, 10 or 30 (index 0..2) of the current tab.
	/// </summary>
	public void OnBtnSummon(int index)
	{
		if (iLoading > 0) return;
		++iLoading;
		// An out-of-range index is clamped: -1 summons 1 and 5 summons 30.
		int icount = I_Counts[Mathf.Clamp(index, 0, I_Counts.Length - 1)];
		CoverCamera.Hold();
		SvConnectManager.Instance.RequestSvPost(true, 0, ZenlaVia.UrlApi.GetUrl(FormatString.CombineAllString(S_Paths[iTab], icount.ToString())), typeof(TorbeLor.nGachaReturn), ASummonSucc, ASummonFail, new TorbeLor.nIdCnt(iTab, icount), true, true, -1);
	}

	private void ASummonSucc(object result, object request)
	{
		CoverCamera.Release();
		// The cover is released and the count lowered first, so when the fallback below calls
		// ASummonFail it finds iLoading at zero and does not release a second time.
		--iLoading;
		TorbeLor.nGachaReturn ret = result as TorbeLor.nGachaReturn;
		TorbeLor.nIdCnt req = request as TorbeLor.nIdCnt;
		if (ret == null || req == null)
		{
			ASummonFail(new ZenlaVia.SvError(ZenlaVia.eErrorCode.NULL_OR_EMPTY), request);
			return;
		}

		DataHandler.AddGoods(ret.result, ret.playCurrency, true);
		// The request's sid picks both the record to add to and the kind whose level and exp are
		// set, and the record grows by the summon count.
		DataHandler.AddRecord(E_Records[req.sid], req.cnt);
		DataHandler.SetGachaLvExp(req.sid, ret.gachaLv, ret.gachaExp);
		DataHandler.SaveData();
		GameUIMgr.SOpenPopupGoods(ret.result, null, LocalizationText.GetText("summon_result"));
		SoundMgr.PlaySfx(SoundName.SummonBoss);
		BagMgr.SSetBadge();
		QuestMgr.SSetBadge();
		MissionMgr.checkCurMission();
		Localize();
	}

	private void ASummonFail(ZenlaVia.SvError error, object request)
	{
		// Guarded because ASummonSucc may call this after it has already released the cover and
		// lowered the count.
		if (iLoading > 0)
		{
			CoverCamera.Release();
			--iLoading;
		}
		GameUIMgr.SOpenToast(LocalizationText.GetText("msg_lackgoods"), 2f, 1);
	}

	////////////////////////////////////////////////////////////////////////////////////////////////////
	// Level reward

	/// <summary>
	/// Claims the reward of the next level reached and not yet claimed, of the current tab.
	/// </summary>
	public void OnBtnLvReward()
	{
		// Sends only while a reached level is still unclaimed; at level 5 with 5 claimed, nothing
		// is sent.
		if (iLoading > 0 || iTab >= S_RewardPaths.Length || GetReward(iTab) >= GetLv(iTab)) return;
		++iLoading;
		CoverCamera.Hold();
		SvConnectManager.Instance.RequestSvPost(true, 0, ZenlaVia.UrlApi.GetUrl(S_RewardPaths[iTab]), typeof(TorbeLor.nGoodsGet), ALvRewardSucc, ALvRewardFail, new TorbeLor.nIdCnt(iTab), true, true, -1);
	}

	private void ALvRewardSucc(object result, object request)
	{
		CoverCamera.Release();
		--iLoading;
		TorbeLor.nGoodsGet ret = result as TorbeLor.nGoodsGet;
		TorbeLor.nIdCnt req = request as TorbeLor.nIdCnt;
		// A malformed reply only shows a toast here, because the cover and count were already
		// released above.
		if (ret == null || req == null)
		{
			GameUIMgr.SOpenToast(LocalizationText.GetText("msg_fail"), 2f, 1);
			return;
		}

		// The claimed level is raised locally before the goods are added and saved, so Localize
		// then offers the next level if one is waiting.
		DataHandler.GachaRewardLvUp(req.sid);
		DataHandler.AddGoods(ret.result, ret.playCurrency, true);
		DataHandler.SaveData();
		GameUIMgr.SOpenPopupGoods(ret.result, null, LocalizationText.GetText("all_rewardget"));
		Localize();
	}

	private void ALvRewardFail(ZenlaVia.SvError error, object request)
	{
		CoverCamera.Release();
		--iLoading;
		GameUIMgr.SOpenToast(LocalizationText.GetText("msg_fail"), 2f, 1);
	}
}
