/*
 * Picks lobby chat broadcasts from the player's data. Check first raises a beginner tip while the
 * player's level is below 10, then separately scans the missions for one to announce. Both checks
 * read ClientData.Instance and only fire LobbyEventDispatcher events. Check ignores their bool
 * results, so one call can send both a tip and a mission broadcast.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ixvirex.UI.Lobby.Chat
{
    public class BroadcastModel
    {
        public static void Check()
        {
            CheckBeginnerStatus();
            CheckMission();
        }

        /// <summary>
        /// Sends the tip numbered one above the current level, so level 0 gives tip 1 and level 9
        /// gives tip 10. Level 10 and up sends nothing and returns false.
        /// </summary>
        private static bool CheckBeginnerStatus()
        {
            int level = ClientData.Instance.UserData.level;
            if (level < 10)
            {
                LobbyEventDispatcher.OnBeginnerTipBroadcast(level + 1);
                return true;
            }

            return false;
        }

        private static bool CheckMission()
        {
            Dictionary<string, MissionData>.ValueCollection missions = ClientData.Instance.Missions.Values;
			// Order: Complete first, then NotComplete or Progressing, then GotReward, then by
			// check order; the first match broadcasts and ends the loop.
			List<MissionData> data = missions.Where(_ => _.Detail != null && _.Detail.系統通知 && _.State != MissionState.Disable)
			                                 .OrderByDescending(_ => _.State == MissionState.Complete)
			                                 .ThenByDescending(_ => _.State == MissionState.NotComplete || _.State == MissionState.Progressing)
			                                 .ThenByDescending(_ => _.State == MissionState.GotReward)
			                                 .ThenBy(_ => _.Detail.檢查順序)
			                                 .ToList();

			int length = data.Count;
            for (int i = 0; i < length; i++)
            {
                MissionData mission = data[i];
                // The cast assumes 任務類型 holds a MissionType value. A NotComplete, Progressing or
                // GotReward mission whose type is not Daily or Limit matches no branch, so the
                // loop moves on to the next mission instead of stopping.
                MissionType type = (MissionType)mission.Detail.任務類型;
                if (mission.State == MissionState.Complete)
                {
                    LobbyEventDispatcher.OnMissionBroadcast(type, mission.Detail.Id);
                    return true;
                }

                if (mission.State == MissionState.NotComplete ||
                    mission.State == MissionState.Progressing)
                {
                    if (type == MissionType.Daily ||
                        type == MissionType.Limit)
                    {
                        LobbyEventDispatcher.OnMissionProgressingBroadcast(mission.Detail.Id, mission.CurrentProgress, mission.TargetProgress);
                        return true;
                    }
                }

                if (mission.State == MissionState.GotReward)
                {
                    if (type == MissionType.Daily ||
                        type == MissionType.Limit)
                    {
                        // The countdown is the cached expiry shifted by the server time offset,
                        // minus the current UTC time. For example, if expiry plus offset falls 90
                        // minutes after DateTime.UtcNow, the span is 90 minutes; a moment already
                        // past gives a negative span.
                        DateTime dateTime = mission.CachedUntilDateTime + ClientData.Instance.ServerTimeSpan;
                        TimeSpan passdedTime = dateTime - DateTime.UtcNow;
                        LobbyEventDispatcher.OnMissionResetBroadcast(type, mission.Detail.Id, passdedTime);
                        return true;
                    }
                }
            }
            // Reached when the filtered list is empty or no mission fits any branch.
            return false;
        }
    }
}
