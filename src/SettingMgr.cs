/*
 * Runs the settings screen: it stores audio volumes and on/off display and notification options
 * with ES3, applies them to the audio mixer and other managers at startup, and builds and
 * localizes its canvas lazily the first time it opens. The one instance registers itself in a
 * static field on Awake so static wrappers can reach it from other code. Start loads and applies
 * saved values and then releases the initial busy count; OpenSetting then caches UI references,
 * texts and switch states on its first run. Account actions (rename, coupon, save, language
 * change, deletion) go through server posts whose callbacks release the busy count or screen cover
 * taken before the request. A test region adds or resets goods through test endpoints, and its
 * entry button is shown only while test mode is on.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Android;
using System.Numerics;

public class SettingMgr : MonoBehaviour
{
    /// <summary>
    /// The live instance, set in Awake. SLocalize and SLoadSettingSound check it for null. The
    /// other static wrappers that use it dereference it directly, so they must not run before
    /// Awake.
    /// </summary>
    private static SettingMgr curMgr;

    /// <summary>
    /// The mixer must expose the parameters bgmvol, efcvol and voicevol, which receive decibel
    /// values. It must also contain a group matching "Bgm", which Start looks up.
    /// </summary>
    [Header("Base")]
    [SerializeField]
    private AudioMixer amxMaster;
    /// <summary>
    /// Null until Start fills it from the mixer and hands it to SoundMgr.
    /// </summary>
    private AudioMixerGroup amxgBgm;

    [Header("UI")]
    [SerializeField]
    private TextMeshProUGUI txtMainT;
    [SerializeField]
    private Canvas canvasUI;
    /// <summary>
    /// Index 0 is the game tab and 1 is the account tab. This is assigned in Localize(false), not
    /// in Init, so TabGame and TabAccount need Localize(false) to have run first.
    /// </summary>
    private ButtonIV[] btnTabs;
    /// <summary>
    /// One scroll view per tab. The account view holds the name, coupon, menu and account groups,
    /// which the tab methods toggle one by one as well as through their parent.
    /// </summary>
    private GameObject groupGame, groupAccountSet;
    private GameObject groupName;
    private GameObject groupCoupon;
    private GameObject groupMenu;
    private GameObject groupAccount;

    private GameObject groupTest;

    /// <summary>
    /// Read in hierarchy order: index 0 drives bgmvol, 1 drives efcvol and 2 drives voicevol, both
    /// in the mixer and in storage.
    /// </summary>
    private Slider[] sldSounds;
    /// <summary>
    /// Seven pairs that share an index. The button for the current state is made non-interactable,
    /// so setting i reads as on when btnSwitchOns[i] is disabled. Order: 0 shake, 1 damage text, 2
    /// skill effect, 3 low option, 4 auto sleep, 5 notify, 6 night notify.
    /// </summary>
    private ButtonIV[] btnSwitchOns, btnSwitchOffs;
    private ButtonIV btnName;
    private ButtonIV btnTestMod;
    private TextMeshProUGUI txtName, txtId;

    private TMP_InputField inputCoupon;
    private TextMeshProUGUI inputCouponPlaceHolder;

    private GameObject goPopupName;
    private TMP_InputField inputName;

    private GameObject goPopupLang;
    /// <summary>
    /// Read in hierarchy order: 0 English, 1 Korean, 2 Japanese, matching SetCurLang and the labels
    /// set in Localize.
    /// </summary>
    private Toggle[] tglLangs;

    private GameObject goPopupCs;

    [SerializeField]
    private UnityEngine.UI.Button btnTest;


    #region API functions
    /// <summary>
    /// Can be called before an instance exists. With bmain true only the main title text changes,
    /// and that text needs nothing from Init.
    /// </summary>
    public static void SLocalize(bool bmain)
    {
        if (curMgr != null)
            curMgr.Localize(bmain);
    }

    /// <summary>
    /// With bmain false, it relabels every text on the canvas and its popups by walking fixed child
    /// names such as txtT, txt, btnYes and Placeholder. If a prefab child is renamed, Find returns
    /// null and the following call throws. It reads fields cached by Init, so it must run after
    /// Init.
    /// </summary>
    private void Localize(bool bmain)
    {
        if (bmain)
        {
            txtMainT.text = LocalizationText.GetText("setting_title");
            return;
        }

        Transform tfCanvas = canvasUI.transform;
        tfCanvas.Find("txtT").GetComponent<TextMeshProUGUI>().text = LocalizationText.GetText("setting_title");

        // The tabs are cached here rather than in Init, so this assignment must happen before the
        // first TabGame call in OpenSetting.
        btnTabs = tfCanvas.Find("tabWrapTop").GetChild(0).GetComponentsInChildren<ButtonIV>(true);

        btnTabs[0].transform.Find("txt").GetComponent<TextMeshProUGUI>().text = LocalizationText.GetText("setting_game");
        btnTabs[1].transform.Find("txt").GetComponent<TextMeshProUGUI>().text = LocalizationText.GetText("setting_account");

        sldSounds[0].transform.parent.Find("txtT").GetComponent<TextMeshProUGUI>().text = LocalizationText.GetText("setting_bgm");
        sldSounds[1].transform.parent.Find("txtT").GetComponent<TextMeshProUGUI>().text = LocalizationText.GetText("setting_efc");
        sldSounds[2].transform.parent.Find("txtT").GetComponent<TextMeshProUGUI>().text = LocalizationText.GetText("setting_voice");

        // Each switch row's label is the first child of the On button's parent. The seven rows
        // follow the same order as btnSwitchOns.
        btnSwitchOns[0].transform.parent.GetChild(0).GetComponent<TextMeshProUGUI>().text = LocalizationText.GetText("setting_shake");
        btnSwitchOns[1].transform.parent.GetChild(0).GetComponent<TextMeshProUGUI>().text = LocalizationText.GetText("setting_damage");
        btnSwitchOns[2].transform.parent.GetChild(0).GetComponent<TextMeshProUGUI>().text = LocalizationText.GetText("setting_skill");
        btnSwitchOns[3].transform.parent.GetChild(0).GetComponent<TextMeshProUGUI>().text = LocalizationText.GetText("setting_lowoption");
        btnSwitchOns[4].transform.parent.GetChild(0).GetComponent<TextMeshProUGUI>().text = LocalizationText.GetText("setting_autosleep");
        btnSwitchOns[5].transform.parent.GetChild(0).GetComponent<TextMeshProUGUI>().text = LocalizationText.GetText("setting_push");
        btnSwitchOns[6].transform.parent.GetChild(0).GetComponent<TextMeshProUGUI>().text = LocalizationText.GetText("setting_pushnight");

        Transform tfName = groupName.transform;
        tfName.Find("txtT").GetComponent<TextMeshProUGUI>().text = LocalizationText.GetText("setname_title");
        btnName.transform.Find("txt").GetComponent<TextMeshProUGUI>().text = LocalizationText.GetText("setname_changebtn");

        Transform tfCoupon = groupCoupon.transform;
        // The placeholder reference is cached again on every relabel, which is the only place it
        // is assigned.
        inputCouponPlaceHolder = tfCoupon.Find("inputCoupon").transform.Find("Placeholder").GetComponent<TextMeshProUGUI>();
        inputCouponPlaceHolder.text = LocalizationText.GetText("setting_coupondesc");
        tfCoupon.Find("btnCoupon").GetChild(0).GetComponent<TextMeshProUGUI>().text = LocalizationText.GetText("setting_couponuse");

        Transform tfMenu = groupMenu.transform;
        tfMenu.Find("btnLang").GetChild(0).GetComponent<TextMeshProUGUI>().text = LocalizationText.GetText("setting_lang");
        tfMenu.Find("btnSave").GetChild(0).GetComponent<TextMeshProUGUI>().text = LocalizationText.GetText("setting_save");
        tfMenu.Find("btnCS").GetChild(0).GetComponent<TextMeshProUGUI>().text = LocalizationText.GetText("setting_cs");
        tfMenu.Find("btnReview").GetChild(0).GetComponent<TextMeshProUGUI>().text = LocalizationText.GetText("setting_review");
        tfMenu.Find("btnCommunity").GetChild(0).GetComponent<TextMeshProUGUI>().text = LocalizationText.GetText("setting_community");

        Transform tfAccount = groupAccount.transform;
        tfAccount.Find("btnLogout").GetChild(0).GetComponent<TextMeshProUGUI>().text = LocalizationText.GetText("all_logout");
        tfAccount.Find("btnDeleteServer").GetChild(0).GetComponent<TextMeshProUGUI>().text = LocalizationText.GetText("setting_deleteserver");
        tfAccount.Find("btnDeleteAccount").GetChild(0).GetComponent<TextMeshProUGUI>().text = LocalizationText.GetText("setting_deleteaccount");

        Transform tfName2 = goPopupName.transform;
        tfName2.Find("txtTitle").GetComponent<TextMeshProUGUI>().text = LocalizationText.GetText("setname_change");
        tfName2.Find("txtMsg").GetComponent<TextMeshProUGUI>().text = LocalizationText.GetText("setname_con2");
        tfName2.Find("inputName").GetChild(0).GetComponent<TextMeshProUGUI>().text = LocalizationText.GetText("setname_con1");
        tfName2.Find("btnNo").GetChild(0).GetComponent<TextMeshProUGUI>().text = LocalizationText.GetText("all_cancel");
        tfName2.Find("btnYes").GetChild(0).GetComponent<TextMeshProUGUI>().text = LocalizationText.GetText("setname_changebtn");

        Transform tfLang = goPopupLang.transform;
        tfLang.Find("txtT").GetComponent<TextMeshProUGUI>().text = LocalizationText.GetText("setting_lang");
        tfLang.Find("btnNo").GetChild(0).GetComponent<TextMeshProUGUI>().text = LocalizationText.GetText("all_cancel");
        tfLang.Find("btnYes").GetChild(0).GetComponent<TextMeshProUGUI>().text = LocalizationText.GetText("all_save");

        tglLangs[0].transform.Find("txt").GetComponent<TextMeshProUGUI>().text = LocalizationText.GetText("setting_langen");
        tglLangs[1].transform.Find("txt").GetComponent<TextMeshProUGUI>().text = LocalizationText.GetText("setting_langko");
        tglLangs[2].transform.Find("txt").GetComponent<TextMeshProUGUI>().text = LocalizationText.GetText("setting_langja");

        goPopupCs.transform.Find("txtT").GetComponent<TextMeshProUGUI>().text = LocalizationText.GetText("setting_cs");
        // The CS popup buttons are labelled in hierarchy order with the play, purchase, suggestion
        // and other texts. The popup needs at least four ButtonIV components below it.
        ButtonIV[] btns = goPopupCs.transform.GetComponentsInChildren<ButtonIV>(true);
        btns[0].transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = LocalizationText.GetText("setting_csplay");
        btns[1].transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = LocalizationText.GetText("setting_cspurchase");
        btns[2].transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = LocalizationText.GetText("setting_cssugg");
        btns[3].transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = LocalizationText.GetText("setting_csetc");
    }

    /// <summary>
    /// Returns true when one settings layer was closed, and false when the screen was never built
    /// or nothing here is open.
    /// </summary>
    public static bool SCloseMenu()
    {
        return curMgr.CloseMenu();
    }

    /// <summary>
    /// Closes one layer per call in a fixed priority: CS popup, then language popup, then name
    /// popup, then the canvas itself. For example, with the name popup open over the canvas, the
    /// first call closes the popup, the second closes the canvas, and the third returns false.
    /// </summary>
    private bool CloseMenu()
    {
        // A value below 0 means Init has never run, so the popup fields are still null and must
        // not be read.
        if (iSelectedTab < 0)
            return false;
        else if (goPopupCs.activeSelf)
        {
            CloseCs();
            return true;
        }
        else if (goPopupLang.activeSelf)
        {
            CloseLang();
            return true;
        }
        else if (goPopupName.activeSelf)
        {
            CloseName();
            return true;
        }
        else if (canvasUI.enabled)
        {
            CloseSetting();
            return true;
        }
        else
            return false;
    }
    #endregion


    #region Class functions
    /// <summary>
    /// Registers the instance so the static wrappers work as soon as Awake has run.
    /// </summary>
    private void Awake()
    {
        curMgr = this;
    }

    // Start is called before the first frame update
    void Start()
    {
        // With vSync off, Application.targetFrameRate (set to 30 or 60 in LoadSettingView) takes
        // effect. Unity ignores the target frame rate while vSync is on.
        QualitySettings.vSyncCount = 0;

        // Takes the first mixer group whose path matches "Bgm". The mixer must contain one,
        // because an empty result throws here before the busy count is released.
        amxgBgm = amxMaster.FindMatchingGroups("Bgm")[0];
        SoundMgr.SSetAmxGroupBgm(amxgBgm);

        LoadSettingSound();
        LoadSettingView();
        // Releases the busy count of 1 from the field initializer. Until this point, OpenSetting
        // and the guarded buttons return early.
        iLoading--;

        // Must come after LoadSettingView, which reads TestMod from storage.
        btnTest.gameObject.SetActive(TestMod);
    }

    /// <summary>
    /// Caches UI references by path under the canvas. It runs once, from the first OpenSetting,
    /// while iSelectedTab is still -1. Any rename in the canvas hierarchy has to be matched here.
    /// </summary>
    private void Init()
    {
        Transform tfCanvas = canvasUI.transform;

        groupGame = tfCanvas.Find("svGame").gameObject;
        sldSounds = groupGame.transform.GetChild(0).GetChild(0).GetComponentsInChildren<Slider>(true);
        ButtonIV[] btns = groupGame.transform.GetChild(0).GetChild(1).GetComponentsInChildren<ButtonIV>(true);
        // The second grid is read in On, Off order. For example, btns[6] and btns[7] become pair 3
        // (low option), so the grid needs at least 14 buttons.
        btnSwitchOns = new ButtonIV[7];
        btnSwitchOffs = new ButtonIV[7];
        for (int i = 0; i < btnSwitchOns.Length; i++)
        {
            btnSwitchOns[i] = btns[i * 2];
            btnSwitchOffs[i] = btns[i * 2 + 1];
        }

        groupAccountSet = tfCanvas.Find("svAccount").gameObject;
        groupName = groupAccountSet.transform.Find("Contents").transform.Find("groupName").gameObject;
        txtName = groupName.transform.Find("txtName").GetComponent<TextMeshProUGUI>();
        txtId = groupName.transform.Find("txtId").GetComponent<TextMeshProUGUI>();
        btnName = groupName.transform.Find("btnName").GetComponent<ButtonIV>();

        groupCoupon = groupAccountSet.transform.Find("Contents").transform.Find("groupCoupon").gameObject;
        inputCoupon = groupCoupon.transform.Find("inputCoupon").GetComponent<TMP_InputField>();

        groupMenu = groupAccountSet.transform.Find("Contents").transform.Find("groupMenu").gameObject;
        groupAccount = groupAccountSet.transform.Find("Contents").transform.Find("groupAccount").gameObject;

        goPopupName = tfCanvas.Find("goPopupName").gameObject;
        inputName = goPopupName.transform.Find("inputName").GetComponent<TMP_InputField>();

        goPopupLang = tfCanvas.Find("goPopupLang").gameObject;
        tglLangs = goPopupLang.transform.Find("wrapper").GetComponentsInChildren<Toggle>(true);

        goPopupCs = tfCanvas.Find("goPopupCS").gameObject;
        groupTest = tfCanvas.Find("groupTest").gameObject;
        btnTestMod = tfCanvas.Find("btnTestMod").GetComponent<ButtonIV>();
        // The first child of the test-mode button is visible only while test mode is off, matching
        // SetTestMod.
        btnTestMod.transform.GetChild(0).gameObject.SetActive(!TestMod);
    }

    /// <summary>
    /// Opens the screen, then picks a tab by event type; any other type keeps whichever tab
    /// OpenSetting left. On a first open, OpenSetting already selects the game tab, so SettingSys
    /// then does nothing because TabGame returns early.
    /// </summary>
    public static void SMoveSetting(TorbeLor.eEventMoveType content)
    {
        curMgr.OpenSetting();
        switch (content)
        {
            case TorbeLor.eEventMoveType.SettingSys:
                curMgr.TabGame();
                break;
            case TorbeLor.eEventMoveType.SettingId:
                curMgr.TabAccount();
                break;
        }
    }

    /// <summary>
    /// Returns without opening while any other operation holds the busy counter, and holds the
    /// counter itself for its own duration.
    /// </summary>
    public void OpenSetting()
    {
        if (iLoading > 0)
            return;

        iLoading++;

        canvasUI.enabled = true;

        // iSelectedTab stays -1 only until TabGame sets it, so this block runs once. Localize must
        // come before TabGame because it fills btnTabs, and before SetSettingSound and
        // SetSettingView because Init fills their arrays.
        if (iSelectedTab < 0)
        {
            //최초1회 세팅할것들
            Init();
            Localize(false);
            SetSettingSound();
            SetSettingView();
            TabGame();
            txtName.text = DataHandler.PlayData.playerName;
            txtId.text = DataHandler.PlayData.userCode;
            // The price label is written only on the first open, so later changes to
            // nameChangePrice do not show until a restart.
            btnName.transform.Find("txtPrice").GetComponent<TextMeshProUGUI>().text = FormatString.TextInt(DataHandler.Const.nameChangePrice);
        }

        //Coupon.활성화시 초기화
        inputCoupon.text = null;
        GameUIMgr.SCloseMenu();

        // Checked on every open because the diamond counts may have changed since the last open.
        // For example, a price of 100 with 60 free and 40 paid diamonds enables the button, while
        // 99 in total disables it.
        btnName.interactable = (DataHandler.Const.nameChangePrice <= DataHandler.Goods.diaFree + DataHandler.Goods.diaPaid);

        SoundMgr.PlaySfx(SoundName.BtnPress);

        iLoading--;
    }

    /// <summary>
    /// Does nothing when already hidden or when busy. Volume changes reach storage only here, on
    /// close.
    /// </summary>
    public void CloseSetting()
    {
        if (!canvasUI.enabled)
            return;

        if (iLoading > 0)
            return;

        iLoading++;

        // Must run before hiding because it also settles the background music flag that
        // OnVolBgmChange left unchanged.
        SaveSoundSettings();

        canvasUI.enabled = false;

        SoundMgr.PlaySfx(SoundName.BtnPress);

        iLoading--;
    }

    /// <summary>
    /// Returns early when this tab is already selected, so a repeated tap does not replay the
    /// sound. Setting iSelectedTab to 0 also tells CloseMenu that the UI has been built.
    /// </summary>
    public void TabGame()
    {
        if (iSelectedTab == 0)
            return;

        iSelectedTab = 0;
        btnTabs[0].interactable = false;
        btnTabs[1].interactable = true;

        // The account child groups are hidden one by one as well as through their parent scroll
        // view, and TabAccount shows them the same way.
        groupGame.SetActive(true);
        groupAccountSet.SetActive(false);
        groupName.SetActive(false);
        groupCoupon.SetActive(false);
        groupMenu.SetActive(false);
        groupAccount.SetActive(false);

        SoundMgr.PlaySfx(SoundName.BtnPress);
    }

    public void TabAccount()
    {
        if (iSelectedTab == 1)
            return;

        iSelectedTab = 1;
        btnTabs[0].interactable = true;
        btnTabs[1].interactable = false;

        groupGame.SetActive(false);
        groupAccountSet.SetActive(true);
        groupName.SetActive(true);
        groupCoupon.SetActive(true);
        groupMenu.SetActive(true);
        groupAccount.SetActive(true);

        // Rechecked here for the same reason as in OpenSetting: the tab can be reopened after
        // diamonds change.
        btnName.interactable = (DataHandler.Const.nameChangePrice <= DataHandler.Goods.diaFree + DataHandler.Goods.diaPaid);

        SoundMgr.PlaySfx(SoundName.BtnPress);
    }
    #endregion


    #region Sound
    /// <summary>
    /// Reapplies the stored volumes from outside. It does nothing when no instance exists.
    /// </summary>
    public static void SLoadSettingSound()
    {
        if (curMgr != null)
            curMgr.LoadSettingSound();
    }

    /// <summary>
    /// Converts each stored linear volume (default 0.75) to decibels with 20·log10(v). For example,
    /// 1 gives 0 dB, 0.75 about -2.5 dB, and 0.5 about -6 dB. A value at or below 0.0001 (that is,
    /// -80 dB) also marks that channel as off in SoundMgr.
    /// </summary>
    private void LoadSettingSound()
    {
        float fbgm = ES3.Load("bgmvol", 0.75f);
        amxMaster.SetFloat("bgmvol", Mathf.Log10(fbgm) * 20);
        SoundMgr.BgmOn = fbgm > 0.0001f;
        float fefc = ES3.Load("efcvol", 0.75f);
        amxMaster.SetFloat("efcvol", Mathf.Log10(fefc) * 20);
        SoundMgr.EfcOn = fefc > 0.0001f;
        float fvoice = ES3.Load("voicevol", 0.75f);
        amxMaster.SetFloat("voicevol", Mathf.Log10(fvoice) * 20);
        SoundMgr.VoiceOn = fvoice > 0.0001f;
    }

    /// <summary>
    /// Only moves the sliders to the stored values; the mixer was already set from the same keys in
    /// Start.
    /// </summary>
    private void SetSettingSound()
    {
        sldSounds[0].value = ES3.Load("bgmvol", 0.75f);
        sldSounds[1].value = ES3.Load("efcvol", 0.75f);
        sldSounds[2].value = ES3.Load("voicevol", 0.75f);
    }

    /// <summary>
    /// Applies the slider to the mixer immediately, but the BGM flag changes only when it is off or
    /// the slider is above 0.0001. Dragging to 0 therefore leaves BgmOn true until
    /// SaveSoundSettings runs on close, while dragging up from 0 while off turns it on at once.
    /// </summary>
    public void OnVolBgmChange()
    {
        amxMaster.SetFloat("bgmvol", Mathf.Log10(sldSounds[0].value) * 20);
        if (!SoundMgr.BgmOn || sldSounds[0].value > 0.0001f)
            SoundMgr.BgmOn = sldSounds[0].value > 0.0001f;
    }

    /// <summary>
    /// Unlike background music, the effects and voice flags follow the slider in both directions
    /// immediately.
    /// </summary>
    public void OnVolEfcChange()
    {
        amxMaster.SetFloat("efcvol", Mathf.Log10(sldSounds[1].value) * 20);
        SoundMgr.EfcOn = sldSounds[1].value > 0.0001f;
    }

    public void OnVolVoiceChange()
    {
        amxMaster.SetFloat("voicevol", Mathf.Log10(sldSounds[2].value) * 20);
        SoundMgr.VoiceOn = sldSounds[2].value > 0.0001f;
    }

    /// <summary>
    /// Settles the deferred background music flag, then stores the raw linear slider values rather
    /// than decibels, so LoadSettingSound can convert them again on the next start.
    /// </summary>
    private void SaveSoundSettings()
    {
        SoundMgr.BgmOn = sldSounds[0].value > 0.0001f;
        ES3.Save("bgmvol", sldSounds[0].value);
        ES3.Save("efcvol", sldSounds[1].value);
        ES3.Save("voicevol", sldSounds[2].value);
    }
    #endregion


    /// <summary>
    /// Pushes each stored option to the manager that owns it at startup; the switch buttons are
    /// synced separately by SetSettingView when the screen is first built. The defaults here decide
    /// first-run behaviour: shake, damage text, skill effect and auto sleep are on, and low option,
    /// both notifications and test mode are off.
    /// </summary>
    private void LoadSettingView()
    {
        IVCameraController.SSetShake(ES3.Load("shake", true));
        BattleMgr.SSetOnDamageText(ES3.Load("dmgtxt", true));
        BattleMgr.SSetOnSkillEffect(ES3.Load("skilleffect", true));
        // Low option caps the frame rate at 30; otherwise the cap is 60.
        Application.targetFrameRate = ES3.Load("lowoption", false) ? 30 : 60;
        SleepModeMgr.SSetAutoSleep(ES3.Load("autosleep", true));
        NotifyMgr.SetNotifiON(ES3.Load("notify", false));
        NotifyMgr.SetnightNotifiON(ES3.Load("nightNotify", false));
        TestMod = ES3.Load("testmod", false);
    }

    /// <summary>
    /// For each key, the On button is disabled when the stored value is true and the Off button
    /// when it is false, so the disabled button marks the current state. For example, a stored
    /// shake value of true gives a non-interactable On and an interactable Off.
    /// </summary>
    private void SetSettingView()
    {
        bool bshake = ES3.Load("shake", true);
        btnSwitchOns[0].interactable = !bshake;
        btnSwitchOffs[0].interactable = bshake;

        bool bdmg = ES3.Load("dmgtxt", true);
        btnSwitchOns[1].interactable = !bdmg;
        btnSwitchOffs[1].interactable = bdmg;

        bool bskill = ES3.Load("skilleffect", true);
        btnSwitchOns[2].interactable = !bskill;
        btnSwitchOffs[2].interactable = bskill;

        bool blowoption = ES3.Load("lowoption", false);
        btnSwitchOns[3].interactable = !blowoption;
        btnSwitchOffs[3].interactable = blowoption;

        bool bautosleep = ES3.Load("autosleep", true);
        btnSwitchOns[4].interactable = !bautosleep;
        btnSwitchOffs[4].interactable = bautosleep;

        bool bnoti = ES3.Load("notify", true);
        btnSwitchOns[5].interactable = !bnoti;
        btnSwitchOffs[5].interactable = bnoti;

        bool bNightNoti = ES3.Load("nightNotify", true);
        btnSwitchOns[6].interactable = !bNightNoti;
        btnSwitchOffs[6].interactable = bNightNoti;
    }

    /// <summary>
    /// A parameterless wrapper, so each button can bind to a single method; both this wrapper and
    /// SwitchShakeOff forward to SwitchShake.
    /// </summary>
    public void SwitchShakeOn()
    {
        SwitchShake(true);
    }
    public void SwitchShakeOff()
    {
        SwitchShake(false);
    }
    /// <summary>
    /// Each private Switch setter does the same three things: flip its pair's interactable state,
    /// apply the value to the owning system, and save under the key that LoadSettingView reads.
    /// Keeping those keys identical is what lets a choice survive a restart.
    /// </summary>
    private void SwitchShake(bool bvalue)
    {
        SoundMgr.PlaySfx(SoundName.BtnPress);

        btnSwitchOns[0].interactable = !bvalue;
        btnSwitchOffs[0].interactable = bvalue;

        IVCameraController.SSetShake(bvalue);
        ES3.Save("shake", bvalue);
    }

    public void SwitchDamageOn()
    {
        SwitchDamage(true);
    }
    public void SwitchDamageOff()
    {
        SwitchDamage(false);
    }
    private void SwitchDamage(bool bvalue)
    {
        btnSwitchOns[1].interactable = !bvalue;
        btnSwitchOffs[1].interactable = bvalue;

        BattleMgr.SSetOnDamageText(bvalue);
        ES3.Save("dmgtxt", bvalue);

        SoundMgr.PlaySfx(SoundName.BtnPress);
    }

    public void SwitchSkillOn()
    {
        SwitchSkill(true);
    }
    public void SwitchSkillOff()
    {
        SwitchSkill(false);
    }
    private void SwitchSkill(bool bvalue)
    {
        btnSwitchOns[2].interactable = !bvalue;
        btnSwitchOffs[2].interactable = bvalue;

        BattleMgr.SSetOnSkillEffect(bvalue);
        ES3.Save("skilleffect", bvalue);

        SoundMgr.PlaySfx(SoundName.BtnPress);
    }

    public void SwitchLowOptionOn()
    {
        SwitchLowOption(true);
    }
    public void SwitchLowOptionOff()
    {
        SwitchLowOption(false);
    }
    /// <summary>
    /// Sets the frame cap directly instead of through a manager: 30 when on and 60 when off, the
    /// same mapping LoadSettingView uses at startup.
    /// </summary>
    private void SwitchLowOption(bool bvalue)
    {
        btnSwitchOns[3].interactable = !bvalue;
        btnSwitchOffs[3].interactable = bvalue;

        if (bvalue)
            Application.targetFrameRate = 30;
        else
            Application.targetFrameRate = 60;

        ES3.Save("lowoption", bvalue);

        SoundMgr.PlaySfx(SoundName.BtnPress);
    }
    /// <summary>
    /// Uses pair 4 and the "autosleep" key, and tells SleepModeMgr of the change at once.
    /// </summary>
    private void SwitchAutoSleep(bool bvalue)
    {
        btnSwitchOns[4].interactable = !bvalue;
        btnSwitchOffs[4].interactable = bvalue;
        SleepModeMgr.SSetAutoSleep(bvalue);
        ES3.Save("autosleep", bvalue);
        SoundMgr.PlaySfx(SoundName.BtnPress);
    }

    public void SwitchAutoSleepOn()
    {
        SwitchAutoSleep(true);
    }
    public void SwitchAutoSleepOff()
    {
        SwitchAutoSleep(false);
    }

    /// <summary>
    /// Uses pair 5 and the "notify" key. StartSwitchNotify writes the same key without touching the
    /// buttons.
    /// </summary>
    private void SwitchNotify(bool bvalue)
    {
        btnSwitchOns[5].interactable = !bvalue;
        btnSwitchOffs[5].interactable = bvalue;
        NotifyMgr.SetNotifiON(bvalue);
        ES3.Save("notify", bvalue);
        SoundMgr.PlaySfx(SoundName.BtnPress);
    }

    public void SwitchNotifyOn()
    {
        SwitchNotify(true);
    }

    public void SwitchNotifyOff()
    {
        SwitchNotify(false);
    }

    /// <summary>
    /// Static and free of UI references, so it can apply and save the notify flag even before the
    /// canvas is built. The switch buttons are not touched; when they are first built,
    /// SetSettingView reads the saved key.
    /// </summary>
    public static void StartSwitchNotify(bool bvalue)
    {
        NotifyMgr.SetNotifiON(bvalue);
        ES3.Save("notify", bvalue);
        SoundMgr.PlaySfx(SoundName.BtnPress);
    }

    private void SwitchNightNotify(bool bvalue)
    {
        btnSwitchOns[6].interactable = !bvalue;
        btnSwitchOffs[6].interactable = bvalue;
        NotifyMgr.SetnightNotifiON(bvalue);
        ES3.Save("nightNotify", bvalue);
        SoundMgr.PlaySfx(SoundName.BtnPress);
    }

    public void SwitchNightNotifyOn()
    {
        SwitchNightNotify(true);
    }

    public void SwitchNightNotifyOff()
    {
        SwitchNightNotify(false);
    }

    /// <summary>
    /// Night notification counterpart of StartSwitchNotify. It writes the same "nightNotify" key
    /// that SwitchNightNotify and LoadSettingView use.
    /// </summary>
    public static void StartSwitchNightNotify(bool bvalue)
    {
        NotifyMgr.SetnightNotifiON(bvalue);
        ES3.Save("nightNotify", bvalue);
        SoundMgr.PlaySfx(SoundName.BtnPress);
    }

    #region GroupAccount-Name
    /// <summary>
    /// Prefills the field with the current name, so submitting without editing is rejected by the
    /// same-name check in BtnNameChange.
    /// </summary>
    public void OpenName()
    {
        SoundMgr.PlaySfx(SoundName.BtnPress);

        inputName.text = DataHandler.PlayData.playerName;

        goPopupName.SetActive(true);
    }

    public void CloseName()
    {
        SoundMgr.PlaySfx(SoundName.BtnPress);
        goPopupName.SetActive(false);
    }

    /// <summary>
    /// Validates locally in a fixed order; each failure shows one popup and returns before anything
    /// is sent. Only a name that passes every check raises the busy count and cover, which
    /// ANameChangeSucc or ANameChangeFail then release.
    /// </summary>
    public void BtnNameChange()
    {
        if (iLoading > 0)
            return;

        // Removes ASCII spaces and ideographic spaces (U+3000) anywhere in the text, not only at
        // the ends. For example, " Ab c " becomes "Abc". The cleaned text is written back, so the
        // field shows what will be sent.
        inputName.text = inputName.text.Trim().Replace(" ", "").Replace("　", "");
        // Emptiness is checked after filtering, so input made only of spaces or filtered
        // characters gets the empty-name message.
        inputName.text = ChatFilter.BanWordFilter.FilterSpChar(inputName.text);

        if (string.IsNullOrEmpty(inputName.text))
        {
            GameUIMgr.SOpenPopup1Button(LocalizationText.GetText("setname_con1"));
            return;
        }

        // The character check runs before the ban-word check, and both show the same
        // "setname_wrong" message.
        if (!SIsAvailName(inputName.text))
        {
            GameUIMgr.SOpenPopup1Button(LocalizationText.GetText("setname_wrong"));
            return;
        }

        //금지어.포함
        if (ChatFilter.BanWordFilter.ContainBanWord(inputName.text))
        {
            GameUIMgr.SOpenPopup1Button(LocalizationText.GetText("setname_wrong"));
            return;
        }

        // Length counts UTF-16 code units after cleaning. For example, with a nameMin of 2, a
        // single Hangul syllable is too short.
        int nameLength = inputName.text.Length;
        if (nameLength < DataHandler.Const.nameMin)
        {
            GameUIMgr.SOpenPopup1Button(LocalizationText.GetText("setname_short"));
            return;
        }

        if (nameLength > DataHandler.Const.nameMax)
        {
            GameUIMgr.SOpenPopup1Button(LocalizationText.GetText("setname_long"));
            return;
        }

        // string.Equals here is ordinal and case-sensitive, so changing only the letter case
        // counts as a new name.
        string oriname = DataHandler.PlayData.playerName;
        if (oriname.Equals(inputName.text))
        {
            GameUIMgr.SOpenPopup1Button(LocalizationText.GetText("error_applied"));
            return;
        }

        // The local diamond check only spares a request; the charged amount comes back from the
        // server in the response.
        if (DataHandler.Dia < DataHandler.Const.nameChangePrice)
        {
            GameUIMgr.SOpenPopup1Button(LocalizationText.GetText("msg_nogood"));
            return;
        }

        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            GameUIMgr.SOpenPopup1Button(LocalizationText.GetText("msg_checknetwork"));
            return;
        }

        SoundMgr.PlaySfx(SoundName.BtnPress);
        // From here on, the counter and cover stay held until one of the two callbacks runs.
        iLoading++;
        CoverCamera.Hold();
        // The cleaned field text is what gets sent.
        TorbeLor.nIdStr snd = new TorbeLor.nIdStr(inputName.text);
        SvConnectManager.Instance.RequestSvPost(true, 0, ZenlaVia.UrlApi.GetUrl("user/rename"), typeof(TorbeLor.nNameChangeReturn), ANameChangeSucc, ANameChangeFail, snd);
    }

    /// <summary>
    /// Accepts a name only if every character is in one of these ranges: ASCII letters and digits,
    /// Cyrillic А..я, Latin Ä..ñ, Hangul syllables, Hiragana and Katakana, Katakana phonetic
    /// extensions, CJK Extension A, CJK ideographs up to U+9FBF, or CJK compatibility ideographs.
    /// An empty string passes, so BtnNameChange checks emptiness first. For example, "Hero7" passes
    /// and "Hero_7" fails at the underscore.
    /// </summary>
    public static bool SIsAvailName(string strname)
    {
        foreach (char c in strname)
        {
            if (c >= 'A' && c <= 'Z')
                continue;
            if (c >= 'a' && c <= 'z')
                continue;
            if (c >= '0' && c <= '9')
                continue;
            if (c >= 'А' && c <= 'я')
                continue;
            if (c >= 'Ä' && c <= 'ñ')
                continue;
            if (c >= '가' && c <= '힣')
                continue;
            if (c >= '\u3040' && c <= '\u30FF')
                continue;
            if (c >= '\u31F0' && c <= '\u31FF')
                continue;
            if (c >= '\u3400' && c <= '\u4DBF')
                continue;
            if (c >= '一' && c <= '\u9FBF')
                continue;
            if (c >= '豈' && c <= '﫿')
                continue;

            return false;
        }

        return true;
    }

    /// <summary>
    /// Only undoes the busy count and cover and shows no message of its own.
    /// </summary>
    private void ANameChangeFail(ZenlaVia.SvError error, object request)
    {
        CoverCamera.Release();
        iLoading--;
    }

    /// <summary>
    /// The response is treated as the source of truth: the currency after the charge and the
    /// accepted name both come from it, not from the typed text.
    /// </summary>
    private void ANameChangeSucc(object result, object request)
    {
        TorbeLor.nNameChangeReturn resultFormat = result as TorbeLor.nNameChangeReturn;
        // A response without currency goes down the failure path, so the cover and counter are
        // still released.
        if (resultFormat == null || resultFormat.playCurrency == null)
        {
            ANameChangeFail(new ZenlaVia.SvError(ZenlaVia.eErrorCode.NULL_OR_EMPTY), request);
            return;
        }

        // The currency is replaced from the response before the button's price check below, so
        // that check sees the balance after the charge.
        DataHandler.SetGoods(resultFormat.playCurrency, false);
        DataHandler.PlayData.playerName = resultFormat.playUser.playerName;
        txtName.text = DataHandler.PlayData.playerName;
        GameUIMgr.SOpenToast(LocalizationText.GetText("msg_changenick"));
        CloseName();
        // Rechecked after the charge; the same diamond sum as OpenSetting decides whether another
        // rename is affordable.
        btnName.interactable = (DataHandler.Const.nameChangePrice <= DataHandler.Goods.diaFree + DataHandler.Goods.diaPaid);
        GameUIMgr.SSetPlayerName();
        ChatMgr.SUpdateNickname();

        CoverCamera.Release();
        iLoading--;
    }
    #endregion


    #region GroupAccount-Coupon
    /// <summary>
    /// Same space removal and filtering as renaming, but with no character-range or length checks;
    /// the code is sent exactly as cleaned.
    /// </summary>
    public void BtnCouponUse()
    {
        if (iLoading > 0)
            return;

        // Writing the cleaned code back to the field means the user sees what was submitted.
        inputCoupon.text = inputCoupon.text.Trim().Replace(" ", "").Replace("　", "");
        inputCoupon.text = ChatFilter.BanWordFilter.FilterSpChar(inputCoupon.text);
        if (string.IsNullOrEmpty(inputCoupon.text))
        {
            GameUIMgr.SOpenPopup1Button(LocalizationText.GetText("setting_coupondesc"));
            return;
        }

        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            GameUIMgr.SOpenPopup1Button(LocalizationText.GetText("msg_checknetwork"));
            return;
        }

        SoundMgr.PlaySfx(SoundName.BtnPress);
        iLoading++;
        CoverCamera.Hold();
        TorbeLor.nCoupon info = new TorbeLor.nCoupon(inputCoupon.text);
        SvConnectManager.Instance.RequestSvPost(true, 0, ZenlaVia.UrlApi.GetUrl("coupon/use"), typeof(TorbeLor.nGoodsGet), ACouponSucc, ACouponFail, info);
    }

    private void ACouponFail(ZenlaVia.SvError error, object request)
    {
        CoverCamera.Release();
        iLoading--;
    }

    /// <summary>
    /// Adds the granted goods along with the new currency, then opens the reward popup; the cover
    /// and counter are released last.
    /// </summary>
    private void ACouponSucc(object result, object request)
    {

        TorbeLor.nGoodsGet resultFormat = result as TorbeLor.nGoodsGet;
        // Both the reward list and the currency must be present; otherwise the failure path
        // releases the cover and counter.
        if (resultFormat == null || resultFormat.playCurrency == null || resultFormat.result == null)
        {
            ACouponFail(new ZenlaVia.SvError(ZenlaVia.eErrorCode.NULL_OR_EMPTY), request);
            return;
        }

        DataHandler.AddGoods(resultFormat.result, resultFormat.playCurrency);

        // 상품 획득 창 오픈
        GameUIMgr.SOpenPopupGoods(resultFormat.result);

        CoverCamera.Release();
        iLoading--;
    }
    #endregion


    #region GroupMenu-BtnSave
    /// <summary>
    /// Holds the counter and cover until SSaveSucc or SSaveFail runs; those are the only methods
    /// here that release them for this path.
    /// </summary>
    public void BtnSave()
    {
        if (iLoading > 0)
            return;

        iLoading++;
        CoverCamera.Hold();
        SingleMgr.SaveDataSetting();
        SoundMgr.PlaySfx(SoundName.BtnPress);
    }

    /// <summary>
    /// Static so the save code can report back without a reference. It dereferences curMgr
    /// directly.
    /// </summary>
    public static void SSaveFail()
    {
        CoverCamera.Release();
        curMgr.iLoading--;
    }

    /// <summary>
    /// Shows the saved message before releasing, then lowers the counter taken in BtnSave.
    /// </summary>
    public static void SSaveSucc()
    {
        GameUIMgr.SOpenPopup1Button(LocalizationText.GetText("msg_saved"));
        CoverCamera.Release();
        curMgr.iLoading--;
    }
    #endregion

    /// <summary>
    /// OpenURL returns nothing to wait on, so the cover is released on a fixed 2-second timer.
    /// Invoke finds RemoveCover by its string name, so renaming that method silently stops the
    /// release.
    /// </summary>
    public void BtnReview()
    {
        if (iLoading > 0)
            return;

        CoverCamera.Hold();
        // The same 2-second timed release is used by BtnCommunity and OpenTerm.
        Invoke("RemoveCover", 2);
        SoundMgr.PlaySfx(SoundName.BtnPress);
        Application.OpenURL(LocalizationText.GetText("url_review_g"));
    }

    #region GroupMenu-BtnCommunity
    public void BtnCommunity()
    {
        if (iLoading > 0)
            return;

        CoverCamera.Hold();
        Invoke("RemoveCover", 2);
        SoundMgr.PlaySfx(SoundName.BtnPress);
        Application.OpenURL(LocalizationText.GetText("url_community"));
    }

    public void OpenTerm()
    {
        if (iLoading > 0)
            return;

        CoverCamera.Hold();
        SoundMgr.PlaySfx(SoundName.BtnPress);
        Invoke("RemoveCover", 2);
        Application.OpenURL(LocalizationText.GetText("url_shopterms"));
    }

    /// <summary>
    /// Target of the string-based Invoke calls above; its name must stay as is.
    /// </summary>
    private void RemoveCover()
    {
        CoverCamera.Release();
    }
    #endregion


    #region Popup - Lang
    /// <summary>
    /// Shows the popup, then marks the saved language's toggle.
    /// </summary>
    public void OpenLang()
    {
        SoundMgr.PlaySfx(SoundName.BtnPress);
        goPopupLang.SetActive(true);
        SetCurLang();
    }

    public void CloseLang()
    {
        SoundMgr.PlaySfx(SoundName.BtnPress);
        goPopupLang.SetActive(false);
    }

    private int[] iLangs = new int[] { 10, 23, 22 };

    /// <summary>
    /// Resets the pending choice to the saved language each time the popup opens, so a choice
    /// dismissed with CloseLang is dropped. Any language other than Korean or Japanese shows the
    /// English toggle. SetIsOnWithoutNotify keeps the toggle callbacks from firing during this
    /// sync.
    /// </summary>
    private void SetCurLang()
    {
        selectedLang = SingleMgr.GetSavedLanguage();
        switch (selectedLang)
        {
            case SystemLanguage.Korean:
                tglLangs[1].SetIsOnWithoutNotify(true);
                break;
            case SystemLanguage.Japanese:
                tglLangs[2].SetIsOnWithoutNotify(true);
                break;
            default:
                tglLangs[0].SetIsOnWithoutNotify(true);
                break;
        }
    }

    /// <summary>
    /// The pending choice. It is written only by SetCurLang and OnBtnLang and is applied by
    /// BtnLangApply.
    /// </summary>
    SystemLanguage selectedLang = SystemLanguage.English;
    public void BtnLangEn()
    {
        SoundMgr.PlaySfx(SoundName.BtnPress);
        OnBtnLang(SystemLanguage.English);
    }

    public void BtnLangKo()
    {
        SoundMgr.PlaySfx(SoundName.BtnPress);
        OnBtnLang(SystemLanguage.Korean);
    }

    public void BtnLangJa()
    {
        SoundMgr.PlaySfx(SoundName.BtnPress);
        OnBtnLang(SystemLanguage.Japanese);
    }

    /// <summary>
    /// Records the choice only; nothing is saved or reloaded until BtnLangApply.
    /// </summary>
    private void OnBtnLang(SystemLanguage lang)
    {
        if (lang == selectedLang)
            return;

        selectedLang = lang;
    }

    /// <summary>
    /// Does nothing when the pending choice equals the saved one, and the popup then stays open.
    /// Otherwise it saves, tells SingleMgr, and downloads the text table; the cover held here is
    /// released in ApplyLang, which both callbacks reach.
    /// </summary>
    public void BtnLangApply()
    {
        if (selectedLang == SingleMgr.GetSavedLanguage())
            return;

        CoverCamera.Hold();
        // The enum is stored as its int value under "language".
        ES3.Save("language", (int)selectedLang);
        SoundMgr.PlaySfx(SoundName.BtnPress);

        SingleMgr.SetLanguage(selectedLang);

        string serverpath = ZenlaVia.UrlApi.GetAssetUrl("Localization.xml");
        // The download runs after SetLanguage so the new content is parsed for the language just
        // set.
        SvConnectManager.Instance.RequestSvString(true, 2, serverpath, ALocalizeSucc, ALocalizeFail);
    }

    /// <summary>
    /// Still runs ApplyLang so the cover is released and the popup closes; the labels then come
    /// from whatever LocalizationText already holds.
    /// </summary>
    private void ALocalizeFail(ZenlaVia.SvError error)
    {
        Debug.LogError("LocalizationText load fail.");
        ApplyLang();
    }

    /// <summary>
    /// An empty body counts as a failure. Otherwise the new content replaces the text table before
    /// everything is relabelled.
    /// </summary>
    private void ALocalizeSucc(string strresult)
    {
        if (string.IsNullOrEmpty(strresult))
        {
            ALocalizeFail(new ZenlaVia.SvError(ZenlaVia.eErrorCode.NULL_OR_EMPTY));
            return;
        }

        LocalizationText.CreateContent(strresult);

        ApplyLang();
    }

    /// <summary>
    /// Relabels this screen in both modes, then asks each listed manager to do the same; a manager
    /// with localized text needs a line here to follow language changes. Localize(false) reads
    /// fields cached by Init, so this path must not run before the first OpenSetting.
    /// </summary>
    private void ApplyLang()
    {
        Localize(true);
        Localize(false);
        BattleMgr.SLocalize();
        GameUIMgr.SReLocalize();
        GameUIMgr.SSetPlayerTitle(DataHandler.PlayData.playerTitle);
        AttendMgr.SReLocalize();
        BagMgr.SReLocalize();
        TreasureMgr.SReLocalize();
        CustomizeMgr.SReLocalize();
        DungeonMgr.SReLocalize();
        EnhanceMgr.SReLocalize();
        EventMgr.SReLocalize();
        GachaMgr.SReLocalize();
        PetMgr.SReLocalize();
        SkillMgr.SReLocalize();
        StageMgr.SReLocalize();
        AdBuffMgr.SReLocalize();
        ChatMgr.SReLocalize();
        NoticeMgr.SReLocalize();
        MailMgr.SReLocalize();
        ShopMgr.SReLocalize();
        PassMgr.SReLocalize();
        ProfileMgr.SReLocalize();
        GoodsInfo.SReLocalize();
        QuestMgr.SReLocalize();
        PvpMgr.SReLocalize();
        SleepModeMgr.SReLocalize();
        MissionMgr.SReLocalize();

        CoverCamera.Release();
        goPopupLang.SetActive(false);
    }
    #endregion


    #region Popup - Cs
    public void OpenCs()
    {
        SoundMgr.PlaySfx(SoundName.BtnPress);
        goPopupCs.SetActive(true);
    }

    public void CloseCs()
    {
        SoundMgr.PlaySfx(SoundName.BtnPress);
        goPopupCs.SetActive(false);
    }

    public void BtnCsPlay()
    {
        SoundMgr.PlaySfx(SoundName.BtnPress);
    }

    public void BtnCsPurchase()
    {
        SoundMgr.PlaySfx(SoundName.BtnPress);
    }

    public void BtnCsSugg()
    {
        SoundMgr.PlaySfx(SoundName.BtnPress);
    }

    public void BtnCsEtc()
    {
        SoundMgr.PlaySfx(SoundName.BtnPress);
    }
    #endregion


    #region GroupAccount-Account
    /// <summary>
    /// Logout is handed to FirebaseLoginMgr, and nothing on this screen changes here.
    /// </summary>
    public void BtnLogout()
    {
        FirebaseLoginMgr.SOnSightOut();
        SoundMgr.PlaySfx(SoundName.BtnPress);
    }

    /// <summary>
    /// Nothing is sent here; the request goes out only from SVDeleteServerTry, once the player
    /// confirms the two-button popup.
    /// </summary>
    public void BtnDeleteServer()
    {
        GameUIMgr.SOpenPopup2Button(LocalizationText.GetText("delete_acc_server"), SVDeleteServerTry);
        SoundMgr.PlaySfx(SoundName.BtnPress);
    }

    public void BtnDeleteAccount()
    {
        GameUIMgr.SOpenPopup2Button(LocalizationText.GetText("delete_acc_all"), SVDeleteAccountTry);
        SoundMgr.PlaySfx(SoundName.BtnPress);
    }

    /// <summary>
    /// The token carries the user token and MainMgr.GetServer(), unlike SVDeleteAccountTry, which
    /// sends the user token alone.
    /// </summary>
    private void SVDeleteServerTry()
    {
        TorbeLor.nToken token = new TorbeLor.nToken(SingleMgr.UserToken, MainMgr.GetServer());
        SvConnectManager.Instance.RequestSvPost(true, 1, ZenlaVia.UrlApi.GetUrl("game/removedata"),
            typeof(TorbeLor.nIdLvInfo), curMgr.ADeleteServerSucc, curMgr.ADeleteServerFail, token, false, true, 0);
    }

    private void ADeleteServerFail(ZenlaVia.SvError error, object request)
    {
        iLoading--;
    }

    /// <summary>
    /// After success, the connection is stopped and the confirm popup's button runs
    /// SingleMgr.GameFinishDate.
    /// </summary>
    private void ADeleteServerSucc(object result, object request)
    {
        GameUIMgr.SOpenPopup1Button(LocalizationText.GetText("delete_acc_server_confirm"), SingleMgr.GameFinishDate);
        CoverCamera.Release();
        SvConnectManager.Instance.StopConnection();
        iLoading--;
    }

    /// <summary>
    /// Same flow as the server deletion, but posted to the account removal endpoint with only the
    /// user token.
    /// </summary>
    private void SVDeleteAccountTry()
    {
        TorbeLor.nToken token = new TorbeLor.nToken(SingleMgr.UserToken);
        SvConnectManager.Instance.RequestSvPost(true, 1, ZenlaVia.UrlApi.GetUrl("game/removeaccount"),
            typeof(TorbeLor.nIdLvInfo), curMgr.ADeleteAccountSucc, curMgr.ADeleteAccountFail, token, false, true, 0);
    }

    private void ADeleteAccountFail(ZenlaVia.SvError error, object request)
    {
        iLoading--;
    }

    private void ADeleteAccountSucc(object result, object request)
    {
        GameUIMgr.SOpenPopup1Button(LocalizationText.GetText("delete_acc_all_confirm"), SingleMgr.GameFinishDate);
        CoverCamera.Release();
        SvConnectManager.Instance.StopConnection();
        iLoading--;
    }
    #endregion


    #region Test
    #region GroupAccount - Test
    public void OpenTest()
    {
        groupTest.SetActive(true);
    }

    /// <summary>
    /// Works only locally: adds 10^20 gold through DataHandler and shows a goods popup built with
    /// the same amount. BigInteger is used because that amount is larger than a long can hold.
    /// </summary>
    public void TestGold()
    {
        DataHandler.AddGold(TorbeLor.eGoodsGetUse.Test, BigInteger.Parse("100000000000000000000"));
        TorbeLor.nGoods[] ngoodsresult = new TorbeLor.nGoods[]
        {
        new TorbeLor.nGoods(100, 11, BigInteger.Parse("100000000000000000000"))
        };
        GameUIMgr.SOpenPopupGoods(ngoodsresult);
    }

    /// <summary>
    /// Each of these grants posts one nGoods to test/property with fixed numbers, which are passed
    /// to the server unchanged. AGetPropertySucc then adds and shows that same posted object.
    /// </summary>
    public void TestDia()
    {
        CoverCamera.Hold();
        TorbeLor.nGoods testProperty = new TorbeLor.nGoods(100, 3, 100000000);

        SvConnectManager.Instance.RequestSvPost(true, 0, ZenlaVia.UrlApi.GetUrl("test/property"),
            typeof(TorbeLor.nGoodsGet), AGetPropertySucc, AGetPropertyFail, testProperty);
    }

    public void TestEnhanceStone()
    {
        CoverCamera.Hold();
        TorbeLor.nGoods testProperty = new TorbeLor.nGoods(100, 13, 10000000);

        SvConnectManager.Instance.RequestSvPost(true, 0, ZenlaVia.UrlApi.GetUrl("test/property"),
            typeof(TorbeLor.nGoodsGet), AGetPropertySucc, AGetPropertyFail, testProperty);
    }
    public void TestAwakenStone()
    {
        CoverCamera.Hold();
        TorbeLor.nGoods testProperty = new TorbeLor.nGoods(100, 14, 1000000);

        SvConnectManager.Instance.RequestSvPost(true, 0, ZenlaVia.UrlApi.GetUrl("test/property"),
            typeof(TorbeLor.nGoodsGet), AGetPropertySucc, AGetPropertyFail, testProperty);
    }

    public void TestChangeStone()
    {
        CoverCamera.Hold();
        TorbeLor.nGoods testProperty = new TorbeLor.nGoods(100, 15, 1000000);

        // 교환소 테스트 시 버튼 초기화
        EnhanceMgr.TestSettingAwakenBtnTrue();

        SvConnectManager.Instance.RequestSvPost(true, 0, ZenlaVia.UrlApi.GetUrl("test/property"),
            typeof(TorbeLor.nGoodsGet), AGetPropertySucc, AGetPropertyFail, testProperty);
    }

    public void TestLvPoint()
    {
        CoverCamera.Hold();
        TorbeLor.nGoods testProperty = new TorbeLor.nGoods(100, 12, 1000);

        SvConnectManager.Instance.RequestSvPost(true, 0, ZenlaVia.UrlApi.GetUrl("test/property"),
            typeof(TorbeLor.nGoodsGet), AGetPropertySucc, AGetPropertyFail, testProperty);
    }

    public void TestPudding()
    {
        CoverCamera.Hold();
        TorbeLor.nGoods testProperty = new TorbeLor.nGoods(100, 16, 100000);

        SvConnectManager.Instance.RequestSvPost(true, 0, ZenlaVia.UrlApi.GetUrl("test/property"),
            typeof(TorbeLor.nGoodsGet), AGetPropertySucc, AGetPropertyFail, testProperty);
    }

    public void TestGachaWeapon()
    {
        CoverCamera.Hold();
        TorbeLor.nGoods testProperty = new TorbeLor.nGoods(100, 20, 500);

        SvConnectManager.Instance.RequestSvPost(true, 0, ZenlaVia.UrlApi.GetUrl("test/property"),
            typeof(TorbeLor.nGoodsGet), AGetPropertySucc, AGetPropertyFail, testProperty);
    }

    public void TestGachaArmor()
    {
        CoverCamera.Hold();
        TorbeLor.nGoods testProperty = new TorbeLor.nGoods(100, 21, 500);

        SvConnectManager.Instance.RequestSvPost(true, 0, ZenlaVia.UrlApi.GetUrl("test/property"),
            typeof(TorbeLor.nGoodsGet), AGetPropertySucc, AGetPropertyFail, testProperty);
    }

    public void TestGachaAcc()
    {
        CoverCamera.Hold();
        TorbeLor.nGoods testProperty = new TorbeLor.nGoods(100, 22, 500);

        SvConnectManager.Instance.RequestSvPost(true, 0, ZenlaVia.UrlApi.GetUrl("test/property"),
            typeof(TorbeLor.nGoodsGet), AGetPropertySucc, AGetPropertyFail, testProperty);
    }

    public void TestGachaTreasure()
    {
        CoverCamera.Hold();
        TorbeLor.nGoods testProperty = new TorbeLor.nGoods(100, 23, 500);

        SvConnectManager.Instance.RequestSvPost(true, 0, ZenlaVia.UrlApi.GetUrl("test/property"),
            typeof(TorbeLor.nGoodsGet), AGetPropertySucc, AGetPropertyFail, testProperty);
    }

    public void TestGearBox()
    {
        CoverCamera.Hold();
        // UnityEngine.Random.Range with int arguments excludes the maximum, so the middle value is
        // 1 to 28.
        TorbeLor.nGoods testProperty = new TorbeLor.nGoods(600, Random.Range(1, 29), 10);

        SvConnectManager.Instance.RequestSvPost(true, 0, ZenlaVia.UrlApi.GetUrl("test/property"),
            typeof(TorbeLor.nGoodsGet), AGetPropertySucc, AGetPropertyFail, testProperty);
    }

    public void TestPetBox()
    {
        CoverCamera.Hold();
        // The same exclusive maximum applies here, giving 100 to 127.
        TorbeLor.nGoods testProperty = new TorbeLor.nGoods(600, Random.Range(100, 128), 10);

        SvConnectManager.Instance.RequestSvPost(true, 0, ZenlaVia.UrlApi.GetUrl("test/property"),
            typeof(TorbeLor.nGoodsGet), AGetPropertySucc, AGetPropertyFail, testProperty);
    }

    public void TestDiaryBox()
    {
        CoverCamera.Hold();
        TorbeLor.nGoods testProperty = new TorbeLor.nGoods(600, 200, 50);

        SvConnectManager.Instance.RequestSvPost(true, 0, ZenlaVia.UrlApi.GetUrl("test/property"),
            typeof(TorbeLor.nGoodsGet), AGetPropertySucc, AGetPropertyFail, testProperty);
    }

    public void TestIris()
    {
    }

    public void TestColorBox()
    {
    }

    /// <summary>
    /// Picks the lowest index from 2 to 20 that is not owned. For example, owning 2 and 3 selects
    /// 4. When all nineteen are owned, it shows "Already Have" and releases the cover without
    /// sending.
    /// </summary>
    public void TestCosCloth()
    {
        CoverCamera.Hold();
        int inum = 2;
        if (DataHandler.GetCosCloth(inum).have)
        {
            inum = 3;
            if (DataHandler.GetCosCloth(inum).have)
            {
                inum = 4;
                if (DataHandler.GetCosCloth(inum).have)
                {
                    inum = 5;
                    if (DataHandler.GetCosCloth(inum).have)
                    {
                        inum = 6;
                        if (DataHandler.GetCosCloth(inum).have)
                        {
                            inum = 7;
                            if (DataHandler.GetCosCloth(inum).have)
                            {
                                inum = 8;
                                if (DataHandler.GetCosCloth(inum).have)
                                {
                                    inum = 9;
                                    if (DataHandler.GetCosCloth(inum).have)
                                    {
                                        inum = 10;
                                        if (DataHandler.GetCosCloth(inum).have)
                                        {
                                            inum = 11;
                                            if (DataHandler.GetCosCloth(inum).have)
                                            {
                                                inum = 12;
                                                if (DataHandler.GetCosCloth(inum).have)
                                                {
                                                    inum = 13;
                                                    if (DataHandler.GetCosCloth(inum).have)
                                                    {
                                                        inum = 14;
                                                        if (DataHandler.GetCosCloth(inum).have)
                                                        {
                                                            inum = 15;
                                                            if (DataHandler.GetCosCloth(inum).have)
                                                            {
                                                                inum = 16;
                                                                if (DataHandler.GetCosCloth(inum).have)
                                                                {
                                                                    inum = 17;
                                                                    if (DataHandler.GetCosCloth(inum).have)
                                                                    {
                                                                        inum = 18;
                                                                        if (DataHandler.GetCosCloth(inum).have)
                                                                        {
                                                                            inum = 19;
                                                                            if (DataHandler.GetCosCloth(inum).have)
                                                                            {
                                                                                inum = 20;
                                                                                if (DataHandler.GetCosCloth(inum).have)
                                                                                {
                                                                                    GameUIMgr.SOpenPopup1Button("Already Have");
                                                                                    CoverCamera.Release();
                                                                                    return;
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        TorbeLor.nGoods testProperty = new TorbeLor.nGoods(421, inum, 1);

        SvConnectManager.Instance.RequestSvPost(true, 0, ZenlaVia.UrlApi.GetUrl("test/property"),
            typeof(TorbeLor.nGoodsGet), AGetPropertySucc, AGetPropertyFail, testProperty);
    }

    /// <summary>
    /// Same lowest-unowned search from 2 to 20 as TestCosCloth, but over weapons and with 422 in
    /// the posted goods.
    /// </summary>
    public void TestCosWeapon()
    {
        CoverCamera.Hold();
        int inum = 2;
        if (DataHandler.GetCosWeapon(inum).have)
        {
            inum = 3;
            if (DataHandler.GetCosWeapon(inum).have)
            {
                inum = 4;
                if (DataHandler.GetCosWeapon(inum).have)
                {
                    inum = 5;
                    if (DataHandler.GetCosWeapon(inum).have)
                    {
                        inum = 6;
                        if (DataHandler.GetCosWeapon(inum).have)
                        {
                            inum = 7;
                            if (DataHandler.GetCosWeapon(inum).have)
                            {
                                inum = 8;
                                if (DataHandler.GetCosWeapon(inum).have)
                                {
                                    inum = 9;
                                    if (DataHandler.GetCosWeapon(inum).have)
                                    {
                                        inum = 10;
                                        if (DataHandler.GetCosWeapon(inum).have)
                                        {
                                            inum = 11;
                                            if (DataHandler.GetCosWeapon(inum).have)
                                            {
                                                inum = 12;
                                                if (DataHandler.GetCosWeapon(inum).have)
                                                {
                                                    inum = 13;
                                                    if (DataHandler.GetCosWeapon(inum).have)
                                                    {
                                                        inum = 14;
                                                        if (DataHandler.GetCosWeapon(inum).have)
                                                        {
                                                            inum = 15;
                                                            if (DataHandler.GetCosWeapon(inum).have)
                                                            {
                                                                inum = 16;
                                                                if (DataHandler.GetCosWeapon(inum).have)
                                                                {
                                                                    inum = 17;
                                                                    if (DataHandler.GetCosWeapon(inum).have)
                                                                    {
                                                                        inum = 18;
                                                                        if (DataHandler.GetCosWeapon(inum).have)
                                                                        {
                                                                            inum = 19;
                                                                            if (DataHandler.GetCosWeapon(inum).have)
                                                                            {
                                                                                inum = 20;
                                                                                if (DataHandler.GetCosWeapon(inum).have)
                                                                                {
                                                                                    GameUIMgr.SOpenPopup1Button("Already Have");
                                                                                    CoverCamera.Release();
                                                                                    return;
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        TorbeLor.nGoods testProperty = new TorbeLor.nGoods(422, inum, 1);

        SvConnectManager.Instance.RequestSvPost(true, 0, ZenlaVia.UrlApi.GetUrl("test/property"),
            typeof(TorbeLor.nGoodsGet), AGetPropertySucc, AGetPropertyFail, testProperty);
    }

    /// <summary>
    /// Takes the first unowned key in the order the dictionary enumerates. inum stays -1 when every
    /// pet is owned, and then nothing is sent.
    /// </summary>
    public void TestPet()
    {
        CoverCamera.Hold();
        int inum = -1;

        Dictionary<int, TorbeLor.dPet> mapPets = DataHandler.GetPets();
        foreach (KeyValuePair<int, TorbeLor.dPet> data in mapPets)
        {
            if (data.Value.have)
                continue;

            inum = data.Key;
            break;
        }
        if (inum < 0)
        {
            GameUIMgr.SOpenPopup1Button("Already Have");
            CoverCamera.Release();
            return;
        }

        TorbeLor.nGoods testProperty = new TorbeLor.nGoods(241, inum, 1);
        SvConnectManager.Instance.RequestSvPost(true, 0, ZenlaVia.UrlApi.GetUrl("test/property"),
            typeof(TorbeLor.nGoodsGet), AGetPropertySucc, AGetPropertyFail, testProperty);
    }

    /// <summary>
    /// A value from 1 to the number of pets. For example, 30 entries give 1 to 30, because the
    /// upper bound passed in is exclusive.
    /// </summary>
    public void TestPetSpirit()
    {
        CoverCamera.Hold();
        Dictionary<int, TorbeLor.dPet> mapPets = DataHandler.GetPets();
        int inumMax = mapPets.Count;
        int instone = Random.Range(1, inumMax + 1);
        TorbeLor.nGoods testProperty = new TorbeLor.nGoods(242, instone, 100);

        SvConnectManager.Instance.RequestSvPost(true, 0, ZenlaVia.UrlApi.GetUrl("test/property"),
            typeof(TorbeLor.nGoodsGet), AGetPropertySucc, AGetPropertyFail, testProperty);
    }

    public void TestTicketGold()
    {
        CoverCamera.Hold();
        TorbeLor.nGoods testProperty = new TorbeLor.nGoods(301, 301, 10);
        SvConnectManager.Instance.RequestSvPost(true, 0, ZenlaVia.UrlApi.GetUrl("test/property"),
            typeof(TorbeLor.nGoodsGet), AGetPropertySucc, AGetPropertyFail, testProperty);
    }

    public void TestTicketPet()
    {
        CoverCamera.Hold();
        TorbeLor.nGoods testProperty = new TorbeLor.nGoods(302, 302, 10);
        SvConnectManager.Instance.RequestSvPost(true, 0, ZenlaVia.UrlApi.GetUrl("test/property"),
            typeof(TorbeLor.nGoodsGet), AGetPropertySucc, AGetPropertyFail, testProperty);
    }

    public void TestTicketEnhance()
    {
        CoverCamera.Hold();
        TorbeLor.nGoods testProperty = new TorbeLor.nGoods(303, 303, 10);
        SvConnectManager.Instance.RequestSvPost(true, 0, ZenlaVia.UrlApi.GetUrl("test/property"),
            typeof(TorbeLor.nGoodsGet), AGetPropertySucc, AGetPropertyFail, testProperty);
    }

    public void TestTicketAwaken()
    {
        CoverCamera.Hold();
        TorbeLor.nGoods testProperty = new TorbeLor.nGoods(304, 304, 10);
        SvConnectManager.Instance.RequestSvPost(true, 0, ZenlaVia.UrlApi.GetUrl("test/property"),
            typeof(TorbeLor.nGoodsGet), AGetPropertySucc, AGetPropertyFail, testProperty);
    }
    public void TestTicketPvp()
    {
        CoverCamera.Hold();
        TorbeLor.nGoods testProperty = new TorbeLor.nGoods(350, 350, 10);
        SvConnectManager.Instance.RequestSvPost(true, 0, ZenlaVia.UrlApi.GetUrl("test/property"),
            typeof(TorbeLor.nGoodsGet), AGetPropertySucc, AGetPropertyFail, testProperty);
    }
    public void TestTicketRelic()
    {
        CoverCamera.Hold();
        TorbeLor.nGoods testProperty = new TorbeLor.nGoods(305, 305, 10);
        SvConnectManager.Instance.RequestSvPost(true, 0, ZenlaVia.UrlApi.GetUrl("test/property"),
            typeof(TorbeLor.nGoodsGet), AGetPropertySucc, AGetPropertyFail, testProperty);
    }

    public void TestLench()
    {
        CoverCamera.Hold();
        TorbeLor.nGoods testProperty = new TorbeLor.nGoods(100, 19, 100000);

        SvConnectManager.Instance.RequestSvPost(true, 0, ZenlaVia.UrlApi.GetUrl("test/property"),
            typeof(TorbeLor.nGoodsGet), AGetPropertySucc, AGetPropertyFail, testProperty);
    }

    /// <summary>
    /// The cover is released here. The busy counter is not used by the grant methods.
    /// </summary>
    private void AGetPropertyFail(ZenlaVia.SvError error, object request)
    {
        GameUIMgr.SOpenPopup1Button("Test Property Fail.");
        CoverCamera.Release();
    }

    /// <summary>
    /// Adds the posted request goods, not a list from the response, together with the response
    /// currency. The request must be the nGoods given to RequestSvPost; otherwise the array holds
    /// null.
    /// </summary>
    private void AGetPropertySucc(object result, object request)
    {
        TorbeLor.nGoodsGet resultFormat = result as TorbeLor.nGoodsGet;
        if (resultFormat == null)
        {
            AGetPropertyFail(new ZenlaVia.SvError(ZenlaVia.eErrorCode.NULL_OR_EMPTY), request);
            return;
        }

        // Wraps the single posted item so the same array feeds both AddGoods and the popup.
        TorbeLor.nGoods[] ngoodsArr = new TorbeLor.nGoods[] { request as TorbeLor.nGoods };

        DataHandler.AddGoods(ngoodsArr, resultFormat.playCurrency);

        GameUIMgr.SOpenPopupGoods(ngoodsArr);

        CoverCamera.Release();
    }

    public static void SGetPetT()
    {
        curMgr.GetPetT();
    }

    /// <summary>
    /// Grants pets 1, 2 and 3 only when none of the three is owned. mapPet must contain keys 1 to
    /// 3, or the indexer throws.
    /// </summary>
    public void GetPetT()
    {
        Dictionary<int, TorbeLor.dPet> mapPet = DataHandler.GetPets();
        for (int i = 0; i < 3; i++)
        {
            if (mapPet[i + 1].have)
                return;
        }

        TorbeLor.nGoods testProperty = new TorbeLor.nGoods(241, 1, 1);
        SvConnectManager.Instance.RequestSvPost(true, 0, ZenlaVia.UrlApi.GetUrl("test/property"),
            typeof(TorbeLor.nGoodsGet), AGetPetSuccT, AGetPetFailT, testProperty);
        // Each pet is added locally right after its request is posted, without waiting for the
        // reply, and the three requests are not chained.
        DataHandler.AddPet(1);

        testProperty = new TorbeLor.nGoods(241, 2, 1);
        SvConnectManager.Instance.RequestSvPost(true, 0, ZenlaVia.UrlApi.GetUrl("test/property"),
            typeof(TorbeLor.nGoodsGet), AGetPetSuccT, AGetPetFailT, testProperty);
        DataHandler.AddPet(2);

        testProperty = new TorbeLor.nGoods(241, 3, 1);
        SvConnectManager.Instance.RequestSvPost(true, 0, ZenlaVia.UrlApi.GetUrl("test/property"),
            typeof(TorbeLor.nGoodsGet), AGetPetSuccT, AGetPetFailT, testProperty);
        DataHandler.AddPet(3);
    }

    private void AGetPetFailT(ZenlaVia.SvError error, object request)
    {
        CoverCamera.Release();
    }

    /// <summary>
    /// Only checks that the response parsed. The pets were already added in GetPetT, so nothing is
    /// applied here.
    /// </summary>
    private void AGetPetSuccT(object result, object request)
    {
        TorbeLor.nGoodsGet resultFormat = result as TorbeLor.nGoodsGet;
        if (resultFormat == null)
        {
            AGetPropertyFail(new ZenlaVia.SvError(ZenlaVia.eErrorCode.NULL_OR_EMPTY), request);
            return;
        }
    }

    public static void STestRefreshDate()
    {
        curMgr.TestRefreshDate();
    }
    /// <summary>
    /// Posts an empty nIdCnt. On success, SingleMgr.GameFinishSvSave takes over.
    /// </summary>
    public void TestRefreshDate()
    {
        TorbeLor.nIdCnt reqFormat = new TorbeLor.nIdCnt();

        SvConnectManager.Instance.RequestSvPost(true, 0, ZenlaVia.UrlApi.GetUrl("test/refresh"),
            typeof(TorbeLor.nIdCnt), ARefreshTodaySucc, ARefreshTodayFail, reqFormat);
    }

    private void ARefreshTodaySucc(object result, object request)
    {
        SingleMgr.GameFinishSvSave();
    }

    private void ARefreshTodayFail(ZenlaVia.SvError error, object request)
    {
        GameUIMgr.SOpenPopup1Button("Test Property Fail.");
        CoverCamera.Release();
    }

    #endregion 

    /// <summary>
    /// Local only: subtracts the whole gold balance and shows a toast; when gold is zero or less,
    /// it does nothing.
    /// </summary>
    public void btnResetGold()
    {
        if (DataHandler.Goods.gold > 0)
        {
            DataHandler.SubGold(DataHandler.Goods.gold);
            GameUIMgr.SOpenToast("Reset Complete");
        }
    }

    /// <summary>
    /// Asks the server to reset the single goods id given. The success callback replaces local
    /// currency with the response.
    /// </summary>
    public void btnResetGoods(int inum)
    {
        TorbeLor.nIdCnt reqFormat = new TorbeLor.nIdCnt(inum);
        CoverCamera.Hold();

        SvConnectManager.Instance.RequestSvPost(true, 0, ZenlaVia.UrlApi.GetUrl("test/resetpropertybyid"),
            typeof(TorbeLor.nGoodsGet), AResetGoodsSucc, AResetGoodsFail, reqFormat);
    }
    public void btnResetGoodsAll()
    {
        TorbeLor.nIdCnt reqFormat = new TorbeLor.nIdCnt();

        CoverCamera.Hold();

        SvConnectManager.Instance.RequestSvPost(true, 0, ZenlaVia.UrlApi.GetUrl("test/resetproperty"),
            typeof(TorbeLor.nGoodsGet), AResetGoodsSucc, AResetGoodsFail, reqFormat);
    }
    /// <summary>
    /// Overwrites local currency with the server's values instead of adjusting it, so local and
    /// server balances match afterwards.
    /// </summary>
    private void AResetGoodsSucc(object result, object request)
    {
        TorbeLor.nGoodsGet resultFormat = result as TorbeLor.nGoodsGet;
        if (resultFormat == null)
        {
            AGetPropertyFail(new ZenlaVia.SvError(ZenlaVia.eErrorCode.NULL_OR_EMPTY), request);
            return;
        }

        DataHandler.SetGoods(resultFormat.playCurrency, false);

        GameUIMgr.SOpenToast("Reset Complete");

        CoverCamera.Release();
    }

    private void AResetGoodsFail(ZenlaVia.SvError error, object request)
    {
        GameUIMgr.SOpenPopup1Button("Test Property Fail.");
        CoverCamera.Release();
    }


    /// <summary>
    /// Flips test mode, shows the test-mode button's first child only while the mode is off, shows
    /// the test entry button only while it is on, and saves the flag so Start restores it.
    /// </summary>
    public void SetTestMod()
    {
        if (!TestMod)
        {
            TestMod = true;
            btnTestMod.transform.GetChild(0).gameObject.SetActive(!TestMod);
            GameUIMgr.SOpenToast("Test Mode On");
            btnTest.gameObject.SetActive(true);
            ES3.Save("testmod", TestMod);
        }
        else
        {
            TestMod = false;
            btnTestMod.transform.GetChild(0).gameObject.SetActive(!TestMod);
            GameUIMgr.SOpenToast("Test Mode Off");
            btnTest.gameObject.SetActive(false);
            ES3.Save("testmod", TestMod);
        }
    }

    /// <summary>
    /// Dereferences curMgr directly, so it must not be called before Awake.
    /// </summary>
    public static bool SGetTest()
    {
        return curMgr.TestMod;
    }

    /// <summary>
    /// Busy counter shared by opening, closing, renaming, the coupon, saving and the link buttons;
    /// any value above 0 makes them return early. It starts at 1 so nothing runs until Start has
    /// loaded settings. Each increment needs a matching decrement on every path, or those actions
    /// stay blocked.
    /// </summary>
    int iLoading = 1;
    /// <summary>
    /// -1 until the first OpenSetting builds the UI, then 0 for the game tab and 1 for the account
    /// tab. CloseMenu relies on -1 to know that the popup fields are still null.
    /// </summary>
    int iSelectedTab = -1;
    /// <summary>
    /// Loaded in LoadSettingView and saved by SetTestMod; it decides whether the test entry button
    /// is shown.
    /// </summary>
    bool TestMod = false;

    #region MissionTest
    /// <summary>
    /// Pauses battle before posting. The busy count is raised and lowered around the post itself,
    /// while the cover stays held until a callback releases it.
    /// </summary>
    public void ResetMission()
    {
        if (iLoading > 0)
            return;
        
        iLoading++;
        CoverCamera.Hold();
        CreatureBase.SetBattlePause(true);

        TorbeLor.nIdCnt info = new TorbeLor.nIdCnt();
        SvConnectManager.Instance.RequestSvPost(true, 0, ZenlaVia.UrlApi.GetUrl("test/resetmission"),
            typeof(TorbeLor.nIdCnt), AResetMissionSucc, AResetMissionFail, info);
        iLoading--;
    }
    private void AResetMissionFail(ZenlaVia.SvError error, object request)
    {
        GameUIMgr.SOpenPopup1Button("Reset Mission Fail.");
        CoverCamera.Release();
    }

    /// <summary>
    /// Shows a popup whose button runs SingleMgr.GameFinishDate, and stops the connection after
    /// releasing the cover.
    /// </summary>
    private void AResetMissionSucc(object result, object request)
    {
        GameUIMgr.SOpenPopup1Button(LocalizationText.GetText("Mission_Reset"), SingleMgr.GameFinishDate);
        CoverCamera.Release();
        SvConnectManager.Instance.StopConnection();
    }
    #endregion


    #endregion
}
