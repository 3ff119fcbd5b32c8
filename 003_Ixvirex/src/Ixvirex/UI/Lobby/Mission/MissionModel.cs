/*
 * Builds the sorted list of missions shown in a mission panel. GetMissionList walks the static
 * mission table and keeps entries whose type is requested, that the client has data for, that are
 * visible and whose prerequisites pass IsFrontMissionComplete, then sorts with CompareCellData and
 * reverses. The comparers are written for ascending order, so after the reverse Archivement
 * missions come first, then Complete, other states, and GotReward last, with ties ordered by group
 * and then Id ascending.
 */
using Ixvirex.UI.Lobby.Mission.DailyMission;
using System.Collections.Generic;
using System.Linq;

namespace Ixvirex.UI.Lobby.Mission
{
    public class MissionModel
    {
        public static List<MissionListPanel.CellData> GetMissionList(HashSet<int> _missionType)
        {
            var clientMissions = ClientData.Instance.Missions;
            var list = new List<MissionListPanel.CellData>();

            foreach (var mission in Data.Mission.rawData.Values)
            {
                // 傳進來的任務類型, 不包含此任務
                if (!_missionType.Contains(mission.任務類型))
                {
                    continue;
                }

                // 查任務狀態, 沒有此筆資料
                if (!clientMissions.ContainsKey(mission.Id))
                {
                    continue;
                }

                // 此任務不需要顯示
                var clientData = clientMissions[mission.Id];
                if (!clientData.Visible)
                {
                    continue;
                }

                // 前置任務異常
                if (!IsFrontMissionComplete(mission))
                {
                    continue;
                }

                var cellData = new MissionListPanel.CellData();
                cellData.mission = mission;
                cellData.Detail = clientData;
                list.Add(cellData);
            }

            // Sort is ascending by CompareCellData and Reverse flips every rule, e.g. a Complete
            // mission that compares as 1 against a Progressing one ends above it.
            list.Sort(CompareCellData);
            list.Reverse();
            return list;
        }

        static bool IsFrontMissionComplete(Data_Mission _mission)
        {
            // 前置任務 holds prerequisite mission ids separated by newlines; an empty value means no
            // prerequisites.
            if (string.IsNullOrEmpty(_mission.前置任務))
            {
                return true;
            }
            var frontList = _mission.前置任務.Split('\n').ToList();
            for (int i = 0; i < frontList.Count; i++)
            {
                MissionData clientData = null;

                if (!ClientData.Instance.Missions.TryGetValue(frontList[i], out clientData))
                {
                    // 沒有此任務
                    continue;
                }

                if (clientData.Detail == null)
                {
                    // 沒有此任務的明細
                    continue;
                }

                if (clientData.Detail.群組 != _mission.群組)
                {
                    // 生命體與周常的前置任務都是每月的任務
                    // 當生命體與周常前置任務相同的時候,前置正常
                    // 如果前置任務是生命體, 會導致此任務永遠鎖住
                    continue;
                }

                // Any checked prerequisite in NotComplete, Progressing or Disable blocks the
                // mission; other states pass. For "A\nB" with A in GotReward and B Progressing,
                // the result is false.
                switch (clientData.State)
                {
                    case MissionState.NotComplete:
                    case MissionState.Progressing:
                    case MissionState.Disable:
                        return false;
                }
            }
            return true;
        }

        static int CompareCellData(MissionListPanel.CellData _aData, MissionListPanel.CellData _bData)
        {
            bool aIsNull = _bData == null;
            bool bIsNull = _aData == null;

            if (aIsNull && bIsNull) { return 0; }
            if (bIsNull) { return 1; }
            if (aIsNull) { return -1; }

            // 生命體
            bool isALife = _aData.mission.任務類型 == (int)MissionType.Archivement;
            bool isBLife = _bData.mission.任務類型 == (int)MissionType.Archivement;
            if (isALife && !isBLife)
            {
                return 1;
            }

            if (!isALife && isBLife)
            {
                return -1;
            }

            // Reached only when both or neither are Archivement missions.
            int detailCompare = CompareByDetailState(_aData.Detail, _bData.Detail);
            if (detailCompare != 0)
            {
                return detailCompare;
            }

            // 日週月
            string aGroup = _aData.mission.群組;
            string bGroup = _bData.mission.群組;
            if (aGroup != bGroup)
            {
                // Arguments are swapped so this sorts descending before the reverse, leaving
                // groups and then Ids ascending in the result; as strings, Id "10" comes before
                // "9".
                return bGroup.CompareTo(aGroup);
            }

            return _bData.mission.Id.CompareTo(_aData.mission.Id);
        }

        static int CompareByDetailState(MissionData aData, MissionData bData)
        {
            MissionState aState = aData.State;
            MissionState bState = bData.State;

            // Only GotReward (lowest, so it sinks after the reverse) and Complete (highest) are
            // ranked, GotReward checked first; any other differing pair ties, so group and Id
            // decide.
            if (aState == bState)
            {
                return 0;
            }

            // 已領走下沉
            if (aState == MissionState.GotReward) { return -1; }
            if (bState == MissionState.GotReward) { return 1; }

            if (aState == MissionState.Complete) { return 1; }
            if (bState == MissionState.Complete) { return -1; }

            if (aState == MissionState.Progressing || bState == MissionState.Progressing)
            {
                return 0;
            }
            return 0;
        }
    }
}
