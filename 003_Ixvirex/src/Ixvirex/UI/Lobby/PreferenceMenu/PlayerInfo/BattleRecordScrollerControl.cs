/*
 * Supplies BattleRecordModel entries to an EnhancedScroller by acting as its delegate. Start
 * creates the model and registers this object with the scroller. LoadData refills the model and
 * asks the scroller to reload, and the scroller then calls back for the cell count, each cell's
 * size and each cell view. GetCellView picks the prefab by the entry's Type, names the view and
 * passes the entry into it.
 */
using UnityEngine;
using EnhancedUI.EnhancedScroller;

namespace Ixvirex.UI.Lobby.PreferenceMenu.PlayerInfo
{
    class BattleRecordScrollerControl : MonoBehaviour, IEnhancedScrollerDelegate
    {
        [SerializeField]
        private EnhancedScroller m_Scroller;
        [SerializeField]
        private EnhancedScrollerCellView m_SubTitleCellViewPrefab;
        [SerializeField]
        private EnhancedScrollerCellView m_RowCellViewPrefab;
        [SerializeField]
        private EnhancedScrollerCellView m_SplitLineCellViewPrefab;
        [SerializeField]
        private EnhancedScrollerCellView m_RankCellViewPrefab;

        private BattleRecordModel mModel;

        private void Start()
        {
            mModel = new BattleRecordModel();
            m_Scroller.Delegate = this;
        }

        /// <summary>
        /// Needs Start to have run first, because mModel is only created there.
        /// </summary>
        public void LoadData(ClientData.PlayerDetailData _playerData)
        {
            mModel.LoadData(_playerData);
            m_Scroller.ReloadData();
        }

        #region Implement IEnhanceScrollerDelegate

        public int GetNumberOfCells(EnhancedScroller scroller)
        {
            return mModel.Data.Count;
        }

        public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
        {
            // dataIndex indexes the model list directly, so sizes follow the order LoadData built.
            return mModel.Data[dataIndex].Size;
        }

        public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
        {
            CellView cell = null;
            var data = mModel.Data[dataIndex];
            // Each prefab must carry the CellView subclass its branch casts to. The entry's Title
            // goes into the view's name, giving "[row] " plus the row title.
            if (data.Type == BattleRecordModel.CellType.Row)
            {
                cell = m_Scroller.GetCellView(m_RowCellViewPrefab) as CellView_Row;
                cell.name = string.Format("[row] {0}", (data as BattleRecordModel.RowData).Title);
            }
            else if (data.Type == BattleRecordModel.CellType.SubTitle)
            {
                cell = m_Scroller.GetCellView(m_SubTitleCellViewPrefab) as CellView_SubTitle;
                cell.name = string.Format("[sub title] {0}", (data as BattleRecordModel.SubTitleData).Title);
            }
            else if (data.Type == BattleRecordModel.CellType.RankInfo)
            {
                cell = m_Scroller.GetCellView(m_RankCellViewPrefab) as CellView_Rank;
                cell.name = "[rank info] {0}";
            }
            else
            {
                cell = m_Scroller.GetCellView(m_SplitLineCellViewPrefab) as CellView_SplitLine;
                cell.name = "[split line]";
            }
            // The scroller hands out views per prefab, and a view can serve another index later,
            // so data is set on every request.
            cell.SetData(data);
            return cell;
        }

        public EnhancedScrollerCellView InstantiateCellView(EnhancedScroller scroller, EnhancedScrollerCellView prefab)
        {
            return null;
        }

        #endregion
    }
}
