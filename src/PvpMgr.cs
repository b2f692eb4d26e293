/*
 * Runs the PvP lobby panel: it shows the cached ranking, tier, points and ticket, and asks the
 * server for a fresh ranking once PvpRankRefreshTime has passed. A match takes three steps.
 * OnBtnJoin gets an opponent, ASpecSucc posts the join, and AJoinSucc prepares BattleMgr and
 * starts the fight 1.5 s later. When the fight ends, SResultPvp shows the result and posts it, and
 * OnBtnResultOk exits the battle and reopens the lobby. Every request raises iLoading with
 * CoverCamera.Hold and lowers it with Release once it is answered, and buttons ignore presses
 * while it is nonzero. Static entry points reach the panel through curMgr.
 */
using System.Collections.Generic;
using System.Numerics;
using EnhancedUI;
using TMPro;
using UnityEngine;
using UnityEngine.U2D;

/// <summary>
/// PvP lobby: the server's ranking (refreshed no sooner than PvpRankRefreshTime), tier, points and ticket; a match against the opponent the server picks (pvp/spec, pvp/join) through BattleMgr's PvP battle; the result the server scores (pvp/result: points, tier, weekly tries), weekly-try and tier rewards, tier and rank sprites.
/// </summary>
public class PvpMgr : MonoBehaviour
{
	/// <summary>
	/// Set in Awake. While it is null, SResultPvp does nothing, GetSprite returns null and
	/// GiveGoods skips the UI refresh.
	/// </summary>
	private static PvpMgr curMgr;

	private bool bPlaying = false;
	/// <summary>
	/// Counts requests not yet answered. Each increment is matched by exactly one decrement in a
	/// success or failure callback.
	/// </summary>
	private int iLoading = 0;
	private int iMyRank = 0;
	/// <summary>
	/// Kept from the spec answer until the result: AJoinSucc reads its spec and costume, and
	/// ResultPvp reads its rank name.
	/// </summary>
	private TorbeLor.nPvpSpecReturn enemy = null;

	[SerializeField] private GameObject goPanel;
	[SerializeField] private GameObject goResult;
	[SerializeField] private TextMeshProUGUI txtTitle;
	[SerializeField] private TextMeshProUGUI txtTier;
	[SerializeField] private TextMeshProUGUI txtPoint;
	[SerializeField] private TextMeshProUGUI txtTicket;
	[SerializeField] private TextMeshProUGUI txtResult;
	[SerializeField] private TextMeshProUGUI txtResultInfo;
	[SerializeField] private SpriteAtlas atlasPvp;
	[SerializeField] private EScrController escrRank;
	[SerializeField] private EScrController escrTier;
	[SerializeField] private EScrController escrReward;
	[SerializeField] private EScrPvpRank myRank;
	[SerializeField] private PvpRewItem[] rewItems;

	////////////////////////////////////////////////////////////////////////////////////////////////////

	private void Awake()	{ curMgr = this; }

	private void Start()
	{
		if (goPanel != null) goPanel.SetActive(false);
		if (goResult != null) goResult.SetActive(false);
		// Cells are set up once here, before ShowRewItems calls SetData on them.
		for (int i = 0; i < rewItems.Length; ++i) rewItems[i].InitCell();
		myRank.InitCell();
	}

	/// <summary>
	/// Re-localizes only while the panel is open; a closed panel refreshes its texts in OpenPvp
	/// instead.
	/// </summary>
	public static void SReLocalize()	{ if (curMgr != null && curMgr.IsOpen()) curMgr.Localize(); }
	private void Localize()
	{
		txtTitle.text = LocalizationText.GetText("pvp_title");
		ShowMyInfo();
		escrRank.Localize();
		escrTier.Localize();
		escrReward.Localize();
	}

	private bool IsOpen()	{ return goPanel != null && goPanel.activeSelf; }

	private void ShowMyInfo()
	{
		// Until both the rank and the play data have arrived from the server, the labels keep
		// whatever they showed before.
		if (DataHandler.pvpMyRank == null || DataHandler.pvpPlay == null) return;
		txtTier.text = LocalizationText.GetText(FormatString.CombineAllString("tier", DataHandler.pvpMyRank.tier.ToString()));
		txtPoint.text = DataHandler.pvpMyRank.point.ToString();
		txtTicket.text = DataHandler.pvpPlay.ticket.ToString();
		TorbeLor.dPvpRank my = DataHandler.pvpMyRank;
		myRank.SetInfo(my.playerIcon, my.playerLv, my.playerName, my.tier, my.point);
		// iMyRank stays 0 until a ranking answer arrives.
		myRank.SetRank(iMyRank);
	}

	////////////////////////////////////////////////////////////////////////////////////////////////////
	// Lobby

	public void OpenPvp()
	{
		if (DataHandler.pvpPlay == null || DataHandler.pvpMyRank == null) return;
		goPanel.SetActive(true);
		SoundMgr.PlaySfx(SoundName.BtnPress);

		// The cached ranking shows at once. The iLoading check stops a second ranking request
		// while any request is out.
		LoadRanks();
		if (TimeUtils.Now() >= DataHandler.PvpRankRefreshTime && iLoading == 0)
		{
			++iLoading;
			CoverCamera.Hold();
			SvConnectManager.Instance.RequestSvGet(true, 0, ZenlaVia.UrlApi.GetUrl(ZenlaVia.UrlApi.PvpRank), typeof(TorbeLor.nPvpRankReturn), ARankSucc, ARankFail);
		}

		// Tier and reward rows carry table indices from 0, so 3 tiers give 0, 1, 2.
		SmallList<int> tiers = new SmallList<int>();
		var tierdatas = DataHandler.GetPvpTiers();
		for (int i = 0; tierdatas != null && i < tierdatas.Length; ++i) tiers.Add(i);
		escrTier.LoadDatas(tiers);
		escrReward.LoadDatas(tiers);
		ShowRewItems();
		Localize();
	}

	private void LoadRanks()
	{
		SmallList<int> ranks = new SmallList<int>();
		var rankdatas = DataHandler.GetPvpRanks();
		// Rank rows carry places starting at 1, so 5 entries give rows 1 to 5.
		for (int i = 1; rankdatas != null && i <= rankdatas.Length; ++i) ranks.Add(i);
		escrRank.LoadDatas(ranks);
	}

	private void ARankFail(ZenlaVia.SvError error)
	{
		CoverCamera.Release();
		--iLoading;
	}

	/// <summary>
	/// The ranking from the server: the list, the player's place and row (its tier buff).
	/// </summary>
	private void ARankSucc(object result)
	{
		TorbeLor.nPvpRankReturn ret = result as TorbeLor.nPvpRankReturn;
		// An answer missing any part counts as a failure, so the cover and the counter are still
		// released.
		if (ret == null || ret.ranks == null || ret.rankPvp == null)
		{
			ARankFail(new ZenlaVia.SvError(ZenlaVia.eErrorCode.NULL_OR_EMPTY));
			return;
		}
		DataHandler.UpdatePvpRank(ret.ranks);
		DataHandler.UpdatePvpMyRank(ret.rankPvp);
		// ret.rank is the player's place, shown by SetRank in ShowMyInfo.
		iMyRank = ret.rank;
		LoadRanks();
		ShowMyInfo();
		CoverCamera.Release();
		--iLoading;
	}

	public void ClosePvp()
	{
		if (!IsOpen()) return;
		goPanel.SetActive(false);
		SoundMgr.PlaySfx(SoundName.BtnPress);
	}

	/// <summary>
	/// Sprite names are built from a prefix and the number, the same way ShowMyInfo builds the tier
	/// text key.
	/// </summary>
	public static Sprite SGetRankImg(int irank)	{ return GetSprite(FormatString.CombineAllString("rank", irank.ToString())); }
	public static Sprite SGetTierImg(int itier)	{ return GetSprite(FormatString.CombineAllString("tier", itier.ToString())); }
	public static Sprite SGetTierNumImg(int itier)	{ return GetSprite(FormatString.CombineAllString("tiernum", itier.ToString())); }

	private static Sprite GetSprite(string strname)
	{
		// Returns null when there is no manager or no atlas, so callers must accept a missing
		// sprite.
		if (curMgr == null || curMgr.atlasPvp == null) return null;
		return curMgr.atlasPvp.GetSprite(strname);
	}

	////////////////////////////////////////////////////////////////////////////////////////////////////
	// Match

	/// <summary>
	/// Asks the server for an opponent (pvp/spec), then enters the match with a ticket and the
	/// presets in use (pvp/join), and starts it in BattleMgr.
	/// </summary>
	public void OnBtnJoin()
	{
		// Stops a second press while a match runs or any request is pending.
		if (bPlaying || iLoading > 0) return;
		// A match may only replace an ordinary stage battle, and never while BattleMgr forbids
		// interruption.
		if (BattleMgr.GetBattleType() != BattleMgr.BattleType.Stage || BattleMgr.doNotInterupt)
		{
			GameUIMgr.SOpenToast(LocalizationText.GetText("donot_interupt"), 2f, 1);
			return;
		}
		// This is only a local check; the join answer brings the ticket count that
		// DataHandler.UpdatePvpPlay stores.
		if (DataHandler.pvpPlay.ticket <= 0)
		{
			GameUIMgr.SOpenToast(LocalizationText.GetText("pvp_noticket"), 2f, 1);
			return;
		}

		// This single increment covers both the spec and the join request. It is released either
		// in ARequestFail or in AJoinSucc.
		++iLoading;
		CoverCamera.Hold();
		SvConnectManager.Instance.RequestSvGet(true, 0, ZenlaVia.UrlApi.GetUrl(ZenlaVia.UrlApi.PvpSpec), typeof(TorbeLor.nPvpSpecReturn), ASpecSucc, ARequestFail);
	}

	private void ARequestFail(ZenlaVia.SvError error)
	{
		CoverCamera.Release();
		--iLoading;
		GameUIMgr.SOpenToast(LocalizationText.GetText("msg_fail"), 2f, 1);
	}

	private void ASpecSucc(object result)
	{
		enemy = result as TorbeLor.nPvpSpecReturn;
		// The costume is required here because AJoinSucc applies it to the enemy without another
		// check.
		if (enemy == null || enemy.spec == null || enemy.costume == null)
		{
			ARequestFail(new ZenlaVia.SvError(ZenlaVia.eErrorCode.NULL_OR_EMPTY));
			return;
		}
		// The join carries the presets in use now, and the server's answer confirms them.
		TorbeLor.cPvpPlay join = new TorbeLor.cPvpPlay();
		join.usePreset = DataHandler.PlayData.usePreset;
		join.usePetPreset = DataHandler.PlayData.usePetPreset;
		join.useExtraPreset = DataHandler.AwakenSlot.usePreset;
		SvConnectManager.Instance.RequestSvPost(true, 0, ZenlaVia.UrlApi.GetUrl(ZenlaVia.UrlApi.PvpJoin), typeof(TorbeLor.cPvpPlay), AJoinSucc,
			(error, request) => ARequestFail(error), join, true, true);
	}

	/// <summary>
	/// The ticket is spent and the presets kept: the match starts against the server's opponent.
	/// </summary>
	private void AJoinSucc(object result, object request)
	{
		// A failure here also releases the increment made in OnBtnJoin.
		TorbeLor.cPvpPlay ret = result as TorbeLor.cPvpPlay;
		if (ret == null)
		{
			ARequestFail(new ZenlaVia.SvError(ZenlaVia.eErrorCode.NULL_OR_EMPTY));
			return;
		}
		DataHandler.UpdatePvpPlay(ret);
		DataHandler.UpdatePvpPreset(ret.usePreset, ret.usePetPreset, ret.useExtraPreset);
		CoverCamera.Release();
		--iLoading;

		// bPlaying stays true until OnBtnResultOk, which blocks any new join.
		bPlaying = true;
		goPanel.SetActive(false);

		BattleMgr.SPreparePvp(MakeMySpec(), enemy.spec);
		TorbeLor.cPlayCostume cos = enemy.costume;
		BattleMgr.SSetEnemyCostume(cos.weaponId, cos.outfitId, cos.hairColor, cos.topColor, cos.eyeColor);
		// Invoke finds StartPvp by its name string, so renaming that method would break the start.
		Invoke("StartPvp", 1.5f);
	}

	private void StartPvp()	{ BattleMgr.SStartPvp(); }

	/// <summary>
	/// The player's battle spec: stats from BuffMgr, skills of the PvP skill preset.
	/// </summary>
	private static TorbeLor.dPvpSpec MakeMySpec()
	{
		TorbeLor.dPvpSpec spec = new TorbeLor.dPvpSpec();
		spec.charAtk = BuffMgr.Instance.GetCharAtk();
		spec.charHp = BuffMgr.Instance.GetCharHp();
		spec.criticalPower = BuffMgr.Instance.GetCharCrtDam();
		spec.criticalRate = BuffMgr.Instance.GetCharCrtRate();
		spec.move = BuffMgr.Instance.GetCharMov();
		spec.speed = BuffMgr.Instance.GetCharSpd();
		// Skill damage is fixed at RateMax and takes no buff.
		spec.skillDamage = TorbeLor.dConst.RateMax;

		// The index comes from pvpPlay, clamped to the presets that exist: with 5 presets, 7
		// becomes 4 and -1 becomes 0.
		int ipreset = Mathf.Clamp(DataHandler.pvpPlay.usePreset, 0, DataHandler.PlayData.skillPresets.Length - 1);
		int[] preset = DataHandler.PlayData.skillPresets[ipreset];
		// The spec gets its own copy, so later edits to the preset leave it unchanged.
		spec.skillPreset = (int[])preset.Clone();
		spec.skillLv = new int[preset.Length];
		spec.skillCool = new float[preset.Length];
		for (int i = 0; i < preset.Length; ++i)
		{
			// A negative id marks an empty slot, which gets level 1 and cooldown 0. Known skills
			// get at least level 1.
			TorbeLor.dSkillActive skill = preset[i] < 0 ? null : DataHandler.GetSkillActive(preset[i]);
			spec.skillLv[i] = skill != null ? Mathf.Max(1, skill.level) : 1;
			spec.skillCool[i] = skill != null ? DataHandler.GetSkillCool(preset[i]) : 0f;
		}
		return spec;
	}

	/// <summary>
	/// End of a match (1 win, 2 loss): the result shows and goes to the server (pvp/result), whose
	/// answer moves points, tier and weekly tries.
	/// </summary>
	public static void SResultPvp(int ires, int ileftmy, int ileftenemy, BigInteger bidmg, BigInteger bidmgenemy)
	{
		// Without a manager the result is neither shown nor sent to the server.
		if (curMgr != null) curMgr.ResultPvp(ires, ileftmy, ileftenemy, bidmg, bidmgenemy);
	}

	private void ResultPvp(int ires, int ileftmy, int ileftenemy, BigInteger bidmg, BigInteger bidmgenemy)
	{
		bool bwin = ires == 1;
		txtResult.text = LocalizationText.GetText(bwin ? "pvp_win" : "pvp_lose");
		// This needs enemy from the same match. The two left values are shown with a percent sign.
		txtResultInfo.text = FormatString.StringFormat("{0} / {1}\n{2}% / {3}%\n{4} / {5}", DataHandler.PlayData.playerName, enemy.rank.playerName,
			ileftmy, ileftenemy, FormatString.BigIntString1(bidmg), FormatString.BigIntString1(bidmgenemy));
		goResult.SetActive(true);
		SoundMgr.PlaySfx(bwin ? SoundName.GetGoods : SoundName.BtnPress);

		++iLoading;
		CoverCamera.Hold();
		// Only the result code goes to the server, as nIdCnt(ires, 1); the shown numbers stay on
		// the client.
		SvConnectManager.Instance.RequestSvPost(true, 0, ZenlaVia.UrlApi.GetUrl(ZenlaVia.UrlApi.PvpResult), typeof(TorbeLor.nPvpResultReturn), AResultSucc,
			(error, request) => ARequestFail(error), new TorbeLor.nIdCnt(ires, 1), true, true);
	}

	/// <summary>
	/// The server's score: tries and ticket, points and tier (UpdatePvpMyRank sets the tier buff).
	/// </summary>
	private void AResultSucc(object result, object request)
	{
		TorbeLor.nPvpResultReturn ret = result as TorbeLor.nPvpResultReturn;
		// A missing part counts as a failure, which releases the count and shows the fail toast.
		if (ret == null || ret.playPvp == null || ret.rankPvp == null)
		{
			ARequestFail(new ZenlaVia.SvError(ZenlaVia.eErrorCode.NULL_OR_EMPTY));
			return;
		}
		DataHandler.UpdatePvpPlay(ret.playPvp);
		DataHandler.UpdatePvpMyRank(ret.rankPvp);
		CoverCamera.Release();
		--iLoading;
	}

	/// <summary>
	/// The weekly try rewards, one row per reward (PvpRewItem), in table order.
	/// </summary>
	private void ShowRewItems()
	{
		// Stops at the shorter of the row array and the reward table, so extra rows keep their old
		// data.
		for (int i = 0; i < rewItems.Length && i < DataHandler.GetPvpRewards().Length; ++i) rewItems[i].SetData(i);
	}

	/// <summary>
	/// Result OK: the battle goes back to the stage and the lobby opens again.
	/// </summary>
	public void OnBtnResultOk()
	{
		// Waits for the result answer, so the lobby reopens with the server's new points and tier.
		if (iLoading > 0) return;
		goResult.SetActive(false);
		bPlaying = false;
		BattleMgr.SExitPvp();
		OpenPvp();
	}

	////////////////////////////////////////////////////////////////////////////////////////////////////
	// Rewards

	/// <summary>
	/// Claims every weekly-try reward reached and not claimed yet.
	/// </summary>
	public static void SGetReward()
	{
		TorbeLor.cPvpPlay play = DataHandler.pvpPlay;
		// An index below 0 means no weekly reward has been reached yet.
		if (play == null || play.availWeeklyIndex < 0) return;
		// The index is turned into an id, and ids are compared: with rewardWeekly 2 and iavail 5,
		// ids 3, 4 and 5 are collected.
		int iavail = DataHandler.GetPvpReward(play.availWeeklyIndex).id;
		List<TorbeLor.nGoods> goods = new List<TorbeLor.nGoods>();
		foreach (TorbeLor.dPvpRew rew in DataHandler.GetPvpRewards())
		{
			if (rew.id > play.rewardWeekly && rew.id <= iavail) goods.Add(new TorbeLor.nGoods(rew.rewardType, rew.rewardId, rew.rewardCount));
		}
		// The goods list only decides whether to call the server; it is not sent, because the
		// server grants the rewards.
		if (goods.Count == 0) return;
		// rewardWeekly moves only when the server answers with goods; on a failure nothing changes
		// and the claim can be tried again.
		ClaimSv(ZenlaVia.UrlApi.PvpRew, iavail, () => play.rewardWeekly = iavail);
	}

	/// <summary>
	/// Claims every tier reward up to the player's tier not claimed yet.
	/// </summary>
	public static void SGetTierReward()
	{
		TorbeLor.cPvpPlay play = DataHandler.pvpPlay;
		if (play == null || DataHandler.pvpMyRank == null) return;
		// Tier ids are compared with the player's tier: with rewardTier 1 and tier 4, tiers 2, 3
		// and 4 are collected.
		int itier = DataHandler.pvpMyRank.tier;
		List<TorbeLor.nGoods> goods = new List<TorbeLor.nGoods>();
		foreach (TorbeLor.dPvpTier tier in DataHandler.GetPvpTiers())
		{
			if (tier.id > play.rewardTier && tier.id <= itier) goods.Add(new TorbeLor.nGoods(tier.rewardType, tier.rewardId, tier.rewardCount));
		}
		if (goods.Count == 0) return;
		ClaimSv(ZenlaVia.UrlApi.PvpTierRew, itier, () => play.rewardTier = itier);
	}

	/// <summary>
	/// The server grants the rewards up to id iupto; the claim is recorded when it answers.
	/// </summary>
	private static void ClaimSv(string strpath, int iupto, System.Action actionclaimed)
	{
		CoverCamera.Hold();
		// The claim is recorded before GiveGoods, so the refreshed rows already show it as
		// claimed. This path does not touch iLoading.
		SvConnectManager.Instance.RequestSvPost(true, 0, ZenlaVia.UrlApi.GetUrl(strpath), typeof(TorbeLor.nGoodsGet),
			(result, request) => { CoverCamera.Release(); if (result is TorbeLor.nGoodsGet ret) { actionclaimed(); GiveGoods(ret); } },
			(error, request) => { CoverCamera.Release(); GameUIMgr.SOpenToast(LocalizationText.GetText("msg_fail"), 2f, 1); },
			new TorbeLor.nIdCnt(iupto, 1), true, true, -1);
	}

	private static void GiveGoods(TorbeLor.nGoodsGet ret)
	{
		// The goods are added and then saved under the player's current server.
		DataHandler.AddGoods(ret.result, ret.playCurrency, true);
		DataHandler.Goods.Save(DataHandler.PlayData.server);
		GameUIMgr.SOpenPopupGoods(ret.result, null, LocalizationText.GetText("all_reward"));
		SoundMgr.PlaySfx(SoundName.GetGoods);
		// The goods are granted even when no manager exists; only the UI refresh needs one.
		if (curMgr == null) return;
		curMgr.escrTier.scroller.RefreshActiveCellViews();
		curMgr.escrReward.scroller.RefreshActiveCellViews();
		curMgr.ShowRewItems();
		curMgr.ShowMyInfo();
	}
}
