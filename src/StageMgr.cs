/*
 * Drives the stage-selection window. Awake stores the single live instance, and static wrappers
 * reach it. An area number and a selected stage code (area * 100 + stage) drive a scroller of
 * stage cells, an area banner sprite loaded through Addressables, and a reward list built from
 * area data and buff rates. The iLoading counter starts at 1 and drops to 0 in Start. Each public
 * action raises and lowers it, so input before Start or during another action is ignored.
 * OpenStage builds the UI the first time it runs. After SReLocalize, the text and cell redraw are
 * redone on the next open.
 */
using EnhancedUI.EnhancedScroller;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Playables;
using UnityEngine.UI;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

public class StageMgr : MonoBehaviour
{
	/// <summary>
	/// Instance set by the last Awake; every static wrapper except SLocalize dereferences it
	/// without a null check.
	/// </summary>
	private static StageMgr curMgr;

	/// <summary>
	/// strPrePath holds the last built sprite key and strSavePath the last requested one; the area
	/// buttons compare them to skip a reload.
	/// </summary>
	private string strPrePath = null;
	private string strSavePath = null;

	/// <summary>
	/// Starts at 1 so OpenStage and the area buttons return early until Start lowers it to 0.
	/// </summary>
	private int iLoading = 1;
	/// <summary>
	/// bReLocalize makes the next OpenStage run Localize(false), which clears it; bReLocalizeStage
	/// makes the next open redraw the cells.
	/// </summary>
	private bool bReLocalize = true;
	private bool bReLocalizeStage = false;
	/// <summary>
	/// While true, Init has not run, none of the found references exist, and CloseMenu reports
	/// nothing closed.
	/// </summary>
	private bool bInitNeed = true;

	/// <summary>
	/// Number of stage moves still in their 3 s cooldown; non-test SelectStage calls are ignored
	/// while it is above 0.
	/// </summary>
	private int iStageChange			= 0;
	/// <summary>
	/// -1 means no area yet, so the first SetArea call always takes its full update branch.
	/// </summary>
	private int iSelectedArea			= -1;
	/// <summary>
	/// Stage code of the form area * 100 + stage, e.g. 101 is area 1, stage 1; RewardSetting reads
	/// it.
	/// </summary>
	private int iselectStage		=101;

	////////////////////////////////////////////////////////////////////////////////////////////////////

	[Header("UI")]
	[SerializeField] private Canvas canvasUI;
	[SerializeField] private TextMeshProUGUI txtMain;

	private GameObject areaBg;
	private TextMeshProUGUI txtT;
	private TextMeshProUGUI txtArea;
	private Image imgArea;
	/// <summary>
	/// Handle of the banner sprite now shown; it is released when replaced or when the window
	/// closes.
	/// </summary>
	private AsyncOperationHandle<Sprite> handleImg;
	private Button btnPrevArea;
	private Button btnNextArea;

	[Header("Stages")]
	[SerializeField] private EScrController escrStage;
	[SerializeField] private TextMeshProUGUI txtRewardList;
	[SerializeField] GoodsItemRewardList[] rewardListItem;

	////////////////////////////////////////////////////////////////////////////////////////////////////

	public static void SLocalize(bool bmain)	{ if(curMgr != null)	curMgr.Localize(bmain); }
	/// <summary>
	/// Localize(true) touches only txtMain and is safe before Init; Localize(false) needs txtT and
	/// txtArea, so only OpenStage calls it, after Init.
	/// </summary>
	private void Localize(bool bmain)
	{
		if(bmain)
		{
			txtMain.text = LocalizationText.GetText("all_stage");
		}
		else
		{
			bReLocalize = false;

			txtMain.text = LocalizationText.GetText("all_stage");
			txtT.text = LocalizationText.GetText("stage_title");
			txtRewardList.text = LocalizationText.GetText("reward_list");

			// Skips the area caption while no area is chosen (-1).
			if(iSelectedArea >= 0)
			{
				txtArea.text = FormatString.StringFormat(LocalizationText.GetText("stage_areanum"), iSelectedArea);
			}
		}
	}

	////////////////////////////////////////////////////////////////////////////////////////////////////

	public static void SReLocalize()
	{
		curMgr.Localize(true);
		curMgr.bReLocalize = true;
		curMgr.bReLocalizeStage = true;
	}

	////////////////////////////////////////////////////////////////////////////////////////////////////

	public static bool SCloseMenu()	{	return curMgr.CloseMenu();	}
	private bool CloseMenu()
	{
		// Returns true only when it actually closed the window, so a caller can tell whether the
		// close request was consumed.
		if(bInitNeed)				return false;
		else if(canvasUI.enabled)	{ CloseStage(); return true; }
		else						return false;
	}

	////////////////////////////////////////////////////////////////////////////////////////////////////

	private void Awake()	{ curMgr = this; }

	private void Start()
	{
		--iLoading;
	}

	/// <summary>
	/// Finds children by name under the canvas; a renamed child makes the matching GetComponent or
	/// gameObject access throw.
	/// </summary>
	private void Init()
	{
		areaBg		= canvasUI.transform.Find("areabg").gameObject;
		imgArea		= areaBg.GetComponent<Image>();

		txtT		= canvasUI.transform.Find("txtT").GetComponent<TextMeshProUGUI>();

		txtArea		= areaBg.transform.Find("txtArea").GetComponent<TextMeshProUGUI>();
		btnPrevArea	= areaBg.transform.Find("btnPrev").GetComponent<Button>();
		btnNextArea	= areaBg.transform.Find("btnNext").GetComponent<Button>();
	}

	public void OpenStage()
	{
		// Opens only for the Stage battle type and when no other action holds iLoading.
		if(iLoading > 0 || BattleMgr.GetBattleType() != E_BattleType.Stage)	return;

		++iLoading;
		// curStage uses the area * 100 + stage code, e.g. 305 gives area 3.
		int iarea = DataHandler.PlayData.curStage / 100;

		if(bInitNeed)
		{
			canvasUI.enabled = true;
			bInitNeed = false;
			Init();

			// The scroller type is set before LoadDatas so the first cells are built for this
			// area; the data is stage numbers 1 to stageMax.
			escrStage.SetType(iarea);

			EnhancedUI.SmallList<int> smallList = new EnhancedUI.SmallList<int>();
				for(int i = 0, imax = DataHandler.Const.stageMax; i < imax; ++i)    smallList.Add(i + 1);
			escrStage.LoadDatas(smallList);
		}

		if(bReLocalize)		Localize(false);

		// Fills the list from the previous iselectStage; SetSelectStage below fills it again for
		// the stage being opened.
		RewardSetting();
		SetArea(iarea);

		// 305 % 100 = 5, so data index 4 is scrolled into place with CellViewPositionEnum.Before.
		int istage = DataHandler.PlayData.curStage % 100;
		float fscroll = escrStage.scroller.GetScrollPositionForDataIndex(istage - 1, EnhancedScroller.CellViewPositionEnum.Before);

		escrStage.scroller.SetScrollPositionImmediately(fscroll);
		SetSelectStage(iSelectedArea * 100 + istage);

		// strSavePath is set to the bare "area" and strPrePath is null or an "area/N" key, so this
		// branch runs on every open and requests the sprite again.
		strSavePath = "area";
		if(! strSavePath.Equals(strPrePath))
		{
			// Areas above 4 use the area 1 banner, e.g. area 6 gives "area/1"; Hold is matched by
			// Release in ALoadImgComp.
			strPrePath = FormatString.CombineAll("area/", (iSelectedArea > 4 ? 1 : iSelectedArea).ToString());
			CoverCamera.Hold();
			Debug.Log(iSelectedArea);
			strSavePath = strPrePath;
			Addressables.LoadAssetAsync<Sprite>(strPrePath).Completed += ALoadImgComp;
		}

		if(bReLocalizeStage)
		{
			bReLocalizeStage = false;
			escrStage.scroller.RefreshActiveCellViews();
		}

		// Enabled on every open; the first-use branch also enabled it before Init.
		canvasUI.enabled = true;
		SoundMgr.PlaySfx(SoundName.BtnPress);
		--iLoading;
	}

	public void CloseStage()
	{
		if(iLoading > 0)	return;
		++iLoading;

		canvasUI.enabled = false;
		SoundMgr.PlaySfx(SoundName.BtnPress);

		// The default handle is not valid, so nothing is released before a sprite has loaded.
		if(handleImg.IsValid())
		{
			Addressables.Release(handleImg);
			AddressableMgr.SAddUnload();
		}

		--iLoading;
	}

	public void BtnPrevArea()
	{
		// Areas are numbered from 1, so area 1 has no previous area.
		if(iLoading > 0 || iSelectedArea <= 1)	return;
		++iLoading;

		SetArea(iSelectedArea - 1);
		// Scrolls back to the top and selects stage 1 of the new area.
		escrStage.scroller.SetScrollPositionImmediately(0f);
		SetSelectStage(iSelectedArea * 100 + 1);

		strPrePath = FormatString.CombineAll("area/", (iSelectedArea > 4 ? 1 : iSelectedArea).ToString());
		// Skips the load when both areas map to the same key, e.g. moving from 5 to 6 keeps
		// "area/1".
		if(! strSavePath.Equals(strPrePath))
		{
			CoverCamera.Hold();
			Debug.Log(iSelectedArea);
			strSavePath = strPrePath;
			Addressables.LoadAssetAsync<Sprite>(strPrePath).Completed += ALoadImgComp;
		}

		SoundMgr.PlaySfx(SoundName.BtnPress);
		--iLoading;
	}

	public void BtnNextArea()
	{
		// DataHandler.Areas.Length is the highest area number.
		if(iLoading > 0 || iSelectedArea >= DataHandler.Areas.Length)	return;
		++iLoading;

		SetArea(iSelectedArea + 1);
		escrStage.scroller.SetScrollPositionImmediately(0f);
		SetSelectStage(iSelectedArea * 100 + 1);

		strPrePath = FormatString.CombineAll("area/", (iSelectedArea > 4 ? 1 : iSelectedArea).ToString());
		if(! strSavePath.Equals(strPrePath))
		{
			CoverCamera.Hold();
			Debug.Log(iSelectedArea);
			strSavePath = strPrePath;
			Addressables.LoadAssetAsync<Sprite>(strPrePath).Completed += ALoadImgComp;
		}

		SoundMgr.PlaySfx(SoundName.BtnPress);
		--iLoading;
	}

	public static void SRefreshStage()
	{
		// Does nothing while the window is hidden.
		if(! curMgr.canvasUI.enabled)	return;
		curMgr.escrStage.scroller.RefreshActiveCellViews();
	}

	private void SetArea(int iarea)
	{
		// For the same area only the cells are redrawn; the buttons and caption stay as they are.
		if(iarea == iSelectedArea)
		{
			escrStage.scroller.RefreshActiveCellViews();
		}
		else
		{
			iSelectedArea										= iarea;
			escrStage.SetType(iSelectedArea);
			escrStage.scroller.RefreshActiveCellViews();

			// The button states match the bounds that BtnPrevArea and BtnNextArea check.
			btnPrevArea.interactable							= iSelectedArea > 1;
			btnNextArea.interactable							= iSelectedArea < DataHandler.Areas.Length;
			txtArea.text										= FormatString.StringFormat(LocalizationText.GetText("stage_areanum"), iSelectedArea);
		}
	}

	public static void SSelectStage(int istage)			{	curMgr.SelectStage(istage);		}
	private void SelectStage(int istage)
	{
		// Test mode skips the cooldown and IsAvailStage checks; istage is the stage number within
		// the selected area.
		if(SettingMgr.SGetTest())
		{
			if(BattleMgr.SGoToStage(curMgr.iSelectedArea, istage))
			{
			    SetSelectStage(iSelectedArea * 100 + istage);
			    iStageChange++;
			    // IReleaseLoading lowers the cooldown counter after 3 s. The canvas is hidden
			    // without calling CloseStage, so the banner handle is kept.
			    Invoke(nameof(IReleaseLoading), 3f);
			    canvasUI.enabled = false;
			}
		}
		else
		{
			if(iStageChange > 0 || ! DataHandler.IsAvailStage(iSelectedArea * 100 + istage))	
				return;

			if(BattleMgr.SGoToStage(curMgr.iSelectedArea, istage))
			{
			    SetSelectStage(iSelectedArea * 100 + istage);
			    iStageChange++;
			    Invoke(nameof(IReleaseLoading), 3f);
			    canvasUI.enabled = false;
			}
		}
	}
	private void IReleaseLoading()						{	--iStageChange;					}

	public static int GetSelectStage()					{	return curMgr.iselectStage;		}
	public static void SetSelectStage(int stage)
	{
		curMgr.iselectStage = stage;
		curMgr.RewardSetting();
		curMgr.escrStage.scroller.RefreshActiveCellViews();
	}

	/// <summary>
	/// Fixed slots: 0 gold, 1 exp, 2 to 5 boxes, 6 to 8 event items. BuffMgr rates are divided by
	/// 1,000,000.
	/// </summary>
	public void RewardSetting()
	{
		TorbeLor.dArea area = DataHandler.GetArea(iselectStage);
		int istage = (iselectStage % 100) - 1;

		System.Numerics.BigInteger showGold = area.gold;
		// Integer math, e.g. gold 500 with a rate of 1,500,000 gives 500 * 1,500,000 / 1,000,000 =
		// 750.
		showGold = showGold * (System.Numerics.BigInteger)BuffMgr.Instance.GetGoldDropRate() / 1000000;

		System.Numerics.BigInteger showExp = area.exp;
		showExp = showExp * (System.Numerics.BigInteger)BuffMgr.Instance.GetExpDropRate() / 1000000;

		curMgr.rewardListItem[0].SetGoods(100, 11, showGold);
		curMgr.rewardListItem[1].SetGoods(101, 0, showExp);

		if (area.normalBoxCnt > 0 && area.normalBox != 0)
		{
			// The chest buff is added to 1,000,000 before scaling, so a buff of 0 gives boxRate *
			// 1,000,000 / RateMaxBi.
			System.Numerics.BigInteger rate = (System.Numerics.BigInteger) DataHandler.Const.normalBoxRate *
		    ((System.Numerics.BigInteger)BuffMgr.Instance.GetChestDropRate() + (System.Numerics.BigInteger)1000000) /
		    TorbeLor.dConst.RateMaxBi;
			curMgr.rewardListItem[2].SetGoods(600, area.normalBox, rate);
			curMgr.rewardListItem[2].gameObject.SetActive(true);
		}
		else curMgr.rewardListItem[2].gameObject.SetActive(false);

		if (area.gearBoxCnt > 0 && area.gearBox != 0)
		{
			System.Numerics.BigInteger rate = (System.Numerics.BigInteger) DataHandler.Const.gearBoxRate * ((System.Numerics.BigInteger)BuffMgr.Instance.GetChestDropRate() + (System.Numerics.BigInteger)1000000) / TorbeLor.dConst.RateMaxBi;
			curMgr.rewardListItem[3].SetGoods(600, area.gearBox, rate);
			curMgr.rewardListItem[3].gameObject.SetActive(true);
		}
		else curMgr.rewardListItem[3].gameObject.SetActive(false);

		if (area.accBoxCnt > 0 && area.accBox != 0)
		{
			System.Numerics.BigInteger rate = (System.Numerics.BigInteger) DataHandler.Const.gearBoxRate * ((System.Numerics.BigInteger)BuffMgr.Instance.GetChestDropRate() + (System.Numerics.BigInteger)1000000) / TorbeLor.dConst.RateMaxBi;
			curMgr.rewardListItem[4].SetGoods(600, area.accBox, rate);
			curMgr.rewardListItem[4].gameObject.SetActive(true);
		}
		else curMgr.rewardListItem[4].gameObject.SetActive(false);

		if (area.petBoxCnt > 0 && area.petBox != 0)
		{
			System.Numerics.BigInteger rate = (System.Numerics.BigInteger) DataHandler.Const.petBoxRate * ((System.Numerics.BigInteger)BuffMgr.Instance.GetChestDropRate() + (System.Numerics.BigInteger)1000000) / TorbeLor.dConst.RateMaxBi;
			curMgr.rewardListItem[5].SetGoods(600, area.petBox, rate);
			curMgr.rewardListItem[5].gameObject.SetActive(true);
		}
		else curMgr.rewardListItem[5].gameObject.SetActive(false);

		// Slots from 6 on are hidden first; slots 6 to 8 reappear only when their event id is
		// non-zero and scale1 is positive.
		for (int i = 6; i < rewardListItem.Length; i++)
		{
			curMgr.rewardListItem[i].gameObject.SetActive(false);
		}

		// Event entries 4, 7 and 6 feed slots 6, 7 and 8 respectively.
		if (DataHandler.GetSysEventTrade().id != 0)
		{
			if (DataHandler.GetEvents()[4].scale1 > 0)
			{
				curMgr.rewardListItem[6].gameObject.SetActive(true);
				curMgr.rewardListItem[6].SetGoods(700, 1, DataHandler.GetEvents()[4].scale1);
			}
			else
			{
				curMgr.rewardListItem[6].gameObject.SetActive(false);
			}
		}

		if (DataHandler.GetSysEventRaise().id != 0)
		{
			if (DataHandler.GetEvents()[7].scale1 > 0)
			{
				curMgr.rewardListItem[7].gameObject.SetActive(true);
				curMgr.rewardListItem[7].SetGoods(701, 1, DataHandler.GetEvents()[7].scale1);
			}
			else
			{
				curMgr.rewardListItem[7].gameObject.SetActive(false);
			}
		}

		if (DataHandler.GetSysEventRoulette().id != 0)
		{
			if (DataHandler.GetEvents()[6].scale1 > 0)
			{
				curMgr.rewardListItem[8].gameObject.SetActive(true);
				curMgr.rewardListItem[8].SetGoods(702, 1, DataHandler.GetEvents()[6].scale1);
			}
			else
			{
				curMgr.rewardListItem[8].gameObject.SetActive(false);
			}
		}
	}
	public void HelpMsg()
	{
		SoundMgr.PlaySfx(SoundName.BtnPress);
		GameUIMgr.SOpenHelp(LocalizationText.GetText("help_stage"));
	}

	/// <summary>
	/// Shows the loaded sprite, releases the earlier handle so only one banner is held, then ends
	/// the camera hold set by the requester.
	/// </summary>
	private void ALoadImgComp(AsyncOperationHandle<Sprite> obj)
	{
		imgArea.sprite = obj.Result;
		imgArea.color = Global.CLR_White;
		if(handleImg.IsValid())
		{
			Addressables.Release(handleImg);
			AddressableMgr.SAddUnload();
		}
		handleImg = obj;

		CoverCamera.Release();
	}

	////////////////////////////////////////////////////////////////////////////////////////////////////
}
