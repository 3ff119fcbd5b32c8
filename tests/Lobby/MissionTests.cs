/*
 * Sends mission, birthday, tutorial, guide, setting, level-up, check-in and app-update requests to
 * the server world that LobbyWorld holds. Each test checks the client's ClientData and the
 * server's player record. xUnit builds a new instance for every test, so the constructor enters a
 * fresh world and Dispose leaves it after each one. Commands are written as the game writes them:
 * a name, a space, then JSON. Request returns with its reply handled, while background writes are
 * followed by RunUntil on the server's record.
 */
using System.Collections.Generic;
using Ixvirex.UI.Lobby;
using Xunit;

namespace Ixvirex.Tests.Lobby
{
    /// <summary>Missions, attendance and the app-update reward through the stand-in server.</summary>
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

        /// <summary>
        /// Every test reads from and subscribes to this one client.
        /// </summary>
        static ClientData Client { get { return LobbyWorld.Client; } }

        // the command MissionListCellView sends for a finished mission
        static string Claim(string _id)
        {
            // Serializes the same data class the cell uses, so the JSON takes that class's shape:
            // the command name, then an object holding mission_id.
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
                // Mission 1 starts unfinished, so the first claim is refused and no rewards are
                // shown.
                LobbyWorld.Request(Claim("1"));
                Assert.True(refused);
                Assert.Null(rewards);

                // Raising progress to 1 makes the mission claimable.
                LobbyWorld.Server.Players.Change(LobbyWorld.Me, p => p["mission"]["1"]["progress"] = 1);
                refused = false;
                LobbyWorld.Request(Claim("1"));
                Assert.False(refused);
                Assert.Equal("80005", rewards[0].Id);
                Assert.Equal(MissionState.GotReward, Client.Missions["1"].State);
                Assert.Equal(1, Client.GetItemCountInBackpack("80005"));

                // A claim on an already taken reward is refused, and the backpack count stays at
                // 1.
                LobbyWorld.Request(Claim("1"));
                Assert.True(refused);
                Assert.Equal(1, Client.GetItemCountInBackpack("80005"));
            }
            finally
            {
                // Removing the handlers keeps these lambdas from running on later events of the
                // shared client.
                Client.Socket_GetRewardFailed -= onRefused;
                Client.Event_ShowMissionRewards -= onRewards;
            }
        }

        [Fact]
        public void BirthdayTutorialStepGuideAndSettingsAreSaved()
        {
            // Nullable so that a missing reply fails Assert.True, which a false default would not
            // tell apart.
            bool? kept = null;
            UnityEngine.Events.UnityAction<bool> onBirthday = r => kept = r;
            Client.Socket_UpdateBirthday += onBirthday;
            // as BirthdayMissionModal sends it
            LobbyWorld.Request("update_birthday {\"date\":\"2000/01/31\"}");
            Client.Socket_UpdateBirthday -= onBirthday;
            Assert.True(kept);
            Assert.Equal("2000/01/31", (string)LobbyWorld.Me["birthday"]["date"]);

            LobbyWorld.Request("set_tutorial {\"step\":\"3\"}");
            // The step is sent as the string "3" and read back as the number 3.
            Assert.Equal(3, Client.UserData.tutorial);
            // the guide and the preload setting are sent in the background; the server keeps them
            Ixvirex.Tutorials.Lobby.BeginnerGuide.BeginnerGuideModel.BeginnerGuideCompleted(LobbyPage.Members);
            Ixvirex.Networking.NetworkManager.Instance.WriteSocket("user_setting {\"preload\":\"1\"}");
            // Neither write has a reply to await, so the world runs until the setting exists and
            // the guide holds exactly one entry.
            LobbyWorld.RunUntil(() => LobbyWorld.Me["setting"] != null && LobbyWorld.Me["user"]["guide"].AsObject().Count == 1);
            Assert.Equal("1", (string)LobbyWorld.Me["setting"]["preload"]);
            // the player's data of the next start carries the guide back: that page's guide is not shown again
            LobbyWorld.Request("get_player_initial_data");
            // Completing the members page's guide shows as guide.member once the initial data is
            // fetched again.
            Assert.True(Client.UserData.guide.member);
        }

        [Fact]
        public void AWonStageThatLiftsTheAccountLevelBringsTheLevelUpNotice()
        {
            // Experience at 90 before a won stage, enough for the level-up this test expects.
            LobbyWorld.Server.Players.Change(LobbyWorld.Me, p => p["user"]["exp"] = 90);
            LobbyWorld.Request("team_create {\"mode\":4,\"role\":\"ace\",\"chapter\":1,\"section\":1}");
            // Created before game_finish is written so the level_up notice is not missed.
            var wait = Client.WaitCommand("level_up");
            // Reports a 1 to 0 win in mode 4 with no deaths and full HP, for the stage that
            // team_create opened.
            Ixvirex.Networking.NetworkManager.Instance.WriteSocket("game_finish {\"mode\":4,\"score\":[1,0],\"gameStatus\":{\"death_count\":0,\"hp_keeping\":100}}");
            LobbyWorld.RunUntil(() => wait.IsDone);

            // The notice carries two values each: level 1 and 2, stamina 60 and 62.
            Assert.Equal(new[] { 1, 2 }, Client.LevelUP.user.level);
            Assert.Equal(new[] { 60, 62 }, Client.LevelUP.user.stamina);
        }

        [Fact]
        public void DailyCheckInTakesTodaysRewardOnce()
        {
            // A fresh world starts with today's check-in open; after it, check-in is closed and
            // item 80005 is counted once.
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

            // The first reply carries an empty error string and the second an error code; the
            // diamond balance reflects only one reward.
            Assert.Equal(new[] { string.Empty, "E0280" }, errors);
            Assert.Equal(150, Client.UserData.Diamond);
        }
    }
}
