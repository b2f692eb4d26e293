/*
 * Shows one day of an attendance reward grid. SetDay stores the 1-based day and its caption, and
 * SetIconWithDay compares that day with the count of checked days to set the lock, the badge and
 * the button. SetGoods and SetSecendGoods fill one or two reward icons. CheckAttend posts an
 * attend request between CoverCamera.Hold and Release. On success it reads this day's configured
 * rewards, shows them in a popup, adds them to DataHandler and locks the cell. SetDay has to run
 * before SetIconWithDay and CheckAttend, because both read thisDay, which starts at 0.
 */
using System.Numerics;
using TMPro;

using UnityEngine;
using UnityEngine.UI;

using TorbeLor;

public class GoodsAttendItem : GoodsItem
{
    protected TextMeshProUGUI txtDay;
    protected GameObject objLock;
    protected GameObject badge;
    protected Image imgIcon_2;

	/// <summary>
	/// The 1-based day this cell stands for, set by SetDay. On success it indexes rewards[thisDay -
	/// 1], so it must be at least 1 by then.
	/// </summary>
	int thisDay = 0;

    /// <summary>
    /// The Button on this same object. It stays non-interactable unless this cell is the one that
    /// can be claimed now.
    /// </summary>
    Button selfBtn;

    protected override void Init()
    {
        base.Init();
        // Children are found by exact object name. If a child in the prefab is renamed, Find
        // returns null and the GetComponent call throws.
        txtDay = transform.Find("txtDay").GetComponent<TextMeshProUGUI>();
        objLock = transform.Find("lock").gameObject;
        badge = transform.Find("badge").gameObject;
        selfBtn = GetComponent<Button>();
        imgIcon_2 = transform.Find("icon (1)").GetComponent<Image>();
    }
    public void SetDay(int day)
    {
        // txtDay serves as the marker for whether Init has run, so SetDay works even before any
        // other setup call.
        if (txtDay == null) Init();
        txtDay.text = FormatString.StringFormat(LocalizationText.GetText("attend_day"), day);
        thisDay = day;
    }

    /// <summary>
    /// Built in CheckAttend. AAttendCheckSucc reads its attendType after the reply, and the fail
    /// path sets it back to null.
    /// </summary>
    private TorbeLor.AttendTypeRequest SVAttendKind = null;
    /// <summary>
    /// day is the count of days already checked. Example with day = 2: the cells for days 1 and 2
    /// show the lock. Day 3 gets the badge and an enabled button only when isNotCkeck is true. Day
    /// 4 and later are unlocked but not pressable. Returns whether this cell ended up badged.
    /// </summary>
    public bool SetIconWithDay(bool isNotCkeck, int day)
    {
        // Reset first, so a reused cell never keeps a badge or an active button from an earlier
        // call.
        selfBtn.interactable = false;

        badge.SetActive(false);

        if (thisDay <= day)
        {
            objLock.SetActive(true);
        }
        else
        {
            objLock.SetActive(false);
        }

        if (isNotCkeck)
        {
            if (thisDay - 1 /* 0-base */ == day)
            {
                badge.SetActive(true);
                selfBtn.interactable = true;
            }
        }

        return badge.activeSelf;
    }

    public bool GetBadge()
    {
        return badge.activeSelf;
    }

    public override void SetGoods(int itype, int icode, BigInteger icount, bool bpvp = false)
    {
        // Runs Init lazily while the icon reference is still missing.
        if (imgIcon == null) Init();
        // A negative count clears the count text, so -1 shows no number. Any other value is
        // printed in full from the BigInteger.
        if (icount < 0)
            txtCount.text = null;
        else
            txtCount.text = icount.ToString();

        imgIcon.sprite = AddressableMgr.GetIcon(itype, icode);

        switch (itype)
        {
            case 100:
            case 101:
            case 231:
                imgIcon.enabled = true;
                imgRarity.enabled = false;
                for (int lv = 0; lv < imgStars.Length; lv++) imgStars[lv].enabled = false;
                txtRarity.enabled = false;
                break;

            case 201:
            case 211:
            case 212:
            case 213:
            case 221:
            case 222:
            case 223:
                {
                    dGear itemgear = DataHandler.GetGearEquip(itype, icode);
                    imgIcon.enabled = true;
                    // The rarity value from the data table indexes both the color array and the
                    // label array.
                    imgRarity.color = Global.CLR_RarityFront[itemgear.rarity];
                    imgRarity.enabled = true;
                    // Stars light up to the gear grade: grade 3 with five star images enables
                    // indices 0 to 2.
                    for (int lv = 0; lv < imgStars.Length; lv++) imgStars[lv].enabled = lv < itemgear.grade;
                    txtRarity.text = Global.STR_Rarity[itemgear.rarity];
                    txtRarity.enabled = true;
                    break;
                }
            case 241:
                {
                    int rarity2 = DataHandler.GetPetRarity(icode);
                    imgRarity.color = Global.CLR_RarityFront[rarity2];
                    imgRarity.enabled = true;
                    for (int lv = 0; lv < imgStars.Length; lv++) imgStars[lv].enabled = false;
                    txtRarity.text = Global.STR_Rarity[rarity2];
                    txtRarity.enabled = true;
                    break;
                }
            case 242:
                {
                    imgIcon.enabled = true;
                    // A negative code skips the pet rarity lookup and hides the rarity, the stars
                    // and the label.
                    if (icode < 0)
                    {
                        imgRarity.enabled = false;
                        for (int lv = 0; lv < imgStars.Length; lv++) imgStars[lv].enabled = false;
                        txtRarity.enabled = false;
                    }
                    else
                    {
                        int rarity = DataHandler.GetPetRarity(icode);
                        imgRarity.color = Global.CLR_RarityFront[rarity];
                        imgRarity.enabled = true;
                        for (int lv = 0; lv < imgStars.Length; lv++) imgStars[lv].enabled = false;
                        txtRarity.text = Global.STR_Rarity[rarity];
                        txtRarity.enabled = true;
                    }
                    break;
                }
            case 251:
            case 252:
                {
                    imgIcon.enabled = true;
                    int rarity = DataHandler.GetSkillRarity(itype, icode);
                    imgRarity.color = Global.CLR_RarityFront[rarity];
                    imgRarity.enabled = true;
                    for (int lv = 0; lv < imgStars.Length; lv++) imgStars[lv].enabled = false;
                    txtRarity.text = Global.STR_Rarity[rarity];
                    txtRarity.enabled = true;
                    break;
                }
            case 411:
            case 412:
            case 413:
                imgIcon.enabled = false;
                imgRarity.enabled = false;
                for (int lv = 0; lv < imgStars.Length; lv++) imgStars[lv].enabled = false;
                txtRarity.enabled = false;
                break;
            case 421:
            case 422:
                imgIcon.enabled = true;
                imgRarity.enabled = false;
                for (int lv = 0; lv < imgStars.Length; lv++) imgStars[lv].enabled = false;
                txtRarity.enabled = false;
                break;
            case 600: // 상자
                {
                    dBox item = DataHandler.GetBox(icode);
                    imgIcon.enabled = true;
                    imgSpirit.enabled = false;
                    // A box with rarity 0 hides the rarity, the stars and the label. Above 0 they
                    // are shown the same way as for gear.
                    if (item.rarity > 0)
                    {
                        imgRarity.color = Global.CLR_RarityFront[item.rarity];
                        imgRarity.enabled = true;
                        for (int lv = 0; lv < imgStars.Length; lv++)
                            imgStars[lv].enabled = lv < item.grade;
                        txtRarity.text = Global.STR_Rarity[item.rarity];
                        txtRarity.enabled = true;
                    }
                    else
                    {
                        imgRarity.enabled = false;
                        for (int lv = 0; lv < imgStars.Length; lv++)
                            imgStars[lv].enabled = false;
                        txtRarity.enabled = false;
                    }
                    break;
                }
            default:
                imgIcon.enabled = true;
                imgRarity.enabled = false;
                for (int lv = 0; lv < imgStars.Length; lv++) imgStars[lv].enabled = false;
                txtRarity.enabled = false;
                break;
        }

        // Applied last, so bpvp overrides any background set by the switch.
        if (bpvp) imgBg.color = Color.clear;
    }

    /// <summary>
    /// Sets the second icon's sprite and activates its object. Inside the switch, only the
    /// 100/101/231 and gear cases set imgIcon_2.enabled. The remaining cases set the primary
    /// imgIcon or change nothing.
    /// </summary>
    public void SetSecendGoods(int itype, int icode, BigInteger icount)
    {
        if (imgIcon == null) Init();

        imgIcon_2.sprite = AddressableMgr.GetIcon(itype, icode);
        imgIcon_2.gameObject.SetActive(true);

        switch (itype)
        {
            case 100:
            case 101:
            case 231:
                imgIcon_2.enabled = true;
                break;

            case 201:
            case 211:
            case 212:
            case 213:
            case 221:
            case 222:
            case 223:
                {
                    dGear itemgear = DataHandler.GetGearEquip(itype, icode);
                    imgIcon_2.enabled = true;
                    break;
                }
            case 241:
                {
                    break;
                }
            case 242:
                {
                    imgIcon.enabled = true;
                    if (icode < 0)
                    {
                    }
                    else
                    {
                    }
                    break;
                }
            case 251:
            case 252:
                {
                    imgIcon.enabled = true;
                    break;
                }
            case 411:
            case 412:
            case 413:
                imgIcon.enabled = false;
                break;
            case 421:
            case 422:
                imgIcon.enabled = true;
                break;
            case 600: // 상자
                {
                    dBox item = DataHandler.GetBox(icode);
                    imgIcon.enabled = true;
                    break;
                }
            default:
                imgIcon.enabled = true;
                break;
        }
    }

    public void CheckAttend()
    {
		// A new request is made on each call. The attend type sent is the AttendMgr enum value
		// plus one, so enum 0 is sent as 1.
		SVAttendKind = new AttendTypeRequest();
		SVAttendKind.attendType = (int)AttendMgr.GetAttendType() + 1;

		SoundMgr.PlaySfx(SoundName.BtnPress);

        ASvAttendCheck();
    }
    
    void ASvAttendCheck()
    {
        // Hold is paired with a Release in both the fail callback and the success callback, so
        // every reply path must end in one of them.
        CoverCamera.Hold();
        SvConnectManager.Instance.RequestSvPost(true, 0, ZenlaVia.UrlApi.GetUrl("attend/get"), typeof(AttendInfoReturn), AAttendCheckSucc, AAttendCheckFail, SVAttendKind);
    }

    void AAttendCheckFail(ZenlaVia.SvError error, object request)
    {
        CoverCamera.Release();
        SVAttendKind = null;
    }

    void AAttendCheckSucc(object result, object request)
    {
        // A reply that is null or of another type goes through the fail path, which releases
        // CoverCamera and clears the request.
        AttendInfoReturn item = result as AttendInfoReturn;
        if (item == null)
        {
            AAttendCheckFail(new ZenlaVia.SvError(ZenlaVia.eErrorCode.NULL_OR_EMPTY), request);
            return;
        }
        
        // Only the first two configured rewards for the day are shown and granted. Index 0 is
        // always used, and index 1 only when the day lists more than one reward.
        nGoods[] ngoods = new nGoods[1];
		if(DataHandler.GetSysAttend()[(int)AttendMgr.GetAttendType()].rewards[thisDay - 1].rewards.Length > 1)
        {
            ngoods = new nGoods[2];
			nReward sprite = DataHandler.GetSysAttend()[(int)AttendMgr.GetAttendType()].rewards[thisDay - 1].rewards[1];
            ngoods[1] = new nGoods(sprite);
            // For each of the two slots, type 100 with id 11 is also passed straight to AddGold.
            if (ngoods[1].propertyType == 100 && ngoods[1].propertyId == 11)
            {
                DataHandler.AddGold(eGoodsGetUse.None, ngoods[1].propertyCount);
            }
        }
		nReward reward = DataHandler.GetSysAttend()[(int)AttendMgr.GetAttendType()].rewards[thisDay - 1].rewards[0];
        ngoods[0] = new nGoods(reward);
        GameUIMgr.SOpenPopupGoods(ngoods);
        if (ngoods[0].propertyType == 100)
        {
            if (ngoods[0].propertyId == 11)
            {
                DataHandler.AddGold(eGoodsGetUse.None, ngoods[0].propertyCount);
            }
        }
		// Both reward entries go to AddGoods together with the playCurrency value from the server
		// reply.
		DataHandler.AddGoods(ngoods, item.playCurrency,false);
		// After a successful claim the cell is locked and not pressable, the same state
		// SetIconWithDay gives to a day already checked.
		badge.SetActive(false);
        selfBtn.interactable = false;
        objLock.SetActive(true);

		// attendType 1 and attendType 2 (enum values 0 and 1) each clear their own notice. Type 2
		// also adds one PlayAtttend record.
		if(SVAttendKind.attendType == 1)
		{
			EventMgr.AttendTenBadgeOff();
		}

		if(SVAttendKind.attendType == 2)
		{
            AttendMgr.noAlarm();
            DataHandler.AddRecord(eCondition.PlayAtttend, 1);
		}

		// Released last, after every local data change has been made.
		CoverCamera.Release();
    }
}
