/*
 * A row in a dungeon difficulty list. Its item id is the 1-based difficulty number. The row
 * computes a cleared level from the current dungeon kind and shows itself unlocked if its number
 * is not above it. The row matching the cleared level may show a challenge button instead of a
 * clear stamp. Guardian dungeons derive the level from the guardian's level and experience.
 * Selecting the row stores its number in EnhanceMgr. The enter button checks battle state before
 * applying a preset and setting the dungeon level.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using TorbeLor;

public class EscrAwakenItem : EScrCell
{
    GameObject unlockSet;
    GameObject lockSet;
    GameObject clearStamp;
    GameObject btnTry;
    GameObject imgHighlight;
    TextMeshProUGUI txtLevel;
    TextMeshProUGUI txtCur;
    TextMeshProUGUI txtEnter;
    TextMeshProUGUI txtUnlockCondition;
    public override void InitCell()
    {
        unlockSet = transform.Find("Unlock").gameObject;
        lockSet = transform.Find("Lock").gameObject;

        clearStamp = unlockSet.transform.Find("Clear").gameObject;
        btnTry = unlockSet.transform.Find("btnChallenge").gameObject;

        txtEnter = btnTry.transform.Find("txtEnter").GetComponent<TextMeshProUGUI>();
        txtEnter.text = LocalizationText.GetText("all_enter");

        imgHighlight = unlockSet.transform.Find("imgCurrent").gameObject;

        txtLevel = unlockSet.transform.Find("txtLevel").GetComponent<TextMeshProUGUI>();
        txtCur = unlockSet.transform.Find("txtCur").GetComponent<TextMeshProUGUI>();

        txtUnlockCondition = lockSet.transform.Find("UnlockCondition").GetComponent<TextMeshProUGUI>();
    }

    public override void SetData(int itemid) {
        itemID = itemid;

        // Defaults to the cleared look. Only the row equal to the cleared level changes it below.
        clearStamp.SetActive(true);
        btnTry.SetActive(false);

        // Every branch below sets this again for its dungeon kind.
        int clearLevel = DataHandler.PlayDgAwaken.lv;

        if(DungeonMgr.GetDungeonKind() == DungeonMgr.DungeonKind.AwakenDG){
            txtLevel.text = FormatString.StringFormat(LocalizationText.GetText("dg_diff"), itemID);
            // Difficulty table is 0-based while item ids start at 1; for example, difficulty 3
            // reads diffs[2].
            txtCur.text = FormatString.StringFormat(LocalizationText.GetText("recommand_battlepower"), FormatString.BigIntString1(DataHandler.CalcBattlePower(DataHandler.GetDungeonTypeInfo(DungeonMgr.GetDungeonKind()).diffs[itemID -1].monAtk, DataHandler.GetDungeonTypeInfo(DungeonMgr.GetDungeonKind()).diffs[itemID -1].monHp)));
            txtUnlockCondition.text = LocalizationText.GetText("awaken_unlock_dungeon");
            clearLevel = DataHandler.PlayDgAwaken.lv;
        }
        else if(DungeonMgr.GetDungeonKind() == DungeonMgr.DungeonKind.GuardianDG){
            txtLevel.text = FormatString.StringFormat(LocalizationText.GetText("dg_diff"), itemID);
            txtCur.text = FormatString.StringFormat(LocalizationText.GetText("recommand_battlepower"), FormatString.BigIntString1(DataHandler.CalcBattlePower(DataHandler.GetDungeonTypeInfo(DungeonMgr.GetDungeonKind()).diffs[itemID -1].monAtk, DataHandler.GetDungeonTypeInfo(DungeonMgr.GetDungeonKind()).diffs[itemID -1].monHp)));
            // Lock text names the previous difficulty, which must be cleared first.
            txtUnlockCondition.text = FormatString.StringFormat(LocalizationText.GetText("guardian_awaken_lock"), itemID - 1);
            // Starts one below the stored guardian level. The exp ratio below can add the missing
            // step.
            clearLevel = DataHandler.PlayDgGuardian[GuardianMgr.GetGuardianId()].lv - 1;
            if(DataHandler.GetPlayGuardian(GuardianMgr.GetGuardianId()) != null){
                // Integer ratio of the guardian's exp to the maxExp of its current level, from
                // levels[lv-1]. For example, lv 4 with exp 50 of 100 gives 3 + 0 = 3. With exp 100
                // it gives 4.
                clearLevel += (DataHandler.GetPlayGuardian(GuardianMgr.GetGuardianId()).exp / DataHandler.GetSysGuardian(GuardianMgr.GetGuardianId()).levels[DataHandler.GetPlayGuardian(GuardianMgr.GetGuardianId()).lv-1].maxExp);
            }
            // Keeps the cleared level at least 1, so difficulty 1 is always unlocked in guardian
            // mode.
            if(!(clearLevel > 0)){
                clearLevel = 1;
            }
        }
        else{
            txtLevel.text = FormatString.StringFormat(LocalizationText.GetText("dg_diff"), itemID);
            // Outside the awaken and guardian kinds, recommended power is just itemID × 100;
            // difficulty 5 shows 500.
            txtCur.text = FormatString.StringFormat(LocalizationText.GetText("recommand_battlepower"), (itemID*100));
            txtUnlockCondition.text = LocalizationText.GetText("awaken_unlock_dungeon");
            clearLevel = DataHandler.PlayDgAwaken.lv;
        }

        // Rows up to and including the cleared level are unlocked. Higher rows show the lock text.
        if(itemID <= clearLevel){
            unlockSet.SetActive(true);
            lockSet.SetActive(false);
        }
        else{
            unlockSet.SetActive(false);
            lockSet.SetActive(true);
        }

        // Only the row at the cleared level can offer a challenge.
        if(itemID == clearLevel) {
            clearStamp.SetActive(false);
            btnTry.SetActive(true);
            // In guardian mode the stamp is restored first. The button shows only if the exp ratio
            // is at least 1, or if no guardian play record exists.
            if(DungeonMgr.GetDungeonKind() == DungeonMgr.DungeonKind.GuardianDG){
            clearStamp.SetActive(true);
            btnTry.SetActive(false);
                if(DataHandler.GetPlayGuardian(GuardianMgr.GetGuardianId()) != null){
                    if(!((DataHandler.GetPlayGuardian(GuardianMgr.GetGuardianId()).exp / DataHandler.GetSysGuardian(GuardianMgr.GetGuardianId()).levels[DataHandler.GetPlayGuardian(GuardianMgr.GetGuardianId()).lv-1].maxExp) < 1))
                    {
                        clearStamp.SetActive(false);
                        btnTry.SetActive(true);
                    }
                }
                else{
                    clearStamp.SetActive(false);
                    btnTry.SetActive(true);
                }
            }
        }
        // Highlight and yellow text mark the difficulty currently held by EnhanceMgr.
        if (itemID == EnhanceMgr.GetSelected()) {
            imgHighlight.SetActive(true);
            txtLevel.color = Global.CLR_TextYellow;
        }
        else {
            imgHighlight.SetActive(false);
            txtLevel.color = new Color(1, 1, 1);
        }
    }
    public override void RefreshCellView() {
        base.RefreshCellView();
        SetData(itemID);
    }

    public void OnBtnSelect() {
        EnhanceMgr.SetSelected(itemID);
    }

    public void OnBtnGoDungeon() {
        // Outside guardian mode, being in a stage battle switches the kind to AwakenDG before the
        // checks below run.
        if(DungeonMgr.GetDungeonKind() != DungeonMgr.DungeonKind.GuardianDG && (BattleMgr.GetBattleType() == BattleMgr.BattleType.Stage)){
            DungeonMgr.SetDungeonKind(DungeonMgr.DungeonKind.AwakenDG);
        }

        // Entry is refused with a toast outside stage battles or while the battle must not be
        // interrupted. With auto reroll on, nothing happens.
        if (BattleMgr.GetBattleType() != BattleMgr.BattleType.Stage) {
            GameUIMgr.SOpenToast(LocalizationText.GetText("donot_changedg"), 2.0f);
        }
        else if (BattleMgr.doNotInterupt){
            GameUIMgr.SOpenToast(LocalizationText.GetText("donot_interupt"), 2.0f);
        }
        else if (!EnhanceMgr.GetAutoReroll()) {
            if (BattleMgr.GetBattleType() == BattleMgr.BattleType.Stage) {
                DungeonMgr.SPresetSetting(itemID);
                DungeonMgr.SetDungeonLevel(itemID);
            }
            SoundMgr.PlaySfx(SoundName.BtnPress, SoundName.none, SoundName.none);
        }
    }

    public void UpdateCell(){

    }
}
