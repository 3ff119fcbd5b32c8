using System;
using EnhancedUI.EnhancedScroller;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.UI.NormalScroller
{

    /// <summary>
    /// Base for a snapping scroll list that reports which cell is selected. Subclasses supply the
    /// cell count and views; the delegate defaults here return 0 cells and null views.
    /// </summary>
    public class ScrollerPanelBase : MonoBehaviour, IEnhancedScrollerDelegate {

        #region ### Field ###
        [SerializeField]
        protected ScrollerContentBase m_ItemPrefab;
        [SerializeField]
        protected EnhancedScroller    m_Scroller;
        [SerializeField]
        protected ScrollRect          m_ScrollRect;
        [SerializeField]
        protected float               m_CellSize;

        protected bool   mIsSnapped;
        protected int    mTopDataIndex;
        protected System.Collections.Generic.List<ScrollerContentBase> mCellViewList = new System.Collections.Generic.List<ScrollerContentBase>();

        #endregion

        #region ### Properties ###

        #endregion

        #region ### Event ###
        /// <summary>
        /// Snapped 事件
        /// </summary>
        public event System.Action<int> Event_Snapped;
        public event System.Action      Event_Unfocus;
        #endregion

        #region ### Function ###
        // Use this for initialization

        protected virtual void Awake() {
            // Plain assignment replaces any scrolled or snapped delegate already set on the
            // scroller, so this panel must be its only listener.
            m_Scroller.scrollerScrolled = ScrolledCallback;
            m_Scroller.scrollerSnapped  = SnapCallback;
        }

        protected virtual void Start() {
            // 顶部的介面跟底部有間隔
            SetPadding();
        }

        /// <summary>
        /// 設置padding
        /// </summary>
        protected virtual void SetPadding() {
            // 把底部的padding縮小
            var scrollRectTrans = m_ScrollRect.GetComponent<RectTransform>();
            // Bottom padding is the viewport height minus one cell, so the last cell can scroll up
            // to the top slot. For example, a 600 high view with 100 cells gets 500 padding.
            var scrollerHeight  = scrollRectTrans.GetHeight() - m_CellSize;

            var old = m_Scroller.padding;
            old.bottom   = Mathf.RoundToInt(scrollerHeight);
            m_Scroller.padding = old;
        }

        #region ### EnhancedScrollerUI Delegate ###

        /// <summary>
        /// 依照信息長度回應cell數量 ( 載入幾個cell )
        /// </summary>
        public virtual int GetNumberOfCells(EnhancedScroller _scroller) {
            return 0;
        }

        /// <summary>
        /// 回應顯示寬度或高度（依照滾動面板而定）
        /// </summary>
        public virtual float GetCellViewSize(EnhancedScroller _scroller, int _dataIndex) {
            return m_CellSize;
        }

        /// <summary>
        /// 初始化cell資料
        /// </summary>
        public virtual EnhancedScrollerCellView InstantiateCellView(EnhancedScroller scroller, EnhancedScrollerCellView prefab) {
            return null;
        }

        /// <summary>
        /// 新的cell要呈現時
        /// </summary>
        public virtual EnhancedScrollerCellView GetCellView(EnhancedScroller _scroller, int _dataIndex, int _cellIndex) {
            return null;
        }
        #endregion

        #region ### Event Trigger ###

        public virtual void OnBeginDrag(UnityEngine.EventSystems.BaseEventData _data) {
            // Turns snapping off while dragging so the list follows the finger freely.
            m_Scroller.snapping = false;
        }

        public virtual void OnEndDrag(UnityEngine.EventSystems.BaseEventData _data) {
            // 拖曳後需每跳一格，所以不能pass掉停下來那次的delta = 0
            m_Scroller.snapping = true;
        }

        #endregion

        #region ### Event Callback ###

        /// <summary>
        /// 當選到某個cell給回呼出去
        /// </summary>
        protected virtual void OnSnap(int _dataIndex) {
            // Cells are told first, then outside listeners.
            foreach (var cell in mCellViewList) {
                cell.OnSnap(_dataIndex);
            }
            // callback call
            if (Event_Snapped != null) {
                Event_Snapped(_dataIndex);
            }
        }

        protected virtual void UnFocus() {
            // 移動時要讓正選中的物件失去focus
            foreach (var cell in mCellViewList) {
                cell.Unfocus();
            }

            // callback call
            if (Event_Unfocus != null) {
                Event_Unfocus();
            }
        }

        /// <summary>
        /// Scroller的回呼
        /// This event is called whenever the scroller scrolls
        /// </summary>
        /// <remarks>
        /// EnhancedScroller 會一直回呼是否有scroll
        /// snapping = false 才有free scrolling
        /// </remarks>
        protected virtual void ScrolledCallback(EnhancedScroller _scroller, Vector2 _delta, float _scrollPosition) {
            // The cell at the current scroll position is treated as the selection candidate.
            int topIndex = m_Scroller.GetCellViewIndexAtPosition(_scrollPosition);
            bool notMoving = false;
            // The scroller is pulled towards the top with a fierce enough pull, that it will fake free scroll to show the animation and then snap
            if (_scrollPosition == 0 || 0.9998f <= _delta.y) {
                m_ScrollRect.StopMovement();
                notMoving = true;
                OnSnap(0);
            }
            // The scroller is pulled towards the bottom with a fierce enough pull, that it will fake free scroll to show the animation and then snap
            else if (topIndex + 1 == m_Scroller.NumberOfCells) {
                // 最下方的底部為padding bottom
                float remain = _scrollPosition + m_CellSize + m_Scroller.padding.bottom;
                // On the last cell, stop and select when the movement has almost died, or when the
                // cell's bottom plus padding passes the content height. Ceil and Floor allow for
                // fractional sizes.
                if (0.0001f >= _delta.y || Mathf.Ceil(remain) > Mathf.Floor(m_ScrollRect.content.GetHeight())) {
                    m_ScrollRect.StopMovement();
                    notMoving = true;
                    OnSnap(topIndex);
                }
            }

            // Unfocus fires only when a snapped list starts moving again, so it fires once per
            // move.
            if (mIsSnapped && !notMoving) {
                UnFocus();
            }
            mIsSnapped    = notMoving;
            mTopDataIndex = topIndex;
        }

        /// <summary>
        /// Snap the scroller to a specific cell
        /// </summary>
        protected virtual void SnapCallback(EnhancedScroller _scroller, int _cellIndex, int _dataIndex) {
            m_ScrollRect.inertia = true;
            // ScrolledCallback may already have snapped and called OnSnap, so the scroller's own
            // snap is skipped.
            if (mIsSnapped) {
                return; // 避免重複回呼
            }
            mIsSnapped = true;
            OnSnap(_dataIndex);
        }

        /// <summary>
        /// 點選某個cell跳複數格時的callback
        /// </summary>
        protected virtual void JumpCompleted() {
            m_ScrollRect.inertia = true;
            // Selects the top index last recorded by ScrolledCallback, which is where the jump
            // stopped.
            mIsSnapped    = true;
            // 切按鈕
            OnSnap(mTopDataIndex);
        }
        #endregion

        #region ### Operation ###

        /// <summary>
        /// 滑到目標cell
        /// </summary>
        protected virtual void OnSelectContent(int _dataIndex) {
            // Snapping stays off during the jump so the snap pull does not fight the tween.
            m_Scroller.snapping = false;
            m_Scroller.JumpToDataIndex(_dataIndex, 0, 0, false, m_Scroller.snapTweenType, m_Scroller.snapTweenTime, JumpCompleted);
        }
        #endregion

        public virtual void Clear() 
        {}
        #endregion
    }
}
