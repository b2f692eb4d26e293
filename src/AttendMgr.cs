/*
 * Drives three daily attendance reward boards: a fourteen-slot repeating board, a ten-slot event
 * board and a seven-slot event board. Each Open method binds the slot components once, localizes
 * labels when needed, and on its first call since AttendReckeck posts a request to "attend/info".
 * The success callback then fills and shows the board named by the stored attendType, while later
 * opens just show that board again. Static entry points all work through the instance held in
 * curMgr, and the iLoading counter makes open and close calls return early before Start or while
 * another call is running. A second request path only reads attendance state to drive an event
 * badge.
 */
using UnityEngine;
using TMPro;
using IntegralVersionAData;
using IVServerEventFormat;
using UnityEngine.UI;
using ZenlaVia;

public class AttendMgr : MonoBehaviour
{
    public enum AttendType : int { AttendTen, AttendRepeat, AttendSeven }
    /// <summary>
    /// Set in Awake. Every static method dereferences it, so calling them before an instance has
    /// awoken throws.
    /// </summary>
    private static AttendMgr curMgr = null;

    #region AttendReCheckDll
    /// <summary>
    /// Clearing the three flags makes the next open of each board fetch from the server again
    /// instead of reshowing the slots from the last fetch.
    /// </summary>
    public static void AttendReckeck()
    {
        curMgr.iAttendRepeatOpen = false;
        curMgr.iAttendTenOpen = false;
        curMgr.iAttendSevenOpen = false;
    }
    #endregion

    public static AttendType GetAttendType()
    {
        return curMgr.attendType;
    }

    /// <summary>
    /// Starts at 1, so every open is ignored until Start lowers it to 0. Each open or close raises
    /// it for its duration and lowers it at the end, so a call made while it is above zero returns
    /// at once.
    /// </summary>
    int iLoading = 1;
    /// <summary>
    /// True until a full Localize(false) pass runs. SReLocalize sets it back, so the next open
    /// refreshes every label and day number.
    /// </summary>
    private bool bReLocalize = true;
    private bool bInitNeed = true;
    /// <summary>
    /// Cleared by the first open of any board. CloseMenu only acts after that.
    /// </summary>
    private bool bInitNeedRepeat = true;
    /// <summary>
    /// Whether each board has already fetched its data. False means the next open of that board
    /// sends a server request.
    /// </summary>
    private bool iAttendRepeatOpen = false;
    private bool iAttendTenOpen = false;
    private bool iAttendSevenOpen = false;

    /// <summary>
    /// Request objects for the board-fetch path and the badge-check path. Each lives only while its
    /// request is in flight and is nulled by its callbacks.
    /// </summary>
    private TorbeLor.AttendTypeRequest SVAttendKind = null;
    private TorbeLor.AttendTypeRequest Badge = null;
    [SerializeField] private Canvas canvasAttendRepeatUI;

    [SerializeField] private TextMeshProUGUI txtMain;
    GameObject attendBox;
    GoodsAttendItem[] attendList;
    TextMeshProUGUI title, timeExplain;

    [SerializeField] GameObject canvasAttendSevenUI;
    GameObject attendBoxSeven;
    GoodsAttendItem[] attendListSeven;

    [SerializeField] GameObject canvasAttendTenUI;
    GameObject attendBoxTen;
    GoodsAttendItem[] attendListTen;

    [SerializeField] GameObject attendBedge;
    /// <summary>
    /// Board the pending or last fetch was for. SettingAttendRepeatReward reads it to choose both
    /// the slot array and the system-data row to fill.
    /// </summary>
    AttendType attendType;
    public static void SLocalize(bool bmain)
    {
        if (curMgr != null) curMgr.Localize(bmain);
    }

    /// <summary>
    /// With bmain true only the main title changes. Otherwise every label is set and each slot of
    /// all three boards gets its one-based day number, so the fourth slot shows day 4. The false
    /// branch needs Init to have run first.
    /// </summary>
    void Localize(bool bmain)
    {
        if (bmain)
        {
            txtMain.text = LocalizationText.GetText("attend_title");
        }
        else
        {
            bReLocalize = false;

            title.text = LocalizationText.GetText("attend_title");
            txtMain.text = LocalizationText.GetText("attend_title");
            timeExplain.text = LocalizationText.GetText("reset_day_explain");

            for (int i = 0; i < attendList.Length; i++)
            {
                attendList[i].SetDay(i + 1);
            }
            for (int i = 0; i < attendListSeven.Length; i++)
            {
                attendListSeven[i].SetDay(i + 1);
            }
            for (int i = 0; i < attendListTen.Length; i++)
            {
                attendListTen[i].SetDay(i + 1);
            }
        }
    }
    /// <summary>
    /// Updates the main title now and defers the labels and day numbers to the next open through
    /// bReLocalize.
    /// </summary>
    public static void SReLocalize()
    {
        curMgr.Localize(true);
        curMgr.bReLocalize = true;
    }
    public static bool SCloseMenu()
    {
        return curMgr.CloseMenu();
    }

    /// <summary>
    /// Returns true only when it actually hid the repeating board. It returns false when no board
    /// was ever opened or the canvas is already disabled.
    /// </summary>
    bool CloseMenu()
    {
        if (bInitNeedRepeat == false && canvasAttendRepeatUI.enabled == true)
        {
            CloseAttendRepeat();
            return true;
        }
        return false;
    }

    void Awake()
    {
        curMgr = this;
    }

    /// <summary>
    /// Lowering iLoading from 1 to 0 unlocks the guard, so the repeating board opens once at start.
    /// </summary>
    private void Start()
    {
        iLoading--;
        OpenAttendRepeat();
    }
    /// <summary>
    /// Binds slots by child name, using Unity's naming of duplicated objects: the first slot has
    /// the bare name and the rest carry " (1)" up to " (13)" for the repeating board, " (6)" for
    /// the seven-slot board and " (9)" for the ten-slot board. A missing child throws here.
    /// </summary>
    void Init()
    {
        bInitNeed = false;

        attendBox = canvasAttendRepeatUI.transform.Find("attendanceBox").gameObject;
        attendList = new GoodsAttendItem[14];
        attendList[0] = attendBox.transform.Find("GoodsItemAttent").GetComponent<GoodsAttendItem>();
        for (int i = 1; i < 14; i++)
        {
            attendList[i] = attendBox.transform.Find("GoodsItemAttent (" + i.ToString() + ")").GetComponent<GoodsAttendItem>();
        }
        title = canvasAttendRepeatUI.transform.Find("txtT").GetComponent<TMPro.TextMeshProUGUI>();
        timeExplain = canvasAttendRepeatUI.transform.Find("txtExplain").GetComponent<TMPro.TextMeshProUGUI>();


        attendBoxSeven = canvasAttendSevenUI.transform.Find("attendBox").gameObject;
        attendListSeven = new GoodsAttendItem[7];
        attendListSeven[0] = attendBoxSeven.transform.Find("GoodsItemEventAttent").GetComponent<GoodsAttendItem>();
        for (int i = 1; i < 7; i++)
        {
            attendListSeven[i] = attendBoxSeven.transform.Find("GoodsItemEventAttent (" + i.ToString() + ")").GetComponent<GoodsAttendItem>();
        }

        attendBoxTen = canvasAttendTenUI.transform.Find("attendBox").gameObject;
        attendListTen = new GoodsAttendItem[10];
        attendListTen[0] = attendBoxTen.transform.Find("GoodsItemEventAttent").GetComponent<GoodsAttendItem>();
        for (int i = 1; i < 10; i++)
        {
            attendListTen[i] = attendBoxTen.transform.Find("GoodsItemEventAttent (" + i.ToString() + ")").GetComponent<GoodsAttendItem>();
        }
    }

    /// <summary>
    /// Only the Attend move type opens a board. Any other value is ignored.
    /// </summary>
    public static void SMoveAttend(TorbeLor.eEventMoveType content)
    {
        switch (content)
        {
            case TorbeLor.eEventMoveType.Attend:
                curMgr.OpenAttendRepeat();
                break;
        }
    }

    #region AttendRepeat

    /// <summary>
    /// Sets attendType before any fetch, so the response fills this board.
    /// </summary>
    public void OpenAttendRepeat()
    {
        if (iLoading > 0) { return; }
        iLoading++;

        attendType = AttendType.AttendRepeat;
        if (bInitNeed) Init();

        if (bReLocalize) Localize(false);

        if (bInitNeedRepeat)
        {
            bInitNeedRepeat = false;
        }

        // The first open fetches data, and the board appears only in the success callback. Later
        // opens enable the canvas directly.
        if (iAttendRepeatOpen == false)
        {
            iAttendRepeatOpen = true;
            TrySvAttendAccess(AttendType.AttendRepeat);
        }
        else
        {
            OpenAttendRepeatReward();
        }
        // Re-activates slots that CloseAttendRepeat hid for carrying a badge.
        for (int i = 0; i < attendList.Length; i++)
        {
            if (attendList[i].gameObject.activeSelf == false)
            {
                attendList[i].gameObject.SetActive(true);
            }
        }

        iLoading--;

    }

    public void CloseAttendRepeat()
    {
        if (curMgr.iLoading > 0) { return; }
        curMgr.iLoading++;

        #region MissionUpdate
        MissionMgr.SRefreshMission();
        #endregion

        // Slots whose GetBadge is true are hidden on close. OpenAttendRepeat shows every slot
        // again.
        for (int i = 0; i < attendList.Length; i++)
        {
            if (attendList[i].GetBadge() == true)
            {
                attendList[i].gameObject.SetActive(false);
            }
        }
        curMgr.canvasAttendRepeatUI.enabled = false;

        curMgr.iLoading--;
    }
    #endregion

    #region AttendTen

    /// <summary>
    /// Follows the same flow as OpenAttendRepeat for the ten-slot board. That board is shown by
    /// activating its GameObject together with EventMgr's event window, not by enabling a Canvas.
    /// </summary>
    public static void OpenAttendTen()
    {
        if (curMgr.iLoading > 0) { return; }
        curMgr.iLoading++;

        curMgr.attendType = AttendType.AttendTen;
        if (curMgr.bInitNeedRepeat)
        {
            curMgr.bInitNeedRepeat = false;
        }

        if (curMgr.bInitNeed) curMgr.Init();

        if (curMgr.bReLocalize) curMgr.Localize(false);

        if (curMgr.iAttendTenOpen == false)
        {
            curMgr.iAttendTenOpen = true;
            TrySvAttendAccess(AttendType.AttendTen);
        }
        else
        {
            EventMgr.OpenEventWindow();
            curMgr.canvasAttendTenUI.SetActive(true);
        }

        curMgr.iLoading--;
    }

    public static void CloseAttendTen()
    {
        if (curMgr.iLoading > 0) { return; }
        curMgr.iLoading++;

        curMgr.canvasAttendTenUI.SetActive(false);

        curMgr.iLoading--;
    }
    #endregion

    #region AttendSeven
    /// <summary>
    /// Seven-slot counterpart of OpenAttendTen, with the same flags and fetch-or-reshow choice.
    /// </summary>
    public static void OpenAttendSeven()
    {
        if (curMgr.iLoading > 0) { return; }
        curMgr.iLoading++;

        curMgr.attendType = AttendType.AttendSeven;
        if (curMgr.bInitNeedRepeat)
        {
            curMgr.bInitNeedRepeat = false;
        }

        if (curMgr.bInitNeed) curMgr.Init();

        if (curMgr.bReLocalize) curMgr.Localize(false);

        if (curMgr.iAttendSevenOpen == false)
        {
            curMgr.iAttendSevenOpen = true;
            TrySvAttendAccess(AttendType.AttendSeven);
        }
        else
        {
            EventMgr.OpenEventWindow();
            curMgr.canvasAttendSevenUI.SetActive(true);
        }

        curMgr.iLoading--;
    }

    public static void CloseAttendSeven()
    {
        if (curMgr.iLoading > 0) { return; }
        curMgr.iLoading++;

        curMgr.canvasAttendSevenUI.SetActive(false);

        curMgr.iLoading--;
    }
    #endregion

    /// <summary>
    /// Fills the board picked by attendType from row (int)attendType of DataHandler.GetSysAttend():
    /// row 0 for AttendTen, 1 for AttendRepeat and 2 for AttendSeven. Each slot is hidden first and
    /// shown again only if its index is below that row's reward count. For example, with 5 rewards
    /// on the ten-slot board, slots 0 to 4 show and slots 5 to 9 stay hidden. isNotCkeck and day go
    /// unchanged to every slot's SetIconWithDay.
    /// </summary>
    public void SettingAttendRepeatReward(bool isNotCkeck, int day)
    {
        int iAlarmCount;
        switch (attendType)
        {
            case AttendType.AttendTen:

                for (int i = 0; i < attendListTen.Length; i++)
                {
                    attendListTen[i].gameObject.SetActive(false);
                    // The literal 0 equals (int)AttendTen, so the bound and the reads use the same
                    // row.
                    if (i < DataHandler.GetSysAttend()[0].rewards.Length)
                    {
                        curMgr.attendListTen[i].SetGoods(DataHandler.GetSysAttend()[(int)attendType].rewards[i].rewards[0].rewardType, DataHandler.GetSysAttend()[(int)attendType].rewards[i].rewards[0].rewardId, DataHandler.GetSysAttend()[(int)attendType].rewards[i].rewards[0].rewardCount, false);
                        // A second reward is set only when the entry holds more than one reward
                        // and the second is not null.
                        if (DataHandler.GetSysAttend()[(int)attendType].rewards[i].rewards.Length > 1)
                        {
                            if (DataHandler.GetSysAttend()[(int)attendType].rewards[i].rewards[1] != null)
                            {
                                curMgr.attendListTen[i].SetSecendGoods(DataHandler.GetSysAttend()[(int)attendType].rewards[i].rewards[1].rewardType, DataHandler.GetSysAttend()[(int)attendType].rewards[i].rewards[1].rewardId, DataHandler.GetSysAttend()[(int)attendType].rewards[i].rewards[1].rewardCount);
                            }
                        }
                        curMgr.attendListTen[i].SetIconWithDay(isNotCkeck, day);

                        attendListTen[i].gameObject.SetActive(true);

                        // These calls sit inside the loop, so the event window and board appear
                        // only when at least one slot has a reward.
                        EventMgr.OpenEventWindow();
                        canvasAttendTenUI.SetActive(true);
                    }
                }
                break;
            case AttendType.AttendRepeat:

                // Counts shown slots while isNotCkeck is true. Because isNotCkeck is the same for
                // every slot, the badge turns on exactly when isNotCkeck is true and row 1 has at
                // least one reward.
                iAlarmCount = 0;
                for (int i = 0; i < attendList.Length; i++)
                {
                    attendList[i].gameObject.SetActive(false);
                    if (i < DataHandler.GetSysAttend()[1].rewards.Length)
                    {
                        curMgr.attendList[i].SetGoods(DataHandler.GetSysAttend()[(int)attendType].rewards[i].rewards[0].rewardType, DataHandler.GetSysAttend()[(int)attendType].rewards[i].rewards[0].rewardId, DataHandler.GetSysAttend()[(int)attendType].rewards[i].rewards[0].rewardCount, false);
                        if (DataHandler.GetSysAttend()[(int)attendType].rewards[i].rewards.Length > 1)
                        {
                            if (DataHandler.GetSysAttend()[(int)attendType].rewards[i].rewards[1] != null)
                            {
                                curMgr.attendList[i].SetSecendGoods(DataHandler.GetSysAttend()[(int)attendType].rewards[i].rewards[1].rewardType, DataHandler.GetSysAttend()[(int)attendType].rewards[i].rewards[1].rewardId, DataHandler.GetSysAttend()[(int)attendType].rewards[i].rewards[1].rewardCount);
                            }
                        }
                        curMgr.attendList[i].SetIconWithDay(isNotCkeck, day);

                        if (isNotCkeck)
                        {
                            iAlarmCount++;
                        }

                        attendList[i].gameObject.SetActive(true);
                    }
                }
                if (iAlarmCount > 0)
                {
                    attendBedge.SetActive(true);
                }
                else
                {
                    attendBedge.SetActive(false);
                }

                // The fetched board is shown.
                curMgr.canvasAttendRepeatUI.enabled = true;
                break;
            // Uses the same filling as the ten-slot case, reading row 2.
            case AttendType.AttendSeven:

                for (int i = 0; i < attendListSeven.Length; i++)
                {
                    attendListSeven[i].gameObject.SetActive(false);
                    if (i < DataHandler.GetSysAttend()[2].rewards.Length)
                    {
                        curMgr.attendListSeven[i].SetGoods(DataHandler.GetSysAttend()[(int)attendType].rewards[i].rewards[0].rewardType, DataHandler.GetSysAttend()[(int)attendType].rewards[i].rewards[0].rewardId, DataHandler.GetSysAttend()[(int)attendType].rewards[i].rewards[0].rewardCount, false);
                        if (DataHandler.GetSysAttend()[(int)attendType].rewards[i].rewards.Length > 1)
                        {
                            if (DataHandler.GetSysAttend()[(int)attendType].rewards[i].rewards[1] != null)
                            {
                                curMgr.attendListSeven[i].SetSecendGoods(DataHandler.GetSysAttend()[(int)attendType].rewards[i].rewards[1].rewardType, DataHandler.GetSysAttend()[(int)attendType].rewards[i].rewards[1].rewardId, DataHandler.GetSysAttend()[(int)attendType].rewards[i].rewards[1].rewardCount);
                            }
                        }
                        curMgr.attendListSeven[i].SetIconWithDay(isNotCkeck, day);

                        attendListSeven[i].gameObject.SetActive(true);
                        EventMgr.OpenEventWindow();
                        canvasAttendSevenUI.SetActive(true);
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Hides the repeating board's badge without touching the slots.
    /// </summary>
    public static void noAlarm()
    {
        curMgr.attendBedge.SetActive(false);
    }

    /// <summary>
    /// Reshow path for an already fetched repeating board. The slots keep whatever the last fetch
    /// set.
    /// </summary>
    public void OpenAttendRepeatReward()
    {
        curMgr.canvasAttendRepeatUI.enabled = true;
    }

    #region SVAttendSave
    /// <summary>
    /// The request carries the enum value plus one, so AttendTen is sent as 1, AttendRepeat as 2
    /// and AttendSeven as 3.
    /// </summary>
    public static void TrySvAttendAccess(AttendType type)//액세스
    {
        curMgr.SVAttendKind = new TorbeLor.AttendTypeRequest();
        curMgr.SVAttendKind.attendType = (int)type + 1;
        curMgr.ASvAttendSave();
    }

    /// <summary>
    /// CoverCamera.Hold here is paired with the Release in each callback.
    /// </summary>
    private void ASvAttendSave()
    {
        CoverCamera.Hold();
        SvConnectManager.Instance.RequestSvPost(true, 0, ZenlaVia.UrlApi.GetUrl("attend/info"), typeof(TorbeLor.AttendInfoReturn),
                AAttendSaveSucc, AAttendSaveFail, SVAttendKind, true, true, -1);
    }

    /// <summary>
    /// Releases the hold and drops the request. The board's open flag stays true, so later opens
    /// reshow the board without fetching until AttendReckeck runs.
    /// </summary>
    private void AAttendSaveFail(ZenlaVia.SvError error, object request)
    {
        CoverCamera.Release();
        SVAttendKind = null;
    }

    /// <summary>
    /// A result that is not an AttendInfoReturn goes through the failure path.
    /// playAttend.OnAfterDeserialize runs before its day field is read, and attendType decides
    /// which board is filled.
    /// </summary>
    private void AAttendSaveSucc(object result, object request)
    {
        TorbeLor.AttendInfoReturn i = result as TorbeLor.AttendInfoReturn;
        if (i == null) { AAttendSaveFail(new ZenlaVia.SvError(ZenlaVia.eErrorCode.NULL_OR_EMPTY), request); return; }
        i.playAttend.OnAfterDeserialize();

        SettingAttendRepeatReward(i.attend, i.playAttend.day);

        SVAttendKind = null;
        CoverCamera.Release();
    }
    #endregion

    #region SVEventAttendCheck
    /// <summary>
    /// Uses the same endpoint and type encoding as TrySvAttendAccess, but keeps its request in
    /// Badge so it does not overwrite SVAttendKind.
    /// </summary>
    public static void TrySvEventAttendCheck(AttendType type)//액세스
    {
        curMgr.Badge = new TorbeLor.AttendTypeRequest();
        curMgr.Badge.attendType = (int)type + 1;
        curMgr.ASvEventAttendCheck();
    }

    private void ASvEventAttendCheck()
    {
        CoverCamera.Hold();
        SvConnectManager.Instance.RequestSvPost(true, 0, ZenlaVia.UrlApi.GetUrl("attend/info"), typeof(TorbeLor.AttendInfoReturn),
                AEventAttendCheckSucc, AEventAttendCheckFail, Badge, true, true, -1);
    }

    private void AEventAttendCheckFail(ZenlaVia.SvError error, object request)
    {
        CoverCamera.Release();
        Badge = null;
    }

    /// <summary>
    /// Recovers the board type from the request by subtracting one, so 3 maps back to AttendSeven.
    /// It hands that type with the attend flag to EventMgr and fills no board.
    /// </summary>
    private void AEventAttendCheckSucc(object result, object request)
    {
        TorbeLor.AttendInfoReturn i = result as TorbeLor.AttendInfoReturn;
        if (i == null) { AAttendSaveFail(new ZenlaVia.SvError(ZenlaVia.eErrorCode.NULL_OR_EMPTY), request); return; }
        i.playAttend.OnAfterDeserialize();

        EventMgr.BadgeEventAttendCheck(i.attend, (AttendType)(((TorbeLor.AttendTypeRequest)request).attendType - 1));
        Badge = null;
        CoverCamera.Release();
    }
    #endregion
}
