// Stand-in for the EnhancedScroller plugin (EnhancedUI), with the cell virtuals the game's copy added: a scroller that builds one cell view per row from its delegate.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace EnhancedUI
{
    public class SmallList<T>
    {
        public T[] data;
        public int Count = 0;

        public T this[int i]
        {
            get { return data[i]; }
            set { data[i] = value; }
        }

        public void Add(T item)
        {
            if (data == null) data = new T[64];
            else if (Count == data.Length) Array.Resize(ref data, data.Length * 2);
            data[Count++] = item;
        }

        public void Clear()
        {
            Count = 0;
        }

        public T RemoveEnd()
        {
            if (Count == 0) return default(T);
            --Count;
            T item = data[Count];
            data[Count] = default(T);
            return item;
        }
    }
}

namespace EnhancedUI.EnhancedScroller
{
    public interface IEnhancedScrollerDelegate
    {
        int GetNumberOfCells(EnhancedScroller scroller);
        float GetCellViewSize(EnhancedScroller scroller, int dataIndex);
        EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex);
    }

    public class EnhancedScrollerCellView : MonoBehaviour
    {
        public string cellIdentifier;
        [NonSerialized] public int cellIndex;
        [NonSerialized] public int dataIndex;
        [NonSerialized] public bool active;

        public virtual void RefreshCellView() { }

        // Added by the game's copy of the plugin; called on a new view before its first data.
        public virtual void InitCell() { }

        public virtual void Localize() { }

        public virtual void ReleaseResources() { }

        public virtual void SetFloat(float fvalue) { }
    }

    /// <summary>No virtualization: ReloadData keeps one live cell view per row, under the Container child.</summary>
    public class EnhancedScroller : MonoBehaviour
    {
        public enum ScrollDirectionEnum { Vertical, Horizontal }
        public enum CellViewPositionEnum { Before, After }

        public ScrollDirectionEnum scrollDirection;

        IEnhancedScrollerDelegate _delegate;
        readonly List<EnhancedScrollerCellView> activeCellViews = new List<EnhancedScrollerCellView>();
        readonly List<EnhancedScrollerCellView> recycledCellViews = new List<EnhancedScrollerCellView>();
        readonly List<float> cellSizes = new List<float>();
        float scrollPosition;

        bool reloadData;

        /// <summary>Setting the delegate reloads the rows on the next Update, as the real scroller does (a list loaded before its controller's Start then shows).</summary>
        public IEnhancedScrollerDelegate Delegate
        {
            get { return _delegate; }
            set { _delegate = value; reloadData = true; }
        }

        void Update()
        {
            if (reloadData) ReloadData();
        }

        Transform container;

        /// <summary>The parent of the cell views, a child made on first use.</summary>
        public Transform Container
        {
            get
            {
                if (container == null)
                {
                    container = new GameObject("Container").transform;
                    container.SetParent(transform, false);
                }
                return container;
            }
        }

        /// <summary>Total size of the rows; every row is live here, so the scroll range is that size.</summary>
        public float ScrollSize
        {
            get
            {
                float total = 0f;
                foreach (var s in cellSizes) total += s;
                return total;
            }
        }

        public float ScrollPosition
        {
            get { return scrollPosition; }
            // In this stub the setter only stores the clamped number, while the real scroller also
            // moves its ScrollRect to match, so nothing on screen follows a change here.
            set { scrollPosition = Mathf.Clamp(value, 0f, ScrollSize); }
        }

        public void ReloadData(float scrollPositionFactor = 0)
        {
            reloadData = false;
            foreach (var view in activeCellViews) Recycle(view);
            activeCellViews.Clear();
            cellSizes.Clear();
            if (_delegate == null) return;
            int count = _delegate.GetNumberOfCells(this);
            // The sizes feed only the scroll arithmetic. The views get no size or offset from
            // them, unlike the real scroller, which sizes each view through its layout element and
            // adds padding views.
            for (int i = 0; i < count; ++i) cellSizes.Add(_delegate.GetCellViewSize(this, i));
            for (int i = 0; i < count; ++i)
            {
                var view = _delegate.GetCellView(this, i, i);
                if (view == null) continue;
                view.cellIndex = i;
                view.dataIndex = i;
                view.active = true;
                view.transform.SetSiblingIndex(i);
                view.gameObject.SetActive(true);
                activeCellViews.Add(view);
                view.RefreshCellView();
            }
            ScrollPosition = scrollPositionFactor * ScrollSize;
        }

        void Recycle(EnhancedScrollerCellView view)
        {
            if (view == null) return;
            view.active = false;
            view.gameObject.SetActive(false);
            recycledCellViews.Add(view);
        }

        /// <summary>A recycled view made from this prefab, or a new one under the Container; a new one gets InitCell.</summary>
        public EnhancedScrollerCellView GetCellView(EnhancedScrollerCellView cellPrefab)
        {
            for (int i = 0; i < recycledCellViews.Count; ++i)
            {
                var r = recycledCellViews[i];
                if (r == null) { recycledCellViews.RemoveAt(i--); continue; }
                if (r.cellIdentifier == cellPrefab.cellIdentifier && r.GetType() == cellPrefab.GetType())
                {
                    recycledCellViews.RemoveAt(i);
                    r.gameObject.SetActive(true);
                    return r;
                }
            }
            var view = Instantiate(cellPrefab, Container);
            view.gameObject.SetActive(true);
            view.InitCell();
            return view;
        }

        public void RefreshActiveCellViews()
        {
            foreach (var view in activeCellViews.ToArray())
                if (view != null) view.RefreshCellView();
        }

        public int GetCellViewsCount()
        {
            return activeCellViews.Count;
        }

        public EnhancedScrollerCellView GetCellViewsAtCellIndex(int cellIndex)
        {
            return cellIndex >= 0 && cellIndex < activeCellViews.Count ? activeCellViews[cellIndex] : null;
        }

        public float GetScrollPositionForDataIndex(int dataIndex, CellViewPositionEnum insertPosition)
        {
            float pos = 0f;
            int end = Math.Min(dataIndex, cellSizes.Count);
            for (int i = 0; i < end; ++i) pos += cellSizes[i];
            if (insertPosition == CellViewPositionEnum.After && dataIndex >= 0 && dataIndex < cellSizes.Count) pos += cellSizes[dataIndex];
            return pos;
        }

        public void SetScrollPositionImmediately(float scrollPosition)
        {
            ScrollPosition = scrollPosition;
        }
    }
}
