using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Ixvirex;
using Ixvirex.Networking;
using Xunit;

namespace Ixvirex.Tests.Foundation
{
    [CollectionDefinition("NetworkManager", DisableParallelization = true)]
    public class NetworkManagerCollection { }

    [Collection("NetworkManager")]
    public class NetworkManagerTests
    {
        // each test starts from a closed connection (other tests may leave the game's connection open)
        public NetworkManagerTests() { NetworkManager.Instance.Disconnect(); }

        static void WaitFor(Func<bool> condition, int ms = 5000)
        {
            var until = DateTime.UtcNow.AddMilliseconds(ms);
            while (!condition())
            {
                if (DateTime.UtcNow > until) throw new TimeoutException();
                Thread.Sleep(5);
            }
        }

        static List<object> Traffic()
        {
            var monitor = typeof(TrafficMonitor).GetField("Monitor", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
            var queue = (Queue<byte[]>)typeof(TrafficMonitor).GetField("mBinaryTraffic", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(monitor);
            return new List<object>(queue.ToArray());
        }

        [Fact]
        public void CommandsGoOutFramedAndLinesAndBinaryFramesReachTheirQueues()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            var manager = NetworkManager.Instance;
            manager.Disconnect();
            TrafficMonitor.Init(true);
            try
            {
                manager.Connect(Encoding.UTF8.GetBytes("[\"127.0.0.1\"," + port + "," + port + ",\"pkey\",1,0,\"tw\"]"));
                var accept = listener.AcceptTcpClientAsync();
                Assert.True(accept.Wait(5000));
                using var server = accept.Result;
                WaitFor(() => manager.ConnectionStatus == ConnectionState.Connected);
                Assert.Equal("pkey", manager.ProxyKey);
                Assert.Equal("tw", manager.Country);
                Assert.True(manager.CanReconnect);

                manager.WriteSocket("get_player_initial_data");
                manager.WriteSocket("chat {\"m\":\"hi\"}");
                var stream = server.GetStream();
                var got = new MemoryStream();
                var buf = new byte[256];
                while (Encoding.UTF8.GetString(got.ToArray()).Split('\0').Length < 3)
                    got.Write(buf, 0, stream.Read(buf, 0, buf.Length));
                Assert.Equal("0get_player_initial_data\0" + "1chat {\"m\":\"hi\"}\0", Encoding.UTF8.GetString(got.ToArray()));

                var line = Encoding.UTF8.GetBytes("player_info {\"rid\":7}\n");
                var frame = new byte[] { 130, 3, 0, 0, 0, 9, 8, 7 };
                stream.Write(line, 0, line.Length);
                stream.Write(frame, 0, 4); // a frame split across reads waits for its rest
                Thread.Sleep(50);
                stream.Write(frame, 4, frame.Length - 4);

                SocketCommand cmd = null;
                WaitFor(() => (cmd = manager.DeSocketQueue()) != null);
                Assert.Equal("player_info", cmd.Key);
                Assert.Equal("{\"rid\":7}", cmd.Value);
                BinaryCommand bin = null;
                WaitFor(() => (bin = manager.DeBinaryQueue()) != null);
                Assert.Equal(130, bin.Type);
                Assert.Equal(new byte[] { 9, 8, 7 }, bin.Data);
                Assert.Single(Traffic());
            }
            finally
            {
                manager.Disconnect();
                listener.Stop();
            }
            Assert.Equal(ConnectionState.Disconnected, manager.ConnectionStatus);
        }

        [Fact]
        public void AServerListWithTooFewItemsIsRefusedAndLeavesTheManagerDisconnected()
        {
            var manager = NetworkManager.Instance;
            manager.Disconnect();
            manager.Connect(Encoding.UTF8.GetBytes("[\"127.0.0.1\",1,2]"));
            Assert.Equal(ConnectionState.Disconnected, manager.ConnectionStatus);
        }
    }

    public class HttpWebRequestHelperTests
    {
        sealed class Recorder : IHttpWebRequestCallback
        {
            public readonly MemoryStream Body = new MemoryStream();
            public Exception Failure;
            public readonly ManualResetEventSlim Done = new ManualResetEventSlim();
            public void DidReceiveResponse(HttpWebRequest request, HttpWebResponse response) { }
            public void DidReceiveData(HttpWebRequest request, int bytesRead, byte[] data) { Body.Write(data, 0, bytesRead); }
            public void DidFinishLoading(HttpWebRequest request) { Done.Set(); }
            public void DidConnectFail(HttpWebRequest request, Exception exception) { Failure = exception; Done.Set(); }
        }

        static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        [Fact]
        public void FetchesTheWholeBodyOnItsOwnThread()
        {
            int port = FreePort();
            using var http = new HttpListener();
            http.Prefixes.Add("http://127.0.0.1:" + port + "/");
            http.Start();
            var body = new string('x', 20000);
            http.BeginGetContext(ar =>
            {
                var ctx = http.EndGetContext(ar);
                var bytes = Encoding.UTF8.GetBytes(body);
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                ctx.Response.Close();
            }, null);

            var recorder = new Recorder();
            HttpWebRequestHelper.StartRequest(new HttpWebRequestHelper((HttpWebRequest)WebRequest.Create("http://127.0.0.1:" + port + "/list"), recorder));
            Assert.True(recorder.Done.Wait(5000));
            Assert.Null(recorder.Failure);
            Assert.Equal(body, Encoding.UTF8.GetString(recorder.Body.ToArray()));
        }

        [Fact]
        public void ARefusedConnectionEndsInDidConnectFail()
        {
            var recorder = new Recorder();
            HttpWebRequestHelper.StartRequest(new HttpWebRequestHelper((HttpWebRequest)WebRequest.Create("http://127.0.0.1:" + FreePort() + "/"), recorder));
            Assert.True(recorder.Done.Wait(5000));
            Assert.NotNull(recorder.Failure);
        }
    }
}
