/*
 * Runs a tabbed shop screen as a single scene instance that other code reaches through static
 * wrappers. Opening it caches UI references once, localizes labels and loads the shop icon atlas
 * through Addressables; when the load completes, it shows the chosen tab's scroller and hides the
 * main and battle UI. Each tab index is cast to an eShopType, which picks one of three scroller
 * groups (packs, item rows, costume rows) plus a looping shine animation. A purchase goes from
 * TryBuy through a store, rewarded-ad or currency popup, then StartBuy posts to the server, and
 * ABuySucc or ABuyFail applies or reports the result. The integer iLoading is a busy counter
 * shared by the UI entry points: it is raised while work runs and lowered on return or, for
 * purchases, in the final callback, and CoverCamera.Hold and Release are paired the same way
 * around asynchronous steps.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.U2D;
using DG.Tweening;
using TMPro;
using TorbeLor;
using UnityEngine.UI;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.AddressableAssets;

public class ShopMgr : MonoBehaviour
{
    #region Init Value

    /// <summary>
    /// Set in Awake; static wrappers forward through it, and only some of them check it for null
    /// first.
    /// </summary>
    private static ShopMgr curMgr = null;

    [Header("UI")]
    [SerializeField]
    private TextMeshProUGUI txtMainT = null;
    [SerializeField]
    private Canvas canvasUI = null;
    /// <summary>
    /// Filled by Init from tabWrapLeft, including inactive children; a button's array position is
    /// its tab index and the value that TabShop casts to eShopType.
    /// </summary>
    private ButtonIV[] btnTabs = null;
    private TextMeshProUGUI txtTime = null;
    private RectTransform rtrfTime = null;

    private GameObject groupItem = null;
    private GameObject groupCos = null;
    private GameObject groupPack = null;
    private GameObject goRefund = null;
    [SerializeField]
    private EScrController escrItem = null;
    [SerializeField]
    private EScrController escrCos = null;
    [SerializeField]
    private EScrController escrPack = null;

    [Header("Pack Info")]
    [SerializeField]
    private Canvas canvasPackInfo = null;
    private Image imgPack = null;
    private TextMeshProUGUI txtPackName = null;
    private TextMeshProUGUI txtPackLimit = null;
    private TextMeshProUGUI txtPackPrice = null;

    /// <summary>
    /// Parallel arrays with one entry per child of SvReward's first child, so a pack can show at
    /// most that many reward rows.
    /// </summary>
    private GameObject[] goPackItems = null;
    private GameObject[] goPackEffects = null;
    private RectTransform[] rtrfPackItems = null;
    private GoodsItem[] goodsPacks = null;
    private TextMeshProUGUI[] txtPackNames = null;
    private TextMeshProUGUI[] txtPackCounts = null;
    private TextMeshProUGUI[] txtPackEffects = null;

    /// <summary>
    /// End time of the first Event shop entry, read only on the first Init; DateTime.MinValue when
    /// there is none, which keeps tab 0 hidden.
    /// </summary>
    private System.DateTime dtEventLimit = default;
    /// <summary>
    /// Each list holds consecutive row indices 0..n-1; its Count is the row count, and GetItemKey
    /// and GetCosKey also use it as the stride.
    /// </summary>
    private EnhancedUI.SmallList<int> itemRows = null;
    private EnhancedUI.SmallList<int> cosRows = null;

    private EnhancedUI.SmallList<int> packList = null;

    /// <summary>
    /// Kept so CloseShop can release the loaded atlas; IsValid guards the case where no load has
    /// finished.
    /// </summary>
    private AsyncOperationHandle<SpriteAtlas> handleAtlas;
    public static SpriteAtlas shopImgs;

    /// <summary>
    /// Starts at 1 so entry points refuse to run until Start lowers it to 0; any value above zero
    /// means an operation is in progress.
    /// </summary>
    private int iLoading = 1;
    /// <summary>
    /// When true, the next OpenShop runs the full Localize(false) pass; SReLocalize sets it again
    /// after a language change.
    /// </summary>
    private bool bReLocalize = true;
    private bool bReLocalizeCos = true;
    private bool bInitNeed = true;
    /// <summary>
    /// Tab requested for the next open; -1 means none, which OpenShopComp turns into 0, or 1 when
    /// the event tab is hidden.
    /// </summary>
    private int iMoveToTab = -1;
    private int iSelectedTab = -1;
    private eShopType selectedType = eShopType.None;
    /// <summary>
    /// True only while the Event tab is showing; it gates countdown updates and tells SetSeqTime
    /// that a wobble sequence exists to kill.
    /// </summary>
    private bool bRefreshNeed = false;
    /// <summary>
    /// Quantity chosen in the count popup, reset to 1 after each purchase ends or is cancelled.
    /// </summary>
    private int iSelectedCount = 1;
    /// <summary>
    /// Shop entry of the panel or purchase in progress; the server callbacks do nothing when it is
    /// null.
    /// </summary>
    private dShop selectedData = null;
    private Sequence seqTime = null;
    /// <summary>
    /// -1 no shine running, 0 shine on the pack scroller, 1 shine on the item scroller.
    /// </summary>
    private int iShineMode = -1;
    /// <summary>
    /// Set by SSGetSpecialGetPackKey so that a successful purchase skips ClosePackInfo.
    /// </summary>
    private bool isAdBanner = false;
    private bool isCostume = false;

    #endregion

    #region Localize

    public static void SLocalize(bool bmain)
    {
        if (curMgr != null) curMgr.Localize(bmain);
    }

    /// <summary>
    /// With bmain true it only sets the main-menu title; otherwise it relabels the shop and
    /// pack-info canvases and captures the popup references.
    /// </summary>
    private void Localize(bool bmain)
    {
        if(bmain)
        {
            // main
            txtMainT.text = LocalizationText.GetText("shop_title");
            return;
        }

        bReLocalize = false;
        Transform trtf;

        trtf = canvasUI.transform;
        trtf.Find("txtT").GetComponent<TextMeshProUGUI>().text = LocalizationText.GetText("shop_title");
        // Tab labels use keys "shoptype0", "shoptype1" and so on, in the same order as btnTabs.
        for (int i = 0; i < btnTabs.Length; ++i) btnTabs[i].transform.Find("txt").GetComponent<TextMeshProUGUI>().text = LocalizationText.GetText("shoptype" + i);
        goRefund.transform.GetComponent<TextMeshProUGUI>().text = LocalizationText.GetText("shop_refund1");
        goRefund.transform.GetChild(0).GetChild(0).GetComponent<TextMeshProUGUI>().text = LocalizationText.GetText("all_see");


        trtf = canvasPackInfo.transform;
        trtf.Find("txtT").GetComponent<TextMeshProUGUI>().text = LocalizationText.GetText("shopdetail");
        trtf.Find("txtRewardT").GetComponent<TextMeshProUGUI>().text = LocalizationText.GetText("shopdetailrew");
        trtf.Find("txtBuyTip").GetComponent<TextMeshProUGUI>().text = LocalizationText.GetText("shop_refund1");

        // The popup fields are assigned only here, so OpenTap1PopUp needs Localize(false) to have
        // run once, which happens on the first OpenShop.
        popUp = canvasUI.transform.Find("popup1Button").gameObject;
        popMsg = popUp.transform.Find("txtMsg").GetComponent<TextMeshProUGUI>();
        popTitle = popUp.transform.Find("txtTitle").GetComponent<TextMeshProUGUI>();
        popTitle.text = LocalizationText.GetText("all_confirm");
        popYesText = popUp.transform.Find("btnYes").transform.Find("txt").GetComponent<TextMeshProUGUI>();
        popYesText.text = LocalizationText.GetText("all_confirm");
    }

    /// <summary>
    /// Updates the main title right away and flags the shop and costume texts to be redone on the
    /// next open or costume reload; it needs curMgr to be set.
    /// </summary>
    public static void SReLocalize()
    {
        // Relocalize
        curMgr.Localize(true);
        curMgr.bReLocalize = true;
        curMgr.bReLocalizeCos = true;
    }
    #endregion

    public static bool SCloseMenu() { return curMgr.CloseMenu(); }
    /// <summary>
    /// Closes the innermost open layer and reports whether it closed anything: pack info first,
    /// then the shop; before the first Init nothing exists to close.
    /// </summary>
    private bool CloseMenu()
    {
        if (bInitNeed) return false;
        if (canvasPackInfo.enabled)
        {
            ClosePackInfo();
            return true;
        }
        if (canvasUI.enabled)
        {
            CloseShop();
            return true;
        }
        return false;
    }

    private void Awake()
    {
        curMgr = this;
    }

    void Start()
    {
        // Lowers the initial busy count so the shop can be opened after Start.
        iLoading--;
    }

    #region Init

    /// <summary>
    /// Resolves child objects by hierarchy name and child order, so renaming or reordering children
    /// under canvasUI or canvasPackInfo breaks these lookups.
    /// </summary>
    private void Init()
    {
        if (DataHandler.GetShopIds(eShopType.Event).Count > 0)
            dtEventLimit = DataHandler.GetShopByIndex(eShopType.Event, 0).endAt;
        else
            dtEventLimit = System.DateTime.MinValue;

        Transform trtf = canvasUI.transform;
        btnTabs = trtf.Find("tabWrapLeft").GetComponentsInChildren<ButtonIV>(true);
        txtTime = trtf.Find("txtTime").GetComponent<TextMeshProUGUI>();
        rtrfTime = txtTime.transform.GetChild(0).GetComponent<RectTransform>();
        groupItem = trtf.Find("SvItem").gameObject;
        groupCos = trtf.Find("SvCos").gameObject;
        groupPack = trtf.Find("SvPack").gameObject;
        goRefund = trtf.Find("txtBuyTip").gameObject;

        trtf = canvasPackInfo.transform;
        txtPackPrice = trtf.Find("btnBuy").GetChild(0).GetComponent<TextMeshProUGUI>();
        Transform trtf1 = trtf.Find("PackItem");
        imgPack = trtf1.Find("reward").Find("img").GetComponent<Image>();
        txtPackName = trtf1.Find("txtName").GetComponent<TextMeshProUGUI>();
        txtPackLimit = trtf1.Find("txtLimit").GetComponent<TextMeshProUGUI>();
        Transform trtfFr = trtf.Find("SvReward").GetChild(0);
        // Each child of the reward container is one reward slot, and the slot arrays are sized to
        // match it.
        int n = trtfFr.childCount;
        goPackItems = new GameObject[n];
        goPackEffects = new GameObject[n];
        rtrfPackItems = new RectTransform[n];
        goodsPacks = new GoodsItem[n];
        txtPackNames = new TextMeshProUGUI[n];
        txtPackCounts = new TextMeshProUGUI[n];
        txtPackEffects = new TextMeshProUGUI[n];

        for(int i=0; i<n; ++i)
        {
            trtf1 = trtfFr.GetChild(i);
            goPackItems[i] = trtf1.gameObject;
            goPackEffects[i] = trtf1.Find("effect").gameObject;
            rtrfPackItems[i] = trtf1.Find("item").GetComponent<RectTransform>();
            goodsPacks[i] = rtrfPackItems[i].GetChild(0).GetComponent<GoodsItem>();
            txtPackNames[i] = rtrfPackItems[i].GetChild(1).GetComponent<TextMeshProUGUI>();
            txtPackCounts[i] = rtrfPackItems[i].GetChild(2).GetComponent<TextMeshProUGUI>();
            txtPackEffects[i] = goPackEffects[i].transform.GetChild(0).GetComponent<TextMeshProUGUI>();
        }
    }

    #endregion

    #region Open & Close

    /// <summary>
    /// Returns false while busy so the caller knows the shop did not open; otherwise it asks for
    /// tab 0 and opens.
    /// </summary>
    public static bool SOpenShopEvent()
    {
        if (curMgr.iLoading > 0) return false;

        curMgr.iMoveToTab = 0;
        curMgr.OpenShop();

        return true;
    }

    public static bool SOpenShopSpecial()
    {
        if (curMgr.iLoading > 0) return false;

        curMgr.iMoveToTab = 1;
        curMgr.OpenShop();

        return true;
    }

    /// <summary>
    /// Does the synchronous setup, then hands over to ALoadAtlasComp; the camera cover stays held
    /// until the atlas arrives.
    /// </summary>
    public void OpenShop()
    {
        if (iLoading > 0) return;
        iLoading++;

        if (bInitNeed)
        {
            bInitNeed = false;
            Init();
        }
        if (bReLocalize) Localize(false);

        CoverCamera.Hold();
        // The completion callback stores the atlas, finishes opening through OpenShopComp and
        // releases the cover.
        Addressables.LoadAssetAsync<SpriteAtlas>("atlasShopIcon").Completed += ALoadAtlasComp;
        SoundMgr.PlaySfx(SoundName.BtnPress);
        // The busy count drops before the atlas load finishes, so the rest of opening runs in the
        // callback without the counter guard.
        iLoading--;
    }
    /// <summary>
    /// Runs after the atlas loads, because the scroller cells fetch their sprites through
    /// SGetShopImg.
    /// </summary>
    public void OpenShopComp()
    {
        btnTabs[0].gameObject.SetActive(dtEventLimit > TimeUtils.Now());
        if (iMoveToTab < 0) iMoveToTab = 0;
        // Example: the event has ended, so btnTabs[0] is inactive and a request for tab 0 becomes
        // tab 1.
        if (iMoveToTab == 0 && btnTabs[0].gameObject.activeSelf == false) iMoveToTab = 1;
        // TabShop returns early when the tab is already selected, so reopening on the same tab
        // only restarts the timer wobble and refreshes the visible cells.
        if (iMoveToTab != iSelectedTab)
        {
            TabShop(iMoveToTab);
        }
        else
        {
            bRefreshNeed = selectedType == eShopType.Event;
            SetSeqTime(false, bRefreshNeed); // inited -> refresh

            RefreshList();
        }

        canvasUI.enabled = true;
        GameUIMgr.SRightWindowClose();
        GameUIMgr.SOpenUpPanel(true, false, true, false, false, false, false, false, false, true, false, true, 0f);
        GameUIMgr.SSetMainUiOn(false);
        BattleMgr.SSetBattleUiOn(false);
        BattleMgr.SSetClearFailUiOn(false);
        BattleMgr.SSetCameraOn(false);
    }

    /// <summary>
    /// Reverses OpenShopComp: it restores the main and battle UI, frees scroller resources and
    /// releases the atlas.
    /// </summary>
    public void CloseShop()
    {
        if (!canvasUI.enabled) return;

        if (iLoading > 0) return;
        iLoading++;

        CoverCamera.Hold();
        // Kills the wobble sequence only if the Event tab was showing; bRefreshNeed is cleared
        // afterwards so a later open starts it again.
        SetSeqTime(bRefreshNeed, false);
        bRefreshNeed = false;

        canvasUI.enabled = false;
        GameUIMgr.SCloseUpPanel();
        GameUIMgr.SSetMainUiOn(true);
        BattleMgr.SSetBattleUiOn(true);
        BattleMgr.SSetClearFailUiOn(true);
        BattleMgr.SSetCameraOn(true);
        BattleMgr.SRefreshCharCloth();
        escrPack.ReleaseResources();
        escrItem.ReleaseResources();

        // Clearing the static atlas first makes SGetShopImg return null instead of a sprite from
        // the released asset.
        shopImgs = null;
        if (handleAtlas.IsValid())
        {
            Addressables.Release(handleAtlas);
            AddressableMgr.SAddUnload();
        }

        CoverCamera.Release();
        SoundMgr.PlaySfx(SoundName.BtnPress);
        iLoading--;
    }

    /// <summary>
    /// Acts only on a change of state: true to false kills the running sequence, false to true
    /// builds a new one, and equal values do nothing.
    /// </summary>
    private void SetSeqTime(bool bprev, bool bnext)
    {
        if (bprev == bnext) return;
        if (bprev) //prev true
        {
            if (bRefreshNeed) seqTime.Kill();
        }
        else  //prev false
        {
            // The timer icon rocks between +5 and -5 degrees around its z axis.
            Vector3 rotRight = new Vector3(0f, 0f, 5f);
            Vector3 rotLeft = new Vector3(0f, 0f, -5f);

            // One loop takes 0.05 + 7 × 0.1 + 0.05 = 0.8 s of rocking plus a 1.5 s pause, 2.3 s in
            // all; it repeats forever and SetUpdate(true) keeps it running on unscaled time.
            seqTime = DOTween.Sequence().SetUpdate(true)
                .Append(rtrfTime.DOLocalRotate(rotLeft, 0.05f))
                .Append(rtrfTime.DOLocalRotate(rotRight , 0.1f))
                .Append(rtrfTime.DOLocalRotate(rotLeft , 0.1f))
                .Append(rtrfTime.DOLocalRotate(rotRight , 0.1f))
                .Append(rtrfTime.DOLocalRotate(rotLeft , 0.1f))
                .Append(rtrfTime.DOLocalRotate(rotRight , 0.1f))
                .Append(rtrfTime.DOLocalRotate(rotLeft , 0.1f))
                .Append(rtrfTime.DOLocalRotate(rotRight , 0.1f))
                .Append(rtrfTime.DOLocalRotate(Vector3.zero, 0.05f))
                .AppendInterval(1.5f)
                .SetLoops(-1)
                .Play();
        }
    }

    /// <summary>
    /// Returns null whenever the atlas is not loaded, for example after CloseShop.
    /// </summary>
    public static UnityEngine.Sprite SGetShopImg(string strpath)
    {
        if (shopImgs == null) return null;
        return shopImgs.GetSprite(strpath);
    }

    private void ALoadAtlasComp(AsyncOperationHandle<SpriteAtlas> obj)
    {
        shopImgs = obj.Result;
        handleAtlas = obj;
        OpenShopComp();
        CoverCamera.Release();
    }

    /// <summary>
    /// Re-enables the old tab button and disables the new one, so the selected tab cannot be
    /// pressed again.
    /// </summary>
    public void TabShop(int index)
    {
        if (iSelectedTab == index) return;
        if (iSelectedTab >= 0)
        {
            btnTabs[iSelectedTab].interactable = true;
        }
        iMoveToTab = index;
        iSelectedTab = index;
        // The tab index is cast straight to eShopType, so tab order must match the enum values.
        selectedType = (eShopType)iSelectedTab;
        btnTabs[iSelectedTab].interactable = false;

        ReloadList();
        ReloadShineEffect();

        // Called before bRefreshNeed is updated so SetSeqTime sees the previous tab's state as
        // bprev.
        SetSeqTime(bRefreshNeed, selectedType == eShopType.Event);
        bRefreshNeed = selectedType == eShopType.Event;
        if (bRefreshNeed)
        {
            txtTime.text = FormatString.TextLeftTimeDHMS(dtEventLimit);
            txtTime.gameObject.SetActive(true);
        }
        else
        {
            txtTime.gameObject.SetActive(false);
        }

        SoundMgr.PlaySfx(SoundName.BtnPress);
    }

    /// <summary>
    /// Event and SpecialPack shine the pack scroller, Dia, General and Mileage shine the item
    /// scroller, and all other types stop both; before a switch, the scroller that was shining is
    /// reset to 1.
    /// </summary>
    private void ReloadShineEffect() 
    {
        switch (selectedType)
        {
            case eShopType.Event:
            case eShopType.SpecialPack:
                // StopCoroutine with a string only stops coroutines that were started with the
                // same string, which is why both calls use the name.
                if (iShineMode == 1)
                {
                    StopCoroutine("CoShineEffect");
                    escrItem.SetFloat(1f);
                }
                if (iShineMode != 0)
                {
                    iShineMode = 0;
                    StartCoroutine("CoShineEffect");
                }
                break;
            case eShopType.Dia:
            case eShopType.General:
            case eShopType.Mileage:
                if (iShineMode == 0)
                {
                    StopCoroutine("CoShineEffect");
                    escrPack.SetFloat(1f);
                }
                if (iShineMode != 1)
                {
                    iShineMode = 1;
                    StartCoroutine("CoShineEffect");
                }
                break;
            // Covers CostumePack and the costume tabs, which have no shine.
            default: //hide all
                if (iShineMode >= 0)
                {
                    StopCoroutine("CoShineEffect");
                    escrPack.SetFloat(1f);
                    escrItem.SetFloat(1f);
                    iShineMode = -1;
                }
                break;
        }
    }

    /// <summary>
    /// The mode is read once at start, so a mode change needs a stop and restart. The value goes 1,
    /// 0.92, ... 0.04 in 0.05 s steps; the 13th step reaches -0.04, so it resets to 1 and waits 3
    /// s.
    /// </summary>
    private IEnumerator CoShineEffect()
    {
        float fvalue = 1f;

        if (iShineMode == 0)
        {
            while (true)
            {
                escrPack.SetFloat(fvalue);

                yield return YieldInstructionCache.WaitForSeconds(0.05f);

                fvalue -= 0.08f;
                if (fvalue < 0)
                {
                    fvalue = 1f;
                    yield return YieldInstructionCache.WaitForSeconds(3f);
                }
            }
        }
        else
        {
            while (true)
            {
                escrItem.SetFloat(fvalue);

                yield return YieldInstructionCache.WaitForSeconds(0.05f);

                fvalue -= 0.08f;
                if (fvalue < 0)
                {
                    fvalue = 1f;
                    yield return YieldInstructionCache.WaitForSeconds(3f);
                }
            }
        }
    }

    /// <summary>
    /// Shows the scroller group for the selected type and resizes its reused row list to the number
    /// of shop ids, then reloads that scroller.
    /// </summary>
    private void ReloadList()
    {
        int cnt = DataHandler.GetShopIds(selectedType).Count;

        switch (selectedType)
        {
            case eShopType.Event:
            case eShopType.SpecialPack:
            case eShopType.CostumePack:
                groupItem.SetActive(false);
                groupCos.SetActive(false);
                groupPack.SetActive(true);
                goRefund.SetActive(true);

                // The first time, the list is built and bound with LoadDatas; after that it is
                // grown or trimmed so entry i still holds i, and the scroller is reloaded.
                if (packList == null)
                {
                    packList = new EnhancedUI.SmallList<int>();
                    for (int i = 0; i < cnt; i++)
                    {
                        packList.Add(i);
                    }
                    escrPack.LoadDatas(packList);
                }
                else
                {
                    while (packList.Count < cnt) packList.Add(packList.Count);
                    while (packList.Count > cnt) packList.RemoveEnd();
                    escrPack.scroller.ReloadData(0);
                }
                break;
            case eShopType.Dia:
            case eShopType.General:
            case eShopType.Mileage:
                groupItem.SetActive(true);
                groupCos.SetActive(false);
                groupPack.SetActive(false);
                goRefund.SetActive(selectedType == eShopType.Dia);

                // Rows for up to 4 ids equal the id count, 5 to 8 ids give 4 rows, and more than 8
                // give half rounded up; for example 11 ids give 6 rows and 6 ids give 4.
                if (cnt > 8) cnt = (cnt + 1) / 2;
                else if (cnt >4) cnt = 4;

                if(itemRows == null)
                {
                    itemRows = new EnhancedUI.SmallList<int>();
                    for(int i = 0; i < cnt; i++)
                    {
                        itemRows.Add(i);
                    }
                    escrItem.LoadDatas(itemRows);
                }
                else
                {
                    while (itemRows.Count < cnt) itemRows.Add(itemRows.Count);
                    while (itemRows.Count > cnt) itemRows.RemoveEnd();
                    escrItem.scroller.ReloadData(0);
                }
                break;
            case eShopType.CostumeCloth:
            case eShopType.CostumeWeapon:
                groupItem.SetActive(false);
                groupCos.SetActive(true);
                groupPack.SetActive(false);
                goRefund.SetActive(false);

                // Same idea with smaller limits: up to 2 ids give that many rows, 3 or 4 give 2,
                // and more give half rounded up, so 7 ids give 4 rows.
                if (cnt > 4) cnt = (cnt + 1) / 2;
                else if (cnt > 2) cnt = 2;

                if (cosRows == null)
                {
                    cosRows = new EnhancedUI.SmallList<int>();
                    for (int i = 0; i < cnt; i++)
                    {
                        cosRows.Add(i);
                    }
                    escrCos.LoadDatas(cosRows);
                }
                else
                {
                    while (cosRows.Count < cnt) cosRows.Add(cosRows.Count);
                    while (cosRows.Count > cnt) cosRows.RemoveEnd();
                    escrCos.scroller.ReloadData(0);
                }
                // Costume cells are relocalized whenever bReLocalizeCos is set.
                if (bReLocalizeCos) escrCos.Localize();
                break;
        }
    }

    /// <summary>
    /// Redraws only the visible cells of the current group without changing row counts; it is used
    /// after purchases and when reopening on the same tab.
    /// </summary>
    private void RefreshList()
    {
        switch(selectedType)
        {
            case eShopType.Event:
            case eShopType.SpecialPack:
            case eShopType.CostumePack:
                escrPack.scroller.RefreshActiveCellViews();
                break;
            case eShopType.Dia:
            case eShopType.General:
            case eShopType.Mileage:
                escrItem.scroller.RefreshActiveCellViews();
                break;
            case eShopType.CostumeCloth:
            case eShopType.CostumeWeapon:
                escrCos.scroller.RefreshActiveCellViews();
                if (bReLocalizeCos) escrCos.Localize();
                break;
        }
    }

    public static int SSGetPackKey(int index) { return curMgr.GetPackKey(index); }
    /// <summary>
    /// Overwrites selectedType with SpecialPack and marks the next success as coming from the ad
    /// banner; it returns the first SpecialPack id, or -1 if none exists.
    /// </summary>
    public static int SSGetSpecialGetPackKey()
    {
        curMgr.selectedType = eShopType.SpecialPack;
        curMgr.isAdBanner = true;
        return curMgr.GetPackKey(0);
    }
    /// <summary>
    /// Reads ids for selectedType, so a caller depends on the tab or on SSGetSpecialGetPackKey
    /// having set that type.
    /// </summary>
    private int GetPackKey(int index)
    {
        List<int> datas = DataHandler.GetShopIds(selectedType);
        if (index >= datas.Count) return -1;
        return datas[index];
    }
    
    public static int SSGetItemKey(int icolumn, int irow) { return curMgr.GetItemKey(icolumn, irow); }
    /// <summary>
    /// The index is irow times the current row count plus icolumn; with 6 rows, irow 1 and icolumn
    /// 2 give 8, and an index past the id list returns -1 for an empty cell.
    /// </summary>
    private int GetItemKey(int icolumn, int irow)
    {
        List<int> datas = DataHandler.GetShopIds(selectedType);
        int index = irow * itemRows.Count + icolumn;
        if (index >= datas.Count) return -1;
        return datas[index];
    }
    public static int SSGetCosKey(int icolumn, int irow) { return curMgr.GetCosKey(icolumn, irow); }
    private int GetCosKey(int icolumn, int irow)
    {
        List<int> datas = DataHandler.GetShopIds(selectedType);
        int index = irow * cosRows.Count + icolumn;
        if (index >= datas.Count) return -1;
        return datas[index];
    }

    public static void SUpdateOneSec()
    {
        if(curMgr!= null) curMgr.UpdateOneSec();
    }
    /// <summary>
    /// Meant to be called once a second; it only redraws the countdown while the Event tab is
    /// showing.
    /// </summary>
    private void UpdateOneSec()
    {
        if (bRefreshNeed) txtTime.text = FormatString.TextLeftTimeDHMS(dtEventLimit);
    }

    public static void SResetShop()
    {
        if (curMgr != null) curMgr.ResetShop();
    }
    /// <summary>
    /// Does nothing before the first open or while the shop is hidden; otherwise it rechecks
    /// whether the event tab should show, moves to tab 1 if the open event tab was hidden, and
    /// refreshes the cells in every other case.
    /// </summary>
    private void ResetShop()
    {
        if (bInitNeed || !canvasUI.enabled) return;
        iLoading++;

        btnTabs[0].gameObject.SetActive(dtEventLimit > TimeUtils.Now());
        if (iSelectedTab == 0 && btnTabs[0].gameObject.activeSelf == false) TabShop(1);
        else RefreshList();

        iLoading--;
    }

    #endregion

    #region Pack Info

    public static void SOpenPackInfo(int key) { curMgr.OpenPackInfo(key); }
    /// <summary>
    /// Fills the pack detail canvas from the shop entry; an unknown key or an expired entry opens
    /// no panel, and an expired one shows an error popup.
    /// </summary>
    private void OpenPackInfo(int key)
    {
        if (iLoading > 0) return;
        iLoading++;

        selectedData = DataHandler.GetShop(key);
        if (selectedData == null)
        {
            iLoading--;
            return;
        }
        // An entry whose endAt is now or earlier can no longer be bought.
        if (selectedData.endAt <= TimeUtils.Now())
        {
            OpenTap1PopUp(LocalizationText.GetText("error_nobuyshop"));
            iLoading--;
            return;
        }

        isCostume = false;

        imgPack.sprite = SGetShopImg(selectedData.path);
        imgPack.SetNativeSize();
        txtPackName.text = LocalizationText.GetText("shop" + key);
        txtPackPrice.text = DataHandler.GetShopPrice(key, 1);
        if (selectedData.refreshType == eRefreshType.None)
        {
            txtPackLimit.enabled = false;
        }
        else
        {
            txtPackLimit.enabled = true;
            txtPackLimit.text = FormatString.TextShopLimit(selectedData.refreshType, selectedData.refreshValue, selectedData.limitCnt - selectedData.buyCnt, selectedData.limitCnt);
        }

        // Slots past the reward count are hidden, and rewards past the slot count are not shown.
        for (int i=0;i<goPackItems.Length;++i)
        {
            if (i >= selectedData.rewards.Length)
            {
                goPackItems[i].SetActive(false);
                continue;
            }

            nReward reward = selectedData.rewards[i];
            goodsPacks[i].SetGoods(reward.rewardType, reward.rewardId, reward.rewardCount, false);
            txtPackNames[i].text = FormatString.GetGoodsName(reward.rewardType, reward.rewardId); 
            // For reward type 3 the count label is hidden, though its text is still set.
            if (reward.rewardType == 3) txtPackCounts[i].gameObject.SetActive(false);
            else txtPackCounts[i].gameObject.SetActive(true);
            txtPackCounts[i].text = FormatString.TextInt(reward.rewardCount);

            // effect text
            if (reward.rewardType == 421)
            {
                // Cloth (looked up with GetCosCloth) and weapon (GetCosWeapon) rewards get an
                // extra ability line, which makes the row 110 high instead of 82.
                dCostume cos = DataHandler.GetCosCloth(reward.rewardId);
                txtPackEffects[i].text = FormatString.CombineAllString(LocalizationText.GetText("own_effect_titlec"), FormatString.TextEffectTitleValuesComma(cos.abilityType1, cos.abilityValue1, cos.abilityType2, cos.abilityValue2));
                goPackEffects[i].SetActive(true);
                goPackItems[i].GetComponent<RectTransform>().sizeDelta = new Vector2(606f, 110f);
                isCostume = true;
            }
            else if (reward.rewardType == 422)
            {
                dCostume cos = DataHandler.GetCosWeapon(reward.rewardId);
                txtPackEffects[i].text = FormatString.CombineAllString(LocalizationText.GetText("own_effect_titlec"), FormatString.TextEffectTitleValuesComma(cos.abilityType1, cos.abilityValue1, cos.abilityType2, cos.abilityValue2));
                goPackEffects[i].SetActive(true);
                goPackItems[i].GetComponent<RectTransform>().sizeDelta = new Vector2(606f, 110f);
                isCostume = true;
            }
            else
            {
                goPackEffects[i].SetActive(false);
                goPackItems[i].GetComponent<RectTransform>().sizeDelta = new Vector2(606f, 82f);
            }

            goPackItems[i].SetActive(true);
        }

        // When any reward is a costume, the pack image is scaled to 0.75.
        if (isCostume)
        {
            imgPack.transform.localScale = new Vector2(0.75f, 0.75f);
        }
        else
        {
            imgPack.transform.localScale = new Vector2(1f, 1f);
        }

        canvasPackInfo.enabled = true;
        SoundMgr.PlaySfx(SoundName.BtnPress);
        iLoading--;
    }
    /// <summary>
    /// Clears the sprite and selectedData so a later buy or server callback cannot use this pack.
    /// </summary>
    public void ClosePackInfo()
    {
        if (iLoading > 0) return;
        iLoading++;

        canvasPackInfo.enabled = false;
        imgPack.sprite = null;
        selectedData = null;
        SoundMgr.PlaySfx(SoundName.BtnPress);
        iLoading--;
    }

    /// <summary>
    /// Buys the pack shown in the detail panel; it relies on selectedData still being set from
    /// OpenPackInfo.
    /// </summary>
    public void BuyPackInfo() 
    {
        TryBuy(selectedData.id);
        SoundMgr.PlaySfx(SoundName.BtnPress);
    }

    #endregion

    #region Buy

    public static void STryBuy(int key, Sprite sprBtn = null) { curMgr.TryBuy(key, sprBtn); }
    /// <summary>
    /// Picks the purchase path by buyingType. The store and ad paths keep the busy count and camera
    /// cover held until SubProcessFail or the buy callbacks release them; the currency path lowers
    /// the count once the popup is open.
    /// </summary>
    private void TryBuy(int key, Sprite sprBtn = null)
    {
        if (iLoading > 0) return;
        iLoading++;

        selectedData = DataHandler.GetShop(key);
        if (selectedData == null)
        {
            iLoading--;
            return;
        }
        if (selectedData.endAt <= TimeUtils.Now())
        {
            OpenTap1PopUp(LocalizationText.GetText("error_nobuyshop"));
            iLoading--;
            return;
        }

        SoundMgr.PlaySfx(SoundName.BtnPress);

        if (selectedData.buyingType == 1) // buying id == 1 -> $
        {
            if (string.IsNullOrEmpty(selectedData.productId))
            {
                iLoading--;
                return;
            }

            // An entry with no productId returns without opening the store.
            CoverCamera.Hold();
            IapMgr.STryPurchase(key, selectedData.productId);
        }
        else if(selectedData.buyingType == 2) // ad
        {
            CoverCamera.Hold();
            SampleAdsMgr.ShowRewardedShopAd(AdsMgr.eRewardType.Shop, key);
        }
        else // goods(diamond, mileage...)
        {
            // The popup shows the first reward as the goods on offer.
            nGoods costgoods = new nGoods(selectedData.rewards[0]);

            iSelectedCount = 1;
            // The first reward's count, cast to int, is passed as the popup's second argument;
            // SSetPopupItemBuyCount decides what it means.
            int limit = (int)selectedData.rewards[0].rewardCount;
            // With limitCnt 1 there is only a buy/cancel popup and no quantity controls.
            if (selectedData.limitCnt == 1)
            {
                // 팝업 띄우기
                GameUIMgr.SOpenPopupItemBuy(costgoods, selectedData.buyingType, selectedData.buyingId, selectedData.buyingCnt,
                    ATryBuyItem, ACancelBuyItem, LocalizationText.GetText("shopbuyt"), LocalizationText.GetText("all_cancel"));
            }
            else
            {
                GameUIMgr.SOpenPopupItemBuyCount(costgoods, selectedData.buyingType, selectedData.buyingId, selectedData.buyingCnt,
                    ABuyItemSub, ABuyItemAdd, ABuyItemMin, ABuyItemMax, 
                    ATryBuyItem, ACancelBuyItem, LocalizationText.GetText("shopbuyt"), LocalizationText.GetText("all_cancel"), sprBtn);
                GameUIMgr.SSetPopupItemBuyCount(iSelectedCount, limit, selectedData.buyingCnt);
            }
            iLoading--;
        }
    }

    /// <summary>
    /// Lowers the quantity by one, stopping at 1.
    /// </summary>
    private void ABuyItemSub()
    {
        if (iLoading > 0) return;
        iLoading++;

        if (iSelectedCount <= 1)
        {
            iLoading--;
            return;
        }
        iSelectedCount--;

        int limit = (int)selectedData.rewards[0].rewardCount;
        GameUIMgr.SSetPopupItemBuyCount(iSelectedCount, limit, selectedData.buyingCnt);

        iLoading--;
    }
    /// <summary>
    /// The upper bound is the balance divided by the unit price, capped by the purchases left.
    /// Example: 1000 balance, price 150 gives 6; with limitCnt 5 and buyCnt 2 the cap is 3, so the
    /// count stops at 3.
    /// </summary>
    private void ABuyItemAdd()
    {
        if (iLoading > 0) return;
        iLoading++;

        int limit = (int)selectedData.rewards[0].rewardCount;
        int maxbuy = selectedData.limitCnt - selectedData.buyCnt;
        int maxnum;

        // buyingId 99 reads the mileage balance; any other id reads Dia.
        if (selectedData.buyingId == 99)
        {
            maxnum = DataHandler.Goods.mileage / selectedData.buyingCnt;
        }
        else
        {
            maxnum = DataHandler.Dia / selectedData.buyingCnt;
        }

        // A remaining limit of zero or below adds no cap, so the balance alone sets the bound.
        if (maxbuy > 0 && maxbuy < maxnum)
            maxnum = maxbuy;

        if (iSelectedCount >= maxnum)
        {
            iLoading--;
            return;
        }

        iSelectedCount++;
        GameUIMgr.SSetPopupItemBuyCount(iSelectedCount, limit, selectedData.buyingCnt);

        iLoading--;
    }
    private void ABuyItemMin()
    {
        if (iLoading > 0) return;
        iLoading++;

        if (iSelectedCount <= 1)
        {
            iLoading--;
            return;
        }
        iSelectedCount = 1;

        int limit = (int)selectedData.rewards[0].rewardCount;
        GameUIMgr.SSetPopupItemBuyCount(iSelectedCount, limit, selectedData.buyingCnt);

        iLoading--;
    }
    /// <summary>
    /// Jumps straight to the bound from ABuyItemAdd; if the balance covers no unit, the bound is 0
    /// and the count stays at 1.
    /// </summary>
    private void ABuyItemMax()
    {
        if (iLoading > 0) return;
        iLoading++;

        int limit = (int)selectedData.rewards[0].rewardCount;
        int maxbuy = selectedData.limitCnt - selectedData.buyCnt;
        int maxnum;

        if (selectedData.buyingId == 99)
        {
            maxnum = DataHandler.Goods.mileage / selectedData.buyingCnt;
        }
        else
        {
            maxnum = DataHandler.Dia / selectedData.buyingCnt;
        }

        if (maxbuy > 0 && maxbuy < maxnum)
            maxnum = maxbuy;

        if(iSelectedCount >= maxnum)
        {
            iLoading--;
            return;
        }
        iSelectedCount = maxnum;
        GameUIMgr.SSetPopupItemBuyCount(iSelectedCount, limit, selectedData.buyingCnt);

        iLoading--;
    }

    /// <summary>
    /// The popup was closed without buying; iLoading was already lowered in TryBuy, so it is not
    /// changed here.
    /// </summary>
    private void ACancelBuyItem()
    {
        selectedData = null;
        iSelectedCount = 1;
    }
    /// <summary>
    /// Raises the busy count and holds the cover, and the buy callbacks release both.
    /// </summary>
    private void ATryBuyItem()
    {
        if (iLoading > 0) return;
        iLoading++;

        CoverCamera.Hold();
        StartBuy();
    }

    public static void SSubProcessFail(int key) { if (curMgr != null) curMgr.SubProcessFail(key); }
    /// <summary>
    /// Ignored unless it refers to the purchase in progress; it then reports the failure, clears
    /// the selection and releases what TryBuy held.
    /// </summary>
    private void SubProcessFail(int key)
    {
        if (selectedData == null || key != selectedData.id) return;

        // For reward type 500, PassMgr is told about the failure before the toast.
        if (selectedData.rewards[0].rewardType == 500)
        {
            PassMgr.SFailBuyPass();
            GameUIMgr.SOpenToast(LocalizationText.GetText("error_buyfail"), 2f);
        }
        else if (selectedData.buyingType == 2) // ad
        {
            // not show popup & play ad
        }
        else
        {
            // show popup
            GameUIMgr.SOpenToast(LocalizationText.GetText("error_buyfail"), 2f);
        }

        selectedData = null;
        iSelectedCount = 1;
        CoverCamera.Release();
        iLoading--;
    }
    public static void SSubProcessSucc(int key) { if (curMgr != null) curMgr.SubProcessSucc(key); }
    private void SubProcessSucc(int key)
    {
        // A success that does not match the current selection loads the entry itself and takes its
        // own busy count and cover, so the release in the buy callbacks stays balanced.
        if (selectedData == null || key != selectedData.id)
        {
            // ads buy
            selectedData = DataHandler.GetShop(key);
            if (selectedData == null) return;
            iSelectedCount = 1;
            iLoading++;
            CoverCamera.Hold();
        }

        StartBuy();
    }

    /// <summary>
    /// Sends the entry id and chosen quantity to the shop/buy endpoint; with no selection it only
    /// releases the counters taken by its callers.
    /// </summary>
    private void StartBuy()
    {
        if(selectedData == null)
        {
            selectedData = null;
            iSelectedCount = 1;
            CoverCamera.Release();
            iLoading--;
            return;
        }

        nIdBuyCnt sendData = new nIdBuyCnt(selectedData.id, iSelectedCount);
        SvConnectManager.Instance.RequestSvPost(true, 0, ZenlaVia.UrlApi.GetUrl("shop/buy"), typeof(nShopBuyReturn),
            ABuySucc, ABuyFail, sendData: sendData);
        
    }
    /// <summary>
    /// Ends the purchase: it shows the failure toast, tells PassMgr if the first reward has type
    /// 500, and releases the busy count and cover.
    /// </summary>
    private void ABuyFail(ZenlaVia.SvError error, object request)
    {
        if (selectedData == null) return;

        if (selectedData.rewards[0].rewardType == 500)
        {
            PassMgr.SFailBuyPass();
        }
        GameUIMgr.SOpenToast(LocalizationText.GetText("error_buyfail"), 2f);
        selectedData = null;
        iSelectedCount = 1;
        CoverCamera.Release();
        iLoading--;
    }

    /// <summary>
    /// Applies a confirmed purchase: it records the server's buy counts, grants or reports rewards
    /// by kind, refreshes the visible cells, releases the counters and closes the pack panel unless
    /// the buy came from the ad banner.
    /// </summary>
    private void ABuySucc(object result, object request)
    {
        if (selectedData == null) return;

        // A missing or wrongly typed response goes through the failure path with a NULL_OR_EMPTY
        // error.
        nShopBuyReturn ret = result as nShopBuyReturn;
        if (ret == null)
        {
            ABuyFail(new ZenlaVia.SvError(ZenlaVia.eErrorCode.NULL_OR_EMPTY), request);
            return;
        }

        DataHandler.BuyShop(ret.playShop.sid, ret.playShop.buyCnt, ret.playShop.totalCnt, ret.playShop.refreshAt);

        // Pass purchases only update currency and hand the first reward's id and count to PassMgr,
        // then return without closing the pack panel.
        if(selectedData.shopType == eShopType.Pass)
        {
            DataHandler.SetGoods(ret.playCurrency);
            PassMgr.SSuccBuyPass(selectedData.rewards[0].rewardId, (int)selectedData.rewards[0].rewardCount);
            selectedData = null;
            iSelectedCount = 1;
            RefreshList();
            CoverCamera.Release();
            iLoading--;
            return;
        }

        // All rewards are granted once and shown in a popup, then AdBuffMgr is notified.
        if (selectedData.rewards[0].rewardType == 3)
        {
            // ad effect
            int n = selectedData.rewards.Length;
            nGoods[] add = new nGoods[n];
            for (int i = 0; i < n; i++) add[i] = new nGoods(selectedData.rewards[i]);
            DataHandler.AddGoods(add, ret.playCurrency);
            GameUIMgr.SOpenPopupGoods(add);
            AdBuffMgr.SAdBUffNoAd();
        }
        else if (selectedData.buyingType == 1)
        {
            // mail effect
            MailMgr.SAddMailCount();
            DataHandler.SetGoods(ret.playCurrency);
            OpenTap1PopUp(LocalizationText.GetText("msg_buysuccmail"));
        }
        else
        {
            // packing
            int n = selectedData.rewards.Length;
            nGoods[] add = new nGoods[n];
            for (int i = 0; i < n; i++)
            {
                add[i] = new nGoods(selectedData.rewards[i]);
                // Reward counts are multiplied by the chosen quantity: a reward of 50 bought 3
                // times grants 150.
                if (iSelectedCount > 1) add[i].propertyCount *= iSelectedCount;
            }
            DataHandler.AddGoods(add, ret.playCurrency);
            GameUIMgr.SOpenPopupGoods(add);
        }
        
        selectedData = null;
        iSelectedCount = 1;
        RefreshList();
        CoverCamera.Release();
        iLoading--;
        // ClosePackInfo runs after iLoading is lowered, because its guard would return early while
        // the count is raised.
        if (isAdBanner)
        {
            isAdBanner = false;
        }
        else
        {
            ClosePackInfo();
        }
    }
    #endregion

    /// <summary>
    /// Assigned in Localize(false), not Init.
    /// </summary>
    private GameObject popUp;
    private TextMeshProUGUI popMsg;
    private TextMeshProUGUI popTitle;
    private TextMeshProUGUI popYesText;
    /// <summary>
    /// Only sets the message; the title and button texts were set during localization, and
    /// CloseTap1PopUp hides the popup.
    /// </summary>
    private void OpenTap1PopUp(string str)
    {
        popUp.SetActive(true);
        popMsg.text = str;
    }
    public void CloseTap1PopUp()
    {
        popUp.SetActive(false);
    }
}
