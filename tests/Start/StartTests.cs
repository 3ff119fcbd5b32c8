using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Ixvirex.Networking;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Ixvirex.Tests.Start
{
    public class StartTests
    {
        /// <summary>A loopback server that reads each request line and closes without an answer.</summary>
        static List<string> Silent(TcpListener listener)
        {
            // The test thread reads this list too, so every access to it, the assertion included,
            // locks it.
            var lines = new List<string>();
            new Thread(() =>
            {
                try
                {
                    // The loop ends when listener.Stop makes AcceptTcpClient throw the
                    // SocketException caught below, and IsBackground keeps the thread from holding
                    // the process open.
                    while (true)
                        using (TcpClient c = listener.AcceptTcpClient())
                        {
                            byte[] buf = new byte[4096];
                            // A single Read of up to 4096 bytes; the text before the first '\r' is
                            // the request line, e.g. "POST /x/version_verify.php HTTP/1.1". The
                            // client is closed without any reply.
                            int n = c.GetStream().Read(buf, 0, buf.Length);
                            lock (lines) lines.Add(Encoding.ASCII.GetString(buf, 0, n).Split('\r')[0]);
                        }
                }
                catch (SocketException) { }
            }) { IsBackground = true }.Start();
            return lines;
        }

        /// <summary>Leaves the engine as other tests find it: the host's scenes empty again, the last one unloaded.</summary>
        static void Leave()
        {
            // Empty loaders make later loads of these scenes do nothing, and loading "Switching"
            // for one frame unloads the last scene.
            foreach (string scene in new[] { "Launcher", "VersionVerify", "DataUpdate", "Lobby2", "LobbyTutorial", "GameLoading" })
                SceneTable.Register(scene, () => { });
            Application.LoadLevel("Switching");
            PlayerLoopDriver.Frame(Host.FrameTime);
        }

        [Fact]
        public void LauncherAndJingleLeadToVersionVerifyWhichShowsItsFailureWithNoAnswer()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            List<string> requests = Silent(listener);
            string before = Environment.GetEnvironmentVariable("IXVIREX_SERVER");
            // Port 0 let the system pick a free port, which is read back from LocalEndpoint.
            Environment.SetEnvironmentVariable("IXVIREX_SERVER", "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
            var errors = new List<string>();
            Application.LogCallback onLog = (text, trace, type) => { if (type == LogType.Exception) errors.Add(text); };
            Application.logMessageReceived += onLog;
            try
            {
                Host.Setup();
                Host.Run(240, 30);
            }
            finally
            {
                Application.logMessageReceived -= onLog;
                Environment.SetEnvironmentVariable("IXVIREX_SERVER", before);
                listener.Stop();
            }

            Assert.Empty(errors);
            Assert.Equal("VersionVerify", Application.loadedLevelName);
            // The second space-separated part of a request line is its path, e.g.
            // "/x/version_verify.php".
            lock (requests) Assert.Contains(requests, r => r.StartsWith("POST ") && r.Split(' ')[1].EndsWith("/version_verify.php"));
            VersionVerify verify = UnityEngine.Object.FindObjectOfType<VersionVerify>();
            Assert.True(verify.transform.Find("m_InfoRoot").gameObject.activeSelf);
            Assert.Equal("Error 0", verify.transform.Find("Title").GetComponent<Text>().text);
            Leave();
        }
    
        [Fact]
        public void TheStartLogsInThroughTheStandInServerAndOpensTheLobbyWithThePlayersData()
        {
            var server = new GameServer.Server();
            server.Start(0, 0);
            string before = Environment.GetEnvironmentVariable("IXVIREX_SERVER");
            Environment.SetEnvironmentVariable("IXVIREX_SERVER", server.BaseUrl);
            try
            {
                // Disconnecting first stops a connection left by an earlier test from carrying
                // into this login.
                if (NetworkManager.Instance.ConnectionStatus != ConnectionState.Disconnected) NetworkManager.Instance.Disconnect();
                Host.Setup();
                Host.Run(0, 50, () => Ixvirex.Lobby.Instance != null);
            }
            finally
            {
                Environment.SetEnvironmentVariable("IXVIREX_SERVER", before);
                NetworkManager.Instance.Disconnect();
                server.Stop();
            }

            Assert.Equal("Lobby2", Application.loadedLevelName);
            // The player record the server keeps for this device's UUID is compared with what the
            // client received at login.
            System.Text.Json.Nodes.JsonNode user = server.Players.Find(Platform.getUUID(), null)["user"];
            Assert.Equal((string)user["userid"], ClientData.Instance.UserData.userid);
            Assert.Equal((int)user["level"], ClientData.Instance.UserData.level);
            Leave();
        }
    }
}
