// Stand-in for EnhancedScroller (EnhancedUI.EnhancedScroller): a list view on a ScrollRect that
// asks its delegate (once told to reload) for the number of cells, their sizes, their views and (none left to recycle) new views, shows the views in the
// visible range, recycles the others, jumps (at once or tweened) and snaps (with snapping on, a list at rest that has moved
// since its last snap settles on the cell under its watch point and reports it). The size/offset tables
// and the jump fields are protected, for EnhancedScrollerEx.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace EnhancedUI.EnhancedScroller
{
    [RequireComponent(typeof(ScrollRect))]
    public class EnhancedScroller : MonoBehaviour
    {
        public enum ScrollDirectionEnum { Vertical, Horizontal }
        /// <summary>
        /// Only these five kinds exist here, a subset of EnhancedScroller's, which also has cubic,
        /// quart, elastic, spring and other curves.
        /// </summary>
        public enum TweenType { immediate, linear, easeInQuad, easeOutQuad, easeInOutQuad }

        public ScrollDirectionEnum scrollDirection;
        public float spacing;
        public RectOffset padding = new RectOffset();
        public bool snapping;
        public float snapVelocityThreshold;
        public float snapWatchOffset;
        public float snapJumpToOffset;
        public float snapCellCenterOffset;
        public bool snapUseCellSpacing;
        public TweenType snapTweenType;
        public float snapTweenTime;

        public CellViewVisibilityChangedDelegate cellViewVisibilityChanged;
        public ScrollerScrolledDelegate scrollerScrolled;
        public ScrollerSnappedDelegate scrollerSnapped;
        public ScrollerScrollingChangedDelegate scrollerScrollingChanged;
        public ScrollerTweeningChangedDelegate scrollerTweeningChanged;

        // Size of each cell, and the offset of each cell's far edge from the first cell's near edge.
        protected SmallList<float> _cellViewSizeArray = new SmallList<float>();
        protected SmallList<float> _cellViewOffsetArray = new SmallList<float>();
        // True while a snap (or EnhancedScrollerEx jump) is moving the list, so no new snap starts.
        protected bool _snapJumping;
        // Added to the position a jump goes to.
        protected float _contentOffset;

        private IEnhancedScrollerDelegate _delegate;
        private ScrollRect _scrollRect;
        private readonly List<EnhancedScrollerCellView> _activeCellViews = new List<EnhancedScrollerCellView>();
        private readonly List<EnhancedScrollerCellView> _recycledCellViews = new List<EnhancedScrollerCellView>();
        private float _scrollPosition;
        private bool _scrolling, _listening, _settled;
        private int _startIndex, _endIndex = -1;

        public IEnhancedScrollerDelegate Delegate
        {
            get { return _delegate; }
            set { _delegate = value; }
        }

        public ScrollRect ScrollRect
        {
            get
            {
                if (_scrollRect == null)
                {
                    _scrollRect = GetComponent<ScrollRect>() ?? gameObject.AddComponent<ScrollRect>();
                }
                if (!_listening)
                {
                    _listening = true;
                    _scrollRect.onValueChanged.AddListener(OnScrollRectValueChanged);
                }
                return _scrollRect;
            }
        }

        private bool Vertical
        {
            get { return scrollDirection == ScrollDirectionEnum.Vertical; }
        }

        private float PaddingStart
        {
            get { return Vertical ? padding.top : padding.left; }
        }

        public float ScrollRectSize
        {
            get
            {
                RectTransform rectTransform = ScrollRect.transform as RectTransform;
                if (rectTransform == null) return 0f;
                return Vertical ? rectTransform.rect.height : rectTransform.rect.width;
            }
        }

        public int NumberOfCells
        {
            get { return _delegate == null ? 0 : _delegate.GetNumberOfCells(this); }
        }

        private float ContentSize
        {
            get
            {
                float cells = _cellViewOffsetArray.Count == 0 ? 0f : _cellViewOffsetArray[_cellViewOffsetArray.Count - 1];
                return cells + (Vertical ? padding.top + padding.bottom : padding.left + padding.right);
            }
        }

        public float ScrollSize
        {
            get { return Mathf.Max(0f, ContentSize - ScrollRectSize); }
        }

        public float ScrollPosition
        {
            get { return _scrollPosition; }
            set
            {
                _scrollPosition = Mathf.Clamp(value, 0f, ScrollSize);
                _settled = false;
                float normalized = ScrollSize > 0f ? _scrollPosition / ScrollSize : 0f;
                if (Vertical) ScrollRect.verticalNormalizedPosition = 1f - normalized;
                else ScrollRect.horizontalNormalizedPosition = normalized;
                RefreshVisibleCellViews();
            }
        }

        public float LinearVelocity
        {
            get { return Vertical ? ScrollRect.velocity.y : -ScrollRect.velocity.x; }
            set { ScrollRect.velocity = Vertical ? new Vector2(0f, value) : new Vector2(-value, 0f); }
        }

        public int StartDataIndex
        {
            get { return _startIndex; }
        }

        public int EndCellViewIndex
        {
            get { return _endIndex; }
        }

        // The index of the cell under the given scroll position (the last cell beyond the end).
        public int GetCellViewIndexAtPosition(float position)
        {
            for (int i = 0; i < _cellViewOffsetArray.Count; i++)
            {
                if (position < PaddingStart + _cellViewOffsetArray[i]) return i;
            }
            return _cellViewOffsetArray.Count - 1;
        }

        // Hands out a recycled view made from this prefab, or a new one the delegate makes of the prefab.
        public EnhancedScrollerCellView GetCellView(EnhancedScrollerCellView cellPrefab)
        {
            // Recycled views are matched by the prefab they were made from, whereas
            // EnhancedScroller matches them by their cellIdentifier.
            EnhancedScrollerCellView cellView = _recycledCellViews.Find(v => v != null && v.prefab == cellPrefab);
            if (cellView != null)
            {
                _recycledCellViews.Remove(cellView);
            }
            else
            {
                cellView = _delegate.InstantiateCellView(this, cellPrefab) ?? Instantiate(cellPrefab); // a delegate that makes none leaves it to the scroller
                cellView.prefab = cellPrefab;
            }
            cellView.transform.SetParent(ScrollRect.content, false);
            cellView.gameObject.SetActive(true);
            return cellView;
        }

        public void ReloadData(float scrollPositionFactor = 0f)
        {
            while (_activeCellViews.Count > 0) Recycle(_activeCellViews[0]);
            _cellViewSizeArray.Clear();
            _cellViewOffsetArray.Clear();
            int count = NumberOfCells;
            float offset = 0f;
            for (int i = 0; i < count; i++)
            {
                float size = _delegate.GetCellViewSize(this, i);
                offset += size + (i > 0 ? spacing : 0f);
                _cellViewSizeArray.Add(size);
                _cellViewOffsetArray.Add(offset);
            }
            RectTransform content = ScrollRect.content;
            if (content != null)
            {
                Vector2 sizeDelta = content.sizeDelta;
                if (Vertical) sizeDelta.y = ContentSize; else sizeDelta.x = ContentSize;
                content.sizeDelta = sizeDelta;
            }
            ScrollPosition = scrollPositionFactor * ScrollSize;
        }

        public void RefreshActiveCellViews()
        {
            foreach (EnhancedScrollerCellView cellView in _activeCellViews.ToArray())
            {
                cellView.RefreshCellView();
            }
        }

        public void JumpToDataIndex(int dataIndex, float scrollerOffset = 0f, float cellOffset = 0f, bool useSpacing = true,
            TweenType tweenType = TweenType.immediate, float tweenTime = 0f, Action jumpComplete = null)
        {
            if (dataIndex < 0 || dataIndex >= _cellViewSizeArray.Count) return;
            float cellSize = _cellViewSizeArray[dataIndex] + (useSpacing ? spacing : 0f);
            float cellStart = PaddingStart + _cellViewOffsetArray[dataIndex] - _cellViewSizeArray[dataIndex];
            float target = cellStart - scrollerOffset * ScrollRectSize + cellOffset * cellSize + _contentOffset;
            if (tweenType == TweenType.immediate || tweenTime <= 0f)
            {
                ScrollPosition = target;
                if (jumpComplete != null) jumpComplete();
                return;
            }
            StartCoroutine(TweenPosition(tweenType, tweenTime, ScrollPosition, target, jumpComplete));
        }

        private IEnumerator TweenPosition(TweenType tweenType, float time, float from, float to, Action jumpComplete)
        {
            if (scrollerTweeningChanged != null) scrollerTweeningChanged(this, true);
            for (float elapsed = 0f; elapsed < time; elapsed += Time.deltaTime)
            {
                ScrollPosition = from + (to - from) * Ease(tweenType, elapsed / time);
                yield return null;
            }
            ScrollPosition = to;
            if (scrollerTweeningChanged != null) scrollerTweeningChanged(this, false);
            if (jumpComplete != null) jumpComplete();
        }

        private static float Ease(TweenType tweenType, float t)
        {
            switch (tweenType)
            {
                case TweenType.easeInQuad: return t * t;
                case TweenType.easeOutQuad: return t * (2f - t);
                case TweenType.easeInOutQuad: return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
                default: return t;
            }
        }

        private void Snap()
        {
            if (_cellViewSizeArray.Count == 0) return;
            _snapJumping = true;
            int index = GetCellViewIndexAtPosition(_scrollPosition + ScrollRectSize * snapWatchOffset);
            JumpToDataIndex(index, snapJumpToOffset, snapCellCenterOffset, snapUseCellSpacing, snapTweenType, snapTweenTime, () =>
            {
                _snapJumping = false;
                _settled = true;
                if (scrollerSnapped != null) scrollerSnapped(this, index, index);
            });
        }

        private void OnScrollRectValueChanged(Vector2 value)
        {
            _scrollPosition = ScrollSize * (Vertical ? 1f - value.y : value.x);
            _settled = false;
            RefreshVisibleCellViews();
            if (scrollerScrolled != null) scrollerScrolled(this, value, _scrollPosition);
        }

        // Shows the cells between the scroll position and the far edge of the view, recycling the rest.
        private void RefreshVisibleCellViews()
        {
            _startIndex = Mathf.Max(0, GetCellViewIndexAtPosition(_scrollPosition));
            _endIndex = GetCellViewIndexAtPosition(_scrollPosition + ScrollRectSize);
            foreach (EnhancedScrollerCellView cellView in _activeCellViews.ToArray())
            {
                if (cellView.dataIndex < _startIndex || cellView.dataIndex > _endIndex) Recycle(cellView);
            }
            for (int i = _startIndex; i <= _endIndex && _delegate != null; i++)
            {
                if (_activeCellViews.Exists(v => v.dataIndex == i)) continue;
                // The cell index and the data index are always the same here because this stub has
                // no looping; in EnhancedScroller they differ when Loop is on.
                EnhancedScrollerCellView cellView = _delegate.GetCellView(this, i, i);
                if (cellView == null) continue;
                cellView.cellIndex = i;
                cellView.dataIndex = i;
                cellView.active = true;
                Place(cellView, PaddingStart + _cellViewOffsetArray[i] - _cellViewSizeArray[i], _cellViewSizeArray[i]);
                _activeCellViews.Add(cellView);
                if (cellViewVisibilityChanged != null) cellViewVisibilityChanged(cellView);
            }
        }

        /// <summary>
        /// Cells are placed by setting their anchored position and size directly, whereas
        /// EnhancedScroller lays them out under a layout group with padder elements at both ends.
        /// </summary>
        private void Place(EnhancedScrollerCellView cellView, float start, float size)
        {
            RectTransform rectTransform = cellView.transform as RectTransform;
            if (rectTransform == null) return;
            Vector2 sizeDelta = rectTransform.sizeDelta;
            if (Vertical) sizeDelta.y = size; else sizeDelta.x = size;
            rectTransform.sizeDelta = sizeDelta;
            rectTransform.anchoredPosition = Vertical ? new Vector2(rectTransform.anchoredPosition.x, -start) : new Vector2(start, rectTransform.anchoredPosition.y);
        }

        private void Recycle(EnhancedScrollerCellView cellView)
        {
            _activeCellViews.Remove(cellView);
            if (cellView == null) return;
            cellView.active = false;
            cellView.gameObject.SetActive(false);
            _recycledCellViews.Add(cellView);
            if (cellViewVisibilityChanged != null) cellViewVisibilityChanged(cellView);
        }

        protected virtual void Update()
        {
            bool scrolling = Mathf.Abs(LinearVelocity) > 0f;
            if (scrolling != _scrolling)
            {
                _scrolling = scrolling;
                if (scrollerScrollingChanged != null) scrollerScrollingChanged(this, scrolling);
            }
            // The snapVelocityThreshold field is never read, so a snap starts only once the
            // velocity is exactly zero, whereas EnhancedScroller snaps as soon as the speed drops
            // below that threshold.
            if (!scrolling && snapping && !_snapJumping && !_settled) Snap();
        }
    }
}
