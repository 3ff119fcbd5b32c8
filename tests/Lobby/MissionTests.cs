using System.Collections.Generic;
using Ixvirex.UI.Lobby;
using Xunit;

namespace Ixvirex.Tests.Lobby
{
    /// <summary>Missions, attendance and the app-update reward through the stand-in server (issue 14).</summary>
    public class MissionTests : System.IDisposable
    {
        public MissionTests()
        {
            LobbyWorld.Enter();
        }

        public void Dispose()
        {
            LobbyWorld.Leave();
        }

        static ClientData Client { get { return LobbyWorld.Client; } }

        // the command MissionListCellView sends for a finished mission
        static string Claim(string _id)
        {
            return "get_mission_reward " + JsonTools.ToJson(new Ixvirex.UI.Lobby.Mission.DailyMission.MissionListCellView.MissionJsonData { mission_id = _id });
        }

        [Fact]
        public void FinishedMissionGivesItsRewardOnceAndAnUnfinishedOneIsRefused()
        {
            bool refused = false;
            List<IRewardItem> rewards = null;
            UnityEngine.Events.UnityAction onRefused = () => refused = true;
            System.Action<List<IRewardItem>> onRewards = r => rewards = r;
            Client.Socket_GetRewardFailed += onRefused;
            Client.Event_ShowMissionRewards += onRewards;
            try
            {
                LobbyWorld.Request(Claim("1"));
                Assert.True(refused);
                Assert.Null(rewards);

                LobbyWorld.Server.Players.Change(LobbyWorld.Me, p => p["mission"]["1"]["progress"] = 1);
                refused = false;
                LobbyWorld.Request(Claim("1"));
                Assert.False(refused);
                Assert.Equal("80005", rewards[0].Id);
                Assert.Equal(MissionState.GotReward, Client.Missions["1"].State);
                Assert.Equal(1, Client.GetItemCountInBackpack("80005"));

                LobbyWorld.Request(Claim("1"));
                Assert.True(refused);
                Assert.Equal(1, Client.GetItemCountInBackpack("80005"));
            }
            finally
            {
                Client.Socket_GetRewardFailed -= onRefused;
                Client.Event_ShowMissionRewards -= onRewards;
            }
        }

        [Fact]
        public void DailyCheckInTakesTodaysRewardOnce()
        {
            Assert.True(Client.ChekInAvailable);
            LobbyWorld.Request("daily_check_in");
            Assert.False(Client.ChekInAvailable);
            Assert.Equal(1, Client.GetItemCountInBackpack("80005"));
        }

        [Fact]
        public void AppUpdateRewardIsGivenOncePerVersion()
        {
            var errors = new List<string>();
            UnityEngine.Events.UnityAction<string> onReward = e => errors.Add(e);
            Client.Socket_UpdateAppReward += onReward;
            string cmd = "update_app_reward " + JsonTools.ToJson(new Ixvirex.UI.Lobby.Information.InformationManager.UpdateAppRewardData { version = Platform.getAppVersion() });
            LobbyWorld.Request(cmd);
            LobbyWorld.Request(cmd);
            Client.Socket_UpdateAppReward -= onReward;

            Assert.Equal(new[] { string.Empty, "E0280" }, errors);
            Assert.Equal(150, Client.UserData.Diamond);
        }
    }
}
