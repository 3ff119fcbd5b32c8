using System;
using System.Collections;
using System.IO;
using System.Threading;
using Ixvirex;
using Ixvirex.Networking;
using UnityEngine;

namespace Ixvirex.Tests.Lobby
{
    /// <summary>
    /// The lobby after the start, for the lobby tests: the stand-in server in-process on free
    /// loopback ports, the config and tables loaded through the client's own Param and Data, and
    /// the client logged in through NetworkManager and ClientData's login. Each test starts from
    /// a new player record (the client's delete_user).
    /// </summary>
    static class LobbyWorld
    {
        static GameServer.Server sServer;

        public static GameServer.Server Server { get { return sServer; } }

        public static ClientData Client { get { return ClientData.Instance; } }

        /// <summary>Starts (once) and logs in as a new player.</summary>
        public static void Enter()
        {
            if (sServer == null)
            {
                sServer = new GameServer.Server();
                sServer.Start(0, 0);
                Environment.SetEnvironmentVariable("IXVIREX_SERVER", sServer.BaseUrl);
                Undead.Init();
                AssetMan.Init();
                bool loaded = false;
                Undead.StartCo(Load_co(() => loaded = true));
                RunUntil(() => loaded, 30000);
            }
            if (UnityEngine.Object.FindObjectOfType<ClientData.Socket>() == null)
            {
                // another test reset the engine's world: the lobby's long-lived objects come back
                var socket = new GameObject(">Socket<", typeof(ClientData.Socket));
                UnityEngine.Object.DontDestroyOnLoad(socket);
                typeof(ClientData).GetField("mSocket", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .SetValue(Client, socket.GetComponent<ClientData.Socket>());
                Undead.Init();
                AssetMan.Init();
            }
            if (!Param.Data.testServer.StartsWith(sServer.BaseUrl))
            {
                // another test's start fetched the config from its own server: this one's again
                Environment.SetEnvironmentVariable("IXVIREX_SERVER", sServer.BaseUrl);
                Param.GetParam();
                RunUntil(() => Param.Data.testServer.StartsWith(sServer.BaseUrl));
            }
            NetworkManager.Instance.ClientCallback = UnityEngine.Object.FindObjectOfType<ClientData.Socket>();
            // the lobby's pop-ups and dialogs (their prefabs are not here: placeholder-filled ones); a start's lobby may have
            // left its pop-up, its dialogs went with its scene
            if (HintPanel.Instance == null)
                UnityEngine.Object.DontDestroyOnLoad(SceneTable.Spawn("HintPanel", typeof(HintPanel)));
            if (LobbyModal.Instance == null)
            {
                var modal = new GameObject("LobbyModal", typeof(LobbyModal));
                UnityEngine.Object.DontDestroyOnLoad(modal);
                foreach (string dialog in new[] { "m_LoadingModal", "m_SystemMessageDialog", "m_EnergyDialogPanel" })
                {
                    var field = typeof(LobbyModal).GetField(dialog, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                    GameObject go = SceneTable.Spawn(dialog, field.FieldType);
                    go.transform.SetParent(modal.transform);
                    field.SetValue(LobbyModal.Instance, go.GetComponent(field.FieldType));
                }
            }
            if (Client.CurrentLoginState == LoginResult.Unknown || NetworkManager.Instance.ConnectionStatus != ConnectionState.Connected)
            {
                int info = 0;
                UnityEngine.Events.UnityAction<int, string> onInfo = (r, m) => info = r;
                Client.Socket_ConnectInfo += onInfo;
                NetworkManager.Instance.Disconnect();
                NetworkManager.Instance.Connect(Param.Data.testServer);
                RunUntil(() => info == 1);
                Client.Socket_ConnectInfo -= onInfo;
                Client.StartLogin(2);
                RunUntil(() => Client.CurrentLoginState == LoginResult.Done);
            }
            int data = 0;
            UnityEngine.Events.UnityAction<int> onData = r => data = r;
            Client.Socket_GetPlayerInitialData += onData;
            NetworkManager.Instance.WriteSocket("delete_user");
            RunUntil(() => data != 0);
            Client.Socket_GetPlayerInitialData -= onData;
        }

        /// <summary>Leaves the lobby: the connection is closed, as the other tests expect to find it.</summary>
        public static void Leave()
        {
            NetworkManager.Instance.Disconnect();
            RunUntil(() => NetworkManager.Instance.ConnectionStatus == ConnectionState.Disconnected);
        }

        static IEnumerator Load_co(Action _done)
        {
            yield return Param.GetParam();
            yield return Localization.Set(PlayerPrefsManager.Localization.Value);
            yield return Data.Load();
            _done();
        }

        /// <summary>This player's record on the server.</summary>
        public static System.Text.Json.Nodes.JsonObject Me
        {
            get { return sServer.Players.ByFuid(Client.UserData.fuid); }
        }

        /// <summary>The message HintPanel shows now.</summary>
        public static string HintText()
        {
            var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
            object texts = typeof(HintPanel).GetField("m_Texts", flags).GetValue(HintPanel.Instance);
            return ((UnityEngine.UI.Text)texts.GetType().GetField("內文").GetValue(texts)).text;
        }

        /// <summary>Another player's record on the server, named.</summary>
        public static System.Text.Json.Nodes.JsonObject OtherPlayer(string _name)
        {
            string template = File.ReadAllText(Path.Combine(sServer.DataDir, "new_player.json"));
            var other = sServer.Players.Find("other-" + _name, template);
            sServer.Players.Change(other, p => p["user"]["name"] = _name);
            return other;
        }

        /// <summary>Runs frames until the condition holds (or fails after a few seconds).</summary>
        public static void RunUntil(Func<bool> _done, int _ms = 10000)
        {
            var until = DateTime.UtcNow.AddMilliseconds(_ms);
            while (!_done())
            {
                if (DateTime.UtcNow > until) throw new TimeoutException();
                PlayerLoopDriver.Frame(0.02f);
                Thread.Sleep(2);
            }
        }

        /// <summary>Sends a command the way the lobby pages do and runs frames until its reply has been handled.</summary>
        public static string Request(string _cmd)
        {
            string name = _cmd.Split(' ')[0];
            string reply = null;
            Client.WaitCommand(name).Event_OnDone += (c, v) => reply = v;
            SocketRequestFactory.Create(SocketReqMode.Background, _cmd).Send();
            RunUntil(() => reply != null);
            return reply;
        }
    }
}
