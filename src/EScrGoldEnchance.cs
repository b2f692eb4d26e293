/*
 * Shows one gold-bought stat upgrade as a list cell: its level, name, current value and price, or
 * a lock panel naming the stat and level needed to unlock it. Pressing the level-up button starts
 * a coroutine that applies a first level-up at once, then repeats every 0.1 s after a short delay.
 * Each step is applied locally through EnhanceMgr and added to dataEnhance. Releasing the button,
 * or running out of gold or levels, posts the whole batch to the server in one request. The
 * success callback recalculates stats; the failure callback gives the gold back and undoes the
 * levels. bClicking and iLoading keep a new hold from starting while one is running or its request
 * is still unanswered.
 */
using System.Collections;
using System.Numerics;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

public class EScrGoldEnchance : EScrCell
{
    /// <summary>
    /// Exactly one of these is active: unlockSet when the unlock condition is met, lockSet
    /// otherwise.
    /// </summary>
    GameObject unlockSet, lockSet;
    Image       icon;
    TextMeshProUGUI txtLevel, txtName, txtCur;
    Button btnLvUp;
    GameObject goBtnLvUpObj,goBtnLvMax;
    TextMeshProUGUI txtMaxLevel,txtMaxLevelMax,txtPrice, unlockConditionText;
    ParticleSystem partUpEffect;
    /// <summary>
    /// Collects one hold's level-ups; created on press, posted on release and set to null again by
    /// either server callback.
    /// </summary>
    TorbeLor.nIdEnhance dataEnhance = null;

    /// <summary>
    /// Levels gained per step; SetData reloads it from EnhanceMgr and shrinks it so a step never
    /// passes the max level.
    /// </summary>
    int     iupgradeMulti   = 1;
    BigInteger  iprice      = BigInteger.Zero;
    int     inextValue      = 0;
    int     iresetValue     = 0;
    int     iMaxLv          = 100;
    /// <summary>
    /// Counts presses whose server request is still pending; while it is above zero, new presses do
    /// nothing.
    /// </summary>
    int     iLoading        = 0;
    /// <summary>
    /// True from a press that had enough gold until the release handler stops the coroutine.
    /// </summary>
    bool    bClicking       = false;
    BigInteger calcmultiply = 0;
    BigInteger calcdivide   = 0;

    /// <summary>
    /// Counts 0.1 s ticks before repeats begin; it is reset only on release, so it starts from zero
    /// on every hold.
    /// </summary>
    int delayTimer = 0;
    /// <summary>
    /// Number of CoverCamera.Hold calls not yet released; the success callback releases all of
    /// them.
    /// </summary>
    int cover = 0;

    /// <summary>
    /// Caches child objects by their names in the hierarchy; it must run before SetData, which uses
    /// every one of them.
    /// </summary>
    public override void InitCell()
    {
        unlockSet = transform.Find("Unlock").gameObject;
        lockSet = transform.Find("Lock").gameObject;
        icon                 = unlockSet.transform.Find("icon").GetComponent<Image>();
        txtLevel           = unlockSet.transform.Find("txtLevel").GetComponent<TextMeshProUGUI>();
        txtName            = unlockSet.transform.Find("txtName").GetComponent<TextMeshProUGUI>();
        txtCur             = unlockSet.transform.Find("txtCur").GetComponent<TextMeshProUGUI>();
        btnLvUp            = unlockSet.transform.Find("btnlvup").GetComponent<Button>();
        goBtnLvUpObj       = unlockSet.transform.Find("btnlvup").gameObject; 
        goBtnLvMax         = unlockSet.transform.Find("btnMaxLv").gameObject;
        txtMaxLevel        = btnLvUp.transform.Find("txtMaxLevel").GetComponent<TextMeshProUGUI>();
        txtMaxLevelMax     = goBtnLvMax.transform.Find("txtMaxLevel").GetComponent<TextMeshProUGUI>();
        txtPrice           = btnLvUp.transform.Find("txtPrice").GetComponent<TextMeshProUGUI>();
        unlockConditionText  = lockSet.transform.Find("UnlockCondition").GetComponent<TextMeshProUGUI>();
        partUpEffect       = unlockSet.transform.Find("StrengthenLevel").GetComponent<ParticleSystem>();

    }

    /// <summary>
    /// Rebuilds the whole cell from the current stat row, so it also refreshes the price and the
    /// button state after each level-up.
    /// </summary>
    public override void SetData(int itemid)
    {
        itemID = itemid;
        TorbeLor.dCharStat charstat = DataHandler.GetCharStat(itemid);

        iupgradeMulti = EnhanceMgr.GetMultifulGoldEnhance();
        // Items 1 and 2 have their own icons; every other item uses icon 3.
        switch(itemid)
        {
            case 1:
            case 2:
                icon.sprite = AddressableMgr.GetEnhanceIcon(itemid);
                break;
            default:
                icon.sprite = AddressableMgr.GetEnhanceIcon(3);
                break;
        }

        int     abVal   = 0;
        int     abInc   = 1;
        BigInteger  cnt     = 0;
        int     cntInc  = 1;
        int     icLevel  = 1;
        bool    isLock  = false;

        abVal   = charstat.abilityValue;
        abInc   = charstat.abilityValueInc;
        cnt     = charstat.buyingCount;
        cntInc  = charstat.buyingCntInc;
        iMaxLv  = charstat.maxLv;
        icLevel  = charstat.level;

        // Example: level 98, multiplier 10, max 100 gives a multiplier of 2. At the max level the
        // multiplier becomes 0.
        if (charstat.level + iupgradeMulti > iMaxLv)
        {
            iupgradeMulti = iMaxLv - icLevel;
        }


        // The price comes from EnhanceMgr, not from CalcCharLvUpPriceAccum1 below.
        iprice = EnhanceMgr.SSingleRecalcGoldPrice(itemid);

        // Value at the current level. Example: base 10, increment 5, level 3 gives 25.
        int finalStat = abVal + abInc * icLevel;

        txtLevel.text = FormatString.TextLv(charstat.level);

        if (charstat.abilityType == TorbeLor.eEffectType.CrtRate)
        {
            // For crit rate, the name is a format string filled with abilityValue divided by
            // 1000000, plus 2.
            txtName.text = FormatString.StringFormat(LocalizationText.GetText("stat_kind_bottom3"), (abVal / 1000000) + 2);
        }
        else
            txtName.text = LocalizationText.GetText( FormatString.CombineAllString(new string[] { "enhancegold", itemid.ToString() }));

        // Base attack and base HP show the full value. Other stats show the value modulo 1000000,
        // with a zero remainder shown as 1000000. Example: 2000005 shows 5, and 3000000 shows
        // 1000000.
        if(charstat.abilityType == TorbeLor.eEffectType.AtkBase || charstat.abilityType == TorbeLor.eEffectType.HpBase)
            txtCur.text = FormatString.StringFormat("<color=#FFEA73>{0}</color>", FormatString.TextEffectValue(charstat.abilityType, finalStat, false));
        else
            txtCur.text = FormatString.StringFormat("<color=#FFEA73>{0}</color>", FormatString.TextEffectValue(charstat.abilityType, finalStat % 1000000 <= 0 ? 1000000 : finalStat % 1000000, false, true));

        txtMaxLevel.text    = FormatString.CombineAllString(new string[] { "Max Lv.", iMaxLv.ToString()});
        txtPrice.text   = FormatString.BigIntString1(iprice);

        goBtnLvMax.SetActive(false);
        goBtnLvUpObj.SetActive(true);
        // The button is clickable only while current gold covers the price; each step's refresh
        // updates this.
        btnLvUp.interactable = iprice <= DataHandler.Goods.gold;

        // At the max level, the price button is swapped for the max-level button.
        if (charstat.level >= charstat.maxLv)
        {
            txtPrice.text     = "Max";
            goBtnLvUpObj.SetActive(false);
            goBtnLvMax.SetActive(true);
            txtMaxLevelMax.text = FormatString.CombineAllString(new string[] { "Max Lv.", charstat.maxLv.ToString() });
        }

        // The stat is unlocked when it has no condition (condType 0) or when the stat named by
        // condType has reached condValue.
        if(charstat.condType == 0 || DataHandler.GetCharStatLevel(charstat.condType) >= charstat.condValue)
        {
            if(isLock == false)
            {
                unlockSet.SetActive(true);
                lockSet.SetActive(false);

                // Sends the current stat value to BuffMgr every time an unlocked cell is set up.
                BuffMgr.Instance.ChangeCharStat(DataHandler.GetCharStat(itemID).abilityType, abVal + abInc * icLevel, true);

                isLock = true;
            }

        }else {
            UnlockConditionDesc(charstat.condType, charstat.condValue);
            unlockSet.SetActive(false);
            lockSet.SetActive(true);
        }
    }

    /// <summary>
    /// Returns buyingCnt times the sum of buyingCntInc^k for k from curlevel to
    /// curlevel+addlevel-1, using the closed form of a geometric series. Example: rate 2, curlevel
    /// 1, addlevel 2: (3 - 0) * 2 / 1 = 6 = 2 + 4, and a buyingCnt of 10 gives 60. If addlevel is
    /// below 1, it returns buyingCnt unchanged.
    /// </summary>
    public BigInteger CalcCharLvUpPriceAccum1(int curlevel, int addlevel, double buyingCntInc, BigInteger buyingCnt)
    {
        if (addlevel < 1)
            return buyingCnt;

        double sumTo = curlevel + addlevel - 1d;
        sumTo = System.Math.Pow(buyingCntInc, sumTo) - 1d;
        double sumFrom = curlevel - 1d;
        sumFrom = System.Math.Pow(buyingCntInc, sumFrom) - 1d;
        sumTo -= sumFrom;
        sumTo *= buyingCntInc;
        sumTo /= buyingCntInc - 1d;

        // Scaling by 100 before the integer cast keeps two decimal places of the double sum.
        return buyingCnt * (BigInteger)(sumTo * 100d) / 100;
    }
    /// <summary>
    /// Fills the lock text with the name of the required stat followed by the required level.
    /// Condition id 0 leaves the text as it is.
    /// </summary>
    void UnlockConditionDesc(int condid, int unlockLevel)
    {
        if (condid == 0)
            return;

        TorbeLor.dCharStat charstat = DataHandler.GetCharStat(condid);
        if(charstat.abilityType == TorbeLor.eEffectType.CrtRate)
        {
            string unlockLevelText = FormatString.StringFormat(LocalizationText.GetText("stat_kind_bottom3"), charstat.abilityValue / 1000000 + 2);
            unlockConditionText.text = FormatString.CombineAllString(new string[] { unlockLevelText, FormatString.StringFormat(LocalizationText.GetText("enhance_unlock_condition"), unlockLevel) });
        }
        else
        {
            string unlockLevelText = FormatString.StringFormat(LocalizationText.GetText("enhance_unlock_condition"), unlockLevel.ToString());
            unlockConditionText.text = FormatString.CombineAllString(new string[] { LocalizationText.GetText( FormatString.CombineAllString(new string[] {"enhancegold", condid.ToString() })), unlockLevelText });
        }
    }

    /// <summary>
    /// Calls SetData again with the stored id, so every level-up step redraws the cell and
    /// recomputes the price and multiplier.
    /// </summary>
    public override void RefreshCellView()
    {
        base.RefreshCellView();
        SetData(itemID);
    }

    #region Button_Event
    /// <summary>
    /// Press handler. It ignores presses while a request is pending or a hold is running. With
    /// enough gold, it records the current level in a new nIdEnhance and starts the coroutine by
    /// name, so the release handler can stop it by name. Otherwise it takes back the iLoading
    /// increment.
    /// </summary>
    public void OnBtnLvEnhanceDown()
    {
        if (iLoading > 0)
        {
        }
        else
        {
            if (bClicking)
                return;

            iLoading++;
            if (iprice <= DataHandler.Goods.gold)
            {
                bClicking = true;
                dataEnhance = new TorbeLor.nIdEnhance(itemID, DataHandler.GetCharStat(itemID).level);
                StartCoroutine("CGoldLevelUp");
            }
            else
            {
                iLoading--;
            }
        }

    }

    /// <summary>
    /// The first step runs at once. The loop then waits four 0.1 s ticks and repeats a step every
    /// tick until the button is released. Example: a press at 0 s repeats at about 0.4 s, 0.5 s and
    /// so on.
    /// </summary>
    IEnumerator CGoldLevelUp()
    {
        if (iprice <= DataHandler.Goods.gold && dataEnhance.aftLv < iMaxLv)
        {
            partUpEffect.Play();
            dataEnhance.aftLv += iupgradeMulti;
            dataEnhance.tryCount += iupgradeMulti;
            // Adds each step's price to the total, cast to int; the failure callback refunds this
            // total.
            dataEnhance.useGoods += (int)iprice;
            // Applies the level-up locally before the server answers, so the cell shows it at
            // once. The failure callback reverses it.
            EnhanceMgr.SLevelUpCharStatServer(itemID, iupgradeMulti, iprice, inextValue);
            SoundMgr.PlaySfx(SoundName.BtnPress, SoundName.ReinforceSuccess);

            // The refresh also updates iprice and iupgradeMulti, which the next step uses.
            RefreshCellView();
        }
        else
        {
            // Too little gold or the max level ends the hold as if the button were released,
            // posting whatever has built up so far.
            OnBtnLvEnhanceUp();
            yield break;
        }


        while (bClicking == true)
        {
            if(delayTimer > 3)
            {
                if (iprice <= DataHandler.Goods.gold && dataEnhance.aftLv < iMaxLv)
                {
                    partUpEffect.Play();
                    dataEnhance.aftLv += iupgradeMulti;
                    dataEnhance.tryCount += iupgradeMulti;
                    dataEnhance.useGoods += (int)iprice;
                    EnhanceMgr.SLevelUpCharStatServer(itemID, iupgradeMulti, iprice, inextValue);
                    SoundMgr.PlaySfx(SoundName.BtnPress, SoundName.ReinforceSuccess);

                    RefreshCellView();
                }
                else
                {
                    OnBtnLvEnhanceUp();
                    yield break;
                }
            }
            else
            {
                delayTimer++;
            }

            yield return YieldInstructionCache.WaitForSeconds(0.1f);
            
        }
    }


    /// <summary>
    /// Release handler; it does nothing unless a hold is active. It covers the camera, stops the
    /// repeat loop and posts dataEnhance once to the gold enhance endpoint with the two callbacks
    /// below.
    /// </summary>
    public void OnBtnLvEnhanceUp()
    {
        if (bClicking == false)
            return;

        CoverCamera.Hold();
        cover++;
        delayTimer = 0;
        StopCoroutine("CGoldLevelUp");
        bClicking = false;
        SvConnectManager.Instance.RequestSvPost(true, 0, ZenlaVia.UrlApi.GetUrl("char/enhance/gold"), typeof(TorbeLor.nCharEnhanceGoldReturn), AGoldEnhanceSucc, AGoldEnhanceFail, dataEnhance, true, true, -1);
    }

    #endregion

    #region Result_Callback
    /// <summary>
    /// Refunds the gold spent during the hold, lowers the level by the number of levels gained,
    /// redraws the cell and frees the cell for a new press.
    /// </summary>
    void AGoldEnhanceFail(ZenlaVia.SvError error, object request)
    {
        CoverCamera.Release();
        DataHandler.AddGold(TorbeLor.eGoodsGetUse.Test, (BigInteger)dataEnhance.useGoods);
        // Example: starting level 10 and level 14 after the hold gives -4, which undoes all four
        // levels.
        EnhanceMgr.SLevelUpCharStatServer(itemID, -(dataEnhance.aftLv - dataEnhance.befLv), iprice, iresetValue);
        RefreshCellView();
        dataEnhance = null;

        iLoading--;
    }

    /// <summary>
    /// A result of the wrong type or null is handled as a failure. Otherwise it recalculates the
    /// player and battle stats, saves the goods, heals and releases every camera cover.
    /// </summary>
    void AGoldEnhanceSucc(object result, object request)
    {
        TorbeLor.nCharEnhanceGoldReturn retDatas = result as TorbeLor.nCharEnhanceGoldReturn;

        if (retDatas == null)
        {
            AGoldEnhanceFail(new ZenlaVia.SvError(ZenlaVia.eErrorCode.NULL_OR_EMPTY), request);
            return;
        }

        TorbeLor.nIdLv enhanceAtkBase = retDatas.playCharEnhanceGold;

        EnhanceMgr.SCalcMyInfoStat();
        EnhanceMgr.CheckBedge();
       EnhanceMgr.RefreshGoldAll();
        BattleMgr.StatRecalc();
        RefreshCellView();
        DataHandler.Goods.Save(DataHandler.PlayData.server);

        // Heals by levels gained times the abilityValueInc of stat entry 2. Example: 3 levels with
        // an increment of 50 heal 150.
        BattleMgr.EnhanceHeal((dataEnhance.aftLv - dataEnhance.befLv) * DataHandler.GetCharStats()[2].abilityValueInc);

        dataEnhance = null;

        while (cover > 0)
        {
            CoverCamera.Release();
            cover--;
        }

        iLoading--;
    }
#endregion

    public void UpdateCell()
    {

    }

}
