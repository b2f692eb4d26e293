/*
 * Reward icon cell that carries two extra effect objects. Init finds every child itself, without
 * calling base.Init, including the ShineEffect and gachaTopEffect transforms. SetGoods first hides
 * both effects. Each item-type case then sets the icon, the background, the rarity label, the
 * stars and the count. It turns the effects back on only for gear or boxes of rarity 4 or higher.
 * SetEffect picks the effect size and SetActiveEffects toggles both effects together; both depend
 * on Init having run.
 */
using System.Numerics;

using UnityEngine;
using UnityEngine.UI;
using Vector3 = UnityEngine.Vector3;
using TMPro;

using TorbeLor;

public class GoodsEfcItem : GoodsItem
{
    Transform trfShineEffect;
    Transform trfTopEffect;
    RectTransform rtrf;

    protected override void Init()
    {
        rtrf = GetComponent<RectTransform>();

        imgBg = GetComponent<Image>();
        imgIcon = transform.Find("icon").GetComponent<Image>();
        imgRarity = transform.Find("rarity").GetComponent<Image>();
        // GetComponentsInChildren also returns an Image on the stars object itself if it has one,
        // so imgStars may include that Image.
        imgStars = transform.Find("stars").GetComponentsInChildren<Image>();
        txtRarity = transform.Find("txtRarity").GetComponent<TextMeshProUGUI>();
        trfShineEffect = transform.Find("ShineEffect");
        trfTopEffect = transform.Find("gachaTopEffect");
        txtCount = transform.Find("txtCount").GetComponent<TextMeshProUGUI>();
    }

    public override void SetGoods(int itype, int icode, BigInteger icount, bool bpvp = false)
    {
        // Runs Init lazily while the icon reference is still missing.
        if (imgIcon == null) Init();

        imgIcon.sprite = AddressableMgr.GetIcon(itype, icode);
        // Reset here, so a cell reused from a rare item loses its effects. The rarity checks below
        // turn them back on.
        SetActiveEffects(false);

        switch (itype)
        {
            case 100:
            case 101:
            case 231:
                imgIcon.enabled = true;
                // Types 100, 101 and 231 take background sprite 8 from AddressableMgr instead of a
                // color.
                imgBg.sprite = AddressableMgr.GetGradeIcon(8);
                imgRarity.enabled = false;
                for (int i = 0; i < imgStars.Length; i++) imgStars[i].enabled = false;
                txtRarity.enabled = false;
                // Only a count of exactly 1 hides the number. Any other value is printed,
                // including 0 and negatives: 3 shows "3". Every case below repeats this rule.
                if (icount == 1)
                {
                    txtCount.enabled = false;
                }
                else
                {
                    txtCount.enabled = true;
                    txtCount.text = icount.ToString();
                }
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
                    imgRarity.enabled = true;
                    for (int lv = 0; lv < imgStars.Length; lv++) imgStars[lv].enabled = lv < itemgear.grade;
                    txtRarity.text = Global.STR_Rarity[itemgear.rarity];
                    txtRarity.enabled = true;
                    // Effects come on for rarity 4 and above. Rarity 3, for example, leaves them
                    // hidden after the reset.
                    if (itemgear.rarity >= 4)
                        SetActiveEffects(true);
                    if (icount == 1)
                    {
                        txtCount.enabled = false;
                    }
                    else
                    {
                        txtCount.enabled = true;
                        txtCount.text = icount.ToString();
                    }
                    // Gear sets the background and rarity sprites from its rarity, while the pet,
                    // skill, box and default cases set colors instead.
                    imgBg.sprite = AddressableMgr.GetGradeIcon(itemgear.rarity);
                    imgRarity.sprite = AddressableMgr.GetGradeLatterIcon(itemgear.rarity);
                    break;
                }
            case 241:
                {
                    imgIcon.enabled = true;
                    int rarity2 = DataHandler.GetPetRarity(icode);
                    imgBg.color = Global.CLR_RarityBack[rarity2];
                    imgRarity.color = Global.CLR_RarityFront[rarity2];
                    imgRarity.enabled = true;
                    for (int lv = 0; lv < imgStars.Length; lv++) imgStars[lv].enabled = false;
                    txtRarity.text = Global.STR_Rarity[rarity2];
                    txtRarity.enabled = true;
                    if (icount == 1)
                    {
                        txtCount.enabled = false;
                    }
                    else
                    {
                        txtCount.enabled = true;
                        txtCount.text = icount.ToString();
                    }
                    break;
                }
            case 242:
                {
                    imgIcon.enabled = true;
                    // A negative code uses the fixed pet-spirit background color and shows no
                    // rarity.
                    if (icode < 0)
                    {
                        imgBg.color = Global.CLR_BackPetSpirit;
                        imgRarity.enabled = false;
                        for (int lv = 0; lv < imgStars.Length; lv++) imgStars[lv].enabled = false;
                        txtRarity.enabled = false;
                    }
                    else
                    {
                        int rarity = DataHandler.GetPetRarity(icode);
                        imgBg.color = Global.CLR_RarityBack[rarity];
                        imgRarity.color = Global.CLR_RarityFront[rarity];
                        imgRarity.enabled = true;
                        for (int lv = 0; lv < imgStars.Length; lv++) imgStars[lv].enabled = false;
                        txtRarity.text = Global.STR_Rarity[rarity];
                        txtRarity.enabled = true;
                    }
                    if (icount == 1)
                    {
                        txtCount.enabled = false;
                    }
                    else
                    {
                        txtCount.enabled = true;
                        txtCount.text = icount.ToString();
                    }
                    break;
                }
            case 251:
            case 252:
                {
                    imgIcon.enabled = true;
                    int rarity = DataHandler.GetSkillRarity(itype, icode);
                    imgBg.color = Global.CLR_RarityBack[rarity];
                    imgRarity.color = Global.CLR_RarityFront[rarity];
                    imgRarity.enabled = true;
                    for (int lv = 0; lv < imgStars.Length; lv++) imgStars[lv].enabled = false;
                    txtRarity.text = Global.STR_Rarity[rarity];
                    txtRarity.enabled = true;
                    if (icount == 1)
                    {
                        txtCount.enabled = false;
                    }
                    else
                    {
                        txtCount.enabled = true;
                        txtCount.text = icount.ToString();
                    }
                    break;
                }
            case 411:
            case 412:
            case 413:
                imgIcon.enabled = false;
                // These types hide the icon and use the color returned for the code as the
                // background.
                imgBg.color = DataHandler.GetColor(icode);
                imgRarity.enabled = false;
                for (int lv = 0; lv < imgStars.Length; lv++) imgStars[lv].enabled = false;
                txtRarity.enabled = false;
                if (icount == 1)
                {
                    txtCount.enabled = false;
                }
                else
                {
                    txtCount.enabled = true;
                    txtCount.text = icount.ToString();
                }
                break;
            case 421:
            case 422:
                imgIcon.enabled = true;
                imgRarity.enabled = false;
                for (int lv = 0; lv < imgStars.Length; lv++) imgStars[lv].enabled = false;
                txtRarity.enabled = false;
                if (icount == 1)
                {
                    txtCount.enabled = false;
                }
                else
                {
                    txtCount.enabled = true;
                    txtCount.text = icount.ToString();
                }
                break;
            case 600: // 상자
                {
                    dBox item = DataHandler.GetBox(icode);
                    imgIcon.enabled = true;
                    // The box background color is indexed by rarity even at 0. The rarity, the
                    // stars and the label show only above 0, and the effects only from 4 up.
                    imgBg.color = Global.CLR_RarityBack[item.rarity];
                    if (item.rarity > 0)
                    {
                        imgRarity.color = Global.CLR_RarityFront[item.rarity];
                        imgRarity.enabled = true;
                        for (int lv = 0; lv < imgStars.Length; lv++)
                            imgStars[lv].enabled = lv < item.grade;
                        txtRarity.text = Global.STR_Rarity[item.rarity];
                        txtRarity.enabled = true;
                        if (item.rarity >= 4)
                            SetActiveEffects(true);
                    }
                    else
                    {
                        imgRarity.enabled = false;
                        for (int lv = 0; lv < imgStars.Length; lv++)
                            imgStars[lv].enabled = false;
                        txtRarity.enabled = false;
                    }
                    if (icount == 1)
                    {
                        txtCount.enabled = false;
                    }
                    else
                    {
                        txtCount.enabled = true;
                        txtCount.text = icount.ToString();
                    }
                    break;
                }
            default:
                imgIcon.enabled = true;
                // Unknown types get the background color at rarity index 0 and show no rarity.
                imgBg.color = Global.CLR_RarityBack[0];
                imgRarity.enabled = false;
                for (int lv = 0; lv < imgStars.Length; lv++) imgStars[lv].enabled = false;
                txtRarity.enabled = false;
                if (icount == 1)
                {
                    txtCount.enabled = false;
                }
                else
                {
                    txtCount.enabled = true;
                    txtCount.text = icount.ToString();
                }
                break;
        }
        // Applied last, so bpvp overrides any background color set by the switch.
        if (bpvp) imgBg.color = Color.clear;
    }

    /// <summary>
    /// Large sets the shine to scale 1 and the top effect to 100. Small uses 0.7 and 70, which is
    /// 70% of large for both. Only the scale changes here, not visibility.
    /// </summary>
    public void SetEffect(bool blarge)
    {
        if (blarge)
        {
            trfShineEffect.localScale = new Vector3(1f, 1f, 1f);
            trfTopEffect.localScale = new Vector3(100f, 100f, 1f);
        }
        else
        {
            trfShineEffect.localScale = new Vector3(0.7f, 0.7f, 1f);
            trfTopEffect.localScale = new Vector3(70f, 70f, 1f);
        }
    }

    /// <summary>
    /// Both effects are always switched together. Their transforms come from Init, so calling this
    /// before Init throws.
    /// </summary>
    public void SetActiveEffects(bool bvalue)
    {
        trfShineEffect.gameObject.SetActive(bvalue);
        trfTopEffect.gameObject.SetActive(bvalue);
    }
}
