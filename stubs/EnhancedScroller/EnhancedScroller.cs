// Stand-in for EnhancedUI's EnhancedScroller: on ReloadData it asks its delegate for the cell count, sizes and views,
// and reuses cell views made from a prefab. Nothing is drawn.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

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
        internal EnhancedScrollerCellView prefab;
    }

    public class EnhancedScroller : MonoBehaviour
    {
        public RectTransform container;
        public IEnhancedScrollerDelegate Delegate { get; set; }

        readonly List<EnhancedScrollerCellView> _active = new List<EnhancedScrollerCellView>();
        readonly List<EnhancedScrollerCellView> _recycled = new List<EnhancedScrollerCellView>();
        /// <summary>Stand-in only: the cell views shown, in data order, and their sizes.</summary>
        public IReadOnlyList<EnhancedScrollerCellView> ActiveCellViews { get { return _active; } }
        public readonly List<float> CellSizes = new List<float>();

        /// <summary>
        /// This stub asks for a view for every cell and passes the same index as both data and cell
        /// index. EnhancedScroller creates views only for the visible cells.
        /// </summary>
        public void ReloadData()
        {
            foreach (EnhancedScrollerCellView view in _active) { view.gameObject.SetActive(false); _recycled.Add(view); }
            _active.Clear();
            CellSizes.Clear();
            if (Delegate == null) return;
            int count = Delegate.GetNumberOfCells(this);
            for (int i = 0; i < count; i++)
            {
                CellSizes.Add(Delegate.GetCellViewSize(this, i));
                EnhancedScrollerCellView view = Delegate.GetCellView(this, i, i);
                if (view == null) continue;
                _active.Add(view);
            }
        }

        public EnhancedScrollerCellView GetCellView(EnhancedScrollerCellView cellPrefab)
        {
            EnhancedScrollerCellView view = _recycled.FirstOrDefault(v => v && v.prefab == cellPrefab);
            if (view != null) _recycled.Remove(view);
            else
            {
                view = Instantiate(cellPrefab, container != null ? (Transform)container : transform);
                view.prefab = cellPrefab;
            }
            view.gameObject.SetActive(true);
            return view;
        }
    }
}
