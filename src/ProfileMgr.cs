/*
 * Drives the profile screen: tab 0 lists player icons, and tabs 1 to 5 list the titles whose
 * category equals the tab number. A static curMgr lets list cells and other systems reach the
 * instance, while the badge counts are static fields so they are kept even when there is none. A
 * second tap on a selected icon or title either wears it, when it is owned and not already worn,
 * or unlocks it, when its condition is cleared; both go through RequestProfile, which allows one
 * request at a time and holds the cover camera until a callback releases it. SGetIcon and
 * SGetTitle grant items and recount badges, and ShowMainBadge lights the menu badge when any count
 * is positive.
 */
using System.Collections.Generic;
using EnhancedUI;
using TMPro;
using UnityEngine;

/// <summary>
/// Profile screen: icon and title lists (by title category), selection, unlock of cleared ones (profile/icon, profile/title), wearing (profile/change/icon, profile/change/title), detail labels, the owned titles' effect and the profile badges.
/// </summary>
public class ProfileMgr : MonoBehaviour
{
	private static ProfileMgr curMgr;

	// Icons per icon-list row and titles per title-list row.
	private const int I_IconCols = 4;
	/// <summary>
	/// Nine titles give rows that start at indices 0, 2, 4, 6 and 8.
	/// </summary>
	private const int I_TitleCols = 2;

	/// <summary>
	/// Count of icons that can be unlocked, written by addIconBadge.
	/// </summary>
	private static int iIconBadge = 0;
	/// <summary>
	/// One count per title category, with category c stored at index c-1.
	/// </summary>
	private static int[] iTitleBadges = new int[5];

	/// <summary>
	/// 0 for the icon tab, otherwise the title category being shown.
	/// </summary>
	private int iTab = 0;
	/// <summary>
	/// Non-zero while a profile request is waiting; RequestProfile drops new requests until then.
	/// </summary>
	private int iLoading = 0;
	/// <summary>
	/// Kept when switching to the icon tab, so SGetTitleContent still returns the last title
	/// category.
	/// </summary>
	private int iTitleContent = (int)TorbeLor.eContent.Battle;
	/// <summary>
	/// -1 until the icon tab is first opened, when it becomes the worn icon.
	/// </summary>
	private int iSelectIcon = -1;
	private int iSelectTitle = -1;
	/// <summary>
	/// Sorted ids of the current category's titles; title cells look ids up here through
	/// SGetTitleId.
	/// </summary>
	private List<int> listTitles = new List<int>();

	[SerializeField] private GameObject goPanel;
	[SerializeField] private GameObject goBadge;
	[SerializeField] private GameObject goIconBadge;
	/// <summary>
	/// Indexed by category - 1, like iTitleBadges.
	/// </summary>
	[SerializeField] private GameObject[] goTitleBadges;
	[SerializeField] private TextMeshProUGUI txtTitle;
	[SerializeField] private TextMeshProUGUI txtSelName;
	[SerializeField] private TextMeshProUGUI txtSelInfo;
	[SerializeField] private TextMeshProUGUI txtOwnEffect;
	[SerializeField] private EScrController escrIcon;
	[SerializeField] private EScrController escrTitle;

	////////////////////////////////////////////////////////////////////////////////////////////////////

	private void Awake()	{ curMgr = this; }

	private void Start()
	{
		if (goPanel != null) goPanel.SetActive(false);
	}

	public static void SReLocalize()	{ if (curMgr != null && curMgr.IsOpen()) curMgr.Localize(); }
	private void Localize()
	{
		txtTitle.text = LocalizationText.GetText(iTab == 0 ? "profile_icon" : "profile_title");
		escrIcon.Localize();
		escrTitle.Localize();
		// Redraws the selection panel for whichever list the tab shows.
		if (iTab == 0) SSetIconUi(iSelectIcon);
		else SSetTitleUi(iSelectTitle);
		SetOwnEffectUi();
	}

	/// <summary>
	/// On the title tabs: the effect of every owned title together (BuffMgr's title effects).
	/// </summary>
	private void SetOwnEffectUi()
	{
		// Shown only on title tabs.
		txtOwnEffect.gameObject.SetActive(iTab != 0);
		if (iTab == 0) return;
		System.Text.StringBuilder sb = new System.Text.StringBuilder(LocalizationText.GetText("own_effect_titlec"));
		bool bnone = true;
		foreach (var pair in BuffMgr.Instance.GetTitleEfcs())
		{
			// Effects with a value of zero are left out; if all are zero, the none text is
			// appended.
			if (pair.Value == 0) continue;
			sb.Append(" ");
			sb.Append(FormatString.TextEffectTitleValue(pair.Key, pair.Value));
			bnone = false;
		}
		if (bnone) sb.Append(" ").Append(LocalizationText.GetText("own_effect_none"));
		txtOwnEffect.text = sb.ToString();
	}

	private bool IsOpen()	{ return goPanel != null && goPanel.activeSelf; }

	////////////////////////////////////////////////////////////////////////////////////////////////////
	// Screen

	public static void SMoveProfile(TorbeLor.eEventMoveType content)
	{
		if (curMgr == null) return;
		switch (content)
		{
			// Any move type not listed here leaves the screen as it is.
			case TorbeLor.eEventMoveType.ProfileIcon:			curMgr.OpenProfile(0); break;
			// Title move types open the tab whose number is that category's value.
			case TorbeLor.eEventMoveType.ProfileTitleBattle:	curMgr.OpenProfile((int)TorbeLor.eContent.Battle); break;
			case TorbeLor.eEventMoveType.ProfileTitleEquip:		curMgr.OpenProfile((int)TorbeLor.eContent.Equipment); break;
			case TorbeLor.eEventMoveType.ProfileTitleSummon:	curMgr.OpenProfile((int)TorbeLor.eContent.Summon); break;
			case TorbeLor.eEventMoveType.ProfileTitleDungeon:	curMgr.OpenProfile((int)TorbeLor.eContent.Dungeon); break;
			case TorbeLor.eEventMoveType.ProfileTitleEtc:		curMgr.OpenProfile((int)TorbeLor.eContent.Etc); break;
		}
	}

	public void OpenProfile(int itab)
	{
		goPanel.SetActive(true);
		SoundMgr.PlaySfx(SoundName.BtnPress);
		TabPress(itab);
	}

	public void CloseProfile()
	{
		if (!IsOpen()) return;
		goPanel.SetActive(false);
		SoundMgr.PlaySfx(SoundName.BtnPress);
	}

	/// <summary>
	/// 0 icons; 1..5 titles of that category (eContent).
	/// </summary>
	public void TabPress(int itab)
	{
		iTab = itab;
		SmallList<int> rows = new SmallList<int>();
		if (itab == 0)
		{
			TorbeLor.dIcon[] icons = DataHandler.GetAllPlayerIconArr();
			// Each icon row carries the id of its first icon, stepping by 4; ten icons give rows
			// holding the ids of icons[0], icons[4] and icons[8]. Title rows instead carry their
			// start index into listTitles.
			for (int i = 0; i < icons.Length; i += I_IconCols) rows.Add(icons[i].id);
			escrIcon.LoadDatas(rows);
			// Only the first visit selects the worn icon; later visits keep the last selection.
			if (iSelectIcon < 0) iSelectIcon = DataHandler.PlayData.playerIcon;
		}
		else
		{
			// The tab number is used directly as the category.
			iTitleContent = itab;
			BuildTitleList();
			for (int i = 0; i < listTitles.Count; i += I_TitleCols) rows.Add(i);
			escrTitle.LoadDatas(rows);
		}
		Localize();
	}

	/// <summary>
	/// Rebuilt on every title tab press, so newly added titles appear.
	/// </summary>
	private void BuildTitleList()
	{
		listTitles.Clear();
		var titles = DataHandler.GetAllPlayerTitle();
		if (titles != null)
		{
			foreach (var pair in titles) if ((int)pair.Value.category == iTitleContent) listTitles.Add(pair.Key);
		}
		listTitles.Sort();
	}

	public static int SGetTitleContent()	{ return curMgr != null ? curMgr.iTitleContent : (int)TorbeLor.eContent.Battle; }

	public static int SGetTitleId(int index)
	{
		// Returns -1 for an index out of range or when there is no manager.
		if (curMgr == null || index < 0 || index >= curMgr.listTitles.Count) return -1;
		return curMgr.listTitles[index];
	}

	////////////////////////////////////////////////////////////////////////////////////////////////////
	// Icons

	public static int SGetSelectIconNum()	{ return curMgr != null ? curMgr.iSelectIcon : -1; }

	/// <summary>
	/// First tap selects the icon; a tap on the selected one unlocks it when its condition is met,
	/// or wears it when owned.
	/// </summary>
	public static void SSetSelectIconNum(int id)
	{
		if (curMgr == null) return;
		TorbeLor.dIcon icon = DataHandler.GetPlayerIcon(id);
		if (icon == null) return;
		// The second-tap actions run before the selection is updated; the request's answer arrives
		// later through its callback.
		if (curMgr.iSelectIcon == id)
		{
			if (icon.have)
			{
				// Tapping the icon that is already worn sends nothing.
				if (DataHandler.PlayData.playerIcon != id) curMgr.RequestProfile(ZenlaVia.UrlApi.ProfileIconChange, id, curMgr.AIconChangeSucc);
			}
			else if (DataHandler.isClearAchievements(new TorbeLor.nAchivement(icon), 0) > 0)
			{
				curMgr.RequestProfile(ZenlaVia.UrlApi.ProfileIcon, id, curMgr.AUnlockSucc);
			}
		}
		curMgr.iSelectIcon = id;
		curMgr.escrIcon.scroller.RefreshActiveCellViews();
		SSetIconUi(id);
	}

	public static void SSetIconUi(int id)
	{
		if (curMgr == null) return;
		TorbeLor.dIcon icon = DataHandler.GetPlayerIcon(id);
		curMgr.txtSelName.text = icon == null ? "" : FormatString.GetGoodsName(800, id);
		// Shows worn, owned or not owned, in that order of checks.
		curMgr.txtSelInfo.text = icon == null ? "" : LocalizationText.GetText(icon.have ? (DataHandler.PlayData.playerIcon == id ? "all_equiping" : "all_have") : "all_nothave");
	}

	/// <summary>
	/// Grants an icon (reward type 800 or a cleared condition).
	/// </summary>
	public static void SGetIcon(int id)
	{
		// Stops early when AddPlayerIcon reports that nothing was added.
		if (!DataHandler.AddPlayerIcon(id)) return;
		DataHandler.AddIconBadge();
		if (curMgr != null) curMgr.escrIcon.scroller.RefreshActiveCellViews();
	}

	public static void addIconBadge(int icount)
	{
		// The count is stored even without a manager, so ShowMainBadge can use it later.
		iIconBadge = icount;
		if (curMgr != null && curMgr.goIconBadge != null) curMgr.goIconBadge.SetActive(icount > 0);
		ShowMainBadge();
	}

	////////////////////////////////////////////////////////////////////////////////////////////////////
	// Titles

	public static int SGetSelectTitleNum()	{ return curMgr != null ? curMgr.iSelectTitle : -1; }

	/// <summary>
	/// First tap selects the title; a tap on the selected one unlocks it when its condition is met,
	/// or wears it when owned.
	/// </summary>
	public static void SSetSelectTitleNum(int id)
	{
		if (curMgr == null) return;
		TorbeLor.dTitle title = DataHandler.GetPlayerTitle(id);
		if (title == null) return;
		if (curMgr.iSelectTitle == id)
		{
			if (title.have)
			{
				// Tapping the title that is already worn sends nothing.
				if (DataHandler.PlayData.playerTitle != id) curMgr.RequestProfile(ZenlaVia.UrlApi.ProfileTitleChange, id, curMgr.ATitleChangeSucc);
			}
			else if (DataHandler.isClearAchievements(new TorbeLor.nAchivement(title), 0) > 0)
			{
				curMgr.RequestProfile(ZenlaVia.UrlApi.ProfileTitle, id, curMgr.AUnlockSucc);
			}
		}
		curMgr.iSelectTitle = id;
		curMgr.escrTitle.scroller.RefreshActiveCellViews();
		SSetTitleUi(id);
	}

	public static void SSetTitleUi(int id)
	{
		if (curMgr == null) return;
		TorbeLor.dTitle title = DataHandler.GetPlayerTitle(id);
		curMgr.txtSelName.text = title == null ? "" : FormatString.GetGoodsName(801, id);
		curMgr.txtSelInfo.text = title == null ? "" : FormatString.TextEffectTitleValue(title.abilityType, title.abilityValue);
	}

	/// <summary>
	/// Grants a title (reward type 801 or a cleared condition) with its effect.
	/// </summary>
	public static void SGetTitle(int id)
	{
		if (!DataHandler.AddPlayerTitle(id)) return;
		// UnlockTitle is called after the title is added, so its effect can take part in the
		// StatRecalc below.
		DataHandler.UnlockTitle(id);
		DataHandler.AddTitleBadge();
		// Stats are recalculated only when a BattleMgr exists in the scene.
		if (FindObjectOfType<BattleMgr>() != null) BattleMgr.StatRecalc();
		if (curMgr != null) curMgr.escrTitle.scroller.RefreshActiveCellViews();
	}

	public static void addTitleBadge(TorbeLor.eContent category, int icount)
	{
		// Category 1 maps to index 0; values outside 1 to 5 are ignored.
		int index = (int)category - 1;
		if (index < 0 || index >= iTitleBadges.Length) return;
		iTitleBadges[index] = icount;
		// The badge object is set only when one exists for that index.
		if (curMgr != null && index < curMgr.goTitleBadges.Length) curMgr.goTitleBadges[index].SetActive(icount > 0);
		ShowMainBadge();
	}

	////////////////////////////////////////////////////////////////////////////////////////////////////
	// Requests: unlock answers with the icon or title as goods (type 800/801), which AddGoods grants

	private void RequestProfile(string path, int id, System.Action<object, object> succ)
	{
		// Drops the tap while another request is waiting. Each success callback and AProfileFail
		// must undo the Hold and the count.
		if (iLoading > 0) return;
		++iLoading;
		CoverCamera.Hold();
		SvConnectManager.Instance.RequestSvPost(true, 0, ZenlaVia.UrlApi.GetUrl(path), typeof(TorbeLor.nGoodsGet), succ, AProfileFail, new TorbeLor.nIdCnt(id), true, true, -1);
	}

	private void AUnlockSucc(object result, object request)
	{
		CoverCamera.Release();
		--iLoading;
		TorbeLor.nGoodsGet ret = result as TorbeLor.nGoodsGet;
		// Release and the decrement have already run, so iLoading is back down and the guard in
		// AProfileFail keeps it from releasing a second time.
		if (ret == null) { AProfileFail(new ZenlaVia.SvError(ZenlaVia.eErrorCode.NULL_OR_EMPTY), request); return; }

		DataHandler.AddGoods(ret.result, ret.playCurrency, true);
		GameUIMgr.SOpenPopupGoods(ret.result, null, LocalizationText.GetText("all_rewardget"));
		// Refreshes the selection text, which now shows the item as owned.
		Localize();
	}

	private void AIconChangeSucc(object result, object request)
	{
		CoverCamera.Release();
		--iLoading;
		// The id comes from the request that was sent, not from the answer.
		TorbeLor.nIdCnt req = request as TorbeLor.nIdCnt;
		DataHandler.EquipPlayerIcon(req.sid);
		GameUIMgr.SOpenToast(LocalizationText.GetText("all_equiping"), 2f, 1);
		escrIcon.scroller.RefreshActiveCellViews();
		SSetIconUi(req.sid);
	}

	private void ATitleChangeSucc(object result, object request)
	{
		CoverCamera.Release();
		--iLoading;
		TorbeLor.nIdCnt req = request as TorbeLor.nIdCnt;
		DataHandler.EquipPlayerTitle(req.sid);
		// A title change saves PlayData and updates the shown player title; the icon change does
		// neither here.
		DataHandler.PlayData.Save();
		GameUIMgr.SSetPlayerTitle(req.sid);
		GameUIMgr.SOpenToast(LocalizationText.GetText("all_equiping"), 2f, 1);
		escrTitle.scroller.RefreshActiveCellViews();
	}

	private void AProfileFail(ZenlaVia.SvError error, object request)
	{
		// Releases only when a request is still counted, which covers both a server failure and a
		// call from AUnlockSucc after it has already released.
		if (iLoading > 0)
		{
			CoverCamera.Release();
			--iLoading;
		}
		GameUIMgr.SOpenToast(LocalizationText.GetText("msg_fail"), 2f, 1);
	}

	////////////////////////////////////////////////////////////////////////////////////////////////////
	// Badge

	/// <summary>
	/// Recounts the icons and titles that can be unlocked.
	/// </summary>
	public static void SSetBadge()
	{
		// Skipped until both the icon and title tables are loaded.
		if (DataHandler.GetAllplayerIcon() == null || DataHandler.GetAllPlayerTitle() == null) return;
		DataHandler.AddIconBadge();
		DataHandler.AddTitleBadge();
	}

	private static void ShowMainBadge()
	{
		if (curMgr == null || curMgr.goBadge == null) return;
		bool bon = iIconBadge > 0;
		// The main badge shows if the icon count or any of the five title counts is above zero.
		for (int i = 0; i < iTitleBadges.Length; ++i) bon |= iTitleBadges[i] > 0;
		curMgr.goBadge.SetActive(bon);
	}
}
