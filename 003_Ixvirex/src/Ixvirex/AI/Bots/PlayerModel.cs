/*
 * Holds static helpers that answer questions about bots: buff and invincibility checks on a bot's
 * status, and lists of allies a bot can see. Both GetNearbyAllies overloads pick the team list
 * from BotManager, skip the caller and dead bots, and the second also skips allies at or above an
 * HP limit. Each remaining ally is then passed through IsAllyWithinSight, which tests distance
 * first and only then casts a line from head to head.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Ixvirex.AI.Bots
{
    /// <summary>
    /// 提供取得 BOT 玩家的資訊模組
    /// </summary>
    public class PlayerModel
    {
        public static bool HasBuff(IBotData _playerData, BuffStatus _type)
        {
            // A bot with no status object counts as having no buff.
            return _playerData.BotStatus == null ? false : _playerData.BotStatus.HasBuff(_type);
        }

        public static bool IsInvincible(IBotData _playerData)
        {
            // Invincibility at any of the three levels counts; unlike HasBuff, the status here is
            // used without a null check.
            IUnitStatus status = _playerData.BotStatus;
            bool result = status.HasBuff(BuffStatus.Invincible_Lv1) || 
                          status.HasBuff(BuffStatus.Invincible_Lv2) ||
                          status.HasBuff(BuffStatus.Invincible_Lv3);
            return result;
        }

        public static List<int> GetNearbyAllies(int _myRID, int _myTeam, Vector3 _myPos, Vector3 _myHeadPos, float _checkRange)
        {
            List<int> result = new List<int>();
            // Team 1 reads Team1Datas and any other team number reads Team2Datas.
            List<IBotData> list = (_myTeam == 1)? BotManager.Team1Datas : BotManager.Team2Datas;

            for (int i = 0; i < list.Count; ++i)
            {
                IBotData ally = list[i];

                if (ally.RID == _myRID || !ally.IsAlive) { continue; }

                if (IsAllyWithinSight(_myPos, _myHeadPos, _checkRange, ally))
                {
                    result.Add(ally.RID);
                }
            }

            return result;
        }

        public static List<int> GetNearbyAllies(int _myRID, int _myTeam, Vector3 _myPos, Vector3 _myHeadPos, float _checkRange, float _lessThanHP)
        {
            List<int> result = new List<int>();
            List<IBotData> list = (_myTeam == 1) ? BotManager.Team1Datas : BotManager.Team2Datas;

            for (int i = 0; i < list.Count; ++i)
            {
                IBotData ally = list[i];

                if (ally.RID == _myRID || !ally.IsAlive) { continue; }

                // The limit is strict: with _lessThanHP 50, an ally at exactly 50 HP is skipped
                // and one at 49.5 is kept.
                if (ally.HP >= _lessThanHP) { continue; } 

                if (IsAllyWithinSight(_myPos, _myHeadPos, _checkRange, ally))
                {
                    result.Add(ally.RID);
                }
            }

            return result;
        }

        private static bool IsAllyWithinSight(Vector3 _myPos, Vector3 _myHeadPos, float _checkRange, IBotData _ally)
        {
            // The distance runs from the caller's position to the ally's root, and the cheaper
            // distance test comes before the linecast.
            if (Vector3.Distance(_myPos, _ally.Root.transform.position) > _checkRange) { return false; }

            Transform target = _ally.Head;

            RaycastHit hit;
            if (Physics.Linecast(_myHeadPos, target.position, out hit, (int)LayerManager.BotSearchLayer))
            {
                // The first collider hit on the search layers must belong to the ally's Root
                // object itself, so any other collider in between makes the ally count as hidden.
                if (hit.collider.gameObject == _ally.Root)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
