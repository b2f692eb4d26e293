/*
 * Popup that shows a goods item and seven rarity toggles, and lets the caller read the checked
 * rarities back as flags. Init must run first to find the named child objects. Open then fills the
 * texts, sets the toggles from a flag set, stores three callbacks and shows the popup. Toggle
 * clicks and both buttons play a sound and invoke the stored callbacks, and the buttons close the
 * popup first.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using TorbeLor;

public class IVPpRarityCheck : MonoBehaviour
{
    protected TextMeshProUGUI txtTitle;
    protected TextMeshProUGUI txtDesc;
    protected TextMeshProUGUI txtBtnYes;
    protected TextMeshProUGUI txtBtnNo;
    protected GoodsItem goodsItem;
    /// <summary>
    /// These are the toggles under the tgls child in hierarchy order. Indexes 0 to 6 map to Normal
    /// through Myth, so at least seven toggles must exist.
    /// </summary>
    protected Toggle[] tglRarities;

    protected ButtonIV btnYes;

    protected Action actionToggle;
    protected Action actionBtnYes;
    protected Action actionBtnNo;

    public bool IsOpen()
    {
        return gameObject.activeSelf;
    }

    public virtual void Init()
    {
        btnYes = this.transform.Find("btnYes").GetComponent<ButtonIV>();

        txtTitle = this.transform.Find("txtTitle").GetComponent<TextMeshProUGUI>();
        txtDesc = this.transform.Find("txtDesc").GetComponent<TextMeshProUGUI>();
        txtBtnYes = btnYes.transform.Find("txt").GetComponent<TextMeshProUGUI>();
        txtBtnNo = this.transform.Find("btnNo").Find("txt").GetComponent<TextMeshProUGUI>();
        goodsItem = this.transform.Find("GoodsItem").GetComponent<GoodsItem>();

        // Passing true includes inactive toggles, so hidden ones keep their place in the index
        // order.
        tglRarities = this.transform.Find("tgls").GetComponentsInChildren<Toggle>(true);
    }

    public void Open(TorbeLor.nGoods goodsuse, fRangeRarity rarities,
                    Action actiontoggle, Action actionyes, Action actionno = null,
                    string strtitle = null, string strdesc = null, string stryes = null, string strno = null)
    {
        // A null or empty title or yes text falls back to the localized all_use key, and the no
        // text falls back to all_cancel; the description is used as given.
        if (string.IsNullOrEmpty(strtitle)) strtitle = LocalizationText.GetText("all_use");
        if (string.IsNullOrEmpty(stryes)) stryes = LocalizationText.GetText("all_use");
        if (string.IsNullOrEmpty(strno)) strno = LocalizationText.GetText("all_cancel");

        txtTitle.text = strtitle;
        txtDesc.text = strdesc;
        txtBtnYes.text = stryes;
        txtBtnNo.text = strno;

        goodsItem.SetData(goodsuse);

        // SetIsOnWithoutNotify stops onValueChanged listeners from firing while the popup is
        // filled. For example, Rare | Epic turns on only toggles 1 and 2.
        tglRarities[0].SetIsOnWithoutNotify(rarities.HasFlag(fRangeRarity.Normal));
        tglRarities[1].SetIsOnWithoutNotify(rarities.HasFlag(fRangeRarity.Rare));
        tglRarities[2].SetIsOnWithoutNotify(rarities.HasFlag(fRangeRarity.Epic));
        tglRarities[3].SetIsOnWithoutNotify(rarities.HasFlag(fRangeRarity.Unique));
        tglRarities[4].SetIsOnWithoutNotify(rarities.HasFlag(fRangeRarity.Hero));
        tglRarities[5].SetIsOnWithoutNotify(rarities.HasFlag(fRangeRarity.Legend));
        tglRarities[6].SetIsOnWithoutNotify(rarities.HasFlag(fRangeRarity.Myth));

        actionToggle = actiontoggle;
        actionBtnYes = actionyes;
        actionBtnNo = actionno;

        gameObject.SetActive(true);
    }

    public void SetBtnYes(bool binteractable)
    {
        btnYes.interactable = binteractable;
    }

    public fRangeRarity GetPopupRarityCheck()
    {
        // Rebuilds the flag set from the current toggle states, starting from None, so with no
        // toggle on the result is None.
        fRangeRarity frarity = fRangeRarity.None;

        if (tglRarities[0].isOn) frarity |= fRangeRarity.Normal;
        if (tglRarities[1].isOn) frarity |= fRangeRarity.Rare;
        if (tglRarities[2].isOn) frarity |= fRangeRarity.Epic;
        if (tglRarities[3].isOn) frarity |= fRangeRarity.Unique;
        if (tglRarities[4].isOn) frarity |= fRangeRarity.Hero;
        if (tglRarities[5].isOn) frarity |= fRangeRarity.Legend;
        if (tglRarities[6].isOn) frarity |= fRangeRarity.Myth;

        return frarity;
    }

    public void ToggleCheck()
    {
        SoundMgr.PlaySfx(SoundName.BtnPress);

        if (actionToggle != null)
            actionToggle();
    }

    public void BtnYesPressed()
    {
        SoundMgr.PlaySfx(SoundName.BtnPress);

        // The popup is hidden before the callback runs, so a callback that reopens it stays open.
        GameUIMgr.SOnClosePopup();
        this.gameObject.SetActive(false);

        if (actionBtnYes != null)
            actionBtnYes();
    }

    public void BtnNoPressed()
    {
        SoundMgr.PlaySfx(SoundName.BtnPress);

        GameUIMgr.SOnClosePopup();
        this.gameObject.SetActive(false);

        if (actionBtnNo != null)
            actionBtnNo();
    }
}
