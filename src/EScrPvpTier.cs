/*
 * Fills one row of a PvP tier list with the tier's badge, localized name, points value and up to
 * four ability effects. InitCell caches the images and texts and builds three parallel arrays from
 * the children of groupEffect. SetData reads the tier record from DataHandler.GetPvpTier and
 * writes into those arrays by slot index. ReleaseResources drops the badge sprites, and
 * RefreshCellView redraws from the stored itemID.
 */
using UnityEngine;
using EnhancedScrollerDemos.CellSize1;
using TMPro;


public class EScrPvpTier : EScrCell
{
    #region Components, values
    private UnityEngine.UI.Image imgTier;
    private UnityEngine.UI.Image imgTierNum;
    private TextMeshProUGUI txtTier;
    private TextMeshProUGUI txtPoint;
    private TextMeshProUGUI[] txtEffectTs;
    private TextMeshProUGUI[] txtEffectValues;
    private GameObject[] goEffects;

    #endregion Components, values

    public override void InitCell()
    {
        var tr = transform;
        // base.transform is the same transform as tr, so both reach the same children.
        imgTier = base.transform.Find("imgTier").GetComponent<UnityEngine.UI.Image>();
        imgTierNum = base.transform.Find("imgTierNum").GetComponent<UnityEngine.UI.Image>();
        txtTier = base.transform.Find("txtTier").GetComponent<TextMeshProUGUI>();
        txtPoint = base.transform.Find("txtPoint").GetComponent<TextMeshProUGUI>();
        // groupEffect sets the array sizes, one entry per child. In each child, the first child
        // holds the effect title and the second holds the value. SetData writes slots 0 to 3, so
        // this group needs at least four children or those writes go out of range.
        var temp = tr.Find("groupEffect");
        var temp1 = temp.childCount;

        txtEffectTs = new TextMeshProUGUI[temp1];
        txtEffectValues = new TextMeshProUGUI[temp1];
        goEffects = new GameObject[temp1];
        for (var i = 0; i < temp1; i++)
        {
            goEffects[i] = temp.GetChild(i).gameObject;
            txtEffectTs[i] = temp.GetChild(i).GetChild(0).GetComponent<TextMeshProUGUI>();
            txtEffectValues[i] = temp.GetChild(i).GetChild(1).GetComponent<TextMeshProUGUI>();
        }
    }
    /// <summary>
    /// Clears only the two badge sprites; the next SetData assigns them again.
    /// </summary>
    public override void ReleaseResources()
    {
        imgTier.sprite = null;
        imgTierNum.sprite = null;
    }
    /// <summary>
    /// 뷰화면 안에 나와있을 때 지속적으로 갱신하고 싶다면 호출
    /// </summary>
    public override void RefreshCellView()
    {
        SetData(itemID);
    }
    public override void SetData(int itemid)
    {
        itemID = itemid;

        // The record is used without a null check, so itemid must be a tier that GetPvpTier can
        // find. Its id, not itemid, picks the sprites and text below.
        var mydata = DataHandler.GetPvpTier(itemid);
        imgTier.sprite = PvpMgr.SGetTierImg(mydata.id);
        imgTierNum.sprite = PvpMgr.SGetTierNumImg(mydata.id);
        // The localization key is combined from "tier" and the tier id, for example "tier" and
        // "12" for tier 12.
        txtTier.text = LocalizationText.GetText(FormatString.CombineAllString("tier", mydata.id.ToString()));
        txtPoint.text = FormatString.TextRp(mydata.condValue);
        // As in the ranking row, the number image is set from imgTier's position on every call.
        // Here tiers 1 to 9 shift it 4 left and 3 up, 10 to 12 shift it 1 left and 7 up, and 52 to
        // 57 shift it 5 down. Ids with no case use imgTier's own position.
        switch (mydata.id)
        {
            case 1:
            case 2:
            case 3:
            case 4:
            case 5:
            case 6:
            case 7:
            case 8:
            case 9:
                imgTierNum.rectTransform.anchoredPosition = new Vector3(imgTier.rectTransform.anchoredPosition.x - 4, imgTier.rectTransform.anchoredPosition.y + 3, 0);
                break;
            case 10:
            case 11:
            case 12:
                imgTierNum.rectTransform.anchoredPosition = new Vector3(imgTier.rectTransform.anchoredPosition.x - 1, imgTier.rectTransform.anchoredPosition.y + 7, 0);
                break;
            case 13:
            case 14:
            case 15:
            case 16:
            case 17:
            case 18:
            case 19:
            case 20:
            case 21:
            case 22:
            case 23:
            case 24:
            case 25:
            case 26:
            case 27:
            case 28:
            case 29:
            case 30:
            case 49:
            case 50:
            case 51:
                imgTierNum.rectTransform.anchoredPosition = new Vector3(imgTier.rectTransform.anchoredPosition.x, imgTier.rectTransform.anchoredPosition.y + 2, 0);
                break;
            case 43:
            case 44:
            case 45:
            case 46:
            case 47:
            case 48:
                imgTierNum.rectTransform.anchoredPosition = new Vector3(imgTier.rectTransform.anchoredPosition.x, imgTier.rectTransform.anchoredPosition.y, 0);
                break;
            case 52:
            case 53:
            case 54:
            case 55:
            case 56:
            case 57:
                imgTierNum.rectTransform.anchoredPosition = new Vector3(imgTier.rectTransform.anchoredPosition.x, imgTier.rectTransform.anchoredPosition.y - 5, 0);
                break;
            default:
                imgTierNum.rectTransform.anchoredPosition = new Vector3(imgTier.rectTransform.anchoredPosition.x, imgTier.rectTransform.anchoredPosition.y,0);
                break;
        }

        // Each of the four slots is shown only when its ability type is not None and is hidden
        // otherwise. This way a reused row never keeps an effect from the tier it drew before. For
        // example, a tier with two abilities in the first two slots shows slots 0 and 1 and hides
        // 2 and 3.
        if (mydata.abilityType1 != TorbeLor.eEffectType.None)
        {
            txtEffectTs[0].text = FormatString.TextEffectTitle(mydata.abilityType1);
            txtEffectValues[0].text = FormatString.TextEffectValue(mydata.abilityType1, mydata.abilityValue1);
            goEffects[0].SetActive(true);
        }
        else
        {
            goEffects[0].SetActive(false);
        }

        if (mydata.abilityType2 != TorbeLor.eEffectType.None)
        {
            txtEffectTs[1].text = FormatString.TextEffectTitle(mydata.abilityType2);
            txtEffectValues[1].text = FormatString.TextEffectValue(mydata.abilityType2, mydata.abilityValue2);
            goEffects[1].SetActive(true);
        }
        else
        {
            goEffects[1].SetActive(false);
        }

        if (mydata.abilityType3 != TorbeLor.eEffectType.None)
        {
            txtEffectTs[2].text = FormatString.TextEffectTitle(mydata.abilityType3);
            txtEffectValues[2].text = FormatString.TextEffectValue(mydata.abilityType3, mydata.abilityValue3);
            goEffects[2].SetActive(true);
        }
        else
        {
            goEffects[2].SetActive(false);
        }

        if (mydata.abilityType4 != TorbeLor.eEffectType.None)
        {
            txtEffectTs[3].text = FormatString.TextEffectTitle(mydata.abilityType4);
            txtEffectValues[3].text = FormatString.TextEffectValue(mydata.abilityType4, mydata.abilityValue4);
            goEffects[3].SetActive(true);
        }
        else
        {
            goEffects[3].SetActive(false);
        }
    }

}
