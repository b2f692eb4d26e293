/*
 * Fills one row of a PvP ranking list from the rank number it is given. InitCell looks up the
 * row's images and texts by child name once. SetData then uses that number both as the displayed
 * rank and as the key into DataHandler.GetPvpRank, and draws the player's icon, tier badge, level,
 * name and points through SetInfo. RefreshCellView replays SetData with the stored itemID, so
 * InitCell must run before either of them.
 */
using UnityEngine;
using EnhancedScrollerDemos.CellSize1;
using TMPro;

public class EScrPvpRank : EScrCell
{
    #region Components, values
    private UnityEngine.UI.Image imgTier;
    private UnityEngine.UI.Image imgTierNum;
    private UnityEngine.UI.Image imgChar;
    private UnityEngine.UI.Image imgRank;
    private TextMeshProUGUI txtRank;
    private TextMeshProUGUI txtLv;
    private TextMeshProUGUI txtName;
    private TextMeshProUGUI txtPoint;
    
    #endregion Components, values

    public override void InitCell()
    {
        // Each Find must match a child's exact name. If a child is missing, Find returns null and
        // the GetComponent call after it throws, so renaming children in the prefab needs matching
        // edits here.
        var tr = transform;
        imgTier = tr.Find("imgTier").GetComponent<UnityEngine.UI.Image>();
        imgTierNum = tr.Find("imgTierNum").GetComponent<UnityEngine.UI.Image>();
        imgChar = tr.Find("imgChar").GetComponent<UnityEngine.UI.Image>();
        imgRank = tr.Find("imgRank").GetComponent<UnityEngine.UI.Image>();
        txtRank = tr.Find("txtRank").GetComponent<TextMeshProUGUI>();
        txtLv = tr.Find("txtLv").GetComponent<TextMeshProUGUI>();
        txtName = tr.Find("txtName").GetComponent<TextMeshProUGUI>();
        txtPoint = tr.Find("txtPoint").GetComponent<TextMeshProUGUI>();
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

        txtRank.text = FormatString.TextRank(itemid); 
        // Text is the default and the rank image is hidden first, so a reused cell that last
        // showed a top rank goes back to text for ranks above 3.
        txtRank.gameObject.SetActive(true);
        imgRank.gameObject.SetActive(false);

        // Any value up to 3, including 0 or a negative one, swaps the text for the rank image
        // fetched for that number.
        if (itemid <= 3)
        {
            txtRank.gameObject.SetActive(false);
            imgRank.gameObject.SetActive(true);
            imgRank.sprite = PvpMgr.SGetRankImg(itemid);
        }

        var mydata = DataHandler.GetPvpRank(itemid);

        // With no entry for this rank the row is blanked rather than left showing its previous
        // player. SetInfo turns the images back on when an entry exists.
        if (mydata == null)
        {
            imgTier.enabled = false;
            imgTierNum.enabled = false;
            imgChar.enabled = false;
            txtLv.text = null;
            txtName.text = null;
            txtPoint.text = null;
        }
        else
        {
            // The number image is placed from imgTier's position, not moved from its own, so
            // calling SetData again never makes it drift. Tier 5 puts it 2 units left of imgTier
            // and 3 up, and tier 11 puts it 1 left and 7 up. Tiers 31 to 42, anything above 57 and
            // anything below 1 use the default and sit exactly on imgTier.
            switch (mydata.tier)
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
                    imgTierNum.rectTransform.anchoredPosition = new Vector3(imgTier.rectTransform.anchoredPosition.x - 2, imgTier.rectTransform.anchoredPosition.y + 3,0);
                    break;
                case 10:
                case 11:
                case 12:
                    imgTierNum.rectTransform.anchoredPosition = new Vector3(imgTier.rectTransform.anchoredPosition.x - 1, imgTier.rectTransform.anchoredPosition.y + 7,0);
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
                    imgTierNum.rectTransform.anchoredPosition = new Vector3(imgTier.rectTransform.anchoredPosition.x, imgTier.rectTransform.anchoredPosition.y + 2,0);
                    break;
                case 43:
                case 44:
                case 45:
                case 46:
                case 47:
                case 48:
                    imgTierNum.rectTransform.anchoredPosition = new Vector3(imgTier.rectTransform.anchoredPosition.x, imgTier.rectTransform.anchoredPosition.y,0);
                    break;
                case 52:
                case 53:
                case 54:
                case 55:
                case 56:
                case 57:
                    imgTierNum.rectTransform.anchoredPosition = new Vector3(imgTier.rectTransform.anchoredPosition.x, imgTier.rectTransform.anchoredPosition.y - 3,0);
                    break;
                default:
                    imgTierNum.rectTransform.anchoredPosition = new Vector3(imgTier.rectTransform.anchoredPosition.x,imgTier.rectTransform.anchoredPosition.y,0);
                    break;
            }
            SetInfo(mydata.playerIcon, mydata.playerLv, mydata.playerName,mydata.tier,mydata.point);
        }

    }

    /// <summary>
    /// Re-enables the three images that the empty-entry branch of SetData disables. Called on its
    /// own, it does not reposition the tier number image.
    /// </summary>
    public void SetInfo(int iicon, int ilv, string strname, int itier, int irp)
    {
        imgChar.sprite = AddressableMgr.GetPlayerIcon(iicon);
        imgChar.enabled = true;

        imgTier.sprite = PvpMgr.SGetTierImg(itier);
        imgTier.enabled = true;
        imgTierNum.sprite = PvpMgr.SGetTierNumImg(itier);
        imgTierNum.enabled = true;

        txtLv.text = FormatString.TextLv(ilv);
        txtName.text = strname;
        txtPoint.text = FormatString.TextRp(irp);

    }

    /// <summary>
    /// Only replaces the rank text. It neither switches between text and image for ranks 1 to 3 nor
    /// changes itemID.
    /// </summary>
    public void SetRank(int irank)
    {
        txtRank.text = FormatString.TextRank(irank);
    }

}
