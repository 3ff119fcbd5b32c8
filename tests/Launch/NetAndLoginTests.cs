/*
 * Login and lobby start-up tests over a loopback socket, with one RPC round trip that needs no
 * socket at all. Each test's constructor calls LaunchWorld.Start and its Dispose calls Leave, so
 * every test gets its own server address and asset folders and the rest of the run gets its own
 * back afterwards. LogIn connects NetworkManager to a fresh LoopbackGameServer and waits for
 * ClientData's connect event. It then starts the login, waits for the client's login command and
 * answers it. ReceivePlayerData then pushes the player's data over the same connection.
 */
using System.Collections.Generic;
using System.IO;
using Ixvirex;
using UnityEngine;
using Xunit;

namespace Ixvirex.Tests.Launch
{
    [Collection("NetworkManager")]
    public class NetAndLoginTests : System.IDisposable
    {
        /// <summary>
        /// Canned player data. TUT is replaced by the tutorial step. money [120,5000,0] gives
        /// Diamond 120 and Gold 5000, stamina starts at 10, and the two attendance days give two
        /// Attendances with index 1 not yet collected.
        /// </summary>
        const string PlayerData = "{\"result\":1,\"server_time\":1700000000,"
            + "\"user\":{\"name\":\"Ace\",\"userid\":\"u1\",\"fuid\":\"f1\",\"level\":7,\"exp\":30,\"money\":[120,5000,0],\"stamina\":[10,60,20],\"tutorial\":TUT},"
            + "\"roles\":{\"ace\":{\"role_id\":\"ace\",\"gun\":\"\",\"level\":3,\"exp\":10,\"skin\":\"ace_01\"}},"
            + "\"attendance\":{\"index\":1,\"got\":0,\"days\":{\"1\":[\"gamoney\",100],\"2\":[\"diamond\",5]}},"
            + "\"mail\":{},\"mission\":{},\"mall\":{},\"skin_mall\":{},\"toggle\":{}}";

        public NetAndLoginTests()
        {
            LaunchWorld.Start();
        }

        public void Dispose()
        {
            LaunchWorld.Leave();
        }

        /// <summary>
        /// The caller owns the returned server and must dispose it. If any wait fails, the server
        /// is disposed here before the exception goes on.
        /// </summary>
        static LoopbackGameServer LogIn(out LoginResult result, out string[] message, string reply)
        {
            int connectInfo = 0;
            LoginResult got = LoginResult.Unknown;
            string[] msg = null;
            // A separate flag is needed because a refused login also reports LoginResult.Unknown,
            // the same value got starts with, so waiting on the result alone would time out.
            bool answered = false;
            UnityEngine.Events.UnityAction<int, string> onConnect = (r, m) => connectInfo = r;
            UnityEngine.Events.UnityAction<LoginResult, string[]> onLogin = (r, m) => { got = r; msg = m; answered = true; };
            ClientData.Instance.Socket_ConnectInfo += onConnect;
            ClientData.Instance.Socket_LoginResult += onLogin;
            var server = new LoopbackGameServer();
            try
            {
                // The login may only start once ClientData has reported connect code 1.
                LaunchWorld.RunUntil(() => connectInfo == 1);
                ClientData.Instance.StartLogin(2);
                // The server's reader thread fills Received, so this loop keeps running frames
                // until the client's login command has actually arrived.
                LaunchWorld.RunUntil(() => server.HasReceived("login "));
                server.Send("login", reply);
                LaunchWorld.RunUntil(() => answered);
            }
            catch
            {
                server.Dispose();
                throw;
            }
            finally
            {
                ClientData.Instance.Socket_ConnectInfo -= onConnect;
                ClientData.Instance.Socket_LoginResult -= onLogin;
            }
            // The out values are set only when every wait succeeded.
            result = got;
            message = msg;
            return server;
        }

        static void ReceivePlayerData(LoopbackGameServer server, int tutorial)
        {
            int received = 0;
            // received stays 0 until ClientData answers, and the test then expects 1.
            UnityEngine.Events.UnityAction<int> onData = r => received = r;
            ClientData.Instance.Socket_GetPlayerInitialData += onData;
            server.Send("get_player_initial_data", PlayerData.Replace("TUT", tutorial.ToString()));
            LaunchWorld.RunUntil(() => received != 0);
            ClientData.Instance.Socket_GetPlayerInitialData -= onData;
            Assert.Equal(1, received);
        }

        [Fact]
        public void LoginOverTheSocketGivesTheSession()
        {
            LoginResult result;
            string[] msg;
            // review 0 must leave ReviewFlag false.
            using (LogIn(out result, out msg, "{\"result\":1,\"account\":\"guest-7\",\"session_key\":\"sk-1\",\"review\":0}"))
            {
                Assert.Equal(LoginResult.Done, result);
                Assert.Equal(LoginResult.Done, ClientData.Instance.CurrentLoginState);
                Assert.Equal("sk-1", ClientData.Instance.SessionKey);
                Assert.Equal("guest-7", ClientData.Instance.Account);
                Assert.False(ClientData.ReviewFlag);
            }
        }

        [Fact]
        public void RefusedLoginKeepsTheClientLoggedOut()
        {
            LoginResult result;
            string[] msg;
            // A result of 0 leaves the state Unknown, and the err value is passed on as the
            // one-element message array.
            using (LogIn(out result, out msg, "{\"result\":0,\"err\":\"C0005\"}"))
            {
                Assert.Equal(LoginResult.Unknown, result);
                Assert.Equal(new[] { "C0005" }, msg);
                Assert.Equal(LoginResult.Unknown, ClientData.Instance.CurrentLoginState);
            }
        }

        [Fact]
        public void PlayerInitialDataBuildsThePlayerAndReachesWaiters()
        {
            LoginResult result;
            string[] msg;
            using (var server = LogIn(out result, out msg, "{\"result\":1,\"account\":\"guest-7\",\"session_key\":\"sk-2\"}"))
            {
                // The waiter is made before the data is sent, so its completion comes from the
                // data's arrival.
                var wait = ClientData.Instance.WaitCommand("get_player_initial_data");
                ReceivePlayerData(server, 4);

                Assert.True(wait.IsDone);
                Assert.Equal(LoginResult.PlayerDataReceived, ClientData.Instance.CurrentLoginState);
                Assert.Equal("Ace", ClientData.Instance.UserData.name);
                Assert.Equal(5000, ClientData.Instance.UserData.Gold);
                Assert.Equal(120, ClientData.Instance.UserData.Diamond);
                Assert.True(ClientData.Instance.Roles.ContainsKey("ace"));
                Assert.Equal(2, ClientData.Instance.Attendances.Count);
                Assert.True(ClientData.Instance.ChekInAvailable);
                Assert.Equal(1, ClientData.Instance.TodayLoginIndex);
                // Commands written while the data was on its way go out once it has arrived.
                LaunchWorld.RunUntil(() => server.HasReceived("do_guestID_info"));
            }
        }

        [Fact]
        public void ResourceChecksFollowThePlayersMoney()
        {
            LoginResult result;
            string[] msg;
            using (var server = LogIn(out result, out msg, "{\"result\":1,\"account\":\"guest-7\",\"session_key\":\"sk-3\"}"))
            {
                ReceivePlayerData(server, 4);
                // The checks ask for exactly the gold and stamina held, so passing shows that an
                // equal amount is enough. Diamond 120 passes and 121 fails, which pins the
                // boundary.
                var gold = PreCheck.GoldCheck(5000);
                var stamina = PreCheck.EnergyCheck(10);
                LaunchWorld.RunUntil(() => gold.IsDone && stamina.IsDone);
                Assert.True(gold.IsOkay);
                Assert.True(stamina.IsOkay);
                Assert.False(PreCheck.Directly.Diamond(121));
                Assert.True(PreCheck.Directly.Diamond(120));
            }
        }

        [Fact]
        public void FinishedTutorialGoesToTheLobbyElseToTheTutorialLobby()
        {
            LoginResult result;
            string[] msg;
            using (var server = LogIn(out result, out msg, "{\"result\":1,\"account\":\"guest-7\",\"session_key\":\"sk-4\"}"))
            {
                // The same session receives the data twice. The second push replaces the tutorial
                // step and so changes which scene Launch picks.
                ReceivePlayerData(server, (int)ServerTutorialStep.TutorialCompleted);
                Assert.True(TutorialSwitch.IsTutorialCompleted());
                TutorialSwitch.Launch();
                LaunchWorld.RunUntil(() => Application.loadedLevelName == "Lobby2");

                ReceivePlayerData(server, (int)ServerTutorialStep.GameTutorialCompleted);
                Assert.False(TutorialSwitch.IsTutorialCompleted());
                TutorialSwitch.Launch();
                LaunchWorld.RunUntil(() => Application.loadedLevelName == "LobbyTutorial");
            }
        }

        /// <summary>A client whose frames stay here, so the test can read them back.</summary>
        class CapturingClient : GSNetworkClient
        {
            public byte[] LastFrame;
            /// <summary>
            /// SendAll is overridden, so frames are kept here and no bytes leave the process.
            /// </summary>
            public CapturingClient() : base(-1) { }
            protected override void SendAll(bool reliable, byte[] buffer, int offset, int size)
            {
                // Only size bytes from offset are copied, so LastFrame is exactly one frame.
                LastFrame = new byte[size];
                System.Array.Copy(buffer, offset, LastFrame, 0, size);
            }
            public static void Deliver(object target, byte[] frame)
            {
                // A frame is 1 byte of command type followed by a 4-byte length of the rest, which
                // the test checks. The payload therefore starts at 5.
                InvokeRPCInBuffer(new TargetInfo(target), frame, 5, frame.Length - 5);
            }
        }

        class HitTarget
        {
            public readonly List<string> Calls = new List<string>();
            /// <summary>
            /// This method is private and is reached only through the name string passed to RPC.
            /// Its recorded line shows each argument as decoded on the far side.
            /// </summary>
            void RPC_Hit(GSRPCInfo info, int damage, string who, Vector3 at)
            {
                Calls.Add(info.Rid + "/" + info.Seq + ":" + damage + "," + who + "," + at.x + "," + at.y + "," + at.z);
            }
        }

        [Fact]
        public void RpcIsFramedThenInvokedOnTheRemoteTarget()
        {
            var local = new HitTarget();
            var client = new CapturingClient();
            // local is registered under target id 7, which is what makes the All mode call reach
            // it.
            client.SetRPCTarget(7, local);

            // In Others mode the call is framed and sent, but local is not called.
            client.RPC(7, "RPC_Hit", GSRPCMode.Others, new GSRPCInfo(3, 9), 25, "ace", new Vector3(1, 2, 3));
            Assert.Equal((byte)GSCmdType.RPC, client.LastFrame[0]);
            Assert.Equal(client.LastFrame.Length - 5, System.BitConverter.ToInt32(client.LastFrame, 1));
            Assert.Empty(local.Calls);

            var remote = new HitTarget();
            CapturingClient.Deliver(remote, client.LastFrame);
            // Rid comes back as 7, the target id, even though the info was built with 3. Seq 9
            // travels through unchanged.
            Assert.Equal(new[] { "7/9:25,ace,1,2,3" }, remote.Calls);

            // In All mode the sending side runs the method too, so local has exactly one call.
            client.RPC(7, "RPC_Hit", GSRPCMode.All, new GSRPCInfo(3, 10), 1, "gd", Vector3.zero);
            Assert.Single(local.Calls);
            client.RPC(7, "RPC_Hit", GSRPCMode.Server, new GSRPCInfo(3, 11), 1, "gd", Vector3.zero);
            // A Server-mode call is framed as RPCTo instead of RPC.
            Assert.Equal((byte)GSCmdType.RPCTo, client.LastFrame[0]);
            client.Dispose();
        }
    }
}
