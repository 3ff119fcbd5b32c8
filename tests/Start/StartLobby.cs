using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json.Nodes;
using Ixvirex.Networking;
using Ixvirex.UI.Lobby.Information;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Ixvirex.Tests.Start
{
    /// <summary>The lobby the start opens, for the tests that tap through its pages: the stand-in server in-process, the
    /// host's scenes, frames until a condition holds.</summary>
    public static class StartLobby
    {
        /// <summary>The stand-in server of the lobby InLobby runs (the last one, after it: the player records it kept), and
        /// the player's record there.</summary>
        public static GameServer.Server Server { get; private set; }
        public static JsonObject Me { get; private set; }

        /// <summary>Whether a test's play runs in the start's lobby now.</summary>
        public static bool Running { get; private set; }

        public static T Field<T>(object _o, string _name)
        {
            return (T)_o.GetType().GetField(_name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(_o);
        }

        /// <summary>The page (or any scene object) of the type.</summary>
        public static T Page<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectOfType<T>(); }

        /// <summary>The first cell of the type that its list shows (and that matches), once it shows one.</summary>
        public static T Cell<T>(Func<T, bool> _which = null) where T : EnhancedUI.EnhancedScroller.EnhancedScrollerCellView
        {
            T cell = null;
            Frames(() => (cell = Array.Find(UnityEngine.Object.FindObjectsOfType<T>(), c => c.active && (_which == null || _which(c)))) != null);
            return cell;
        }

        /// <summary>Runs frames (giving the socket time) until the condition holds.</summary>
        public static void Frames(Func<bool> _done)
        {
            for (int i = 0; i < 300 && !_done(); i++)
            {
                PlayerLoopDriver.Frame(Host.FrameTime);
                System.Threading.Thread.Sleep(5);
            }
            Assert.True(_done());
        }

        /// <summary>Starts the stand-in server with the player as prepare leaves it, runs the start into the lobby (its
        /// information panel filled) and play there; no exception is logged on the way.</summary>
        public static void InLobby(Action<JsonObject> prepare, Action<InformationManager> play)
        {
            var server = Server = new GameServer.Server();
            server.Start(0, 0);
            var me = server.Players.Find(Platform.getUUID(), File.ReadAllText(Path.Combine(server.DataDir, "new_player.json")));
            server.Players.Change(me, p => { prepare(p); return 0; });
            (Server, Me) = (server, me);
            string before = Environment.GetEnvironmentVariable("IXVIREX_SERVER");
            Environment.SetEnvironmentVariable("IXVIREX_SERVER", server.BaseUrl);
            var errors = new List<string>();
            Application.LogCallback onLog = (text, trace, type) => { if (type == LogType.Exception) errors.Add(text + trace); };
            Application.logMessageReceived += onLog;
            try
            {
                if (NetworkManager.Instance.ConnectionStatus != ConnectionState.Disconnected) NetworkManager.Instance.Disconnect();
                // the lobby dialogs another test's world kept across scenes are not the start's, and the scene loads it left
                // pending end (in the empty scenes it left) before the start's scenes are there
                foreach (LobbyModal kept in UnityEngine.Object.FindObjectsOfType<LobbyModal>()) UnityEngine.Object.DestroyImmediate(kept.gameObject);
                for (int i = 0; i < 60; i++) PlayerLoopDriver.Frame(Host.FrameTime);
                Host.Setup();
                Host.Run(0, 50, () => Ixvirex.Lobby.Instance != null);
                var info = UnityEngine.Object.FindObjectOfType<InformationManager>();
                Frames(() => Field<Text>(info, "m_FreeChestStatusText").text.Length > 0);
                Running = true;
                play(info);
            }
            finally
            {
                Running = false;
                Application.logMessageReceived -= onLog;
                Environment.SetEnvironmentVariable("IXVIREX_SERVER", before);
                NetworkManager.Instance.Disconnect();
                server.Stop();
                foreach (string scene in new[] { "Launcher", "VersionVerify", "DataUpdate", "Lobby2", "LobbyTutorial", "GameLoading" })
                    SceneTable.Register(scene, () => { });
                Application.LoadLevel("Switching");
                PlayerLoopDriver.Frame(Host.FrameTime);
            }
            Assert.True(errors.Count == 0, string.Join("\n", errors));
        }
    }
}
