/*
 * Displays one leaderboard reward rule: a rank or rank range and three reward amounts. UpdateData
 * stores a LeaderboardRuleData and redraws the cell. RefreshCellView fills the rank text and the
 * diamond, coin and item slots, reading the first three entries of the inspector arrays by index.
 */
using EnhancedUI.EnhancedScroller;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.UI.Lobby.Leaderboard
{
    public class LeaderboardRuleCellView : EnhancedScrollerCellView
    {
        [SerializeField]
        private Text m_Rank;
        private LeaderboardRuleData mData;
        
        [SerializeField]
        private GameObject[] m_RewardRoots   = new GameObject[0];
        
        [SerializeField]
        private Text[]       m_RewardCounts  = new Text[0];

        public void UpdateData(LeaderboardRuleData _data)
        {
            mData   = _data;
            RefreshCellView();
        }
        
        public override void RefreshCellView()
        {
            // A range row such as 11–20 shows both ranks; a single rank (or EndRank 0) shows one.
            m_Rank.text = mData.StartRank == mData.EndRank || mData.EndRank == 0
                ? Localization.GetFormat("共用排名/{0}", mData.StartRank)
                : Localization.GetFormat("共用排名/{0}_{1}", mData.StartRank, mData.EndRank);
            // Both arrays need at least three entries, in diamond, coin, item order. Shorter
            // arrays throw IndexOutOfRangeException here.
            SetReward(m_RewardRoots[0], m_RewardCounts[0], mData.Diamonds);
            SetReward(m_RewardRoots[1], m_RewardCounts[1], mData.Coins);
            SetReward(m_RewardRoots[2], m_RewardCounts[2], mData.Items);
        }

        /// <summary>
        /// A slot is shown for any non-zero count. Positive counts print the number; anything else
        /// prints "---". So the -1 values from LeaderboardRuleModel show a visible slot with "---",
        /// while 0 hides the slot.
        /// </summary>
        private void SetReward(GameObject _root, Text _countTxt, int _count)
        {
            _root.SetActive(_count < 0 || _count > 0);
            _countTxt.text  = _count > 0 ? _count.ToString() : "---";
        }


        [System.Serializable]
        private class RewardContent
        {
            [SerializeField]
            private GameObject m_Root;
            
            [SerializeField]
            private Text m_RewardCount;

            private void UpdateData(int _count)
            {
                
            }            
        }
    }
}
