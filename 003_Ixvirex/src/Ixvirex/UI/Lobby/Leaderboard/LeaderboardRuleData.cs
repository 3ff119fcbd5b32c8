/*
 * Holds one reward rule that cannot change after construction: the rank range it covers and its
 * diamond, coin and item amounts.
 */
using UnityEngine;

namespace Ixvirex.UI.Lobby.Leaderboard
{
    public class LeaderboardRuleData
    {
        public int      StartRank   { get; private set; }        
        public int      EndRank     { get; private set; }
        public int      Diamonds    { get; private set; }        
        public int      Coins       { get; private set; }        
        public int      Items       { get; private set; }        
        /// <summary>
        /// Single-rank form. StartRank and EndRank both become _rank, so the cell shows one rank.
        /// </summary>
        public LeaderboardRuleData(int _rank, int _diamonds, int _coins, int _items)
        {
            StartRank   = _rank;
            EndRank     = _rank;

            Diamonds    = _diamonds;            
            Coins       = _coins;            
            Items       = _items;            
        }

        /// <summary>
        /// Range form. For example, (11, 20, ...) covers ranks 11 through 20. Values are stored as
        /// given, with no check that start is below end.
        /// </summary>
        public LeaderboardRuleData(int _startRank, int _endRank, int _diamonds, int _coins, int _items)
        {
            StartRank   = _startRank;
            EndRank     = _endRank;
            Diamonds    = _diamonds;            
            Coins       = _coins;            
            Items       = _items;            
        }
    }
}
