/*
 * Drives a foldable mission panel on a UI canvas. It shows the current quest mission's condition,
 * progress bar and reward, and lets the player either jump to the mission's content or claim it.
 * Once the mission level passes the end of the mission table, it switches to an all-clear layout.
 * The static S-methods forward to the single instance stored in Awake. Localize must run first,
 * because it caches the widgets by name and sets isInit, which SRefreshMission checks. Claiming
 * holds the cover camera and posts to the server; the reply grants the first reward, expands the
 * panel and refreshes to the next mission.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;
using Spine.Unity;
using Spine;
using EnhancedUI.EnhancedScroller;
using TorbeLor;
using ZenlaVia;

public class MissionMgr : MonoBehaviour
{
	/// <summary>
	/// Set in Awake and read by every static method; only SLocalize checks it for null.
	/// </summary>
	static MissionMgr curMgr;
	/// <summary>
	/// True when the current mission's achievement is met and the mission level is still within the
	/// table; set by checkCurMission.
	/// </summary>
	bool isClear = false;
    bool ReLocalize = true;
    /// <summary>
    /// SRefreshMission does nothing until this is true, since the widget fields are still null
    /// before Localize.
    /// </summary>
    bool isInit = false;
    [SerializeField] Canvas canvasUi;
    TextMeshProUGUI txtCond;
    TextMeshProUGUI txtClearRate;
    GoodsItem goods;
    Button btnBubble;
    Button btnBubbleClear;
    TextMeshProUGUI txtBubble;
    RectTransform badge;
    TextMeshProUGUI txtBadge;
    RectTransform inpanel;
    RectTransform allClear;
    TextMeshProUGUI txtComplete;
    TextMeshProUGUI txtTitle;
    TextMeshProUGUI txtDesc;
    Button btnMainPanel;
    Button btnOpenPanel;
    RectTransform rectMainPanel;
    RectTransform imgArrow;
    RectTransform imgArrowRev;
    Animator MainPanelEffect;
    ParticleSystem ptcClear;
    Slider missionProgress;
    nAchivement achive;
    /// <summary>
    /// Taken from missionLv in SetData; 0 marks the all-clear state, which btnMission refuses.
    /// </summary>
    private int itemId;
    
    private void Awake()
    {
        curMgr = this;
    }

    public static void SLocalize()
    {
        if (curMgr != null) curMgr.Localize();
    }

    public static void SReLocalize()
    {
        curMgr.ReLocalize = true;
        curMgr.Localize();
    }

    /// <summary>
    /// Finds every widget by child name under the canvas or the main panel button, so a renamed
    /// child makes the lookup fail here. ReLocalize is cleared only after the refresh completes.
    /// </summary>
    private void Localize()
    {
        if (ReLocalize)
        {
            // Set before the refresh below, because SRefreshMission skips all work while isInit is
            // false.
            isInit = true;
            btnMainPanel = canvasUi.transform.Find("MainPanel").GetComponent<Button>();
            btnOpenPanel = canvasUi.transform.Find("btnOpen").GetComponent<Button>();
            rectMainPanel = canvasUi.transform.Find("MainPanel").GetComponent<RectTransform>();
            txtCond = btnMainPanel.transform.Find("txtCond").GetComponent<TextMeshProUGUI>();
            txtClearRate = btnMainPanel.transform.Find("txtClearRate").GetComponent<TextMeshProUGUI>();
            goods = canvasUi.transform.Find("GoodsItem").GetComponent<GoodsItem>();
            btnBubble = btnMainPanel.transform.Find("imgBubble").GetComponent<Button>();
            txtBubble = btnBubble.transform.Find("txtGo").GetComponent<TextMeshProUGUI>();
            txtBubble.text = LocalizationText.GetText("mission_go");
            btnBubbleClear = btnMainPanel.transform.Find("imgBubbleCom").GetComponent<Button>();
            txtBadge = btnBubbleClear.transform.Find("txtReward").GetComponent<TextMeshProUGUI>();
            txtBadge.text = LocalizationText.GetText("mission_clear");
            imgArrow = btnMainPanel.transform.Find("imgArrow").GetComponent<RectTransform>();
            imgArrowRev = btnMainPanel.transform.Find("imgArrowRev").GetComponent<RectTransform>();

            allClear = btnMainPanel.transform.Find("AllClear").GetComponent<RectTransform>();
            txtComplete = canvasUi.transform.Find("txtComp").GetComponent<TextMeshProUGUI>();
            txtComplete.text = LocalizationText.GetText("all_comp");
            txtTitle = allClear.transform.Find("txtTitle").GetComponent<TextMeshProUGUI>();
            txtDesc = allClear.transform.Find("txtDesc").GetComponent<TextMeshProUGUI>();
            txtTitle.text = LocalizationText.GetText("mission_allclear_title");
            txtDesc.text = LocalizationText.GetText("mission_allclear_desc");
            MainPanelEffect = btnMainPanel.transform.Find("MainPanelEffect").GetComponent<Animator>();
            ptcClear = canvasUi.transform.Find("ptcMissionClear").GetComponent<ParticleSystem>();
            missionProgress = btnMainPanel.transform.Find("sldPanel").GetComponent<Slider>();

            SRefreshMission();
            ReLocalize = false;
        }
    }

    /// <summary>
    /// Without a mission for the current level, the two texts are hidden, and the bar and reward
    /// keep their old values.
    /// </summary>
    private void SetData()
    {
        itemId = DataHandler.GetTotalRecord().missionLv;
        TorbeLor.dMission mission = DataHandler.GetQuestMission(itemId);
        if (mission != null)
        {
            achive = new nAchivement(mission);;
            txtCond.text = FormatString.TextCondition(mission.condType, mission.condValue);
            txtClearRate.text = FormatString.TextConditionRate(achive);
            // Progress is the achievement value capped at condValue, then divided by condValue: 30
            // of 50 gives 0.6, and 80 of 50 gives 1.
            missionProgress.value = (DataHandler.GetAchievementValue(achive) > achive.condValue ? achive.condValue : DataHandler.GetAchievementValue(achive)) / (float)achive.condValue;
            
            // Small nonzero progress is raised to 0.1 so a started mission still shows a visible
            // bar: 2 of 50 gives 0.04, which is shown as 0.1; 0 stays empty.
            if(curMgr.missionProgress.value != 0 && curMgr.missionProgress.value < 0.1)
            {
                curMgr.missionProgress.value = 0.1f;
            }
            // Stage-clear missions replace the ratio with the integer that isClearAchievements
            // returns, so 0 leaves the bar empty.
            if (mission.condType == eCondition.StageClear)
            {
                int tempInt = 0;
                tempInt = DataHandler.isClearAchievements(achive, 0);
                missionProgress.value = tempInt / 1;
            }            
            // Only the first reward entry is shown, so a mission needs at least one reward.
            goods.SetGoods(mission.rewards[0].rewardType, mission.rewards[0].rewardId, mission.rewards[0].rewardCount);
        }
        else
        {
            txtCond.gameObject.SetActive(false);
            txtClearRate.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Picks one of three states: a mission remains in a Stage battle, all missions are done in a
    /// Stage battle, or another battle type, where only the clear particle is hidden.
    /// </summary>
    public static void SRefreshMission()
    {
        if (curMgr.isInit)
        {
            // A missionLv equal to the table length still has a mission; one past it is the
            // all-clear case.
            if (DataHandler.GetTotalRecord().missionLv <= DataHandler.GetAllQuestMission().Length && BattleMgr.GetBattleType() == BattleMgr.BattleType.Stage)
            {
                curMgr.SetData();
                checkCurMission();
                curMgr.allClear.gameObject.SetActive(false);
                curMgr.txtComplete.gameObject.SetActive(false);
                curMgr.btnMainPanel.interactable = true;
            }
            else if (BattleMgr.GetBattleType() == BattleMgr.BattleType.Stage)
            {
                curMgr.itemId = 0;
                curMgr.allCloseUi();
                // Passes the current fold state back in, since the open button is visible only
                // while folded. The panel stays put while its bubbles and arrows are reset.
                curMgr.FoldOpenCloseUi(!curMgr.btnOpenPanel.gameObject.activeSelf);
                curMgr.allClear.gameObject.SetActive(true);
                curMgr.MainPanelEffect.gameObject.SetActive(false);
                curMgr.ptcClear.gameObject.SetActive(false);
                curMgr.btnBubbleClear.gameObject.SetActive(false);

            }
            else
            {
                curMgr.ptcClear.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Disables the canvas rather than the GameObject, so the cached widgets and state survive
    /// until SOpenMission.
    /// </summary>
    public static void SCloseMission()
    {
        curMgr.canvasUi.enabled = false;
        curMgr.MainPanelEffect.gameObject.SetActive(false);
    }

    public static void SOpenMission()
    {
        curMgr.canvasUi.enabled = true;
        // Re-evaluates the clear state so the bubbles match progress made while the panel was
        // hidden.
        checkCurMission();
    }

    public void allCloseUi()
    {
        missionProgress.gameObject.SetActive(false);
        txtClearRate.gameObject.SetActive(false);
        txtCond.gameObject.SetActive(false);
        goods.gameObject.SetActive(false);
        btnBubbleClear.gameObject.SetActive(false);
        ptcClear.gameObject.SetActive(false);
        imgArrow.gameObject.SetActive(false);  
        btnMainPanel.interactable = false;
        curMgr.MainPanelEffect.gameObject.SetActive(false);
        curMgr.txtComplete.gameObject.SetActive(false);
    }

    /// <summary>
    /// isActive true expands the panel at x 0; false slides it to x -260. The arrows and the open
    /// button swap accordingly. A claimable mission keeps its particle even while folded, but its
    /// claim bubble appears only when expanded.
    /// </summary>
    public void FoldOpenCloseUi(bool isActive)
    {
        dMission mission = DataHandler.GetQuestMission(itemId);
        if (!isActive)
        {
            rectMainPanel.anchoredPosition = new Vector3(-260, 0, 0);
        }
        else
        {
            rectMainPanel.anchoredPosition = new Vector3(0, 0, 0);
        }
        SoundMgr.PlaySfx(SoundName.BtnPress);
        if (isClear && DataHandler.GetTotalRecord().missionLv <= DataHandler.GetAllQuestMission().Length)
        {
            if (isActive)
            {
                btnBubble.gameObject.SetActive(false);
                btnBubbleClear.gameObject.SetActive(true);
                ptcClear.gameObject.SetActive(true);
            }
            else
            {
                btnBubble.gameObject.SetActive(false);
                btnBubbleClear.gameObject.SetActive(false);
                ptcClear.gameObject.SetActive(true);
            }

        }
        else
        {
            if (isActive)
            {
                btnBubble.gameObject.SetActive(true);
            }
            else
            {
                btnBubble.gameObject.SetActive(false);
                btnBubbleClear.gameObject.SetActive(false);
                ptcClear.gameObject.SetActive(false);
            }
        }
        txtComplete.gameObject.SetActive(!isActive);
        if (isActive)
        {
            if (DataHandler.GetQuestMission(curMgr.itemId) != null)
            {
                // A mission whose moveType is None has nowhere to go, so the go bubble is hidden
                // unless the mission is claimable.
                if(DataHandler.GetQuestMission(curMgr.itemId).moveType == eEventMoveType.None)
                {
                    if(!isClear)
                    {
                        btnBubble.gameObject.SetActive(false);
                    }                    
                }
            }
            else
            {
                btnBubble.gameObject.SetActive(false);
            }
        }

        if (DataHandler.GetQuestMission(curMgr.itemId) != null) txtComplete.gameObject.SetActive(false);

        btnMainPanel.interactable = isActive;
        btnOpenPanel.gameObject.SetActive(!isActive);
        imgArrow.gameObject.SetActive(isActive);
        imgArrowRev.gameObject.SetActive(!isActive);
    }

    /// <summary>
    /// A result that is not a cQuestMissionReturn goes through the failure path, which only
    /// releases the cover camera.
    /// </summary>
    void AClearMissionSucc(object result, object request)
    {
        cQuestMissionReturn ret = result as cQuestMissionReturn;
        if (ret == null)
        {
            AClearMissionFail(new SvError(eErrorCode.NULL_OR_EMPTY), request);
        }
        else
        {
            // The reward below is still read from the current itemId, before SRefreshMission
            // replaces it.
            DataHandler.AddRecord(eCondition.MissionClearLv, 1);
            int diaGap = ret.playCurrency.diaFree - DataHandler.Goods.diaFree;
            dMission mission = DataHandler.GetQuestMission(itemId);
            // Grants the same first reward entry that SetData displayed, and passes the server's
            // currency values along with it.
            nGoods[] goods = new nGoods[] {
                new nGoods(){ propertyType = mission.rewards[0].rewardType, propertyId = mission.rewards[0].rewardId, propertyCount = mission.rewards[0].rewardCount}
            };
            DataHandler.AddGoods(goods, ret.playCurrency);
            GameUIMgr.SOpenPopupGoods(goods);
            SoundMgr.PlaySfx(SoundName.BtnPress, SoundName.GetGoods);

            // Expands the panel before refreshing so the next mission's state lands on the open
            // layout; the cover camera is released only after all UI changes.
            FoldOpenCloseUi(true);
            SRefreshMission();
            CoverCamera.Release();
        }
    }

    void AClearMissionFail(SvError error, object request)
    {
        CoverCamera.Release();
    }

    /// <summary>
    /// Ignores presses in the all-clear state or when itemId is beyond the table. If pending data
    /// needs saving, SaveDataMission runs instead of ClearMission; a mission that is not yet clear
    /// moves to its content.
    /// </summary>
    public void btnMission()
    {
        if (itemId > DataHandler.GetAllQuestMission().Length || itemId == 0) return;
        if (isClear)
        {
            if (DataHandler.IsNeedDataSave) SingleMgr.SaveDataMission();
            else ClearMission();
        }
        else
        {
            MoveContent();
            SoundMgr.PlaySfx(SoundName.BtnPress);
        }
    }

    public static void SClearMission()
    {
        curMgr.ClearMission();
    }

    /// <summary>
    /// Holds the cover camera for the claim, and every path releases it once: here when the
    /// achievement is unmet, or in the success or failure callback.
    /// </summary>
    void ClearMission()
    {
        CoverCamera.Hold();
        TorbeLor.dMission mission = DataHandler.GetQuestMission(curMgr.itemId);
        curMgr.achive = new nAchivement(mission);
        // Rechecks the achievement just before posting, rather than trusting the cached isClear.
        if (DataHandler.isClearAchievements(curMgr.achive, 0) > 0)
        {
            nIdCnt idCnt = new nIdCnt();
            SvConnectManager.Instance.RequestSvPost(true, 0, UrlApi.GetUrl("mission"), typeof(cQuestMissionReturn), AClearMissionSucc, AClearMissionFail, idCnt);
        }
        else
        {
            CoverCamera.Release();
        }
    }

    /// <summary>
    /// Updates the rate text and bar from the cached achive, using the same cap and 0.1 floor as
    /// SetData but without the stage-clear override; achive must already be built.
    /// </summary>
    public static void SSetMissionMonCnt()
    {
        curMgr.txtClearRate.text = FormatString.TextConditionRate(curMgr.achive);
        curMgr.missionProgress.value = (DataHandler.GetAchievementValue(curMgr.achive) > curMgr.achive.condValue ? curMgr.achive.condValue : DataHandler.GetAchievementValue(curMgr.achive)) / (float)curMgr.achive.condValue;
        if (curMgr.missionProgress.value != 0 && curMgr.missionProgress.value < 0.1)
        {
            curMgr.missionProgress.value = 0.1f;
        }

    }

    void MoveContent()
    {
        if (DataHandler.GetQuestMission(itemId) != null)
        {
            SingleMgr.MoveContent(DataHandler.GetQuestMission(itemId).moveType);
        }        
    }

    /// <summary>
    /// Recomputes isClear for itemId and sets the bubbles from it and the fold state. When
    /// expanded, the claim or go bubble shows; when folded, neither does. The panel effect is
    /// switched on when the mission is claimable. With no mission for itemId, nothing changes,
    /// including isClear.
    /// </summary>
    public static void checkCurMission()
    {
        dMission mission = DataHandler.GetQuestMission(curMgr.itemId);

        if (mission != null)
        {
            curMgr.achive = new nAchivement(mission);
                if (DataHandler.isClearAchievements(curMgr.achive, 0) > 0 && DataHandler.GetTotalRecord().missionLv <= DataHandler.GetAllQuestMission().Length)
                {
                    curMgr.isClear = true;
                    if (!curMgr.btnOpenPanel.gameObject.activeSelf)
                    {
                        curMgr.btnBubble.gameObject.SetActive(false);
                        curMgr.btnBubbleClear.gameObject.SetActive(true);
                        curMgr.ptcClear.gameObject.SetActive(true);
                    }
                    else
                    {
                        curMgr.btnBubbleClear.gameObject.SetActive(false);
                        curMgr.ptcClear.gameObject.SetActive(true);
                        curMgr.btnBubble.gameObject.SetActive(false);
                    }
                    curMgr.MainPanelEffect.gameObject.SetActive(true);
                }
                else
                {
                    curMgr.isClear = false;
                    if (!curMgr.btnOpenPanel.gameObject.activeSelf)
                    {
                        curMgr.btnBubble.gameObject.SetActive(true);
                        curMgr.btnBubbleClear.gameObject.SetActive(false);
                        curMgr.ptcClear.gameObject.SetActive(false);
                    }
                    else
                    {
                        curMgr.btnBubble.gameObject.SetActive(false);
                        curMgr.btnBubbleClear.gameObject.SetActive(false);
                        curMgr.ptcClear.gameObject.SetActive(false);
                    }
                    if (mission.moveType == eEventMoveType.None)
                    {
                        curMgr.btnBubble.gameObject.SetActive(false);
                    }
                }
        }
    }
}
