/*
 * Drives the event menu: one tab per configured event, a shared pop-up whose header shows the
 * selected event, and sub-panels for attendance, hot time, a seven-day mission board, an item
 * exchange, a roulette and a raise event. A single live instance is stored in a static field in
 * Awake, so the many static entry points used by other managers and UI cells act on that instance.
 * Server actions follow one pattern: hold CoverCamera, send a request through SvConnectManager,
 * then on success apply the returned play data and goods to DataHandler and refresh the panel,
 * releasing the hold on both success and failure. Child UI references are found by name, either in
 * Init or lazily the first time a panel opens, and the Localize, SReLocalize and open paths must
 * run in that order for text and caches to be filled.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using TMPro;

using DG.Tweening;

using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

using EnhancedUI;
using EnhancedUI.EnhancedScroller;

using TorbeLor;
using ZenlaVia;

public class EventMgr : MonoBehaviour
{
	/// <summary>
	/// The instance assigned in Awake; every static method dereferences it, so those calls need
	/// this component to have awoken first.
	/// </summary>
	private static EventMgr curMgr = null;

	[SerializeField]
	private Canvas canvasUI = null;
	/// <summary>
	/// The fields from here on without SerializeField are looked up by child name in Init or when a
	/// panel first opens, so renaming scene objects breaks them.
	/// </summary>
	private TextMeshProUGUI txtT = null;
	[SerializeField]
	private RectTransform eventPopUp = null;
	private GameObject goBtnEventClose = null;
	private TextMeshProUGUI eventTitle = null;
	private Image imgEventPopUpBg = null;
	private Image imgEventPopUp = null;
	[SerializeField]
	private EventTab[] tabEvent = null;
	private TextMeshProUGUI txtEventTitle = null;
	private TextMeshProUGUI txtEventExplain = null;
	private GameObject objSingleTimer = null;
	private TextMeshProUGUI txtSingleTimer = null;
	private GameObject objDoubleTimer = null;
	private TextMeshProUGUI txtDoubleTimer = null;
	private TextMeshProUGUI txtDoubleTimerShop = null;

	[HeaderAttribute("RewardEvent")]
	[SerializeField]
	private Canvas rewardCanvas = null;
	/// <summary>
	/// Filled from the Goods child in Init; RewardEventSet indexes it together with txtOpenReward
	/// and the reward event's rewards array by the same index.
	/// </summary>
	private GoodsItem[] openGoods = null;
	private TextMeshProUGUI txtOpenMain;
	private TextMeshProUGUI txtOpenDesc;
	private TextMeshProUGUI txtOpenDue;
	private TextMeshProUGUI[] txtOpenReward = null;
	private Button btnRewardEventGet = null;


	[SerializeField]
	private TextMeshProUGUI txtNewExplain = null;
	[SerializeField]
	private TextMeshProUGUI txtMarimoExplain = null;

	[SerializeField]
    private GameObject      canvasHotTimeUI = null;
	private TextMeshProUGUI txtHotTimeWarning;
	[SerializeField]
    private GameObject[]    hotTimeBox      = null;
	private TextMeshProUGUI txtHotTimeTime;
	/// <summary>
	/// Three entries each, filled in Init from hotTimeBox elements 1 to 3, while hotTimeBox element
	/// 0 only supplies the time text.
	/// </summary>
	private TextMeshProUGUI[] txtHotTimeGain;
	private TextMeshProUGUI[] txtHotTimeGainRate;

	[SerializeField]
    private EScrController  escrEventQuest  = null;
	[SerializeField]
    private GameObject      canvasGrowMissionUI = null;
	private TextMeshProUGUI txtGrowQuestExplain;
	/// <summary>
	/// Seven day buttons plus matching lock, label and badge arrays, built the first time
	/// OpenGrowQuest runs and indexed by day minus one.
	/// </summary>
	private ButtonIV[]         growQuestDayPanel;
	private GameObject[]    dayLock;
	private TextMeshProUGUI[] txtDayPanel;
	private GameObject[]    dayPanelBadge;

	private TextMeshProUGUI txtCond = null;
	private TextMeshProUGUI txtBtnGet;
	private TextMeshProUGUI txtClearRate = null;
	private TextMeshProUGUI txtGoodsCnt;

	private Image imgGoodsIcon = null;
	private Image imgCover = null;
	private Slider sldClearRate = null;
	private Button btnGet = null;
	private GameObject dayAllBadge = null;

	private Button btnAllget;
	private RectTransform allGetBadge;
	private GameObject allGetCover;
	private TextMeshProUGUI txtAllGet;

    [SerializeField]
    private GameObject canvasMarimoExchangeUI = null;
	private TextMeshProUGUI txtExchangeExplain = null;
	private GameObject exchangeTitleAndCount = null;
	private TextMeshProUGUI txtExchangeList = null;
	private GameObject coinCount = null;
	private TextMeshProUGUI txtExchangeCoin = null;
	[SerializeField]
    private EScrController escrEventTradeRow = null;

	[SerializeField]
	private GameObject   goCanvasRouletteUI;
	private Image        imgRouletteBg;
	private Image        imgRouletteJelly;
	private Image        imgRoulettePanel;
	private RectTransform rtrfRoulettePanel;
	private RectTransform rtrfRoulettePin;
	private ButtonIV        btnRoulette1;
	private ButtonIV        btnRoulette10;
	private TextMeshProUGUI  txtRouletteCount;
	private TextMeshProUGUI  txtRouletteHave;
	private TextMeshProUGUI  txtRoulettePrice1;
	private TextMeshProUGUI  txtRoulettePrice10;
	/// <summary>
	/// Per-reward arrays for the roulette's left column, one entry per child of groupLeft, built in
	/// OpenRoulette when imgRouletteRewards is null.
	/// </summary>
	private GameObject[]     goRouletteDones;
	private Image[]          imgRouletteRewards;
	/// <summary>
	/// Wheel segment icons and counts; the segment count is taken from the number of text
	/// components under the wheel panel.
	/// </summary>
	private Image[]          imgRouletteRewardCs;
	private TextMeshProUGUI[] txtRouletteConds;
	private TextMeshProUGUI[] txtRouletteCounts;
	private TextMeshProUGUI[] txtRouletteCountCs;
	private GameObject[]     objBadge;
	private ButtonIV[]        btnRouletteGet;
	private ParticleSystem  spinRouletteEffect;
	private DOTweenAnimation spinRoulette;

	[SerializeField]
	private EScrController   escrRaise;
	[SerializeField]
	private GameObject      goCanvasRaiseUI;
	private Image        imgRaiseBack;
	private Image        imgRaiseFront;
	private ParticleSystem  raisingEvent;
	private ButtonIV        btnRaise1;
	private ButtonIV        btnRaise10;
	private TextMeshProUGUI  txtRaiseHave;
	private TextMeshProUGUI  txtRaisePrice1;
	private TextMeshProUGUI  txtRaisePrice30;

	private DOTweenAnimation marimoGrow;

	/// <summary>
	/// Handles of the roulette sprites loaded through Addressables; kept so CloseRoulette and the
	/// next load can release them.
	/// </summary>
	private AsyncOperationHandle<Sprite> handleRouletteBg;
	private AsyncOperationHandle<Sprite> handleRouletteJelly;
	private AsyncOperationHandle<Sprite> handleRoulettePanel;


	/// <summary>
	/// Row keys for the raise scroller, two rewards per row; raiseIdList holds the reward indexes
	/// and doubles as the built-once flag for the raise panel.
	/// </summary>
	private SmallList<int> raiseIdRows = new EnhancedUI.SmallList<int>();
	private List<int> raiseIdList = null;

	private AsyncOperationHandle<Sprite> handleRaiseBack;
	private AsyncOperationHandle<Sprite> handleRaiseFront;

	[SerializeField]
	private GameObject MainEventBadge = null;
	[SerializeField]
	private GameObject[] TabEventBadge = null;

	/// <summary>
	/// True until Localize(false) has filled the menu texts; SReLocalize sets it again so the next
	/// open refreshes them.
	/// </summary>
	private bool bReLocalize = true;
	/// <summary>
	/// Cleared by the first OpenEvent, which runs Init again and builds the tabs; CloseMenu reports
	/// nothing handled while it is still set.
	/// </summary>
	private bool bInitNeed = true;
	/// <summary>
	/// Busy counter used as a re-entry guard: it starts at 1 so OpenEvent is refused until Start
	/// lowers it to 0, and the buy-count and trade handlers raise it while they run.
	/// </summary>
	private int iLoading = 1;

	private bool growQuestOpen = false;
	/// <summary>
	/// The mission day on display, 1 to 7; used as index SelectDay - 1 into the day arrays.
	/// </summary>
	private int SelectDay = 1;
	private nIdLv rewardEvent = null;
	private nIdCnts SvGrowMissionRequests = null;

	/// <summary>
	/// While true, the next OpenExchangeTab rebuilds the trade rows instead of only refreshing
	/// visible cells.
	/// </summary>
	private bool firstTimeOpen = true;
	private nIdBuyCnt eventTradeReward = null;
	/// <summary>
	/// Quantity chosen in the trade buy-count pop-up, kept at least 1 by the sub, min and cancel
	/// handlers.
	/// </summary>
	private int iSelectedCount = 1;

	/// <summary>
	/// Number of spins the multi-spin button will request, at most 30, set by RefreshRouletteCount.
	/// </summary>
	private int gachaCountRoulette = 0;
	private nIdBuyCnt rouletteExchange = null;

	/// <summary>
	/// Sum of rewards still obtainable from the raise event, filled by PlusLeftGoods; it is only
	/// summed until it passes 30.
	/// </summary>
	private int leftTotalgoods = 0;
	private int gachaCountRaise = 0;

	/// <summary>
	/// Today's hot time start and end, built by HotTimeTimerSet and compared against the clock by
	/// CheckHotTimeOnOff.
	/// </summary>
	private System.DateTime startDay;
	private System.DateTime endDay;

	/// <summary>
	/// The trade reward whose buy-count pop-up is open; the count handlers read its price, reward
	/// count and limit.
	/// </summary>
	private nRewardLimit Goods;

	[SerializeField]
	private TextMeshProUGUI rouletteTitle;


	/****************************************
	 * Locailze
	****************************************/
	public static void SLocalize(bool bmain)
	{
		// Ignored when no instance exists yet, unlike the other static wrappers.
		if (curMgr != null) curMgr.Localize(bmain);
	}
	private void Localize(bool bmain)
	{
		if( bmain == true )
		{
		}
		else
		{
			// Only the false branch fills text, so callers that need the menu texts pass false;
			// the flag is cleared here so later opens skip this work.
			bReLocalize = false;
			txtT.text = LocalizationText.GetText("event_title");
			eventTitle.text = LocalizationText.GetText("event_title");
			txtNewExplain.text = LocalizationText.GetText("reset_day_explain");
			txtMarimoExplain.text = LocalizationText.GetText("reset_day_explain");

			txtHotTimeWarning.text = LocalizationText.GetText("event_hot_time_warning");
			txtHotTimeTime.text = LocalizationText.GetText("event_hot_time_time");
			// Gain labels are filled in the same order as the three rates written in OpenHotTime.
			txtHotTimeGain[0].text = LocalizationText.GetText("event_hot_time_gold");
			txtHotTimeGain[1].text = LocalizationText.GetText("event_hot_time_exp");
			txtHotTimeGain[2].text = LocalizationText.GetText("event_hot_time_chest");
			txtExchangeList.text = LocalizationText.GetText("event_exchange_list");
			txtExchangeExplain.text = LocalizationText.GetText("event_exchange_warning");
		}
	}

	public static void SReLocalize()
	{
		// Clearing these caches makes the mission board, exchange rows, roulette and raise panels
		// rebuild and re-read localized text the next time they open.
		GrowQuestEventRelocalize();

		curMgr.firstTimeOpen = true;
		curMgr.imgRouletteRewards = null;
		curMgr.raiseIdList = null;

		curMgr.Localize(true);
		curMgr.bReLocalize = true;
	}

	/****************************************
	 * 
	****************************************/
	public static bool SCloseMenu()
	{
		return curMgr.CloseMenu();
	}

	/// <summary>
	/// Handles a close request from outside: an open event pop-up is closed first, otherwise the
	/// whole event menu, and false means nothing here was closed.
	/// </summary>
	private bool CloseMenu()
	{
		if( bInitNeed == true ) return false;
	
		if( eventPopUp.gameObject.activeSelf == true )
		{
			CloseEventWindow();
			return true;
		}
		if( canvasUI.enabled == true )
		{
			CloseEvent();
			return true;
		}

		return false;
	}

	/****************************************
	 * 
	****************************************/
	private void Awake()
	{
		// Set in Awake so static calls from other components' Start methods find the instance.
		curMgr = this;
	}

	/****************************************
	 * 
	****************************************/
	private void Start()
	{
		// Badges are refreshed before the menu is first opened, so the main badge can appear
		// without the menu being built.
		BadgeCheck();

		// Drops the counter from its starting 1 to 0, allowing OpenEvent from now on.
		iLoading --;
		Init();
	}

	/****************************************
	 * 
	****************************************/
	private void Init()
	{
		// 기본.
		txtT = canvasUI.transform.Find("txtT").GetComponent<TextMeshProUGUI>();
		// Children are located by name, including the literal name with a space and parentheses,
		// so the scene hierarchy must keep those names.
		imgEventPopUpBg = eventPopUp.Find("bg (1)").GetComponent<Image>();
		goBtnEventClose = eventPopUp.Find("btnClose").gameObject;
		
		eventTitle = eventPopUp.Find("txtT").GetComponent<TextMeshProUGUI>();

		// 이벤트 타이틀 및 이미지.
		txtEventTitle = imgEventPopUpBg.transform.Find("txtTabTitle").GetComponent<TextMeshProUGUI>();
		txtEventExplain = imgEventPopUpBg.transform.Find("txtTabExplain").GetComponent<TextMeshProUGUI>();
		imgEventPopUp = imgEventPopUpBg.transform.Find("EventImage").GetComponent<Image>();
		objSingleTimer = imgEventPopUpBg.transform.Find("bgTime").gameObject;
		txtSingleTimer = objSingleTimer.transform.Find("txtTabLimitTime").GetComponent<TextMeshProUGUI>();
		objDoubleTimer = imgEventPopUpBg.transform.Find("bgDoubleTime").gameObject;
		txtDoubleTimer = objDoubleTimer.transform.Find("txtTabLimitTime").GetComponent<TextMeshProUGUI>();
		txtDoubleTimerShop = objDoubleTimer.transform.Find("txtTabLimitShopTime").GetComponent<TextMeshProUGUI>();

		// 핫타임.
		txtHotTimeWarning = canvasHotTimeUI.transform.Find("txtExplain").GetComponent<TextMeshProUGUI>();
		txtHotTimeTime = hotTimeBox[0].transform.Find("txtExplain").GetComponent<TextMeshProUGUI>();
        // Element 0 of hotTimeBox is skipped here because it carries the time text; elements 1 to
        // 3 map to gain slots 0 to 2.
        txtHotTimeGain = new TextMeshProUGUI[3];
        txtHotTimeGainRate = new TextMeshProUGUI[3];
        for (int i = 0; i < 3; i++)
        {
            txtHotTimeGain[i] = hotTimeBox[i+1].transform.Find("txtExplain").GetComponent<TextMeshProUGUI>();
            txtHotTimeGainRate[i] = hotTimeBox[i + 1].transform.Find("txtMultiful").GetComponent<TextMeshProUGUI>();
        }

		// 거래소.
		txtExchangeExplain = canvasMarimoExchangeUI.transform.Find("txtExplain").GetComponent<TextMeshProUGUI>();
		exchangeTitleAndCount = canvasMarimoExchangeUI.transform.Find("txtListTitleAndGoodCount").gameObject;
		txtExchangeList = exchangeTitleAndCount.transform.Find("txtList").GetComponent<TextMeshProUGUI>();
		coinCount = exchangeTitleAndCount.transform.Find("imgGoodsCount").gameObject;
		txtExchangeCoin = coinCount.transform.Find("txtGoodsIcon").GetComponent<TextMeshProUGUI>();

		// RewardEvent
		txtOpenMain = rewardCanvas.transform.Find("txtT").GetComponent<TextMeshProUGUI>();
		txtOpenDesc = rewardCanvas.transform.Find("txtDesc").GetComponent<TextMeshProUGUI>();
		txtOpenDue = rewardCanvas.transform.Find("txtDue").GetComponent<TextMeshProUGUI>();
		// These allocations are replaced by the component arrays found on the next lines, whose
		// lengths follow the number of children present.
		txtOpenReward = new TextMeshProUGUI[4];
		openGoods = new GoodsItem[4];
		txtOpenReward = rewardCanvas.transform.Find("RewardText").GetComponentsInChildren<TextMeshProUGUI>();
		openGoods = rewardCanvas.transform.Find("Goods").GetComponentsInChildren<GoodsItem>();
		btnRewardEventGet = rewardCanvas.transform.Find("btnGet").GetComponent<Button>();
	}

	/****************************************
	 * Badge
	****************************************/
	public static void SBadgeCheck()
	{
		curMgr.BadgeCheck();
	}

	private void BadgeCheck()
	{
		// The main badge is switched off first and each check below only ever turns it on, so it
		// ends up on if any tab has something to collect.
		MainEventBadge.SetActive(false);

        // Attendance is checked through AttendMgr, which reports back through
        // BadgeEventAttendCheck.
        AttendMgr.TrySvEventAttendCheck(AttendMgr.AttendType.AttendTen);
		BadgeGrowMainTabCheck();
		BadgeExchange();
		BadgeRoulette();
		BadgeRaise();
	}

	/// <summary>
	/// Callback for attendance checks: any successful check lights the main badge, and only the
	/// ten-day type lights tab badge 0.
	/// </summary>
	public static void BadgeEventAttendCheck(bool isAttendOk, AttendMgr.AttendType atType)
	{
		// 이벤트 출석 후 보상을 받을 수 있는지 체크.
		if( isAttendOk == true && curMgr.MainEventBadge.activeSelf == false  )
		{
			curMgr.MainEventBadge.SetActive(true);
		}
		if( isAttendOk == true && atType == AttendMgr.AttendType.AttendTen )
        {
            curMgr.TabEventBadge[0].SetActive(true);
        }
	}

	/// <summary>
	/// Walks the unlocked days, at most 7, and stops at the first day with a reward ready; days
	/// beyond the player's current day are never checked.
	/// </summary>
	public static void BadgeGrowMainTabCheck()
	{
		curMgr.TabEventBadge[1].SetActive(false);
		for( int i=0; i<Mathf.Min(DataHandler.GetPlayEventQuestAttendPlay().day,7); i++ )
		{
			if( curMgr.BadgeGrowCheck(i+1) == true )
			{
				curMgr.MainEventBadge.SetActive(true);
				curMgr.TabEventBadge[1].SetActive(true);
				return;
			}
		}
	}

	public static void BadgeExchange()
	{
        curMgr.TabEventBadge[2].SetActive(false);
		// The exchange badge turns on once the player holds 10 or more trade items.
		if( DataHandler.GetPlayEventTrade().item >= 10 )
		{
			curMgr.MainEventBadge.SetActive(true);
			curMgr.TabEventBadge[2].SetActive(true);
		}
	}

	public static void BadgeRoulette()
	{
		curMgr.TabEventBadge[4].SetActive(false);
		// Lit when the player can afford at least one spin, comparing held items with the price of
		// a single spin.
		if( DataHandler.GetPlayEventRoulette().item >= DataHandler.GetSysEventRoulette().price )
		{
			curMgr.MainEventBadge.SetActive(true);
			curMgr.TabEventBadge[4].SetActive(true);
		}
	}

	public static void BadgeRaise()
	{
		curMgr.TabEventBadge[5].SetActive(false);
		// Same rule as the roulette badge, using the raise event's item and price.
		if( DataHandler.GetPlayEventRaise().item >= DataHandler.GetSysEventRaise().price)
		{
			curMgr.MainEventBadge.SetActive(true);
			curMgr.TabEventBadge[5].SetActive(true);
		}
	}

	public static void AttendTenBadgeOff()
	{
		curMgr.TabEventBadge[0].SetActive(false);
	}

	/****************************************
	 * 
	****************************************/
	public void OpenEvent()
	{
		// Refuses to open while busy, including before Start has run.
		if( iLoading > 0 )
        {
			return;
        }
		iLoading ++;

		// Tabs are matched to events by position, so the number of events decides how many tabs
		// are shown.
		int countEvent = DataHandler.GetEvents().Count;	

		if( bInitNeed == true )
		{
			bInitNeed = false;
			Init();
		
			int i = 0;
			// Tabs receive event keys in the dictionary's enumeration order; unused tabs after the
			// last event are hidden.
			foreach( KeyValuePair<int, dEvent> item in DataHandler.GetEvents())
			{
				tabEvent[i].gameObject.SetActive(true);
				tabEvent[i].SetKey(item.Key);
				tabEvent[i].FirstOpen();
				i ++;
			}
			for(int j=i; j<tabEvent.Length; j ++ )
			{
				tabEvent[j].gameObject.SetActive(false);
			}
		}
		else
		{
			// Later opens keep the keys assigned on the first open and only call SecondOpen on the
			// first countEvent tabs.
			for( int i=0; i<tabEvent.Length; i ++ )
			{
				if(  i < countEvent )
				{
					tabEvent[i].SecondOpen();
				}
				else
				{
					tabEvent[i].gameObject.SetActive(false);
				}
			}
		}

		// Texts are filled after Init, since Localize writes to references that Init looks up.
		if( bReLocalize == true ) Localize(false);


		// 불러오기.
		canvasUI.enabled = true;

		iLoading --;
	}

	/*****************************************
	 *  이벤트 메뉴를 종료합니다.
	*****************************************/
	public void CloseEvent()
	{
		// Only tabs that hold an event are closed; badges are recomputed before the canvas is
		// hidden.
		int countEvent = DataHandler.GetEvents().Count;	

        for( int i=0; i<tabEvent.Length; i ++ )
        {
            if(  i < countEvent )
            {
                tabEvent[i].Close();
            }
        }

		BadgeCheck();

		canvasUI.enabled = false;
	}

	/*****************************************
	 *  이벤트 각종 팝업을 전부 닫습니다.
	*****************************************/
	private void AllClosePopUp()
	{
		AttendMgr.CloseAttendSeven();
		AttendMgr.CloseAttendTen(); 
		canvasHotTimeUI.SetActive(false);
		canvasMarimoExchangeUI.SetActive(false); 
		canvasGrowMissionUI.SetActive(false);
		if (goCanvasRouletteUI.activeSelf) CloseRoulette();
		if (goCanvasRaiseUI.activeSelf) CloseRaise();
	}

	// 이벤트 타입에 따른 창 사이즈 조정
	private void MiddleEventTap()
	{
		// Both size helpers currently set the same size.
		eventPopUp.sizeDelta = new Vector2(844f, 628f);
	}
	private void LargeEventTap()
	{
		eventPopUp.sizeDelta = new Vector2(844f, 628f);
	}

	/*****************************************
	 *  이벤트 버튼 
	*****************************************/
	public static void SOpenEvent(int key, Sprite sprimg, Color clrbg, string strtitle, string strexplain, string strlefttime, string strmargintime, bool bsingle)
	{
		curMgr.OpenEvent( key, sprimg, clrbg, strtitle, strexplain, strlefttime, strmargintime, bsingle);
	}

	/// <summary>
	/// Pass and Shop events hand off to their own managers and close the event menu when those
	/// report a successful open; every other type fills the pop-up header, picks the single or
	/// double timer, then opens the sub-panel for its type.
	/// </summary>
	private void OpenEvent(int key, Sprite sprimg, Color clrbg, string strtitle, string strexplain, string strlefttime, string strmargintime, bool bsingle)
	{
		dEvent dev = DataHandler.GetEvent(key);

		switch(dev.moveType)
		{
			case eEventMoveType.Pass:
				if( PassMgr.SOpenPassEvent() ) CloseEvent();
				break;
			case eEventMoveType.Shop:
				if( ShopMgr.SOpenShopEvent() ) CloseEvent();
				break;
			default:
				txtEventTitle.text = strtitle;
				txtEventExplain.text = strexplain;
				imgEventPopUp.sprite = sprimg;
				imgEventPopUpBg.color = clrbg;

				// A single timer shows only the remaining time; the double timer also shows
				// strmargintime in the shop time field.
				if( bsingle )
				{
					objSingleTimer.SetActive(true);
					objDoubleTimer.SetActive(false);
					curMgr.txtSingleTimer.text = strlefttime;
				}
				else
				{
					objSingleTimer.SetActive(false);
					objDoubleTimer.SetActive(true);
					curMgr.txtDoubleTimer.text = strlefttime;
					curMgr.txtDoubleTimerShop.text = strmargintime;
				}
				
				
				// The inner switch's default sits between cases, which C# allows; types with no
				// sub-panel get only the header set above.
				switch( dev.moveType )
				{
					case eEventMoveType.Attend7:
						AttendMgr.OpenAttendSeven();
						break;
					case eEventMoveType.Attend10:
                        AttendMgr.OpenAttendTen();
						break;
					case eEventMoveType.Mission:
						OpenGrowQuest();
						break;
					case eEventMoveType.Exchange:
						OpenMarimoExchange();
						break;
					case eEventMoveType.Hottime:
						OpenHotTime();
						break;
                    default:
						break;
					case eEventMoveType.Roulette:
						OpenRoulette();
						break;
					case eEventMoveType.Raise:
						OpenRaise();
						break;
				}

				break;
		}
	}

	public static void OpenEventWindow()
	{
		curMgr.eventPopUp.gameObject.SetActive(true);
	}

	// 이벤트 
	public void CloseEventWindow()
	{
		// Sub-panels are closed before the pop-up is hidden, and tab badges are rechecked here
		// because a collection may have happened in the pop-up.
		AllClosePopUp();
		MiddleEventTap();
		BadgeGrowMainTabCheck();
		BadgeExchange();
		BadgeRoulette();
		BadgeRaise();
		eventPopUp.gameObject.SetActive(false);
	}

    public void OpenTenAttend()
    {
        AttendMgr.OpenAttendTen();
    }

    public void OpenSevenAttend()
    {
        AttendMgr.OpenAttendSeven();
    }

	private void OpenHotTime()
	{
		OpenEventWindow();
		canvasHotTimeUI.SetActive(true);
        MiddleEventTap();
		// Scales are stored as millionths of extra gain, so 1,000,000 is added to get the
		// multiplier; a scale of 500000 gives (500000 + 1000000) / 1000000 = 1.5, shown as "x
		// 1.5". The three rates come from the event with key 5.
		txtHotTimeGainRate[0].text = FormatString.StringFormat("x {0}",((DataHandler.GetEvents()[5].scale1 + 1000000) / 1000000f).ToString());
        txtHotTimeGainRate[1].text = FormatString.StringFormat("x {0}",((DataHandler.GetEvents()[5].scale2 + 1000000) / 1000000f).ToString());
        txtHotTimeGainRate[2].text = FormatString.StringFormat("x {0}",((DataHandler.GetEvents()[5].scale3 + 1000000) / 1000000f).ToString());
	}

	public static void HotTimeTimerSet()
	{
		// Only the time of day is taken from the event's start and end, so the window repeats each
		// day on today's date.
		dEvent dev = DataHandler.GetEventByKind(eEventMoveType.Hottime);

		TimeSpan start = dev.startTime; 
		TimeSpan end = dev.endTime;
		// With startTime 18:00:00 and endTime 20:00:00, checking at 19:30 today falls inside and
		// turns hot time on; at exactly 18:00 the strict comparison keeps it off.
		curMgr.startDay = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, start.Hours, start.Minutes, start.Seconds);
		curMgr.endDay = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, end.Hours, end.Minutes, end.Seconds);

		CheckHotTimeOnOff();
	}

	public static void CheckHotTimeOnOff()
	{
		// Both comparisons are strict, so the window excludes its start and end instants; inside
		// it the UI timer is updated and the buff started, otherwise both are turned off.
		if (DateTime.Compare(curMgr.startDay, DateTime.Now) < 0 && DateTime.Compare(DateTime.Now, curMgr.endDay) < 0)
			{
				GameUIMgr.HotTimeUIOnOff(true);
				HotTimer();
				BuffMgr.Instance.OnHotTime(); 
			}
            else
            {
                GameUIMgr.HotTimeUIOnOff(false);
				BuffMgr.Instance.OffHotTime(); 
            }
	}

	public static void HotTimer()
	{
		// Shows the time left until today's end time.
		GameUIMgr.HotTimerSetting(FormatString.TextLeftTimeDH_NoLeft(curMgr.endDay));
	}
	
	/// <summary>
	/// Opens the hot time pop-up directly from outside the event menu, so it runs Init and Localize
	/// itself when they are still pending.
	/// </summary>
	public static void HotTimeLeftDownOpen()
	{
		if( curMgr.bInitNeed ) curMgr.Init();
		if( curMgr.bReLocalize ) curMgr.Localize(false);

		dEvent dev = DataHandler.GetEventByKind(eEventMoveType.Hottime);

		curMgr.txtEventTitle.text = LocalizationText.GetText("event5");
		curMgr.txtEventExplain.text = LocalizationText.GetText("eventdesc5");

		curMgr.txtSingleTimer.text = FormatString.CombineAllString(new [] {
			LocalizationText.GetText("event_time"), " : ", FormatString.TextLeftTimeDH(dev.endAt) });

		curMgr.objSingleTimer.SetActive(true);
		curMgr.objDoubleTimer.SetActive(false);

		// 이벤트 관련 창 사이즈 조정
		curMgr.OpenHotTime();

		// Loads the event's background color and image, replacing whatever the earlier steps
		// showed.
		curMgr.BtnEvent(dev.id);
	}

	public void BtnEvent(int key)
	{
		dEvent dev = DataHandler.GetEvent(key);
		if( dev == null ) return;

		// 이미지, 타이틀, 설명, 배경색
		imgEventPopUpBg.color = new Color(dev.bgColor[0] / 255f, dev.bgColor[1] / 255f, dev.bgColor[2] / 255f);
		// 이벤트 이미지
		SvConnectManager.Instance.RequestEventImage(dev.path, SetImage); 
		
	}

	public void SetImage(Sprite img)
	{
		imgEventPopUp.sprite = img;
	}
	
	private void OpenGrowQuest()
	{
		OpenEventWindow();
		canvasGrowMissionUI.SetActive(true);
		MiddleEventTap();

		// The day panel references and text are built only once per localization, since
		// SReLocalize clears growQuestOpen through GrowQuestEventRelocalize.
		if( growQuestOpen == false )
		{
			growQuestOpen = true;

			Transform growBoard = canvasGrowMissionUI.transform.Find("dayList");
			Transform content = growBoard.Find("Content");
			growQuestDayPanel = new ButtonIV[7];
			txtDayPanel = new TextMeshProUGUI[7];
			dayPanelBadge = new GameObject[7];
			dayLock = new GameObject[7]; 
			for( int i=0; i<7; i++ )
			{
				// 버튼 정보
				growQuestDayPanel[i] = content.GetChild(i).GetComponent<ButtonIV>();
				txtDayPanel[i] = growQuestDayPanel[i].transform.Find("txtTabExplain").GetComponent<TextMeshProUGUI>();
				dayLock[i] = growQuestDayPanel[i].transform.Find("Lock").gameObject;
				txtDayPanel[i].text = FormatString.StringFormat(LocalizationText.GetText("event_quest_day"), (i+1));
				dayPanelBadge[i] = growQuestDayPanel[i].transform.Find("badge").gameObject;
			}

			txtGrowQuestExplain = canvasGrowMissionUI.transform.Find("txtExplain").GetComponent<TextMeshProUGUI>();
			txtGrowQuestExplain.text = LocalizationText.GetText("event_quest_warning");

			btnAllget = canvasGrowMissionUI.transform.Find("btnAllGet").GetComponent<Button>();
			allGetBadge = btnAllget.transform.Find("badge").GetComponent<RectTransform>();
			txtAllGet = btnAllget.transform.Find("txt").GetComponent<TextMeshProUGUI>();
			txtAllGet.text = LocalizationText.GetText("all_getall");
			allGetCover = btnAllget.transform.Find("cover").gameObject;

			Transform questMain = canvasGrowMissionUI.transform.Find("PanelDayMission");
			txtCond = questMain.Find("txtCond").GetComponent<TextMeshProUGUI>();
			btnGet = questMain.Find("btnGet").GetComponent<Button>();
			txtBtnGet = btnGet.transform.Find("txt").GetComponent<TextMeshProUGUI>();
			imgCover = btnGet.transform.Find("cover").GetComponent<Image>();
			imgGoodsIcon = questMain.Find("ImgIconBack").GetChild(0).GetComponent<Image>();
			txtGoodsCnt = questMain.Find("ImgIconBack").GetChild(1).GetComponent<TextMeshProUGUI>();
			sldClearRate = questMain.Find("sldClearRate").GetComponent<Slider>();
			txtClearRate = sldClearRate.transform.Find("txtValue").GetComponent<TextMeshProUGUI>();
			dayAllBadge = btnGet.transform.Find("badge").gameObject;

			// A first open always shows day 1 and fills its quest list.
			SetDayQuestAll(1);
			EScrEventQuestSet();
		}
		else
		{
			// Later opens only refresh the badges of unlocked days and keep the selected day.
			for( int i=0; i<Mathf.Min(DataHandler.GetPlayEventQuestAttendPlay().day,7); i++)
			{
				PanelDayBadge(i+1);
			}
		}
	}

	public static void GrowQuestEventRelocalize()
	{
		curMgr.growQuestOpen = false;
	}
	
	// 일차 별 날짜.
	public void BtnDayPanel(int inum)
	{
		// Locked days ignore the click; unlocked ones become SelectDay and redraw both the day
		// summary and the quest list.
		if( dayLock[inum-1].activeSelf == false )
		{
			SelectDay = inum;
			SetDayQuestAll(inum);
			EScrEventQuestSet();
		}
	}

	public void EScrEventQuestSet()
	{
		Dictionary<int,dQuest> quests;
		SmallList<int> questsmall;

		int firstIndex;

		// The selected day's button is the only one made non-interactable, marking it as current.
		for (int i = 0; i < growQuestDayPanel.Length; i++)
        {
			growQuestDayPanel[i].interactable = true;
        }
        growQuestDayPanel[SelectDay - 1].interactable = false;
		

		//1일차(시작일)의 1번 퀘스트 보상이 자동 수령이라서 받기 버튼이 사라져 있는 문제
		quests = DataHandler.GetSysEventQuest();
		
		questsmall = new SmallList<int>();
		firstIndex = 0; 

		// Quests are read by keys 1 to Count, so quest ids must run without gaps from 1; the first
		// quest found for the day is left out of the list and the rest go to the scroller.
		for (int i = 0; i < quests.Count; i++)
		{
			if(SelectDay == quests[i+1].day)
			{
				if(firstIndex == 0)
				{
					firstIndex++;
					continue;
				}
				questsmall.Add(i+1);
			}
		}
		escrEventQuest.SetType(2);
		escrEventQuest.LoadDatas(questsmall);


		//달력 관련
		for (int i = 0; i < growQuestDayPanel.Length; i++)
		{
			// Every day is first locked and cleared, then days up to the player's day, capped at
			// 7, are unlocked and get their badge recomputed.
			dayLock[i].SetActive(true);
			dayPanelBadge[i].gameObject.SetActive(false);
		}
		
		for(int i=0; i<Mathf.Min(DataHandler.GetPlayEventQuestAttendPlay().day,7); i++)
		{
			dayLock[i].SetActive(false);
			PanelDayBadge(i+1);
		}
	}
	
	public void SetDayQuestAll(int day)
	{
		// Fills the panel for the quest that rewards completing the whole day: its first reward's
		// icon and count, the clear progress and the get button state.
		dQuest dev = DataHandler.GetSysEventGetCompleteAllQuest(day);
		imgGoodsIcon.sprite = AddressableMgr.GetGoodsIcon(dev.rewards[0].rewardId); 
		// A cond below 2 shows the collect label on a white button; 2 or more shows the completed
		// label and a fully transparent button color.
		txtBtnGet.text = DataHandler.GetPlayEventQuestPlay(dev.id).cond < 2 ?
								LocalizationText.GetText("all_get") : LocalizationText.GetText("all_comp");
		btnGet.image.color = DataHandler.GetPlayEventQuestPlay(dev.id).cond < 2 ? 
								new Color(1f, 1f, 1f) : new Color(0.24705882f, 0.6313726f, 0.6388889f, 0f); 
        txtGoodsCnt.text = dev.rewards[0].rewardCount.ToString();

		nAchivement achieve = new nAchivement(dev, eContentType.EventQuest);
		// The text shows progress clamped to the goal, so 12 of 10 reads as 10 of 10, while the
		// slider is given the raw ratio.
		txtClearRate.text = FormatString.TextCntPer(((DataHandler.GetAchievementValueWithDay(achieve, day)>=achieve.condValue) ? achieve.condValue : DataHandler.GetAchievementValueWithDay(achieve, day)).ToString() , achieve.condValue.ToString());
		sldClearRate.value = (float)DataHandler.GetAchievementValueWithDay(achieve, day) / (float)achieve.condValue;
        // The button is usable only when the day's goal is cleared and the reward has not reached
        // cond 2; its badge follows that state.
        btnGet.interactable = (DataHandler.isClearAchievements(achieve,day) > 0 && DataHandler.GetPlayEventQuestPlay(dev.id).cond < 2) ? true : false;
		dayAllBadge.gameObject.SetActive(btnGet.interactable);
		imgCover.gameObject.SetActive(((DataHandler.isClearAchievements(achieve , day) > 0) ? false : true));
		// A covered button, meaning the goal is not cleared, gets grey text; otherwise white.
		txtBtnGet.color = imgCover.gameObject.activeSelf ? new Color32(150 , 150 , 150 , 255) : Global.CLR_White; //강제로 밝힘
		bReLocalize = false;
        txtCond.text = FormatString.TextCondition(dev.condType, day);


		// Enables the all-get button as soon as one quest of the day, or the day-complete quest,
		// is collectable, and returns at that point; if none is found the button is disabled and
		// covered.
		for (int i = 0; i < DataHandler.GetSysEventQuest().Count; i++) 
		{
			if( day == DataHandler.GetSysEventQuest()[i+1].day ) 
			{
				nAchivement one = new nAchivement(DataHandler.GetSysEventQuest( i+1), eContentType.EventQuest);
				if (DataHandler.isClearAchievements(one, 0) >= 1
					&& DataHandler.GetPlayEventQuestPlay(i + 1).cond != 2)
				{
					btnAllget.interactable = true;
					allGetCover.SetActive(false);
					if(allGetBadge != null) allGetBadge.gameObject.SetActive(true);
					return;
				}
			}
			nAchivement t = new nAchivement(dev, eContentType.EventQuest);
			if (DataHandler.isClearAchievements(t, day) > 0
				&& DataHandler.GetPlayEventQuestPlay(dev.id).cond < 2)
			{
				btnAllget.interactable = true;
				allGetCover.SetActive(false);
				if (allGetBadge != null) allGetBadge.gameObject.SetActive(true);
				return;
			}
        }
		btnAllget.interactable = false;
		allGetCover.SetActive(true);
		if (allGetBadge != null) allGetBadge.gameObject.SetActive(false);
	}

	/// <summary>
	/// Returns true when the day has any collectable reward, using the same tests as SetDayQuestAll
	/// but without touching the UI.
	/// </summary>
	public bool BadgeGrowCheck(int day)
	{
		for (int i = 0; i < DataHandler.GetSysEventQuest().Count; i++) 
		{
			if( DataHandler.GetSysEventQuest(i+1).day == day ) 
			{
				nAchivement one = new nAchivement(DataHandler.GetSysEventQuest( i+1), eContentType.EventQuest);
				if (DataHandler.isClearAchievements(one, 0) >= 1
					&& DataHandler.GetPlayEventQuestPlay(i + 1).cond < 2)
				{
					return true;
				}
			}

			dQuest dev = DataHandler.GetSysEventGetCompleteAllQuest(day);
			nAchivement t = new nAchivement(dev, eContentType.EventQuest);
			if (DataHandler.isClearAchievements(t, day) > 0
				&& DataHandler.GetPlayEventQuestPlay(dev.id).cond < 2)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Same test as BadgeGrowCheck, also showing or hiding the badge on that day's button; day must
	/// be 1 to 7 to index the badge array.
	/// </summary>
	public bool PanelDayBadge(int day)
	{
		for (int i = 0; i < DataHandler.GetSysEventQuest().Count; i++) 
		{
			if( DataHandler.GetSysEventQuest(i+1).day == day ) 
			{
				nAchivement one = new nAchivement(DataHandler.GetSysEventQuest( i+1), eContentType.EventQuest);
				if (DataHandler.isClearAchievements(one, 0) >= 1
					&& DataHandler.GetPlayEventQuestPlay(i + 1).cond < 2)
				{
					if(dayPanelBadge[day-1] != null) dayPanelBadge[day-1].gameObject.SetActive(true);
					return true;
				}
			}

			dQuest dev = DataHandler.GetSysEventGetCompleteAllQuest(day);
			nAchivement t = new nAchivement(dev, eContentType.EventQuest);
			if (DataHandler.isClearAchievements(t, day) > 0
				&& DataHandler.GetPlayEventQuestPlay(dev.id).cond < 2)
			{
				if(dayPanelBadge[day-1] != null) dayPanelBadge[day-1].gameObject.SetActive(true);
				return true;
			}
		}

		if(dayPanelBadge[day-1] != null) dayPanelBadge[day-1].gameObject.SetActive(false);
		return false;
	}

	public void BtnDayAllComplete()
	{
		// Claims the whole-day reward of the selected day through the normal single-quest request.
		dQuest dev = DataHandler.GetSysEventGetCompleteAllQuest(SelectDay);
		ClearGrowMissionQuest(dev.id);
	}
	
	public static void SSClearGrowMissionQuest(int id)
	{
		// When local data must be saved first, the id goes to SingleMgr.SaveDataGQuest instead of
		// being sent from here.
		if(DataHandler.IsNeedDataSave)
			SingleMgr.SaveDataGQuest(id);
		else SClearGrowMissionQuest(id);
	}

	public static void SClearGrowMissionQuest(int id)
	{
		curMgr.ClearGrowMissionQuest(id);
	}

	public void ClearGrowMissionQuest(int id)
	{
		CoverCamera.Hold();

		// The request body is kept in rewardEvent while the request is in flight.
		rewardEvent = new nIdLv(id);
		SvConnectManager.Instance.RequestSvPost(true, 0, UrlApi.GetUrl("event/mission"), typeof(QuestEventReturn),
		 AClearGrowMissionQuestSucc, AClearGrowMissionQuestFail, rewardEvent);
	}

	private void AClearGrowMissionQuestSucc(object result, object request)
	{
		QuestEventReturn vo = result as QuestEventReturn;

		// A missing or wrong-typed response is treated as a failure so the hold is still released.
		if (vo == null)
		{
			AClearGrowMissionQuestFail (new SvError(eErrorCode.NULL_OR_EMPTY), request);
			return;
		}

        // 결과
		DataHandler.SetPlayEventQuestPlay(vo.playQuestEvent);

		// Rewards are looked up by the sid the server returned, not by the requested id.
		nReward[] rwl = DataHandler.GetSysEventQuest()[vo.playQuestEvent.sid].rewards;
		// Gold rewards are added through AddGold for every entry, while the goods pop-up and
		// AddGoods below use only the first reward.
		for (int i = 0; i < rwl.Length; i++)
		{
			if (rwl[i].rewardType == (int)eGoodsReal.player)
			{
				if (rwl[i].rewardId == (int)ePlayerProperty.gold)
				{
					DataHandler.AddGold(eGoodsGetUse.Stage, rwl[i].rewardCount);
				}
			}
		}
		
		nGoods[] goods = new nGoods[1];
		goods[0] = new nGoods();
		goods[0].propertyType = rwl[0].rewardType;
		goods[0].propertyId = rwl[0].rewardId;
		goods[0].propertyCount = rwl[0].rewardCount;

		DataHandler.AddGoods(goods, vo.playCurrency, false);

		GameUIMgr.SOpenPopupGoods(goods);

		// Visible quest cells are redrawn, then the selected day is reselected so the summary,
		// list and badges reflect the claim.
		escrEventQuest.scroller.RefreshActiveCellViews(); // 갱신
		BtnDayPanel(SelectDay);
		CoverCamera.Release();
	}

	private void AClearGrowMissionQuestFail(SvError error, object request)
	{
		CoverCamera.Release();

	}

	/// <summary>
	/// Collects every collectable quest of the selected day into one request: the first pass counts
	/// them to size the array, the second fills it with quest ids.
	/// </summary>
	public void ClearGrowMissionQuestAll()
	{
		int i, cnt;
		for( cnt = 0, i = 0; i < DataHandler.GetSysEventQuest().Count; i ++ ) 
		{
			if( DataHandler.GetSysEventQuest(i+1).day == SelectDay ) 
			{
				nAchivement one = new nAchivement(DataHandler.GetSysEventQuest( i+1), eContentType.EventQuest);
				if (DataHandler.isClearAchievements(one, SelectDay) >= 1
					&& DataHandler.GetPlayEventQuestPlay(i + 1).cond < 2)
				{
					cnt ++;
				}
			}
		}
		
		// Held only when a request is sent, so its handlers release it.
		if (cnt != 0) CoverCamera.Hold();

		int[] result = new int[cnt];
		for (cnt = 0, i= 0; i < DataHandler.GetSysEventQuest().Count; i ++ ) 
		{
			if( DataHandler.GetSysEventQuest(i+1).day == SelectDay ) 
			{
				nAchivement one = new nAchivement(DataHandler.GetSysEventQuest( i+1), eContentType.EventQuest);
				if (DataHandler.isClearAchievements(one, SelectDay) >= 1
					&& DataHandler.GetPlayEventQuestPlay(i + 1).cond < 2)
				{
					result[cnt] = DataHandler.GetSysEventQuest(i+1).id;
					cnt ++;
				}
			}
		}
		SvGrowMissionRequests = new nIdCnts(result);

		// With nothing to claim no request is sent and no hold was taken.
		if (cnt != 0)
			SvConnectManager.Instance.RequestSvPost(true, 0, UrlApi.GetUrl("event/missionAll"), typeof(QuestEventAllReturn),
				AClearGrowMissionQuestAllSucc, AClearGrowMissionQuestAllFail, SvGrowMissionRequests);
	}

	private void AClearGrowMissionQuestAllSucc(object result, object request)
	{
		QuestEventAllReturn vo = result as QuestEventAllReturn;

		if (vo == null)
		{
			AClearGrowMissionQuestAllFail (new SvError(eErrorCode.NULL_OR_EMPTY), request);
			return;
		}

		// Rewards are rebuilt from the ids that were sent, taking the first reward of each quest,
		// so goods[i] lines up with SvGrowMissionRequests.sid[i].
		nReward[] rwl = new nReward[SvGrowMissionRequests.sid.Length];
		nGoods[] goods = new nGoods[rwl.Length];

        for (int i=0; i<rwl.Length; i++)
        {
			rwl[i] = DataHandler.GetSysEventQuest(SvGrowMissionRequests.sid[i]).rewards[0];
			if (rwl[i].rewardType == (int)eGoodsReal.player)
			{
				if (rwl[i].rewardId == (int)ePlayerProperty.gold)
				{
					DataHandler.AddGold(eGoodsGetUse.Stage, rwl[i].rewardCount);
				}
			}
			goods[i] = new nGoods();
			goods[i].propertyType = rwl[i].rewardType;
			goods[i].propertyId = rwl[i].rewardId;
			goods[i].propertyCount = rwl[i].rewardCount;
		}

		DataHandler.AddGoods(goods, vo.playCurrency, false);
		// Quest states are reloaded from the server list after the goods are applied, then the day
		// is redrawn.
		DataHandler.LoadPlayEventQuestPlay(vo.playQuestEvents);

		GameUIMgr.SOpenPopupGoods(goods);

		escrEventQuest.scroller.RefreshActiveCellViews();
		BtnDayPanel(SelectDay);
		CoverCamera.Release();
	}
	
	private void AClearGrowMissionQuestAllFail(SvError error, object request)
	{
		CoverCamera.Release();
	}
	
	private void OpenMarimoExchange()
	{
		canvasMarimoExchangeUI.SetActive(true);
		OpenEventWindow();

		OpenExchangeTab();

		LargeEventTap();
	}

	public void OpenExchangeTab()
	{
		if( firstTimeOpen )
		{
			int i = 0;
			firstTimeOpen = false;
			SmallList<int> tradeRows = new SmallList<int>();
			// Trade rewards are shown four to a row, with one more row for a remainder; 10 rewards
			// give rows 0 and 1 from the division plus row 2 for the 2 left over.
			for (i = 0; i < DataHandler.GetSysEventTrade().rewards.Length / 4; i++)
			{
				tradeRows.Add(i);
			}
			if (DataHandler.GetSysEventTrade().rewards.Length % 4 != 0)
			{
				tradeRows.Add(i);
			}

			escrEventTradeRow.LoadDatas(tradeRows);
		}
		else
		{
			// After the first build only the visible cells are redrawn, so a change in the number
			// of rewards needs firstTimeOpen set again.
			escrEventTradeRow.scroller.RefreshActiveCellViews();
		}
        txtExchangeCoin.text = DataHandler.GetPlayEventTrade().item.ToString();
	}

	/// <summary>
	/// Called after the trade item count changes; the coin text is updated only while the pop-up is
	/// shown, but the rows are always refreshed.
	/// </summary>
	public static void RefreshEventGoods()
	{
		if( curMgr.eventPopUp.gameObject.activeSelf )
		{
			curMgr.txtExchangeCoin.text = DataHandler.GetPlayEventTrade().item.ToString();
		}
		curMgr.escrEventTradeRow.scroller.RefreshActiveCellViews();
	}

	/// <summary>
	/// Opens the buy-count pop-up for one trade reward; itemId is a zero-based row index and the
	/// server sid is one higher.
	/// </summary>
	public static void TradeRewardSetting(int itemId,nRewardLimit goods)
	{	
		curMgr.eventTradeReward = new nIdBuyCnt();
		curMgr.eventTradeReward.sid = itemId + 1;
		curMgr.eventTradeReward.buyCnt = 1;

		curMgr.Goods = goods ; 
		nGoods pGoods = new nGoods(goods.rewardType , goods.rewardId , goods.rewardCount );
		curMgr.iSelectedCount = 1;

		GameUIMgr.SOpenPopupItemBuyCount(pGoods, (int)eMenuSetPopup.Interval, 1
			, goods.price, curMgr.ABuyItemSub, curMgr.ABuyItemAdd, curMgr.ABuyItemMin, curMgr.ABuyItemMax, curMgr.ATryBuyItem, curMgr.ACancelBuyItem
			, LocalizationText.GetText("shopbuyt"), LocalizationText.GetText("all_cancel"), null);
		// The pop-up starts at a quantity of 1; the sub, add, min and max handlers move it within
		// the limits below.
		GameUIMgr.SSetPopupItemBuyCount(curMgr.iSelectedCount, (int)goods.rewardCount
			, goods.price);
	}

	private void ABuyItemSub()
	{
		if( iLoading  > 0 )
		{
			return;
		}
		iLoading ++;
	
        // The quantity never goes below 1, and the busy counter is lowered again on this early
        // exit.
        if( iSelectedCount <= 1 ) //최솟값
        {
			iLoading --;
            return;
        }
        iSelectedCount -= 1;
		int itemCount = (int)Goods.rewardCount;

		GameUIMgr.SSetPopupItemBuyCount(iSelectedCount, itemCount
			,Goods.price);

		iLoading --;
	}

    private void ABuyItemAdd()
    {
		if( iLoading  > 0 )
		{
			return;
		}
		iLoading ++;

		int itemCount = (int)Goods.rewardCount;

		// The cap is the number the player can afford, further limited by the purchases left when
		// a limit remains; holding 95 items at price 10 affords 9, and with limitCnt 5 and 2
		// already bought the cap becomes 3. A result of 0 or less leaves only the affordability
		// cap.
		int limitBuyCount = Goods.limitCnt - DataHandler.GetPlayEventTrade().rewards[curMgr.eventTradeReward.sid-1].buyCnt;
		int eventGoldCount =  DataHandler.GetPlayEventTrade().item / Goods.price;
		if(limitBuyCount > 0 && limitBuyCount < eventGoldCount) eventGoldCount = limitBuyCount;

        // 제한 예외처리
        if( iSelectedCount >= eventGoldCount )
        {
			iLoading --;
            return;
        }

        iSelectedCount += 1;

        GameUIMgr.SSetPopupItemBuyCount(iSelectedCount, itemCount
			,Goods.price);
		
		iLoading --;
    }

    private void ABuyItemMin()
    {
		if( iLoading  > 0 )
		{
			return;
		}
		iLoading ++;


        if (iSelectedCount <= 1)
        {
			iLoading --;
            return;
        }

        iSelectedCount = 1;

		int itemCount = (int)Goods.rewardCount;
		GameUIMgr.SSetPopupItemBuyCount(iSelectedCount, itemCount
			,Goods.price);
		
		iLoading --;
    }

    private void ABuyItemMax()
    {
		if( iLoading  > 0 )
		{
			return;
		}
		iLoading ++;

		int itemCount = (int)Goods.rewardCount;
		// Same cap as ABuyItemAdd, but jumps straight to it instead of adding one.
		int limitBuyCount = Goods.limitCnt - DataHandler.GetPlayEventTrade().rewards[curMgr.eventTradeReward.sid-1].buyCnt;

		int eventGoldCount =  DataHandler.GetPlayEventTrade().item / Goods.price;
		if(limitBuyCount > 0 && limitBuyCount < eventGoldCount) eventGoldCount = limitBuyCount;

		// 예외처리
        if( iSelectedCount >= eventGoldCount )
        {
			iLoading --;
            return;
        }

        iSelectedCount = eventGoldCount;

        GameUIMgr.SSetPopupItemBuyCount(iSelectedCount, itemCount
			,Goods.price);
		iLoading --;
    }

    private void ACancelBuyItem()
    {
		// Cancelling drops the pending trade and resets the quantity for the next pop-up.
		eventTradeReward = null;
		iSelectedCount = 1;
    }

    private void ATryBuyItem()
    {
		if( iLoading  > 0 )
		{
			return;
		}
		// The counter raised here is lowered by the trade request's success or failure handler.
		iLoading ++;

		if(DataHandler.IsNeedDataSave)
		{
			SingleMgr.SaveDataEventTradeConsume();
		}
		else
		{
			curMgr.SVTradeTry();
		}
    }

	public static void SSVTradeTry()
	{
		curMgr.SVTradeTry();
	}

	public void SVTradeTry()
	{
		CoverCamera.Hold();

		// The chosen quantity is written into the request just before sending.
		curMgr.eventTradeReward.buyCnt = iSelectedCount; 
		SvConnectManager.Instance.RequestSvPost(true, 0, UrlApi.GetUrl("event/trade"), typeof(EventServerReturn),
			ASVTradeTrySucc, ASVTradeTryFail, eventTradeReward, true, true, -1);
	}

	private void ASVTradeTryFail(SvError error, object request)
	{
		CoverCamera.Release();
		// Lowers the counter raised in ATryBuyItem and forgets the pending trade.
		iLoading --;
		eventTradeReward = null;
	}

	private void ASVTradeTrySucc(object result, object request)
	{
		EventServerReturn vo = result as EventServerReturn;

		if (vo == null)
		{
			ASVTradeTryFail (new SvError(eErrorCode.NULL_OR_EMPTY), request);
			return;
		}

		//확인창
		nGoods[] goods = vo.result;
		GameUIMgr.SOpenPopupGoods(goods);

        // 결과
		DataHandler.SetPlayEventTrade(vo.playEventTrade);
		// The server currency already holds the reward gold: AddGoods below takes it whole (false), as attendance does.
		DataHandler.SetGoods(vo.playCurrency);

		for (int i = 0; i < vo.result.Length; i++)
		{
			if (vo.result[i].propertyType == (int)eGoodsReal.player)
			{
				if (vo.result[i].propertyId == (int)ePlayerProperty.gold)
				{
					DataHandler.AddGold(eGoodsGetUse.Stage, vo.result[i].propertyCount);
				}
			}
		}
		DataHandler.AddGoods(goods, vo.playCurrency, false);

		// Trade rows and the coin count are refreshed after the play data changes, and the pending
		// trade is cleared before the busy counter is lowered.
		escrEventTradeRow.scroller.RefreshActiveCellViews(); // 갱신
		RefreshEventGoods();
		eventTradeReward = null;

		iLoading--;
		CoverCamera.Release();
	}

	/// <summary>
	/// The roulette moves the pop-up 266 units left and hides the close button; CloseRoulette
	/// restores both.
	/// </summary>
	private void OpenRoulette()
	{
		eventPopUp.anchoredPosition = new Vector2(-266, 0f);
		goBtnEventClose.gameObject.SetActive(false);
		OpenEventWindow();
		goCanvasRouletteUI.SetActive(true);
		
		LargeEventTap(); 

		// The left column and wheel are built once, and again after SReLocalize clears
		// imgRouletteRewards.
		if( imgRouletteRewards == null )
		{
			Transform pn = goCanvasRouletteUI.transform;

            pn.Find("txtExplain").GetComponent<TextMeshProUGUI>().text = LocalizationText.GetText("reset_day_explain");
            pn.Find("txtTitle").GetComponent<TextMeshProUGUI>().text = LocalizationText.GetText("event_roulette_reward");
			rouletteTitle.text = LocalizationText.GetText("event_title");
            txtRouletteCount = pn.Find("txtCount").GetComponent<TextMeshProUGUI>();

			


			Transform groupLeft = pn.Find("groupLeft");
			// The number of children under groupLeft sets how many milestone rewards are read, so
			// the config must have at least that many rewards and play entries.
			int cntRouletteRaise = groupLeft.childCount;
			goRouletteDones = new GameObject[cntRouletteRaise];
            imgRouletteRewards = new Image[cntRouletteRaise];
            txtRouletteConds = new TextMeshProUGUI[cntRouletteRaise];
            txtRouletteCounts = new TextMeshProUGUI[cntRouletteRaise];
            objBadge = new GameObject[cntRouletteRaise];
            btnRouletteGet = new ButtonIV[cntRouletteRaise];

            for (int iRouletteRaise = 0; iRouletteRaise < cntRouletteRaise; iRouletteRaise++)
			{
				nRewardLimit prop = DataHandler.GetSysEventRoulette().rewards[iRouletteRaise];
				nIdBuyCnt pItem = DataHandler.GetPlayEventRoulette().rewards[iRouletteRaise];
				goRouletteDones[iRouletteRaise] = groupLeft.GetChild(iRouletteRaise).Find("close").gameObject;
				imgRouletteRewards[iRouletteRaise] = groupLeft.GetChild(iRouletteRaise).Find("icon").GetComponent<Image>();
				txtRouletteConds[iRouletteRaise] = groupLeft.GetChild(iRouletteRaise).Find("txtCond").GetComponent<TextMeshProUGUI>();
				txtRouletteCounts[iRouletteRaise] = groupLeft.GetChild(iRouletteRaise).Find("txtCount").GetComponent<TextMeshProUGUI>();
				objBadge[iRouletteRaise] = groupLeft.GetChild(iRouletteRaise).Find("badge").gameObject;
				btnRouletteGet[iRouletteRaise] = groupLeft.GetChild(iRouletteRaise).GetComponent<ButtonIV>();
				imgRouletteRewards[iRouletteRaise].sprite = AddressableMgr.GetIcon(prop.rewardType, prop.rewardId);
				txtRouletteConds[iRouletteRaise].text = FormatString.StringFormat(LocalizationText.GetText("all_trycnt"), prop.cnt);
				txtRouletteCounts[iRouletteRaise].text = FormatString.StringFormat(prop.rewardCount.ToString());
				// Reward types 421 and 422 show no count.
				switch (prop.rewardType)
				{
					case 421:
					case 422:
						txtRouletteCounts[iRouletteRaise].text = null;
						break;
				}
			}


			Transform groupRight = pn.Find("groupRight");
            imgRouletteBg = groupRight.Find("bggold").GetComponent<Image>();
			imgRouletteBg.color = Global.CLR_Trans;
			imgRouletteJelly = groupRight.Find("jelly").GetComponent<Image>();
			imgRouletteJelly.color = Global.CLR_Trans;
			imgRoulettePanel = groupRight.Find("roulette").GetComponent<Image>();
			spinRoulette = imgRoulettePanel.GetComponent<DOTweenAnimation>();
			spinRouletteEffect = groupRight.Find("RouletteEffect").GetComponent<ParticleSystem>();
			imgRoulettePanel.color = Global.CLR_Trans;
			rtrfRoulettePanel = imgRoulettePanel.GetComponent<RectTransform>();
			rtrfRoulettePin = groupRight.Find("pin").GetComponent<RectTransform>();
			txtRouletteCountCs = rtrfRoulettePanel.GetComponentsInChildren<TextMeshProUGUI>();
			// GetComponentsInChildren includes the panel's own Image first, so segment images
			// start at index 1 while texts start at 0.
			Image[] imgApplyToRouletteRewardCs = rtrfRoulettePanel.GetComponentsInChildren<Image>();
			imgRouletteRewardCs = new Image[txtRouletteCountCs.Length];
			for( int i=0; i<imgRouletteRewardCs.Length; i++)
			{
				nRewardLimit prop = DataHandler.GetSysEventRoulette().props[i];
				imgRouletteRewardCs[i] = imgApplyToRouletteRewardCs[i+1];
				imgRouletteRewardCs[i].sprite = AddressableMgr.GetIcon(prop.rewardType, prop.rewardId);
				txtRouletteCountCs[i].text = prop.rewardCount.ToString();
			}

			btnRoulette1 = groupRight.Find("btnRoulette1").GetComponent<ButtonIV>();
			btnRoulette10 = groupRight.Find("btnRoulette10").GetComponent<ButtonIV>();

			btnRoulette1.transform.Find("txt").GetComponent<TextMeshProUGUI>().text = FormatString.StringFormat(LocalizationText.GetText("event_roulette_roll"), 1);
			txtRoulettePrice1 = btnRoulette1.transform.Find("txtPrice").GetComponent<TextMeshProUGUI>();
			txtRoulettePrice1.text = DataHandler.GetSysEventRoulette().price.ToString();
			txtRoulettePrice10 = btnRoulette10.transform.Find("txtPrice").GetComponent<TextMeshProUGUI>();

			txtRouletteHave = groupRight.Find("txtHave").GetComponent<TextMeshProUGUI>();
		}

			
		// Counts and buttons are refreshed on every open, before the artwork loads.
		RefreshRouletteCount();

		// One hold for each of the three sprite loads below; each load callback releases one.
		CoverCamera.Hold();
		CoverCamera.Hold();
		CoverCamera.Hold();
		Addressables.LoadAssetAsync<Sprite>("event/roulette_bg").Completed += ALoadRouletteBgComp;
		Addressables.LoadAssetAsync<Sprite>("event/roulette_jelly").Completed += ALoadRouletteJellyComp;
		Addressables.LoadAssetAsync<Sprite>("event/roulette_panel").Completed += ALoadRoulettePanelComp;
	}

	private void RefreshRouletteCount()
	{
		// Spins for the multi button are capped at 30; with 250 items at price 20 that is 12, so
		// the button reads 12 spins for 240, while fewer than 10 affordable spins disables it and
		// shows the 10-spin price.
		gachaCountRoulette = Mathf.Min(30, DataHandler.GetPlayEventRoulette().item / DataHandler.GetSysEventRoulette().price);
		if(gachaCountRoulette < 10)
		{
			btnRoulette10.interactable = false;
			btnRoulette10.transform.Find("txt").GetComponent<TextMeshProUGUI>().text = FormatString.StringFormat(LocalizationText.GetText("event_roulette_roll"), 10);
			txtRoulettePrice10.text = (DataHandler.GetSysEventRoulette().price*10).ToString(); 
		} 
		else 
		{
			btnRoulette10.interactable = true;
			btnRoulette10.transform.Find("txt").GetComponent<TextMeshProUGUI>().text = FormatString.StringFormat(LocalizationText.GetText("event_roulette_roll"), gachaCountRoulette);
			txtRoulettePrice10.text = (gachaCountRoulette*DataHandler.GetSysEventRoulette().price).ToString();
		}
		btnRoulette1.interactable = DataHandler.GetSysEventRoulette().price <= DataHandler.GetPlayEventRoulette().item;
		// Total spins are itemUsed divided by price, capped at the spin count of the last
		// milestone reward.
		txtRouletteCount.text = FormatString.StringFormat(LocalizationText.GetText("event_roulette_total_count"), Mathf.Min(DataHandler.GetPlayEventRoulette().itemUsed / DataHandler.GetSysEventRoulette().price, DataHandler.GetSysEventRoulette().rewards[DataHandler.GetSysEventRoulette().rewards.Length-1].cnt), DataHandler.GetSysEventRoulette().rewards[DataHandler.GetSysEventRoulette().rewards.Length-1].cnt);
		txtRouletteHave.text = DataHandler.GetPlayEventRoulette().item.ToString();
		for( int i = 0; i < goRouletteDones.Length; ++i)
		{
			nRewardLimit rp = DataHandler.GetSysEventRoulette().rewards[i];
				nIdBuyCnt pItem = DataHandler.GetPlayEventRoulette().rewards[i];
				// A cond above 0 marks a milestone as already claimed; otherwise it is claimable
				// once total spins reach its count, and locked before that.
				if( pItem.cond > 0 )
				{
					goRouletteDones[i].SetActive(true);
					objBadge[i].SetActive(false);
					btnRouletteGet[i].interactable = false;
				}
				else if( rp.cnt <= (DataHandler.GetPlayEventRoulette().itemUsed / DataHandler.GetSysEventRoulette().price) )
				{
					goRouletteDones[i].SetActive(false);
					objBadge[i].SetActive(true);
					btnRouletteGet[i].interactable = true;
				}
				else
				{
					goRouletteDones[i].SetActive(false);
					objBadge[i].SetActive(false);
					btnRouletteGet[i].interactable = false;
				}
		}
	}

	/// <summary>
	/// Clears the sprites before releasing their handles, so the images do not point at released
	/// assets, and reports each unload to AddressableMgr.
	/// </summary>
	private void CloseRoulette()
	{
		imgRouletteBg.color = Global.CLR_Trans;
		imgRouletteBg.sprite = null;
		imgRouletteJelly.color = Global.CLR_Trans;
		imgRouletteJelly.sprite = null;
		imgRoulettePanel.color = Global.CLR_Trans;
		imgRoulettePanel.sprite = null;

		if (handleRouletteBg.IsValid())
		{
			Addressables.Release(handleRouletteBg);
			AddressableMgr.SAddUnload();
		}

		if (handleRouletteJelly.IsValid())
		{
			Addressables.Release(handleRouletteJelly);
			AddressableMgr.SAddUnload();
		}

		if (handleRoulettePanel.IsValid())
		{
			Addressables.Release(handleRoulettePanel);
			AddressableMgr.SAddUnload();
		}

		goCanvasRouletteUI.SetActive(false);
		goBtnEventClose.gameObject.SetActive(true);
		eventPopUp.anchoredPosition = Vector2.zero;
	}

	private void ALoadRouletteBgComp(AsyncOperationHandle<Sprite> obj)
	{
		// A handle from an earlier open is released before the new one is stored, so each sprite
		// keeps at most one loaded handle.
		imgRouletteBg.sprite = obj.Result;
		imgRouletteBg.color = Global.CLR_White;
		if (handleRouletteBg.IsValid())
		{
			Addressables.Release(handleRouletteBg);
			AddressableMgr.SAddUnload();
		}
		handleRouletteBg = obj;

		CoverCamera.Release();
	}

	private void ALoadRouletteJellyComp(AsyncOperationHandle<Sprite> obj)
	{
		imgRouletteJelly.sprite = obj.Result;
		imgRouletteJelly.color = Global.CLR_White;
		if (handleRouletteJelly.IsValid())
		{
			Addressables.Release(handleRouletteJelly);
			AddressableMgr.SAddUnload();
		}
		handleRouletteJelly = obj;

		CoverCamera.Release();
	}

	private void ALoadRoulettePanelComp(AsyncOperationHandle<Sprite> obj)
	{
		imgRoulettePanel.sprite = obj.Result;
		imgRoulettePanel.color = Global.CLR_White;
		if (handleRoulettePanel.IsValid())
		{
			Addressables.Release(handleRoulettePanel);
			AddressableMgr.SAddUnload();
		}
		handleRoulettePanel = obj;

		CoverCamera.Release();
	}

	public void BtnRouletteOne()
	{
		SVRouletteTry1();
	}

	public void BtnRouletteMulti()
	{
		SVRouletteTry10();
	}

	public void SVRouletteTry1()
	{
		CoverCamera.Hold();
		// Local consumption is saved through SingleMgr before the spin request is sent.
		SingleMgr.SaveDataEventRouletteConsume();
		SvConnectManager.Instance.RequestSvGet(true, 0, UrlApi.GetUrl("event/roulette/"+1), typeof(EventServerReturn),
			ASVRouletteTrySucc, ASVRouletteTryFail);
	}

	public void SVRouletteTry10()
	{
		CoverCamera.Hold();
		SingleMgr.SaveDataEventRouletteConsume();
		// Requests the number of spins computed by RefreshRouletteCount.
		SvConnectManager.Instance.RequestSvGet(true, 0, UrlApi.GetUrl("event/roulette/"+gachaCountRoulette), typeof(EventServerReturn),
			ASVRouletteTrySucc, ASVRouletteTryFail);
	}

	private void ASVRouletteTryFail(SvError error)
	{
		CoverCamera.Release();
	}

	private void ASVRouletteTrySucc(object result)
	{
		EventServerReturn vo = result as EventServerReturn;

		if (vo == null)
		{
			ASVRouletteTryFail(new SvError(eErrorCode.NULL_OR_EMPTY));
			return;
		}

		// Play data is loaded and counts refreshed right away, while the reward pop-up waits for
		// the spin animation started here.
		DataHandler.LoadPlayEventRoulette(vo.playEventRoulette);
		StartCoroutine(StartRouletteEffect(vo));

		for (int i = 0; i < vo.result.Length; i++)
		{
			if (vo.result[i].propertyType == (int)eGoodsReal.player)
			{
				if (vo.result[i].propertyId == (int)ePlayerProperty.gold)
				{
					DataHandler.AddGold(eGoodsGetUse.Stage, vo.result[i].propertyCount);
				}
			}
		}
		DataHandler.AddGoods(vo.result, vo.playCurrency, false);
		RefreshRouletteCount();
	}

	private IEnumerator StartRouletteEffect(EventServerReturn data)
	{
		// Picks the segment to stop on: a single result is matched to the wheel segment with the
		// same type, id and count, defaulting to 0; multiple results stop on a random segment,
		// since Random.Range with integers excludes 8.
		int prize = 0;

		if (data.result.Length == 1)
		{
			for (int i = 0; i < DataHandler.GetSysEventRoulette().props.Length; i++)
			{
				if (DataHandler.GetSysEventRoulette().props[i].rewardType == data.result[0].propertyType)
				{
					if (DataHandler.GetSysEventRoulette().props[i].rewardId == data.result[0].propertyId)
					{
						if (DataHandler.GetSysEventRoulette().props[i].rewardCount == data.result[0].propertyCount)
						{
							prize = i;
							break;
						}
					}
				}
			}
		}
		else
		{
			prize = UnityEngine.Random.Range(0, 8);
		}

		// The wheel first spins 1800 degrees, five turns, speeding up; halfway the particle effect
		// starts.
		imgRoulettePanel.transform.DORotate(new Vector3(0, 0, imgRoulettePanel.transform.rotation.z - 1800), 1f, RotateMode.FastBeyond360).SetEase(Ease.InQuint).SetLoops(1);
		yield return new WaitForSeconds(0.5f);
		spinRouletteEffect.Play();
		yield return new WaitForSeconds(0.5f);
		// The second turn adds 45 degrees per segment index, eight segments filling 360; prize 3
		// stops 135 degrees further round.
		imgRoulettePanel.transform.DORotate(new Vector3(0, 0, imgRoulettePanel.transform.rotation.z - 1800 + (prize * 45)), 1f, RotateMode.FastBeyond360).SetEase(Ease.OutQuint).SetLoops(1);
		yield return new WaitForSeconds(0.9f);

		GameUIMgr.SOpenPopupGoods(data.result);

		yield return new WaitForSeconds(0.1f);
		// The hold taken by the spin request is released only after the animation and pop-up,
		// blocking input during the spin.
		CoverCamera.Release();
	}

	/// <summary>
	/// Claims a milestone reward; trySid is sent as the sid of the request body.
	/// </summary>
	public void btnRouletteReward(int trySid)
	{
		rouletteExchange = new nIdBuyCnt();
		rouletteExchange.sid = trySid;
		SVRouletteReward();
	}

	public void SVRouletteReward()
	{
		CoverCamera.Hold();
		SingleMgr.SaveDataEventRouletteConsume();
		SvConnectManager.Instance.RequestSvPost(true, 0, UrlApi.GetUrl("event/roulette"), typeof(EventServerReturn),
			ASVRouletteRewardSucc, ASVRouletteRewardFail, rouletteExchange);
	}

	private void ASVRouletteRewardFail(SvError error, object request)
	{
		CoverCamera.Release();
		rouletteExchange = null;
	}

	private void ASVRouletteRewardSucc(object result, object request)
	{
		EventServerReturn vo = result as EventServerReturn;
		
		if (vo == null)
		{
			ASVRouletteRewardFail (new SvError(eErrorCode.NULL_OR_EMPTY), request);
			return;
		}

        // 확인
		nGoods[] goods = vo.result;
		GameUIMgr.SOpenPopupGoods(goods);

		// 결과
		DataHandler.LoadPlayEventRoulette(vo.playEventRoulette);
		DataHandler.SetGoods(vo.playCurrency);

		for (int i = 0; i < vo.result.Length; i++)
		{
			if (vo.result[i].propertyType == (int)eGoodsReal.player)
			{
				if (vo.result[i].propertyId == (int)ePlayerProperty.gold)
				{
					DataHandler.AddGold(eGoodsGetUse.Stage, vo.result[i].propertyCount);
				}
			}
		}
		DataHandler.AddGoods(goods, vo.playCurrency, false);
		RefreshRouletteCount(); // 갱신
		rouletteExchange = null;

		CoverCamera.Release();
	}

	private void OpenRaise()
	{
		OpenEventWindow();
		goCanvasRaiseUI.SetActive(true);
		MiddleEventTap(); 

		// The raise panel is built once, and again after SReLocalize sets raiseIdList to null.
		if( raiseIdList == null )
		{
			Transform groupRaise = goCanvasRaiseUI.transform;
			imgRaiseBack = groupRaise.Find("groupLeft").GetChild(0).GetComponent<Image>();
			imgRaiseBack.color = Global.CLR_Trans;
			imgRaiseFront = groupRaise.Find("groupLeft").GetChild(1).GetComponent<Image>();
			imgRaiseFront.color = Global.CLR_Trans;
			btnRaise1 = groupRaise.Find("groupLeft").GetChild(2).GetComponent<ButtonIV>();
			btnRaise10 = groupRaise.Find("groupLeft").GetChild(3).GetComponent<ButtonIV>();
			btnRaise1.transform.Find("txt").GetComponent<TextMeshProUGUI>().text = FormatString.StringFormat(LocalizationText.GetText("event_give"), 1);
			txtRaisePrice1 = btnRaise1.transform.Find("txtPrice").GetComponent<TextMeshProUGUI>();
			txtRaisePrice1.text = DataHandler.GetSysEventRaise().price.ToString();
			txtRaisePrice30 = btnRaise10.transform.Find("txtPrice").GetComponent<TextMeshProUGUI>();
			txtRaiseHave = groupRaise.Find("txtHave").GetComponent<TextMeshProUGUI>();
			groupRaise.Find("txtExplain").GetComponent<TextMeshProUGUI>().text = LocalizationText.GetText("event_exchange_warning");
			raisingEvent = imgRaiseFront.transform.Find("RaisingEvent").GetComponent<ParticleSystem>();
			marimoGrow = groupRaise.Find("groupLeft").GetChild(1).GetComponent<DOTweenAnimation>();

			// 리스트
			int cnt = DataHandler.GetSysEventRaise().rewards.Length;
			int  idCntPerRow = 2;
			raiseIdList = new List<int>();
			raiseIdRows.Clear();
			for (int i = 0; i < cnt; i++)
			{
				// A new row key is added every second reward, so 5 rewards give rows 0, 1 and 2,
				// the last holding one reward.
				if (raiseIdList.Count % idCntPerRow == 0) raiseIdRows.Add(raiseIdRows.Count);
				raiseIdList.Add(i);
			}
			escrRaise.LoadDatas(raiseIdRows);
		}

		txtRaiseHave.text = DataHandler.GetPlayEventRaise().item.ToString();
		RefreshGachaButton();

		// Two holds, one released by each sprite load callback.
		CoverCamera.Hold();
		CoverCamera.Hold();
		Addressables.LoadAssetAsync<Sprite>("event/raise_back").Completed += ALoadRaiseBackComp;
		// Growth stage is itemUsed / price / scale3 of the event with key 7, using integer
		// division; 600 used at price 20 with scale3 10 gives 30 / 10 = 3, which picks the raise2
		// sprite, as every stage of 2 or more does.
		int grow = DataHandler.GetPlayEventRaise().itemUsed / DataHandler.GetSysEventRaise().price / DataHandler.GetEvents()[7].scale3; 

		switch( grow ) 
		{
		case 0:
			Addressables.LoadAssetAsync<Sprite>("event/raise0").Completed += ALoadRaiseFrontComp;
			break;
		case 1:
			Addressables.LoadAssetAsync<Sprite>("event/raise1").Completed += ALoadRaiseFrontComp;
			break;
		default:
			Addressables.LoadAssetAsync<Sprite>("event/raise2").Completed += ALoadRaiseFrontComp;
			break;
		}
	}

	/// <summary>
	/// Releases the raise sprites the same way CloseRoulette does.
	/// </summary>
	private void CloseRaise()
	{
		imgRaiseBack.color = Global.CLR_Trans;
		imgRaiseBack.sprite = null;
		imgRaiseFront.color = Global.CLR_Trans;
		imgRaiseFront.sprite = null;
		if (handleRaiseBack.IsValid())
		{
			Addressables.Release(handleRaiseBack);
			AddressableMgr.SAddUnload();
		}
		if (handleRaiseFront.IsValid())
		{
			Addressables.Release(handleRaiseFront);
			AddressableMgr.SAddUnload();
		}

		goCanvasRaiseUI.SetActive(false);
	}

	/// <summary>
	/// Adds up, for each configured reward, how many are still obtainable, found by matching the
	/// play entry's sid to the reward's id; it stops adding once the sum passes 30, the most a
	/// multi request asks for.
	/// </summary>
	public static void PlusLeftGoods()
	{
		for (int i = 0; i < DataHandler.GetSysEventRaise().rewards.Length; i++)
		{
			for (int j = DataHandler.GetPlayEventRaise().rewards.Length; j > 0; j--)
			{
				if (DataHandler.GetPlayEventRaise().rewards[j - 1].sid == DataHandler.GetSysEventRaise().rewards[i].id)
				{
					curMgr.leftTotalgoods += (DataHandler.GetSysEventRaise().rewards[i].cnt - DataHandler.GetPlayEventRaise().rewards[j - 1].cnt);
					break;
				}
			}
			if (curMgr.leftTotalgoods > 30)
			{
				return;
			}
		}
	}

	public static int SGetRaiseRewardIndex(int irow, int icolumn)
	{
		return curMgr.GetRaiseRewardIndex(irow, icolumn);
	}

	private int GetRaiseRewardIndex(int irow, int icolumn)
	{
		// Two rewards per row, so row 2 column 1 is index 5; indexes past the last reward return
		// -1 for an empty cell.
		int result = irow * 2 + icolumn;
		if( result >= raiseIdList.Count ) return -1;
		return result;
	}

	public static nGoods SGetRaiseReward(int index)
	{
		// Out-of-range indexes, including -1 from GetRaiseRewardIndex, return null.
		if( index < 0 || index >= curMgr.raiseIdList.Count ) return null;

		nRewardLimit rw = DataHandler.GetSysEventRaise().rewards[index];
		return new nGoods(rw);
	}

	private void ALoadRaiseBackComp(AsyncOperationHandle<Sprite> obj)
	{
		imgRaiseBack.sprite = obj.Result;
		imgRaiseBack.color = Global.CLR_White;
		if (handleRaiseBack.IsValid())
		{
			Addressables.Release(handleRaiseBack);
			AddressableMgr.SAddUnload();
		}
		handleRaiseBack = obj;

		CoverCamera.Release();
	}

	private void ALoadRaiseFrontComp(AsyncOperationHandle<Sprite> obj)
	{
		imgRaiseFront.sprite = obj.Result;
		imgRaiseFront.color = Global.CLR_White;
		if (handleRaiseFront.IsValid())
		{
			Addressables.Release(handleRaiseFront);
			AddressableMgr.SAddUnload();
		}
		handleRaiseFront = obj;

		CoverCamera.Release();
	}

	public void BtnRaise1Button()
	{
		SVRaiseTry1();
	}

	public void BtnRaise30Button()
	{
		SVRaiseTry30();
	}

	private void RefreshGachaButton()
	{
		leftTotalgoods = 0;
		PlusLeftGoods();
		// The multi count is the smallest of 30, the rewards left, and the number of affordable
		// uses; when that is 0 it is set to 1 and both buttons are disabled.
		gachaCountRaise = Mathf.Min(30, leftTotalgoods);
		gachaCountRaise = Mathf.Min(gachaCountRaise, DataHandler.GetPlayEventRaise().item / DataHandler.GetSysEventRaise().price);
		if(gachaCountRaise <= 0)
		{
			gachaCountRaise = 1;
			btnRaise1.interactable = false;
			btnRaise10.interactable = false;
			btnRaise10.transform.Find("txt").GetComponent<TextMeshProUGUI>().text = FormatString.StringFormat(LocalizationText.GetText("event_give"), 10);
			txtRaisePrice30.text = (DataHandler.GetSysEventRaise().price * 10).ToString();
		}
		else if( gachaCountRaise < 10)
		{
			btnRaise1.interactable = true;
			btnRaise10.interactable = false;
			btnRaise10.transform.Find("txt").GetComponent<TextMeshProUGUI>().text = FormatString.StringFormat(LocalizationText.GetText("event_give"), 10);
			txtRaisePrice30.text = (DataHandler.GetSysEventRaise().price * 10).ToString();
		}
		else
		{
			btnRaise1.interactable = true;
			btnRaise10.interactable = true;
			btnRaise10.transform.Find("txt").GetComponent<TextMeshProUGUI>().text = FormatString.StringFormat(LocalizationText.GetText("event_give"), gachaCountRaise);
			txtRaisePrice30.text = (DataHandler.GetSysEventRaise().price * gachaCountRaise).ToString();
		}
		// This second pass sets interactability from affordability alone, overriding the choices
		// above when at least one or ten uses are affordable.
		if (DataHandler.GetPlayEventRaise().item / DataHandler.GetSysEventRaise().price >= 10)
		{
			btnRaise1.interactable = true;
			btnRaise10.interactable = true;
		}
		else if(DataHandler.GetPlayEventRaise().item / DataHandler.GetSysEventRaise().price >= 1)
		{
			btnRaise1.interactable = true;
			btnRaise10.interactable = false;
		}

	}

	public void SVRaiseTry1()
	{
		// With no rewards left a toast is shown and no request is sent.
		if( leftTotalgoods <= 0 )
		{
			GameUIMgr.SOpenToast(LocalizationText.GetText("event_give_no_reward"),2,1);
			return;
		}
		CoverCamera.Hold();
		SingleMgr.SaveDataEventRaiseConsume();
		SvConnectManager.Instance.RequestSvGet(true, 0, UrlApi.GetUrl("event/raise/"+1), typeof(EventServerReturn),
		 ASVRaiseTrySucc, ASVRaiseTryFail);
	}

	public void SVRaiseTry30()
	{
		// The multi request needs at least 10 rewards left.
		if( leftTotalgoods < 10 )
		{
			GameUIMgr.SOpenToast(LocalizationText.GetText("event_give_no_reward"),2,1);
			return;
		}
		CoverCamera.Hold();
		SingleMgr.SaveDataEventRaiseConsume();
		// Requests gachaCountRaise uses, as computed in RefreshGachaButton.
		SvConnectManager.Instance.RequestSvGet(true, 0, UrlApi.GetUrl("event/raise/"+gachaCountRaise), typeof(EventServerReturn),
		 ASVRaiseTrySucc, ASVRaiseTryFail);
	}

	private void ASVRaiseTryFail(SvError error)
	{
		CoverCamera.Release();
	}

	private void ASVRaiseTrySucc(object result)
	{
		EventServerReturn vo = result as EventServerReturn;

		if (vo == null)
		{
			ASVRaiseTryFail(new SvError(eErrorCode.NULL_OR_EMPTY));
			return;
		}

		// The growth animation is rewound and replayed, and the sprite for the new stage is loaded
		// after a short delay by MarimoGrow.
		raisingEvent.Play();
		DataHandler.LoadPlayEventRaise(vo.playEventRaise);
		marimoGrow.DORewind();
		marimoGrow.DOPlay();
		StartCoroutine(MarimoGrow());

		for (int i = 0; i < vo.result.Length; i++)
		{
			if (vo.result[i].propertyType == (int)eGoodsReal.player)
			{
				if (vo.result[i].propertyId == (int)ePlayerProperty.gold)
				{
					DataHandler.AddGold(eGoodsGetUse.Stage, vo.result[i].propertyCount);
				}
			}
		}
		DataHandler.AddGoods(vo.result, vo.playCurrency, false);

		// The result pop-up opens 1.5 seconds later, after the animation, and releases the hold
		// taken by the request.
		StartCoroutine(GetWindowOn(vo));
	}

	private IEnumerator GetWindowOn(EventServerReturn data)
	{
		yield return new WaitForSeconds(1.5f);
		GameUIMgr.SOpenPopupGoods(data.result);
		txtRaiseHave.text = data.playEventRaise.item.ToString();
		escrRaise.scroller.RefreshActiveCellViews();
		RefreshGachaButton();
		CoverCamera.Release();
	}

	private IEnumerator MarimoGrow()
	{
		yield return new WaitForSeconds(0.3f);
		// Recomputes the growth stage from the freshly loaded play data, with the same formula as
		// OpenRaise.
		int grow = DataHandler.GetPlayEventRaise().itemUsed / DataHandler.GetSysEventRaise().price / DataHandler.GetEvents()[7].scale3; 
		switch(grow)
		{
		case 0:
			Addressables.LoadAssetAsync<Sprite>("event/raise0").Completed += ALoadRaiseFrontComp;
			break;
		case 1:
			Addressables.LoadAssetAsync<Sprite>("event/raise1").Completed += ALoadRaiseFrontComp;
			break;
		default:
			Addressables.LoadAssetAsync<Sprite>("event/raise2").Completed += ALoadRaiseFrontComp;
			break;
		}
		// This hold pairs with the release in ALoadRaiseFrontComp for the load started just above.
		CoverCamera.Hold();
	}
	
	public void btnOpenRewardEvent()
	{
		OpenRewardEvent();
	}

	private void OpenRewardEvent()
	{
		rewardCanvas.enabled = true;
		RewardEventSet();
	}

	public void btnGetEventReward()
	{
		// A sid of 0 means the reward has not been claimed; otherwise the button does nothing.
		if(DataHandler.GetPlayRewardEvent().sid == 0 )
		{
			CoverCamera.Hold();
			rewardEvent = new nIdLv();
		SvConnectManager.Instance.RequestSvPost(true, 0, UrlApi.GetUrl("event/reward"), typeof(EventRewardReturn),
			AGetRewardEventSucc, AGetRewardEventFail, rewardEvent);
		}
	}
	
	private void AGetRewardEventSucc(object result, object request)
	{
		EventRewardReturn vo = result as EventRewardReturn;
		if (vo == null)
		{
			AGetRewardEventFail (new SvError(eErrorCode.NULL_OR_EMPTY), request);
			return;
		}

		dRewardEvent dev = DataHandler.GetRewardEvent();
		GameUIMgr.SOpenPopup1Button(LocalizationText.GetText("msg_buysuccmail"));
		// The claim is marked locally before the server's reward data replaces it at the end.
		DataHandler.GetPlayRewardEvent().sid = 1;
		btnRewardEventGet.interactable = false;
		GameUIMgr.SCloseRewardEvent();
		rewardCanvas.enabled = false;
		DataHandler.SetPlayRewardEvent(vo.playEventReward);
		CoverCamera.Release();
	}

	private void AGetRewardEventFail(SvError error, object request)
	{
		CoverCamera.Release();
		Debug.Log("rewardEventFail");
	}

	public void RewardEventSet()
	{
		dRewardEvent dev = DataHandler.GetRewardEvent();
		txtOpenMain.text = LocalizationText.GetText("event_open");
		txtOpenDesc.text = LocalizationText.GetText("event_opendesc");

		// The start Hour, Minute and Second become a TimeSpan and are subtracted from endAt.
		TimeSpan sdate = new TimeSpan(dev.startAt.Hour, dev.startAt.Minute, dev.startAt.Second);
		DateTime dt = dev.endAt.Subtract(sdate);
		txtOpenDue.text = FormatString.TextLeftTimeDH(dt);
		// The get button is disabled once a sid above 0 shows the reward was claimed.
		btnRewardEventGet.interactable = DataHandler.GetPlayRewardEvent().sid > 0 ? false : true; 
		// One slot per GoodsItem found in Init; a reward type of 0 hides that slot and its text.
		for (int i = 0; i < openGoods.Length; i++)
		{
			if( dev.rewards[i].rewardType != 0 )
			{
				openGoods[i].gameObject.SetActive(true);
				txtOpenReward[i].gameObject.SetActive(true);
				openGoods[i].SetGoods(dev.rewards[i].rewardType , dev.rewards[i].rewardId , dev.rewards[i].rewardCount, false);
				txtOpenReward[i].text = FormatString.CombineAll(new object[] {" - ", FormatString.GetRewardType(dev.rewards[i].rewardType, dev.rewards[i].rewardId), " ", FormatString.StringFormat( LocalizationText.GetText("all_count") , dev.rewards[i].rewardCount)});
			}
			else
			{
				openGoods[i].gameObject.SetActive(false);
				txtOpenReward[i].gameObject.SetActive(false);
			}
		}
	}

}
