using System.Collections.Generic;
using System.Numerics;
using EnhancedUI;
using TMPro;
using UnityEngine;
using UnityEngine.U2D;

/// <summary>
/// PvP lobby: tier, points and ticket; a match against an opponent built from the player's own spec through BattleMgr's PvP battle; the result (points, tier, weekly tries), weekly-try and tier rewards, tier and rank sprites.
/// </summary>
public class PvpMgr : MonoBehaviour
{
	private static PvpMgr curMgr;

	private const int I_WinPoint = 20;
	private const int I_LosePoint = 10;

	private bool bPlaying = false;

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
	[SerializeField] private PvpRewItem[] rewItems;

	////////////////////////////////////////////////////////////////////////////////////////////////////

	private void Awake()	{ curMgr = this; }

	private void Start()
	{
		if (goPanel != null) goPanel.SetActive(false);
		if (goResult != null) goResult.SetActive(false);
		for (int i = 0; i < rewItems.Length; ++i) rewItems[i].InitCell();
	}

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
		if (DataHandler.pvpMyRank == null || DataHandler.pvpPlay == null) return;
		txtTier.text = LocalizationText.GetText(FormatString.CombineAllString("tier", DataHandler.pvpMyRank.tier.ToString()));
		txtPoint.text = DataHandler.pvpMyRank.point.ToString();
		txtTicket.text = DataHandler.pvpPlay.ticket.ToString();
	}

	////////////////////////////////////////////////////////////////////////////////////////////////////
	// Lobby

	public void OpenPvp()
	{
		if (DataHandler.pvpPlay == null || DataHandler.pvpMyRank == null) return;
		goPanel.SetActive(true);
		SoundMgr.PlaySfx(SoundName.BtnPress);

		SmallList<int> ranks = new SmallList<int>();
		var rankdatas = DataHandler.GetPvpRanks();
		for (int i = 1; rankdatas != null && i <= rankdatas.Length; ++i) ranks.Add(i);
		escrRank.LoadDatas(ranks);

		SmallList<int> tiers = new SmallList<int>();
		var tierdatas = DataHandler.GetPvpTiers();
		for (int i = 0; tierdatas != null && i < tierdatas.Length; ++i) tiers.Add(i);
		escrTier.LoadDatas(tiers);
		escrReward.LoadDatas(tiers);
		ShowRewItems();
		Localize();
	}

	public void ClosePvp()
	{
		if (!IsOpen()) return;
		goPanel.SetActive(false);
		SoundMgr.PlaySfx(SoundName.BtnPress);
	}

	public static Sprite SGetRankImg(int irank)	{ return GetSprite(FormatString.CombineAllString("rank", irank.ToString())); }
	public static Sprite SGetTierImg(int itier)	{ return GetSprite(FormatString.CombineAllString("tier", itier.ToString())); }
	public static Sprite SGetTierNumImg(int itier)	{ return GetSprite(FormatString.CombineAllString("tiernum", itier.ToString())); }

	private static Sprite GetSprite(string strname)
	{
		if (curMgr == null || curMgr.atlasPvp == null) return null;
		return curMgr.atlasPvp.GetSprite(strname);
	}

	////////////////////////////////////////////////////////////////////////////////////////////////////
	// Match

	/// <summary>
	/// Pays a ticket and starts a match in BattleMgr against an opponent of about the player's
	/// strength.
	/// </summary>
	public void OnBtnJoin()
	{
		if (bPlaying) return;
		if (BattleMgr.GetBattleType() != BattleMgr.BattleType.Stage || BattleMgr.doNotInterupt)
		{
			GameUIMgr.SOpenToast(LocalizationText.GetText("donot_interupt"), 2f, 1);
			return;
		}
		if (DataHandler.pvpPlay.ticket <= 0)
		{
			GameUIMgr.SOpenToast(LocalizationText.GetText("pvp_noticket"), 2f, 1);
			return;
		}

		DataHandler.pvpPlay.ticket -= 1;
		bPlaying = true;
		goPanel.SetActive(false);

		TorbeLor.dPvpSpec specmy = MakeMySpec();
		TorbeLor.dPvpSpec specenemy = MakeMySpec();
		float frate = Random.Range(0.8f, 1.2f);
		specenemy.charAtk = specenemy.charAtk * (int)(frate * 1000) / 1000;
		specenemy.charHp = specenemy.charHp * (int)(frate * 1000) / 1000;

		BattleMgr.SPreparePvp(specmy, specenemy);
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
		spec.skillDamage = TorbeLor.dConst.RateMax;

		int ipreset = Mathf.Clamp(DataHandler.pvpPlay.usePreset, 0, DataHandler.PlayData.skillPresets.Length - 1);
		int[] preset = DataHandler.PlayData.skillPresets[ipreset];
		spec.skillPreset = (int[])preset.Clone();
		spec.skillLv = new int[preset.Length];
		spec.skillCool = new float[preset.Length];
		for (int i = 0; i < preset.Length; ++i)
		{
			TorbeLor.dSkillActive skill = preset[i] < 0 ? null : DataHandler.GetSkillActive(preset[i]);
			spec.skillLv[i] = skill != null ? Mathf.Max(1, skill.level) : 1;
			spec.skillCool[i] = skill != null ? DataHandler.GetSkillCool(preset[i]) : 0f;
		}
		return spec;
	}

	/// <summary>
	/// End of a match (1 win, 2 loss): points, tier and weekly tries move, and the result shows.
	/// </summary>
	public static void SResultPvp(int ires, int ileftmy, int ileftenemy, BigInteger bidmg, BigInteger bidmgenemy)
	{
		if (curMgr != null) curMgr.ResultPvp(ires, ileftmy, ileftenemy, bidmg, bidmgenemy);
	}

	private void ResultPvp(int ires, int ileftmy, int ileftenemy, BigInteger bidmg, BigInteger bidmgenemy)
	{
		bool bwin = ires == 1;
		TorbeLor.cPvpPlay play = DataHandler.pvpPlay;
		play.weeklyTry += 1;
		DataHandler.UpdatePvpPlay(play);

		TorbeLor.dPvpRank old = DataHandler.pvpMyRank;
		TorbeLor.dPvpRank rank = new TorbeLor.dPvpRank();
		rank.playerIcon = old.playerIcon;
		rank.playerLv = old.playerLv;
		rank.playerName = old.playerName;
		rank.point = Mathf.Max(0, old.point + (bwin ? I_WinPoint : -I_LosePoint));
		rank.tier = GetTierByPoint(rank.point, old.tier);
		DataHandler.UpdatePvpMyRank(rank);

		txtResult.text = LocalizationText.GetText(bwin ? "pvp_win" : "pvp_lose");
		txtResultInfo.text = FormatString.StringFormat("{0}% / {1}%\n{2} / {3}", ileftmy, ileftenemy, FormatString.BigIntString1(bidmg), FormatString.BigIntString1(bidmgenemy));
		goResult.SetActive(true);
		SoundMgr.PlaySfx(bwin ? SoundName.GetGoods : SoundName.BtnPress);
	}

	/// <summary>
	/// Highest tier whose point condition is met; ids of the tier table start at 1.
	/// </summary>
	/// <summary>
	/// The weekly try rewards, one row per reward (PvpRewItem), in table order.
	/// </summary>
	private void ShowRewItems()
	{
		for (int i = 0; i < rewItems.Length && i < DataHandler.GetPvpRewards().Length; ++i) rewItems[i].SetData(i);
	}

	private static int GetTierByPoint(int ipoint, int idefault)
	{
		var tiers = DataHandler.GetPvpTiers();
		if (tiers == null || tiers.Length == 0) return idefault;
		int itier = tiers[0].id;
		for (int i = 0; i < tiers.Length; ++i) if (ipoint >= tiers[i].condValue) itier = Mathf.Max(itier, tiers[i].id);
		return itier;
	}

	/// <summary>
	/// Result OK: the battle goes back to the stage and the lobby opens again.
	/// </summary>
	public void OnBtnResultOk()
	{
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
		if (play == null || play.availWeeklyIndex < 0) return;
		int iavail = DataHandler.GetPvpReward(play.availWeeklyIndex).id;
		List<TorbeLor.nGoods> goods = new List<TorbeLor.nGoods>();
		foreach (TorbeLor.dPvpRew rew in DataHandler.GetPvpRewards())
		{
			if (rew.id > play.rewardWeekly && rew.id <= iavail) goods.Add(new TorbeLor.nGoods(rew.rewardType, rew.rewardId, rew.rewardCount));
		}
		if (goods.Count == 0) return;
		ClaimSv(ZenlaVia.UrlApi.PvpRew, iavail, () => play.rewardWeekly = iavail);
	}

	/// <summary>
	/// Claims every tier reward up to the player's tier not claimed yet.
	/// </summary>
	public static void SGetTierReward()
	{
		TorbeLor.cPvpPlay play = DataHandler.pvpPlay;
		if (play == null || DataHandler.pvpMyRank == null) return;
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
		SvConnectManager.Instance.RequestSvPost(true, 0, ZenlaVia.UrlApi.GetUrl(strpath), typeof(TorbeLor.nGoodsGet),
			(result, request) => { CoverCamera.Release(); if (result is TorbeLor.nGoodsGet ret) { actionclaimed(); GiveGoods(ret); } },
			(error, request) => { CoverCamera.Release(); GameUIMgr.SOpenToast(LocalizationText.GetText("msg_fail"), 2f, 1); },
			new TorbeLor.nIdCnt(iupto, 1), true, true, -1);
	}

	private static void GiveGoods(TorbeLor.nGoodsGet ret)
	{
		DataHandler.AddGoods(ret.result, ret.playCurrency, true);
		DataHandler.Goods.Save(DataHandler.PlayData.server);
		GameUIMgr.SOpenPopupGoods(ret.result, null, LocalizationText.GetText("all_reward"));
		SoundMgr.PlaySfx(SoundName.GetGoods);
		if (curMgr == null) return;
		curMgr.escrTier.scroller.RefreshActiveCellViews();
		curMgr.escrReward.scroller.RefreshActiveCellViews();
		curMgr.ShowRewItems();
		curMgr.ShowMyInfo();
	}
}
