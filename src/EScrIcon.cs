/*
 * Shows four player profile icons with consecutive ids, starting at itemID. A slot with no icon
 * data is hidden. An owned icon has no shadow. An unowned icon shows a shadow, and when its
 * achievement check is positive, also a badge and a pulsing shadow. After the slots are set, the
 * selection frame moves to the icon ProfileMgr reports as selected, and the equip mark goes on the
 * icon in PlayData.playerIcon. Clicking a slot selects that icon's id.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

public class EScrIcon : EScrCell
{
    RectTransform[] rtrfItems;
    Button[] btnBackground;
    Image[] imgIcon;
    RectTransform imgSelect;
    RectTransform rtrfBadge;
    RectTransform[] imgBadges;
    Image[] imgIsEquip;
    Image[] imgShadow;
    /// <summary>
    /// Half-transparent black; the pulse restarts from this color each time.
    /// </summary>
    Color colShadow;

    /// <summary>
    /// One achievement wrapper per slot, rebuilt in SetData from that slot's icon data.
    /// </summary>
    TorbeLor.nAchivement[] achives = new TorbeLor.nAchivement[4];
    /// <summary>
    /// The first four children of the cell must be the slot buttons, each with imgIcon, equip and
    /// imgShadow children.
    /// </summary>
    public override void InitCell()
    {
        Transform tr = transform;
        int num = 4;
        rtrfBadge = new RectTransform();
        rtrfItems = new RectTransform[num];
        imgBadges = new RectTransform[num];
        imgSelect = new RectTransform();
        imgIcon = new Image[num];
        imgIsEquip = new Image[num];
        btnBackground = new Button[num];
        imgShadow = new Image[num];
        colShadow = Color.black;
        colShadow.a = 0.5f;
        
        imgSelect = tr.Find("select").GetComponent<RectTransform>();
        rtrfBadge = tr.Find("Badges").GetComponent<RectTransform>();
        imgBadges[0] = rtrfBadge.Find("badge0").GetComponent<RectTransform>();
        imgBadges[1] = rtrfBadge.Find("badge1").GetComponent<RectTransform>();
        imgBadges[2] = rtrfBadge.Find("badge2").GetComponent<RectTransform>();
        imgBadges[3] = rtrfBadge.Find("badge3").GetComponent<RectTransform>();

        for (int i = 0; i < num; i++)
        {
            btnBackground[i] = tr.GetChild(i).GetComponent<Button>();
            rtrfItems[i] = btnBackground[i].GetComponent<RectTransform>();
            imgIcon[i] = rtrfItems[i].Find("imgIcon").GetComponent<Image>();
            imgIsEquip[i] = rtrfItems[i].Find("equip").GetComponent<Image>();
            imgShadow[i] = rtrfItems[i].Find("imgShadow").GetComponent<Image>();
            // Localize sets this label again, so it follows a language change.
            imgIsEquip[i].transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = LocalizationText.GetText("all_equiping");
        }
        
    }

    public override void Localize()
    {
        int count = 4;
        for (int i = 0; i < count; i++)
        {
            imgIsEquip[i].transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = LocalizationText.GetText("all_equiping");
        }
    }
    public override void RefreshCellView()
    {
        base.RefreshCellView();
        SetData(itemID);
    }
    public override void SetData(int itemid)
    {
        itemID = itemid;


        for (int i = 0; i < rtrfItems.Length; i++)
        {
            achives[i] = new TorbeLor.nAchivement(DataHandler.GetPlayerIcon(itemID + i));

            if (DataHandler.GetPlayerIcon(itemid + i) != null)
            {
                btnBackground[i].gameObject.SetActive(true);

                imgIcon[i].sprite = AddressableMgr.GetPlayerIcon(i + itemid);

                if (DataHandler.GetPlayerIcon(i + itemid).have)
                {
                    imgShadow[i].gameObject.SetActive(false);
                    imgBadges[i].gameObject.SetActive(false);
                }
                else if(DataHandler.isClearAchievements(achives[i], 0) > 0 && !DataHandler.GetPlayerIcon(i + itemid).have)
                {
                    imgShadow[i].gameObject.SetActive(true);
                    imgBadges[i].gameObject.SetActive(true);
                    // Runs over all four slots each time; slots whose badge is inactive have their
                    // tween killed.
                    unlockEffect();
                }else  
                {
                    imgShadow[i].gameObject.SetActive(true);
                    imgBadges[i].gameObject.SetActive(false);
                    unlockEffect();
                }
                
            }
            else
            {
                btnBackground[i].gameObject.SetActive(false);
                imgBadges[i].gameObject.SetActive(false);
            }
        }

        // Runs after the slot loop, so the selection and equip marks use the refreshed slot
        // states.
        initSelect();
        initEquip();

    }
    #region ButtonEvent
    /// <summary>
    /// idx is the slot position 0–3, so the selected id is itemID + idx.
    /// </summary>
    public void btnSelectIcon(int idx)
    {
        SoundMgr.PlaySfx(SoundName.BtnPress);
        ProfileMgr.SSetSelectIconNum(itemID + idx);
    }
    #endregion

    /// <summary>
    /// Stops at the first slot whose id matches the selection, places the frame on that slot and
    /// updates the profile UI. Example: itemID 8 with selection 10 marks slot 2. With no match, the
    /// frame stays hidden.
    /// </summary>
    private void initSelect()
    {
        for (int i = 0; i < rtrfItems.Length; i++)
        {
            if (ProfileMgr.SGetSelectIconNum() == itemID+i)
            {
                imgSelect.gameObject.SetActive(true);
                imgSelect.transform.position = imgIcon[i].transform.position;
                ProfileMgr.SSetIconUi(itemID+i);
                return;
            }
            else
                imgSelect.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Shows the equip mark only on the slot whose id equals the equipped player icon.
    /// </summary>
    public void initEquip()
    {
        for (int i = 0; i < rtrfItems.Length; i++)
        {
            if (DataHandler.PlayData.playerIcon == itemID + i)
            {
                imgIsEquip[i].gameObject.SetActive(true);
            }
            else
                imgIsEquip[i].gameObject.SetActive(false);

        }
    }

    /// <summary>
    /// For each slot with an active badge, the shadow fades from half alpha to zero over 0.5 s and
    /// back, looping forever.
    /// </summary>
    public void unlockEffect()
    {
        for (int i = 0; i < 4; i++)
        {
            if (i < 4 && imgBadges[i].gameObject.activeSelf)
            {
                imgShadow[i].DOKill();
                imgShadow[i].color = colShadow;
                // Killing the old tween first makes a repeated refresh start the loop over instead
                // of piling up tweens.
                imgShadow[i].DOFade(0.0f, 0.5f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo).Restart();
            }
            else
                imgShadow[i].DOKill();

        }
    }
}
