/*
 * Popup for choosing skill, pet and awaken presets. Init maps each group's children by position:
 * the first ones are preset buttons and the following ones are slot views. Choosing a preset
 * disables its button to mark it as chosen, re-enables the previous one and redraws the slots from
 * DataHandler data. The Get methods expose the chosen indexes. PreservePreset stores a set of
 * indexes; ReturnToPreservePreset later writes back any that differ from the active values in
 * DataHandler and resets the matching managers.
 */
using System;
using TMPro;
using Spine.Unity;
using UnityEngine;
using System.Numerics;

public class IVPpPreset : MonoBehaviour
{
    ButtonIV[] btnSkillPresets;
    GoodsItem[] goodsSkills;
    GameObject[] goSkillEmptys;
    GameObject[] goSkillIcons;
    ButtonIV[] btnPetPresets;
    GoodsItem[] goodsPets;
    GameObject[] goPetEmptys;
    GameObject[] goPetIcons;
    ButtonIV[] btnAwakenPresets;
    GameObject[] goAwakenUnlocks;
    GameObject[] goAwakenLocks;
    TextMeshProUGUI[] txtAwakenUnlocks;
    TextMeshProUGUI[] txtNumbers;

    /// <summary>
    /// -1 means no button has been marked yet, so the first Set call has nothing to re-enable; the
    /// values keep the last choice after the popup closes.
    /// </summary>
    int iSkillPreset = -1;
    int iPetPreset = -1;
    int iAwakenPreset = -1;

    /// <summary>
    /// Indexes saved by PreservePreset for ReturnToPreservePreset, 0 until it is called.
    /// </summary>
    int iPreserveSkillPreset = 0;
    int iPreservePetPreset = 0;
    int iPreserveAwakenPreset = 0;

    protected System.Action actionBtnYes;
    protected System.Action actionBtnNo;


    public bool IsOpen()
    {
        return this.gameObject.activeSelf;
    }

    public void Init()
    {
        Transform PPresetPlaceRoot = transform;
        Transform skillRoot = PPresetPlaceRoot.Find("groupSkill");
        // Skill group layout: 6 preset buttons followed by 4 slots.
        int nskillpreset = 6;
        int nskillcase = 4;
        btnSkillPresets = new ButtonIV[nskillpreset];
        goodsSkills = new GoodsItem[nskillcase];
        goSkillEmptys = new GameObject[nskillcase];
        goSkillIcons = new GameObject[nskillcase];
        for (int i = 0; i < skillRoot.childCount; i++)
        {
            if (i < nskillpreset)//버튼
            {
                btnSkillPresets[i] = skillRoot.GetChild(i).GetComponent<ButtonIV>();
                continue;
            }
            // Example: child 7 maps to slot fi 1, and child 10 onward is ignored. Other children,
            // such as the txtSkill label used by Localize, must sit after these ten or they would
            // be read as buttons or slots; with fewer children the trailing entries stay null.
            if (i >= nskillpreset + nskillcase) break;//위치
            int fi = i - nskillpreset;
            Transform child = skillRoot.GetChild(i);
            goodsSkills[fi] = child.GetComponent<GoodsItem>();
            goSkillEmptys[fi] = child.Find("empty").gameObject;
            goSkillIcons[fi] = child.Find("icon").gameObject;
        }
        Transform petRoot = PPresetPlaceRoot.Find("groupPet");
        int npetpreset = 6;
        // Pet group: 6 buttons followed by 3 slots, so children 6–8 become slots 0–2.
        int npetcase = 3;
        btnPetPresets = new ButtonIV[npetpreset];
        goodsPets = new GoodsItem[npetcase];
        goPetEmptys = new GameObject[npetcase];
        goPetIcons = new GameObject[npetcase];
        for (int i = 0; i < petRoot.childCount; i++)
        {
            if (i < npetpreset)//버튼
            {
                btnPetPresets[i] = petRoot.GetChild(i).GetComponent<ButtonIV>();
                continue;
            }
            if (i >= npetpreset + npetcase) break;//위치
            int fi = i - npetpreset;
            Transform child = petRoot.GetChild(i);
            goodsPets[fi] = child.GetComponent<GoodsItem>();
            goPetEmptys[fi] = child.Find("empty").gameObject;
            goPetIcons[fi] = child.Find("icon").gameObject;
        }
        Transform awakenRoot = PPresetPlaceRoot.Find("groupAwaken");
        // Awaken group: 3 buttons followed by 6 slots, and each slot holds an AwakenUnlock and an
        // AwakenLock object.
        int nawakenpreset = 3;
        int nawkenunlockcase = 6;
        btnAwakenPresets = new ButtonIV[nawakenpreset];
        goAwakenUnlocks = new GameObject[nawkenunlockcase];
        goAwakenLocks = new GameObject[nawkenunlockcase];
        txtAwakenUnlocks = new TextMeshProUGUI[nawkenunlockcase];
        txtNumbers = new TextMeshProUGUI[nawkenunlockcase];
        for (int i = 0; i < awakenRoot.childCount; i++)
        {
            if (i < nawakenpreset)//버튼
            {
                btnAwakenPresets[i] = awakenRoot.GetChild(i).GetComponent<ButtonIV>();
                continue;
            }
            if (i >= nawakenpreset + nawkenunlockcase) break;//위치
            int fi = i - nawakenpreset;
            Transform child = awakenRoot.GetChild(i);
            goAwakenUnlocks[fi] = child.Find("AwakenUnlock").gameObject;
            goAwakenLocks[fi] = child.Find("AwakenLock").gameObject;
            txtAwakenUnlocks[fi] = goAwakenUnlocks[fi].transform.Find("txtEffect").GetComponent<TextMeshProUGUI>();
            // The number label is the first child of AwakenUnlock and is set to the 1-based slot
            // number here, once.
            txtNumbers[fi] = goAwakenUnlocks[fi].transform.GetChild(0).GetComponent<TextMeshProUGUI>();
            txtNumbers[fi].text = (fi + 1).ToString();
        }
    }

    /// <summary>
    /// Reads goAwakenLocks, so Init must have run first.
    /// </summary>
    public void Localize()
    {
        Transform PPresetPlaceRoot = transform;
        PPresetPlaceRoot.Find("txtT").GetComponent<TextMeshProUGUI>().text = LocalizationText.GetText("preset_title");
        PPresetPlaceRoot.Find("btnYes").GetChild(0).GetComponent<TextMeshProUGUI>().text = LocalizationText.GetText("all_enter");
        PPresetPlaceRoot.Find("btnNo").GetChild(0).GetComponent<TextMeshProUGUI>().text = LocalizationText.GetText("all_cancel");
        Transform skillRoot = PPresetPlaceRoot.Find("groupSkill");
        skillRoot.Find("txtSkill").GetComponent<TextMeshProUGUI>().text = LocalizationText.GetText("skill_title");
        Transform petRoot = PPresetPlaceRoot.Find("groupPet");
        petRoot.Find("txtPet").GetComponent<TextMeshProUGUI>().text = LocalizationText.GetText("pet_title");
        Transform AwakenRoot = PPresetPlaceRoot.Find("groupAwaken");
        AwakenRoot.Find("txtAwaken").GetComponent<TextMeshProUGUI>().text = LocalizationText.GetText("left_hiddenpower");
        int nawakenpreset = 3;
        int nawkenunlockcase = 6;
        for (int i = 0; i < AwakenRoot.childCount; i++)
        {
            if (i < nawakenpreset)//버튼
            {
                continue;
            }
            if (i >= nawakenpreset + nawkenunlockcase) break;//위치
            int fi = i - nawakenpreset;
            // Example: slot fi 0 fills the condition template with 1.
            goAwakenLocks[fi].transform.Find("txtUnlockCondition").GetComponent<TextMeshProUGUI>().text
                        = FormatString.StringFormat(LocalizationText.GetText("awaken_unlock_slot_condition"), fi + 1);
        }
        // Hides the lock overlay for the first AwakenSlot.awaken slots, skipping indexes above 5
        // so only the six existing slots are touched; nothing here shows a lock again.
        for (int i = 0; i < DataHandler.AwakenSlot.awaken; ++i)
        {
            if (i > 5) continue;
            goAwakenLocks[i].SetActive(false);
        }
    }

    //------------------------------------------------------------------------------------------------
    public int GetSkillPreset()
    {
        return iSkillPreset;
    }
    public int GetPetPreset()
    {
        return iPetPreset;
    }
    public int GetAwakenPreset()
    {
        return iAwakenPreset;
    }
    public void PreservePreset(int iskillpreset, int ipetpreset, int iawakenpreset)
    {
        iPreserveSkillPreset = iskillpreset;
        iPreservePetPreset = ipetpreset;
        iPreserveAwakenPreset = iawakenpreset;
    }
    public void ReturnToPreservePreset()
    {
        // Each of the three groups is written and reset only when its saved index differs from the
        // active one, so unchanged presets trigger no manager resets.
        if (iPreserveSkillPreset != DataHandler.PlayData.usePreset)
        {
            DataHandler.PlayData.usePreset = iPreserveSkillPreset;
            BattleMgr.SResetSkillPreset();
            SkillMgr.SResetPreset();
        }
        if (iPreservePetPreset != DataHandler.PlayData.usePetPreset)
        {
            DataHandler.PlayData.usePetPreset = iPreservePetPreset;
            BattleMgr.SSetPet(iPreservePetPreset);
            DataHandler.CalcPetEquipExtra(iPreservePetPreset);
            PetMgr.SResetPreset();
        }
        if (iPreserveAwakenPreset != DataHandler.AwakenSlot.usePreset)
        {
            DataHandler.AwakenSlot.usePreset = iPreserveAwakenPreset;
            EnhanceMgr.SResetAwakenPreset();
        }
    }

    //------------------------------------------------------------------------------------------------
    public void Open(int iskillpreset, int ipetpreset, int iawakenpreset, System.Action actionyes=null, System.Action actionno=null)
    {
        // Negative indexes such as -1 are clamped, so the popup then opens on preset 0.
        if (iskillpreset < 0) iskillpreset = 0;
        if (ipetpreset < 0) ipetpreset = 0;
        if (iawakenpreset < 0) iawakenpreset = 0;

        // Callbacks are replaced on every Open.
        actionBtnNo = actionno;
        actionBtnYes = actionyes;
       
        // Each Set call also plays the press sound, so opening plays it three times.
        SetSkillPreset(iskillpreset);
        SetPetPreset(ipetpreset);
        SetAwakenPreset(iawakenpreset);

        gameObject.SetActive(true);
    }


    public void SetSkillPreset(int index)
    {
        // The old button is re-enabled before the new one is disabled, so choosing the same index
        // again still ends disabled.
        if (iSkillPreset >= 0)
            btnSkillPresets[iSkillPreset].interactable = true;
        iSkillPreset = index;
        btnSkillPresets[iSkillPreset].interactable = false;
        // There is no range check: index must fit both skillPresets and the six buttons, and each
        // preset needs at least four entries.
        int[] pskillslot = DataHandler.PlayData.skillPresets[index];
        int nslotcase = goodsSkills.Length;
        for (int i = 0; i < nslotcase; ++i)
        {
            goodsSkills[i].SetGoods(251, pskillslot[i], 0);
            // A negative slot value means empty: the empty marker is shown instead of the icon,
            // although SetGoods still receives the negative id.
            if(pskillslot[i] < 0)
            {
                goSkillEmptys[i].SetActive(true);
                goSkillIcons[i].SetActive(false);
            }
            else
            {
                goSkillEmptys[i].SetActive(false);
                goSkillIcons[i].SetActive(true);
            }
        }
        SoundMgr.PlaySfx(SoundName.BtnPress);
    }
    public void SetPetPreset(int index)
    {
        if (iPetPreset >= 0)
            btnPetPresets[iPetPreset].interactable = true;
        iPetPreset = index;
        btnPetPresets[iPetPreset].interactable = false;
        // Same empty rule for pets; each pet preset needs at least three entries.
        int[] pskillslot = DataHandler.PlayData.petPresets[index];
        int nslotcase = goodsPets.Length;
        for (int i = 0; i < nslotcase; ++i)
        {
            goodsPets[i].SetGoods(241, pskillslot[i], 0);
            if (pskillslot[i] < 0)
            {
                goPetEmptys[i].SetActive(true);
                goPetIcons[i].SetActive(false);
            }
            else
            {
                goPetEmptys[i].SetActive(false);
                goPetIcons[i].SetActive(true);
            }
        }
        SoundMgr.PlaySfx(SoundName.BtnPress);
    }
    public void SetAwakenPreset(int index)
    {
        if (iAwakenPreset >= 0)
            btnAwakenPresets[iAwakenPreset].interactable = true;
        iAwakenPreset = index;
        btnAwakenPresets[iAwakenPreset].interactable = false;
        // Awaken slots come from the server slot data's extras at this index, and each needs at
        // least six entries.
        int[] pawakenslot = DataHandler.GetServerAwakenSlots().extras[index];
        int nslotcase = goAwakenUnlocks.Length;
        for (int i = 0; i < nslotcase; ++i)
        {
            // An empty slot shows the "efc0" text in the colour at index 0; a filled slot shows
            // its ability title and value, coloured by the ability's rarity. The number label
            // copies that colour in both cases.
            if (pawakenslot[i] < 0)
            {
                txtAwakenUnlocks[i].text = LocalizationText.GetText("efc0");
                txtAwakenUnlocks[i].color = Global.CLR_RarityBack[0];
                txtNumbers[i].color = txtAwakenUnlocks[i].color;
            }
            else
            {
                var extraability = DataHandler.GetExtraAbility(pawakenslot[i]);
                txtAwakenUnlocks[i].text = FormatString.TextEffectTitleValue(extraability.abilityType, extraability.abilityValue);
                txtAwakenUnlocks[i].color = Global.CLR_RarityBack[extraability.rarity];
                txtNumbers[i].color = txtAwakenUnlocks[i].color;
            }
        }
        // Same unlock rule as Localize, but this loop also shows the unlock view; slots at or
        // beyond the awaken count keep whatever state they already had.
        for (int i = 0; i < DataHandler.AwakenSlot.awaken; ++i)
        {
            if (i > 5) continue;
            goAwakenLocks[i].SetActive(false);
            goAwakenUnlocks[i].SetActive(true);
        }
        
        SoundMgr.PlaySfx(SoundName.BtnPress);
    }
    private void CloseProcess()
    {
        // Re-enables every preset button; the loop runs over the six skill buttons and guards the
        // pet and awaken arrays by their own lengths.
        for (int i = 0; i < btnSkillPresets.Length; ++i)
        {
            btnSkillPresets[i].interactable = true;
            if (i < btnPetPresets.Length) btnPetPresets[i].interactable = true;
            if (i < btnAwakenPresets.Length) btnAwakenPresets[i].interactable = true;
        }
    }
    //------------------------------------------------------------------------------------------------
    public void BtnYesPressed()
    {
        SoundMgr.PlaySfx(SoundName.BtnPress);
        // While BattleMgr.doNotInterupt is set, Yes shows a toast and the popup stays open with
        // its callback not run; No is not gated.
        if(!BattleMgr.doNotInterupt)
        {
            GameUIMgr.SOnClosePopup();
            gameObject.SetActive(false);
            CloseProcess();
            if (actionBtnYes != null) actionBtnYes();
        }
        else
        {
            GameUIMgr.SOpenToast(LocalizationText.GetText("donot_interupt"), 2, 1);
        }
      
    }
    public void BtnNoPressed()
    {
        SoundMgr.PlaySfx(SoundName.BtnPress);
        GameUIMgr.SOnClosePopup();
        gameObject.SetActive(false);
        // Buttons are restored before the callback runs, so the next Open starts with all buttons
        // enabled before one is marked.
        CloseProcess();
        if (actionBtnNo != null) actionBtnNo();
    }
}
