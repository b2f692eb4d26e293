using System;
using System.Collections;
using System.Numerics;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Vector3 = UnityEngine.Vector3;

/// <summary>
/// The game scene's hub: starts play (battle, managers' texts, timers) and hosts the HUD, popups and toasts.
/// </summary>
public class GameUIMgr : MonoBehaviour
{
    static GameUIMgr curMgr = null;

    [SerializeField] Camera camMain = null;
    [SerializeField] Camera camUI = null;

    [Header("HUD")]
    [SerializeField] Canvas canvasMain = null;
    [SerializeField] TextMeshProUGUI txtName = null;
    [SerializeField] TextMeshProUGUI txtTitle = null;
    [SerializeField] TextMeshProUGUI txtLv = null;
    [SerializeField] TextMeshProUGUI txtExp = null;
    [SerializeField] Slider sldExp = null;
    [SerializeField] TextMeshProUGUI txtGold = null;
    [SerializeField] TextMeshProUGUI txtDia = null;
    [SerializeField] TextMeshProUGUI txtLvPoint = null;
    [SerializeField] TextMeshProUGUI txtEnhanceStone = null;
    [SerializeField] TextMeshProUGUI txtSkillStone = null;
    [SerializeField] TextMeshProUGUI txtAwakenStone = null;
    [SerializeField] TextMeshProUGUI txtAwakenSkillStone = null;
    [SerializeField] TextMeshProUGUI txtChangeStone = null;
    [SerializeField] TextMeshProUGUI txtPudding = null;
    [SerializeField] TextMeshProUGUI txtBgm = null;
    [SerializeField] TextMeshProUGUI txtTestLog = null;
    // Children by index: the 4 right-side groups, the 12 currencies of the top bar, the 15 parts of
    // the left panel, the highlight of each bottom-menu tab.
    [SerializeField] GameObject goMainRight = null;
    [SerializeField] GameObject goUpPanel = null;
    [SerializeField] GameObject goLeftPanel = null;
    [SerializeField] GameObject goDownMenu = null;
    [SerializeField] GameObject goRightWindow = null;
    [SerializeField] GameObject goDungeonButton = null;
    [SerializeField] GameObject goRewardEvent = null;
    [SerializeField] GameObject goHotTime = null;
    [SerializeField] TextMeshProUGUI txtHotTime = null;
    [SerializeField] GameObject goGoodsLine = null;

    [Header("Popup")]
    [SerializeField] Canvas canvasPopup = null;
    [SerializeField] IVPp1Button pp1Button = null;
    [SerializeField] IVPp1Button pp1ButtonSub = null;
    [SerializeField] IVPp2Button pp2Button = null;
    [SerializeField] IVPp1Button ppCheckNet = null;
    [SerializeField] IVPpGoods ppGoods = null;
    [SerializeField] IVPpHelp ppHelp = null;
    [SerializeField] IVPpItemBuy ppItemBuy = null;
    [SerializeField] IVPpItemBuyCount ppItemBuyCount = null;
    [SerializeField] IVPpNoticeToast ppNoticeToast = null;
    [SerializeField] IVPpToast ppToastTop = null;
    [SerializeField] IVPpToast ppToast = null;

    IVPp1Button[] pp1Buttons;
    // Open popups and toasts: each open adds one, each SOnClosePopup takes one; the back key waits
    // while any is open.
    int iPopupCount = 0;
    bool bHelpOpen = false;
    bool bHotTimeOn = false;
    bool bHotTimeActive = true;
    float fHotTimeSec = 0f;

    void Awake()
    {
        curMgr = this;

        pp1Buttons = new IVPp1Button[] { pp1Button, pp1ButtonSub };
        for (int a = 0; a < pp1Buttons.Length; a++) pp1Buttons[a].Init();
        pp2Button.Init();
        ppCheckNet.Init();
        ppGoods.Init();
        ppHelp.Init();
        ppItemBuy.Init();
        ppItemBuyCount.Init();
        ppNoticeToast.Init();
        ppToastTop.Init();
        ppToast.Init();

        // Popups show only when opened.
        for (int a = 0; a < pp1Buttons.Length; a++) pp1Buttons[a].gameObject.SetActive(false);
        pp2Button.gameObject.SetActive(false);
        ppCheckNet.gameObject.SetActive(false);
        ppGoods.gameObject.SetActive(false);
        ppHelp.gameObject.SetActive(false);
        ppItemBuy.gameObject.SetActive(false);
        ppItemBuyCount.gameObject.SetActive(false);
        ppNoticeToast.gameObject.SetActive(false);
        ppToastTop.gameObject.SetActive(false);
        ppToast.gameObject.SetActive(false);
        goUpPanel.SetActive(false);
        goLeftPanel.SetActive(false);
        goRightWindow.SetActive(false);
        goHotTime.SetActive(false);
    }

    /// <summary>
    /// Waits one frame so every manager of the scene has run its own Start, then starts play in the
    /// order the flow needs: play flag, battle objects, the preset's pets and the guardian beside the hero, texts,
    /// costume, the first stage, the timers and badges that read the loaded data, and last the HUD.
    /// </summary>
    IEnumerator Start()
    {
        yield return null;

        SingleMgr.SetPlay(true);

        // BattleMgr's texts live in the objects SInit builds, so they are localized after it.
        BattleMgr.SInit(camMain, camUI);
        BattleMgr.SSetPet(DataHandler.PlayData.usePetPreset);
        GuardianMgr.SSetOnField();
        LocalizeAll();

        BattleMgr.SInitCostume();
        // I_InitCos starts at 1 and InitCostume lowers it to 0 once the costume is on.
        while (BattleMgr.I_InitCos > 0) yield return null;
        BattleMgr.SInitStage();

        AdBuffMgr.StartSettting();
        TreasureMgr.IsUnlock();
        MissionMgr.SOpenMission();
        MailMgr.SSetMailCount();
        NoticeMgr.SRefreshNotice();
        EventMgr.HotTimeTimerSet();
        SoundMgr.SPlayBgm(ES3.Load<int>("bgm", 1));

        SetGoods();
        SetPlayerName();
        goRewardEvent.SetActive(DataHandler.GetPlayRewardEvent().sid == 0);
        Localize();
    }

    /// <summary>
    /// The main-HUD texts of every screen manager that has them; each screen localizes the rest when
    /// it first opens.
    /// </summary>
    void LocalizeAll()
    {
        BattleMgr.SLocalize();
        StageMgr.SLocalize(true);
        ShopMgr.SLocalize(true);
        PassMgr.SLocalize(true);
        QuestMgr.SLocalize(true);
        MissionMgr.SLocalize();
        MailMgr.SLocalize(true);
        AttendMgr.SLocalize(true);
        EventMgr.SLocalize(true);
        SettingMgr.SLocalize(true);
        NoticeMgr.SLocalize(true);
        SleepModeMgr.SLocalize(true);
        AdBuffMgr.SLocalize(true);
        TreasureMgr.SLocalize(true);
        MaskMgr.SLocalize(true);
        GoodsInfo.SLocalize(true);
    }

    void Localize()
    {
        SetPlayerTitle(DataHandler.PlayData.playerTitle);
        SetPlayerLv();
    }

    public static void SReLocalize()
    {
        if (curMgr != null) curMgr.Localize();
    }

    void Update()
    {
        // The hot-time countdown on the HUD moves once a second while the window is open.
        if (bHotTimeOn)
        {
            fHotTimeSec += Time.unscaledDeltaTime;
            if (fHotTimeSec >= 1f)
            {
                fHotTimeSec = 0f;
                EventMgr.HotTimer();
            }
        }

        if (Input.GetKeyDown(KeyCode.Escape)) BackKey();
    }

    /// <summary>
    /// Back closes the top screen (each manager reports whether it closed something); with none open
    /// it asks to quit. Ignored while a popup is open.
    /// </summary>
    void BackKey()
    {
        if (iPopupCount > 0 || bHelpOpen) return;
        if (BattleMgr.SCloseMenu()) return;
        if (NoticeMgr.SCloseMenu()) return;
        if (GoodsInfo.SCloseMenu()) return;
        if (AttendMgr.SCloseMenu()) return;
        if (EventMgr.SCloseMenu()) return;
        if (MailMgr.SCloseMenu()) return;
        if (QuestMgr.SCloseMenu()) return;
        if (PassMgr.SCloseMenu()) return;
        if (ShopMgr.SCloseMenu()) return;
        if (StageMgr.SCloseMenu()) return;
        if (TreasureMgr.SCloseMenu()) return;
        if (SettingMgr.SCloseMenu()) return;
        if (SleepModeMgr.SCloseMenu()) return;
        OpenPopup2Button(LocalizationText.GetText("msg_exit"), SingleMgr.GameFinishSvSave);
    }

    #region HUD

    public static void SSetGoods() { if (curMgr != null) curMgr.SetGoods(); }
    void SetGoods()
    {
        cGoodsData goods = DataHandler.Goods;
        SetGold(goods.gold);
        SetDia(DataHandler.Dia);
        txtLvPoint.text = FormatString.TextInt(goods.point);
        txtEnhanceStone.text = FormatString.TextInt(goods.gearReinStone);
        txtSkillStone.text = FormatString.TextInt(goods.skillReinStone);
        txtAwakenStone.text = FormatString.TextInt(goods.gearAwakenStone);
        txtAwakenSkillStone.text = FormatString.TextInt(goods.skillAwakenStone);
        txtChangeStone.text = FormatString.TextInt(goods.changeStone);
        txtPudding.text = FormatString.TextInt(goods.pudding);
    }

    public static void SSetGold(BigInteger gold) { if (curMgr != null) curMgr.SetGold(gold); }
    void SetGold(BigInteger gold) { txtGold.text = FormatString.TextInt(gold); }

    public static void SSetDia(int dia) { if (curMgr != null) curMgr.SetDia(dia); }
    void SetDia(int dia) { txtDia.text = FormatString.TextInt(dia); }

    public static void SSetLvPoint(int value) { if (curMgr != null) curMgr.txtLvPoint.text = FormatString.TextInt(value); }
    public static void SSetEnhanceStone(int value) { if (curMgr != null) curMgr.txtEnhanceStone.text = FormatString.TextInt(value); }
    public static void SSetSkillStone(int value) { if (curMgr != null) curMgr.txtSkillStone.text = FormatString.TextInt(value); }
    public static void SSetAwakenStone(int value) { if (curMgr != null) curMgr.txtAwakenStone.text = FormatString.TextInt(value); }
    public static void SSetAwakenSkillStone(int value) { if (curMgr != null) curMgr.txtAwakenSkillStone.text = FormatString.TextInt(value); }
    public static void SSetChangeStone(int value) { if (curMgr != null) curMgr.txtChangeStone.text = FormatString.TextInt(value); }
    public static void SSetPudding(int value) { if (curMgr != null) curMgr.txtPudding.text = FormatString.TextInt(value); }

    public static void SSetPlayerLv() { if (curMgr != null) curMgr.SetPlayerLv(); }
    void SetPlayerLv()
    {
        txtLv.text = FormatString.TextLv(DataHandler.PlayData.playerLv);
        float rate = DataHandler.GetPlayerExpRate();
        txtExp.text = FormatString.StringFormat("{0:F2}%", rate * 100f);
        sldExp.value = rate;
    }

    public static void SSetPlayerName() { if (curMgr != null) curMgr.SetPlayerName(); }
    void SetPlayerName() { txtName.text = DataHandler.PlayData.playerName; }

    public static void SSetPlayerTitle(int ititle) { if (curMgr != null) curMgr.SetPlayerTitle(ititle); }
    /// <summary>
    /// -1 means no title, as in the chat names.
    /// </summary>
    void SetPlayerTitle(int ititle)
    {
        if (ititle == -1) txtTitle.text = LocalizationText.GetText("profile_empty_title");
        else txtTitle.text = LocalizationText.GetText(FormatString.StringFormat("profile_title_name{0}", ititle.ToString()));
    }

    public static void SOnChangeBgm(string strtitle) { if (curMgr != null) curMgr.txtBgm.text = strtitle; }

    public static void SPrintTestLog(string strlog)
    {
        Debug.Log(strlog);
        if (curMgr != null) curMgr.txtTestLog.text = strlog;
    }

    #endregion

    #region panels

    public static void SSetMainUiOn(bool bon) { if (curMgr != null) curMgr.canvasMain.enabled = bon; }

    public static void SSetPopupUiOn(bool bon) { if (curMgr != null) curMgr.canvasPopup.enabled = bon; }

    public static void SSetMainUiGroupRight(bool b0, bool b1, bool b2, bool b3)
    {
        if (curMgr != null) SetChildren(curMgr.goMainRight, b0, b1, b2, b3);
    }

    /// <summary>
    /// The top bar shows the currencies whose flag is on; fy moves the bar up or down.
    /// </summary>
    public static void SOpenUpPanel(bool b0, bool b1, bool b2, bool b3, bool b4, bool b5, bool b6, bool b7, bool b8, bool b9, bool b10, bool b11, float fy)
    {
        if (curMgr == null) return;
        SetChildren(curMgr.goUpPanel, b0, b1, b2, b3, b4, b5, b6, b7, b8, b9, b10, b11);
        Vector3 pos = curMgr.goUpPanel.transform.localPosition;
        pos.y = fy;
        curMgr.goUpPanel.transform.localPosition = pos;
        curMgr.goUpPanel.SetActive(true);
    }
    public static void SCloseUpPanel() { if (curMgr != null) curMgr.goUpPanel.SetActive(false); }

    public static void SOpenLeftPanel(bool b0, bool b1, bool b2, bool b3, bool b4, bool b5, bool b6, bool b7, bool b8, bool b9, bool b10, bool b11, bool b12, bool b13, bool b14)
    {
        if (curMgr == null) return;
        SetChildren(curMgr.goLeftPanel, b0, b1, b2, b3, b4, b5, b6, b7, b8, b9, b10, b11, b12, b13, b14);
        curMgr.goLeftPanel.SetActive(true);
    }
    public static void SCloseLeftPanel() { if (curMgr != null) curMgr.goLeftPanel.SetActive(false); }

    public static void SRightWindowClose() { if (curMgr != null) curMgr.goRightWindow.SetActive(false); }

    /// <summary>
    /// Closes what this hub itself has open (side windows, top bar, tab highlights) before a screen
    /// takes over.
    /// </summary>
    public static void SCloseMenu()
    {
        if (curMgr == null) return;
        curMgr.goRightWindow.SetActive(false);
        curMgr.goUpPanel.SetActive(false);
        SAllOffDownMenu();
    }

    public static void SAllOffDownMenu()
    {
        if (curMgr == null) return;
        Transform trf = curMgr.goDownMenu.transform;
        for (int a = 0; a < trf.childCount; a++) trf.GetChild(a).gameObject.SetActive(false);
    }

    public static void SOnOffDungeonButton(bool bon) { if (curMgr != null) curMgr.goDungeonButton.SetActive(bon); }

    public static void SCloseRewardEvent() { if (curMgr != null) curMgr.goRewardEvent.SetActive(false); }

    /// <summary>
    /// The presets in use before a dungeon are kept by the preset popup of DungeonMgr, which opened
    /// it; that popup puts them back.
    /// </summary>
    public static void SReturnToPreservePreset()
    {
        DungeonMgr dungeon = FindObjectOfType<DungeonMgr>();
        if (dungeon == null) return;
        IVPpPreset preset = dungeon.GetComponentInChildren<IVPpPreset>(true);
        if (preset != null) preset.ReturnToPreservePreset();
    }

    public static void HotTimeUIOnOff(bool bon)
    {
        if (curMgr == null) return;
        curMgr.bHotTimeOn = bon;
        curMgr.goHotTime.SetActive(bon && curMgr.bHotTimeActive);
    }

    /// <summary>
    /// Off while a dungeon or PvP runs, where hot time does not apply.
    /// </summary>
    public static void SSetActiveHotTime(bool bactive)
    {
        if (curMgr == null) return;
        curMgr.bHotTimeActive = bactive;
        curMgr.goHotTime.SetActive(curMgr.bHotTimeOn && bactive);
    }

    public static void HotTimerSetting(string strtime) { if (curMgr != null) curMgr.txtHotTime.text = strtime; }

    static void SetChildren(GameObject go, params bool[] bons)
    {
        for (int a = 0; a < bons.Length; a++) go.transform.GetChild(a).gameObject.SetActive(bons[a]);
    }

    #endregion

    #region popup

    public static void SOnClosePopup()
    {
        if (curMgr != null && curMgr.iPopupCount > 0) curMgr.iPopupCount--;
    }

    public static void SOnCloseHelp() { if (curMgr != null) curMgr.bHelpOpen = false; }

    /// <summary>
    /// Closes every popup without running its actions (a battle mode change).
    /// </summary>
    public static void ClosePopupSet()
    {
        if (curMgr == null) return;
        for (int a = 0; a < curMgr.pp1Buttons.Length; a++) curMgr.ClosePopup(curMgr.pp1Buttons[a].gameObject);
        curMgr.ClosePopup(curMgr.pp2Button.gameObject);
        curMgr.ClosePopup(curMgr.ppGoods.gameObject);
        curMgr.ClosePopup(curMgr.ppItemBuy.gameObject);
        curMgr.ClosePopup(curMgr.ppItemBuyCount.gameObject);
        if (curMgr.ppHelp.IsOpen()) curMgr.ppHelp.Close();
    }
    void ClosePopup(GameObject go)
    {
        if (!go.activeSelf) return;
        go.SetActive(false);
        SOnClosePopup();
    }

    public static void SOpenPopupCheckNet(string strmsg, Action actionyes = null, string strtitle = null, string stryes = null, bool bclose = true, float ftime = 0f)
    {
        if (curMgr == null) return;
        // Only one network popup at a time: repeats while it is open are dropped.
        if (curMgr.ppCheckNet.IsOpen()) return;
        curMgr.iPopupCount++;
        curMgr.ppCheckNet.Open(strmsg, actionyes, strtitle, stryes, bclose, ftime);
    }

    public static void SOpenPopup1Button(string strmsg, Action actionyes = null, string strtitle = null, string stryes = null, bool bclose = true, float ftime = 0f)
    {
        if (curMgr != null) curMgr.OpenPopup1Button(strmsg, actionyes, strtitle, stryes, bclose, ftime);
    }
    /// <summary>
    /// The first popup not open takes the message, so two can stack; with both open it is dropped.
    /// </summary>
    void OpenPopup1Button(string strmsg, Action actionyes, string strtitle, string stryes, bool bclose, float ftime)
    {
        for (int a = 0; a < pp1Buttons.Length; a++)
        {
            if (pp1Buttons[a].IsOpen()) continue;
            iPopupCount++;
            pp1Buttons[a].Open(strmsg, actionyes, strtitle, stryes, bclose, ftime);
            return;
        }
    }

    public static void SOpenPopup2Button(string strmsg, Action actionyes = null, Action actionno = null, string strtitle = null, string stryes = null, string strno = null)
    {
        if (curMgr != null) curMgr.OpenPopup2Button(strmsg, actionyes, actionno, strtitle, stryes, strno);
    }
    /// <summary>
    /// A single two-button popup: opening it again reuses it with the new message.
    /// </summary>
    void OpenPopup2Button(string strmsg, Action actionyes, Action actionno = null, string strtitle = null, string stryes = null, string strno = null)
    {
        if (!pp2Button.IsOpen()) iPopupCount++;
        pp2Button.Open(strmsg, actionyes, actionno, strtitle, stryes, strno);
    }

    public static void SClosePopup2Button(int igroup)
    {
        if (curMgr != null && curMgr.pp2Button.IsOpen()) curMgr.pp2Button.CloseGroup(igroup);
    }

    public static void SOpenPopupGoods(TorbeLor.nGoods[] goods, Action actionyes = null, string strtitle = null)
    {
        if (curMgr == null) return;
        if (!curMgr.ppGoods.IsOpen()) curMgr.iPopupCount++;
        curMgr.ppGoods.Open(goods, actionyes, strtitle);
    }

    /// <summary>
    /// The goods popup reports how many rows of goods it shows (1 to 3); the matching background
    /// line is shown.
    /// </summary>
    public static void SetLineSML(int iline)
    {
        if (curMgr == null) return;
        Transform trf = curMgr.goGoodsLine.transform;
        for (int a = 0; a < 3; a++) trf.GetChild(a).gameObject.SetActive(a == iline - 1);
    }

    public static void SOpenPopupItemBuy(TorbeLor.nGoods goods, int ibuytype, int ibuyid, int iprice, Action actionyes, Action actionno = null, string strtitle = null, string strno = null)
    {
        if (curMgr == null) return;
        if (!curMgr.ppItemBuy.IsOpen()) curMgr.iPopupCount++;
        curMgr.ppItemBuy.Open(goods, ibuytype, ibuyid, iprice, actionyes, actionno, strtitle, strno);
    }

    public static void SOpenPopupItemBuyCount(TorbeLor.nGoods goods, int ibuytype, int ibuyid, int iprice, Action actionsub, Action actionadd,
        Action actionmin, Action actionmax, Action actionyes, Action actionno = null, string strtitle = null, string strno = null, Sprite sprBtn = null)
    {
        if (curMgr == null) return;
        if (!curMgr.ppItemBuyCount.IsOpen()) curMgr.iPopupCount++;
        curMgr.ppItemBuyCount.Open(goods, ibuytype, ibuyid, iprice, actionsub, actionadd, actionmin, actionmax, actionyes, actionno, strtitle, strno, sprBtn);
    }

    public static void SSetPopupItemBuyCount(int icount, int iunitcount, int iprice)
    {
        if (curMgr != null) curMgr.ppItemBuyCount.SetCount(icount, iunitcount, iprice);
    }

    public static void SOpenHelp(string strmsg)
    {
        if (curMgr == null) return;
        curMgr.bHelpOpen = true;
        curMgr.ppHelp.Open(strmsg);
    }

    /// <summary>
    /// itype 0 is the top toast, any other the toast over the battle field.
    /// </summary>
    public static void SOpenToast(string strmsg, float ftime = 2f, int itype = 0)
    {
        if (curMgr == null) return;
        curMgr.iPopupCount++;
        if (itype == 0) curMgr.ppToastTop.Open(strmsg, ftime);
        else curMgr.ppToast.Open(strmsg, ftime);
    }

    public static void SOpenToastNotice(string strmsg)
    {
        if (curMgr == null) return;
        curMgr.iPopupCount++;
        curMgr.ppNoticeToast.ServerNoticeOpen(strmsg);
    }

    public static void CloseToastNotine()
    {
        if (curMgr == null || !curMgr.ppNoticeToast.IsOpen()) return;
        curMgr.ppNoticeToast.ServerNoticeClose();
        SOnClosePopup();
    }

    #endregion
}
