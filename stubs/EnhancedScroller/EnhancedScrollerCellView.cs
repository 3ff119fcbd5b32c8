// Stand-in for EnhancedScroller's cell view (EnhancedUI.EnhancedScroller): the base of a list
// row that the scroller places, recycles and refreshes.
using UnityEngine;

namespace EnhancedUI.EnhancedScroller
{
    public class EnhancedScrollerCellView : MonoBehaviour
    {
        public string cellIdentifier;

        [System.NonSerialized]
        public int cellIndex;

        [System.NonSerialized]
        public int dataIndex;

        [System.NonSerialized]
        public bool active;

        // The prefab this view was made from, so a recycled view is handed out for the same prefab only.
        internal EnhancedScrollerCellView prefab;

        public virtual void RefreshCellView() { }
    }

    public interface IEnhancedScrollerDelegate
    {
        int GetNumberOfCells(EnhancedScroller scroller);
        float GetCellViewSize(EnhancedScroller scroller, int dataIndex);
        EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex);
        /// <summary>Makes a new view of the prefab when none is left to recycle (the project's version of the library asks its delegate).</summary>
        EnhancedScrollerCellView InstantiateCellView(EnhancedScroller scroller, EnhancedScrollerCellView prefab);
    }

    public delegate void CellViewVisibilityChangedDelegate(EnhancedScrollerCellView cellView);
    public delegate void ScrollerScrolledDelegate(EnhancedScroller scroller, Vector2 val, float scrollPosition);
    public delegate void ScrollerSnappedDelegate(EnhancedScroller scroller, int cellIndex, int dataIndex);
    public delegate void ScrollerScrollingChangedDelegate(EnhancedScroller scroller, bool scrolling);
    public delegate void ScrollerTweeningChangedDelegate(EnhancedScroller scroller, bool tweening);
}
