using System.Collections.Generic;
using System.Linq;
using Ixvirex.UI.Lobby.Mission;
using Xunit;

namespace Ixvirex.Tests.Screens
{
    [Collection("NetworkManager")]
    public class MissionTests
    {
        static void Row(string id, int type, string front = "")
        {
            Data.Mission.rawData[id] = new Data_Mission { Id = id, 任務類型 = type, 群組 = "a", 前置任務 = front };
        }

        /// <summary>The test's rows leave the shared table again, for the tests that load the real one.</summary>
        static void DropRows(string prefix)
        {
            foreach (string id in Data.Mission.rawData.Keys.Where(k => k.StartsWith(prefix)).ToList())
                Data.Mission.rawData.Remove(id);
        }

        static string Mission(string id, int progress, int target, int reward, int visible)
        {
            return "{\"mission_id\":\"" + id + "\",\"progress\":" + progress + ",\"target\":" + target + ",\"reward\":" + reward + ",\"visible\":" + visible + "}";
        }

        [Fact]
        public void TheListShowsLifetimeMissionsFirstThenClaimableThenOpenAndClaimedLast()
        {
            using (var server = new LobbyServer())
            try
            {
                Row("md_done", 1); Row("md_claimed", 1); Row("md_open", 1); Row("md_hidden", 1);
                Row("md_life", (int)MissionType.Archivement); Row("md_other", (int)MissionType.Special);
                bool updated = false;
                UnityEngine.Events.UnityAction onUpdate = () => updated = true;
                ClientData.Instance.OnMissionListUpdated += onUpdate;
                server.Send("mission_list {\"result\":1,\"mission_list\":[" + string.Join(",",
                    Mission("md_done", 5, 5, 0, 1), Mission("md_claimed", 5, 5, 1, 1), Mission("md_open", 1, 5, 0, 1),
                    Mission("md_hidden", 0, 5, 0, 0), Mission("md_life", 0, 5, 0, 1), Mission("md_other", 5, 5, 0, 1)) + "]}");
                LobbyServer.Frames(() => updated);
                ClientData.Instance.OnMissionListUpdated -= onUpdate;

                var ids = MissionModel.GetMissionList(new HashSet<int> { 1, (int)MissionType.Archivement })
                    .Select(c => c.mission.Id).Where(id => id.StartsWith("md_")).ToList();
                Assert.Equal(new[] { "md_life", "md_done", "md_open", "md_claimed" }, ids);
            }
            finally { DropRows("md_"); }
        }

        [Fact]
        public void AMissionWaitsUntilItsPrerequisiteInTheSameGroupIsDone()
        {
            using (var server = new LobbyServer())
            try
            {
                Row("mp_first", 1); Row("mp_next", 1, "mp_first\nmp_unknown");
                bool updated = false;
                UnityEngine.Events.UnityAction onUpdate = () => updated = true;
                ClientData.Instance.OnMissionListUpdated += onUpdate;
                server.Send("mission_list {\"result\":1,\"mission_list\":[" + Mission("mp_first", 1, 5, 0, 1) + "," + Mission("mp_next", 0, 5, 0, 1) + "]}");
                LobbyServer.Frames(() => updated);
                Assert.DoesNotContain(MissionModel.GetMissionList(new HashSet<int> { 1 }), c => c.mission.Id == "mp_next");

                updated = false;
                server.Send("mission_list {\"result\":1,\"mission_list\":[" + Mission("mp_first", 5, 5, 0, 1) + "]}");
                LobbyServer.Frames(() => updated);
                ClientData.Instance.OnMissionListUpdated -= onUpdate;
                Assert.Contains(MissionModel.GetMissionList(new HashSet<int> { 1 }), c => c.mission.Id == "mp_next");
            }
            finally { DropRows("mp_"); }
        }
    }
}
