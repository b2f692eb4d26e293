/*
 * Runs the treasure window. Awake stores the single live instance behind static wrappers. The
 * window opens only once the lock image on the main button is hidden, and it lists gear-treasure
 * ids in one scroller. Holding the enhance button runs a coroutine that levels a treasure locally
 * every 0.1 s and records the batch in dataEnhance. Releasing the button posts that batch to the
 * server. A reply replaces local data; a failure restores the recorded before-values. Selling
 * posts a request and shows the diamonds gained. iLoading blocks input from startup until Start,
 * and through each server round trip until a callback lowers it.
 */
using System.Collections;
using System.Collections.Generic;
using EnhancedUI.EnhancedScroller;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TreasureMgr : MonoBehaviour
{
	private static TreasureMgr curMgr;

	//UI용(보유,레벨업,판매)
	private const float F_TotalEfcPos0	= -179f;
	private const float F_TotalEfcPos1	= -227f;
	private const float F_SvTop0		= -230f;
	private const float F_SvTop1		= -278f;
	private const float F_LeftGoodsLeft	= -170f;
	private const float F_LeftGoodsMid	= 0f;

	////////////////////////////////////////////////////////////////////////////////////////////////////

	private int iLoading		= 1;
	private bool bReLocalize	= true;
	private bool bReLocalizeGear;
	private bool bReLocalizeTreasure	= false;

	/// <summary>
	/// -1 until the first open; CloseMenu treats it as "never opened".
	/// </summary>
	private int iSelectedTab		= -1;
	private int iSelectedSubTab		= -1;

	private int iSvType				= -1;
	private int iSelectedId			= -1;
	private int iSelectedCount		= 0;

	/// <summary>
	/// True while the enhance button is held; the coroutine loops only while it is set.
	/// </summary>
	private bool bClicking						= false;
	/// <summary>
	/// Batch built during one hold; it is the request body and is cleared after the reply.
	/// </summary>
	private TorbeLor.nIdEnhance dataEnhance	= null;
	private Coroutine coEnhance					= null;
	/// <summary>
	/// The scroller data is loaded once; later tab presses only redraw the cells.
	/// </summary>
	private bool bInitNeedTreasure				= true;
	/// <summary>
	/// Once true, IsUnlock returns at once and the lock is never checked again.
	/// </summary>
	private bool isUnlockTreasure = false;
	
	[SerializeField] private TextMeshProUGUI txtMainT;
	[SerializeField] private Button mainTreasureButton;
	/// <summary>
	/// Assigned in IsUnlock; OpenTreasure reads it, so IsUnlock must run before the first open.
	/// </summary>
	GameObject mainLock;
	[SerializeField] private GameObject goMainBadge;
	[SerializeField] private Canvas canvasUI;

	private ButtonIV[] btnTabs;
	private Image[] imgTabLineBottoms;
	private Image[] imgTabLineRights;
	private GameObject[] goTabLocks;
	private GameObject[] goTabBadges;

	private GameObject goSvTreasure;

	[SerializeField] private EScrController escrTreasure;

	////////////////////////////////////////////////////////////////////////////////////////////////////

	public static void SLocalize(bool bmain)	{ if(curMgr != null)	curMgr.Localize(bmain); }
	/// <summary>
	/// Localize(true) caches the tab buttons, including inactive ones, and their lock and badge
	/// children. Localize(false) and TabPress use these arrays, so Localize(true) must run first.
	/// </summary>
	private void Localize(bool bmain)
	{
		if(bmain)
		{
			txtMainT.text = LocalizationText.GetText("all_treasure");

			Transform trfCanvas = canvasUI.transform;
			trfCanvas.Find("txtT").GetComponent<TextMeshProUGUI>().text = LocalizationText.GetText("all_treasure");

			btnTabs = trfCanvas.Find("tabWrapTop").GetComponentsInChildren<ButtonIV>(true);
			goTabLocks = new GameObject[btnTabs.Length];
			goTabBadges = new GameObject[btnTabs.Length];

			for(int i = 0; i < btnTabs.Length; ++i)
			{
				goTabLocks[i] = btnTabs[i].transform.Find("lock").gameObject;
				goTabBadges[i] = btnTabs[i].transform.Find("badge").gameObject;
			}
		}
		else
		{
			bReLocalize = false;
			Transform trfCanvas = canvasUI.transform;

			// Assumes at least two tabs.
			btnTabs[0].transform.Find("txt").GetComponent<TextMeshProUGUI>().text = LocalizationText.GetText("bag_trs_normal");
			btnTabs[1].transform.Find("txt").GetComponent<TextMeshProUGUI>().text = LocalizationText.GetText("bag_trs_rare");

			imgTabLineBottoms = new Image[btnTabs.Length];
			imgTabLineRights = new Image[btnTabs.Length];
			for(int i = 0; i < btnTabs.Length; ++i)
			{
				imgTabLineBottoms[i] = btnTabs[i].transform.Find("linebottom").GetComponent<Image>();
					imgTabLineRights[i] = btnTabs[i].transform.Find("lineright").GetComponent<Image>();
			}

			goSvTreasure = trfCanvas.Find("SvTreasure").gameObject;
		}
	}

	public static void IsUnlock()
	{
		if (curMgr.isUnlockTreasure)
			return;
		
		curMgr.mainLock = curMgr.mainTreasureButton.transform.Find("Image").gameObject;
		// The lock stays shown until stage gearTreasureOpenStage is cleared.
		curMgr.mainLock.SetActive(!DataHandler.IsClearStage(DataHandler.Const.gearTreasureOpenStage));
		
		ColorBlock colorBlock = curMgr.mainTreasureButton.colors;
		if (curMgr.mainLock.activeSelf)
		{
			// The button is tinted grey in every state while locked, and white once unlocked.
			colorBlock.normalColor = new Color(0.5f, 0.5f, 0.5f);
			colorBlock.highlightedColor = new Color(0.5f, 0.5f, 0.5f);
			colorBlock.selectedColor = new Color(0.5f, 0.5f, 0.5f);
			colorBlock.pressedColor = new Color(0.5f, 0.5f, 0.5f);
			curMgr.mainTreasureButton.colors = colorBlock;
		}
		else
		{
			curMgr.isUnlockTreasure = true; 
			colorBlock.normalColor = new Color(1, 1, 1);
			colorBlock.highlightedColor = new Color(1, 1, 1);
			colorBlock.selectedColor = new Color(1, 1, 1);
			colorBlock.pressedColor = new Color(1, 1, 1);
			curMgr.mainTreasureButton.colors = colorBlock;
		}
	}

	////////////////////////////////////////////////////////////////////////////////////////////////////

	public static void SReLocalize()
	{
		curMgr.Localize(true);
		curMgr.bReLocalize = true;
		curMgr.bReLocalizeGear = true;
		curMgr.bReLocalizeTreasure = true;
	}

	////////////////////////////////////////////////////////////////////////////////////////////////////

	public static bool SCloseMenu()	{	return curMgr.CloseMenu();	}
	private bool CloseMenu()
	{
		// Returns true only when it actually closed the window.
		if(iSelectedTab < 0)		return false;
		else if(canvasUI.enabled)	{ CloseTreasure(); return true; }
		else						return false;
	}

	////////////////////////////////////////////////////////////////////////////////////////////////////

	private void Awake()	{ curMgr = this; }

	private void Start()
	{
		--iLoading;
	}

	////////////////////////////////////////////////////////////////////////////////////////////////////

	public static void SopenTreasure()			{	curMgr.OpenTreasure();	}
	public void OpenTreasure()
	{
		// While locked, it shows a toast naming the required stage instead of opening; this path
		// does not check iLoading.
		if(mainLock.activeSelf)
		{
			GameUIMgr.SOpenToast(FormatString.TextOpenStageClear(DataHandler.Const.gearTreasureOpenStage), 2f, 1);
		}
		else
		{
			if(iLoading > 0)	return;
			++iLoading;

			if(bReLocalize)		Localize(false);

			// The first open defaults to tab 0; later opens restore the last tab.
			if(iSelectedTab < 0)
			{
				iSelectedTab = 0;
			}

			escrTreasure.scroller.RefreshActiveCellViews();

			canvasUI.enabled = true;
			GameUIMgr.SRightWindowClose();
			GameUIMgr.SSetMainUiGroupRight(false, false, false, false);
			BattleMgr.CloseFailScroll();
			SoundMgr.PlaySfx(SoundName.BtnPress);
			TabPress(iSelectedTab);
			--iLoading;
		}
	}

	private void OnScrollChanged(Vector2 scrollPosition)
	{

	}

	public void CloseTreasure()
	{
		if(! canvasUI.enabled)	return;
		if(iLoading > 0)	return;
		++iLoading;
		canvasUI.enabled = false;

		GameUIMgr.SSetMainUiOn(true);
		GameUIMgr.SSetMainUiGroupRight(true, true, false, true);
		MissionMgr.SRefreshMission();

		SoundMgr.PlaySfx(SoundName.BtnPress);
		--iLoading;
	}

	////////////////////////////////////////////////////////////////////////////////////////////////////

	public void TabPress(int index)
	{
		// Among locked tabs only tab 1 gives feedback; the others ignore the press.
		if(goTabLocks[index].activeSelf)
		{
			if(index == 1)	GameUIMgr.SOpenToast(LocalizationText.GetText("msg_prepare"), 2f, 1);
		}
		else
		{
			++iLoading;

			if(iSelectedTab >= 0)
			{
				// Re-enables the old tab so that only the selected tab is non-interactable.
				btnTabs[iSelectedTab].interactable	= true;
			}

			iSelectedTab							= index;
			btnTabs[iSelectedTab].interactable		= false;

			// Both tabs reach TabSubPress2, which stores the index but shows the same full
			// treasure list.
			if(iSelectedTab == 0)
			{
				TabSubPress2(0);
			}
			else if(iSelectedTab == 1)
			{
				TabSubPress2(1);
			}

			--iLoading;
		}
	}

	public void TabSubPress2(int index)
	{
		++iLoading;

		iSelectedSubTab = index;

		if(bInitNeedTreasure)
		{
			bInitNeedTreasure = false;

			Dictionary<int, TorbeLor.dTreasure> dic = DataHandler.GetGearTreasures();
			EnhancedUI.SmallList<int> keys = new EnhancedUI.SmallList<int>();
			foreach(var item in dic)
			{
				// Keys are taken in the dictionary's enumeration order.
				keys.Add(item.Key);
			}

			escrTreasure.LoadDatas(keys);
		}
		else
		{
			escrTreasure.scroller.RefreshActiveCellViews();
		}

		--iLoading;
	}

	////////////////////////////////////////////////////////////////////////////////////////////////////

	public static void SOnBtnTreasureEnhanceDown(int key)	{	curMgr.OnBtnTreasureEnhanceDown(key);	}
	/// <summary>
	/// iLoading stays raised through the hold and the server reply; only the enhance callbacks
	/// lower it.
	/// </summary>
	public void OnBtnTreasureEnhanceDown(int key)
	{
		if(iLoading > 0)	return;
		if(bClicking)	return;
		++iLoading;

		bClicking = true;
		coEnhance = StartCoroutine(CTreasureEnhance(key));
	}

	private IEnumerator CTreasureEnhance(int key)
	{
		//레벨업 요청 개수 이하이거나 레벨 최대
		TorbeLor.dTreasure treasure = DataHandler.GetGearTreasure(key);
		// The loop advances aftCnt and aftLv, and the failure path restores befLv and befCnt.
		dataEnhance = new TorbeLor.nIdEnhance(key, treasure.level, treasure.count);

		while(bClicking)
		{
			// Stops once no items remain or the max level is reached, and posts the batch as if
			// the button were released.
			if(dataEnhance.aftCnt <= 0 || dataEnhance.aftLv >= treasure.maxLv)
			{
				OnBtnTreasureEnhanceUp(key);
				yield break;
			}

			// Each step spends one item, but the level rises only when LvUpGearTreasure returns
			// true, e.g. 5 steps with 3 successes give tryCount 5 and aftLv + 3.
			++dataEnhance.tryCount;
			++dataEnhance.useGoods;
			--dataEnhance.aftCnt;

			if(DataHandler.LvUpGearTreasure(key))
			{
				++dataEnhance.aftLv;
			}

			escrTreasure.scroller.RefreshActiveCellViews();

			// One attempt per 0.1 s, so a 1 s hold makes about 10 attempts.
			yield return YieldInstructionCache.WaitForSeconds(0.1f);
		}

		coEnhance = null;
	}

	public static void SOnBtnTreasureEnhanceUp(int key)		{	curMgr.OnBtnTreasureEnhanceUp(key);	}
	public void OnBtnTreasureEnhanceUp(int key)
	{
		// A release without a running hold posts nothing.
		if(! bClicking)	return;
		CoverCamera.Hold();

		if(coEnhance != null)
		{
			StopCoroutine(coEnhance);
			coEnhance	= null;
		}

		bClicking		= false;

		// The Hold above and iLoading are released only in ALvUpTreasureSucc or ALvUpTreasureFail.
		SvConnectManager.Instance.RequestSvPost(true, 0,
				ZenlaVia.UrlApi.GetUrl("gear/enhance/treasure"),
				typeof(TorbeLor.nTreasureEnhanceReturn),
				ALvUpTreasureSucc, ALvUpTreasureFail, dataEnhance, true, true);
	}

	private void ALvUpTreasureFail(ZenlaVia.SvError error, object request)
	{
		// Rolls the local treasure back to its level and count from before the hold.
		DataHandler.UpdateGearTreasure(dataEnhance.sid, dataEnhance.befLv, dataEnhance.befCnt);
		dataEnhance = null;

		CoverCamera.Release();
		--iLoading;
	}

	private void ALvUpTreasureSucc(object result, object request)
	{
		TorbeLor.nTreasureEnhanceReturn ret = result as TorbeLor.nTreasureEnhanceReturn;

		if(ret == null)
		{
			// A null or wrong-typed reply goes through the failure rollback.
			ALvUpTreasureFail(new ZenlaVia.SvError(ZenlaVia.eErrorCode.NULL_OR_EMPTY), request);
		}
		else
		{
			// The server's treasure state replaces the locally advanced values.
			DataHandler.UpdateGearTreasurePlay(ret.playGearTreasure);
			escrTreasure.scroller.RefreshActiveCellViews();

			dataEnhance = null;

			CoverCamera.Release();
			--iLoading;
		}
	}

	////////////////////////////////////////////////////////////////////////////////////////////////////

	public static void SSellTreasure(int key)	{	curMgr.SellTreasure(key);	}
	private void SellTreasure(int key)
	{
		if(iLoading > 0)	return;
		++iLoading;
		CoverCamera.Hold();

		TorbeLor.nIdCnt id = new TorbeLor.nIdCnt(key);

		SvConnectManager.Instance.RequestSvPost(true, 0,
				ZenlaVia.UrlApi.GetUrl("gear/treasure/sell"),
				typeof(TorbeLor.nTreasureSellReturn),
				ASellTreasureSucc, ASellTreasureFail, id, true, true);
	}

	private void ASellTreasureFail(ZenlaVia.SvError error, object request)
	{
		CoverCamera.Release();
		--iLoading;
	}

	private void ASellTreasureSucc(object result, object request)
	{
		TorbeLor.nTreasureSellReturn ret = result as TorbeLor.nTreasureSellReturn;

		if(ret == null)
		{
			ASellTreasureFail(new ZenlaVia.SvError(ZenlaVia.eErrorCode.NULL_OR_EMPTY), request);
		}
		else
		{
			TorbeLor.nGoods[] goodsArr =
			{
				new TorbeLor.nGoods(100, 3, ret.playCurrency.diaFree + ret.playCurrency.diaPaid - DataHandler.Dia),
			};

			DataHandler.SetGoods(ret.playCurrency);

			DataHandler.UpdateGearTreasurePlay(ret.playGearTreasure);
			escrTreasure.scroller.RefreshActiveCellViews();

			GameUIMgr.SOpenPopupGoods(goodsArr);

			CoverCamera.Release();
			--iLoading;
		}
	}

	////////////////////////////////////////////////////////////////////////////////////////////////////
	
	public void HelpMsg()
	{
		SoundMgr.PlaySfx(SoundName.BtnPress);
		GameUIMgr.SOpenHelp(LocalizationText.GetText("help_treasure"));
	}
}
