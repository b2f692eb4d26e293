/*
 * Base scroller cell holding a type and an item id, both -1 until set. Subclasses fill themselves
 * in SetData.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using EnhancedUI.EnhancedScroller;

public class EScrCell : EnhancedScrollerCellView
{
    protected int    iType  = -1;
    protected int    itemID = -1;

    public void SetType(int itype) {
        iType = itype;
    }

    public virtual void SetData(int itemid) {}
}
