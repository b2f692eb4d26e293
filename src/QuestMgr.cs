/*
 * Runs the quest window, which has a daily tab and a repeat tab and claims quest rewards through
 * server requests. Localize(true) wires the main-menu title and badge, and Localize(false) looks
 * up every panel widget once before the window is first shown. Opening the window or switching
 * tabs rebuilds the id list for that tab's scroller and then calls refreshQuest, which recomputes
 * the badges and buttons from DataHandler. Each claim holds CoverCamera, posts to the server and
 * releases it in the success or failure callback. Success callbacks store the returned quest and
 * currency state, show the free dia gained and refresh the window.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using EnhancedUI;
using EnhancedUI.EnhancedScroller;
using DG.Tweening;
using UnityEngine.UI;
using TorbeLor;
using ZenlaVia;

public class QuestMgr : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and read by every static S* wrapper, so those wrappers work only after Awake
    /// has run; only SLocalize checks for null.
    /// </summary>
    static QuestMgr curMgr = null;

    [SerializeField] TextMeshProUGUI txtMainT;
    GameObject goMainBadge;

    /// <summary>
    /// Open/close counter: the first OpenQuest moves it from -1 to 0 and CloseQuest moves it back
    /// to -1; OpenQuest returns early only once it is above 0.
    /// </summary>
    int iLoading = -1;
    /// <summary>
    /// -1 means no tab is active (window closed), 0 means daily and 1 means repeat; refreshQuest
    /// does nothing while it is -1.
    /// </summary>
    int iSelectedTab = -1;
    //-----------------------
    [SerializeField] Canvas canvasUi;
    TextMeshProUGUI txtTitle, txtDaily, txtRepeat, txtReset;
    RectTransform rtftabWrapTop;
    RectTransform rtfDailyQuest;
    RectTransform rtfRepeatQuest;
    RectTransform rtfDailyQuestLast;
    Button btnTabDaily, btnTabRepeat;
    TextMeshProUGUI txtCond, txtBtnGet, txtClearRate, txtGoodsCnt, txtBtnAllGet;
    Image imgGoodsIcon, imgCover;
    Slider sldClearRate;
    Button btnGet, btnAllget;
    RectTransform allGetBadge, dailyTopBadge, dailyBadge, repeatBadge;
    [SerializeField] EScrController EScrDailyQuest;
    [SerializeField] EScrController EScrRepeatQuest;
    //-----------------------
    bool bReLocalize = true;
    bool bReLocalizeDaily = true;
    bool bReLocalizeRepeat = true;
    /// <summary>
    /// 1-based quest ids handed to the scrollers; each is cleared and rebuilt on every tab switch.
    /// </summary>
    SmallList<int> dailyList = new SmallList<int>();
    SmallList<int> repeatList = new SmallList<int>();

    /// <summary>
    /// Request bodies for the single daily, single repeat and claim-all posts; each is replaced
    /// before its request is sent.
    /// </summary>
    TorbeLor.nIdCnt SVQuestRequestCnt = new TorbeLor.nIdCnt();
    TorbeLor.nIdLv SVQuestRequest = new TorbeLor.nIdLv();
    TorbeLor.nIdCnts SVQuestRequests = new TorbeLor.nIdCnts();

    #region Set
    void Awake()
    {
        curMgr = this;
    }
    public static void SLocalize(bool bmain)
    {
        if (curMgr != null)
            curMgr.Localize(bmain);
    }
    /// <summary>
    /// With bmain true, only the main-menu title, its badge object and the window title are set;
    /// goMainBadge must be found here before SetBadge can run. With false, every window widget is
    /// looked up by child name and filled with text.
    /// </summary>
    public void Localize(bool bmain)
    {
        if(bmain)
        {
            txtMainT.text = LocalizationText.GetText("quest_title");
            goMainBadge = txtMainT.transform.parent.Find("badge").gameObject;

            //MainMenu에 들어간 ui는 일단 셋팅해둔다. 
            txtTitle = canvasUi.transform.Find("txtT").GetComponent<TextMeshProUGUI>();
            txtTitle.text = LocalizationText.GetText("quest_title");
            return;
        }
        // Full setup path, reached from OpenQuest while bReLocalize is true, so the Find lookups
        // run once per relocalize rather than on every open.
        txtTitle.text = LocalizationText.GetText("quest_title");
        txtMainT.text = LocalizationText.GetText("quest_title");
        rtftabWrapTop = canvasUi.transform.Find("tabWrapTop").GetComponent<RectTransform>();
        btnTabDaily = rtftabWrapTop.GetChild(0).Find("tabDaily").GetComponent<Button>();
        btnTabRepeat = rtftabWrapTop.GetChild(0).Find("tabRepeat").GetComponent<Button>();
        txtDaily = rtftabWrapTop.GetChild(0).Find("tabDaily").Find("txt").GetComponent<TextMeshProUGUI>();
        txtRepeat = rtftabWrapTop.GetChild(0).Find("tabRepeat").Find("txt").GetComponent<TextMeshProUGUI>();
        rtfDailyQuest = canvasUi.transform.Find("DailyQuest").GetComponent<RectTransform>();
        txtReset = rtfDailyQuest.transform.Find("txtReset").GetComponent<TextMeshProUGUI>();
        rtfRepeatQuest = canvasUi.transform.Find("RepeatQuest").GetComponent<RectTransform>();
        rtfDailyQuestLast = rtfDailyQuest.Find("DailyQuestLast").GetComponent<RectTransform>();
        dailyBadge = btnTabDaily.transform.Find("badge").GetComponent<RectTransform>();
        repeatBadge = btnTabRepeat.transform.Find("badge").GetComponent<RectTransform>();
        txtCond = rtfDailyQuestLast.Find("txtCond").GetComponent<TextMeshProUGUI>(); btnGet = rtfDailyQuestLast.Find("btnGet").GetComponent<Button>();
        btnAllget = canvasUi.transform.Find("btnAllGet").GetComponent<Button>();
        txtBtnGet = btnGet.transform.Find("txt").GetComponent<TextMeshProUGUI>();
        txtBtnAllGet = btnAllget.transform.Find("txt").GetComponent<TextMeshProUGUI>();
        imgCover = btnGet.transform.Find("cover").GetComponent<Image>();
        imgGoodsIcon = rtfDailyQuestLast.Find("ImgIconBack").GetChild(0).GetComponent<Image>();
        txtGoodsCnt = rtfDailyQuestLast.Find("ImgIconBack").GetChild(1).GetComponent<TextMeshProUGUI>();
        sldClearRate = rtfDailyQuestLast.Find("sldClearRate").GetComponent<Slider>();
        txtClearRate = sldClearRate.transform.Find("txtValue").GetComponent<TextMeshProUGUI>();
        
        txtReset.text = LocalizationText.GetText("reset_day_explain");

        // Tab
        txtDaily.text = LocalizationText.GetText("all_daily");
        txtRepeat.text = LocalizationText.GetText("all_repeat");

        // Daily
        txtCond.text = FormatString.TextCondition(DataHandler.GetDailyQuest(1).condType, DataHandler.GetDailyQuest(1).condValue);
        txtBtnGet.text = LocalizationText.GetText("all_get");

        // AllGet
        txtBtnAllGet.text = LocalizationText.GetText("all_getall");

        dailyTopBadge = btnGet.transform.Find("badge").GetComponent<RectTransform>();
        allGetBadge = btnAllget.transform.Find("badge").GetComponent<RectTransform>();

        bReLocalize = false;
    }
    /// <summary>
    /// Re-runs the main-menu setup right away and sets the flags so the next OpenQuest performs the
    /// full Localize(false) again with the current language.
    /// </summary>
    public static void SReLocalize()
    {
        // 퀘스트 첫 진입시 퀘스트 언어파일 삭제로 다른언어로 노출되는걸 방지하기위해 추가
        curMgr.Localize(true);
        curMgr.bReLocalize = true;
        curMgr.bReLocalizeDaily = true;
        curMgr.bReLocalizeRepeat = true;
    }
    /// <summary>
    /// Enables the canvas before building a tab, because the tab methods fill widgets that
    /// Localize(false) must have found first.
    /// </summary>
    public void OpenQuest()
    {
        if (iLoading > 0)
            return;
        iLoading++;

        canvasUi.enabled = true;

        SoundMgr.PlaySfx(SoundName.BtnPress);

        if (bReLocalize)
            Localize(false);

        // CloseQuest resets iSelectedTab to -1, so a window opened after a close always starts on
        // the daily tab.
        if(iSelectedTab < 0)
        {
            tabDaily();
        }
        else
        {
            tabRepeat();
        }
    }
    public void tabDaily()
    {
        dailyList.Clear();
        rtfDailyQuest.gameObject.SetActive(true);
        rtfRepeatQuest.gameObject.SetActive(false);

        btnTabDaily.interactable = false;
        btnTabRepeat.interactable = true;

        Dictionary<int, TorbeLor.dQuest> dailys = DataHandler.GetDailyQuests();
        // Starts at 1 and adds i + 1, so with 5 daily quests the list holds ids 2, 3, 4 and 5; id
        // 1 is left out because the top panel shows it.
        for (int i = 1; i < dailys.Count; i++)
        {
            dailyList.Add(i + 1);
        }

        iSelectedTab = 0;
        EScrDailyQuest.SetType(0);
        EScrDailyQuest.LoadDatas(dailyList);
        refreshQuest();

        SoundMgr.PlaySfx(SoundName.BtnPress);
    }
    public void tabRepeat()
    {
        repeatList.Clear();
        rtfRepeatQuest.gameObject.SetActive(true);
        rtfDailyQuest.gameObject.SetActive(false);
        btnTabDaily.interactable = true;
        btnTabRepeat.interactable = false;

        Dictionary<int, TorbeLor.dQuest> repeats = DataHandler.GetRepeatQuests();
        // Repeat quests have no separate panel, so every id from 1 to Count goes into the list (3
        // quests give 1, 2, 3).
        for (int i = 0; i < repeats.Count; i++)
        {
            repeatList.Add(i + 1);
        }

        iSelectedTab = 1;
        EScrRepeatQuest.SetType(1);
        EScrRepeatQuest.LoadDatas(repeatList);
        refreshQuest();

        SoundMgr.PlaySfx(SoundName.BtnPress);
    }
    #endregion
    /// <summary>
    /// Returns true only when the window was open and has just been closed, so the caller can tell
    /// whether the close was handled here.
    /// </summary>
    public static bool SCloseMenu()
    {
        return curMgr.CloseMenu();
    }
    bool CloseMenu()
    {
        if (canvasUi.enabled)
        {
            CloseQuest();
            return true;
        }
        return false;
    }
    public void CloseQuest()
    {
        if (!canvasUi.enabled)
            return;
        // Skips the close unless OpenQuest has run (counter at 0 or above); the early return
        // leaves the canvas and selected tab unchanged.
        if (iLoading < 0)
            return;
        iLoading--;
        iSelectedTab = -1;

        canvasUi.enabled = false;
        SoundMgr.PlaySfx(SoundName.BtnPress);
    }
    public static void SRefreshQuest()
    {
        curMgr.refreshQuest();
    }
    /// <summary>
    /// Badges are refreshed for both tabs, but only the visible tab's panel and scroller cells are
    /// redrawn.
    /// </summary>
    public void refreshQuest()
    {
        if (iSelectedTab == -1)
            return;
        SetBadge();
        if (iSelectedTab == 0)
        {
            SetDailyQuestAll();
            EScrDailyQuest.scroller.RefreshActiveCellViews();
        }
        else
        {
            SetRepeatQuestAll();
            EScrRepeatQuest.scroller.RefreshActiveCellViews();
        }
    }

    /// <summary>
    /// Reads the active state that SetDailyBadge and SetRepeatBadge last set instead of recomputing
    /// it, so the answer is only as current as the last SetBadge call.
    /// </summary>
    public static bool setMainBadge()
    {
        if (curMgr.dailyBadge.gameObject.activeSelf)
            return true;
        else if (curMgr.repeatBadge.gameObject.activeSelf)
            return true;

        return false;
    }
    public static void SSetBadge()
    {
        curMgr.SetBadge();
    }
    /// <summary>
    /// Both checks always run so that each tab badge is updated; the main-menu badge is turned on
    /// if either one finds a claimable quest and turned off only when neither does.
    /// </summary>
    public bool SetBadge()
    {
        bool bActive = false;

        if (SetDailyBadge())
        {
            bActive = true;
            goMainBadge.SetActive(true);
        }
        if (SetRepeatBadge())
        {
            bActive = true;
            goMainBadge.SetActive(true);
        }

        if (!bActive)
            goMainBadge.SetActive(false);
        return bActive;
    }
    /// <summary>
    /// Quest ids run from 1 to Count. A quest counts as claimable when isClearAchievements returns
    /// at least 1 and its play cond is not 2, the state that SetDailyQuestAll labels as complete.
    /// The scan stops at the first claimable quest.
    /// </summary>
    public bool SetDailyBadge()
    {
        for(int i = 0; i < DataHandler.GetDailyQuests().Count; i++)
        {
            nAchivement achi = new nAchivement(DataHandler.GetDailyQuest(i+1), eContentType.DailyQuest);
            if (DataHandler.isClearAchievements(achi, 0) >= 1 && DataHandler.GetDailyQuestPlay(i+1).cond != 2)
            {
                if (dailyBadge != null)
                    dailyBadge.gameObject.SetActive(true);
                return true;
            }
        }
        if (dailyBadge != null)
            dailyBadge.gameObject.SetActive(false);
        return false;
    }
    public bool SetRepeatBadge()
    {
        for (int i = 0; i < DataHandler.GetRepeatQuests().Count; i++)
        {
            nAchivement achi = new nAchivement(DataHandler.GetRepeatQuest(i+1), eContentType.RepeatQuest);
            if (DataHandler.isClearAchievements(achi, 0) >= 1)
            {
                if (repeatBadge != null)
                    repeatBadge.gameObject.SetActive(true);
                return true;
            }
        }
        if (repeatBadge != null)
            repeatBadge.gameObject.SetActive(false);
        return false;
    }
    /// <summary>
    /// Fills the top panel for daily quest 1 and then sets the claim-all button state; it uses only
    /// the first reward entry.
    /// </summary>
    public void SetDailyQuestAll()
    {
        imgGoodsIcon.sprite = AddressableMgr.GetGoodsIcon(DataHandler.GetDailyQuest(1).rewards[0].rewardId);

        // A play cond below 2 means the reward has not been taken yet, so the button reads "get";
        // from 2 up it reads "complete" and gets the transparent tint.
        txtBtnGet.text = (DataHandler.GetDailyQuestPlay(1).cond < 2) ? LocalizationText.GetText("all_get") : LocalizationText.GetText("all_comp");
        btnGet.image.color = (DataHandler.GetDailyQuestPlay(1).cond < 2) ? new Color(1f, 1f, 1f) : new Color(0.2470588f, 0.6313726f, 0.6388889f, 0f);
        txtGoodsCnt.text = DataHandler.GetDailyQuest(1).rewards[0].rewardCount.ToString();

        nAchivement achi = new nAchivement(DataHandler.GetDailyQuest(1), eContentType.DailyQuest);
        // Caps the shown progress at the target: a value of 7 with condValue 5 shows 5 of 5, and a
        // value of 3 shows 3 of 5.
        txtClearRate.text = FormatString.TextCntPer(((DataHandler.GetAchievementValue(achi) >= achi.condValue) ? achi.condValue : DataHandler.GetAchievementValue(achi)).ToString(), achi.condValue.ToString());
        // Uncapped ratio (7/5 gives 1.4); the slider clamps it to its own range.
        sldClearRate.value = (float)DataHandler.GetAchievementValue(achi) / (float)achi.condValue;

        // Claimable only when the condition is met and the reward is not yet taken; the top badge
        // mirrors this state.
        btnGet.interactable = (DataHandler.isClearAchievements(achi, 0) > 0 && DataHandler.GetDailyQuestPlay(1).cond < 2) ? true : false;
        dailyTopBadge.gameObject.SetActive(btnGet.interactable);
        // The grey cover and grey text mark a quest whose condition is not yet met, whatever its
        // cond value.
        imgCover.gameObject.SetActive((DataHandler.isClearAchievements(achi, 0) > 0) ? false : true);
        txtBtnGet.color = (imgCover.gameObject.activeSelf) ? new Color(0.5882353f, 0.5882353f, 0.5882353f) : Global.CLR_White;
        bReLocalize = false;

        // Uses the same claimable test as SetDailyBadge over all daily ids, quest 1 included, and
        // returns at the first match.
        for (int i = 0; i < DataHandler.GetDailyQuests().Count; i++)
        {
            nAchivement tempAchi = new nAchivement(DataHandler.GetDailyQuest(i+1), eContentType.DailyQuest);
            if (DataHandler.isClearAchievements(tempAchi, 0) >= 1 && DataHandler.GetDailyQuestPlay(i+1).cond != 2)
            {
                btnAllget.interactable = true;
                if (allGetBadge != null)
                    allGetBadge.gameObject.SetActive(true);
                return;
            }
        }
        btnAllget.interactable = false;

        if (allGetBadge != null)
            allGetBadge.gameObject.SetActive(false);
    }
    /// <summary>
    /// Repeat quests have no taken state here, so any quest with at least one clear counts as
    /// claimable for claim-all.
    /// </summary>
    public void SetRepeatQuestAll()
    {
        for (int i = 0; i < DataHandler.GetRepeatQuests().Count; i++)
        {
            nAchivement tempAchi = new nAchivement(DataHandler.GetRepeatQuest(i+1), eContentType.RepeatQuest);
            if (DataHandler.isClearAchievements(tempAchi, 0) >= 1)
            {
                btnAllget.interactable = true;
                if (allGetBadge != null)
                    allGetBadge.gameObject.SetActive(true);
                return;
            }
        }

        btnAllget.interactable = false;

        if (allGetBadge != null)
            allGetBadge.gameObject.SetActive(false);
    }
    // Daily, Repeat 탭 버튼
    public void btnTab(int idx)
    {
        // Index 0 opens the daily tab and any other value opens the repeat tab.
        if (idx == 0)
        {
            tabDaily();
        }
        else
            tabRepeat();

        SoundMgr.PlaySfx(SoundName.BtnPress);
    }
    //Clear
    public void btnClearAll()
    {
        SoundMgr.PlaySfx(SoundName.BtnPress);

        // Any value other than 0, including -1, takes the repeat path.
        if (iSelectedTab == 0)
        {
            ClearDailyQuestAll();
        }
        else
        {
            ClearRepeatQuestAll();
        }
    }
    /// <summary>
    /// Claims only daily quest 1, the quest shown in the top panel.
    /// </summary>
    public void btnDailylast()
    {
        SoundMgr.PlaySfx(SoundName.BtnPress);
        ClearDailyQuest(1);
    }

    //------------------------------------------------------------------- 싱글클릭
    public static void SSClearDailyQuest(int id)
    {
        // While a local save is pending, the claim is passed to SingleMgr and no server request is
        // made.
        if (DataHandler.IsNeedDataSave)
            SingleMgr.SaveDataDQuest(id); //저장만한다.
        else
            SClearDailyQuest(id);
}
public static void SClearDailyQuest(int id)
{
  curMgr.ClearDailyQuest(id);
}
/// <summary>
/// Holds the cover until AQuestDailyClearSucc or AQuestDailyClearFail releases it; the null-result
/// path also ends in the fail handler.
/// </summary>
public void ClearDailyQuest(int id)
{
  CoverCamera.Hold();

  SVQuestRequest = new nIdLv(id);
  SvConnectManager.Instance.RequestSvPost(true, 0, UrlApi.GetUrl("quest/daily"), typeof(QuestDailyReturn), AQuestDailyClearSucc, AQuestDailyClearFail, SVQuestRequest);
}
//------------------------------------------------------------------- 싱글클릭
public static void SSClearRepeatQuest(int id, int cnt)
{
  if (DataHandler.IsNeedDataSave)
      SingleMgr.SaveDataRQuest(id, cnt);//저장만한다.
  else
    SClearRepeatQuest(id, cnt);
}
public static void SClearRepeatQuest(int id, int icnt)
{
  curMgr.ClearRepeatQuest(id, icnt);
}
/// <summary>
/// Sends the quest id together with icnt, the number of clears to claim, as a single request body.
/// </summary>
public void ClearRepeatQuest(int id, int icnt)
{
  CoverCamera.Hold();

  SVQuestRequestCnt = new nIdCnt(id, icnt);
  SvConnectManager.Instance.RequestSvPost(true, 0, UrlApi.GetUrl("quest/repeat"), typeof(QuestRepeatReturn), AQuestRepeatClearSucc, AQuestRepeatClearFail, SVQuestRequestCnt);
}
//----------------------------------------------------------------------
public void ClearDailyQuestAll()
{
    // Two passes over the same test: the first counts the matches so the id array can be sized
    // exactly, and the second fills it in id order.
    int cnt = 0;
    for (int i = 0; i < DataHandler.GetDailyQuests().Count; i++)
    {
        nAchivement achi = new nAchivement(DataHandler.GetDailyQuest(i+1), eContentType.DailyQuest);
        if (DataHandler.isClearAchievements(achi, 0) >= 1 && DataHandler.GetDailyQuestPlay(i+1).cond != 2)
            cnt++;
    }

    CoverCamera.Hold();

    int[] idxArray = new int[cnt];
    int j = 0;
    for (int i = 0; i < DataHandler.GetDailyQuests().Count; i++)
    {
        nAchivement achi = new nAchivement(DataHandler.GetDailyQuest(i+1), eContentType.DailyQuest);
        if (DataHandler.isClearAchievements(achi, 0) >= 1 && DataHandler.GetDailyQuestPlay(i+1).cond != 2)
        {
            idxArray[j] = DataHandler.GetDailyQuest(i+1).id;
            j++;
        }
    }

    SVQuestRequests = new nIdCnts(idxArray);
    // With no claimable quest, no request is made, so the cover taken above is released here;
    // otherwise the callbacks release it.
    if(j!= 0)
        SvConnectManager.Instance.RequestSvPost(true, 0, UrlApi.GetUrl("quest/dailyall"), typeof(QuestDailyAllReturn), AQuestDailyClearAllSucc, AQuestDailyClearAllFail, SVQuestRequests);
    else
        CoverCamera.Release();
}
public void ClearRepeatQuestAll()
{
    // Sizes the parallel id and count arrays the same way as the daily version, without the cond
    // check.
    int cnt = 0;
    for (int i = 0; i < DataHandler.GetRepeatQuests().Count; i++)
    {
        nAchivement achi = new nAchivement(DataHandler.GetRepeatQuest(i+1), eContentType.RepeatQuest);
        if (DataHandler.isClearAchievements(achi, 0) >= 1)
            cnt++;
    }

    CoverCamera.Hold();

    int[] idxArray = new int[cnt];
    int[] cntArray = new int[cnt];
    int j = 0;
    for (int i = 0; i < DataHandler.GetRepeatQuests().Count; i++)
    {
        nAchivement achi = new nAchivement(DataHandler.GetRepeatQuest(i+1), eContentType.RepeatQuest);
        if (DataHandler.isClearAchievements(achi, 0) >= 1)
        {
            idxArray[j] = DataHandler.GetRepeatQuest(i+1).id;
            // The clear count returned by isClearAchievements is sent as the number of times to
            // claim that quest, matched by index with idxArray.
            cntArray[j] = DataHandler.isClearAchievements(achi, 0);
            j++;
        }
    }

    SVQuestRequests = new nIdCnts(idxArray, cntArray);
    SvConnectManager.Instance.RequestSvPost(true, 0, UrlApi.GetUrl("quest/repeatall"), typeof(QuestRepeatAllReturn), AQuestRepeatClearAllSucc, AQuestRepeatClearAllFail, SVQuestRequests);
}

//---------------------------------------------------------------

private void AQuestDailyClearSucc(object result, object request)
{// 성공!! result를 Json형식의 text를 받았기 때문에 받은 Json형식의 text를 알맞은 class형식으로 만들어준다. (ex. SvLogInReturn)
    // A result of the wrong type becomes a NULL_OR_EMPTY error so the fail handler still releases
    // the cover.
    QuestDailyReturn responseReturn = result as QuestDailyReturn;
    if (responseReturn == null)
    {
        AQuestDailyClearFail(new SvError(eErrorCode.NULL_OR_EMPTY), request);
    }
    else
    {
    DataHandler.SetDailyQuestPlay(responseReturn.playQuestDaily);//dirty event개념으로 dataHandler에 컨테이너인 playQuestDaily에 넣어준다. 
    // A single claim adds one to the daily-clear record, whereas claim-all sets the record from
    // the server list.
    DataHandler.AddRecord(eCondition.DailyQuestClear, 1);

    // Must be read before SetGoods overwrites the local currency: a server diaFree of 150 against
    // a local 100 gives 50 for the popup.
    int beforeDiaFree = responseReturn.playCurrency.diaFree - DataHandler.Goods.diaFree;
    nGoods[] goods = new nGoods[]{new nGoods(){propertyType= 100,propertyId= 3, propertyCount = beforeDiaFree}};//proptery_id=3, count는 구한 변수의 차이로 / 타입 = 재화
    DataHandler.SetGoods(responseReturn.playCurrency, true);

    GameUIMgr.SOpenPopupGoods(goods);

    SingleMgr.CheckSaveData(true);
    refreshQuest();

    CoverCamera.Release();
    }
}
    /// <summary>
    /// All four fail handlers only release the cover, so the window and local data stay as they
    /// were before the request.
    /// </summary>
    private void AQuestDailyClearFail(SvError error, object request)
    {
        CoverCamera.Release();
    }

    private void AQuestDailyClearAllSucc(object result, object request)
    {// 일일퀘스트 다 받기를 했을때.
        QuestDailyAllReturn responseReturn = result as QuestDailyAllReturn;
        if (responseReturn == null)
        {
            AQuestDailyClearAllFail(new SvError(eErrorCode.NULL_OR_EMPTY), request);
            return;
        }

        // Taken before SetGoods for the same reason as in the single claim; the popup shows only
        // the free dia difference.
        int beforeDiaFree = responseReturn.playCurrency.diaFree - DataHandler.Goods.diaFree;// 다이아값 조정

        int cnt = 0;
        // Sets the record to the number of returned entries whose cond is 2: with 6 entries and 4
        // of them at 2, the record becomes 4.
        for(int i = 0; i < responseReturn.playQuestDaily.Length; i++)
        {
            if (responseReturn.playQuestDaily[i].cond == 2)
                cnt++;
        }
        DataHandler.GetDailyRecord().clearDailyQuest = cnt;
        // 서버로부터 받아온 것으로 동기화
        DataHandler.SetGoods(responseReturn.playCurrency, true);
        DataHandler.SetDailyQuestAllPlay(responseReturn.playQuestDaily);


        nGoods[] goods = new nGoods[] { new nGoods() { propertyType = 100, propertyId = 3, propertyCount = beforeDiaFree } };

        GameUIMgr.SOpenPopupGoods(goods);

        SingleMgr.CheckSaveData(true);
        refreshQuest();

        CoverCamera.Release();
    }
    private void AQuestDailyClearAllFail(SvError error, object request)
    {
        CoverCamera.Release();
    }
    private void AQuestRepeatClearSucc(object result, object request)
    {
        QuestRepeatReturn responseReturn = result as QuestRepeatReturn;
        if (responseReturn == null)
        {
            AQuestRepeatClearFail(new SvError(eErrorCode.NULL_OR_EMPTY), request);
        }
        else
        {
        // Same order as the daily claim: take the difference first, then store the server currency
        // and the repeat play state.
        int beforeDiaFree = responseReturn.playCurrency.diaFree - DataHandler.Goods.diaFree;
        
        DataHandler.SetGoods(responseReturn.playCurrency, true);
        DataHandler.SetRepeatQuestPlay(responseReturn.playQuestRepeat);

        nGoods[] goods = new nGoods[] { new nGoods() { propertyType = 100, propertyId = 3, propertyCount = beforeDiaFree } };
        GameUIMgr.SOpenPopupGoods(goods);

        SingleMgr.CheckSaveData(true);
        refreshQuest();

        CoverCamera.Release();
        }
    }
    private void AQuestRepeatClearFail(SvError error, object request)
    {
        CoverCamera.Release();
    }
    private void AQuestRepeatClearAllSucc(object result, object request)
    {
        QuestRepeatAllReturn responseReturn = result as QuestRepeatAllReturn;
        if (responseReturn == null)
        {
            AQuestRepeatClearAllFail(new SvError(eErrorCode.NULL_OR_EMPTY), request);
            return;
        }

        // Stores the server currency and the whole repeat play list, then refreshes so the
        // claim-all button and badges use the new state.
        int beforeDiaFree = responseReturn.playCurrency.diaFree - DataHandler.Goods.diaFree;
        DataHandler.SetGoods(responseReturn.playCurrency, true);
        DataHandler.SetRepeatQuestAllPlay(responseReturn.playQuestRepeat);
        
        nGoods[] goods = new nGoods[] { new nGoods() { propertyType = 100, propertyId = 3, propertyCount = beforeDiaFree } };
        GameUIMgr.SOpenPopupGoods(goods);

        SingleMgr.CheckSaveData(true);
        refreshQuest();

        CoverCamera.Release();
    }
    private void AQuestRepeatClearAllFail(SvError error, object request)
    {
        CoverCamera.Release();
    }
}
