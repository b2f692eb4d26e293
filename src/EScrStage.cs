/*
 * Renders one row of a stage-selection list. InitCell caches the child widgets once by name,
 * SetData fills them for a stage number, and RefreshCellView repeats SetData with the stored
 * itemID. The stage key combines the cell's iType with itemID. That key is compared with the saved
 * current stage to mark, colour and disable the row. Both button handlers pass the row's stage to
 * StageMgr.
 */
using UnityEngine;
using TMPro;
using TorbeLor;

public class EScrStage : EScrCell
{
    GameObject unlock;
    GameObject locked;

    ButtonIV btnSelect;

    TextMeshProUGUI txtMove;
    TextMeshProUGUI txtStage;
    TextMeshProUGUI txtBattlePow;
    TextMeshProUGUI txtUnlockCondition;

    GameObject imgCurrent;
    GameObject imgClear;
    public override void InitCell()
    {
        // Lookups go by child name and must match the prefab hierarchy; a missing child leaves
        // Find returning null, and the following gameObject or GetComponent access then fails.
        unlock = transform.Find("Unlock").gameObject;
        locked = transform.Find("Lock").gameObject;

        btnSelect = unlock.transform.Find("btnChallenge").GetComponent<ButtonIV>();
        txtMove = btnSelect.transform.Find("txtEnter").GetComponent<TextMeshProUGUI>();
        txtStage = unlock.transform.Find("txtLevel").GetComponent<TextMeshProUGUI>();
        txtBattlePow = unlock.transform.Find("txtCur").GetComponent<TextMeshProUGUI>();
        txtUnlockCondition = locked.transform.Find("UnlockCondition").GetComponent<TextMeshProUGUI>();

        imgCurrent = unlock.transform.Find("imgCurrent").gameObject;
        imgClear = unlock.transform.Find("Clear").gameObject;
    }
    public override void SetData(int itemid)
    {
        itemID = itemid;

        // Key for all data lookups in this cell; for example iType 3 and itemid 7 give 307.
        int stageidx = iType * 100 + itemid;

        txtMove.text = FormatString.StringFormat(LocalizationText.GetText("stage_select_move"));
        txtStage.text = FormatString.StringFormat(LocalizationText.GetText("stage_select_stage"), itemid.ToString());
        dArea areaData = DataHandler.GetArea(stageidx);
        txtBattlePow.text = FormatString.StringFormat(LocalizationText.GetText("recommand_battlepower"), FormatString.BigIntString1(DataHandler.CalcBattlePower(areaData.atk, areaData.hp)));
        txtUnlockCondition.text = FormatString.StringFormat(LocalizationText.GetText("stage_select_unlock_condition"));

        // The row for the stage already being played cannot be selected again.
        btnSelect.interactable = !(stageidx == DataHandler.PlayData.curStage);

        // In test mode every row shows as unlocked regardless of progress.
        if (SettingMgr.SGetTest())
        {
            unlock.SetActive(true);
            locked.SetActive(false);
        }
        else
        {
            locked.SetActive(!DataHandler.IsAvailStage(stageidx));
            unlock.SetActive(DataHandler.IsAvailStage(stageidx));
        }

        imgCurrent.SetActive(stageidx == DataHandler.PlayData.curStage);

        if (stageidx == DataHandler.PlayData.curStage)
            txtStage.color = Global.CLR_TextYellow;
        else
            txtStage.color = Global.CLR_White;
    }

    public override void RefreshCellView()
    {
        base.RefreshCellView();
        SetData(itemID);
    }
    public void OnBtnSelect()
    {
        // While the battle manager flags that it must not be interrupted, selection is refused
        // with a toast; the button sound plays in both cases.
        if (!BattleMgr.doNotInterupt)
        {
            StageMgr.SSelectStage(itemID);
            BattleMgr.NoReward();
        }
        else
            GameUIMgr.SOpenToast(LocalizationText.GetText("donot_interupt"));
        SoundMgr.PlaySfx(SoundName.BtnPress);
    }
    public void OnInfoSelect()
    {
        SoundMgr.PlaySfx(SoundName.BtnPress);
        // Unlike OnBtnSelect, this passes the combined key rather than the bare itemID.
        StageMgr.SetSelectStage(iType * 100 + itemID);
    }
}
