using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Ixvirex.Networking;
using Ixvirex.UI.Lobby.Mission.DailyMission;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Ixvirex.Tests.Start
{
    /// <summary>A lobby job from the lobby the start opens (issue 14): the host's lobby scene, the stand-in server in-process.</summary>
    public class LobbyJobsTests
    {
        static T Field<T>(object _o, string _name)
        {
            return (T)_o.GetType().GetField(_name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(_o);
        }

        /// <summary>Runs frames (giving the socket time) until the condition holds.</summary>
        static void Frames(Func<bool> _done)
        {
            for (int i = 0; i < 300 && !_done(); i++)
            {
                PlayerLoopDriver.Frame(Host.FrameTime);
                System.Threading.Thread.Sleep(5);
            }
            Assert.True(_done());
        }

        [Fact]
        public void AFinishedMissionsRewardIsTakenFromTheLobbyTheStartOpens()
        {
            var server = new GameServer.Server();
            server.Start(0, 0);
            var me = server.Players.Find(Platform.getUUID(), File.ReadAllText(Path.Combine(server.DataDir, "new_player.json")));
            server.Players.Change(me, p => p["mission"]["1"]["progress"] = 1);
            string before = Environment.GetEnvironmentVariable("IXVIREX_SERVER");
            Environment.SetEnvironmentVariable("IXVIREX_SERVER", server.BaseUrl);
            var errors = new List<string>();
            Application.LogCallback onLog = (text, trace, type) => { if (type == LogType.Exception) errors.Add(text + trace); };
            Application.logMessageReceived += onLog;
            try
            {
                if (NetworkManager.Instance.ConnectionStatus != ConnectionState.Disconnected) NetworkManager.Instance.Disconnect();
                Host.Setup();
                Host.Run(0, 50, () => Ixvirex.Lobby.Instance != null);
                var info = UnityEngine.Object.FindObjectOfType<Ixvirex.UI.Lobby.Information.InformationManager>();
                Frames(() => Field<Text>(info, "m_FreeChestStatusText").text.Length > 0);

                // the information panel's mission button opens the daily missions; the finished one's button takes its reward
                Field<Button>(info, "m_MissionListButton").onClick.Invoke();
                Assert.Equal(LobbyPage.MissionList, Ixvirex.Lobby.Instance.currentPage);
                MissionListCellView cell = null;
                Frames(() => (cell = Array.Find(UnityEngine.Object.FindObjectsOfType<MissionListCellView>(), c => c.active)) != null);
                var wait = ClientData.Instance.WaitCommand("get_mission_reward");
                Field<Button>(cell, "m_Button").onClick.Invoke();
                Frames(() => wait.IsDone);
            }
            finally
            {
                Application.logMessageReceived -= onLog;
                Environment.SetEnvironmentVariable("IXVIREX_SERVER", before);
                NetworkManager.Instance.Disconnect();
                server.Stop();
            }

            Assert.Empty(errors);
            Assert.Equal(MissionState.GotReward, ClientData.Instance.Missions["1"].State);
            Assert.Equal(1, ClientData.Instance.GetItemCountInBackpack("80005"));
            foreach (string scene in new[] { "Launcher", "VersionVerify", "DataUpdate", "Lobby2", "LobbyTutorial", "GameLoading" })
                SceneTable.Register(scene, () => { });
            Application.LoadLevel("Switching");
            PlayerLoopDriver.Frame(Host.FrameTime);
        }
    }
}
