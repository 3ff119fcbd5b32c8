/*
 * Shows the leaderboard reward rules in a scrolling list. Show activates the root and rebuilds the
 * data: it takes the Bronze group from LeaderboardRuleModel, reloads the scroller and scrolls back
 * to the top. The scroller then pulls rows through the delegate methods, binding each
 * LeaderboardRuleData to a recycled or new LeaderboardRuleCellView.
 */
using EnhancedUI.EnhancedScroller;
using System.Collections.Generic;
using UnityEngine;

namespace Ixvirex.UI.Lobby.Leaderboard
{
    public class LeaderboardRulesPanel : MonoBehaviour, IEnhancedScrollerDelegate
    {
        private const float CELL_HEIGHT = 160;

        [SerializeField]
        private GameObject m_Root;
        [SerializeField]
        private EnhancedScroller m_EnhancedScroller;
        [SerializeField]
        private EnhancedScrollerCellView m_CellPrefab;

        private LeaderboardRuleModel mModel = new LeaderboardRuleModel();
        private List<LeaderboardRuleData> mData = new List<LeaderboardRuleData> ();

        private void Awake()
        {
            m_EnhancedScroller.Delegate = this;
        }

        public void Show ()
        {
            m_Root.SetActive(true);
            RubuildData();
        }

        public void Hide ()
        {
            m_Root.SetActive(false);
        }

        private void RubuildData ()
        {
            // mData becomes the model's own list, not a copy.
            mData   = mModel.GetRankGroup(RankGroupType.Bronze);
            m_EnhancedScroller.ReloadData ();

            if(m_EnhancedScroller.ScrollRect != null)
            {
                // A value of 1 puts the list at its top row.
                m_EnhancedScroller.ScrollRect.verticalNormalizedPosition = 1;
            }
        }

        public int GetNumberOfCells(EnhancedScroller scroller)
        {
            return mData.Count;
        }

        public float GetCellViewSize (EnhancedScroller scroller, int dataIndex)
        {
            return CELL_HEIGHT;
        }

        public EnhancedScrollerCellView GetCellView (EnhancedScroller scroller, int dataIndex, int cellIndex)
        {
            // The as cast yields null if m_CellPrefab is not a LeaderboardRuleCellView, and
            // UpdateData would then throw.
            var         cell    = scroller.GetCellView (m_CellPrefab) as LeaderboardRuleCellView;
            var         data    = mData[dataIndex];            
            cell.UpdateData(data);            
            return cell;
        }

        public EnhancedScrollerCellView InstantiateCellView (EnhancedScroller scroller, EnhancedScrollerCellView prefab)
        {
            // Clones m_CellPrefab regardless of the prefab argument.
            return Instantiate(m_CellPrefab).GetComponent<LeaderboardRuleCellView>();
        }
    }
}
