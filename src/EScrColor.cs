/*
 * A row of colour swatches for one customisation type. Slot k shows the colour ChatMgr-independent
 * CustomizeMgr returns for (type, row, k), with its colour and owned count. A negative id hides
 * the slot. A select marker is moved over the swatch CustomizeMgr reports as chosen, and a click
 * passes the slot index back to CustomizeMgr.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using TorbeLor;

public class EScrColor:EScrCell
{
    RectTransform    rtrfSelect;
    RectTransform[] rtrfItems;
    Image[] imgColors;
    TextMeshProUGUI[] txtCounts;

    public override void InitCell() {
        Transform trfItem = transform;
        rtrfSelect = trfItem.Find("select").GetComponent<RectTransform>();

        // Without includeInactive, only buttons active at build time are collected, in hierarchy
        // order. That order defines the slot index, and each button needs a txtCount child.
        Button[] btnPieces = trfItem.GetComponentsInChildren<Button>();
        rtrfItems = new RectTransform[btnPieces.Length];
        imgColors = new Image[btnPieces.Length];
        txtCounts = new TextMeshProUGUI[btnPieces.Length];
        for (int key = 0; key < btnPieces.Length; ++key) {
            rtrfItems[key] = btnPieces[key].GetComponent<RectTransform>();
            imgColors[key] = btnPieces[key].GetComponent<Image>();
            txtCounts[key] = rtrfItems[key].Find("txtCount").GetComponent<TextMeshProUGUI>();
        } 
    }

    public override void RefreshCellView() {
        SetData(itemID);
    }

    public override void SetData(int itemid) {
        itemID = itemid;
        // Stays -1 unless some shown swatch is selected, which hides the marker.
        int    iSelIndex = -1;

        for (int key = 0; key < imgColors.Length; ++key) {
            // Type must already be set, because the id depends on iType as well as row and slot.
            int iColorId = CustomizeMgr.SGetColorId(iType, itemid, key);
            if (iColorId < 0) {
                imgColors[key].gameObject.SetActive(false);
            }
            else {
                dColor dclr  = DataHandler.GetColorData(iColorId);
                int iCount = DataHandler.GetColorCount(iType, iColorId);
                
                imgColors[key].gameObject.SetActive(true);
                // If several swatches report as selected, the last slot wins.
                if (CustomizeMgr.SIsSelectColor(iType, iColorId)) iSelIndex = key;
                imgColors[key].color = dclr.realColor;
                txtCounts[key].text = iCount.ToString();
            }
        }

        if (iSelIndex >= 0) {
            // Copies the swatch's anchored position, so marker and swatches must share the same
            // parent layout.
            rtrfSelect.anchoredPosition = rtrfItems[iSelIndex].anchoredPosition;
            rtrfSelect.gameObject.SetActive(true);
        }
        else {
            rtrfSelect.gameObject.SetActive(false);
        }
    }

    public void OnBtnSelect(int ichildindex) {
        CustomizeMgr.SSelectColor(iType, itemID, ichildindex);
    }
}
