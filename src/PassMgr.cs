/*
 * Drives a full-screen reward pass panel: a row of pass tabs, page buttons that split a pass's
 * levels into fixed-size pages, a scroller with one cell per level on the page, and claim and buy
 * buttons. Static S-prefixed wrappers forward to the single instance stored in Awake, so other
 * managers can reach it without a reference. The panel's children are looked up lazily on the
 * first OpenPass; tabs then choose the pass and pages choose the level range that the cells read
 * back through SGetLevel and SGetLevelIndex. The iLoading counter serialises actions: it stays
 * raised while a server reward request or a shop purchase is pending, and every completion path
 * lowers it. Badge state on the main button, tabs and pages is recomputed from DataHandler after
 * each change.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using TMPro;
using Gamestrap;
using Spine.Unity;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.AddressableAssets;
using EnhancedUI;
using EnhancedUI.EnhancedScroller;
using ZenlaVia;
using TorbeLor;
using DG.Tweening;


public class PassMgr : MonoBehaviour
{
    /// <summary>
    /// Busy counter; any value above zero blocks opening, closing, claiming and buying. It starts
    /// at 1 and Start lowers it, so the panel cannot open before Start has run.
    /// </summary>
    int iLoading = 1;



    /// <summary>
    /// Set in Awake; every static wrapper works through it.
    /// </summary>
    static PassMgr curMgr;



    /// <summary>
    /// When true, the next OpenPass rewrites the panel texts; SReLocalize sets it after a language
    /// change.
    /// </summary>
    bool bReLocalize = true;

    /// <summary>
    /// True until the first OpenPass has run Init, so the cached child references are null while it
    /// is set.
    /// </summary>
    bool bInitNeed = true;


    /// <summary>
    /// Tab that OpenPass should show; -1 means none requested, which OpenPass turns into 0.
    /// </summary>
    int iMoveToTab = -1;

    /// <summary>
    /// Tab currently shown, -1 before any tab has been chosen, which TabPass uses to skip
    /// re-enabling a previous button.
    /// </summary>
    int iSelectedTab = -1;
    /// <summary>
    /// Pass type of the selected tab: 2 for tab 0, 1 for the other tabs.
    /// </summary>
    int iSelectedType = -1;
    eCondition selectedCond = eCondition.None;

    /// <summary>
    /// Index of the shown page; level indices on screen are offset by iSelectedPage * passUnit.
    /// </summary>
    int iSelectedPage = 0;


    dPass selectedPass = null;



    /// <summary>
    /// True while the selected pass has a limited end or a refresh time before its end, which shows
    /// the countdown text and keeps the shake tween running.
    /// </summary>
    bool bRefreshNeed = false;




    [HeaderAttribute("UI")]
    [SerializeField]
    TextMeshProUGUI txtMainT; GameObject goMainBadge;

    [SerializeField]
    Canvas canvasUI;
    GradientEffect graBg;
    Image imgPass;
    ButtonIV[] btnTabs; GameObject[] goTabBadges;
    ButtonIV[] btnPages; GameObject[] goPageBadges;
    ButtonIV btnGetReward;
    ButtonIV btnBuy; GameObject goPaidLock; TextMeshProUGUI txtBuy;
    TextMeshProUGUI txtTime; RectTransform rtrfTime;
    TextMeshProUGUI txtProgressT, txtProgress, txtDesc1, txtDesc2;




    [SerializeField]
    EScrController escrPass;

    /// <summary>
    /// Separate cell placed outside the scroller that always shows the last level of the current
    /// page.
    /// </summary>
    EScrPass passItemLast;



    /// <summary>
    /// Holds indices 0..n-1 for the scroller cells; TabPage grows or trims it in place before
    /// reloading the scroller.
    /// </summary>
    SmallList<int> passList;


    AsyncOperationHandle<Sprite> handleImg;
    string strPrePath = null;



    /// <summary>
    /// Looping shake tween on the countdown icon, created and killed only through SetSeqTime.
    /// </summary>
    Sequence seqTime = null;


    /// <summary>
    /// Null-checked, so it is safe to call before this manager exists; Localize(true) also caches
    /// goMainBadge, which SetBadge later toggles.
    /// </summary>
    public static void SLocalize(bool bmain) { if (curMgr != null) curMgr.Localize(bmain); }
    void Localize(bool bmain)
    {
        if (bmain)
        {
            txtMainT.text = LocalizationText.GetText("pass_title");

            // The main-screen badge is taken from the title's parent here, so SetBadge needs this
            // call to have run first.
            goMainBadge = txtMainT.transform.parent.Find("badge").gameObject;
        }

        else
        {
            // Cleared first so OpenPass skips relocalising until SReLocalize sets the flag again.
            bReLocalize = false;

            Transform trf = canvasUI.transform;

            trf.Find("txtT").GetComponent<TextMeshProUGUI>().text = LocalizationText.GetText("pass_title");


            // Tab labels use keys built from the tab number, for example tab 0 reads "pass1" and
            // tab 3 reads "pass4".
            for (int i = 0; i < btnTabs.Length; i++)
                btnTabs[i].transform.Find("txt").GetComponent<TextMeshProUGUI>().text = LocalizationText.GetText(FormatString.CombineAllString("pass", (i + 1).ToString()));


            trf.Find("txtfree").GetComponent<TextMeshProUGUI>().text = FormatString.CombineAll(LocalizationText.GetText("all_free"), LocalizationText.GetText("pass_title"));
            trf.Find("txtpaid").GetComponent<TextMeshProUGUI>().text = FormatString.CombineAll(LocalizationText.GetText("all_paid"), LocalizationText.GetText("pass_title"));

            trf.Find("txtBuyTip").GetComponent<TextMeshProUGUI>().text = LocalizationText.GetText("shop_refund2");
            trf.Find("txtBuyTip").GetChild(0).GetChild(0).GetComponent<TextMeshProUGUI>().text = LocalizationText.GetText("all_see");

            btnGetReward.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = LocalizationText.GetText("all_getall");


            // The progress title and description depend on the selected condition, so they are
            // only rewritten once a tab has set one; the key uses the enum's integer value, e.g.
            // "passcond" plus that number.
            if (selectedCond != 0)
            {
                string tcond = ((int)selectedCond).ToString();

                txtProgressT.text = LocalizationText.GetText(FormatString.CombineAllString("passcond", tcond));
                txtDesc1.text = LocalizationText.GetText(FormatString.CombineAllString("passdesc1_", tcond));
            }
        }
    }
    /// <summary>
    /// Only the main title is rewritten at once; the panel texts wait for the next OpenPass through
    /// bReLocalize.
    /// </summary>
    public static void SReLocalize() { curMgr.Localize(true); curMgr.bReLocalize = true; }



    public static bool SCloseMenu() { return curMgr.CloseMenu(); }
    /// <summary>
    /// Returns true only when it actually closed the panel, so the caller can tell whether this
    /// menu consumed the close request.
    /// </summary>
    bool CloseMenu()
    {
        if (bInitNeed) return false;

        if (canvasUI.enabled)
        {
            ClosePass(); return true;
        }

        return false;
    }


    void Awake()
    {
        curMgr = this;
    }


    void Start()
    {
        // Lowers the initial busy count of 1 to 0, enabling OpenPass.
        iLoading--;
    }


    /// <summary>
    /// Caches panel children by their hierarchy names; the tab and page badge arrays are filled in
    /// the same order as their buttons, so index i of each refers to the same tab or page.
    /// </summary>
    void Init()
    {
        Transform trf = canvasUI.transform;


        graBg = trf.Find("back").GetComponent<GradientEffect>();
        imgPass = trf.Find("imgPass").GetComponent<Image>();

        btnTabs = trf.Find("tabWrapLeft").GetComponentsInChildren<ButtonIV>(true);
        goTabBadges = new GameObject[btnTabs.Length];
        for (int i = 0; i < goTabBadges.Length; i++) goTabBadges[i] = btnTabs[i].transform.Find("badge").gameObject;

        btnPages = trf.Find("pages").GetComponentsInChildren<ButtonIV>(true);
        goPageBadges = new GameObject[btnPages.Length];
        for (int i = 0; i < goPageBadges.Length; i++)
        {
            goPageBadges[i] = btnPages[i].transform.Find("badge").gameObject;
            // Page buttons show their 1-based number.
            btnPages[i].transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = (i + 1).ToString();
        }


        txtProgressT = trf.Find("txtProgressT").GetComponent<TextMeshProUGUI>();
        txtProgress = txtProgressT.transform.Find("txtProgress").GetComponent<TextMeshProUGUI>();
        txtDesc1 = trf.Find("txtDesc1").GetComponent<TextMeshProUGUI>();
        txtDesc2 = trf.Find("txtDesc2").GetComponent<TextMeshProUGUI>();
        txtTime = trf.Find("txtTime").GetComponent<TextMeshProUGUI>();
        rtrfTime = txtTime.transform.GetChild(0).GetComponent<RectTransform>();





        goPaidLock = trf.Find("imgplock").gameObject;
        btnBuy = trf.Find("btnBuy").GetComponent<ButtonIV>();
        txtBuy = btnBuy.transform.GetChild(0).GetComponent<TextMeshProUGUI>();

        btnGetReward = trf.Find("btnGetReward").GetComponent<ButtonIV>();




        passList = new SmallList<int>();

        // The scroller keeps using this same list object, so later changes only need a ReloadData.
        escrPass.LoadDatas(passList);


        // This cell is not pooled by the scroller, so it is initialised here by hand.
        passItemLast = trf.Find("PassItem").GetComponent<EScrPass>();
        passItemLast.InitCell();
    }



    #region //UI EVENT

    /// <summary>
    /// Requests tab 0 before opening; returns false without opening while another action is busy.
    /// </summary>
    public static bool SOpenPassEvent()
    { if (curMgr.iLoading > 0) return false; curMgr.iMoveToTab = 0; curMgr.OpenPass(); return true; }
    public void OpenPass()
    {
        // Raised for the whole method so a nested call from a tab handler cannot re-enter.
        if (iLoading > 0) return;
        iLoading++;


        if (bInitNeed)
        {
            bInitNeed = false;

            Init();
        }


        if (bReLocalize) Localize(false);


        // The event tab, tab 0, is only visible while a type-2 pass exists.
        btnTabs[0].gameObject.SetActive(DataHandler.GetPass(2, eCondition.None) != null);

        if (iMoveToTab < 0) iMoveToTab = 0;

        // Falls back to tab 1 when tab 0 was requested but the event tab is hidden.
        if (iMoveToTab == 0 && !btnTabs[0].gameObject.activeSelf) iMoveToTab = 1;


        // A tab change rebuilds everything through TabPass; reopening on the same tab only
        // refreshes badges, timer, cells and progress.
        if (iMoveToTab != iSelectedTab)
        {
            if (iMoveToTab == 0) TabEvent();
            else if (iMoveToTab == 1) TabMonster();
            else if (iMoveToTab == 2) TabLevel();
            else if (iMoveToTab == 3) TabStage();
        }


        else
        {
            SetBadge(false);


            // ClosePass stopped the shake and cleared bRefreshNeed, so the timer state is
            // recomputed here and the tween restarted from off.
            bRefreshNeed = selectedPass.endAt < new System.DateTime(2099, 1, 1) || selectedPass.refreshAt < selectedPass.endAt;
            SetSeqTime(false, bRefreshNeed);


            escrPass.scroller.RefreshActiveCellViews();
            passItemLast.RefreshCellView();

            txtProgress.text = FormatString.TextConditionValue(selectedCond, selectedPass.progress);
        }


        // Resets the shine value to full before the coroutine starts its fade cycle.
        escrPass.SetFloat(1.0f);
        passItemLast.SetFloat(1.0f);
        // Started by name so ClosePass can stop it with StopCoroutine by the same name.
        StartCoroutine("CoShineEffect");


        canvasUI.enabled = true;

        // Hides the main and battle UI while the panel covers the screen; ClosePass turns them
        // back on in the same order.
        GameUIMgr.SSetMainUiOn(false);
        BattleMgr.SSetBattleUiOn(false);
        BattleMgr.SSetClearFailUiOn(false);
        BattleMgr.SSetCameraOn(false);


        SoundMgr.PlaySfx(SoundName.BtnPress, SoundName.none, SoundName.none);


        iLoading--;
    }
    public void ClosePass()
    {
        // Does nothing when already hidden.
        if (!canvasUI.enabled) return;
        if (iLoading > 0) return;
        iLoading++;


        // Passing the current state as previous and false as next kills a running shake tween.
        SetSeqTime(bRefreshNeed, false);
        bRefreshNeed = false;

        StopCoroutine("CoShineEffect");


        canvasUI.enabled = false;

        GameUIMgr.SSetMainUiOn(true);
        BattleMgr.SSetBattleUiOn(true);
        BattleMgr.SSetClearFailUiOn(true);
        BattleMgr.SSetCameraOn(true);


        BattleMgr.SRefreshCharCloth();


        // Forgets the cached image path on close.
        strPrePath = null;


        SoundMgr.PlaySfx(SoundName.BtnPress, SoundName.none, SoundName.none);


        iLoading--;
    }


    /// <summary>
    /// Moves the shake tween from state bprev to bnext: equal states do nothing, true to false
    /// kills it, false to true builds a new one.
    /// </summary>
    void SetSeqTime(bool bprev, bool bnext)
    {
        if (bprev == bnext) return;


        if (bprev)
        {
            // Guarded by bRefreshNeed because seqTime only exists while the previous state was on.
            if (bRefreshNeed) seqTime.Kill();
        }


        else
        {
            Vector3 vec3pos = new Vector3(0.0f, 0.0f, 5.0f), vec3neg = new Vector3(0.0f, 0.0f, -5.0f);
            // One cycle rocks the icon between -5 and +5 degrees around Z for 0.05 + 7 × 0.1 +
            // 0.05 = 0.8 seconds, rests at zero for 1.5 seconds, and loops forever;
            // SetUpdate(true) lets it run independently of Time.timeScale.
            seqTime = DOTween.Sequence().SetUpdate(true)
                .Append(rtrfTime.DOLocalRotate(vec3neg, 0.05f, RotateMode.Fast))
                .Append(rtrfTime.DOLocalRotate(vec3pos, 0.1f, RotateMode.Fast))
                .Append(rtrfTime.DOLocalRotate(vec3neg, 0.1f, RotateMode.Fast))
                .Append(rtrfTime.DOLocalRotate(vec3pos, 0.1f, RotateMode.Fast))
                .Append(rtrfTime.DOLocalRotate(vec3neg, 0.1f, RotateMode.Fast))
                .Append(rtrfTime.DOLocalRotate(vec3pos, 0.1f, RotateMode.Fast))
                .Append(rtrfTime.DOLocalRotate(vec3neg, 0.1f, RotateMode.Fast))
                .Append(rtrfTime.DOLocalRotate(vec3pos, 0.1f, RotateMode.Fast))
                .Append(rtrfTime.DOLocalRotate(Vector3.zero, 0.05f, RotateMode.Fast))
                .AppendInterval(1.5f)
                .SetLoops(-1)
                .Play();
        }
    }
    /// <summary>
    /// Runs while the panel is open and pushes a fading value to every cell, including the separate
    /// last cell.
    /// </summary>
    IEnumerator CoShineEffect()
    {
        float fvalue = 1.0f;


        while (true)
        {
            escrPass.SetFloat(fvalue);
            passItemLast.SetFloat(fvalue);


            yield return YieldInstructionCache.WaitForSeconds(0.05f);
            fvalue -= 0.08f;


            // Starting at 1.0 and dropping 0.08 every 0.05 seconds gives thirteen steps down to
            // about 0.04 in roughly 0.65 seconds; the next step goes below zero, so the value
            // restarts at 1.0 after a 3-second pause.
            if (fvalue < 0.0f)
            {
                fvalue = 1.0f;


                yield return YieldInstructionCache.WaitForSeconds(3.0f);
            }
        }
    }



    /// <summary>
    /// The event tab's condition is read from the type-2 pass itself, while the other tabs have
    /// fixed conditions.
    /// </summary>
    public void TabEvent() { TabPass(0, 2, DataHandler.GetPass(2, eCondition.None).condType); }
    public void TabMonster() { TabPass(1, 1, eCondition.MonsterCnt); }
    public void TabLevel() { TabPass(2, 1, eCondition.PlayerLv); }
    public void TabStage() { TabPass(3, 1, eCondition.StageClear); }
    void TabPass(int index, int passtype, eCondition condtype)
    {
        // Reselecting the shown tab is ignored, so the page is not reset.
        if (iSelectedTab == index) return;


        if (iSelectedTab >= 0)
        {
            // The shown tab's button is disabled to mark it as selected; the previous tab's button
            // becomes clickable again.
            btnTabs[iSelectedTab].interactable = true;
        }


        iMoveToTab = index;
        iSelectedTab = index;
        iSelectedType = passtype;
        selectedCond = condtype;
        string tcond = ((int)selectedCond).ToString();


        btnTabs[iSelectedTab].interactable = false;


        selectedPass = DataHandler.GetPass(iSelectedType, selectedCond);


        // Background colours are stored as 0-255 components and scaled to 0-1 here.
        graBg.top = new Color(selectedPass.bgTop[0] / 255.0f, selectedPass.bgTop[1] / 255.0f, selectedPass.bgTop[2] / 255.0f, 1.0f);
        graBg.bottom = new Color(selectedPass.bgBottom[0] / 255.0f, selectedPass.bgBottom[1] / 255.0f, selectedPass.bgBottom[2] / 255.0f, 1.0f);
        // Toggling the component off and on makes it redraw with the new colours.
        graBg.enabled = false; graBg.enabled = true;


        SetBadge(false);


        SoundMgr.PlaySfx(SoundName.BtnPress, SoundName.none, SoundName.none);



        txtProgressT.text = LocalizationText.GetText(FormatString.CombineAllString("passcond", tcond));
        txtDesc1.text = LocalizationText.GetText(FormatString.CombineAllString("passdesc1_", tcond));


        // Page count rounds up, e.g. 25 levels with passUnit 10 gives (25 - 1) / 10 + 1 = 3; a
        // pass that fits in one unit gets 0, which hides every page button.
        int page = selectedPass.levels.Length <= selectedPass.passUnit ?
            0 : (selectedPass.levels.Length - 1) / selectedPass.passUnit + 1;


        for (int i = 0; i < btnPages.Length; i++)
        {
            btnPages[i].gameObject.SetActive(i < page);
        }


        if (page > 0)
        {
            int tpage = page - 1;


            // Opens the first page not yet fully claimed, comparing the claimed level (paid track
            // if that page was bought, otherwise free) with the page end; with passUnit 10 and
            // page 1's claimed free level at 14, page 1 is opened since 14 < 20. When every page
            // is complete the last page stays selected.
            for (int i = 0; i < page; i++)
            {
                int lvPage = (i + 1) * selectedPass.passUnit;


                if (selectedPass.isPaid[i])
                {
                    if (selectedPass.haveLvPaids[i] < lvPage)
                    {
                        tpage = i;
                        break;
                    }
                }

                else
                {
                    if (selectedPass.haveLvFrees[i] < lvPage)
                    {
                        tpage = i;
                        break;
                    }
                }
            }


            TabPage(tpage);
        }

        else
        {
            TabPage(0);
        }



        txtProgress.text = FormatString.TextConditionValue(selectedCond, selectedPass.progress);


        // The timer shows only for passes ending before 2099-01-01 or refreshing before their end;
        // the previous state is passed in so SetSeqTime starts or stops the tween exactly once.
        bool bnext = selectedPass.endAt < new System.DateTime(2099, 1, 1) || selectedPass.refreshAt < selectedPass.endAt;
        SetSeqTime(bRefreshNeed, bnext);
        bRefreshNeed = bnext;

        if (bRefreshNeed)
        {
            txtTime.text = FormatString.TextLeftTimeDHMS(selectedPass.refreshAt);

            txtTime.gameObject.SetActive(true);
        }

        else
        {
            txtTime.gameObject.SetActive(false);
        }
    }
    public void TabPage(int index)
    {
        // Re-enables the previously shown page button and disables the new one to mark it
        // selected.
        if (iSelectedPage >= 0) btnPages[iSelectedPage].interactable = true;
        iSelectedPage = index;
        if (iSelectedPage >= 0) btnPages[iSelectedPage].interactable = false;


        // The page covers levels [startpass, endpass), clipped to the level count; with 25 levels,
        // passUnit 10 and page 2 that is 20..25, five levels.
        int startpass = iSelectedPage * selectedPass.passUnit;
        int endpass = (iSelectedPage + 1) * selectedPass.passUnit;
        if (endpass > selectedPass.levels.Length) endpass = selectedPass.levels.Length;
        int max = endpass - startpass;


        SoundMgr.PlaySfx(SoundName.BtnPress, SoundName.none, SoundName.none);


        // The last level goes to passItemLast, so the scroller gets one less: five levels give
        // four scroller indices 0-3 and index 4 for the last cell.
        max--;


        while (passList.Count < max) passList.Add(passList.Count);
        while (passList.Count > max) passList.RemoveEnd();


        escrPass.scroller.ReloadData();
        passItemLast.SetData(max);



        // With page buttons visible the claim button follows the page badge, otherwise the tab
        // badge.
        if (btnPages[0].gameObject.activeSelf) btnGetReward.interactable = goPageBadges[iSelectedPage].activeSelf;
        else btnGetReward.interactable = goTabBadges[iSelectedTab].activeSelf;



        // Each page is bought separately, so the buy button and paid lock follow the shown page's
        // paid flag.
        if (selectedPass.isPaid[iSelectedPage])
        {
            txtBuy.text = LocalizationText.GetText("all_buycomp");
            btnBuy.enabled = false;
            goPaidLock.SetActive(false);
        }

        else
        {
            txtBuy.text = DataHandler.GetShopPrice(selectedPass.shopIds[iSelectedPage], 1);
            btnBuy.enabled = true;
            goPaidLock.SetActive(true);
        }
    }


    public static dPass SGetPass() { return curMgr.selectedPass; }


    public static dPassLevel SGetLevel(int index) { return curMgr.GetLevel(index); }
    /// <summary>
    /// Converts a cell's page-local index into the selected pass's level, e.g. index 3 on page 2
    /// with passUnit 10 reads levels[23].
    /// </summary>
    dPassLevel GetLevel(int index)
    {
        int startpass = iSelectedPage * selectedPass.passUnit;

        return selectedPass.levels[index + startpass];
    }


    /// <summary>
    /// Returns the shown page whatever index is passed.
    /// </summary>
    public static int SGetPageIndex(int index) { return curMgr.iSelectedPage; }


    public static int SGetLevelIndex(int index) { return curMgr.GetLevelIndex(index); }
    int GetLevelIndex(int index)
    {
        int startpass = iSelectedPage * selectedPass.passUnit;

        return index + startpass;
    }




    public static void SUpdateOneSec() { if (curMgr != null) curMgr.UpdateOneSec(); }
    /// <summary>
    /// Refreshes the countdown text while the timer is shown.
    /// </summary>
    void UpdateOneSec()
    {
        if (bRefreshNeed) txtTime.text = FormatString.TextLeftTimeDHMS(selectedPass.refreshAt);
    }



    public static void SResetPass() { if (curMgr != null) curMgr.ResetPass(); }
    /// <summary>
    /// Called after pass data changes; when the panel was never built or is hidden, only the main
    /// badge is updated.
    /// </summary>
    void ResetPass()
    {
        if (bInitNeed || !canvasUI.enabled)
        {
            SetBadge(true, -1);

            return;
        }


        iLoading++;


        btnTabs[0].gameObject.SetActive(DataHandler.GetPass(2, eCondition.None) != null);


        // If the event pass disappeared while its tab was shown, the view moves to the monster
        // tab.
        if (iSelectedTab == 0 && !btnTabs[0].gameObject.activeSelf) TabMonster();


        if (selectedPass.isPaid[iSelectedPage])
        {
            txtBuy.text = LocalizationText.GetText("all_buycomp");
            btnBuy.enabled = false;
            goPaidLock.SetActive(false);
        }

        else
        {
            txtBuy.text = DataHandler.GetShopPrice(selectedPass.shopIds[iSelectedPage], 1);
            btnBuy.enabled = true;
            goPaidLock.SetActive(true);
        }


        SetBadge(false);


        escrPass.scroller.RefreshActiveCellViews();
        passItemLast.RefreshCellView();


        iLoading--;
    }
    /// <summary>
    /// Updates the panel in full only when it is visible and showing the pass that changed; any
    /// other pass only affects the main badge.
    /// </summary>
    void RefreshPass(int passtype, eCondition condtype)
    {
        if (canvasUI.enabled && !bInitNeed && passtype == iSelectedType && condtype == selectedCond)
        {
            SetBadge(false, passtype, condtype);


            txtProgress.text = FormatString.TextConditionValue(selectedCond, selectedPass.progress);


            escrPass.scroller.RefreshActiveCellViews();
            passItemLast.RefreshCellView();
        }

        else SetBadge(true, passtype, condtype);
    }
    public static void SSetBadge(bool bmainonly, int passtype = -1, eCondition condtype = 0) { if (curMgr != null) curMgr.SetBadge(bmainonly, passtype, condtype); }
    /// <summary>
    /// With bmainonly it only decides the main badge and stops at the first pass with a reward
    /// ready; otherwise it recalculates tab and page badges and the claim button. A passtype below
    /// zero means all passes; a condtype of zero means all conditions.
    /// </summary>
    void SetBadge(bool bmainonly, int passtype = -1, eCondition condtype = 0)
    {

        if (bmainonly)
        {
            // The event pass is checked first, then the three condition passes, calculating
            // progress before each availability check.
            if (DataHandler.GetPass(2, eCondition.None) != null)
            {
                DataHandler.CalcPassProgress(2, eCondition.None);

                bool eventbtn = DataHandler.IsPassRewAvail(2, eCondition.None);
                if (eventbtn)
                {
                    goMainBadge.SetActive(true); return;
                }
            }


            eCondition[] econdArray = new eCondition[] { eCondition.MonsterCnt, eCondition.PlayerLv, eCondition.StageClear };
            for (int i = 0; i < econdArray.Length; i++)
            {
                DataHandler.CalcPassProgress(1, econdArray[i]);

                bool passbtn = DataHandler.IsPassRewAvail(1, econdArray[i]);
                if (passbtn)
                {
                    goMainBadge.SetActive(true); return;
                }
            }


            goMainBadge.SetActive(false);
        }

        else
        {
            bool bmain = false;
            // When only one condition is rechecked, other passes keep whatever they last
            // contributed to the main badge, so it starts from the badge's current state.
            if (condtype != 0) bmain = goMainBadge.activeSelf;


            // Tab 0 belongs to the type-2 pass and is only touched when that pass exists.
            if (DataHandler.GetPass(2, eCondition.None) != null && (passtype < 0 || passtype == 2))
            {
                DataHandler.CalcPassProgress(2, condtype);

                bool eventbtn = DataHandler.IsPassRewAvail(2, condtype);
                bmain |= eventbtn;
                goTabBadges[0].SetActive(eventbtn);
            }


            if (passtype < 0 || passtype == 1)
            {
                eCondition[] econdArray = new eCondition[] { eCondition.MonsterCnt, eCondition.PlayerLv, eCondition.StageClear };

                for (int i = 0; i < econdArray.Length; i++)
                {
                    // The array order matches tabs 1-3, so goTabBadges[i + 1] is the badge of the
                    // tab for econdArray[i].
                    if (condtype != 0 && condtype != econdArray[i]) continue;


                    DataHandler.CalcPassProgress(1, econdArray[i]);


                    bool passbtn = DataHandler.IsPassRewAvail(1, econdArray[i]);
                    bmain |= passbtn;
                    goTabBadges[i + 1].SetActive(passbtn);
                }
            }



            // Page badges are only needed when the selected pass has more levels than one page
            // holds; each page's badge reflects whether that page has a claimable reward.
            if (selectedPass.passUnit < selectedPass.levels.Length)
            {
                int len = selectedPass.haveLvFrees.Length;
                for (int i = 0; i < len; i++)
                {
                    goPageBadges[i].SetActive(DataHandler.IsPassRewAvail(selectedPass.passType, selectedPass.condType, i));
                }

                btnGetReward.interactable = goPageBadges[iSelectedPage].activeSelf;
            }

            else
            {
                btnGetReward.interactable = goTabBadges[iSelectedTab].activeSelf;
            }


            goMainBadge.SetActive(bmain);
        }
    }





    public static void SGetPassReward() { curMgr.GetPassReward(); }
    /// <summary>
    /// Claims every available reward on the shown page through the server; iLoading and the camera
    /// hold stay raised until APassRewardSucc or APassRewardFail releases them.
    /// </summary>
    public void GetPassReward()
    {
        if (iLoading > 0) return;

        // With no network a popup is shown and nothing is locked.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            GameUIMgr.SOpenPopup1Button(LocalizationText.GetText("msg_checknetwork"));

            return;
        }


        iLoading++;


        // Each Hold here is matched by exactly one Release in the success or failure callback.
        CoverCamera.Hold();


        DataHandler.CalcPassProgress(iSelectedType, selectedCond);
        txtProgress.text = FormatString.TextConditionValue(selectedCond, selectedPass.progress);


        nIdLvInfo request = new nIdLvInfo();

        request.sid = selectedPass.id;
        request.cnt = iSelectedPage;
        // The claim is capped at the page end, e.g. passUnit 10, page 1 and available level 27
        // send level 20.
        request.lv = selectedPass.availLevel;


        int lvPage = (iSelectedPage + 1) * selectedPass.passUnit;
        if (request.lv > lvPage) request.lv = lvPage;


        SoundMgr.PlaySfx(SoundName.BtnPress, SoundName.none, SoundName.none);


        SvConnectManager.Instance.RequestSvPost(true, 0, UrlApi.GetUrl("pass/reward"), typeof(nPassRewardReturn), APassRewardSucc, APassRewardFail, request);
    }
    void APassRewardFail(SvError error, object request)
    {
        CoverCamera.Release();
        iLoading--;
    }
    /// <summary>
    /// A response of the wrong type is treated as a failure, which releases the hold and busy
    /// count.
    /// </summary>
    void APassRewardSucc(object result, object request)
    {
        nPassRewardReturn response = result as nPassRewardReturn;
        if (response == null) { APassRewardFail(new SvError(eErrorCode.NULL_OR_EMPTY), request); return; }


        DataHandler.AddGoods(response.result, response.playCurrency, true);


        int lvPage = (iSelectedPage + 1) * selectedPass.passUnit;
        // Records the claim up to whichever is lower, the page end or the available level,
        // matching the level sent in the request.
        if (lvPage > selectedPass.availLevel) lvPage = selectedPass.availLevel;

        DataHandler.RecvPassReward(iSelectedType, selectedCond, iSelectedPage, lvPage);

        SetBadge(false);


        escrPass.scroller.RefreshActiveCellViews();
        passItemLast.RefreshCellView();


        // Saves locally only after the reward and the claimed state have both been applied.
        DataHandler.SaveData();


        GameUIMgr.SOpenPopupGoods(response.result);


        CoverCamera.Release();
        iLoading--;
    }


    /// <summary>
    /// Starts a purchase of the shown page; the busy count and camera hold are released by
    /// SuccBuyPass or FailBuyPass.
    /// </summary>
    public void BuyPass()
    {
        if (iLoading > 0) return;
        // A negative shop id means the page has no purchase, so nothing is locked.
        if (selectedPass.shopIds[iSelectedPage] < 0) return;
        iLoading++;


        CoverCamera.Hold();


        SoundMgr.PlaySfx(SoundName.BtnPress, SoundName.none, SoundName.none);


        // Disabled during the purchase so it cannot be pressed twice; FailBuyPass turns it back
        // on.
        btnBuy.enabled = false;


        ShopMgr.STryBuy(selectedPass.shopIds[iSelectedPage]);
    }


    public static void SSuccBuyPass(int passid, int pageindex) { if (curMgr != null) curMgr.SuccBuyPass(passid, pageindex); }
    /// <summary>
    /// Marks the bought page as paid in DataHandler, then refreshes the panel only if that pass is
    /// the one shown.
    /// </summary>
    void SuccBuyPass(int passid, int pageindex)
    {
        txtBuy.text = LocalizationText.GetText("all_buycomp");
        btnBuy.enabled = false;
        goPaidLock.SetActive(false);


        dPass pass = DataHandler.GetPassById(passid);


        DataHandler.BuyPass(pass.passType, pass.condType, pageindex);


        RefreshPass(pass.passType, pass.condType);
        CoverCamera.Release();
        iLoading--;
    }




    public static void SFailBuyPass() { if (curMgr != null) curMgr.FailBuyPass(); }
    void FailBuyPass()
    {
        btnBuy.enabled = true;
        CoverCamera.Release();
        iLoading--;
    }




    #endregion //UI EVENT







    #region //SV EVENT




    void AGetPropertyFail(SvError error, object request) { FailBuyPass(); }
    /// <summary>
    /// The request's property id is used as the pass id and its count as the page index for
    /// SuccBuyPass.
    /// </summary>
    void AGetPropertySucc(object result, object request)
    {
        nGoodsGet response = result as nGoodsGet;
        if (response == null) { AGetPropertyFail(new SvError(eErrorCode.NULL_OR_EMPTY), request); return; }


        nGoods req = request as nGoods;


        SuccBuyPass(req.propertyId, (int)req.propertyCount);
    }


    #endregion //SV EVENT
}
