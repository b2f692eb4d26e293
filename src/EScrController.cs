/*
 * Feeds an EnhancedScroller from a list of int ids. It registers itself as the delegate and uses
 * the prefab's size along the scroll axis for every cell. It recycles cell views through the
 * scroller and passes each view its type and then its id. The helper methods broadcast type,
 * localization, release or a float to the live cell views.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using EnhancedUI.EnhancedScroller;
using EnhancedUI;

public class EScrController:MonoBehaviour,IEnhancedScrollerDelegate
{
    protected int        iType = -1;
    protected float      fSize = 100.0f;
    SmallList<int> _data;

    public EnhancedScroller scroller;
    [SerializeField]
    protected EnhancedScrollerCellView cellViewPrefab;

    protected void Start() {
        // Must run before any reload, since the scroller asks the delegate for counts and views.
        scroller.Delegate = this;
        if (scroller.scrollDirection == EnhancedScroller.ScrollDirectionEnum.Vertical)
            fSize = cellViewPrefab.GetComponent<RectTransform>().sizeDelta.y;
        else 
            fSize = cellViewPrefab.GetComponent<RectTransform>().sizeDelta.x;
    }

    public void SetType(int itype) {
        iType = itype;
        int iCount = scroller.GetCellViewsCount();
        // Cell views must be EScrCell or this cast gives null. Views already shown keep their
        // content until their next SetData.
        for (int key = 0; key < iCount; ++key) (scroller.GetCellViewsAtCellIndex(key) as EScrCell).SetType(itype);
    }

    public void ReleaseResources() {
        int iCount = scroller.GetCellViewsCount();
        for (int key = 0; key < iCount; ++key) scroller.GetCellViewsAtCellIndex(key).ReleaseResources();
    }

    public void Localize() {
        int iCount = scroller.GetCellViewsCount();
        for (int key = 0; key < iCount; ++key) scroller.GetCellViewsAtCellIndex(key).Localize();
    }

    public void SetFloat(float fvalue) {
        int iCount = scroller.GetCellViewsCount();
        for (int key = 0; key < iCount; ++key) scroller.GetCellViewsAtCellIndex(key).SetFloat(fvalue);
    }

    public void LoadDatas(SmallList<int> datalist)
    {
        _data = datalist;
        // Reloading makes the scroller call GetNumberOfCells and GetCellView again for the new
        // list.
        scroller.ReloadData(0.0f);
    }

    public int GetNumberOfCells(EnhancedScroller scroller) {
        // No list loaded yet means an empty scroller, not an error.
        if (_data == null) return 0;
        return _data.Count;
    }

    public float GetCellViewSize(EnhancedScroller scroller, int dataIndex) {
        return fSize;
    }

    public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex) {
        EScrCell cellView = scroller.GetCellView(cellViewPrefab) as EScrCell;
        // Names the view by zero-padded data index; for example, index 7 becomes Cell0007.
        cellView.name = FormatString.StringFormat("Cell{0:0000}", dataIndex);
        // Type is applied before data because some cells, such as the colour row, read iType
        // inside SetData.
        cellView.SetType(this.iType);
        cellView.SetData(_data[dataIndex]);
        return cellView;
    }
    
    
}
