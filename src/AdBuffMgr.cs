/*
 * Runs three advertisement-rewarded buffs: attack, gold drop and experience drop. They share index
 * 0, 1 and 2 through AdNumber in adTimer and in every per-buff UI array. Awake registers one live
 * instance in curMgr, and the static wrappers forward to it. Watching an ad starts a buff, which
 * BuffMgr applies with the current level's table value and adTimer counts down per SUpdateOneSec
 * tick. While a buff runs it gains one experience per tick toward cumulative thresholds from
 * GetSysAdBuffLevel; a level-up posts PlayBuff to the server. UI references are found by child
 * name in Localize, and shop entry 1 with buyCnt 1 switches to a no-ad mode where every buff stays
 * on and no countdown runs.
 */
using DataFormat;
using UnityEngine;
using UnityEngine.UI;

public class AdBuffMgr : MonoBehaviour
{
    /// <summary>
    /// The single registered instance. Every static wrapper and the static StartOn and btnOff
    /// methods dereference it, so they need Awake to have run first; only SLocalize and
    /// SUpdateOneSec check it for null.
    /// </summary>
    private static AdBuffMgr curMgr;

    /// <summary>
    /// Parent whose children named buffatk, buffgold and buffexp hold the main-screen buff buttons.
    /// Each of those must have timer, On and badge children, which Localize(true) looks up.
    /// </summary>
    [SerializeField] private GameObject buttonWrap;

    private ButtonIV btnAtk;
    private ButtonIV btnGold;
    private ButtonIV btnExp;
    private TMPro.TextMeshProUGUI txtTimerAtk;
    private TMPro.TextMeshProUGUI txtTimerGold;
    private TMPro.TextMeshProUGUI txtTimerExp;
    private Transform atkOn;
    private Transform goldOn;
    private Transform expOn;
    /// <summary>
    /// Shared main-screen badge that BadgeActive shows while at least one buff below max level has
    /// enough experience to level up.
    /// </summary>
    [SerializeField] private GameObject adbuffBadge;

    /// <summary>
    /// The enabled state of this canvas doubles as the window-open flag. SwitchBuffIcon only
    /// changes on-icons while it is enabled, and UpdateOneSec refreshes the level-up buttons only
    /// while it is active.
    /// </summary>
    [SerializeField] Canvas canvasUI;
    [SerializeField] private GameObject bg;
    [SerializeField] private GameObject imgAd;

    private TMPro.TextMeshProUGUI buffTitle;

    /// <summary>
    /// Per-buff arrays of length 3 indexed by AdNumber (0 attack, 1 gold, 2 exp), filled by
    /// Localize(false) from the window's tab objects.
    /// </summary>
    GameObject[] buffTabSet = new GameObject[3];
    GameObject[] buffIconOn = new GameObject[3];
    GameObject[] buffIconOff = new GameObject[3];

    TMPro.TextMeshProUGUI txtBuffInfo;
    TMPro.TextMeshProUGUI[] txtBuffLevel = new TMPro.TextMeshProUGUI[3];
    TMPro.TextMeshProUGUI[] txtBuffTitle = new TMPro.TextMeshProUGUI[3];
    TMPro.TextMeshProUGUI[] txtBuffDesc = new TMPro.TextMeshProUGUI[3];
    ButtonIV[] btnBuffAd = new ButtonIV[3];
    TMPro.TextMeshProUGUI[] txtBuffOn = new TMPro.TextMeshProUGUI[3];
    TMPro.TextMeshProUGUI[] txtTimer = new TMPro.TextMeshProUGUI[3];
    /// <summary>
    /// Its values are cast to int and used as indexes into adTimer and all per-buff arrays, so
    /// their order must match the tab and button order in Localize.
    /// </summary>
    public enum AdNumber
    {
        atk, gold, exp
    }
    private AdNumber adNumber;
    TMPro.TextMeshProUGUI[] txtBuffExpNum = new TMPro.TextMeshProUGUI[3];
    Slider[] sldBuffExp = new Slider[3];
    ButtonIV[] btnBuffLvUp = new ButtonIV[3];
    ParticleSystem[] ptcLevelUp = new ParticleSystem[3];
    GameObject[] btnLevelBedge = new GameObject[3];
    TMPro.TextMeshProUGUI[] txtBuffLvUp = new TMPro.TextMeshProUGUI[3];

    GameObject[] badge = new GameObject[3];
    GameObject[] timerInf = new GameObject[3];

    GameObject[] buffMax = new GameObject[3];

    int iLoading = 1;
    /// <summary>
    /// True means the buff window references must be looked up again. Localize(false) clears it and
    /// SReLocalize sets it, so the next StartSettting or BuffWindowOn repeats the lookup.
    /// </summary>
    bool bReLocalize = true;
    /// <summary>
    /// Remaining seconds per buff; any negative value means inactive and is skipped by
    /// UpdateOneSec. StartSettting replaces this array with PlayBuff.adTimer itself, so countdown
    /// writes land directly in the saved data.
    /// </summary>
    int[] adTimer = new int[] { -1, -1, -1 };
    int adTime = 1800; //30분
    /// <summary>
    /// Reassigned in BuffWindowOn from the level table for the current attack, gold and exp levels.
    /// </summary>
    int atkBuff = 1000000;
    int goldDrop = 500000;
    int expDrop = 500000;
    /// <summary>
    /// Set by AdBuffNoAd. While true UpdateOneSec no longer decrements timers, so buffs do not
    /// expire, but experience still accrues on each tick.
    /// </summary>
    bool isNoAd = false;

    /// <summary>
    /// Returns the live array rather than a copy, so writes by a caller change the running
    /// countdowns; throws if no instance is registered.
    /// </summary>
    public static int[] GetAdTImer()
    {
        return curMgr.adTimer;
    }
    int activeBadge = 0;
    /// <summary>
    /// Null-safe entry. bmain true binds the main-screen buttons and refreshes the badge; false
    /// binds the buff window and fills its fixed texts.
    /// </summary>
    public static void SLocalize(bool bmain) { if (curMgr != null) curMgr.Localize(bmain); }
    private void Localize(bool bmain)
    {
        if(bmain)
        {
            btnAtk = buttonWrap.transform.Find("buffatk").GetComponent<ButtonIV>();
            btnGold = buttonWrap.transform.Find("buffgold").GetComponent<ButtonIV>();
            btnExp = buttonWrap.transform.Find("buffexp").GetComponent<ButtonIV>();
            txtTimerAtk = btnAtk.transform.Find("timer").GetComponent<TMPro.TextMeshProUGUI>();
            txtTimerGold = btnGold.transform.Find("timer").GetComponent<TMPro.TextMeshProUGUI>();
            txtTimerExp = btnExp.transform.Find("timer").GetComponent<TMPro.TextMeshProUGUI>();
            atkOn = btnAtk.transform.Find("On");
            goldOn = btnGold.transform.Find("On");
            expOn = btnExp.transform.Find("On");
            for (int i = 0; i < badge.Length; i++)
            {
                badge[i] = new GameObject();
            }
            // Badge order must match AdNumber, since the button lookups above follow attack, gold,
            // exp.
            badge[0] = btnAtk.transform.Find("badge").gameObject;
            badge[1] = btnGold.transform.Find("badge").gameObject;
            badge[2] = btnExp.transform.Find("badge").gameObject;
            // Called last so the shared badge reflects current experience as soon as the buttons
            // are bound.
            BadgeActive();
        }
        else
        {
            // Cleared before the lookups, so later calls skip this branch until SReLocalize sets
            // it again.
            bReLocalize = false;
            buffTabSet[0] = bg.transform.Find("BuffTabSetAtk").gameObject;
            buffTabSet[1] = bg.transform.Find("BuffTabSetGold").gameObject;
            buffTabSet[2] = bg.transform.Find("BuffTabSetExp").gameObject;

            buffTitle = bg.transform.Find("txtT").GetComponent<TMPro.TextMeshProUGUI>();
            bg.transform.Find("txtB").GetComponent<TMPro.TextMeshProUGUI>().text = LocalizationText.GetText("adbuff_adbuff_effect");
            imgAd.transform.Find("imgAd").transform.Find("txtAdTitle").GetComponent<TMPro.TextMeshProUGUI>().text = LocalizationText.GetText("adbuff_img_title");
            imgAd.transform.Find("imgAd").transform.Find("txtAdDescribe").GetComponent<TMPro.TextMeshProUGUI>().text = LocalizationText.GetText("adbuff_img_describe");
            imgAd.transform.Find("imgAd").transform.Find("txtAdPurchase").GetComponent<TMPro.TextMeshProUGUI>().text = LocalizationText.GetText("adbuff_img_purchase");
            buffTitle.text = LocalizationText.GetText("adbuff_title");

            // Every tab must contain children with these exact names. Transform.Find returns null
            // for a missing child, and the chained GetComponent or gameObject access then throws.
            for (int i = 0; i < buffTabSet.Length; i++)
            {
                txtBuffLevel[i] = buffTabSet[i].transform.Find("txtBuffLv").GetComponent<TMPro.TextMeshProUGUI>();
                txtBuffTitle[i] = buffTabSet[i].transform.Find("txtBuffLabel").GetComponent<TMPro.TextMeshProUGUI>();
                txtBuffDesc[i] = buffTabSet[i].transform.Find("txtBuffDesc").GetComponent<TMPro.TextMeshProUGUI>();
                btnBuffAd[i] = buffTabSet[i].transform.Find("btnBuffAd").GetComponent<ButtonIV>();
                // The ad button's label is taken from its first child, not by name.
                txtBuffOn[i] = btnBuffAd[i].transform.GetChild(0).GetComponent<TMPro.TextMeshProUGUI>();
                txtTimer[i] = buffTabSet[i].transform.Find("txtTimer").GetComponent<TMPro.TextMeshProUGUI>();

                txtBuffExpNum[i] = buffTabSet[i].transform.Find("txtExpNum").GetComponent<TMPro.TextMeshProUGUI>();
                sldBuffExp[i] = buffTabSet[i].transform.Find("sldExp").GetComponent<Slider>();
                btnBuffLvUp[i] = buffTabSet[i].transform.Find("btnBuffLvUp").GetComponent<ButtonIV>();
                btnLevelBedge[i] = btnBuffLvUp[i].transform.Find("badge").gameObject;
                txtBuffLvUp[i] = buffTabSet[i].transform.Find("txtBuffLvUp").GetComponent<TMPro.TextMeshProUGUI>();
                buffIconOn[i] = buffTabSet[i].transform.Find("imgOnBufficon").gameObject;
                buffIconOff[i] = buffTabSet[i].transform.Find("imgOffBufficon").gameObject;
                ptcLevelUp[i] = buffTabSet[i].transform.Find("ptcLevelUp").GetComponent<ParticleSystem>();
                timerInf[i] = buffTabSet[i].transform.Find("imgTimerInf").gameObject;
                buffMax[i] = buffTabSet[i].transform.Find("btnBuffMax").gameObject;
            }
            // Descriptions start with a fixed 100; BuffLevelSet overwrites them with the table
            // value each time the window opens.
            for (int i = 0; i < buffTabSet.Length; i++)
            {
                txtBuffOn[i].text = LocalizationText.GetText("adbuff_playad");
                txtBuffLvUp[i].text = LocalizationText.GetText("adbuff_levelup");
                switch (i)
                {
                    case 0:
                        txtBuffTitle[i].text = LocalizationText.GetText("adbuff_atk_buff");
                        txtBuffDesc[i].text = FormatString.StringFormat("{0} + {1} %", LocalizationText.GetText("adbuff_atk_buff_per"), 100);
                        break;
                    case 1:
                        txtBuffTitle[i].text = LocalizationText.GetText("adbuff_gold_buff");
                        txtBuffDesc[i].text = FormatString.StringFormat("{0} + {1} %", LocalizationText.GetText("adbuff_gold_buff_per"), 100);
                        break;
                    case 2:
                        txtBuffTitle[i].text = LocalizationText.GetText("adbuff_exp_buff");
                        txtBuffDesc[i].text = FormatString.StringFormat("{0} + {1} %", LocalizationText.GetText("adbuff_exp_buff_per"), 100);
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Rebinds the main buttons at once and defers rebinding the window to the next StartSettting
    /// or BuffWindowOn by setting bReLocalize.
    /// </summary>
    public static void SReLocalize() { curMgr.Localize(true); curMgr.bReLocalize = true; }
    private void Awake() { curMgr = this; }
    private void Start() { iLoading--; }

    /// <summary>
    /// Restores buff state after data load. With shop entry 1 bought once it enters no-ad mode.
    /// Otherwise it adopts the saved timers and re-applies each buff with seconds left through the
    /// StartOn methods. Those methods never write adTimer, so the restored remaining time is kept
    /// rather than reset to adTime.
    /// </summary>
    public static void StartSettting()
    {
        // Binds the window first because the StartOn methods and AdBuffNoAd write to btnBuffAd,
        // txtBuffOn and txtTimer entries.
        if (curMgr.bReLocalize) curMgr.Localize(false);
        if(DataHandler.GetShop(1).buyCnt == 1)
        {
            curMgr.AdBuffNoAd();
        }
        else
        {
            // Shares the array reference instead of copying. Decrements in UpdateOneSec change
            // PlayBuff.adTimer, which is then saved.
            curMgr.adTimer = DataHandler.PlayBuff.adTimer;
            if (curMgr.adTimer[0] > 0)
            {
                StartOnAdBuffAttack();
            }
            if (curMgr.adTimer[2] > 0)
            {
                StartOnAdBuffExp();
            }
            if (curMgr.adTimer[1] > 0)
            {
                StartOnAdBuffGold();
            }
        }
    }

    public static void SMoveAdbuff() { curMgr.BuffWindowOn(); }
    /// <summary>
    /// Opens the buff window, refreshes level texts and progress bars for all three buffs, and
    /// re-applies no-ad mode if it was bought.
    /// </summary>
    public void BuffWindowOn()
    {
        // On-icons are rebuilt from the off-icons because SwitchBuffIcon leaves on-icons untouched
        // while the canvas is disabled; a hidden off-icon marks a running buff.
        for (int i = 0; i < buffIconOn.Length; i++) buffIconOn[i].SetActive(!buffIconOff[i].activeSelf);
        canvasUI.enabled = true;
        BattleMgr.CloseFailScroll();
        if (bReLocalize) Localize(false);
        // Buff strengths are re-read from the level table for the current levels.
        atkBuff = DataHandler.GetSysAdBuffLevel(DataHandler.PlayBuff.atkLv).atkValue;
        goldDrop = DataHandler.GetSysAdBuffLevel(DataHandler.PlayBuff.goldLv).goldValue;
        expDrop = DataHandler.GetSysAdBuffLevel(DataHandler.PlayBuff.expLv).expValue;
        BuffLevelSet(AdNumber.atk);
        BuffLevelSet(AdNumber.gold);
        BuffLevelSet(AdNumber.exp);
        BuffExpSet(AdNumber.atk);
        BuffExpSet(AdNumber.gold);
        BuffExpSet(AdNumber.exp);
        // In no-ad mode every opening re-runs AdBuffNoAd, which re-applies all three buffs and
        // sets their timers back to adTime. The timers stay frozen there because isNoAd is set.
        if (DataHandler.GetShop(1).buyCnt == 1)
        {
            AdBuffNoAd();
        }
        SoundMgr.PlaySfx(SoundName.BtnPress);
        // Runs after BuffExpSet because that may activate buffMax, which ButtonActive reads to
        // hide the level-up badge.
        ButtonActive();
    }

    public void BuffWindowOff()
    {
        // Closing refreshes missions. On-icons are hidden here since SwitchBuffIcon stops touching
        // them once the canvas is disabled.
        MissionMgr.SRefreshMission();
        canvasUI.enabled = false;
        SoundMgr.PlaySfx(SoundName.BtnPress);
        for (int i = 0; i < buffIconOn.Length; i++) buffIconOn[i].SetActive(false);
    }

    /// <summary>
    /// For each buff, the level-up button is enabled when the cumulative experience reaches the
    /// next level's threshold. For example, at atkLv 2 with table level 3 needing 300, atkExp 320
    /// enables it and shows the badge; atkExp 250 disables both.
    /// </summary>
    public void ButtonActive()
    {
        if (DataHandler.PlayBuff.atkExp >= DataHandler.GetSysAdBuffLevel(DataHandler.PlayBuff.atkLv + 1).exp)
        {
            btnBuffLvUp[0].interactable = true;
            btnLevelBedge[0].SetActive(true);
            // At max level the button stays interactable but its badge is hidden; the length check
            // in the LevelUp methods is what blocks the upgrade.
            if(buffMax[0].activeSelf)
            {
                btnLevelBedge[0].SetActive(false);
            }
        }
        else
        {
            btnBuffLvUp[0].interactable = false;
            btnLevelBedge[0].SetActive(false);
        }

        if (DataHandler.PlayBuff.goldExp >= DataHandler.GetSysAdBuffLevel(DataHandler.PlayBuff.goldLv + 1).exp)
        {
            btnBuffLvUp[1].interactable = true;
            btnLevelBedge[1].SetActive(true);
            if (buffMax[1].activeSelf)
            {
                btnLevelBedge[1].SetActive(false);
            }
        }
        else
        {
            btnBuffLvUp[1].interactable = false;
            btnLevelBedge[1].SetActive(false);
        }

        if (DataHandler.PlayBuff.expExp >= DataHandler.GetSysAdBuffLevel(DataHandler.PlayBuff.expLv + 1).exp)
        {
            btnBuffLvUp[2].interactable = true;
            btnLevelBedge[2].SetActive(true);
            if (buffMax[2].activeSelf)
            {
                btnLevelBedge[2].SetActive(false);
            }
        }
        else
        {
            btnBuffLvUp[2].interactable = false;
            btnLevelBedge[2].SetActive(false);
        }
    }

    /// <summary>
    /// Counts the buffs that can level up, showing the main badge when the count is above zero. A
    /// buff at or past the table length is counted and then uncounted, so it never lights the
    /// badge. activeBadge is reset on both branches, making it a per-call counter. For example,
    /// attack ready, gold ready but at max level, and exp short gives a count of 1, so the badge
    /// shows.
    /// </summary>
    public void BadgeActive()
    {
        if (DataHandler.PlayBuff.atkExp >= DataHandler.GetSysAdBuffLevel(DataHandler.PlayBuff.atkLv + 1).exp)
        {            
            activeBadge++;

            if (DataHandler.PlayBuff.atkLv >= DataHandler.GetSysAdBuffs().Length)
            {
                activeBadge--;
            }
        }

        if (DataHandler.PlayBuff.goldExp >= DataHandler.GetSysAdBuffLevel(DataHandler.PlayBuff.goldLv + 1).exp)
        {
            activeBadge++;
            
            if (DataHandler.PlayBuff.goldLv >= DataHandler.GetSysAdBuffs().Length)
            {
                activeBadge--;
            }
        }

        if (DataHandler.PlayBuff.expExp >= DataHandler.GetSysAdBuffLevel(DataHandler.PlayBuff.expLv + 1).exp)
        {
            activeBadge++;
            
            if (DataHandler.PlayBuff.expLv >= DataHandler.GetSysAdBuffs().Length)
            {
                activeBadge--;
            }
        }
        if(activeBadge>0)
        {
            adbuffBadge.SetActive(true);
            activeBadge = 0;
        }
        else
        {
            adbuffBadge.SetActive(false);
            activeBadge = 0;
        }
    }

    /// <summary>
    /// Re-applies a saved attack buff without touching adTimer, then draws its current remaining
    /// time. Of the three StartOn methods only this one also calls BattleMgr.StatRecalc.
    /// </summary>
    public static void StartOnAdBuffAttack()
    {
        BuffMgr.Instance.OnAdBuff(TorbeLor.eEffectType.AtkBuff, DataHandler.GetSysAdBuffLevel(DataHandler.PlayBuff.atkLv).atkValue, true);
        curMgr.btnAtk.interactable = false;
        curMgr.btnBuffAd[0].interactable = false;
        curMgr.txtBuffOn[0].gameObject.SetActive(false);
        curMgr.atkOn.gameObject.SetActive(true);
        curMgr.txtTimerAtk.gameObject.SetActive(true);
        curMgr.SetTimer((int)AdNumber.atk);
        curMgr.SwitchBuffIcon((int)AdNumber.atk, true);
        BattleMgr.StatRecalc();
        EnhanceMgr.SCalcMyInfoStat();
    }
    public static void StartOnAdBuffGold()
    {
        BuffMgr.Instance.OnAdBuff(TorbeLor.eEffectType.GoldDropRate, DataHandler.GetSysAdBuffLevel(DataHandler.PlayBuff.goldLv).goldValue, true);
        curMgr.btnGold.interactable = false;
        curMgr.btnBuffAd[1].interactable = false;
        curMgr.txtBuffOn[1].gameObject.SetActive(false);
        curMgr.goldOn.gameObject.SetActive(true);
        curMgr.txtTimerGold.gameObject.SetActive(true);
        curMgr.SetTimer((int)AdNumber.gold);
        curMgr.SwitchBuffIcon((int)AdNumber.gold, true);
        EnhanceMgr.SCalcMyInfoStat();
    }
    public static void StartOnAdBuffExp()
    {
        BuffMgr.Instance.OnAdBuff(TorbeLor.eEffectType.ExpDropRate, DataHandler.GetSysAdBuffLevel(DataHandler.PlayBuff.expLv).expValue, true);
        curMgr.btnExp.interactable = false;
        curMgr.btnBuffAd[2].interactable = false;
        curMgr.txtBuffOn[2].gameObject.SetActive(false);
        curMgr.expOn.gameObject.SetActive(true);
        curMgr.txtTimerExp.gameObject.SetActive(true);
        curMgr.SetTimer((int)AdNumber.exp);
        curMgr.SwitchBuffIcon((int)AdNumber.exp, true);
        EnhanceMgr.SCalcMyInfoStat();
    }

    /// <summary>
    /// Only requests a rewarded ad of the attack type and plays the click sound; the buff itself is
    /// applied by SOnAdBuffAttack.
    /// </summary>
    public static void btnOnAdBuffAttack()
    {
        SampleAdsMgr.ShowRewardedAd(SampleAdsMgr.ADRewardType.AdAtkBuff);
        SoundMgr.PlaySfx(SoundName.BtnPress);
    }

    public static void SOnAdBuffAttack() { curMgr.OnAdBuffAttack(); }
    /// <summary>
    /// Applies the attack buff with the current level's table value, disables both attack ad
    /// buttons and shows the running state.
    /// </summary>
    private void OnAdBuffAttack()
    {
        BuffMgr.Instance.OnAdBuff(TorbeLor.eEffectType.AtkBuff, DataHandler.GetSysAdBuffLevel(DataHandler.PlayBuff.atkLv).atkValue, true);
        btnAtk.interactable = false;
        btnBuffAd[0].interactable = false;
        txtBuffOn[0].gameObject.SetActive(false);
        atkOn.gameObject.SetActive(true);
        txtTimerAtk.gameObject.SetActive(true);

        // Set before SetTimer so the first drawn value is the full duration. Writing it again on
        // an already running buff restarts the countdown from 1800.
        adTimer[0] = adTime;
        SetTimer((int)AdNumber.atk);
        SwitchBuffIcon((int)AdNumber.atk, true);
        BattleMgr.StatRecalc();
        EnhanceMgr.SCalcMyInfoStat();
    }

    public static void btnOnAdBuffGold()
    {
        SampleAdsMgr.ShowRewardedAd(SampleAdsMgr.ADRewardType.AdGoldBuff);
        SoundMgr.PlaySfx(SoundName.BtnPress);
    }

    public static void SOnAdBuffGold() { curMgr.OnAdBuffGold(); }
    /// <summary>
    /// Same sequence as OnAdBuffAttack for index 1, but it calls EnhanceMgr.SCalcMyInfoStat without
    /// BattleMgr.StatRecalc.
    /// </summary>
    private void OnAdBuffGold()
    {
        BuffMgr.Instance.OnAdBuff(TorbeLor.eEffectType.GoldDropRate, DataHandler.GetSysAdBuffLevel(DataHandler.PlayBuff.goldLv).goldValue, true);
        btnGold.interactable = false;
        btnBuffAd[1].interactable = false;
        txtBuffOn[1].gameObject.SetActive(false);
        goldOn.gameObject.SetActive(true);
        txtTimerGold.gameObject.SetActive(true);

        adTimer[1] = adTime;
        SetTimer((int)AdNumber.gold);
        SwitchBuffIcon((int)AdNumber.gold, true);
        EnhanceMgr.SCalcMyInfoStat();
    }

    public static void btnOnAdBuffExp()
    {
        SampleAdsMgr.ShowRewardedAd(SampleAdsMgr.ADRewardType.AdExpBuff);
        SoundMgr.PlaySfx(SoundName.BtnPress);
    }

    public static void SOnAdBuffExp() { curMgr.OnAdBuffExp(); }
    /// <summary>
    /// Same sequence as OnAdBuffGold for index 2 with the experience-drop effect and value.
    /// </summary>
    private void OnAdBuffExp()
    {
        BuffMgr.Instance.OnAdBuff(TorbeLor.eEffectType.ExpDropRate, DataHandler.GetSysAdBuffLevel(DataHandler.PlayBuff.expLv).expValue, true);
        btnExp.interactable = false;
        btnBuffAd[2].interactable = false;
        txtBuffOn[2].gameObject.SetActive(false);
        expOn.gameObject.SetActive(true);
        txtTimerExp.gameObject.SetActive(true);

        adTimer[2] = adTime;
        SetTimer((int)AdNumber.exp);
        SwitchBuffIcon((int)AdNumber.exp, true);
        EnhanceMgr.SCalcMyInfoStat();
    }

    /// <summary>
    /// Undoes the attack buff: removes it from BuffMgr, re-enables both ad buttons, hides the timer
    /// and running marker, and restores the play-ad label. adTimer is not changed here.
    /// </summary>
    public static void btnOffAdBuffAttack()
    {
        BuffMgr.Instance.OffAdBuff(TorbeLor.eEffectType.AtkBuff, true);
        curMgr.btnAtk.interactable = true;
        curMgr.btnBuffAd[0].interactable = true;
        curMgr.txtBuffOn[0].gameObject.SetActive(true);
        curMgr.atkOn.gameObject.SetActive(false);
        curMgr.txtTimerAtk.gameObject.SetActive(false);
        curMgr.SwitchBuffIcon((int)AdNumber.atk, false);
        BattleMgr.StatRecalc();
        EnhanceMgr.SCalcMyInfoStat();
        curMgr.txtBuffOn[0].text = LocalizationText.GetText("adbuff_playad");
    }
    public static void btnOffAdBuffGold()
    {
        BuffMgr.Instance.OffAdBuff(TorbeLor.eEffectType.GoldDropRate, true);
        curMgr.btnGold.interactable = true;
        curMgr.btnBuffAd[1].interactable = true;
        curMgr.txtBuffOn[1].gameObject.SetActive(true);
        curMgr.goldOn.gameObject.SetActive(false);
        curMgr.txtTimerGold.gameObject.SetActive(false);
        curMgr.SwitchBuffIcon((int)AdNumber.gold, false);
        EnhanceMgr.SCalcMyInfoStat();
        curMgr.txtBuffOn[1].text = LocalizationText.GetText("adbuff_playad");
    }

    public static void btnOffAdBuffExp()
    {
        BuffMgr.Instance.OffAdBuff(TorbeLor.eEffectType.ExpDropRate, true);
        curMgr.btnExp.interactable = true;
        curMgr.btnBuffAd[2].interactable = true;
        curMgr.txtBuffOn[2].gameObject.SetActive(true);
        curMgr.expOn.gameObject.SetActive(false);
        curMgr.txtTimerExp.gameObject.SetActive(false);
        curMgr.SwitchBuffIcon((int)AdNumber.exp, false);
        EnhanceMgr.SCalcMyInfoStat();
        curMgr.txtBuffOn[2].text = LocalizationText.GetText("adbuff_playad");
    }

    /// <summary>
    /// The off-icon always follows the new state, while the on-icon is changed only while the
    /// window canvas is enabled; BuffWindowOn rebuilds the on-icons when it opens. Indexes outside
    /// 0 to 2 do nothing.
    /// </summary>
    void SwitchBuffIcon(int inum, bool bOn)
    {
        switch (inum)
        {
            case 0:
                if (canvasUI.enabled) buffIconOn[0].gameObject.SetActive(bOn);
                buffIconOff[0].gameObject.SetActive(!bOn);
                break;
            case 1:
                if (canvasUI.enabled) buffIconOn[1].gameObject.SetActive(bOn);
                buffIconOff[1].gameObject.SetActive(!bOn);
                break;
            case 2:
                if (canvasUI.enabled) buffIconOn[2].gameObject.SetActive(bOn);
                buffIconOff[2].gameObject.SetActive(!bOn);
                break;
        }
    }

    /// <summary>
    /// Null-safe tick. Each call counts one unit off every running timer and grants one experience
    /// to each running buff below the cap.
    /// </summary>
    public static void SUpdateOneSec() { if (curMgr != null) curMgr.UpdateOneSec(); }
    private void UpdateOneSec()
    {
        // A paused battle freezes both the countdowns and the experience gain.
        if (CreatureBase.GetBattlePause()) return;


        for (int i = 0; i < adTimer.Length; i++)
        {
            if (adTimer[i] < 0)
            {
                continue;
            }
            // In no-ad mode the decrement is skipped, so the timer never reaches zero and the buff
            // is never switched off here.
            if (adTimer[i] >= 0 && isNoAd == false) adTimer[i]--;
            switch (i)
            {
                case 0:
                    // Experience grows by one per tick only while it is below the max level's
                    // threshold, and the clamp keeps it at that cap. For example, with a cap of
                    // 5000, 4999 becomes 5000 and the next tick skips the increment because 5000
                    // is not below 5000.
                    if(DataHandler.GetSysAdBuffLevel(DataHandler.GetSysAdBuffMaxLevel()).exp > DataHandler.PlayBuff.atkExp)
                    {
                        DataHandler.PlayBuff.atkExp++;
                        if (DataHandler.GetSysAdBuffLevel(DataHandler.GetSysAdBuffMaxLevel()).exp < DataHandler.PlayBuff.atkExp)
                        {
                            DataHandler.PlayBuff.atkExp = DataHandler.GetSysAdBuffLevel(DataHandler.GetSysAdBuffMaxLevel()).exp;
                        }
                        BuffExpSet(AdNumber.atk);
                        BadgeActive();
                    }
                    break;
                case 1:
                    if (DataHandler.GetSysAdBuffLevel(DataHandler.GetSysAdBuffMaxLevel()).exp > DataHandler.PlayBuff.goldExp)
                    {
                        DataHandler.PlayBuff.goldExp++;
                        if (DataHandler.GetSysAdBuffLevel(DataHandler.GetSysAdBuffMaxLevel()).exp < DataHandler.PlayBuff.goldExp)
                        {
                            DataHandler.PlayBuff.goldExp = DataHandler.GetSysAdBuffLevel(DataHandler.GetSysAdBuffMaxLevel()).exp;
                        }
                        BuffExpSet(AdNumber.gold);
                        BadgeActive();
                    }
                    break;
                case 2:
                    if (DataHandler.GetSysAdBuffLevel(DataHandler.GetSysAdBuffMaxLevel()).exp > DataHandler.PlayBuff.expExp)
                    {
                        DataHandler.PlayBuff.expExp++;
                        if(DataHandler.GetSysAdBuffLevel(DataHandler.GetSysAdBuffMaxLevel()).exp < DataHandler.PlayBuff.expExp)
                        {
                            DataHandler.PlayBuff.expExp = DataHandler.GetSysAdBuffLevel(DataHandler.GetSysAdBuffMaxLevel()).exp;
                        }
                        BuffExpSet(AdNumber.exp);
                        BadgeActive();
                    }
                    break;
            }
            // PlayBuff, including the shared adTimer array, is saved after each running buff's
            // step, so one tick can save up to three times.
            DataHandler.PlayBuff.Save(DataHandler.PlayData.server);
            // At zero or below the buff is switched off and the timer text is not redrawn. For
            // example, a timer of 1 drops to 0 on this tick and calls btnOffAdBuffAttack for index
            // 0.
            if (adTimer[i] <= 0)
            {
                switch ((AdNumber)i)
                {
                    case AdNumber.atk:
                        btnOffAdBuffAttack();
                        break;
                    case AdNumber.gold:
                        btnOffAdBuffGold();
                        break;
                    case AdNumber.exp:
                        btnOffAdBuffExp();
                        break;
                }
                continue;
            }
            SetTimer(i);
        }
        // Level-up buttons are refreshed only while the window is visible; BuffWindowOn refreshes
        // them on opening.
        if(canvasUI.isActiveAndEnabled)
        {
            ButtonActive();
        }
    }

    /// <summary>
    /// Redraws both texts for one buff. Under 60 seconds the main-screen text shows seconds,
    /// otherwise whole minutes by integer division, so 1799 gives 29. The window text always
    /// receives minutes and leftover seconds, so 1799 gives 29 and 59 and 65 gives 1 and 5.
    /// </summary>
    void SetTimer(int i)
    {
        if (adTimer[i] < 60)
        {
            switch ((AdNumber)i)
            {
                case AdNumber.atk:
                    txtTimerAtk.text = FormatString.StringFormat("{0}s", adTimer[i]);
                    txtTimer[0].text = FormatString.StringFormat("{0} : {1}", adTimer[i] / 60, adTimer[i] % 60);
                    break;
                case AdNumber.gold:
                    txtTimerGold.text = FormatString.StringFormat("{0}s", adTimer[i]);
                    txtTimer[1].text = FormatString.StringFormat("{0} : {1}", adTimer[i] / 60, adTimer[i] % 60);
                    break;
                case AdNumber.exp:
                    txtTimerExp.text = FormatString.StringFormat("{0}s", adTimer[i]);
                    txtTimer[2].text = FormatString.StringFormat("{0} : {1}", adTimer[i] / 60, adTimer[i] % 60);
                    break;
            }
        }
        else
        {
            switch ((AdNumber)i)
            {
                case AdNumber.atk:
                    txtTimerAtk.text = FormatString.StringFormat("{0:0}m", adTimer[i] / 60);
                    txtTimer[0].text = FormatString.StringFormat("{0} : {1}", adTimer[i] / 60, adTimer[i] % 60);
                    break;
                case AdNumber.gold:
                    txtTimerGold.text = FormatString.StringFormat("{0:0}m", adTimer[i] / 60);
                    txtTimer[1].text = FormatString.StringFormat("{0} : {1}", adTimer[i] / 60, adTimer[i] % 60);
                    break;
                case AdNumber.exp:
                    txtTimerExp.text = FormatString.StringFormat("{0:0}m", adTimer[i] / 60);
                    txtTimer[2].text = FormatString.StringFormat("{0} : {1}", adTimer[i] / 60, adTimer[i] % 60);
                    break;
            }
        }
    }

    public static void SAdBUffNoAd() { curMgr.AdBuffNoAd(); }
    /// <summary>
    /// Switches all three buffs on through the SOn wrappers, which set each timer to adTime. It
    /// then hides the ad promotion, both timer texts and the ad buttons, and shows the
    /// infinite-timer icons. It needs the window references bound first.
    /// </summary>
    public void AdBuffNoAd()
    {
        SOnAdBuffAttack();
        SOnAdBuffGold();
        SOnAdBuffExp();
        imgAd.SetActive(false);
        txtTimerAtk.gameObject.SetActive(false);
        txtTimerGold.gameObject.SetActive(false);
        txtTimerExp.gameObject.SetActive(false);
        for (int i = 0; i < btnBuffAd.Length; i++)
        {
            // Setting isNoAd is what stops UpdateOneSec from counting the timers down.
            isNoAd = true;
            btnBuffAd[i].gameObject.SetActive(false);
            txtTimer[i].gameObject.SetActive(false);
            timerInf[i].SetActive(true);
        }
    }

    /// <summary>
    /// Starts the purchase of the pack key returned by ShopMgr.SSGetSpecialGetPackKey with no
    /// callback, then closes the window.
    /// </summary>
    public void GoAdFreeShop()
    {
        ShopMgr.STryBuy(ShopMgr.SSGetSpecialGetPackKey(), null);
        BuffWindowOff();
    }

    /// <summary>
    /// Writes the level label and a description built from the localized label and the table value
    /// for the current level, formatted by FormatString.TextIntPer0.
    /// </summary>
    public void BuffLevelSet(AdNumber iadnum)
    {
        switch (iadnum)
        {
            case AdNumber.atk:
                txtBuffLevel[(int)iadnum].text = FormatString.StringFormat("Lv. {0}", DataHandler.PlayBuff.atkLv);
                txtBuffDesc[(int)iadnum].text = FormatString.StringFormat("{0} + {1}", LocalizationText.GetText("adbuff_atk_buff_per"), FormatString.TextIntPer0(DataHandler.GetSysAdBuffLevel(DataHandler.PlayBuff.atkLv).atkValue));
                break;
            case AdNumber.gold:
                txtBuffLevel[(int)iadnum].text = FormatString.StringFormat("Lv. {0}", DataHandler.PlayBuff.goldLv);
                txtBuffDesc[(int)iadnum].text = FormatString.StringFormat("{0} + {1}", LocalizationText.GetText("adbuff_gold_buff_per"), FormatString.TextIntPer0(DataHandler.GetSysAdBuffLevel(DataHandler.PlayBuff.goldLv).goldValue));
                break;
            case AdNumber.exp:
                txtBuffLevel[(int)iadnum].text = FormatString.StringFormat("Lv. {0}", DataHandler.PlayBuff.expLv);
                txtBuffDesc[(int)iadnum].text = FormatString.StringFormat("{0} + {1}", LocalizationText.GetText("adbuff_exp_buff_per"), FormatString.TextIntPer0(DataHandler.GetSysAdBuffLevel(DataHandler.PlayBuff.expLv).expValue));
                break;
        }
    }

    /// <summary>
    /// Shows progress inside the current level as experience above the current level's threshold
    /// over the gap to the next threshold. For example, thresholds of 100 and 300 with atkExp 180
    /// show 80 and 200 and set the slider to 0.4. At or past the table length the bar is full, the
    /// text reads MAX in yellow, and buffMax is activated; nothing here deactivates it again.
    /// </summary>
    public void BuffExpSet(AdNumber iadnum)
    {
        TorbeLor.dAdBuff currentLevelExp;
        TorbeLor.dAdBuff firstLevelExp;

        float maxExp = 0f;
        float firstExp = 0f;

        float maxCount = DataHandler.GetSysAdBuffLevel(DataHandler.GetSysAdBuffs().Length).exp - DataHandler.GetSysAdBuffLevel(DataHandler.GetSysAdBuffs().Length -1).exp;

        switch (iadnum)
        {
            case AdNumber.atk:
                currentLevelExp = DataHandler.GetSysAdBuffLevel(DataHandler.PlayBuff.atkLv + 1);
                firstLevelExp = DataHandler.GetSysAdBuffLevel(DataHandler.PlayBuff.atkLv);
                maxExp = currentLevelExp.exp;
                firstExp = firstLevelExp.exp;
                // The progress text is written first and then overwritten by MAX when the level is
                // at the table length.
                txtBuffExpNum[(int)iadnum].text = FormatString.TextCntPer((DataHandler.PlayBuff.atkExp - firstExp).ToString(), (maxExp - firstExp).ToString());
                if(DataHandler.PlayBuff.atkLv >= DataHandler.GetSysAdBuffs().Length)
                {
                    txtBuffExpNum[(int)iadnum].text = "MAX";
                    txtBuffExpNum[(int)iadnum].color = Global.CLR_TextYellow;
                    sldBuffExp[(int)iadnum].value = 1f;
                    buffMax[(int)iadnum].SetActive(true);
                }
                else 
                {
                    sldBuffExp[(int)iadnum].value = (DataHandler.PlayBuff.atkExp - firstExp) / (maxExp - firstExp);
                }
                break;
            case AdNumber.gold:
                currentLevelExp = DataHandler.GetSysAdBuffLevel(DataHandler.PlayBuff.goldLv + 1);
                firstLevelExp = DataHandler.GetSysAdBuffLevel(DataHandler.PlayBuff.goldLv);
                maxExp = currentLevelExp.exp;
                firstExp = firstLevelExp.exp;
                txtBuffExpNum[(int)iadnum].text = FormatString.TextCntPer((DataHandler.PlayBuff.goldExp - firstExp).ToString(), (maxExp - firstExp).ToString());
                if (DataHandler.PlayBuff.goldLv >= DataHandler.GetSysAdBuffs().Length)
                {
                    txtBuffExpNum[(int)iadnum].text = "MAX";
                    txtBuffExpNum[(int)iadnum].color = Global.CLR_TextYellow;
                    sldBuffExp[(int)iadnum].value = 1f;
                    buffMax[(int)iadnum].SetActive(true);
                }
                else
                {
                    sldBuffExp[(int)iadnum].value = (DataHandler.PlayBuff.goldExp - firstExp) / (maxExp - firstExp);
                }
                break;
            case AdNumber.exp:
                currentLevelExp = DataHandler.GetSysAdBuffLevel(DataHandler.PlayBuff.expLv + 1);
                firstLevelExp = DataHandler.GetSysAdBuffLevel(DataHandler.PlayBuff.expLv);
                maxExp = currentLevelExp.exp;
                firstExp = firstLevelExp.exp;
                txtBuffExpNum[(int)iadnum].text = FormatString.TextCntPer((DataHandler.PlayBuff.expExp - firstExp).ToString(), (maxExp - firstExp).ToString());
                if (DataHandler.PlayBuff.expLv >= DataHandler.GetSysAdBuffs().Length)
                {
                    txtBuffExpNum[(int)iadnum].text = "MAX";
                    txtBuffExpNum[(int)iadnum].color = Global.CLR_TextYellow;
                    sldBuffExp[(int)iadnum].value = 1f;
                    buffMax[(int)iadnum].SetActive(true);
                }
                else
                {
                    sldBuffExp[(int)iadnum].value = (DataHandler.PlayBuff.expExp - firstExp) / (maxExp - firstExp);
                }
                break;
        }
    }

    /// <summary>
    /// Levels up only below the table length and only with enough experience. Experience is not
    /// spent: it is cumulative against absolute thresholds. The new value is sent to BuffMgr right
    /// away if the buff is running, then the level is saved to the server.
    /// </summary>
    public void BuffAtkLevelUp()
    {
        if (DataHandler.GetSysAdBuffs().Length > DataHandler.PlayBuff.atkLv)
        {
            if (DataHandler.PlayBuff.atkExp >= DataHandler.GetSysAdBuffLevel(DataHandler.PlayBuff.atkLv + 1).exp)
            {
                ptcLevelUp[0].Play();
                DataHandler.PlayBuff.atkLv++;
                BuffLevelSet(AdNumber.atk);
                BuffExpSet(AdNumber.atk);
                // A running buff is re-applied at once with the new level's value; an inactive one
                // picks it up from the table on its next activation.
                if (adTimer[0] > 0) BuffMgr.Instance.OnAdBuff(TorbeLor.eEffectType.AtkBuff, DataHandler.GetSysAdBuffLevel(DataHandler.PlayBuff.atkLv).atkValue, true);
                BattleMgr.StatRecalc();
                EnhanceMgr.SCalcMyInfoStat();
                SoundMgr.PlaySfx(SoundName.ReinforceSuccess);
                // The raised level is posted to the server through TrySvPlayBuffSave after the
                // local refresh.
                TrySvPlayBuffSave(DataHandler.PlayBuff);
            }
        }

    }
    /// <summary>
    /// Same checks and steps as BuffAtkLevelUp for index 1, and it also calls BattleMgr.StatRecalc.
    /// </summary>
    public void BuffGoldLevelUp()
    {
        if (DataHandler.GetSysAdBuffs().Length > DataHandler.PlayBuff.goldLv)
        {
            if (DataHandler.PlayBuff.goldExp >= DataHandler.GetSysAdBuffLevel(DataHandler.PlayBuff.goldLv + 1).exp)
            {
                ptcLevelUp[1].Play();
                DataHandler.PlayBuff.goldLv++;
                BuffLevelSet(AdNumber.gold);
                BuffExpSet(AdNumber.gold);
                if (adTimer[1] > 0) BuffMgr.Instance.OnAdBuff(TorbeLor.eEffectType.GoldDropRate, DataHandler.GetSysAdBuffLevel(DataHandler.PlayBuff.goldLv).goldValue, true);
                BattleMgr.StatRecalc();
                EnhanceMgr.SCalcMyInfoStat();
                SoundMgr.PlaySfx(SoundName.ReinforceSuccess);
                TrySvPlayBuffSave(DataHandler.PlayBuff);
            }
        }
    }
    /// <summary>
    /// Same checks and steps as BuffAtkLevelUp for index 2 with the experience-drop value.
    /// </summary>
    public void BuffExpLevelUp()
    {
        if (DataHandler.GetSysAdBuffs().Length > DataHandler.PlayBuff.expLv)
        {
            if (DataHandler.PlayBuff.expExp >= DataHandler.GetSysAdBuffLevel(DataHandler.PlayBuff.expLv + 1).exp)
            {
                ptcLevelUp[2].Play();
                DataHandler.PlayBuff.expLv++;
                BuffLevelSet(AdNumber.exp);
                BuffExpSet(AdNumber.exp);
                if (adTimer[2] > 0) BuffMgr.Instance.OnAdBuff(TorbeLor.eEffectType.ExpDropRate, DataHandler.GetSysAdBuffLevel(DataHandler.PlayBuff.expLv).expValue, true);
                BattleMgr.StatRecalc();
                EnhanceMgr.SCalcMyInfoStat();
                SoundMgr.PlaySfx(SoundName.ReinforceSuccess);
                TrySvPlayBuffSave(DataHandler.PlayBuff);
            }
        }
    }

    /// <summary>
    /// Wraps the given data in a new request object stored in adBuffData, replacing any pending
    /// one, and posts it.
    /// </summary>
    public static void TrySvPlayBuffSave(TorbeLor.cAdBuffLevel data)
    {
        curMgr.adBuffData = new TorbeLor.nAdBuffReturn();
        curMgr.adBuffData.playBuff = data;
        curMgr.APlayBuffSave();
    }

    /// <summary>
    /// Request payload kept between the post and its callback; both the success and failure paths
    /// set it back to null.
    /// </summary>
    TorbeLor.nAdBuffReturn adBuffData = null;

    private void APlayBuffSave()
    {
        // Paired with CoverCamera.Release in both callbacks, including a success with an unusable
        // result.
        CoverCamera.Hold();
        // Posts adBuffData to the buff/up route, with nAdBuffReturn as the expected result type
        // and APlayBuffSaveSucc and APlayBuffSaveFail as callbacks.
        SvConnectManager.Instance.RequestSvPost(true, 0, ZenlaVia.UrlApi.GetUrl("buff/up"), typeof(TorbeLor.nAdBuffReturn),
                APlayBuffSaveSucc, APlayBuffSaveFail, this.adBuffData, true, true);
    }

    /// <summary>
    /// Releases the hold and drops the payload; local PlayBuff values, such as a level already
    /// raised, are left as they are.
    /// </summary>
    private void APlayBuffSaveFail(ZenlaVia.SvError error, object request)
    {
        CoverCamera.Release();
        adBuffData = null;
    }
    /// <summary>
    /// A null result or one of another type is sent down the failure path. Otherwise PlayBuff is
    /// saved to its server slot and the level-up buttons and badge are refreshed before the hold is
    /// released.
    /// </summary>
    private void APlayBuffSaveSucc(object result, object request)
    {
        var data = result as TorbeLor.nAdBuffReturn;
        if (data == null)
        {
            APlayBuffSaveFail(new ZenlaVia.SvError(ZenlaVia.eErrorCode.NULL_OR_EMPTY), request);
            return;
        }

        DataHandler.PlayBuff.Save(DataHandler.PlayData.server);
        ButtonActive();
        BadgeActive();
        adBuffData = null;
        CoverCamera.Release();
    }
}
