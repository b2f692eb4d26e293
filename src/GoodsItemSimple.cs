/*
 * Renders one goods slot according to the item type. Init caches the background, icon, spirit,
 * rarity badge, star and rarity-text components, found under fixed child names. SetGoods then
 * looks up the item's rarity or grade, and switches those parts on or off and recolors them. Both
 * public methods call Init when the icon is still unset, so either can be the first call on the
 * slot. Because a slot can be reused, each case rewrites the parts it shows, and the pvp flag is
 * applied last, overriding every case's background color.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Numerics;

public class GoodsItemSimple : GoodsItem
{
    /// <summary>
    /// The sprite the rarity image has when Init runs, saved so the pet-egg and skill cases can put
    /// it back after the equipment case has swapped in a grade-letter sprite.
    /// </summary>
    private Sprite sprRarityDefault;
    protected override void Init()
    {
        // The background is this object's own Image. Each named child must exist, because Find
        // returns null otherwise and the GetComponent call on it fails.
        imgBg = GetComponent<Image>();
        imgIcon = transform.Find("icon").GetComponent<Image>();
        imgSpirit = transform.Find("spirit").GetComponent<Image>();
        imgRarity = transform.Find("rarity").GetComponent<Image>();
        sprRarityDefault = imgRarity.sprite;
        // GetComponentsInChildren also searches the stars object itself, so its own Image, if it
        // has one, joins the array; the star cases light entries by index.
        imgStars = transform.Find("stars").GetComponentsInChildren<Image>();
        txtRarity = transform.Find("txtRarity").GetComponent<TextMeshProUGUI>();
    }

    public override void ReleaseData()
    {
        // An unset icon means the components were never cached.
        if (imgIcon == null)
            Init();

        imgIcon.sprite = null;
    }

    public override void SetGoods(int itype, int icode, BigInteger icount, bool bpvp = false)
    {
        if (imgIcon == null)
            Init();

        imgIcon.sprite = AddressableMgr.GetIcon(itype, icode);
        switch (itype)
        {
            // Currencies get the Max-rarity grade sprite tinted with the first back color, with
            // badge, stars and text hidden.
            case (int)TorbeLor.eGoods.GEM:
            case (int)TorbeLor.eGoods.GEM_SPECIAL:
            case (int)TorbeLor.eGoods.HEARTBEAT:
                imgIcon.enabled = true;
                imgBg.sprite = AddressableMgr.GetGradeIcon((int)TorbeLor.eRarity.Max);
                imgBg.color = Global.CLR_RarityBack[0];
                imgSpirit.enabled = false;
                imgRarity.enabled = false;
                for (int i = 0; i < imgStars.Length; i++)
                    imgStars[i].enabled = false;
                txtRarity.enabled = false;
                break;
            // Equipment takes rarity and grade from the gear record. This is the only case that
            // turns imgBg back on and the only one that puts a grade-letter sprite on the badge.
            case (int)TorbeLor.eGoods.EQUIP_WEAPON:
            case (int)TorbeLor.eGoods.EQUIP_HEAD:
            case (int)TorbeLor.eGoods.EQUIP_BODY:
            case (int)TorbeLor.eGoods.EQUIP_BACK:
            case (int)TorbeLor.eGoods.EQUIP_SHOES:
            case (int)TorbeLor.eGoods.EQUIP_GLOVES:
            case (int)TorbeLor.eGoods.EQUIP_NECK:
                TorbeLor.dGear geadr = DataHandler.GetGearEquip(itype, icode);
                imgIcon.enabled = true;
                imgBg.enabled = true;
                imgBg.sprite = AddressableMgr.GetGradeIcon(geadr.rarity);
                // The two optional images are filled only when the slot has them, and both get the
                // same grade-letter sprite.
                if (imgRarityLatter != null)
                {
                    imgRarityLatter.sprite = AddressableMgr.GetGradeLatterIcon(geadr.rarity);
                }
                if (imgRarityBg != null)
                {
                    imgRarityBg.sprite = AddressableMgr.GetGradeLatterIcon(geadr.rarity);
                }
                imgBg.color = Color.white;
                imgSpirit.enabled = false;
                imgRarity.color = Color.white;
                imgRarity.sprite = AddressableMgr.GetGradeLatterIcon(geadr.rarity);
                imgRarity.enabled = true;
                // Stars light for indices below the grade: with five star images and grade 3,
                // indices 0 to 2 show and 3 and 4 hide.
                for (int i = 0; i < imgStars.Length; i++)
                    imgStars[i].enabled = i < geadr.grade;
                txtRarity.text = Global.STR_Rarity[geadr.rarity];
                txtRarity.enabled = true;
                break;
            // Pet eggs and skills look alike: a Max-rarity background sprite with a rarity tint,
            // the restored default badge in the front color, and the rarity name, with no stars.
            case (int)TorbeLor.eGoods.PET_EGG:
                imgIcon.enabled = true;
                int erarity = DataHandler.GetPetRarity(icode);
                imgBg.sprite = AddressableMgr.GetGradeIcon((int)TorbeLor.eRarity.Max);
                imgBg.color = Global.CLR_RarityBack[erarity];
                imgSpirit.enabled = false;
                imgRarity.sprite = sprRarityDefault;
                imgRarity.color = Global.CLR_RarityFront[erarity];
                imgRarity.enabled = true;
                for (int i = 0; i < imgStars.Length; i++)
                    imgStars[i].enabled = false;
                txtRarity.text = Global.STR_Rarity[erarity];
                txtRarity.enabled = true;
                break;
            case (int)TorbeLor.eGoods.PET:
                imgIcon.enabled = true;
                // A negative pet code skips the rarity lookup and shows the icon on a fixed
                // background color; the background sprite stays as a previous call set it.
                if (icode < 0)
                {
                    imgBg.color = Global.CLR_BackPetSpirit;
                    imgSpirit.enabled = false;
                    imgRarity.enabled = false;
                    for (int i = 0; i < imgStars.Length; i++)
                        imgStars[i].enabled = false;
                    txtRarity.enabled = false;
                }
                else
                {
                    // Non-negative pets use their rarity's grade sprite untinted and are the only
                    // case that turns on the spirit image; the badge keeps its current sprite and
                    // only its color changes.
                    int pRarity = DataHandler.GetPetRarity(icode);
                    imgBg.sprite = AddressableMgr.GetGradeIcon(pRarity);
                    imgBg.color = Color.white;
                    imgSpirit.enabled = true;
                    imgRarity.color = Global.CLR_RarityFront[pRarity];
                    imgRarity.enabled = true;
                    for (int i = 0; i < imgStars.Length; i++)
                        imgStars[i].enabled = false;
                    txtRarity.text = Global.STR_Rarity[pRarity];
                    txtRarity.enabled = true;
                }
                break;
            case (int)TorbeLor.eGoods.ACTIVESKILL:
            case (int)TorbeLor.eGoods.PASSIVESKILL:
                imgIcon.enabled = true;
                int rarity = DataHandler.GetSkillRarity(itype, icode);
                imgBg.sprite = AddressableMgr.GetGradeIcon((int)TorbeLor.eRarity.Max);
                imgBg.color = Global.CLR_RarityBack[rarity];
                imgSpirit.enabled = false;
                imgRarity.sprite = sprRarityDefault;
                imgRarity.color = Global.CLR_RarityFront[rarity];
                imgRarity.enabled = true;
                for (int i = 0; i < imgStars.Length; i++)
                    imgStars[i].enabled = false;
                txtRarity.text = Global.STR_Rarity[rarity];
                txtRarity.enabled = true;
                break;
            // Costumes hide the icon and show only a background tinted with the code's own color,
            // while the frame costumes below keep the icon on a fixed costume color.
            case (int)TorbeLor.eGoods.COSTUME_SKIN:
            case (int)TorbeLor.eGoods.COSTUME_PET:
            case (int)TorbeLor.eGoods.COSTUME_AURA:
                imgIcon.enabled = false;
                imgBg.color = DataHandler.GetColor(icode);
                imgSpirit.enabled = false;
                imgRarity.enabled = false;
                for (int i = 0; i < imgStars.Length; i++)
                    imgStars[i].enabled = false;
                txtRarity.enabled = false;
                break;
            case (int)TorbeLor.eGoods.COSTUME_FRAME_HUD:
            case (int)TorbeLor.eGoods.COSTUME_FRAME_TRANS:
                imgIcon.enabled = true;
                imgBg.color = Global.CLR_BackCos;
                imgSpirit.enabled = false;
                imgRarity.enabled = false;
                for (int i = 0; i < imgStars.Length; i++)
                    imgStars[i].enabled = false;
                txtRarity.enabled = false;
                break;
            // The back color is picked before the rarity check, so rarity 0 uses entry 0. At 0 or
            // below, the badge, stars and text hide; above it, they show, with stars lit up to the
            // box's grade.
            case (int)TorbeLor.eGoods.BOX:
                TorbeLor.dBox boxnfo = DataHandler.GetBox(icode);
                imgIcon.enabled = true;
                imgBg.color = Global.CLR_RarityBack[boxnfo.rarity];
                imgSpirit.enabled = false;
                if (boxnfo.rarity <= 0)
                {
                    imgRarity.enabled = false;
                    for (int i = 0; i < imgStars.Length; i++)
                        imgStars[i].enabled = false;
                    txtRarity.enabled = false;
                }
                else
                {
                    imgRarity.color = Global.CLR_RarityFront[boxnfo.rarity];
                    imgRarity.enabled = true;
                    for (int i = 0; i < imgStars.Length; i++)
                        imgStars[i].enabled = (i < boxnfo.grade);
                    txtRarity.text = Global.STR_Rarity[boxnfo.rarity];
                    txtRarity.enabled = true;
                }
                break;
            // Any other type gets the same look as currencies.
            default:
                imgIcon.enabled = true;
                imgBg.sprite = AddressableMgr.GetGradeIcon((int)TorbeLor.eRarity.Max);
                imgBg.color = Global.CLR_RarityBack[0];
                imgSpirit.enabled = false;
                imgRarity.enabled = false;
                for (int i = 0; i < imgStars.Length; i++)
                    imgStars[i].enabled = false;
                txtRarity.enabled = false;
                break;
        }

        // PvP slots set the background to fully transparent whatever the case chose, so the sprite
        // stays assigned but cannot be seen.
        if (bpvp)
            imgBg.color = Color.clear;

    }
}
