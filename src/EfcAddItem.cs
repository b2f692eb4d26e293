/*
 * Drives one extra-effect slot whose lock is a Toggle on the same object. Init finds the open and
 * closed panels and their widgets, and it must run first. SetOpen and SetChangeOpen switch between
 * the panels, and SetCondition fills the closed panel's text. The SetEffect overloads fill the
 * open panel and record in bEmpty whether the slot holds an effect. IsChangable combines these
 * states, and ToggleLock swaps the lock icons and asks the manager picked by iType to recompute
 * its cost.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class EfcAddItem : MonoBehaviour
{
    /// <summary>
    /// Chooses which manager ToggleLock notifies: 200 goes to BagMgr, 241 to PetMgr, and any other
    /// value to GuardianMgr.
    /// </summary>
    [SerializeField]
    private int iType;

    private Toggle tglLock;
    private GameObject goOpened;
    private GameObject goClosed;
    private Image imgUnlock;
    private Image imgLock;
    private TextMeshProUGUI txtNumber;
    private TextMeshProUGUI txtAbility;
    /// <summary>
    /// Starts true, so a slot whose effect was never set counts as empty in IsChangable.
    /// </summary>
    private bool bEmpty = true;

    public void Init()
    {
        Transform tfParent = transform;
        tglLock = GetComponent<Toggle>();

        goOpened = tfParent.Find("open").gameObject;
        goClosed = tfParent.Find("close").gameObject;

        imgUnlock = goOpened.transform.Find("imgUnlock").GetComponent<Image>();
        imgLock = goOpened.transform.Find("imgLock").GetComponent<Image>();
        txtNumber = goOpened.transform.Find("txtNumber").GetComponent<TextMeshProUGUI>();
        txtAbility = goOpened.transform.Find("txtAbility").GetComponent<TextMeshProUGUI>();
    }


    public void SetCondition(int iawaken)
    {
        // The closed panel's first child holds the condition text. The format key depends on
        // whether guardian awaken is open, and the awaken count is the argument in both cases.
        if (GuardianMgr.GetIsOpenAwaken())
            goClosed.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = FormatString.StringFormat(LocalizationText.GetText("guardian_awaken_lock"), iawaken.ToString());
        else
            goClosed.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = FormatString.StringFormat(LocalizationText.GetText("all_awakenopen"), iawaken.ToString());
    }

    public void SetCondition(string strcond)
    {
        goClosed.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = strcond;
    }

    public bool IsChangable()
    {
        // The slot counts as changeable when the object and its open panel are both active, and
        // the slot is either empty or its lock toggle is off.
        return gameObject.activeSelf && goOpened.activeSelf && (bEmpty || !tglLock.isOn);
    }

    /// <summary>
    /// 슬롯 열림을 바꾸는 함수
    /// </summary>
    /// <param name="bopen"></param>
    public void SetChangeOpen(bool bopen)
    {
        // The toggle is interactable only while the slot is open, and it is cleared silently, so a
        // reopened slot starts unlocked without notifying listeners. The lock icon shows only
        // while the slot is closed.
        tglLock.interactable = bopen;
        goOpened.SetActive(bopen);
        goClosed.SetActive(!bopen);
        imgLock.gameObject.SetActive(!bopen);
        imgUnlock.gameObject.SetActive(bopen);
        tglLock.SetIsOnWithoutNotify(false);
    }

    /// <summary>
    /// 새로운 슬롯을 여는 함수
    /// </summary>
    /// <param name="bopen"></param>
    public void SetOpen(bool bopen)
    {
        // Unlike SetChangeOpen, this leaves the toggle, its interactability and the icons
        // untouched.
        goOpened.SetActive(bopen);
        goClosed.SetActive(!bopen);
    }

    public void SetEffect(int key)
    {
        // A negative key marks an empty slot. Both icons are made fully transparent by taking
        // white with alpha 0, the empty text uses rarity colour 0, and the lock is cleared
        // silently.
        if (key < 0)
        {
            //empty
            bEmpty = true;
            Color tmpColr = Global.CLR_White;
            tmpColr.a = 0f;

            imgLock.color = tmpColr;
            imgUnlock.color = tmpColr;

            txtAbility.text = LocalizationText.GetText("efc0");
            txtAbility.color = Global.CLR_RarityBack[0];
            txtNumber.color = txtAbility.color;

            tglLock.SetIsOnWithoutNotify(false);
            return;
        }

        bEmpty = false;
        // The lookup gives the type, value and rarity for the id. The rarity picks the text colour
        // from CLR_RarityBack.
        TorbeLor.dExtraAbility extraab = DataHandler.GetExtraAbility(key);

        imgLock.color = Global.CLR_White;
        imgUnlock.color = Global.CLR_White;
        txtAbility.text = FormatString.TextEffectTitleValue(extraab.abilityType, extraab.abilityValue);
        txtAbility.color = Global.CLR_RarityBack[extraab.rarity];
        txtNumber.color = txtAbility.color;
    }

    /// <summary>
    /// Mirrors the id overload but takes the type and value directly. None means empty. A filled
    /// slot's text stays white, because no rarity is available here.
    /// </summary>
    public void SetEffect(TorbeLor.eEffectType abilitytype, long abilityvalue)
    {
        if (abilitytype == TorbeLor.eEffectType.None)
        {
            //empty
            bEmpty = true;
            Color tmpColr = Global.CLR_White;
            tmpColr.a = 0f;

            imgLock.color = tmpColr;
            imgUnlock.color = tmpColr;

            txtAbility.text = LocalizationText.GetText("efc0");
            txtAbility.color = Global.CLR_RarityBack[0];
            txtNumber.color = txtAbility.color;

            tglLock.SetIsOnWithoutNotify(false);
            return;
        }

        bEmpty = false;

        imgLock.color = Global.CLR_White;
        imgUnlock.color = Global.CLR_White;
        txtAbility.text = FormatString.TextEffectTitleValue(abilitytype, abilityvalue);
        txtAbility.color = Global.CLR_White;
        txtNumber.color = txtAbility.color;
    }

    public void ToggleLock(bool btoggle)
    {
        SoundMgr.PlaySfx(SoundName.BtnPress);

        // The lock icon follows btoggle and the unlock icon shows its opposite. The owning manager
        // then recalculates its cost.
        imgLock.gameObject.SetActive(btoggle);
        imgUnlock.gameObject.SetActive(!btoggle);

        if (iType == 200)
            BagMgr.SSetEfcAddCost();
        else if (iType == 241)
            PetMgr.SSetEfcAddCost();
        else
            GuardianMgr.SSetEfcAddCost();
    }
}
