/*
 * Drives one awaken slot row. FirstOpen finds its child widgets by name, decides from the server's
 * awaken count whether the slot is open, and shows either the unlocked panel with its extra
 * ability or the locked panel with the unlock condition. ShowAbility reads this slot's ability id
 * from the active preset, where a negative id means empty. AwakenLockButton answers the lock
 * toggle: it writes the opposite of the toggle state into the saved per-preset unlock array and
 * asks EnhanceMgr to recompute the reroll cost. FirstOpen must run before any other method,
 * because it fills the widget fields.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using EnhancedUI.EnhancedScroller;

public class AwakenItem : MonoBehaviour
{
    /// <summary>
    /// A 1-based slot number. It is compared against the server awaken count and used as key - 1 to
    /// index the preset's per-slot arrays.
    /// </summary>
    [SerializeField]
    private int key = 0;
    private GameObject awakenUnlock;
    private GameObject awakenLock;
    private Toggle abilityLock;
    private TextMeshProUGUI txtAbility;
    private GameObject numberCircle;
    private TextMeshProUGUI txtNumber;
    private GameObject btnLock;
    [SerializeField]
    private Image imgUnlock;
    [SerializeField]
    private Image imgLock;
    private TextMeshProUGUI txtUnlockCondition;
    private bool isUnlock = false;
    private bool isAbilityLock = false;

    public void SetKey(int Key) { key = Key; }

    public bool GetIsUnlock() { return isUnlock; }
    /// <summary>
    /// Only drives the lock toggle, which is turned on when isunlock is false. isUnlock itself is
    /// left as it was. Setting isOn this way notifies the toggle's listeners.
    /// </summary>
    public void SetIsUnlock(bool isunlock)
    {
        abilityLock.isOn = !isunlock;
    }
    /// <summary>
    /// Changes only the flag. The panels follow when RefreshUnlock runs.
    /// </summary>
    public void UnlockAbilitySlot()
    {
        isUnlock = true;
    }

    public bool GetIsAbilityLock() { return isAbilityLock; }

    public void FirstOpen()
    {
        awakenUnlock = transform.Find("AwakenUnlock").gameObject;
        awakenLock = transform.Find("AwakenLock").gameObject;
        abilityLock = awakenUnlock.transform.Find("btnLock").GetComponent<Toggle>();
        txtAbility = awakenUnlock.transform.Find("txtEffect").GetComponent<TextMeshProUGUI>();
        txtNumber = awakenUnlock.transform.Find("txtNumber").GetComponent<TextMeshProUGUI>();
        txtUnlockCondition = awakenLock.transform.Find("txtUnlockCondition").GetComponent<TextMeshProUGUI>();
        // This is the same child as abilityLock, held as a GameObject so that UnlockLockButton can
        // show it.
        btnLock = awakenUnlock.transform.Find("btnLock").gameObject;
        txtAbility.text = "";

        // The slot is open once the server's awaken count reaches key. For example, an awaken
        // count of 3 opens keys 1 to 3 and leaves key 4 locked.
        isUnlock = DataHandler.GetServerAwakenSlots().awaken >= key;
        isAbilityLock = false;

        if (!isUnlock)
        {
            awakenUnlock.SetActive(false);
            awakenLock.SetActive(true);
        }

        else
        {
            awakenUnlock.SetActive(true);
            awakenLock.SetActive(false);

            // A negative id in the active preset marks an empty slot. Its toggle is switched on
            // silently, so no lock handler runs during setup.
            if(DataHandler.GetServerAwakenSlots().extras[DataHandler.AwakenSlot.usePreset][key - 1]<0)
                abilityLock.SetIsOnWithoutNotify(true);

            ShowAbility();
        }

        txtUnlockCondition.text = FormatString.StringFormat(LocalizationText.GetText("awaken_unlock_slot_condition"), key);

        // A toggle that is already on, whether from the empty-slot case or its starting state, is
        // mirrored into isAbilityLock. Assigning the same value again leaves the toggle as it is.
        if (abilityLock.isOn)
        {
            abilityLock.isOn = true;
            isAbilityLock = true;
        }
    }

    public void Localize()
    {
        txtUnlockCondition.text = FormatString.StringFormat(LocalizationText.GetText("awaken_unlock_slot_condition"), key);   
        ShowAbility();
    }

    public void AwakenLockButton()
    {
        bool isNowLock = abilityLock.isOn;
        SoundMgr.PlaySfx(SoundName.BtnPress);

        // While auto-reroll runs, the toggle is silently flipped against the state just read.
        // Nothing is saved, and the icons stay as they were.
        if  (EnhanceMgr.GetAutoReroll())
        {
            if (isNowLock)
                abilityLock.SetIsOnWithoutNotify(false);
            else
                abilityLock.SetIsOnWithoutNotify(true);
        }
        else
        {
            // The lock and unlock icons follow the state read from the toggle.
            imgUnlock.gameObject.SetActive(!isNowLock);
            imgLock.gameObject.SetActive(isNowLock);

            if (isNowLock)
            {
                // isAbilityLock is updated before RecalculateRerollCost runs. Then the slot's
                // saved flag is set to false, meaning locked, and persisted at once.
                abilityLock.isOn = true;
                isAbilityLock = true;
                EnhanceMgr.RecalculateRerollCost();
                DataHandler.AwakenSlot.awakenUnlock[DataHandler.AwakenSlot.usePreset][key - 1] = false;
                DataHandler.AwakenSlot.Save();
            }

            else
            {
                abilityLock.isOn = false;
                isAbilityLock = false;
                EnhanceMgr.RecalculateRerollCost();
                // Unlocking stores true for this slot in the active preset and saves right away.
                DataHandler.AwakenSlot.awakenUnlock[DataHandler.AwakenSlot.usePreset][key - 1] = true;
                DataHandler.AwakenSlot.Save();
            }
        }

    }

    public void RefreshView() { ShowAbility(); }

    /// <summary>
    /// Re-applies the panels from the current isUnlock value. An open slot also redraws its
    /// ability.
    /// </summary>
    public void RefreshUnlock()
    {
        if(!isUnlock)
        {
            awakenUnlock.SetActive(false);
            awakenLock.SetActive(true);
        }
        else
        {
            awakenUnlock.SetActive(true);
            awakenLock.SetActive(false);
            isUnlock = true;
            ShowAbility();
        }            

    }

    /// <summary>
    /// Opens the panels without redrawing the ability, unlike RefreshUnlock. It does nothing if the
    /// slot is already open.
    /// </summary>
    public void UnlockSlot()
    {
        if (!isUnlock)
        {
            isUnlock = true;
            awakenUnlock.SetActive(true);
            awakenLock.SetActive(false);
        }
    }

    /// <summary>
    /// Shows the lock toggle first, then hides it again for an empty slot. An empty slot gets the
    /// localized empty text in rarity colour 0.
    /// </summary>
    private void ShowAbility()
    {
        abilityLock.gameObject.SetActive(true);

        if (DataHandler.GetServerAwakenSlots().extras[DataHandler.AwakenSlot.usePreset][key - 1] < 0)//empty
        {
            Color tmpColr = Global.CLR_White;
            tmpColr.a = 0;
            txtAbility.text = LocalizationText.GetText("efc0");
            txtAbility.color = Global.CLR_RarityBack[0];
            txtNumber.color = txtAbility.color;
            abilityLock.gameObject.SetActive(false);
            return;
        }

        // Hides the locked panel whenever the slot holds an ability, whatever isUnlock says.
        awakenLock.SetActive(false);

        // The id resolves to an ability type, value and rarity. The rarity indexes CLR_RarityBack,
        // which has eight entries.
        TorbeLor.dExtraAbility extraab = DataHandler.GetExtraAbility(DataHandler.GetServerAwakenSlots().extras[DataHandler.AwakenSlot.usePreset][key - 1]);

        txtAbility.text = FormatString.TextEffectTitleValue(extraab.abilityType, extraab.abilityValue);
        txtAbility.color = Global.CLR_RarityBack[extraab.rarity];
        txtNumber.color = txtAbility.color;

    }


    /// <summary>
    /// Shows the lock button only for an open slot whose button is hidden. In every other case it
    /// returns without change.
    /// </summary>
    public void UnlockLockButton()
    {
        if (btnLock.activeSelf)
            return;

        if (!isUnlock)
            return;

        btnLock.SetActive(true);
    }

}
