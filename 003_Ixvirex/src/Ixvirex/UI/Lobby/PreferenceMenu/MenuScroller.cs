/*
 * EnhancedScroller delegate that lists rows of CellViewGroupVO and forwards a selected data index
 * to OnClickCallback. The scroller recycles cell views, so GetCellView subscribes each view's
 * click event only the first time it sees that view, tracked through mCellViewList, and then
 * refills the view with the row's data.
 */
using Ixvirex.UI.NormalScroller;
using EnhancedUI.EnhancedScroller;
using System;
using UnityEngine;

namespace Ixvirex.UI.Lobby.PreferenceMenu
{
    public class MenuScroller : ScrollerPanelBase, IEnhancedScrollerDelegate
    {
        public Action<int> OnClickCallback;

        private EnhancedUI.SmallList<CellViewGroupVO> mData = new EnhancedUI.SmallList<CellViewGroupVO>();

        protected override void SetPadding() { }

        public override int GetNumberOfCells(EnhancedScroller _scroller)
        {
            return mData.Count;
        }

        public override EnhancedScrollerCellView GetCellView(EnhancedScroller _scroller, int _dataIndex, int _cellIndex)
        {
            CellViewGroupVO data = mData[_dataIndex];
            CellViewGroup cellView = m_Scroller.GetCellView(m_ItemPrefab) as CellViewGroup;
            if (!mCellViewList.Contains(cellView))
            {
                mCellViewList.Add(cellView);
                cellView.Event_OnClick += OnSelectContent;
            }
            cellView.SetData(data);
            return cellView;
        }

        protected override void ScrolledCallback(EnhancedScroller _scroller, Vector2 _delta, float _scrollPosition)
        {

        }

        protected override void OnSelectContent(int _dataIndex)
        {
            if (OnClickCallback != null)
            {
                OnClickCallback(_dataIndex);
            }
        }

        public void LoadTestData()
        {
            // Sets itself as the scroller's delegate before building the rows and reloading.
            m_Scroller.Delegate = this;
            mData.Clear();

            int totalItem = 6;
            // With 6 items there are 3 rows and lastRowCount is 2. Rows 0 and 1 hold 3 cells, row
            // 2 holds 2, and cell j of row i gets data index i * 2 + j.
            int totalRow = Mathf.CeilToInt(totalItem / 2.0f);
            int lastRowCount = (2 - (totalItem % 2));
            for (int i = 0; i < totalRow; i++)
            {
                int itemCount = (i + 1 < totalRow) ? 3 : lastRowCount;
                CellViewVO[] dataList = new CellViewVO[itemCount];
                for (int j = 0; j < itemCount; j++)
                {
                    var item = new CellViewVO(i * 2 + j);
                    dataList[j] = item;
                }
                CellViewGroupVO groupData = new CellViewGroupVO(itemCount, i, dataList);
                mData.Add(groupData);
            }
            m_Scroller.ReloadData();
        }
    }
}
