/*
 * Fills a reward-list slot with a variant of the base item display that mostly tints the
 * background and rarity mark with CLR_RarityBack and CLR_RarityFront colors indexed by rarity
 * instead of choosing grade frames. It reuses the inherited fields and the lazy Init, and formats
 * the count of boxes and three material types with TextIntPer. Unlike the base version it leaves
 * the icon scale, the background's enabled state and, outside types 100 and 101, the spirit
 * overlay as they are.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;



/// <summary>
/// 아이템 아이콘/이름/갯수만 필요한 보상 리스트 전용
/// </summary>
public class GoodsItemRewardList : GoodsItem
{
    /// <summary>
    /// Every branch sets imgRarity and each star on or off, and bpvp again clears the background
    /// color at the end.
    /// </summary>
    public override void SetGoods(int itype, int icode, System.Numerics.BigInteger icount, bool bpvp = false)
    {
        if (imgIcon == null) Init();
        if (icount < 0) txtCount.text = null; else txtCount.text = FormatString.BigIntString1(icount);
        imgIcon.sprite = AddressableMgr.GetIcon(itype, icode);
        txtCount.gameObject.SetActive(true);
        switch (itype)
        {
            case Global.ITEM_TYPE_SYS:
                imgIcon.enabled = true;
                imgBg.sprite = AddressableMgr.GetGradeIcon(Global.GRADE_NORMAL);
                imgBg.color = Global.CLR_RarityBack[0];
                txtCount.gameObject.SetActive(false);
                imgRarity.enabled = false;
                for (int ii = 0; ii < imgStars.Length; ii++) imgStars[ii].enabled = false;
                txtRarity.enabled = false;

                break;

            case 100:
            case 101:
                imgBg.sprite = AddressableMgr.GetGradeIcon(Global.GRADE_NORMAL);
                imgBg.color = Global.CLR_RarityBack[0];
                imgIcon.enabled = true;
                imgSpirit.enabled = false;
                imgRarity.enabled = false;
                for (int ii = 0; ii < imgStars.Length; ii++) imgStars[ii].enabled = false;
                txtRarity.enabled = false;
                break;

            // Unlike the base, only the color is reset here and the frame sprite is left
            // unchanged.
            case Global.ITEM_TYPE_GEAR_CRE:
                imgIcon.enabled = true;
                imgBg.color = Global.CLR_RarityBack[0];
                imgRarity.enabled = false;
                for (int ii = 0; ii < imgStars.Length; ii++) imgStars[ii].enabled = false;
                txtRarity.enabled = false;
                break;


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

                imgBg.sprite = AddressableMgr.GetGradeIcon((int)data.rarity);

                if (imgRarityLatter != null)
                {
                    imgRarityLatter.sprite = AddressableMgr.GetGradeLatterIcon(data.rarity);

                }
                if (imgRarityBg != null)
                {
                    imgRarityBg.sprite = AddressableMgr.GetGradeLatterIcon(data.rarity);
                }

                imgBg.color = new Color(1, 1, 1);
                imgRarity.enabled = true;
                for (int ii = 0; ii < imgStars.Length; ii++) imgStars[ii].enabled = ii < data.grade;
                txtRarity.text = Global.STR_Rarity[data.rarity];
                txtRarity.enabled = true;
                break;

            // The icon is enabled for pets, as for the other item types that show one.
            case Global.ITEM_TYPE_PET:
                imgIcon.enabled = true;
                int petrar = DataHandler.GetPetRarity(icode);
                // Pet rarity indexes both color arrays, so it must be a valid index in each; no
                // frame sprite is set.
                imgBg.color = Global.CLR_RarityBack[petrar];
                imgRarity.color = Global.CLR_RarityFront[petrar];
                imgRarity.enabled = true;
                for (int ii = 0; ii < imgStars.Length; ii++) imgStars[ii].enabled = false;
                txtRarity.text = Global.STR_Rarity[petrar];
                txtRarity.enabled = true;
                break;

            case Global.ITEM_TYPE_PET_SPIRIT:
                imgIcon.enabled = true;
                if (icode < 0)
                {
                    // A negative code gets the fixed CLR_BackPetSpirit tint and no rarity marks,
                    // while the icon stays on.
                    imgBg.color = Global.CLR_BackPetSpirit;
                    imgRarity.enabled = false;
                    for (int ii = 0; ii < imgStars.Length; ii++) imgStars[ii].enabled = false;
                    txtRarity.enabled = false;
                }
                else
                {
                    int srar = DataHandler.GetPetRarity(icode);
                    imgBg.color = Global.CLR_RarityBack[srar];
                    imgRarity.color = Global.CLR_RarityFront[srar];
                    imgRarity.enabled = true;
                    for (int ii = 0; ii < imgStars.Length; ii++) imgStars[ii].enabled = false;
                    txtRarity.text = Global.STR_Rarity[srar];
                    txtRarity.enabled = true;
                }
                break;

            case Global.ITEM_TYPE_SKILL_ATK:
            case Global.ITEM_TYPE_SKILL_DEF:
                imgIcon.enabled = true;
                int skirar = DataHandler.GetSkillRarity(itype, icode);
                // Skill rarity only tints the background and mark; unlike the base, no frame
                // sprite is looked up.
                imgBg.color = Global.CLR_RarityBack[skirar];
                imgRarity.color = Global.CLR_RarityFront[skirar];
                imgRarity.enabled = true;
                for (int ii = 0; ii < imgStars.Length; ii++) imgStars[ii].enabled = false;
                txtRarity.text = Global.STR_Rarity[skirar];
                txtRarity.enabled = true;
                break;

            case Global.ITEM_TYPE_COS_HAIR:
            case Global.ITEM_TYPE_COS_FACE:
            case Global.ITEM_TYPE_COS_FRAME:
                imgIcon.enabled = false;
                imgBg.color = DataHandler.GetColor(icode);
                imgRarity.enabled = false;
                for (int ii = 0; ii < imgStars.Length; ii++) imgStars[ii].enabled = false;
                txtRarity.enabled = false;
                break;

            case Global.ITEM_TYPE_COS_WEAR:
            case Global.ITEM_TYPE_COS_ACC:
                imgIcon.enabled = true;
                // A fixed costume tint replaces the costume frame sprite the base class uses.
                imgBg.color = Global.CLR_BackCos;
                imgRarity.enabled = false;
                for (int ii = 0; ii < imgStars.Length; ii++) imgStars[ii].enabled = false;
                txtRarity.enabled = false;
                break;



            case Global.ITEM_TYPE_BOX:
                TorbeLor.dBox box = DataHandler.GetBox(icode);
                // Overwrites the count set above; the explicit BigInteger-to-int cast throws
                // OverflowException for counts outside the int range, and a negative count is
                // formatted here instead of blanked.
                txtCount.text = FormatString.TextIntPer((int)icount);
                imgIcon.enabled = true;

                // The tint is chosen before the rarity check, so box.rarity indexes CLR_RarityBack
                // on both paths.
                imgBg.color = Global.CLR_RarityBack[box.rarity];

                // Rarity zero or less hides the marks and stars and keeps the current frame
                // sprite; a higher rarity sets the frame, letter and stars up to box.grade.
                if (box.rarity <= 0)
                {
                    imgRarity.enabled = false;
                    for (int ii = 0; ii < imgStars.Length; ii++) imgStars[ii].enabled = false;
                    txtRarity.enabled = false;
                }
                else
                {
                    imgIcon.enabled = true;
                    imgBg.sprite = AddressableMgr.GetGradeIcon(box.rarity);

                    if (imgRarityLatter != null)
                    {
                        imgRarityLatter.sprite = AddressableMgr.GetGradeLatterIcon(box.rarity);
                    }

                    if (imgRarityBg != null)
                    {
                        imgRarityBg.sprite = AddressableMgr.GetGradeLatterIcon(box.rarity);
                    }


                    imgRarity.enabled = true;
                    for (int ii = 0; ii < imgStars.Length; ii++) imgStars[ii].enabled = ii < box.grade;
                    txtRarity.text = Global.STR_Rarity[box.rarity];
                }
                break;


            // These materials also show their count through TextIntPer, with the same int cast as
            // the box branch.
            case Global.ITEM_TYPE_MATERIAL_CROSS:
            case Global.ITEM_TYPE_MATERIAL_BLACK_CRYSTA:
            case Global.ITEM_TYPE_MATERIAL_ENHANCE_SCROLL:
                txtCount.text = FormatString.TextIntPer((int)icount);
                imgIcon.enabled = true;
                imgBg.color = Global.CLR_RarityBack[0];
                imgRarity.enabled = false;
                for (int ii = 0; ii < imgStars.Length; ii++) imgStars[ii].enabled = false;
                txtRarity.enabled = false;
                break;

            // Unlisted types get the normal frame in the base color, where the base class uses the
            // GetGradeIcon(9) frame.
            default:
                imgIcon.enabled = true;
                imgBg.sprite = AddressableMgr.GetGradeIcon(Global.GRADE_NORMAL);
                imgBg.color = Global.CLR_RarityBack[0];
                imgRarity.enabled = false;
                for (int ii = 0; ii < imgStars.Length; ii++) imgStars[ii].enabled = false;
                txtRarity.enabled = false;
                break;
        }
        // Applied after the branch, as in the base class, so the background becomes fully
        // transparent whatever tint was chosen.
        if (bpvp) imgBg.color = Color.clear;
    }
    

}
