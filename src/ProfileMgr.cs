using System.Collections.Generic;
using EnhancedUI;
using TMPro;
using UnityEngine;

/// <summary>
/// Profile screen: icon and title lists (by title category), selection, unlock of cleared ones, equip, detail labels and the profile badges.
/// </summary>
public class ProfileMgr : MonoBehaviour
{
	private static ProfileMgr curMgr;

	// Icons per icon-list row and titles per title-list row.
	private const int I_IconCols = 4;
	private const int I_TitleCols = 2;

	private static int iIconBadge = 0;
	private static int[] iTitleBadges = new int[5];

	private int iTab = 0;
	private int iTitleContent = (int)TorbeLor.eContent.Battle;
	private int iSelectIcon = -1;
	private int iSelectTitle = -1;
	private List<int> listTitles = new List<int>();

	[SerializeField] private GameObject goPanel;
	[SerializeField] private GameObject goBadge;
	[SerializeField] private GameObject goIconBadge;
	[SerializeField] private GameObject[] goTitleBadges;
	[SerializeField] private TextMeshProUGUI txtTitle;
	[SerializeField] private TextMeshProUGUI txtSelName;
	[SerializeField] private TextMeshProUGUI txtSelInfo;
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
		if (iTab == 0) SSetIconUi(iSelectIcon);
		else SSetTitleUi(iSelectTitle);
	}

	private bool IsOpen()	{ return goPanel != null && goPanel.activeSelf; }

	////////////////////////////////////////////////////////////////////////////////////////////////////
	// Screen

	public static void SMoveProfile(TorbeLor.eEventMoveType content)
	{
		if (curMgr == null) return;
		switch (content)
		{
			case TorbeLor.eEventMoveType.ProfileIcon:			curMgr.OpenProfile(0); break;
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
			var icons = DataHandler.GetAllplayerIcon();
			int icount = icons != null ? icons.Count : 0;
			for (int i = 0; i < icount; i += I_IconCols) rows.Add(i + 1);
			escrIcon.LoadDatas(rows);
			if (iSelectIcon < 0) iSelectIcon = DataHandler.PlayData.playerIcon;
		}
		else
		{
			iTitleContent = itab;
			BuildTitleList();
			for (int i = 0; i < listTitles.Count; i += I_TitleCols) rows.Add(i);
			escrTitle.LoadDatas(rows);
		}
		Localize();
	}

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
		if (curMgr.iSelectIcon == id)
		{
			if (icon.have)
			{
				DataHandler.EquipPlayerIcon(id);
				GameUIMgr.SOpenToast(LocalizationText.GetText("all_equiping"), 2f, 1);
			}
			else if (DataHandler.isClearAchievements(new TorbeLor.nAchivement(icon), 0) > 0)
			{
				SGetIcon(id);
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
		curMgr.txtSelInfo.text = icon == null ? "" : LocalizationText.GetText(icon.have ? (DataHandler.PlayData.playerIcon == id ? "all_equiping" : "all_have") : "all_nothave");
	}

	/// <summary>
	/// Grants an icon (reward type 800 or a cleared condition).
	/// </summary>
	public static void SGetIcon(int id)
	{
		if (!DataHandler.AddPlayerIcon(id)) return;
		DataHandler.AddIconBadge();
		if (curMgr != null) curMgr.escrIcon.scroller.RefreshActiveCellViews();
	}

	public static void addIconBadge(int icount)
	{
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
				DataHandler.EquipPlayerTitle(id);
				DataHandler.PlayData.Save();
				GameUIMgr.SSetPlayerTitle(id);
				GameUIMgr.SOpenToast(LocalizationText.GetText("all_equiping"), 2f, 1);
			}
			else if (DataHandler.isClearAchievements(new TorbeLor.nAchivement(title), 0) > 0)
			{
				SGetTitle(id);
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
		DataHandler.UnlockTitle(id);
		DataHandler.AddTitleBadge();
		if (FindObjectOfType<BattleMgr>() != null) BattleMgr.StatRecalc();
		if (curMgr != null) curMgr.escrTitle.scroller.RefreshActiveCellViews();
	}

	public static void addTitleBadge(TorbeLor.eContent category, int icount)
	{
		int index = (int)category - 1;
		if (index < 0 || index >= iTitleBadges.Length) return;
		iTitleBadges[index] = icount;
		if (curMgr != null && index < curMgr.goTitleBadges.Length) curMgr.goTitleBadges[index].SetActive(icount > 0);
		ShowMainBadge();
	}

	////////////////////////////////////////////////////////////////////////////////////////////////////
	// Badge

	/// <summary>
	/// Recounts the icons and titles that can be unlocked.
	/// </summary>
	public static void SSetBadge()
	{
		if (DataHandler.GetAllplayerIcon() == null || DataHandler.GetAllPlayerTitle() == null) return;
		DataHandler.AddIconBadge();
		DataHandler.AddTitleBadge();
	}

	private static void ShowMainBadge()
	{
		if (curMgr == null || curMgr.goBadge == null) return;
		bool bon = iIconBadge > 0;
		for (int i = 0; i < iTitleBadges.Length; ++i) bon |= iTitleBadges[i] > 0;
		curMgr.goBadge.SetActive(bon);
	}
}
