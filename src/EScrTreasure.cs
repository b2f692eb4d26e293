/*
 * Displays one treasure item in the bag list and routes its enhance and sell buttons to BagMgr.
 * SetData looks the treasure up by itemID and picks one of three layouts: maxed level, owned below
 * max, or not owned. A maxed treasure shows the sell button or the max marker depending on the
 * remaining count. An owned treasure below max shows the success rate, the current and next
 * effect, and the enhance button, while an unowned one shows the lock widgets and a level-1 effect
 * preview. Pressing and releasing enhance are reported separately, and the press hands over the
 * two particle callbacks.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using TorbeLor;

public class EScrTreasure : EScrCell
{
    Image imgIcon;
    Image imgPriceIcon;
    TextMeshProUGUI txtName;
    TextMeshProUGUI txtLevel;

    TextMeshProUGUI txtEfcT;
    TextMeshProUGUI txtEfcCur;
    TextMeshProUGUI txtEfcArrow;
    TextMeshProUGUI txtEfcNext;
    TextMeshProUGUI txtProp;
    TextMeshProUGUI txtPrice;
    ButtonIV btnEnhance;
    Image imgBtnEnhance;
    ButtonIV btnSell;
    GameObject goMax;
    GameObject goLock;
    GameObject imgLock;

    /// <summary>
    /// Played through the callbacks that OnBtnEnhanceDown gives to BagMgr.
    /// </summary>
    private ParticleSystem ptcSucc;
    private ParticleSystem ptcFail;
    public override void InitCell()
    {
        Transform tr = GetComponent<Transform>();

        imgIcon = tr.Find("icon").GetComponent<Image>();
        txtName = tr.Find("txtName").GetComponent<TextMeshProUGUI>();
        txtLevel = tr.Find("txtLevel").GetComponent<TextMeshProUGUI>();
        txtEfcT = tr.Find("txtEfcT").GetComponent<TextMeshProUGUI>();
        txtEfcCur = tr.Find("txtEfcCur").GetComponent<TextMeshProUGUI>();
        txtEfcArrow = tr.Find("txtArrow").GetComponent<TextMeshProUGUI>();
        txtEfcNext = tr.Find("txtEfcNext").GetComponent<TextMeshProUGUI>();
        txtProp = tr.Find("txtProp").GetComponent<TextMeshProUGUI>();
        ptcFail = tr.Find("enhance_fail").GetComponent<ParticleSystem>();
        ptcSucc = tr.Find("enhance_succ").GetComponent<ParticleSystem>();
        btnEnhance = tr.Find("btnEnhance").GetComponent<ButtonIV>();
        imgBtnEnhance = btnEnhance.GetComponent<Image>();
        imgPriceIcon = btnEnhance.transform.Find("icon").GetComponent<Image>();
        // Button captions are set here and again in Localize after a language change.
        btnEnhance.transform.Find("txt").GetComponent<TextMeshProUGUI>().text = LocalizationText.GetText("all_enhance");
        txtPrice = btnEnhance.transform.Find("txtPrice").GetComponent<TextMeshProUGUI>();

        btnSell = tr.Find("btnSell").GetComponent<ButtonIV>();
        btnSell.transform.Find("txt").GetComponent<TextMeshProUGUI>().text = LocalizationText.GetText("all_sell");

        goMax = tr.Find("max").gameObject;
        goLock = tr.Find("txtLock").gameObject;
        imgLock = tr.Find("imgLock").gameObject;

        goLock.GetComponent<TextMeshProUGUI>().text = LocalizationText.GetText("all_nothave");
    }

    public override void Localize()
    {
        btnEnhance.transform.Find("txt").GetComponent<TextMeshProUGUI>().text = LocalizationText.GetText("all_enhance");
        btnSell.transform.Find("txt").GetComponent<TextMeshProUGUI>().text = LocalizationText.GetText("all_sell");

        goLock.GetComponent<TextMeshProUGUI>().text = LocalizationText.GetText("all_nothave");
    }
    public override void SetData(int itemid)
    {
        itemID = itemid;
        dTreasure dat = DataHandler.GetGearTreasure(itemid);

        // Unknown ids return early, so the cell keeps whatever it showed before.
        if (dat == null) return;

        // Icon address is "trs" followed by the id, so id 12 loads "trs12"; the same sprite is
        // reused as the price icon on the enhance button.
        imgIcon.sprite = AddressableMgr.GetBagIcon(FormatString.CombineAllString("trs", itemid.ToString()));
        imgPriceIcon.sprite = imgIcon.sprite;
        txtName.text = FormatString.GetGoodsName(231, itemid);
        txtLevel.text = FormatString.TextLv(dat.level);

        txtEfcT.text = FormatString.TextEffectTitle(dat.abilityType);

        // At or above maxLv there is no enhancing: the sell button appears only while count > 0,
        // otherwise the max marker shows instead.
        if (dat.level >= dat.maxLv) // max
        {
            goLock.SetActive(false);
            imgLock.SetActive(false);

            btnEnhance.gameObject.SetActive(false);
            goMax.SetActive(dat.count <= 0);

            btnSell.gameObject.SetActive(!goMax.activeSelf);
            txtProp.enabled = false;
            // Only the current effect is shown; the arrow and next value are hidden.
            txtEfcCur.text = FormatString.TextEffectValue(dat.abilityType, DataHandler.GetGearTreasureEffect(dat.abilityValue, dat.abilityValueInc, dat.level), false, true, false);
            txtEfcArrow.enabled = false;
            txtEfcNext.enabled = false;
        }
        else
        {

            // The price text is filled even for unowned treasures, whose enhance button is hidden
            // further down.
            txtPrice.text = FormatString.TextCntPerRed(dat.count, 1);





            if (dat.have)
            {
                goLock.SetActive(false);
                imgLock.SetActive(false);
                // The success rate shown depends only on the current level.
                txtProp.text = FormatString.StringFormat(LocalizationText.GetText("all_succrate"), FormatString.TextIntPer0(DataHandler.GetGearTreasureProp(dat.level)));
                txtProp.enabled = true;
                txtEfcCur.text = FormatString.TextEffectValue(dat.abilityType, DataHandler.GetGearTreasureEffect(dat.abilityValue, dat.abilityValueInc, dat.level), false, true, false);
                // The next value is the same effect formula at level + 1.
                txtEfcNext.text = FormatString.TextEffectValue(dat.abilityType, DataHandler.GetGearTreasureEffect(dat.abilityValue, dat.abilityValueInc, (dat.level + 1)), false, true, false);
                // Enhancing needs at least one copy in stock.
                btnEnhance.interactable = dat.count > 0;
                btnEnhance.gameObject.SetActive(true);
            }
            else
            {
                txtProp.enabled = false;
                // Unowned treasures show zero as the current effect and the level-1 value as the
                // next one.
                txtEfcCur.text = FormatString.TextEffectValue(dat.abilityType, 0, false, true, false);
                txtEfcNext.text = FormatString.TextEffectValue(dat.abilityType, DataHandler.GetGearTreasureEffect(dat.abilityValue, dat.abilityValueInc, 1), false, true, false);
                btnEnhance.interactable = false;

                goLock.SetActive(true);
                imgLock.SetActive(true);
                btnEnhance.gameObject.SetActive(false);
            }

            // Raycasts on the button image follow interactable, so a disabled button also stops
            // catching pointer events.
            imgBtnEnhance.raycastTarget = btnEnhance.interactable;
            txtEfcArrow.enabled = true;
            txtEfcNext.enabled = true;
            // Below max level, selling is never offered.
            btnSell.gameObject.SetActive(false);
            goMax.SetActive(false);
        }
    }
    public override void RefreshCellView()
    {
        base.RefreshCellView();
        SetData(itemID);
    }


    public void EnhanceEffectSuccess()
    {
        ptcSucc.Play();
    }
    public void EnhanceEffectFail()
    {
        ptcFail.Play();
    }
    /// <summary>
    /// Press and release go to separate BagMgr calls, and only the press supplies the particle
    /// callbacks.
    /// </summary>
    public void OnBtnEnhanceDown()
    {
        BagMgr.SOnBtnTreasureEnhanceDown(itemID, EnhanceEffectSuccess, EnhanceEffectFail);
    }
    public void OnBtnEnhanceUp()
    {
        BagMgr.SOnBtnTreasureEnhanceUp(itemID);
    }
    public void OnBtnSell()
    {
        BagMgr.SSellTreasure(itemID);
    }
}
