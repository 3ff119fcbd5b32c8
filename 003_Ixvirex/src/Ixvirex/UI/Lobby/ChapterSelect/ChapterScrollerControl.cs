/*
 * Drives the snapping chapter section list built on EnhancedScroller. As the scroller's delegate
 * it makes fixed-height cells from ChapterModel data. It also tracks the visible cells so each
 * snap or scroll start can pass them the snapped data index, with -1 meaning none. LoadData
 * reloads the model for a role and jumps to the requested section. Clicking a different cell also
 * jumps to it, with snapping switched off during the jump and back on when it ends. Event_Snapped
 * and Event_OnBeginDrag report snaps and the start of scrolling or tweening.
 */
using EnhancedUI;
using EnhancedUI.EnhancedScroller;
using Ixvirex.UI.Lobby.ChapterSelect;
using UnityEngine;
using UnityEngine.EventSystems;
using System;

namespace Ixvirex.UI.Lobby.ChapterSelect {
    public class ChapterScrollerControl : MonoBehaviour, EnhancedUI.EnhancedScroller.IEnhancedScrollerDelegate, IBeginDragHandler, IEndDragHandler {
        /// <summary>
        /// Height of every cell, also used to size the bottom padding.
        /// </summary>
        const int CELL_HEIGHT = 440;
        [SerializeField] private EnhancedScroller m_Scroller;
        [SerializeField] private RectTransform m_ScrollRectTrans;
        [SerializeField] private ChapterListCell m_CellPrefab;
        /// <summary>
        /// Visible cells, kept current by OnCellViewVisibilityChanged; only these get SnapCheck
        /// calls.
        /// </summary>
        SmallList<ChapterListCell> mCellListForSnapEffect = new SmallList<ChapterListCell>();
        /// <summary>
        /// Data index last sent to the cells. -1 means no cell is snapped, and LoadData resets it.
        /// </summary>
        int mLastSnappedDataIndex = -1;
        private RoleData mRole;

        public event Action<int> Event_Snapped = (a) => { };
        public event Action Event_OnBeginDrag = () => { };

        private ChapterModel mChapterModel { get { return ChapterModel.Instance; } }

        void Awake() {
            m_Scroller.scrollerSnapped = OnScrollerSnapped;
            m_Scroller.scrollerScrollingChanged = OnScrollerScrollingChanged;
            m_Scroller.scrollerTweeningChanged = OnScrollerTweeningChangedDelegate;
            m_Scroller.cellViewVisibilityChanged = OnCellViewVisibilityChanged;
            m_Scroller.Delegate = this;
        }

        void Start() {
            var scrollerSize = m_ScrollRectTrans.GetSize().y;
            // Padding of viewport height minus one cell lets the list scroll the last cell to the
            // top. E.g. a viewport 1100 tall gives 660 padding.
            m_Scroller.padding.bottom = (int)scrollerSize - CELL_HEIGHT;
        }

        void OnDestroy() {
            m_Scroller.scrollerSnapped = null;
            m_Scroller.scrollerScrollingChanged = null;
            m_Scroller.scrollerTweeningChanged = null;
            m_Scroller.cellViewVisibilityChanged = null;
            m_Scroller.Delegate = null;
        }

        void OnScrollerSnapped(EnhancedScroller _scroller, int _cellIndex, int _dataIndex) {
            SnapCell(_dataIndex);
            Event_Snapped(_dataIndex);
        }

        void OnScrollerScrollingChanged(EnhancedScroller _scroller, bool _scrolling) {
            if (_scrolling) {
                // While scrolling no cell counts as snapped, so -1 goes to every visible cell.
                SnapCell(-1);
                Event_OnBeginDrag();
            }
        }

        void OnScrollerTweeningChangedDelegate(EnhancedScroller _scroller, bool _tweening) {
            if (_tweening) {
                Event_OnBeginDrag();
            }
        }

        void Cell_Event_OnClick(ChapterListCell _cell) {
            // click on same cell
            if (mLastSnappedDataIndex == _cell.dataIndex) return;
            JumpTo(_cell.dataIndex);
        }

        void OnJumpDone() {
            // JumpTo turned snapping off so the scroller does not snap mid-jump; it resumes here.
            m_Scroller.snapping = true;
        }

        void OnCellViewVisibilityChanged(EnhancedScrollerCellView _cellView) {
            var e = _cellView as ChapterListCell;
            // Active cells are added once, and any other visibility change removes the cell from
            // the list.
            if (_cellView.active && !mCellListForSnapEffect.Contains(e)) {
                mCellListForSnapEffect.Add(e);
            } else {
                mCellListForSnapEffect.Remove(e);
            }
        }

        void SnapCell(int _dataIndex) {
            // Repeated calls with the same index do nothing, so cells hear only about changes.
            if (mLastSnappedDataIndex != _dataIndex) {
                mLastSnappedDataIndex = _dataIndex;
                for (var i = 0; i < mCellListForSnapEffect.Count; i++) {
                    mCellListForSnapEffect[i].SnapCheck(_dataIndex);
                }
            }
        }

        void JumpTo(int _dataIndex) {
            m_Scroller.snapping = false;
            // Uses the scroller's own snap settings so the jump lands where a snap would, and
            // OnJumpDone restores snapping at the end.
            m_Scroller.JumpToDataIndex(_dataIndex, 0f, m_Scroller.snapCellCenterOffset, m_Scroller.snapUseCellSpacing, m_Scroller.snapTweenType, m_Scroller.snapTweenTime, OnJumpDone);
        }

        public void LoadData(string _role, int _chapter, int _section) {
            ChapterModel.Instance.LoadData(_role);
            mRole = global::ClientData.Instance.Roles[_role];
            m_Scroller.ReloadData();
            // Reset after reloading so the next snap reaches all cells even if it lands on the old
            // index.
            mLastSnappedDataIndex = -1;
            var dataIndex = ChapterModel.Instance.GetSectionIndex(_chapter, _section);
            JumpTo(dataIndex);
        }

        int GetRoleFirePower() {
            if (mRole == null) return 0;
            // A null role gives 0; otherwise the parameter is rounded to an int and passed to each
            // cell.
            return Mathf.RoundToInt(mRole.GetParameterValue(RoleData.Parameter.RoleFirePower));
        }

        #region EnhancedScroller Handlers
        public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex) {
            var view = scroller.GetCellView(m_CellPrefab) as ChapterListCell;
            view.SetData(dataIndex, mChapterModel.Datas[dataIndex], GetRoleFirePower());
            return view;
        }
        public int GetNumberOfCells(EnhancedScroller scroller) {
            return (mChapterModel.Datas.Count);
        }
        public float GetCellViewSize(EnhancedScroller scroller, int dataIndex) {
            return CELL_HEIGHT;
        }
        public EnhancedScrollerCellView InstantiateCellView(EnhancedScroller scroller, EnhancedScrollerCellView prefab) {
            var view = GameObject.Instantiate(m_CellPrefab);
            // Attached once when a cell is created, not on each GetCellView call.
            view.Event_OnClick += Cell_Event_OnClick;
            return view;
        }

        #endregion
        #region IBeginDragHandler, IEndDragHandler
        public void OnBeginDrag(PointerEventData _data) {
            // Snapping stays off while dragging and resumes on release.
            m_Scroller.snapping = false;
        }
        public void OnEndDrag(PointerEventData _data) {
            m_Scroller.snapping = true;
        }
        #endregion
    }
}
