/*
 * A scroller row that shows one auto-reroll ability with a checkbox. Its name and checked state
 * are read from EnhanceMgr by item id. Toggling the box plays a click sound and reports the new
 * state back to EnhanceMgr. Refreshing the cell re-reads both values, so the row always mirrors
 * the manager.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using TorbeLor;

public class EScrAbilityAutoReroll : EScrCell
{
    Toggle tglSelect;

    TextMeshProUGUI txtCheck;
    TextMeshProUGUI txtName;

    TorbeLor.eRarity rarity;
    public override void InitCell()
    {
        // Expects the children CheckBox, CheckBox/CheckV and txtAbility to exist. Any other layout
        // fails here.
        tglSelect = transform.Find("CheckBox").GetComponent<Toggle>();
        txtCheck = tglSelect.transform.Find("CheckV").GetComponent<TextMeshProUGUI>();
        txtName = transform.Find("txtAbility").GetComponent<TextMeshProUGUI>();
    }

    public override void RefreshCellView() {
        base.RefreshCellView();
        SetData(itemID);
    }

    public override void SetData(int itemid) {
        itemID = itemid;
        txtName.text = FormatString.TextEffectTitle(EnhanceMgr.SGetEfcAddAutoType(itemid));
        SetSelected(EnhanceMgr.SGetEfcAddAutoSelect(itemid));
    }
    public void OffTextColor()
    {
        txtName.color = new Color(1, 1, 1);
    }
    public void isOnFalse(){
        tglSelect.SetIsOnWithoutNotify(false);
    }
    public void SetText(string strtext) {
        txtName.text = strtext;
    }

    public bool IsSelected() {
        return tglSelect.isOn;
    }
    
    public void SetSelected(bool bselect) {
        // The check mark and the text colour both follow the flag: yellow when selected, white
        // otherwise.
        txtCheck.enabled = bselect;
        if (bselect)
            txtName.color = Global.CLR_TextYellow;
        else
            txtName.color = Global.CLR_White;

        // Sets the toggle without raising its value-changed event, so a refresh does not reach
        // listeners as a user change.
        tglSelect.SetIsOnWithoutNotify(bselect);
    }

    public void SetToggle(){
        // Unlike SetSelected, this assignment does raise the toggle's value-changed event.
        tglSelect.isOn = true;
    }

    public void ToggleSelect(bool bselect) {
        SoundMgr.PlaySfx(SoundName.BtnPress, SoundName.none, SoundName.none);
        EnhanceMgr.SToggleSelect(itemID, bselect);
    }
}
