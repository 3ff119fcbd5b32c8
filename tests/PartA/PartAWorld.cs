using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Threading;
using Ixvirex;
using UnityEngine;

namespace Ixvirex.Tests.PartA
{
    /// <summary>
    /// The running game for part A's tests: one world (the coroutine host, asset manager and
    /// ClientData live for the whole run), frames driven by hand, and a small HTTP server on
    /// 127.0.0.1 that the code's *.example hosts are sent to.
    /// </summary>
    static class PartAWorld
    {
        static readonly object sLock = new object();
        static HttpListener sListener;
        public static readonly Dictionary<string, string> Files = new Dictionary<string, string>();

        public static void Start()
        {
            lock (sLock)
            {
                if (sListener != null) return;
                var probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                int port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                sListener = new HttpListener();
                sListener.Prefixes.Add("http://127.0.0.1:" + port + "/");
                sListener.Start();
                new Thread(Serve) { IsBackground = true }.Start();
                Environment.SetEnvironmentVariable("IXVIREX_SERVER", "http://127.0.0.1:" + port);
                Undead.Init();
                AssetMan.Init();
                AssetMan.SetFolder(new[] { "http://bundle.example/b" }, false, "an", "v1", false);
                ClientData.Instance.GetHashCode();
                // The login flow has the language loaded before it talks to the server.
                Serve("/b/an/v1/lang/lang_zh_tw.gs", "{\"lang_zh_tw\":{\"languageCode\":\"zh_tw\",\"data\":[]}}");
                Localization.Set("zh_tw");
                RunUntil(() => Localization.CurrentLanguage != null);
            }
        }

        static void Serve()
        {
            while (sListener.IsListening)
            {
                var ctx = sListener.GetContext();
                string body;
                lock (Files) Files.TryGetValue(ctx.Request.Url.AbsolutePath, out body);
                ctx.Response.StatusCode = body == null ? 404 : 200;
                byte[] bytes = Encoding.UTF8.GetBytes(body ?? "not found");
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                ctx.Response.Close();
            }
        }

        public static void Serve(string path, string body)
        {
            lock (Files) Files[path] = body;
        }

        /// <summary>Runs frames until the condition holds (or fails after a few seconds).</summary>
        public static void RunUntil(Func<bool> done, int ms = 10000)
        {
            var until = DateTime.UtcNow.AddMilliseconds(ms);
            while (!done())
            {
                if (DateTime.UtcNow > until) throw new TimeoutException();
                PlayerLoopDriver.Frame(0.02f);
                Thread.Sleep(2);
            }
        }
    }

    /// <summary>A game server on 127.0.0.1 for one test: accepts the client, collects its commands, sends lines.</summary>
    sealed class LoopbackGameServer : IDisposable
    {
        readonly System.Net.Sockets.TcpListener mListener = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
        System.Net.Sockets.TcpClient mClient;
        public readonly List<string> Received = new List<string>();

        /// <summary>Connects NetworkManager to this server and waits until ClientData has been told.</summary>
        public LoopbackGameServer()
        {
            mListener.Start();
            int port = ((IPEndPoint)mListener.LocalEndpoint).Port;
            var manager = Ixvirex.Networking.NetworkManager.Instance;
            manager.Disconnect();
            manager.Connect(Encoding.UTF8.GetBytes("[\"127.0.0.1\"," + port + "," + port + ",\"key\",1,0,\"tw\"]"));
            var accept = mListener.AcceptTcpClientAsync();
            if (!accept.Wait(5000)) { mListener.Stop(); throw new TimeoutException("the client did not connect"); }
            mClient = accept.Result;
            new Thread(Read) { IsBackground = true }.Start();
        }

        void Read()
        {
            var text = new StringBuilder();
            var buf = new byte[4096];
            try
            {
                int n;
                while ((n = mClient.GetStream().Read(buf, 0, buf.Length)) > 0)
                {
                    text.Append(Encoding.UTF8.GetString(buf, 0, n));
                    string all = text.ToString();
                    int end;
                    while ((end = all.IndexOf('\0')) >= 0)
                    {
                        lock (Received) Received.Add(all.Substring(1, end - 1));
                        all = all.Substring(end + 1);
                    }
                    text.Clear().Append(all);
                }
            }
            catch (Exception) { }
        }

        public bool HasReceived(string prefix)
        {
            lock (Received) return Received.Exists(c => c.StartsWith(prefix));
        }

        public void Send(string command, string payload)
        {
            byte[] line = Encoding.UTF8.GetBytes(command + " " + payload + "\n");
            mClient.GetStream().Write(line, 0, line.Length);
        }

        public void Dispose()
        {
            Ixvirex.Networking.NetworkManager.Instance.Disconnect();
            if (mClient != null) mClient.Close();
            mListener.Stop();
        }
    }
}
