/*
 * A list cell that shows one level-point enhancement and spends points to raise it while its
 * button is held down. SetData reads the stat record, clamps the step size to the max level, works
 * out the price and preview value, and switches between the locked, unlocked and max-level views.
 * OnBtnLvPointDown starts CPointLevelUp. That coroutine applies one step at once, then repeats on
 * a 0.1 s tick after a short delay for as long as bClicking stays true. OnBtnLvPointUp stops the
 * loop and hands the summed dataEnhance to EnhanceMgr. Each step calls RefreshCellView, which
 * reruns SetData, so iprice, iupgradeMulti and inextValue are recomputed before the next step.
 */
using System.Collections;
using System.Numerics;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class EScrLvPointEnchance : EScrCell
{
    /// <summary>
    /// Levels gained per step; taken from EnhanceMgr in SetData, then cut down so that level plus
    /// step never passes the max.
    /// </summary>
    private int iupgradeMulti = 1;
    /// <summary>
    /// Ability value at the level reached after one step; it is sent with each server level-up
    /// call.
    /// </summary>
    private int inextValue = 0;
    /// <summary>
    /// Ability value at the current level, recomputed on every SetData.
    /// </summary>
    private int iresetValue = 0;
    /// <summary>
    /// True from button press until OnBtnLvPointUp; it blocks a second coroutine start and keeps
    /// the repeat loop running.
    /// </summary>
    private bool bClicking = false;
    /// <summary>
    /// Running total of one hold (levels gained, tries, points spent), created on press and sent on
    /// release.
    /// </summary>
    private TorbeLor.nIdEnhance dataEnhance = null;
    /// <summary>
    /// Counts 0.1 s ticks before repeating starts: it goes 0→4 over four ticks, then every later
    /// tick levels up. Only OnBtnLvPointUp resets it.
    /// </summary>
    private int delayTimer = 0;
    /// <summary>
    /// Points one step costs: 1 per level in the step.
    /// </summary>
    private int iprice;

    // Unlock
    private GameObject unlockSet;
    private Image icon;
    private TextMeshProUGUI txtLevel;
    private TextMeshProUGUI txtName;
    private TextMeshProUGUI txtCur;
    private Button btnLvUp;
    private GameObject goBtnLvUpObj;
    private GameObject goBtnLvMax;
    private TextMeshProUGUI txtMaxLevel;
    private TextMeshProUGUI txtMaxLevelMax;
    private TextMeshProUGUI txtPrice;

    // Lock
    private GameObject lockSet;
    private TextMeshProUGUI unlockConditionText;

    //effect
    ParticleSystem partUpEffect;

    /// <summary>
    /// Caches child objects by path once; every later method assumes these names exist under the
    /// Unlock, Lock and button objects.
    /// </summary>
    public override void InitCell()
    {
        unlockSet = transform.Find("Unlock").gameObject;
        lockSet = transform.Find("Lock").gameObject;
        icon = unlockSet.transform.Find("icon").GetComponent<Image>();
        txtLevel = unlockSet.transform.Find("txtLevel").GetComponent<TextMeshProUGUI>();
        txtName = unlockSet.transform.Find("txtName").GetComponent<TextMeshProUGUI>();
        txtCur = unlockSet.transform.Find("txtCur").GetComponent<TextMeshProUGUI>();
        btnLvUp = unlockSet.transform.Find("btnlvup").GetComponent<Button>();
        goBtnLvUpObj = unlockSet.transform.Find("btnlvup").gameObject;
        goBtnLvMax = unlockSet.transform.Find("btnMaxLv").gameObject;
        txtMaxLevel = btnLvUp.transform.Find("txtMaxLevel").GetComponent<TextMeshProUGUI>();
        txtMaxLevelMax = goBtnLvMax.transform.Find("txtMaxLevel").GetComponent<TextMeshProUGUI>();
        txtPrice = btnLvUp.transform.Find("txtPrice").GetComponent<TextMeshProUGUI>();
        unlockConditionText = lockSet.transform.Find("UnlockCondition").GetComponent<TextMeshProUGUI>();
        partUpEffect = unlockSet.transform.Find("StrengthenLevel").GetComponent<ParticleSystem>();
    }

    public override void SetData(int itemid)
    {
        itemID = itemid;
        TorbeLor.dCharStat data = DataHandler.GetCharLvPoint(itemid);
        iupgradeMulti = EnhanceMgr.GetMultifulLvPointEnhance();

        // The icon index is the item id offset by 5.
        icon.sprite = AddressableMgr.GetEnhanceIcon(itemid + 5); //강화 아이콘

        bool isUnlock = false;

        int maxLevel = 100;
        int abilityValue = 0;
        int abilityValueInc = 1;
        BigInteger levelupCount = 0;
        int levelupCountInc = 1;
        int level = 1;

        maxLevel = data.maxLv;
        abilityValue = data.abilityValue;
        abilityValueInc = data.abilityValueInc;
        levelupCount = data.buyingCount;
        levelupCountInc = data.buyingCntInc;
        level = data.level;

        // Example: level 98, max 100, multiplier 10 gives a step of 2. At level 100 the step
        // becomes 0.
        if (data.level + iupgradeMulti > maxLevel)  //예상 증가 레벨이 최대치를 넘어갈것같을때
        {
            iupgradeMulti = maxLevel - level;
        }


        //미리보기 
        iprice = 1; //해당 강화 레벨에 필요한 가격..
        // Value grows linearly with level: base + inc × level. For example, base 10, inc 2, level
        // 5 gives 20.
        long curValue = abilityValue + abilityValueInc * level;
        inextValue = abilityValue + abilityValueInc * (level + 1); // 현재 레벨 하나증가값//계산할때는 다음레벨로증가시키고 
        // With a step of 2 at 1 point per level, the price is 2 and the preview jumps two levels:
        // base + inc × (level + 2).
        if (iupgradeMulti > 1)  // 두단계이상 레벨상승이 가능할경우 가격 및 미리보기조정
        {
            iprice = 1 * iupgradeMulti;
            inextValue = abilityValue + abilityValueInc * (level + iupgradeMulti); // 하나만 증가시킬게아니므로
        }

        iresetValue = abilityValue + abilityValueInc * level;


        txtLevel.text = FormatString.TextLv(data.level);
        txtName.text = LocalizationText.GetText(FormatString.CombineAllString("enhancelvpoint", itemid.ToString()));

        // Base attack and HP pass false as the fourth formatting flag, while every other type
        // passes true.
        if (data.abilityType == TorbeLor.eEffectType.AtkBase || data.abilityType == TorbeLor.eEffectType.HpBase)
        {
            txtCur.text = FormatString.StringFormat("<color=#FFEA73>{0}</color>", FormatString.TextEffectValue(data.abilityType, curValue, true, false, false));
        }
        else
        {
            txtCur.text = FormatString.StringFormat("<color=#FFEA73>{0}</color>", FormatString.TextEffectValue(data.abilityType, curValue, true, true, false));
        }

        txtMaxLevel.text = FormatString.CombineAllString("Max Lv.", maxLevel.ToString());
        txtPrice.text = FormatString.TextInt(iprice);

        //레벨max일때 버튼숨김..
        goBtnLvMax.SetActive(false);
        goBtnLvUpObj.SetActive(true);

        // The button is enabled only while the stored points cover one step.
        btnLvUp.interactable = (iprice <= DataHandler.Goods.point);
        // At max level the price and level-up button are replaced by the max-level button.
        if (data.level >= data.maxLv)
        {
            txtPrice.text = "Max";
            goBtnLvUpObj.SetActive(false);
            goBtnLvMax.SetActive(true);
            txtMaxLevelMax.text = FormatString.CombineAllString("Max Lv.", data.maxLv.ToString());
        }

        if (DataHandler.PlayData.playerLv >= data.condValue) // 캐릭터 레벨조건
        {
            // isUnlock is a local that starts false, so whenever the level condition holds, the
            // unlock view is shown and BuffMgr gets the current value on each refresh.
            if (!isUnlock)
            {
                unlockSet.SetActive(true);
                lockSet.SetActive(false);
                BuffMgr.Instance.ChangeCharLvPoint(DataHandler.GetCharLvPoint(itemID).abilityType, abilityValue + abilityValueInc * level, true);
                isUnlock = true;
            }
        }
        else
        {
            UnlockConditionDescPlayerLevel(data.condValue);
            unlockSet.SetActive(false);
            lockSet.SetActive(true);
        }
    }

    //언락조건 설명-요구레벨...
    void UnlockConditionDesc(TorbeLor.eEffectType unlockType, int unlockLevel)
    {
        string str = "???";
        switch (unlockType)
        {
            case TorbeLor.eEffectType.None:
                break;
            case TorbeLor.eEffectType.AtkBase:
                str = LocalizationText.GetText("enhancelvpoint1");
                break;
            case TorbeLor.eEffectType.HpBase:
                str = LocalizationText.GetText("enhancelvpoint2");
                break;
            case TorbeLor.eEffectType.Mov:
                str = LocalizationText.GetText("enhancelvpoint4");
                break;
            case TorbeLor.eEffectType.Spd:
                str = LocalizationText.GetText("enhancelvpoint5");
                break;
            case TorbeLor.eEffectType.GoldDropRate:
                str = LocalizationText.GetText("enhancelvpoint6");
                break;
            case TorbeLor.eEffectType.ExpDropRate:
                str = LocalizationText.GetText("enhancelvpoint7");
                break;
            case TorbeLor.eEffectType.ChestDropRate:
                str = LocalizationText.GetText("enhancelvpoint8");
                break;
        }
        str += FormatString.StringFormat(LocalizationText.GetText("enhance_unlock_condition"), unlockLevel.ToString());
        unlockConditionText.text = str;
    }

    //캐릭터 레벨 해금
    void UnlockConditionDescPlayerLevel(int unlockLevel)
    {
        string str = LocalizationText.GetText("unlock_player_lv");
        str += FormatString.StringFormat(LocalizationText.GetText("enhance_unlock_condition"), unlockLevel.ToString());
        unlockConditionText.text = str;
    }

    public override void RefreshCellView()
    {
        base.RefreshCellView();
        SetData(itemID);
    }
    /// <summary>
    /// Starts a hold: it is ignored while already holding or when EnhanceMgr.IsILoadingSetOne is
    /// true. When points are short, it calls EnhanceMgr.MinusILoading instead of starting.
    /// </summary>
    public void OnBtnLvPointDown()
    {
        if (bClicking)
            return;
        if (EnhanceMgr.IsILoadingSetOne())
            return;
        if (iprice <= DataHandler.Goods.point)
        {
            bClicking = true;
            dataEnhance = new TorbeLor.nIdEnhance(itemID, DataHandler.GetCharLvPoint(itemID).level);
            // Started by name so that StopCoroutine("CPointLevelUp") in OnBtnLvPointUp can stop
            // it, since Unity's string overload only stops coroutines started by name.
            StartCoroutine("CPointLevelUp");
        }
        else
        {
            EnhanceMgr.MinusILoading();
        }
    }
    IEnumerator CPointLevelUp()
    {
        // The max level is read once per hold, while aftLv in dataEnhance tracks progress against
        // it.
        int imaxlv = DataHandler.GetCharLvPoint(itemID).maxLv;
        // If the first step is not possible, it ends the hold straight away so the summary is
        // still sent.
        if (iprice > DataHandler.Goods.point || dataEnhance.aftLv >= imaxlv)
        {
            OnBtnLvPointUp();
            yield break;
        }

        partUpEffect.Play();
        dataEnhance.aftLv += iupgradeMulti;
        dataEnhance.tryCount += iupgradeMulti;
        dataEnhance.useGoods += iprice;
        // Points are deducted locally per step, and the server call gets the step size, price and
        // preview value computed by the last SetData.
        DataHandler.SubLvPoint(iprice);
        EnhanceMgr.SLevelUpCharPointServer(itemID, iupgradeMulti, iprice, inextValue);
        SoundMgr.PlaySfx(SoundName.BtnPress, SoundName.ReinforceSuccess, SoundName.none);
        EnhanceMgr.CheckBedge();
        // Refreshing here recomputes price and step, so a step near the max is clamped before the
        // next tick.
        RefreshCellView();

        while (bClicking)
        {
            if (delayTimer > 3)
            {
                // Same stop rule as the first step: short of points or at the max level.
                if (iprice > DataHandler.Goods.point || dataEnhance.aftLv >= imaxlv)
                {
                    OnBtnLvPointUp();
                    yield break;
                }

                partUpEffect.Play();
                dataEnhance.aftLv += iupgradeMulti;
                dataEnhance.tryCount += iupgradeMulti;
                dataEnhance.useGoods += iprice;
                DataHandler.SubLvPoint(iprice);
                EnhanceMgr.SLevelUpCharPointServer(itemID, iupgradeMulti, iprice, inextValue);
                SoundMgr.PlaySfx(SoundName.BtnPress, SoundName.ReinforceSuccess, SoundName.none);
                EnhanceMgr.CheckBedge();
                RefreshCellView();
            }
            else
            {
                ++delayTimer;
            }
            yield return YieldInstructionCache.WaitForSeconds(0.1f);
        }
    }

    /// <summary>
    /// Ends a hold. The bClicking guard makes sure the summary is sent once, even if both the
    /// coroutine and the pointer release call this.
    /// </summary>
    public void OnBtnLvPointUp()
    {
        if (!bClicking)
            return;
        delayTimer = 0;
        StopCoroutine("CPointLevelUp");
        // The flag is cleared only after the coroutine is stopped, so the loop condition cannot
        // restart it.
        bClicking = false;
        EnhanceMgr.TrySVPointEnhance(dataEnhance);
    }
    public void UpdateCell()
    {

    }
}
