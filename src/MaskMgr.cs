/*
 * Runs the mask enhancement window. It finds and caches its UI elements by child name, fills them
 * from relic table data and player relic data for the chosen type, and sends each enhancement to
 * the server. The last instance to wake is kept in a static field, so the static wrappers can
 * reach it. The iLoading counter starts at one and drops to zero in Start, so the window cannot
 * open before Start has run; opening and closing also raise it while they work. An enhancement
 * plays its local effect first and then posts to the server. The reply replaces goods and relic
 * data, redraws the tab and recalculates the relic buffs.
 */
using eBuffType = TorbeLor.eBuffType;
using UnityEngine;
using UnityAni = UnityEngine.Animation;
using UnityEngine.UI;
using Image = UnityEngine.UI.Image;
using TMPro;
using Define;


public class MaskMgr : MonoBehaviour
{

    /// <summary>
    /// Set in Awake to the instance that woke last; every static method in this class goes through
    /// it.
    /// </summary>
    static MaskMgr curMgr;
 
  
    /// <summary>
    /// Cleared by Init, so the first MaskWindowOn runs Init once.
    /// </summary>
    bool bInitNeed = true;
    /// <summary>
    /// Busy counter: MaskWindowOn and MaskWindowOff return early while it is above zero.
    /// </summary>
    int iLoading = 1;
    /// <summary>
    /// When set, MaskWindowOn runs Localize(false) again; SReLocalize sets it.
    /// </summary>
    bool bReLocalize = true;
    /// <summary>
    /// One-based relic type picked by OpenTabMask (tab + 1). It is the key for every DataHandler
    /// lookup, including the one in the server reply handler.
    /// </summary>
    int relicTypeTab = -1;

    /// <summary>
    /// Result of the latest MaskEnhance attempt, sent to the server as isUpgrade.
    /// </summary>
    bool upgradeSuccess = false;
    TorbeLor.nMaskEnhancePost data = null;

    [SerializeField] TextMeshProUGUI txtMainT;

    [SerializeField] Canvas canvasUI;
    [SerializeField] Canvas leftWindow;

    TextMeshProUGUI txtT;
    ButtonIV[] btnTabs = null;
    GameObject[] goTabLocks = null;
    GameObject[] goTabBadges = null;

    TextMeshProUGUI LtxtT;
    GameObject groupSubTab3;
    ButtonIV[] btnSubTabs3;
    TextMeshProUGUI[] txtSubTabs3;
    GameObject[] SubTabsLocks;

    GameObject effectLv;
    Image[] maskParts;

    GameObject arrowEffect;
    Image[] arrows;

    TextMeshProUGUI[] txtPartName;
    TextMeshProUGUI[] txtPartLv;

    /// <summary>
    /// Has one entry fewer than maskParts, because the last part has no enhance_succ effect.
    /// </summary>
    ParticleSystem[] partSucc;
    TextMeshProUGUI txtPercent;
    ButtonIV btnEnhance;
    TextMeshProUGUI txtEnhance;
    TextMeshProUGUI txtEnhancePrice;


    [SerializeField] ParticleSystem ptcSucc;
    [SerializeField] ParticleSystem ptcFail;

    //LeftSide
    GameObject maxPanel;

    GameObject effectSet;

    /// <summary>
    /// Holds five left-side rows, one per part: four assist parts and then the ancient part, in the
    /// same order as relicLv.
    /// </summary>
    GameObject[] maskEffect;

    Image[] imgMaskParts;
    TextMeshProUGUI[] maskLv;
    TextMeshProUGUI[] maskName;
    TextMeshProUGUI[] txtMaskEffect;
    TextMeshProUGUI[] maskPrev;
    GameObject[] maskArrow;
    TextMeshProUGUI[] maskNext;


    /// <summary>
    /// Arrow tints used by SetArrows: disableCol for steps not reached yet, enableCol for steps
    /// already reached.
    /// </summary>
    Color disableCol = new Color(91f / 255f, 91f / 255f, 91f / 255f);
    Color enableCol = new Color(93f / 255f, 227f / 255f, 232f / 255f);

    /// <summary>
    /// The null check allows calls before any instance has run Awake.
    /// </summary>
    public static void SLocalize(bool bmain)
    {
        if (curMgr != null) curMgr.Localize(bmain);
    }
    /// <summary>
    /// With bmain true, only the main title is set. Otherwise every window element is looked up by
    /// child name and cached, and the fixed titles are filled in. The false branch must run before
    /// OpenTabMask, which reads these arrays.
    /// </summary>
    void Localize(bool bmain)
    {
        if (bmain)
        {
            //Main
            txtMainT.text = LocalizationText.GetText("mask_title");
        }
        else
        {
            txtT = canvasUI.transform.Find("txtT").GetComponent<TextMeshProUGUI>();
            txtT.text = LocalizationText.GetText("mask_title");

            btnTabs = canvasUI.transform.Find("tabWrapTop").GetComponentsInChildren<ButtonIV>(true);

            goTabLocks = new GameObject[btnTabs.Length];
            goTabBadges = new GameObject[btnTabs.Length];
            for (int i = 0; i < btnTabs.Length; i++)
            {
                goTabLocks[i] = btnTabs[i].transform.Find("lock").gameObject;
                goTabBadges[i] = btnTabs[i].transform.Find("badge").gameObject;
            }

            // Only the first top tab gets text here; likewise only the first sub tab further down.
            btnTabs[0].transform.Find("txt").GetComponent<TextMeshProUGUI>().text = LocalizationText.GetText("mask_kind_1");

            LtxtT = leftWindow.transform.Find("txtT").GetComponent<TextMeshProUGUI>();
            LtxtT.text = LocalizationText.GetText("mask_title_left");

            groupSubTab3 = leftWindow.transform.Find("groupSubTab3").gameObject;
            btnSubTabs3 = groupSubTab3.transform.GetComponentsInChildren<ButtonIV>();
            txtSubTabs3 = new TextMeshProUGUI[btnSubTabs3.Length];
            SubTabsLocks = new GameObject[btnSubTabs3.Length];

            for (int i = 0; i < btnSubTabs3.Length; i++)
            {
                txtSubTabs3[i] = btnSubTabs3[i].transform.Find("txt").GetComponent<TextMeshProUGUI>();
                SubTabsLocks[i] = btnSubTabs3[i].transform.Find("lock").gameObject;
            }

            txtSubTabs3[0].text = LocalizationText.GetText("own_effect_title");


            //RightSide
          
            effectLv = canvasUI.transform.Find("EffectLv").gameObject;
            maskParts = effectLv.transform.GetComponentsInChildren<Image>();

            arrowEffect = canvasUI.transform.Find("Arrows").gameObject;
            arrows = arrowEffect.transform.GetComponentsInChildren<Image>();


            txtPartName = new TextMeshProUGUI[maskParts.Length];
            txtPartLv = new TextMeshProUGUI[maskParts.Length];
            partSucc = new ParticleSystem[maskParts.Length - 1];


            for (int i = 0; i < maskParts.Length; i++)
            {
                txtPartName[i] = maskParts[i].transform.Find("txtPartName").GetComponent<TextMeshProUGUI>();
                txtPartLv[i] = maskParts[i].transform.Find("txtPartLv").GetComponent<TextMeshProUGUI>();

                // Skips the last part, which has no enhance_succ child.
                if ((maskParts.Length - 1) != i)
                {
                    partSucc[i] = maskParts[i].transform.Find("enhance_succ").GetComponent<ParticleSystem>();
                }
                   
            }

            txtPercent = canvasUI.transform.Find("txtPercent").GetComponent<TextMeshProUGUI>();

            btnEnhance = canvasUI.transform.Find("btnEnhance").GetComponent<ButtonIV>();
            txtEnhance = btnEnhance.transform.Find("txt").GetComponent<TextMeshProUGUI>();
            txtEnhancePrice = btnEnhance.transform.Find("txtPrice").GetComponent<TextMeshProUGUI>();

            maxPanel = canvasUI.transform.Find("bgoCMax").gameObject;

            //LeftSide

            effectSet = leftWindow.transform.Find("OwnEffectSet").transform.Find("Content").gameObject;

            // Takes the first five children of Content, so Content needs at least five.
            maskEffect = new GameObject[5];
            for (int i = 0; i < 5; i++)
            {
                maskEffect[i] = effectSet.transform.GetChild(i).gameObject;
            }

            imgMaskParts = new Image[maskEffect.Length];
            maskLv = new TextMeshProUGUI[maskEffect.Length];
            maskName = new TextMeshProUGUI[maskEffect.Length];
            txtMaskEffect = new TextMeshProUGUI[maskEffect.Length];
            maskPrev = new TextMeshProUGUI[maskEffect.Length];
            maskArrow = new GameObject[maskEffect.Length];
            maskNext = new TextMeshProUGUI[maskEffect.Length];


            for (int i = 0; i < maskEffect.Length; i++)
            {
                imgMaskParts[i] = maskEffect[i].transform.Find("imgMaskParts").GetComponent<Image>();
                maskLv[i] = maskEffect[i].transform.Find("txtLv").GetComponent<TextMeshProUGUI>();
                maskName[i] = maskEffect[i].transform.Find("txtName").GetComponent<TextMeshProUGUI>();
                txtMaskEffect[i] = maskEffect[i].transform.Find("txtEffect").GetComponent<TextMeshProUGUI>();
                maskPrev[i] = maskEffect[i].transform.Find("txtPrev").GetComponent<TextMeshProUGUI>();
                maskArrow[i] = maskEffect[i].transform.Find("txtArrow").gameObject;
                maskNext[i] = maskEffect[i].transform.Find("txtNext").GetComponent<TextMeshProUGUI>();
            }

        }
    }
    /// <summary>
    /// Sets the main title now and flags the window texts to be rebuilt the next time the window
    /// opens.
    /// </summary>
    public static void SReLocalize()
    {
        curMgr.Localize(true);
        curMgr.bReLocalize = true;
    }


    void Awake()
    {
        curMgr = this;
    }
    // Start is called before the first frame update
    void Start()
    {
        
        // Lowers iLoading from 1 to 0, which allows MaskWindowOn, and applies the relic buffs once
        // from the loaded data.
        iLoading--;
        CalcRelicEnhance();
    }

    void Init()
    {
        bInitNeed = false;

        Localize(false);
    }

    /// <summary>
    /// Init and Localize(false) run before OpenTabMask(0) because that method reads the cached
    /// arrays.
    /// </summary>
    public void MaskWindowOn()
    {
        if (iLoading > 0)  return;
        iLoading++;
        if (bInitNeed) Init();
        if (bReLocalize) Localize(false);
              
        canvasUI.enabled = true;
        leftWindow.enabled = true;
        GameUIMgr.SRightWindowClose();
        GameUIMgr.SSetMainUiOn(false);
        BattleMgr.CloseFailScroll();

        GameUIMgr.SCloseMenu();
        GameUIMgr.SOpenLeftPanel(false, false, false, false, false,
			false, false, false, false, false, false, false, false,
			false, true);


        OpenTabMask(0);
		SoundMgr.PlaySfx(SoundName.BtnPress);
		iLoading--;
    }


    public static void SMaskWindowOff() => curMgr.MaskWindowOff();

    /// <summary>
    /// Uses the same iLoading guard as MaskWindowOn. Closing restores the main UI and refreshes
    /// missions.
    /// </summary>
    public void MaskWindowOff()
    {
        if (iLoading > 0) return;
        iLoading++;

        curMgr.canvasUI.enabled = false;
        curMgr.leftWindow.enabled = false;
        GameUIMgr.SCloseLeftPanel();
        GameUIMgr.SSetMainUiOn(true);
		MissionMgr.SRefreshMission();
		SoundMgr.PlaySfx(SoundName.BtnPress);

		iLoading--;
    }


    /// <summary>
    /// tab is zero-based and relicTypeTab is tab + 1. Icon and name indexes are i + (relicTypeTab -
    /// 1) * 5, so tab 1 (type 2) uses indexes 5 to 9.
    /// </summary>
    public void OpenTabMask(int tab)
    {
        relicTypeTab = tab + 1;

        // 유물 종류 
        for (int i = 0; i < maskEffect.Length; i++)
        {
            // The last right-side part uses icon id i + 10000 in place of the type-based id; the
            // left list keeps the type-based icon.
            if (i == maskParts.Length - 1)
            {
                maskParts[i].sprite = AddressableMgr.GetRelicIcon(i + 10000);
                imgMaskParts[i].sprite = AddressableMgr.GetRelicIcon(i + (relicTypeTab - 1) * 5);
            }
            else
            {
                maskParts[i].sprite = AddressableMgr.GetRelicIcon(i + (relicTypeTab - 1) * 5);
                imgMaskParts[i].sprite = AddressableMgr.GetRelicIcon(i + (relicTypeTab - 1) * 5);
            }


            txtPartName[i].text = LocalizationText.GetText("mask_part_" + (i + (relicTypeTab - 1) * 5));
            maskName[i].text = LocalizationText.GetText("mask_part_" + (i + (relicTypeTab - 1) * 5));
            txtMaskEffect[i].text = FormatString.TextEffectTitle((TorbeLor.eEffectType)DataHandler.GetSysRelic(relicTypeTab)[i].abilityType);
        }



        // Levels in part order: the four assist levels, then the ancient level, matching table
        // rows 0 to 4.
        int[] relicLv = { DataHandler.GetPlayRelic(relicTypeTab).assistLv1, DataHandler.GetPlayRelic(relicTypeTab).assistLv2, DataHandler.GetPlayRelic(relicTypeTab).assistLv3,
        DataHandler.GetPlayRelic(relicTypeTab).assistLv4, DataHandler.GetPlayRelic(relicTypeTab).ancientLv };


        for (int i = 0; i < maskEffect.Length; i++)
        {
            txtPartLv[i].text = "Lv. " + relicLv[i];
            maskLv[i].text = "Lv. " + relicLv[i];

            // The effect at level L is abilityValue + abilityValueInc * (L - 1). For example, 100
            // and 20 give 140 at Lv. 3, and the next value at Lv. 4 is 160.
            maskPrev[i].text = (FormatString.TextIntPer0(DataHandler.GetSysRelic(relicTypeTab)[i].abilityValue +
                (DataHandler.GetSysRelic(relicTypeTab)[i].abilityValueInc * (relicLv[i] - 1))));

            // At maxLv there is no next value, so the next text and its arrow are hidden.
            if (relicLv[i] < DataHandler.GetSysRelic(relicTypeTab)[i].maxLv)
            {
                maskNext[i].text = (FormatString.TextIntPer0(DataHandler.GetSysRelic(relicTypeTab)[i].abilityValue +
                (DataHandler.GetSysRelic(relicTypeTab)[i].abilityValueInc * (relicLv[i]))));
                maskNext[i].gameObject.SetActive(true);
                maskArrow[i].SetActive(true);
            }
            else
            {
                maskNext[i].gameObject.SetActive(false);
                maskArrow[i].SetActive(false);
            }

        }

        txtEnhance.text = LocalizationText.GetText("mask_enhance");


        // nextRelic is the one-based part that the next enhancement targets. The cost is buyingCnt
        // + buyingCntInc * that part's level; for example, 50 + 10 * 2 = 70.
        int iCost = DataHandler.GetSysRelic(relicTypeTab)[DataHandler.GetPlayRelic(relicTypeTab).nextRelic - 1].buyingCnt;
        int iCostInc = DataHandler.GetSysRelic(relicTypeTab)[DataHandler.GetPlayRelic(relicTypeTab).nextRelic - 1].buyingCntInc;
        int iTmpLv = relicLv[DataHandler.GetPlayRelic(relicTypeTab).nextRelic - 1];

        txtEnhancePrice.text = FormatString.TextInt(iCost + (iCostInc * iTmpLv));
        // The button is enabled only when condMight covers the cost.
        btnEnhance.interactable = DataHandler.Goods.condMight >= (iCost + (iCostInc * iTmpLv));

        // Once the ancient part (index 4) reaches maxLv, the max panel shows and the button is
        // disabled whatever the goods.
        if (relicLv[4] >= DataHandler.GetSysRelic(relicTypeTab)[4].maxLv)
        {
            maxPanel.SetActive(true);
            btnEnhance.interactable = false;
        }



        // The ancient part is the only step with a success rate, taken from its current level. For
        // the assist parts the rate text is hidden.
        if (DataHandler.GetPlayRelic(relicTypeTab).nextRelic == 5)
        {
            txtPercent.text = FormatString.StringFormat(LocalizationText.GetText("all_succrate"), FormatString.TextIntPer0(DataHandler.GetRelicEnhanceProp(relicLv[4])));
            txtPercent.gameObject.SetActive(true);
        }
        else
        {
            txtPercent.gameObject.SetActive(false);
        }



        SetArrows(relicTypeTab);
    }


    /// <summary>
    /// Arrow i - 1 lies between part i - 1 and part i, and it is lit when i &lt; nextRelic. With
    /// nextRelic 3, arrows 0 and 1 are lit and the rest are grey.
    /// </summary>
    public void SetArrows(int iRelicTypeTab)
    {
        for (int i = 1; i < maskParts.Length; i++)
        {
            if (i < DataHandler.GetPlayRelic(iRelicTypeTab).nextRelic)
            {
                arrows[i - 1].color = enableCol;
            }
            else
                arrows[i - 1].color = disableCol;
        }
    }

    /// <summary>
    /// When the ancient part is next, LvUpRelicEnhance decides success and that result picks the
    /// effect and sound. For the other parts the step counts as a success. In every case the result
    /// is then posted to the server.
    /// </summary>
    public void MaskEnhance()
    {
        if (DataHandler.GetPlayRelic(relicTypeTab).nextRelic == 5)
        {
            if (DataHandler.LvUpRelicEnhance(relicTypeTab))
            {
                upgradeSuccess = true;
                ptcSucc.Play();
                SoundMgr.PlaySfx(SoundName.ReinforceSuccess);
            }
            else
            {
                upgradeSuccess = false;
                ptcFail.Play();
                SoundMgr.PlaySfx(SoundName.ReinforceFailed);
            }
        }
        else
        {
            // Index nextRelic - 1 picks the target part's effect. The last part has none, which is
            // why this branch excludes nextRelic 5.
            partSucc[DataHandler.GetPlayRelic(relicTypeTab).nextRelic - 1].Play();
            SoundMgr.PlaySfx(SoundName.ReinforceSuccess);
            upgradeSuccess = true;
        }
        
        SetArrows(relicTypeTab);
        TrySVMaskEnhance();
    }


    /// <summary>
    /// Rebuilds all relic buffs from scratch. It resets relic stats, adds the current effect of
    /// each part for every relic type from 1 to the table count, and then recalculates totals. It
    /// runs at Start and after a successful server reply, so the buffs follow the stored levels.
    /// </summary>
    public void CalcRelicEnhance()
    {
        BuffMgr.Instance.RelicStatReset();

        for (int r = 0; r < DataHandler.GetSysRelics().Count; r++)
        {
            int[] relicLv = { DataHandler.GetPlayRelic(r + 1).assistLv1, DataHandler.GetPlayRelic(r + 1).assistLv2, DataHandler.GetPlayRelic(r + 1).assistLv3,
        DataHandler.GetPlayRelic(r + 1).assistLv4, DataHandler.GetPlayRelic(r + 1).ancientLv };

            for (int i = 0; i < relicLv.Length; i++)
            {
                // Same current-level formula as the left-side text in OpenTabMask.
                int iTmp = DataHandler.GetSysRelic(r + 1)[i].abilityValue + (DataHandler.GetSysRelic(r + 1)[i].abilityValueInc * (relicLv[i] - 1));
                BuffMgr.Instance.ChangeRelicStat((TorbeLor.eEffectType)DataHandler.GetSysRelic(r + 1)[i].abilityType, iTmp, false);
            }
        }

        BuffMgr.Instance.CalcAllStat();
    }

    /// <summary>
    /// Each reply handler calls CoverCamera.Release to match this Hold.
    /// </summary>
    public void TrySVMaskEnhance()
    {
        data = new TorbeLor.nMaskEnhancePost();
        data.relicType = DataHandler.GetPlayRelic(relicTypeTab).relicType;
        data.isUpgrade = upgradeSuccess;

        CoverCamera.Hold();

        SvConnectManager.Instance.RequestSvPost(true, 0,
       ZenlaVia.UrlApi.GetUrl("relic/enhance"), typeof(TorbeLor.nMaskEnhanceReturn),
       AMaskEnhancSucc, AMaskEnhancFail, data, true, true, -1);
    }

    /// <summary>
    /// Releases the cover and drops the request payload. The success handler also calls this when
    /// the reply is not an nMaskEnhanceReturn.
    /// </summary>
    void AMaskEnhancFail(ZenlaVia.SvError error, object request)
    {
        CoverCamera.Release();
        data = null;
        iLoading--;
    }

    void AMaskEnhancSucc(object result, object request)
    {
        var data_tmp = result as TorbeLor.nMaskEnhanceReturn;
        if (data_tmp == null)
        {
            // A missing or wrongly typed reply is handled as a failure.
            AMaskEnhancFail(new ZenlaVia.SvError(ZenlaVia.eErrorCode.NULL_OR_EMPTY), request);
        }
        else
        {
            // Server values replace local goods and relic data first, so the redraw and the buff
            // recalculation both read the new levels.
            DataHandler.SetGoods(data_tmp.playCurrency, true);
            DataHandler.SetPlayRelic(relicTypeTab, data_tmp.playRelic);
            // relicTypeTab - 1 turns the one-based type back into the tab index.
            OpenTabMask(relicTypeTab - 1);
            CalcRelicEnhance();
            data_tmp = null;
            CoverCamera.Release();
        }   
    }

    public void HelpMsg()
    {
		SoundMgr.PlaySfx(SoundName.BtnPress);
		GameUIMgr.SOpenHelp(LocalizationText.GetText("help_upgrade"));
    }


}
