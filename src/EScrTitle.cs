/*
 * Shows two player titles per list row, where row itemID reads profile title slots itemID and
 * itemID + 1. SetData turns each slot into a title id and shows only titles whose category matches
 * the profile's chosen category. It colours each name by grade and marks the title as owned,
 * badged or locked using the shadow and badge images. It then runs initSelect and initEquip to
 * place the selection frame and the equipped markers. Clicking a title stores its id as the
 * profile selection, and unlockEffect pulses the shadow of any slot whose badge is active.
 */
using UnityEngine;
using TMPro;
using TorbeLor;
using DG.Tweening;
using UnityEngine.UI;

public class EScrTitle : EScrCell
{
    RectTransform[] rtrfItems;
    TextMeshProUGUI[] txtTitleName;
    Button[] btnSelect;
    RectTransform imgSelect;
    RectTransform[] imgBadges;
    Image[] imgIsEquip;
    Image[] imgShadow;

    int[] difficulty;

    int[] haveIds;
    /// <summary>
    /// One achievement wrapper per slot, rebuilt on every SetData.
    /// </summary>
    TorbeLor.nAchivement[] achives = new TorbeLor.nAchivement[2];
    Color colShadow;

    public override void InitCell()
    {
        Transform tr = transform;
        // Every per-slot array is sized for two slots, and SetData, initSelect, initEquip and
        // unlockEffect all index slots 0 and 1.
        int count = 2;
        rtrfItems = new RectTransform[count];
        txtTitleName = new TextMeshProUGUI[count];
        btnSelect = new Button[count];
        imgBadges = new RectTransform[count];
        imgSelect = new RectTransform();
        difficulty = new int[count];
        haveIds = new int[count];
        imgIsEquip = new Image[count];
        imgShadow = new Image[count];


        // Replaces the array above with every Button under the cell, inactive ones included; slots
        // 0 and 1 take the first two in hierarchy order.
        btnSelect = tr.GetComponentsInChildren<Button>(true);
        colShadow = Color.black;
        // Half-transparent black, the shadow colour that the pulse fades from.
        colShadow.a = 0.5f;

        imgBadges[0] = tr.Find("Badges").Find("badge0").GetComponent<RectTransform>();
        imgBadges[1] = tr.Find("Badges").Find("badge1").GetComponent<RectTransform>();

        imgSelect = tr.Find("select").GetComponent<RectTransform>();
        for (int i = 0; i < count; i++)
        {
            rtrfItems[i] = (RectTransform)btnSelect[i].GetComponent<RectTransform>();
            txtTitleName[i] = ((RectTransform)rtrfItems[i].Find("txt")).GetComponent<TextMeshProUGUI>();
            imgIsEquip[i] = ((RectTransform)rtrfItems[i].Find("equip")).GetComponent<Image>();
            imgIsEquip[i].transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = LocalizationText.GetText("all_equiping");
            imgShadow[i] = ((RectTransform)rtrfItems[i].Find("imgShadow")).GetComponent<Image>();

        }
    }
    public override void Localize()
    {
        for (int i = 0; i < imgIsEquip.Length; i++)
        {

            // Re-applies the equipped label after a language change, the same text InitCell sets.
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

        for (int j = 0; j < txtTitleName.Length; j++)
        {
            // Slot j reads profile title index itemid + j, so itemid 4 covers indices 4 and 5.
            haveIds[j] = ProfileMgr.SGetTitleId(itemid + j);
            achives[j] = new TorbeLor.nAchivement(DataHandler.GetPlayerTitle(haveIds[j]));
            // Slots with no title data, or whose category differs from the profile's category
            // filter, are hidden along with their badge.
            if (DataHandler.GetPlayerTitle(haveIds[j]) != null && (int)DataHandler.GetPlayerTitle(haveIds[j]).category == ProfileMgr.SGetTitleContent())
            {
                btnSelect[j].gameObject.SetActive(true);
                txtTitleName[j].text = FormatString.GetGoodsName(801, haveIds[j]);
                difficulty[j] = (int)DataHandler.GetPlayerTitle(haveIds[j]).grade;
                // Grade doubles as the index into the title colour table.
                txtTitleName[j].color = Global.CLR_Title[difficulty[j]];

                imgShadow[j].color = colShadow;
                // Owned titles show plainly; unowned ones get the dark shadow, plus a badge when
                // isClearAchievements returns a positive value for the achievement.
                if (DataHandler.GetPlayerTitle(haveIds[j]).have)
                {
                    imgShadow[j].gameObject.SetActive(false);
                    imgBadges[j].gameObject.SetActive(false);
                }
                else if (DataHandler.isClearAchievements(achives[j], 0) > 0)
                {
                    imgShadow[j].gameObject.SetActive(true);
                    imgBadges[j].gameObject.SetActive(true);
                    // unlockEffect walks both slots, so when it runs for slot 0 it still sees slot
                    // 1's badge as left by the previous SetData.
                    unlockEffect();
                }
                else
                {
                  
                    imgShadow[j].gameObject.SetActive(true);
                    imgBadges[j].gameObject.SetActive(false);
                    unlockEffect();
                  

                }
            }
            else
            {
                btnSelect[j].gameObject.SetActive(false);
                imgBadges[j].gameObject.SetActive(false);
             

            }




               


        }
        // Both read haveIds, so they run only after the loop has filled it.
        initSelect();
        initEquip();

    }


    /// <summary>
    /// idx is the slot (0 or 1) wired to the button; the stored selection is the title id, not the
    /// slot.
    /// </summary>
    public void btnSelectTitle(int idx)
    {

        SoundMgr.PlaySfx(SoundName.BtnPress);
        ProfileMgr.SSetSelectTitleNum(haveIds[idx]);


    }

    /// <summary>
    /// Moves the selection frame onto the slot whose title id equals the profile selection and
    /// returns at the first match; if neither slot matches, the frame ends hidden.
    /// </summary>
    public void initSelect()
    {
        for (int i = 0; i < txtTitleName.Length; i++)
        {
            if (ProfileMgr.SGetSelectTitleNum() == haveIds[i])
            {
                // Also tells the profile manager to show this title in its UI.
                ProfileMgr.SSetTitleUi(haveIds[i]);
                imgSelect.transform.position = btnSelect[i].transform.position;
                imgSelect.gameObject.SetActive(true);
                return;
            }
            else
            {
                imgSelect.gameObject.SetActive(false);
            }
        }


    }
    public void initEquip()
    {

        for (int i = 0; i < txtTitleName.Length; i++)
        {
            // Marks the slot whose title is the one the player has equipped and clears the marker
            // on the other.
            if (DataHandler.PlayData.playerTitle == haveIds[i])
            {
                imgIsEquip[i].gameObject.SetActive(true);

            }
            else
                imgIsEquip[i].gameObject.SetActive(false);
        }
    }




    /// <summary>
    /// Slots with an active badge get the shadow reset to colShadow and a restarted tween; the
    /// others have their shadow tween killed without completing, so the alpha stays where it was.
    /// </summary>
    public void unlockEffect()
    {
        for (int i = 0; i < 2; i++)
        {
            if (i < 2 && imgBadges[i].gameObject.activeSelf == true)
            {
                imgShadow[i].color = colShadow;
                // Fades alpha from 0.5 to 0 over 0.5 s and back, with -1 meaning the loop never
                // ends.
                imgShadow[i].DOFade(0, 0.5f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo).Restart();
            }
            else
                imgShadow[i].DOKill(false);
        }

    }
}
