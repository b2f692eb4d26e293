/*
 * Fills one quest row whose kind is picked by iType: 0 for a daily quest, 1 for a repeat quest and
 * 2 for an event quest, each read from its own DataHandler table by itemID. SetData builds an
 * nAchivement from the quest record. The condition text, progress slider, reward icon and count,
 * button state and badge all come from it and from isClearAchievements. OnBtnGet dispatches the
 * claim by the same iType, and for repeat quests it reuses the achievement the last SetData
 * stored. Any other iType leaves the row and the click untouched.
 */
using UnityEngine;
using EnhancedScrollerDemos.CellSize1;
using TMPro;
using UnityEngine.UI;
using System.Numerics;
using TorbeLor;

public class EScrQuest : EScrCell
{
    /// <summary>
    /// Starts as an empty achievement so the field is never null. SetData replaces it and OnBtnGet
    /// reads it.
    /// </summary>
    private nAchivement achive = new nAchivement();

    #region Components, values
    private TextMeshProUGUI txtCond;
    private TextMeshProUGUI txtBtnGet;
    private TextMeshProUGUI txtClearRate;
    private TextMeshProUGUI txtGoodsCnt;
    private UnityEngine.UI.Image imgGoodsIcon;
    private UnityEngine.UI.Image imgCover;
    private Slider sldClearRate;
    private Button btnGet;
    private RectTransform badge;
    #endregion Components, values
    public override void InitCell()
    {
        Transform tr = transform;
        txtCond = tr.Find("txtCond").GetComponent<TextMeshProUGUI>();
        btnGet = tr.Find("btnGet").GetComponent<Button>();
        txtBtnGet = btnGet.transform.Find("txt").GetComponent<TextMeshProUGUI>();

        imgCover = btnGet.transform.Find("cover").GetComponent<UnityEngine.UI.Image>();
        // The reward icon and count are read as the first and second children of ImgIconBack, so
        // reordering those children swaps them.
        imgGoodsIcon = tr.Find("ImgIconBack").transform.GetChild(0).GetComponent<UnityEngine.UI.Image>();
        txtGoodsCnt = tr.Find("ImgIconBack").transform.GetChild(1).GetComponent<TextMeshProUGUI>();
        sldClearRate = tr.Find("sldClearRate").GetComponent<Slider>();
        txtClearRate = sldClearRate.transform.Find("txtValue").GetComponent<TextMeshProUGUI>();

        badge = btnGet.transform.Find("badge").GetComponent<RectTransform>();
    }
    /// <summary>
    /// 뷰화면 안에 나와있을 때 지속적으로 갱신하고 싶다면 호출
    /// </summary>
    public override void RefreshCellView()
    {
        SetData(itemID);
    }
    public override void SetData(int itemid)
    {
        itemID = itemid;
        if (iType == 0)
        {
            achive = new nAchivement(DataHandler.GetDailyQuest(itemID), eContentType.DailyQuest);
            // The button is claimable only when isClearAchievements gives a positive count and the
            // play record's cond is below 2. At 2 or more, the label and tint switch to the
            // completed state as well.
            btnGet.interactable = DataHandler.isClearAchievements(achive) > 0 && DataHandler.GetDailyQuestPlay(itemid).cond < 2;
            txtBtnGet.text = DataHandler.GetDailyQuestPlay(itemid).cond < 2 ? LocalizationText.GetText("all_get") : LocalizationText.GetText("all_comp");
            // The completed tint has alpha 0, so the button image is not visible in that state.
            btnGet.image.color = DataHandler.GetDailyQuestPlay(itemid).cond < 2 ? new Color(1, 1, 1) : new Color(0.24705882352941178f, 0.6313725490196078f, 0.9882352941176471f, 0);
            // The cover shows whenever the clear count is not positive, whatever cond is.
            imgCover.gameObject.SetActive(DataHandler.isClearAchievements(achive) > 0 ? false : true);
            txtCond.text = LocalizationText.GetText(FormatString.TextCondition(achive.condition, achive.condValue));
            // Displayed progress is capped at the target. With progress 75 and condValue 50, the
            // text is built from 50 and 50.
            txtClearRate.text = FormatString.TextCntPer(DataHandler.GetAchievementValue(achive) >= achive.condValue ? achive.condValue.ToString() :DataHandler.GetAchievementValue(achive).ToString() , achive.condValue.ToString());
            // Progress 30 of 60 gives 0.5. Unity's Slider clamps the value to its range, so ratios
            // past its maximum leave the bar full.
            sldClearRate.value = DataHandler.GetAchievementValue(achive) / (float)achive.condValue;
            imgGoodsIcon.sprite = AddressableMgr.GetGoodsIcon(DataHandler.GetDailyQuest(itemID).rewards[0].rewardId);
            // This shows the reward count, as the other quest types do.
            txtGoodsCnt.text = DataHandler.GetDailyQuest(itemID).rewards[0].rewardCount.ToString();
            badge.gameObject.SetActive(btnGet.interactable);
        }
        else if (iType == 1)
        {
            achive = new nAchivement(DataHandler.GetRepeatQuest(itemID),eContentType.RepeatQuest);
            // Repeat quests have no completed state. The button stays claimable while the clear
            // count is positive.
            btnGet.interactable = DataHandler.isClearAchievements(achive) > 0 ? true : false;
            txtBtnGet.text = LocalizationText.GetText("all_get");
            imgCover.gameObject.SetActive(!btnGet.interactable);
            txtCond.text = LocalizationText.GetText(FormatString.TextCondition(achive.condition, achive.condValue));
            // Unlike the daily branch, this progress is not capped and can read above condValue.
            txtClearRate.text = FormatString.TextCntPer( DataHandler.GetAchievementValue(achive).ToString(), achive.condValue.ToString());
            sldClearRate.value = DataHandler.GetAchievementValue(achive) / (float)achive.condValue;
            imgGoodsIcon.sprite = AddressableMgr.GetGoodsIcon(DataHandler.GetRepeatQuest(itemID).rewards[0].rewardId);
            // When cleared, the count shown is the clear count times one reward, multiplied as a
            // BigInteger; 3 clears of a 100 reward show 300. Otherwise the single reward count is
            // shown.
            txtGoodsCnt.text = DataHandler.isClearAchievements(achive) >0 ? (BigInteger)DataHandler.isClearAchievements(achive)* DataHandler.GetRepeatQuest(itemID).rewards[0].rewardCount  + "" : DataHandler.GetRepeatQuest(itemID).rewards[0].rewardCount + "";
            badge.gameObject.SetActive(btnGet.interactable);
        }
        else if (iType == 2)
        {
            achive = new nAchivement(DataHandler.GetSysEventQuest(itemID), eContentType.EventQuest);
            // Same claim rule as the daily branch, but checked against the event play record.
            btnGet.interactable = DataHandler.isClearAchievements(achive) > 0 && DataHandler.GetPlayEventQuestPlay(itemid).cond < 2;
            txtBtnGet.text = DataHandler.GetPlayEventQuestPlay(itemid).cond < 2 ? LocalizationText.GetText("all_get") : LocalizationText.GetText("all_comp");
            imgCover.gameObject.SetActive(DataHandler.isClearAchievements(achive) > 0 ? false : true);
            btnGet.image.color = DataHandler.GetPlayEventQuestPlay(itemid).cond < 2 ? new Color(1, 1, 1) : new Color(0.24705882352941178f, 0.6313725490196078f, 0.9882352941176471f, 0);
            txtCond.text = LocalizationText.GetText(FormatString.TextCondition(achive.condition, achive.condValue));
            // The progress text comes from TextConditionRate with the whole achievement, not from
            // the two numbers used in the other branches.
            txtClearRate.text =  FormatString.TextConditionRate(achive);
            sldClearRate.value = DataHandler.GetAchievementValue(achive) / (float)achive.condValue;
            imgGoodsIcon.sprite = AddressableMgr.GetGoodsIcon(DataHandler.GetSysEventQuest(itemID).rewards[0].rewardId);
            txtGoodsCnt.text = DataHandler.isClearAchievements(achive) > 0 ? (BigInteger)DataHandler.isClearAchievements(achive) * DataHandler.GetSysEventQuest(itemID).rewards[0].rewardCount + "" : DataHandler.GetSysEventQuest(itemID).rewards[0].rewardCount + "";
            badge.gameObject.SetActive(btnGet.interactable);
            // The label is grey, 150/255 in each channel, while the cover is up, and white
            // otherwise.
            txtBtnGet.color = imgCover.gameObject.activeSelf? new Color(150/255f, 150/255f,150/255f) : Global.CLR_White;
        }
    }
    public void OnBtnGet()
    {
        SoundMgr.PlaySfx(SoundName.BtnPress);
        if (iType == 0)
            QuestMgr.SSClearDailyQuest(itemID);
        else if (iType == 1)
        {
            // The clear count is recomputed at click time from the achievement stored by the last
            // SetData, then passed along with the quest id.
            int reqcnt = DataHandler.isClearAchievements(achive);
            QuestMgr.SSClearRepeatQuest(itemID, reqcnt);
        }
        else if (iType == 2)
        {
            // Event quests are claimed through EventMgr rather than QuestMgr.
            EventMgr.SSClearGrowMissionQuest(itemID);
        }
    }
    

}
