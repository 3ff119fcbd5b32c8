/*
 * Builds a fixed reward table once in the constructor and returns it for any rank group.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Ixvirex.UI.Lobby.Leaderboard
{
    public class LeaderboardRuleModel
    {
        private List<LeaderboardRuleData>       mDefaultData    = new List<LeaderboardRuleData>();
        public LeaderboardRuleModel()
        {
            // Ranks 1 to 10 each get their own row, then come the ranges 11–20 and 21–100. That
            // makes twelve rows, with every reward set to -1.
            for (var i = 1; i <= 10; ++i)
            {
                mDefaultData.Add(new LeaderboardRuleData(i, -1, -1, -1));
            }

            mDefaultData.Add(new LeaderboardRuleData(11, 20, -1, -1, -1));
            mDefaultData.Add(new LeaderboardRuleData(21, 100, -1, -1, -1));
        }

        /// <summary>
        /// Every RankGroupType value, listed or not, returns the same list instance. A caller that
        /// changes the list changes it for all groups.
        /// </summary>
        public List<LeaderboardRuleData> GetRankGroup (RankGroupType _type)
        {
            switch (_type)
            {
                case RankGroupType.Bronze: return mDefaultData;
                case RankGroupType.Silver: return mDefaultData;
                case RankGroupType.Gold: return mDefaultData;
                case RankGroupType.Platinum: return mDefaultData;
                case RankGroupType.Diamond: return mDefaultData;
            }

            return mDefaultData;
        }
    }
}
