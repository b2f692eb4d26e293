/*
 * Runs the chat window around a fixed 50-slot ring buffer of lines. AddChat writes a line, and
 * ReloadChat maps the visible rows, skipping blocked ids, to buffer indices. Scroller cells then
 * read each line back through the static SGet getters by that index. Player lines come from
 * OnBtnSend after FilterSpChar and ContainBanWord. Notice lines come from DataHandler, which
 * OpenChat refreshes with a server request. The block list is two parallel lists kept in step by
 * index and saved with ES3 as an id-to-name dictionary.
 */
using System.Collections.Generic;
using EnhancedUI;
using TMPro;
using UnityEngine;

/// <summary>
/// Chat window: message ring buffer (own messages filtered for ban words, the chat notices of game/noticechat, the newest line on the main screen), user menu of a row with block, the block list (saved under Global.ES3_ChatBlock) and unblock, own nickname.
/// </summary>
public class ChatMgr : MonoBehaviour
{
	/// <summary>
	/// Set in Awake. Every static S-method works through it and does nothing, or returns a default,
	/// while it is null.
	/// </summary>
	private static ChatMgr curMgr;

	/// <summary>
	/// Buffer capacity. Once it is reached, each new line overwrites the oldest one.
	/// </summary>
	private const int I_MaxChat = 50;

	private class ChatLine
	{
		public string id;
		public string name;
		public string msg;
		public int icon;
		public int title;
		public int rank;
	}

	/// <summary>
	/// Ring buffer: the oldest line sits at iHead and the i-th line at (iHead + i) % I_MaxChat.
	/// Only the first iCount of those positions are filled.
	/// </summary>
	private ChatLine[] chats = new ChatLine[I_MaxChat];
	private int iHead = 0;
	private int iCount = 0;
	// Buffer indices of the rows shown (lines of blocked users left out).
	private List<int> listRows = new List<int>();
	/// <summary>
	/// Parallel to listBlockNames: entry i of both lists belongs to one blocked user, so every add
	/// or remove touches both lists at the same index.
	/// </summary>
	private List<string> listBlockIds = new List<string>();
	private List<string> listBlockNames = new List<string>();
	// Chat notices already added to the buffer.
	private List<string> listNotices = new List<string>();
	/// <summary>
	/// Count of chat-notice requests in flight. OpenChat sends a new one only when this is 0.
	/// </summary>
	private int iLoading = 0;
	/// <summary>
	/// Scroller row of the line whose user menu is open, or -1 when none. It is a row, not a buffer
	/// index, so OnBtnBlock resolves it through listRows again.
	/// </summary>
	private int iSelectRow = -1;

	[SerializeField] private GameObject goPanel;
	[SerializeField] private GameObject goUserMenu;
	[SerializeField] private GameObject goBlockPanel;
	[SerializeField] private TextMeshProUGUI txtTitle;
	[SerializeField] private TextMeshProUGUI txtMyName;
	[SerializeField] private TextMeshProUGUI txtUserName;
	[SerializeField] private TextMeshProUGUI txtChatMain;
	[SerializeField] private TMP_InputField inputChat;
	[SerializeField] private EScrController escrChat;
	[SerializeField] private EScrController escrBlock;

	////////////////////////////////////////////////////////////////////////////////////////////////////

	private void Awake()	{ curMgr = this; }

	private void Start()
	{
		if (goPanel != null) goPanel.SetActive(false);
		if (goUserMenu != null) goUserMenu.SetActive(false);
		if (goBlockPanel != null) goBlockPanel.SetActive(false);
		// Missing save data gives an empty dictionary, so a first run starts with no blocks.
		// Dictionary order sets the order of the block list.
		Dictionary<string, string> blocks = ES3.Load(Global.ES3_ChatBlock, new Dictionary<string, string>());
		foreach (KeyValuePair<string, string> kv in blocks)
		{
			listBlockIds.Add(kv.Key);
			listBlockNames.Add(kv.Value);
		}
		// Adds the notices DataHandler already holds, so they appear on the main screen before the
		// window is first opened.
		AddNotices();
	}

	public static void SReLocalize()	{ if (curMgr != null && curMgr.IsOpen()) curMgr.Localize(); }
	private void Localize()
	{
		txtTitle.text = LocalizationText.GetText("chat_title");
		SUpdateNickname();
		escrChat.Localize();
	}

	private bool IsOpen()	{ return goPanel != null && goPanel.activeSelf; }

	////////////////////////////////////////////////////////////////////////////////////////////////////
	// Screen

	public void OpenChat()
	{
		goPanel.SetActive(true);
		SoundMgr.PlaySfx(SoundName.BtnPress);
		ReloadChat();
		Localize();
		// The window reloads and localizes on every open, but a new notice request is skipped
		// while one is still pending.
		if (iLoading > 0) return;
		++iLoading;
		SvConnectManager.Instance.RequestSvGet(true, 0, ZenlaVia.UrlApi.GetUrl(ZenlaVia.UrlApi.ChatNotice), typeof(TorbeLor.dChatNoticeDatas), ANoticeSucc, ANoticeFail);
	}

	/// <summary>
	/// Only releases the request gate; the buffer keeps the notices it already has.
	/// </summary>
	private void ANoticeFail(ZenlaVia.SvError error)	{ --iLoading; }

	private void ANoticeSucc(object result)
	{
		TorbeLor.dChatNoticeDatas ret = result as TorbeLor.dChatNoticeDatas;
		if (ret == null || ret.sysNoticeChat == null)
		{
			ANoticeFail(new ZenlaVia.SvError(ZenlaVia.eErrorCode.NULL_OR_EMPTY));
			return;
		}
		DataHandler.LoadChatNotice(ret.sysNoticeChat);
		AddNotices();
		--iLoading;
	}

	/// <summary>
	/// Adds the chat notices not in the buffer yet as lines of no player (empty id, no title).
	/// </summary>
	private void AddNotices()
	{
		foreach (TorbeLor.dChatNotice notice in DataHandler.GetChatNotices())
		{
			// Deduplicates by message text, so two notices with the same text produce a single
			// line and repeated opens add nothing twice.
			if (listNotices.Contains(notice.msg)) continue;
			listNotices.Add(notice.msg);
			// The empty id stops SSelectChat from opening a menu for this line. Title -1 matches
			// the default that SGetChatTitle returns.
			AddChat("", LocalizationText.GetText("chat_notice"), notice.msg, 0, -1, 0);
		}
	}

	public void CloseChat()
	{
		if (!IsOpen()) return;
		goPanel.SetActive(false);
		goUserMenu.SetActive(false);
		goBlockPanel.SetActive(false);
		SoundMgr.PlaySfx(SoundName.BtnPress);
	}

	private void ReloadChat()
	{
		// Rebuilt from scratch and walked oldest to newest. For example, with iHead 48 and iCount
		// 50 the indices run 48, 49, 0, …, 47.
		listRows.Clear();
		for (int i = 0; i < iCount; ++i)
		{
			int index = (iHead + i) % I_MaxChat;
			if (!listBlockIds.Contains(chats[index].id)) listRows.Add(index);
		}
		// The scroller gets only row numbers 0..n-1. Each cell turns its row into a buffer index
		// through SGetChatIndex.
		SmallList<int> rows = new SmallList<int>();
		for (int i = 0; i < listRows.Count; ++i) rows.Add(i);
		escrChat.LoadDatas(rows);
	}

	public static void SUpdateNickname()
	{
		if (curMgr == null) return;
		string strname = DataHandler.PlayData.playerName;
		curMgr.txtMyName.text = strname;
		for (int i = 0; i < curMgr.iCount; ++i)
		{
			ChatLine line = curMgr.chats[(curMgr.iHead + i) % I_MaxChat];
			// Renames every buffered line of the player, so lines sent before a nickname change
			// also show the new name.
			if (line.id == DataHandler.PlayData.userCode) line.name = strname;
		}
		// Only the visible cells are refreshed, because the set of rows is unchanged.
		if (curMgr.IsOpen()) curMgr.escrChat.scroller.RefreshActiveCellViews();
	}

	////////////////////////////////////////////////////////////////////////////////////////////////////
	// Messages

	/// <summary>
	/// Adds a line to the ring buffer; the oldest line goes when it is full. The main screen shows
	/// the newest line of a player not blocked. This is also the entry through which a chat service
	/// hands over other players' lines.
	/// </summary>
	public void AddChat(string strid, string strname, string strmsg, int iicon, int ititle, int irank)
	{
		ChatLine line = new ChatLine { id = strid, name = strname, msg = strmsg, icon = iicon, title = ititle, rank = irank };
		// While still filling, the slot after the last line is free. When full, chats[iHead] holds
		// the oldest line, so it is overwritten and iHead advances; for example iHead 3 becomes 4,
		// and the line at 4 is now the oldest.
		if (iCount < I_MaxChat)
		{
			chats[(iHead + iCount) % I_MaxChat] = line;
			++iCount;
		}
		else
		{
			chats[iHead] = line;
			iHead = (iHead + 1) % I_MaxChat;
		}
		// Lines of blocked users still go into the buffer but never reach the main screen;
		// ReloadChat keeps them out of the window.
		if (!listBlockIds.Contains(strid)) txtChatMain.text = FormatString.GetChatMessageSmall(ititle, strname, strmsg);
		// The row mapping is rebuilt here only while the window is visible; OpenChat rebuilds it
		// on each open.
		if (IsOpen()) ReloadChat();
	}

	/// <summary>
	/// Sends the typed text as the player's line: special characters removed, ban words refused.
	/// </summary>
	public void OnBtnSend()
	{
		// Filtering runs before the ban check, so a symbol inserted inside a word is removed and
		// the joined word is still matched. Text made only of symbols or spaces ends up empty and
		// is dropped.
		string strmsg = ChatFilter.BanWordFilter.FilterSpChar(inputChat.text).Trim();
		if (string.IsNullOrEmpty(strmsg)) return;
		if (ChatFilter.BanWordFilter.ContainBanWord(strmsg))
		{
			GameUIMgr.SOpenToast(LocalizationText.GetText("msg_banword"), 2f, 1);
			return;
		}
		// Cleared only after both checks pass, so refused text stays in the field for editing.
		inputChat.text = "";
		AddChat(DataHandler.PlayData.userCode, DataHandler.PlayData.playerName, strmsg, DataHandler.PlayData.playerIcon, DataHandler.PlayData.playerTitle, 0);
		SoundMgr.PlaySfx(SoundName.BtnPress);
	}

	public static int SGetChatIndex(int row)
	{
		// A row outside listRows gives -1, which GetLine turns into null.
		if (curMgr == null || row < 0 || row >= curMgr.listRows.Count) return -1;
		return curMgr.listRows[row];
	}

	private static ChatLine GetLine(int index)
	{
		if (curMgr == null || index < 0 || index >= I_MaxChat) return null;
		return curMgr.chats[index];
	}

	public static string SGetChatId(int index)	{ ChatLine line = GetLine(index); return line != null ? line.id : ""; }
	public static string SGetChatName(int index)	{ ChatLine line = GetLine(index); return line != null ? line.name : ""; }
	public static string SGetChatMsg(int index)	{ ChatLine line = GetLine(index); return line != null ? line.msg : ""; }
	public static int SGetChatIcon(int index)	{ ChatLine line = GetLine(index); return line != null ? line.icon : 0; }
	public static int SGetChatTitle(int index)	{ ChatLine line = GetLine(index); return line != null ? line.title : -1; }
	public static int SGetChatRank(int index)	{ ChatLine line = GetLine(index); return line != null ? line.rank : 0; }

	////////////////////////////////////////////////////////////////////////////////////////////////////
	// User menu and block list

	/// <summary>
	/// Opens the user menu of another player's line.
	/// </summary>
	public static void SSelectChat(int row)
	{
		if (curMgr == null) return;
		ChatLine line = GetLine(SGetChatIndex(row));
		// Notice lines (empty id) and the player's own lines open no menu.
		if (line == null || string.IsNullOrEmpty(line.id) || line.id == DataHandler.PlayData.userCode) return;
		curMgr.iSelectRow = row;
		curMgr.txtUserName.text = line.name;
		curMgr.goUserMenu.SetActive(true);
	}

	public void OnBtnBlock()
	{
		ChatLine line = GetLine(SGetChatIndex(iSelectRow));
		goUserMenu.SetActive(false);
		// An id that is already blocked is not added twice, which keeps the ids unique for the
		// dictionary that SaveBlock writes.
		if (line == null || listBlockIds.Contains(line.id)) return;
		listBlockIds.Add(line.id);
		listBlockNames.Add(line.name);
		SaveBlock();
		iSelectRow = -1;
		// One rebuild hides every buffered line of that id at once.
		ReloadChat();
		GameUIMgr.SOpenToast(FormatString.StringFormat(LocalizationText.GetText("chat_blocked"), line.name), 2f, 1);
	}

	public void OnBtnCloseUserMenu()	{ goUserMenu.SetActive(false); iSelectRow = -1; }

	public void OpenBlockList()
	{
		goBlockPanel.SetActive(true);
		ReloadBlock();
	}

	public void CloseBlockList()	{ goBlockPanel.SetActive(false); }

	private void SaveBlock()
	{
		Dictionary<string, string> blocks = new Dictionary<string, string>();
		// Rebuilt from both lists on each change and saved whole under Global.ES3_ChatBlock.
		for (int i = 0; i < listBlockIds.Count; ++i) blocks[listBlockIds[i]] = listBlockNames[i];
		ES3.Save(Global.ES3_ChatBlock, blocks);
	}

	private void ReloadBlock()
	{
		SmallList<int> rows = new SmallList<int>();
		for (int i = 0; i < listBlockNames.Count; ++i) rows.Add(i);
		escrBlock.LoadDatas(rows);
	}

	public static string SGetBlockUserName(int row)
	{
		if (curMgr == null || row < 0 || row >= curMgr.listBlockNames.Count) return "";
		return curMgr.listBlockNames[row];
	}

	public static void SUnblockUser(int row)
	{
		if (curMgr == null || row < 0 || row >= curMgr.listBlockIds.Count) return;
		// Both lists drop the same index to stay paired. The chat reload below brings that user's
		// buffered lines back into view.
		curMgr.listBlockIds.RemoveAt(row);
		curMgr.listBlockNames.RemoveAt(row);
		curMgr.SaveBlock();
		curMgr.ReloadBlock();
		curMgr.ReloadChat();
	}
}
