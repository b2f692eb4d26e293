/*
 * Keeps one persistent MonoBehaviour that holds app-wide session state and runs the game clock,
 * autosave, pause handling, login results, popup routing and shutdown. Most state lives in static
 * fields, so it survives the cached instance reference being cleared. The instance itself carries
 * the per-second counters and the pending-save flags. Init and InitializeSDK each run once. After
 * that, Update advances TimeUtils by whole seconds and, while SetPlay(true) is in effect and ads
 * are not pausing play, passes per-second, per-minute and five-minute work to other managers.
 * Saves go through SaveDataToServer, whose success or failure callback clears the in-flight flag
 * and runs any follow-up actions queued by the SaveDataX helpers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

public class SingleMgr : MonoBehaviour
{
    #region Singleton

    /// <summary>
    /// Cached reference, filled lazily by Instance or IsNull. It is static so every static helper
    /// in the class can reach the component.
    /// </summary>
    private static SingleMgr instance;

    public static SingleMgr Instance
    {
        // Looks first for an existing component in the loaded scenes and creates a new GameObject
        // named SingleManager only when none is found. The created object is marked
        // DontDestroyOnLoad, so it and its Update loop persist across scene loads.
        get
        {
            if (instance == null) { instance = FindObjectOfType(typeof(SingleMgr)) as SingleMgr; }

            if (instance == null)
            {
                GameObject singleton = new GameObject("SingleManager");
                instance = singleton.AddComponent<SingleMgr>();
                DontDestroyOnLoad(singleton);
            }

            return instance;
        }
    }

    /// <summary>
    /// Unlike Instance, this searches for an existing component but never creates one, so
    /// CheckSaveData can test for a live manager without spawning it.
    /// </summary>
    public static bool IsNull()
    {
        if (instance == null) { instance = FindObjectOfType(typeof(SingleMgr)) as SingleMgr; }
        return instance == null;
    }

    /// <summary>
    /// Only clears the static reference and does not destroy the GameObject, so a later Instance or
    /// IsNull call can find the same component again through FindObjectOfType.
    /// </summary>
    public static void RemoveInstance()
    {
        if (instance == null) return;
        instance = null;
    }

    #endregion

    #region Require Data
    /// <summary>
    /// The numeric values are explicit. This class assigns only Logout and Login.
    /// </summary>
    public enum eUserState { Logout = 0, Login = 1, Refreshing = 8, Loading = 9 }
    public static eUserState UserState { get; private set; }
    public static string UserID { get; private set; }
    public static string UserToken { get; private set; }

    /// <summary>
    /// ProcessNewDay raises IsNeedAttend, and nothing in this class lowers it. IsNeedSave is raised
    /// by a forced CheckSaveData and cleared only after a successful server save, so a failed save
    /// leaves it set for the next attempt.
    /// </summary>
    public static bool IsNeedAttend { get; private set; }
    public static bool IsNeedSave { get; private set; }
    #endregion

    #region Required Keys
    public const string MDT_ALL = "all";
    public const string MDT_OSType = "android";
    public const string MDT_Noti = "notilive";
    public const string MDK_NotiKey = "show_notibar";
    public const string MDK_NotiValue = "Value";
    public const string MDK_Key = "Key";
    public const string MDK_Value = "Value";
    public const string MDK_Msg = "msg";
    public const string MDK_ReInitNotice = "reinit_notice";
    public const string MDK_ReInitText = "reinit_text";
    public const string MDK_ReInitImg = "reinit_img";

    public const string MDK_Exit = "exit";
    public const string MDK_Kill = "kill";

    public const int I_Server = 3;

    /// <summary>
    /// B_INIT and B_INIT_SDK make Init and InitializeSDK run once each. B_PLAY gates the per-second
    /// work, autosave and popup routing. B_DataSaving marks a server save in flight and blocks a
    /// second one until a callback clears it.
    /// </summary>
    private static bool B_INIT = false;
    private static bool B_INIT_SDK = false;
    private static bool B_PLAY = false;
    private static bool B_PAUSE = false;
    /// <summary>
    /// Raised by ProcessNewDay and cleared by ResetAll.
    /// </summary>
    public static bool B_NewDay { get; private set; } = false;
    public static bool B_Attending { get; private set; } = false;
    private static bool B_DataSaving = false;
    private static bool B_CheckTime = false;

    public static int I_OfflineTime = 0;
    public static bool B_CCheck = false;
    public static bool B_AttendShow = false;
    #endregion

    #region Push Key
    private static string strPushToken = "null"; // Notification CallBack Token
    #endregion

    #region Login
    /// <summary>
    /// Auth types and login results share one enum, so several names carry the same value.
    /// LOGIN_SUCC equals AUTH_GUEST (1), LOGIN_CANCEL equals AUTH_APPLE (3), LOGIN_CANCEL_A equals
    /// AUTH_GOOGLE (2), LOGIN_CANCEL_USER equals AUTH_NONE (0), and LOGIN_FAIL_PRE equals AuthEmpty
    /// (-1). AuthResult depends on these shared values when it switches on a result.
    /// </summary>
    public enum eLoginType
    {
        AuthEmpty = -1,
        AUTH_NONE = 0,
        AUTH_GUEST = 1,
        AUTH_GOOGLE = 2,
        AUTH_APPLE = 3,
        AUTH_FACEBOOK = 4,
        AUTH_TWITTER = 5,

        // Result
        LOGIN_SUCC = 1,
        LOGIN_CANCEL = 3,
        LOGIN_CANCEL_A = 2,
        LOGIN_CANCEL_USER = 0,
        LOGIN_FAIL_PRE = -1,
        LOGIN_FAIL_A = -2,
        LOGIN_FAIL = -3,
        LOGIN_FAIL_TOKEN_NULL = -4,
        LOGIN_FAIL_TOKEN_ERROR = -5,
        LOGIN_FAIL_TASK_NULL = -6,
        LOGIN_FAIL_TASK_ERROR = -7,
        LOGIN_FAIL_SIGNIN_NULL = -8,
        LOGIN_FAIL_SIGNIN_ERROR = -9,
        LOGIN_NONE = -99
    }

    /// <summary>
    /// Stores the language as an int under the ES3 key language, with -1 meaning unset. On first
    /// run it picks Korean or Japanese if the device uses one of them, otherwise English, and saves
    /// that choice, so later calls ignore changes to the device language. Example: a device set to
    /// French yields English, which is saved as its enum int.
    /// </summary>
    public static SystemLanguage GetSavedLanguage()
    {
        SystemLanguage ilang = (SystemLanguage)ES3.Load<int>("language", -1);

        if ((int)ilang < 0)
        {
            switch (Application.systemLanguage)
            {
                case SystemLanguage.Korean:
                    ilang = SystemLanguage.Korean;
                    break;
                case SystemLanguage.Japanese:
                    ilang = SystemLanguage.Japanese;
                    break;
                default:
                    ilang = SystemLanguage.English;
                    break;
            }
            ES3.Save<int>("language", (int)ilang);
        }

        return ilang;
    }
    /// <summary>
    /// Maps to the two-letter codes passed to LocalizationText. Every language other than Korean
    /// and Japanese falls back to EN.
    /// </summary>
    public static void SetLanguage(SystemLanguage ilang)
    {
        if (SystemLanguage.Korean == ilang) LocalizationText.SetLanguage("KO");
        else if (SystemLanguage.Japanese == ilang) LocalizationText.SetLanguage("JA");
        else LocalizationText.SetLanguage("EN");
    }

    /// <summary>
    /// Runs once until ResetAll clears B_INIT. It fixes the frame rate at 60, keeps the screen
    /// awake, turns off multi-touch and background running, builds the device id and applies the
    /// saved language. It ends in the Login state with the fixed user id editor and a token read
    /// from PlayerPrefs.
    /// </summary>
    public void Init()
    {
        if (B_INIT) return;
        B_INIT = true;

        Application.runInBackground = false; // 백그라운드 실행 false
        Application.targetFrameRate = 60;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        Input.multiTouchEnabled = false;
        
        // DeviceID is the letter E followed by the platform's unique device identifier.
        SvConnectManager.DeviceID = FormatString.CombineAllString('E'.ToString(),  SystemInfo.deviceUniqueIdentifier);

        UserState = eUserState.Logout;

        SetLanguage(GetSavedLanguage());

        UserID = "editor";
        // Trim strips surrounding whitespace from the stored token. The default text is returned
        // when the key is missing.
        UserToken = PlayerPrefs.GetString("editortoken", "input your token here").Trim();

        UserState = eUserState.Login;
    }

    /// <summary>
    /// Clears session and flow flags so Init can run again. B_INIT_SDK, B_DataSaving, IsNeedSave,
    /// IsNeedAttend, the instance counters and the pending-save flags are left untouched.
    /// </summary>
    public void ResetAll()
    {
        UserID = null;
        UserToken = null;
        UserState = eUserState.Logout;

        B_PAUSE = false;
        B_PLAY = false;

        B_INIT = false;

        B_NewDay = false;
        B_Attending = false;
        B_CheckTime = false;
        B_AttendShow = false;
    }
    #endregion

    #region Initalize
    /// <summary>
    /// Guarded by B_INIT_SDK. FinalizeSDK only clears that flag, which lets this method run again.
    /// InitFirebase schedules OnInitFirebaseSucc, which leads on to the login UI.
    /// </summary>
    public void InitializeSDK()
    {
        if (B_INIT_SDK) return;
        B_INIT_SDK = true;

        Debug.Log("Initialize SDK");

        InitFirebase(); // Firebase
        AdsMgr.SInit(); //Ads
        IapMgr.SInit(); //IAP
    }

    public void FinalizeSDK()
    {
        if (!B_INIT_SDK) return;
        B_INIT_SDK = false;
    }

    /// <summary>
    /// The argument is inverted into bNotAdsPause. Passing true stops the per-second game updates,
    /// the minute work, autosave and the idle sleep timer in Update until false is passed.
    /// </summary>
    public void SetAdsPause(bool badspause)
    {
        bNotAdsPause = !badspause;
    }

    /// <summary>
    /// Called through Invoke 0.2 seconds after a resume. Zeroing fTick drops the fraction of a
    /// second left from before the pause, and clearing bPause lets Update run again. Sound settings
    /// are reloaded unless sleep mode is on.
    /// </summary>
    public void PauseOff()
    {
        fTick = 0;
        bPause = false;

        if (!SleepModeMgr.GetIsSleep()) SettingMgr.SLoadSettingSound();
    }

    /// <summary>
    /// On pause, any pending PauseOff from an earlier resume is cancelled so it cannot clear bPause
    /// while the app is away. Then bPause halts Update and the BGM is paused, even before play has
    /// started. Only when B_PLAY is set does it also send the end notification and save the device
    /// time.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            CancelInvoke("PauseOff");

            // 초기화 전 일시 정지 시
            bPause = true;
            SoundMgr.SPauseBgm();

            if (!B_PLAY) return;

            // Update Stop
            GameUIMgr.SPrintTestLog("PAUSE");
            SoundMgr.PrintBgmLog();

            NotifyMgr.SSendEndNoti();

            TimeUtils.SaveDeviceTime();
        }
        else
        {
            // On resume the BGM comes back at once, but Update stays halted until PauseOff runs
            // 0.2 seconds later.
            SoundMgr.SResumeBgm();

            if (!B_PLAY) return;

            GameUIMgr.SPrintTestLog("REPLAY");
            SoundMgr.PrintBgmLog();

            // B_CheckTime is true only while the notification cancel, clock recalculation and
            // hot-time check below run.
            B_CheckTime = true;

            NotifyMgr.SCancelAllNotification();
            TimeUtils.ReCalcNow();
            EventMgr.CheckHotTimeOnOff();

            B_CheckTime = false;

            Invoke("PauseOff", 0.2f);
        }
    }
    #endregion

    #region Device Version

    public static void ChangeAlartTrue()
    {
        if (!instance.isUpdateAlart)
        {
            instance.isUpdateAlart = true;
        }
    }

    public static void ChangeAlartFalse()
    {
        if (instance.isUpdateAlart)
        {
            instance.isUpdateAlart = false;
        }
    }

    #endregion
    #region App Event

    /// <summary>
    /// bPause halts Update entirely, and bNotAdsPause is false while ads pause play. The bWait and
    /// quest flags queue follow-up actions for the next save callback. The SaveDataX helpers set
    /// them, and whichever callback runs first clears them.
    /// </summary>
    bool bPause = false;
    bool bNotAdsPause = true;

    bool bWaitBagConsume = false;
    bool bWaitPointEnhanceConsume = false;
    bool bWaitTradeConsume = false;
    bool bWaitRaiseConsume = false;
    bool bWaitRouletteConsume = false;
    bool bWaitSetting = false;
    bool bMission = false;
    bool bDailyQuest = false;
    bool bRepeatQuest = false;
    bool bGrowQuest = false;
    bool bWaitFinish = false;

    /// <summary>
    /// Seconds counted toward the five-minute autosave, the one-minute work and the 300-second idle
    /// sleep. iTimeSave is cleared only in SaveDataToServer. iTouchCount is cleared by a tap, by
    /// sleep mode or by ResetCount.
    /// </summary>
    int iTimeSave = 0;
    int iMinCount = 0;
    int iTouchCount = 0;

    float fTick = 0;

    /// <summary>
    /// Chooses which timer triggers TryUpdateCheck: every minute while true, and alongside each
    /// autosave check while false.
    /// </summary>
    bool isUpdateAlart = false;

    /// <summary>
    /// The quest ids and count are kept for the quest-clear calls in ASaveDataSucc. A later
    /// SaveDataXQuest call made before the callback overwrites them.
    /// </summary>
    int dQuestId = 0;
    int rQuestId = 0;
    int rQuestCount = 0;
    int gQuestId = 0;

    /// <summary>
    /// Accumulates unscaled time, so changes to Time.timeScale do not slow the game clock. Whole
    /// seconds are taken out of fTick and passed to TimeUtils and the counters. Example: a frame
    /// that brings fTick to 2.3 gives i = 2, leaves 0.3, adds two seconds through AddNowSec and
    /// raises iMinCount and iTimeSave by 2. A value of 1.4 takes the single-second branch and
    /// leaves 0.4.
    /// </summary>
    void Update()
    {
        if (bPause) return;

        fTick += Time.unscaledDeltaTime;
        if (1 <= fTick)
        {
            int i = (int)fTick;

            if (1 < i)
            {
                fTick -= i;
                TimeUtils.AddNowSec(i);
                iMinCount += i;
                iTimeSave += i;
            }
            else
            {
                fTick -= 1;
                TimeUtils.AddNowSec1();
                ++iMinCount;
                ++iTimeSave;
            }

            // Per-second game systems advance only while playing and not paused by ads. The idle
            // counter grows only while sleep mode is off and is reset while it is on.
            if (bNotAdsPause && B_PLAY)
            {
                // 광고 보너스
                AdBuffMgr.SUpdateOneSec();

                // 일괄 할인
                ShopMgr.SUpdateOneSec();

                //패스타임
                PassMgr.SUpdateOneSec();

                BattleMgr.UpdateDpsOneSec();

                if (!SleepModeMgr.GetIsSleep()) ++iTouchCount;
                else iTouchCount = 0;
            }

            // iMinCount is set to 0 rather than reduced by 60, so seconds past 60 from a long
            // frame are dropped. The update check here runs whether or not B_PLAY is set.
            if (60 <= iMinCount)
            {
                iMinCount = 0;

                if (bNotAdsPause && B_PLAY)
                {
                    // 미션
                    DataHandler.AddRecord(TorbeLor.eCondition.PlayTimeM, 1);

                    //우편
                    BagMgr.SSetBadge();
                    PassMgr.SSetBadge(true);
                    EventMgr.CheckHotTimeOnOff();
                }

                if (isUpdateAlart)
                {
                    TryUpdateCheck();
                }
            }

            // 저장
            if (bNotAdsPause && B_PLAY && 300 <= iTimeSave)
            {
                // Each second at or past 300 re-enters this block, because iTimeSave returns to 0
                // only when SaveDataToServer actually starts a request. If CheckSaveData defers
                // because another save is running, the achievement and badge checks repeat every
                // second until a request starts.
                CheckSaveData(true);
                DataHandler.CheckAllAchivement();
                ProfileMgr.SSetBadge();

                if (!isUpdateAlart)
                {
                    TryUpdateCheck();
                }
            }

            // 절전모드
            if (bNotAdsPause && B_PLAY && 300 <= iTouchCount && !SleepModeMgr.GetIsSleep() && SleepModeMgr.SGetAutoSleep())
            {
                // Auto sleep triggers after 300 counted seconds without a tap while playing, if
                // auto sleep is enabled and sleep mode is not already on.
                SleepModeMgr.SOnSleep();
            }
        }

        // Any primary mouse or touch press restarts the idle count, but only while the per-second
        // updates are running.
        if (bNotAdsPause && B_PLAY && Input.GetMouseButtonDown(0))
        {
            iTouchCount = 0;
        }
    }
    #endregion

    #region Sv Request
    /// <summary>
    /// Requests game/info and expects a dGame, which is handled by the two callbacks below.
    /// </summary>
    void TryUpdateCheck()
    {
        SvConnectManager.Instance.RequestSvGet(true, 2, ZenlaVia.UrlApi.GetUrl("game/info"),
            typeof(TorbeLor.dGame), AUpdateCheckSucc, AUpdateCheckFail, false);
    }

    private void AUpdateCheckFail(ZenlaVia.SvError error)
    {
    }

    /// <summary>
    /// A null or wrong-typed result is routed to the failure handler. Otherwise the notice flag,
    /// start time and message are passed to DataHandler, and then isUpdateNotice is called.
    /// </summary>
    private void AUpdateCheckSucc(object result)
    {
        TorbeLor.dGame iNotice = result as TorbeLor.dGame;

        if (iNotice == null)
        {
            AUpdateCheckFail(new ZenlaVia.SvError(ZenlaVia.eErrorCode.NULL_OR_EMPTY));
            return;
        }

        // 점검, 긴급공지
        DataHandler.SetUpdateNoticeInfo(iNotice.isNotice, iNotice.updateStartAt, iNotice.updateMsg);
        DataHandler.isUpdateNotice();
    }
    #endregion

    #region NewDay
    /// <summary>
    /// Marks a new day and resets the pass, shop, quests, attendance and hot-time timers. The pass
    /// manager is reset only when DataHandler.ResetPass returns true.
    /// </summary>
    public static void ProcessNewDay()
    {
        B_NewDay = true;
        IsNeedAttend = true;

        if (DataHandler.ResetPass()) PassMgr.SResetPass();
        DataHandler.ResetShop(); ShopMgr.SResetShop();
        QuestMgr.SRefreshQuest();
        AttendMgr.AttendReckeck();
        EventMgr.HotTimeTimerSet();
    }

    /// <summary>
    /// B_PLAY switches popup routing to the in-game UI and turns on the per-second work in Update.
    /// Entering play also cancels all scheduled notifications.
    /// </summary>
    public static void SetPlay(bool bplay)
    {
        B_PLAY = bplay;
        if (bplay) NotifyMgr.SCancelAllNotification();
    }
    #endregion

    #region Save DataControl

    /// <summary>
    /// bforce raises IsNeedSave. Without it, the call only retries an earlier unfinished save. The
    /// save is skipped, leaving IsNeedSave set, when no manager exists, when a save from this class
    /// is in flight, or when SvConnectManager reports saves under way.
    /// </summary>
    public static void CheckSaveData(bool bforce)
    {
        if (bforce) IsNeedSave = true;

        if (IsNeedSave)
        {
            if (IsNull() || B_DataSaving) return;
            if (0 < SvConnectManager.DataSavingCount) // 요청에 의한 저장 중이라면
            {
                IsNeedSave = true;
            }
            else Instance.SaveDataToServer();
        }    
    }

    /// <summary>
    /// Single entry point for server saves, with B_DataSaving blocking overlap. A caller that set a
    /// bWait or quest flag while a save was running still has it read when that running request's
    /// callback completes. Resetting iTimeSave restarts the five-minute autosave window. Local data
    /// is saved first, and then a snapshot of currency, play data, boxes, user info, records and
    /// event states is posted to user/save.
    /// </summary>
    void SaveDataToServer()
    {
        if (B_DataSaving || SvConnectManager.IsNull()) return;
        B_DataSaving = true;
        iTimeSave = 0; // 저장 시간 초기화

        DataHandler.OnSaveDataServer(); // 저장 시간 기록
        DataHandler.SaveData();

        TorbeLor.nSaveData saveData = new TorbeLor.nSaveData();

        saveData.playCurrency = DataHandler.Goods;
        saveData.playUser = DataHandler.PlayData;
        saveData.playBox = DataHandler.GetBoxPlayDatas();
        saveData.playUserInfo = TorbeLor.nUserInfo.GetMyInfo();
        saveData.playRecordDaily = DataHandler.GetDailyRecord();
        saveData.playRecordTotal = DataHandler.GetTotalRecord();
        saveData.playEventRoulette = DataHandler.GetPlayEventRoulette();
        saveData.playEventRaise = DataHandler.GetPlayEventRaise();
        saveData.playEventTrade = DataHandler.GetPlayEventTrade();
        saveData.playRecordDaily = DataHandler.GetDailyRecord();
        saveData.playRecordTotal = DataHandler.GetTotalRecord();

        SvConnectManager.Instance.RequestSvPost(true, 0, ZenlaVia.UrlApi.GetUrl("user/save"), typeof(TorbeLor.nSaveReturn), ASaveDataSucc, ASaveDataFail, saveData);
    }

    /// <summary>
    /// Clears the in-flight flag but leaves IsNeedSave set, so the next CheckSaveData retries. The
    /// bag and point-enhance follow-ups still run, and settings receive SSaveFail. The remaining
    /// flags are dropped without their actions, so the missions and quests waiting on this save are
    /// not cleared.
    /// </summary>
    private void ASaveDataFail(ZenlaVia.SvError error, object request)
    {
        B_DataSaving = false;

        if (bWaitBagConsume) { bWaitBagConsume = false; BagMgr.SUseConsumeSv(); }
        if (bWaitPointEnhanceConsume) { bWaitPointEnhanceConsume = false; EnhanceMgr.SAPointEnhance(); }
        if (bWaitTradeConsume) { bWaitTradeConsume = false; }
        if (bWaitRaiseConsume) { bWaitRaiseConsume = false; }
        if (bWaitSetting) { bWaitSetting = false; SettingMgr.SSaveFail(); }
        if (bWaitFinish) { bWaitFinish = false; }

        if (bMission) { bMission = false; }
        if (bDailyQuest) { bDailyQuest = false; }
        if (bRepeatQuest) { bRepeatQuest = false; }
        if (bGrowQuest) { bGrowQuest = false; }
    }

    /// <summary>
    /// A null or wrong-typed result is handled as a failure. On success, the mail count is applied,
    /// both save flags are cleared, and each queued action runs once using the ids stored when it
    /// was queued.
    /// </summary>
    private void ASaveDataSucc(object result, object request)
    {
        TorbeLor.nSaveReturn sr = result as TorbeLor.nSaveReturn;

        if (sr == null)
        {
            ASaveDataFail(new ZenlaVia.SvError(ZenlaVia.eErrorCode.NULL_OR_EMPTY), request);
            return;
        }

        // 메일갯수 적용
        DataHandler.SetMailCount(sr.mailCount);

        B_DataSaving = false;
        IsNeedSave = false;

        if (bWaitBagConsume) { bWaitBagConsume = false; BagMgr.SUseConsumeSv(); }
        if (bWaitPointEnhanceConsume) { bWaitPointEnhanceConsume = false; EnhanceMgr.SAPointEnhance(); }
        if (bWaitTradeConsume) { bWaitTradeConsume = false; EventMgr.SSVTradeTry(); }
        if (bWaitRaiseConsume) { bWaitRaiseConsume = false; }
        if (bWaitSetting) { bWaitSetting = false; SettingMgr.SSaveSucc(); }
        if (bWaitFinish) { bWaitFinish = false;  }

        // 미션, 퀘스트
        if (bMission) { bMission = false; MissionMgr.SClearMission(); }
        if (bDailyQuest) { bDailyQuest = false; QuestMgr.SClearDailyQuest(dQuestId); }
        if (bRepeatQuest) { bRepeatQuest = false; QuestMgr.SClearRepeatQuest(rQuestId, rQuestCount); }
        if (bGrowQuest) { bGrowQuest = false; EventMgr.SClearGrowMissionQuest(gQuestId); }
    }

    /// <summary>
    /// Each SaveDataX helper sets its flag before requesting a save. The flag is therefore in place
    /// when a callback runs, even if this request is refused because another save is in flight.
    /// </summary>
    public static void SaveDataBagConsume()
    {
        Instance.bWaitBagConsume = true;
        Instance.SaveDataToServer();
    }

    public static void SaveDataPointEnhanceConsume()
    {
        Instance.bWaitPointEnhanceConsume = true;
        Instance.SaveDataToServer();
    }

    public static void SaveDataEventTradeConsume()
    {
        Instance.bWaitTradeConsume = true;
        Instance.SaveDataToServer();
    }

    public static void SaveDataEventRaiseConsume()
    {
        Instance.bWaitRaiseConsume = true;
        Instance.SaveDataToServer();
    }

    public static void SaveDataEventRouletteConsume()
    {
        Instance.bWaitRouletteConsume = true;
        Instance.SaveDataToServer();
    }

    public static void SaveDataSetting()
    {
        Instance.bWaitSetting = true;
        Instance.SaveDataToServer();
    }

    public static void SaveDataMission()
    {
        Instance.bMission = true;
        Instance.SaveDataToServer();
    }

    /// <summary>
    /// Instance is read first and creates the manager if needed, so the writes through the cached
    /// field that follow have an object.
    /// </summary>
    public static void SaveDataDQuest(int id)
    {
        Instance.bDailyQuest = true;
        instance.dQuestId = id;
        Instance.SaveDataToServer();
    }

    public static void SaveDataRQuest(int id, int cnt)
    {
        Instance.bRepeatQuest = true;
        instance.rQuestId = id;
        instance.rQuestCount = cnt;
        Instance.SaveDataToServer();
    }

    public static void SaveDataGQuest(int id)
    {
        Instance.bGrowQuest = true;
        instance.gQuestId = id;
        Instance.SaveDataToServer();
    }
    #endregion

    #region Event Process

    /// <summary>
    /// Routes an event's move target to the manager that owns that screen. Values not listed do
    /// nothing. Enhance, summon, bag, skill, pet, dungeon, profile, attendance and setting targets
    /// pass the value on, while the treasure and ad-buff targets call their managers without it.
    /// </summary>
    public static void MoveContent(TorbeLor.eEventMoveType content)
    {
        switch (content)
        {
            case TorbeLor.eEventMoveType.EnhnaceGold:
            case TorbeLor.eEventMoveType.EnhancePoint:
            case TorbeLor.eEventMoveType.EnhanceAwakne:
                {
                    EnhanceMgr.SMoveEnhance(content);
                }
                break;

            case TorbeLor.eEventMoveType.SummonWeapon:
            case TorbeLor.eEventMoveType.SummonArmor:
            case TorbeLor.eEventMoveType.SummonAcc:
            case TorbeLor.eEventMoveType.SummonTreasure:
                {
                    GachaMgr.SMoveGacha(content);
                }
                break;

            case TorbeLor.eEventMoveType.BagWeapon:
            case TorbeLor.eEventMoveType.BagArmorCape:
            case TorbeLor.eEventMoveType.BagArmorHat:
            case TorbeLor.eEventMoveType.BagArmorShoes:
            case TorbeLor.eEventMoveType.BagAccEar:
            case TorbeLor.eEventMoveType.BagAccNeck:
            case TorbeLor.eEventMoveType.BagAccRing:
            case TorbeLor.eEventMoveType.BagConsume:
                {
                    BagMgr.SMoveBag(content);
                }
                break;

            case TorbeLor.eEventMoveType.BagTreasure:
            case TorbeLor.eEventMoveType.BagTreasureR:
                {
                    TreasureMgr.SopenTreasure();
                }
                break;

            case TorbeLor.eEventMoveType.skillActive:
            case TorbeLor.eEventMoveType.skillPassive:
                {
                    SkillMgr.SMoveSkill(content);
                }
                break;

            case TorbeLor.eEventMoveType.pet:
            case TorbeLor.eEventMoveType.petSprit:
                {
                    PetMgr.SMovePet(content);
                }
                break;

            case TorbeLor.eEventMoveType.DgGold:
            case TorbeLor.eEventMoveType.DgStone:
            case TorbeLor.eEventMoveType.DgAwaken:
            case TorbeLor.eEventMoveType.DgPet:
                {
                    DungeonMgr.SMoveDungeon(content);
                }
                break;

            case TorbeLor.eEventMoveType.ProfileIcon:
            case TorbeLor.eEventMoveType.ProfileTitleBattle:
            case TorbeLor.eEventMoveType.ProfileTitleEquip:
            case TorbeLor.eEventMoveType.ProfileTitleSummon:
            case TorbeLor.eEventMoveType.ProfileTitleDungeon:
            case TorbeLor.eEventMoveType.ProfileTitleEtc:
                {
                    ProfileMgr.SMoveProfile(content);
                }
                break;

            case TorbeLor.eEventMoveType.AdBuff:
                {
                    AdBuffMgr.SMoveAdbuff();
                }
                break;

            case TorbeLor.eEventMoveType.Attend:
                {
                    AttendMgr.SMoveAttend(content);
                }
                break;

            case TorbeLor.eEventMoveType.SettingSys:
            case TorbeLor.eEventMoveType.SettingId:
                {
                    SettingMgr.SMoveSetting(content);
                }
                break;
        }
    }

    #endregion

    #region Login Data

    public void LoginRefresh()
    {
    }

    public void LogoutAuto()
    {
    }
    #endregion

    #region Auth Action
    /// <summary>
    /// Schedules OnInitFirebaseSucc one second later through Invoke, which finds the method by this
    /// exact name string.
    /// </summary>
    void InitFirebase()
    {
        Invoke("OnInitFirebaseSucc", 1);
    }

    /// <summary>
    /// Shows a one-button popup whose button ends play through GameFinishOnly.
    /// </summary>
    public void OnInitFirebaseFail()
    {
        OpenPopup1Button(LocalizationText.GetText("exc_vergoogleplay"), GameFinishOnly);
    }

    public void OnInitFirebaseSucc()
    {
        CheckLoginUser();
    }

    /// <summary>
    /// Hands control to the main screen's login UI with the argument 0.
    /// </summary>
    static void CheckLoginUser()
    {
        MainMgr.SSetLoginUi(0);
    }

    /// <summary>
    /// Switches on loginres, whose values overlap between auth and result names. A guest result (1,
    /// also LOGIN_SUCC) stores the id and token, marks the user logged in, saves logintype under
    /// the ES3 key login and returns. Every other value logs, shows a popup except for 0, and then
    /// reaches MainMgr.SLoginFail. Example: a LOGIN_CANCEL result of 3 lands in the AUTH_APPLE case
    /// and shows error_login_cancel.
    /// </summary>
    public static void AuthResult(eLoginType logintype, eLoginType loginres, string strresult, string strid)
    {
        Debug.Log("SingleMgr - AuthResult " + logintype + " / " + loginres);

        switch (loginres)
        {
            case eLoginType.AUTH_GUEST:
                UserID = strid;
                UserToken = strresult;
                UserState = eUserState.Login;
                ES3.Save<int>("login", (int)logintype);
                MainMgr.SPlatformLoginSucc();
                return;

            case eLoginType.AUTH_APPLE:
                OpenPopup1Button(LocalizationText.GetText("error_login_cancel"), null, null, null, true, 0);
                Debug.LogWarning("LOGIN_CANCEL");
                break;

            case eLoginType.AUTH_GOOGLE:
                OpenPopup1Button(LocalizationText.GetText("error_login_cancel_a"), null, null, null, true, 0);
                Debug.LogWarning("LOGIN_CANCEL_A");
                break;

            case eLoginType.AUTH_NONE:
                Debug.LogWarning("LOGIN_CANCEL_USER");
                break;

            case eLoginType.AuthEmpty:
                OpenPopup1Button(FormatString.StringFormat(LocalizationText.GetText("error_login_fail_pre"), strresult), null, null, null, true, 0);
                Debug.Log("LOGIN_FAIL_PRE: " + strresult + " ::: " + strid);
                break;

            case eLoginType.LOGIN_FAIL_A:
                OpenPopup1Button(FormatString.StringFormat(LocalizationText.GetText("error_login_fail_a"), strresult), null, null, null, true, 0);
                Debug.Log("LOGIN_FAIL_A: " + strresult + " ::: " + strid);
                break;

            case eLoginType.LOGIN_FAIL:
                OpenPopup1Button(FormatString.StringFormat(LocalizationText.GetText("error_login_fail"), strresult), null, null, null, true, 0);
                Debug.Log("LOGIN_FAIL: " + strresult + " ::: " + strid);
                break;

            case eLoginType.LOGIN_FAIL_TOKEN_NULL:
                OpenPopup1Button(LocalizationText.GetText("error_login_token_null"), null, null, null, true, 0);
                Debug.LogWarning("LOGIN_FAIL_TOKEN_NULL");
                break;

            case eLoginType.LOGIN_FAIL_TOKEN_ERROR:
                OpenPopup1Button(FormatString.StringFormat(LocalizationText.GetText("error_login_token_error"), strresult), null, null, null, true, 0);
                Debug.Log("LOGIN_FAIL_TOKEN_ERROR: " + strresult + " ::: " + strid);
                break;

            case eLoginType.LOGIN_FAIL_TASK_NULL:
                OpenPopup1Button(LocalizationText.GetText("error_login_task_null"), null, null, null, true, 0);
                Debug.LogWarning("LOGIN_FAIL_TASK_NULL");
                break;

            case eLoginType.LOGIN_FAIL_TASK_ERROR:
                OpenPopup1Button(FormatString.StringFormat(LocalizationText.GetText("error_login_task_error"), strresult), null, null, null, true, 0);
                Debug.Log("LOGIN_FAIL_TASK_ERROR: " + strresult + " ::: " + strid);
                break;

            case eLoginType.LOGIN_FAIL_SIGNIN_NULL:
                OpenPopup1Button(LocalizationText.GetText("error_login_signin_null"), null, null, null, true, 0);
                Debug.LogWarning("LOGIN_FAIL_SIGNIN_NULL");
                break;

            case eLoginType.LOGIN_FAIL_SIGNIN_ERROR:
                OpenPopup1Button(FormatString.StringFormat(LocalizationText.GetText("error_login_signin_error"), strresult), null, null, null, true, 0);
                Debug.Log("LOGIN_FAIL_SIGNIN_ERROR: " + strresult + " ::: " + strid);
                break;

            default:
                OpenPopup1Button(FormatString.StringFormat(LocalizationText.GetText("error_login_default"), strresult), null, null, null, true, 0);
                Debug.Log("LOGIN_FAIL_DEFAULT: " + strresult + " ::: " + strid);
                break;
        }

        MainMgr.SLoginFail();
    }

    /// <summary>
    /// Reports a guest login using the PlayerPrefs token and the fixed id editor, so it follows the
    /// same success path as a guest result.
    /// </summary>
    public static void AuthAnonymous()
    {
        AuthResult(eLoginType.AUTH_GUEST, eLoginType.AUTH_GUEST, PlayerPrefs.GetString("editortoken", "input your token here").Trim(), "editor");
    }
    #endregion

    #region Push Local

    public void AddLocalPush()
    {
    }

    public void RemoveLocalPush()
    {
    }
    #endregion

    #region Open Popup

    /// <summary>
    /// Shows the popup in the in-game UI while playing, otherwise on the main screen if it is
    /// active. In any other state nothing is shown and actionyes never runs. The three popup
    /// helpers below follow the same routing.
    /// </summary>
    public static void OpenPopupCheckNet(string strmsg, System.Action actionyes = null, string strtitle = null, string stryes = null, bool bclose = true, float ftime = 0)
    {
        if (B_PLAY)
        {
            GameUIMgr.SOpenPopupCheckNet(strmsg, actionyes, strtitle, stryes, bclose, ftime);
        }
        else if (MainMgr.IsMain())
        {
            MainMgr.SOpenPopupCheckNet(strmsg, actionyes, strtitle, stryes, bclose, ftime);
        }
    }

    public static void OpenPopup1Button(string strmsg, System.Action actionyes = null, string strtitle = null, string stryes = null, bool bclose = true, float ftime = 0)
    {
        if (B_PLAY)
        {
            GameUIMgr.SOpenPopup1Button(strmsg, actionyes, strtitle, stryes, bclose, ftime);
        }
        else if (MainMgr.IsMain())
        {
            MainMgr.SOpenPopup1Button(strmsg, actionyes, strtitle, stryes, bclose, ftime);
        }
    }

    public static void OpenPopup2Button(string strmsg, System.Action actionyes = null, System.Action actionno = null, string strtitle = null, string stryes = null, string strno = null)
    {
        if (B_PLAY)
        {
            GameUIMgr.SOpenPopup2Button(strmsg, actionyes, actionno, strtitle, stryes, strno);
        }
        else if (MainMgr.IsMain())
        {
            MainMgr.SOpenPopup2Button(strmsg, actionyes, actionno, strtitle, stryes, strno);
        }
    }

    /// <summary>
    /// itype is passed only to the in-game toast. The main screen's toast takes just the message
    /// and the time.
    /// </summary>
    public static void OpenToast(string strmsg, float ftime = 2, int itype = 1)
    {
        if (B_PLAY)
        {
            GameUIMgr.SOpenToast(strmsg, ftime, itype);
        }
        else if (MainMgr.IsMain())
        {
            MainMgr.SOpenToast(strmsg, ftime);
        }
    }
    #endregion

    #region GameFinish

    /// <summary>
    /// Covers the screen, pauses battle, sets the saved play date to one day before TimeUtils.Now,
    /// and then leaves play mode through the editor's Edit/Play menu item.
    /// </summary>
    public static void GameFinishDate()
    {
        CoverCamera.Hold();

        CreatureBase.SetBattlePause(true);
        DataHandler.PlayData.SaveDate(TimeUtils.Now().AddDays(-1));
        UnityEditor.EditorApplication.ExecuteMenuItem("Edit/Play");
    }

    /// <summary>
    /// Covers the screen and leaves play mode without saving.
    /// </summary>
    public static void GameFinishOnly()
    {
        CoverCamera.Hold();
        UnityEditor.EditorApplication.ExecuteMenuItem("Edit/Play");
    }

    /// <summary>
    /// The coroutine starts only while playing. Outside play the screen is covered but play mode is
    /// not left.
    /// </summary>
    public static void GameFinish()
    {
        CoverCamera.Hold();
        if (B_PLAY) instance.StartCoroutine("GameFinishProcess");
    }

    /// <summary>
    /// Waits three frames after the end notification and three more after the local save, so each
    /// step gets full frames before play mode is left.
    /// </summary>
    IEnumerator GameFinishProcess() // 유니티 에디터용
    {
        if (B_PLAY)
        {
            NotifyMgr.SSendEndNoti();
        }

        yield return null;
        yield return null;
        yield return null;

        DataHandler.SaveData();

        yield return null;
        yield return null;
        yield return null;

        UnityEditor.EditorApplication.ExecuteMenuItem("Edit/Play");
    }

    public static void GameFinishSvSave()
    {
        CoverCamera.Hold();
        if (B_PLAY) instance.StartCoroutine("GameFinishSvSaveProcess");
    }

    /// <summary>
    /// Like GameFinishProcess, but it also saves to the server. Either save callback clears
    /// bWaitFinish, so the loop, which polls every half second, ends on success or failure. The
    /// 99-second toast stays up in the meantime.
    /// </summary>
    IEnumerator GameFinishSvSaveProcess()
    {
        GameUIMgr.SOpenToast(LocalizationText.GetText("msg_exitsave"), 99);

        if (B_PLAY)
        {
            NotifyMgr.SSendEndNoti();
        }

        yield return null;
        yield return null;
        yield return null;

        DataHandler.SaveData();

        yield return null;
        yield return null;
        yield return null;

        bWaitFinish = true;
        Instance.SaveDataToServer();

        while (bWaitFinish)
        {
            yield return YieldInstructionCache.WaitForSeconds(0.5f);
        }

        UnityEditor.EditorApplication.ExecuteMenuItem("Edit/Play");
    }

    /// <summary>
    /// Covers the screen and opens the address stored under the localization key update_google.
    /// </summary>
    public static void GameUpdate()
    {
        CoverCamera.Hold();
        Application.OpenURL(LocalizationText.GetText("update_google"));
    }
    #endregion

    /// <summary>
    /// Restarts the idle sleep countdown. It reads the cached field directly, so the manager must
    /// already exist.
    /// </summary>
    public static void ResetCount()
    {
        instance.iTouchCount = 0;
    }
}
