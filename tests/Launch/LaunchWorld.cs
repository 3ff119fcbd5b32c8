using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Ixvirex;
using UnityEngine;

namespace Ixvirex.Tests.Launch
{
    /// <summary>
    /// The running game for the launch tests: one world (the coroutine host, asset manager and
    /// ClientData live for the whole run), frames driven by hand, and a small HTTP server on
    /// 127.0.0.1 that the code's *.example hosts are sent to.
    /// </summary>
    static class LaunchWorld
    {
        static readonly object sLock = new object();
        static HttpListener sListener;
        public static readonly Dictionary<string, string> Files = new Dictionary<string, string>();
        const string BundleRoot = "/b/an/v1/";
        static readonly string DataDir = FindDataDir();

        static string FindDataDir()
        {
            for (var dir = new System.IO.DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
            {
                string data = System.IO.Path.Combine(dir.FullName, "stubs", "GameServer", "data");
                if (System.IO.Directory.Exists(data)) return data;
            }
            return string.Empty;
        }

        // What the rest of the run set up (other tests' server, bundles, config, language), put back by Leave.
        static string sSavedServer;
        static string[] sSavedFolders;
        static Param.DataClass sSavedParam;
        static string sSavedLanguage;

        public static void Start()
        {
            lock (sLock)
            {
                if (sListener == null)
                {
                    var probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
                    probe.Start();
                    int port = ((IPEndPoint)probe.LocalEndpoint).Port;
                    probe.Stop();
                    sListener = new HttpListener();
                    sListener.Prefixes.Add("http://127.0.0.1:" + port + "/");
                    sListener.Start();
                    new Thread(Serve) { IsBackground = true }.Start();
                }
                sSavedServer = Environment.GetEnvironmentVariable("IXVIREX_SERVER");
                sSavedParam = Param.Data;
                sSavedLanguage = Localization.CurrentLanguage;
                try
                {
                    sSavedFolders = new string[AssetMan.FolderCount];
                    for (int i = 0; i < sSavedFolders.Length; i++) sSavedFolders[i] = AssetMan.GetFolder(i);
                }
                catch (NullReferenceException)
                {
                    sSavedFolders = null; // no asset folders set up yet
                }
                Environment.SetEnvironmentVariable("IXVIREX_SERVER", sListener.Prefixes.First().TrimEnd('/'));
                if (Undead.Instance == null) Undead.Init();
                AssetMan.Init();
                AssetMan.SetFolder(new[] { "http://bundle.example/b" }, false, "an", "v1", false);
                ClientData.Instance.GetHashCode();
                if (Localization.CurrentLanguage == null)
                {
                    // The login flow has the language loaded before it talks to the server.
                    Localization.Set("zh_tw");
                    RunUntil(() => Localization.CurrentLanguage != null);
                }
            }
        }

        /// <summary>Puts back what Start changed for the rest of the run.</summary>
        public static void Leave()
        {
            Environment.SetEnvironmentVariable("IXVIREX_SERVER", sSavedServer);
            Param.Data = sSavedParam;
            if (sSavedFolders != null && sSavedFolders.Length > 0) AssetMan.SetFolder(sSavedFolders, false, string.Empty, string.Empty, false);
            if (sSavedLanguage != null && sSavedLanguage != Localization.CurrentLanguage)
            {
                Localization.Set(sSavedLanguage);
                RunUntil(() => Localization.CurrentLanguage == sSavedLanguage);
            }
        }

        static void Serve()
        {
            while (sListener.IsListening)
            {
                var ctx = sListener.GetContext();
                string body = null;
                string path = ctx.Request.Url.AbsolutePath;
                lock (Files) foreach (var served in Files) if (path.EndsWith(served.Key)) body = served.Value;
                // Bundles are the stand-in server's data files: the same tables and texts whichever test loads them first.
                string file = path.StartsWith(BundleRoot) ? System.IO.Path.Combine(DataDir, path.Substring(BundleRoot.Length).ToLowerInvariant()) : null;
                if (body == null && file != null && System.IO.File.Exists(file)) body = System.IO.File.ReadAllText(file);
                ctx.Response.StatusCode = body == null ? 404 : 200;
                byte[] bytes = Encoding.UTF8.GetBytes(body ?? "not found");
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                ctx.Response.Close();
            }
        }

        /// <summary>Answers body to a request whose path ends with pathEnd.</summary>
        public static void Serve(string pathEnd, string body)
        {
            lock (Files) Files[pathEnd] = body;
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
