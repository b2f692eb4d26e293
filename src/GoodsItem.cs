/*
 * Fills one reusable item slot in the UI: from an item type, code and count it picks an icon, a
 * grade frame, rarity marks, stars and a count label, and turns each image on or off. Child
 * components are looked up lazily by Init the first time ReleaseData or SetGoods finds imgIcon
 * unset, so one of those must run before SetActiveContent. SetGoods switches on the type, reading
 * rarity and grade from DataHandler and sprites from AddressableMgr, and SetData feeds a goods
 * record into it. Because one slot is reused for many items, most branches disable the elements
 * they do not show.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;






public class GoodsItem : MonoBehaviour
{
    /// <summary>
    /// Background frame on this object itself; its sprite and color carry the item's grade.
    /// </summary>
    protected Image imgBg;
    protected Image imgIcon;
    /// <summary>
    /// Overlay that SetGoods shows only for a pet spirit whose code is zero or more.
    /// </summary>
    protected Image imgSpirit;
    protected Image imgRarity;
    /// <summary>
    /// Every Image under the "stars" child, including one on that child itself if it has one.
    /// </summary>
    protected Image[] imgStars;
    /// <summary>
    /// Set only when a child named "imgRarity" exists, so it can be null and is checked before each
    /// use.
    /// </summary>
    protected Image imgRarityLatter;
    /// <summary>
    /// Taken from the same "rarity" child as imgRarity, so both fields hold the same Image
    /// component and a sprite set through either shows on both.
    /// </summary>
    protected Image imgRarityBg;
    protected TextMeshProUGUI txtRarity;
    protected TextMeshProUGUI txtCount;

    protected ButtonIV btnSelf;

    /// <summary>
    /// Finds each child by name; if a required child (icon, spirit, rarity, stars, txtRarity,
    /// txtCount) is missing, Find returns null and the GetComponent call on it throws
    /// NullReferenceException.
    /// </summary>
    protected virtual void Init()
    {
        imgBg = GetComponent<Image>();
        imgIcon = transform.Find("icon").GetComponent<Image>();
        imgSpirit = transform.Find("spirit").GetComponent<Image>();
        imgRarity = transform.Find("rarity").GetComponent<Image>();
        imgStars = transform.Find("stars").GetComponentsInChildren<Image>();
        txtRarity = transform.Find("txtRarity").GetComponent<TextMeshProUGUI>();
        txtCount = transform.Find("txtCount").GetComponent<TextMeshProUGUI>();
        if (transform.Find("imgRarity") != null)
        {
            imgRarityLatter = transform.Find("imgRarity").GetComponent<Image>();
        }
        if (transform.Find("rarity") != null)
        {
            imgRarityBg = transform.Find("rarity").GetComponent<Image>();
        }
        btnSelf = GetComponent<ButtonIV>();
    }

    /// <summary>
    /// Blanks the slot for reuse by clearing the icon sprite and count text and hiding the icon,
    /// rarity mark, stars and rarity text; the background, spirit overlay and count object keep
    /// their current state.
    /// </summary>
    public virtual void ReleaseData()
    {
        // imgIcon doubles as the initialized flag, so Init runs once, on the first call that finds
        // it null.
        if (imgIcon == null) Init();
        imgIcon.sprite = null;
        txtCount.text = null;
        imgIcon.enabled = false;
        imgRarity.enabled = false;
        for (int ii = 0; ii < imgStars.Length; ii++) imgStars[ii].enabled = false;
        txtRarity.enabled = false;
    }



    /// <summary>
    /// itype picks a branch of the switch, icode keys the data and sprite lookups, and icount fills
    /// the count label.
    /// </summary>
    public virtual void SetGoods(int itype, int icode, System.Numerics.BigInteger icount, bool bpvp = false)
    {
        if (imgIcon == null) Init();
        // A negative count blanks the label, so -1 gives empty text while 0 is passed to the
        // formatter.
        if (icount < 0) txtCount.text = null; else txtCount.text = FormatString.BigIntString1(icount);
        imgIcon.sprite = AddressableMgr.GetIcon(itype, icode);
        // Reset because the box branch shrinks the icon to 0.9, and a reused slot would otherwise
        // keep that scale.
        imgIcon.transform.localScale = new Vector2(1, 1);
        // Re-shown here because the system-item branch hides the count object.
        txtCount.gameObject.SetActive(true);
        // Re-enabled because a pet spirit with a negative code hides the background.
        imgBg.enabled = true;
        switch (itype)
        {
            // System items show only the icon on the normal frame, with the count object hidden.
            case Global.ITEM_TYPE_SYS:
                imgIcon.enabled = true;
                imgBg.sprite = AddressableMgr.GetGradeIcon(Global.GRADE_NORMAL);
                imgBg.color = Global.CLR_RarityBack[0];
                txtCount.gameObject.SetActive(false);
                imgSpirit.enabled = false;
                imgRarity.enabled = false;

                for (int ii = 0; ii < imgStars.Length; ii++) imgStars[ii].enabled = false;
                txtRarity.enabled = false;

                break;

            // Types 100 and 101 get the plain normal frame and also hide both optional rarity
            // images.
            case 100:
            case 101:
                imgBg.sprite = AddressableMgr.GetGradeIcon(Global.GRADE_NORMAL);
                imgBg.color = Global.CLR_RarityBack[0];
                imgIcon.enabled = true;
                imgSpirit.enabled = false;
                imgRarity.enabled = false;
                for (int ii = 0; ii < imgStars.Length; ii++) imgStars[ii].enabled = false;
                txtRarity.enabled = false;

                if (imgRarityLatter!=null) imgRarityLatter.enabled = false;
                if (imgRarityBg != null) imgRarityBg.enabled = false;


                break;

            // This gear type shows the icon on the normal frame with no rarity marks or stars.
            case Global.ITEM_TYPE_GEAR_CRE:
                imgIcon.enabled = true;
                imgBg.sprite = AddressableMgr.GetGradeIcon(Global.GRADE_NORMAL);
                imgBg.color = Global.CLR_RarityBack[0];
                imgSpirit.enabled = false;
                imgRarity.enabled = false;
                for (int ii = 0; ii < imgStars.Length; ii++) imgStars[ii].enabled = false;
                txtRarity.enabled = false;
                break;

            // Equipment takes rarity and star grade from the gear record; rarity picks the frame,
            // the letter sprite and the rarity text.
            case Global.ITEM_TYPE_GEAR_EQUIP:
            case Global.ITEM_TYPE_GEAR_WEP:
            case Global.ITEM_TYPE_GEAR_ARMOR:
            case Global.ITEM_TYPE_GEAR_NECK:
            case Global.ITEM_TYPE_GEAR_RING:
            case Global.ITEM_TYPE_GEAR_AMULET:
            case Global.ITEM_TYPE_GEAR_BADGE:
                TorbeLor.dGear data;
                data = DataHandler.GetGearEquip(itype, icode);
                imgIcon.enabled = true;
                imgBg.enabled = true;
                imgBg.sprite = AddressableMgr.GetGradeIcon(data.rarity);
                if (imgRarityLatter != null)
                {
                    imgRarityLatter.sprite = AddressableMgr.GetGradeLatterIcon(data.rarity);

                }
                if (imgRarityBg != null)
                {
                    imgRarityBg.sprite = AddressableMgr.GetGradeLatterIcon(data.rarity);
                }



                // White leaves the grade frame sprite in its own colors.
                imgBg.color = new Color(1, 1, 1);
                imgSpirit.enabled = false;
                imgRarity.enabled = true;
                imgRarityBg.enabled = true;
                imgRarity.color = new Color(1, 1, 1);
                // imgRarity and imgRarityBg share a component, so this is the same sprite set just
                // above.
                imgRarity.sprite = AddressableMgr.GetGradeLatterIcon(data.rarity);

                // Stars below the grade are lit: with grade 3 and five star images, indexes 0 to 2
                // show and 3 and 4 hide; a grade of zero or less shows none.
                for (int ii = 0; ii < imgStars.Length; ii++) imgStars[ii].enabled = ii < data.grade;
                // data.rarity indexes STR_Rarity directly, so it must lie within that array.
                txtRarity.text = Global.STR_Rarity[data.rarity];
                txtRarity.enabled = true;
                break;

            // Pet rarity comes from DataHandler by code and drives the frame, letter and text as
            // for gear, but no stars are shown.
            case Global.ITEM_TYPE_PET:
                imgIcon.enabled = true;
                int petrar = DataHandler.GetPetRarity(icode);
                imgBg.sprite = AddressableMgr.GetGradeIcon(petrar);
                imgBg.color = new Color(1, 1, 1);
               
                if (imgRarityLatter != null)
                {
                    imgRarityLatter.enabled = true;
                    imgRarityLatter.sprite = AddressableMgr.GetGradeLatterIcon(petrar);

                }
                if (imgRarityBg != null)
                {
                    imgRarityBg.sprite = AddressableMgr.GetGradeLatterIcon(petrar);

                }

                imgSpirit.enabled = false;
                imgRarity.enabled = true;
                for (int ii = 0; ii < imgStars.Length; ii++) imgStars[ii].enabled = false;
                txtRarity.text = Global.STR_Rarity[petrar];
                txtRarity.enabled = true;
                break;

            case Global.ITEM_TYPE_PET_SPIRIT:
                imgIcon.enabled = true;
                // A negative code hides everything but the icon, background included; the slot's
                // next SetGoods call turns the background back on.
                if (icode < 0)
                {
                    imgSpirit.enabled = false;
                    imgRarity.enabled = false;
                    for (int ii = 0; ii < imgStars.Length; ii++) imgStars[ii].enabled = false;
                    txtRarity.enabled = false;
                    // Hidden only when the optional "imgRarity" child is present.
                    if (imgRarityLatter != null) imgRarityLatter.enabled = false;
                    imgBg.enabled = false;
                }
                else
                {
                    // Otherwise the spirit overlay is shown with the pet's rarity frame, letter
                    // and text.
                    int srar = DataHandler.GetPetRarity(icode);
                    imgSpirit.enabled = true;
                    imgRarity.enabled = true;
                    for (int ii = 0; ii < imgStars.Length; ii++) imgStars[ii].enabled = false;
                    txtRarity.text = Global.STR_Rarity[srar];
                    txtRarity.enabled = true;
                    imgBg.sprite = AddressableMgr.GetGradeIcon(srar);

                    if (imgRarityLatter != null)
                    {
                        imgRarityLatter.sprite = AddressableMgr.GetGradeLatterIcon(srar);

                    }
                    if (imgRarityBg != null)
                    {
                        imgRarityBg.sprite = AddressableMgr.GetGradeLatterIcon(srar);

                    }

                }

                break;

            // Skill rarity comes from DataHandler by type and code and sets the rarity text; no
            // stars are shown.
            case Global.ITEM_TYPE_SKILL_ATK:
            case Global.ITEM_TYPE_SKILL_DEF:
                imgIcon.enabled = true;

                int skilrar = DataHandler.GetSkillRarity(itype, icode);

                // The frame sprite is looked up at rarity + 100, a range separate from item frames.
                if (imgRarityLatter != null) imgRarityLatter.sprite = AddressableMgr.GetGradeLatterIcon(skilrar);
                imgBg.sprite = AddressableMgr.GetGradeIcon(skilrar + 100);
                imgSpirit.enabled = false;
                imgRarity.enabled = true;
                for (int ii = 0; ii < imgStars.Length; ii++) imgStars[ii].enabled = false;
                txtRarity.text = Global.STR_Rarity[skilrar];
                txtRarity.enabled = true;
                break;

            // These cosmetics hide the icon and show the item only as a background tint from
            // DataHandler.GetColor, leaving the frame sprite as it was.
            case Global.ITEM_TYPE_COS_HAIR:
            case Global.ITEM_TYPE_COS_FACE:
            case Global.ITEM_TYPE_COS_FRAME:
                imgIcon.enabled = false;
                imgBg.color = DataHandler.GetColor(icode);
                imgSpirit.enabled = false;
                imgRarity.enabled = false;
                for (int ii = 0; ii < imgStars.Length; ii++) imgStars[ii].enabled = false;
                txtRarity.enabled = false;
                break;

            // Wearables and accessories use the costume frame in white with no rarity marks.
            case Global.ITEM_TYPE_COS_WEAR:
            case Global.ITEM_TYPE_COS_ACC:
                imgIcon.enabled = true;
                imgBg.color = new Color(1, 1, 1);
                imgBg.sprite = AddressableMgr.GetGradeIcon(Global.GRADE_COSTUMN);
                imgSpirit.enabled = false;
                imgRarity.enabled = false;

                if (imgRarityLatter != null)
                {
                    imgRarityLatter.enabled = false;
                }
                for (int ii = 0; ii < imgStars.Length; ii++) imgStars[ii].enabled = false;
                txtRarity.enabled = false;
                break;

            // Boxes show a slightly smaller icon and never show rarity text; box.rarity of zero or
            // less gives the GetGradeIcon(9) frame in the base color, anything higher gives the
            // rarity frame, letter and stars up to box.grade.
            case Global.ITEM_TYPE_BOX:
                TorbeLor.dBox box = DataHandler.GetBox(icode);

                imgIcon.enabled = true;
                imgBg.color = new Color(1, 1, 1);

                imgSpirit.enabled = false;
                txtRarity.enabled = false;
                imgIcon.transform.localScale = new Vector2(0.9f, 0.9f);

                if (box.rarity <= 0)
                {
                    imgRarity.enabled = false;

                    if (imgRarityLatter != null)
                    {
                        imgRarityLatter.enabled = false;
                    }
                    for (int ii = 0; ii < imgStars.Length; ii++) imgStars[ii].enabled = false;

                    if (imgRarityLatter != null)
                    {
                        imgRarityLatter.enabled = false;
                    }

                    imgBg.sprite = AddressableMgr.GetGradeIcon(9);
                   imgBg.color = Global.CLR_RarityBack[0];
                }
                else
                {
                    imgRarity.color = new Color(1, 1, 1);
                    imgRarity.sprite = AddressableMgr.GetGradeLatterIcon(box.rarity);

                    if (imgRarityLatter != null)
                    {
                        imgRarityLatter.enabled = true;
                        imgRarityLatter.sprite = AddressableMgr.GetGradeLatterIcon(box.rarity);

                    }

                    imgBg.sprite = AddressableMgr.GetGradeIcon(box.rarity);
                    imgRarity.enabled = true;



                    for (int ii = 0; ii < imgStars.Length; ii++) imgStars[ii].enabled = ii < box.grade;
                }
                break;


            // Materials use the GetGradeIcon(9) frame drawn as a sliced image, which stretches the
            // sprite by its borders.
            case Global.ITEM_TYPE_MATERIAL_SKILL_UP:
            case Global.ITEM_TYPE_MATERIAL_BTLAPT_UP:
            case Global.ITEM_TYPE_MATERIAL_SCSRK_UP:
            case Global.ITEM_TYPE_MATERIAL_AUTEM:
            case Global.ITEM_TYPE_MATERIAL_SCROLL_EQUIP:
                imgBg.sprite = AddressableMgr.GetGradeIcon(9);
                imgIcon.enabled = true;
                imgBg.type = Image.Type.Sliced;
                imgBg.color = Global.CLR_RarityBack[0];
                imgSpirit.enabled = false;
                imgRarity.enabled = false;
                if (imgRarityLatter != null)
                {
                    imgRarityLatter.enabled = false;
                }
                for (int ii = 0; ii < imgStars.Length; ii++) imgStars[ii].enabled = false;
                txtRarity.enabled = false;
                break;



            // Any type not listed gets the icon on the GetGradeIcon(9) frame with every rarity
            // mark hidden.
            default:
                imgIcon.enabled = true;
                imgBg.color = Global.CLR_RarityBack[0];
                imgBg.sprite = AddressableMgr.GetGradeIcon(9);
                if (imgRarityLatter != null)
                {
                    imgRarityLatter.enabled = false;
                }
                imgSpirit.enabled = false;
                imgRarity.enabled = false;
                for (int ii = 0; ii < imgStars.Length; ii++) imgStars[ii].enabled = false;
                txtRarity.enabled = false;
                break;
        }

        // Applied last so it overrides whatever color the branch set; the frame sprite is kept but
        // drawn fully transparent.
        if (bpvp) imgBg.color = Color.clear;
    }

    /// <summary>
    /// Toggles whole elements after SetGoods has run, for example to hide the count.
    /// imgRarityLatter is only toggled when the optional "imgRarity" child is present.
    /// </summary>
    public void SetActiveContent(bool bg = true, bool icon = true, bool star = true, bool rarity = true, bool count = true)
    {
        // Init is not called here, so before any ReleaseData or SetGoods the fields are null and
        // this throws.
        imgBg.enabled = bg;
        imgIcon.enabled = icon;
        // Every star gets the same state, so star = true lights all of them regardless of the
        // grade SetGoods used.
        for (int ii = 0; ii < imgStars.Length; ii++)
        {
            imgStars[ii].enabled = star;
        }
        // The rarity flag does not touch imgRarity or txtRarity.
        if (imgRarityLatter != null) imgRarityLatter.enabled = rarity;
        // Only the label component is toggled; SetGoods hides the count through its GameObject
        // instead, so both must be on for the count to show.
        txtCount.enabled = count;

    }

    public void SetData(TorbeLor.nGoods goods)
    {
        // A null record leaves the slot unchanged; this path never sets bpvp.
        if (goods == null) return;
        SetGoods(goods.propertyType, goods.propertyId, goods.propertyCount);

    }

    public void BtnPress()
    {

    }


}
