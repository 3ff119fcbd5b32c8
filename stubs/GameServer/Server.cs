// Stand-in for the game's servers (not available): the version gate, config, server list, asset bundles, device
// registration and log uploads over HTTP (Http.cs), and the game connection over TCP (Tcp.cs, Commands.cs), all on
// 127.0.0.1. Settings (command line, else environment): --http-port / IXVIREX_HTTP_PORT (8500), --tcp-port /
// IXVIREX_TCP_PORT (8501); 0 = a free port, a TCP port of -1 = the game socket is down while the web side is up;
// --version-code / IXVIREX_VERSION_CODE (1 = play; 0 error, 2 update required, 3 update suggested, 4 notice);
// --refuse-login / IXVIREX_REFUSE_LOGIN (1 = every login is refused; an account or device id "refused" always is);
// --tutorial / IXVIREX_TUTORIAL (the tutorial step new players start at: 0 = the tutorial, default 4 from
// data/new_player.json = done); --state / IXVIREX_STATE (a JSON file keeping the players between runs); --data /
// IXVIREX_DATA (the bundle folder, default data/ beside the program); --debug-code / IXVIREX_DEBUG_CODE (the serial code
// that answers E9527, which shows the debug window's button; default none).
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace GameServer
{
    public sealed class Server
    {
        public int HttpPort { get; private set; }
        public int TcpPort { get; private set; }
        public int VersionCode = 1;
        public bool RefuseLogin;
        public int NewPlayerTutorial = -1;
        public string DebugCode = string.Empty;
        public string DataDir = Path.Combine(AppContext.BaseDirectory, "data");
        public readonly Players Players;
        /// <summary>The last log uploads (FailureHandle, LogSender) and device registrations, newest last.</summary>
        public readonly List<string> Uploads = new List<string>();

        private Http mHttp;
        private Tcp mTcp;

        public Server(string _stateFile = null)
        {
            Players = new Players(_stateFile);
        }

        public string BaseUrl { get { return "http://127.0.0.1:" + HttpPort; } }

        public void Start(int _httpPort, int _tcpPort)
        {
            if (_tcpPort >= 0)
            {
                mTcp = new Tcp(this, _tcpPort);
                TcpPort = mTcp.Port;
            }
            else
            {
                // the game socket is down (the web side stays up): the server list names a port nothing listens on
                var probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
                probe.Start();
                TcpPort = ((System.Net.IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            mHttp = new Http(this, _httpPort);
            HttpPort = mHttp.Port;
            Log("listening: http " + BaseUrl + (mTcp == null ? ", game socket down" : ", tcp 127.0.0.1:" + TcpPort));
        }

        public void Stop()
        {
            if (mHttp != null) mHttp.Stop();
            if (mTcp != null) mTcp.Stop();
            mHttp = null;
            mTcp = null;
        }

        internal Session[] Online()
        {
            return mTcp == null ? new Session[0] : mTcp.Online();
        }

        internal void RelayBinary(Session _from, byte[] _frame)
        {
            if (_from.Room != null) _from.Room.Relay(_from, _frame);
        }

        internal void Record(string _what)
        {
            lock (Uploads)
            {
                Uploads.Add(_what);
                if (Uploads.Count > 50) Uploads.RemoveAt(0);
            }
            Log(_what.Length > 160 ? _what.Substring(0, 160) + "..." : _what);
        }

        internal static void Log(string _line)
        {
            Console.WriteLine("[server] " + _line);
        }

        public static int Main(string[] args)
        {
            Func<string, string, string, string> arg = (name, env, dflt) =>
            {
                int i = Array.IndexOf(args, name);
                if (i >= 0 && i + 1 < args.Length) return args[i + 1];
                return Environment.GetEnvironmentVariable(env) ?? dflt;
            };
            Server server = new Server(arg("--state", "IXVIREX_STATE", null));
            server.VersionCode = int.Parse(arg("--version-code", "IXVIREX_VERSION_CODE", "1"));
            server.RefuseLogin = arg("--refuse-login", "IXVIREX_REFUSE_LOGIN", "0") == "1";
            server.NewPlayerTutorial = int.Parse(arg("--tutorial", "IXVIREX_TUTORIAL", "-1"));
            server.DataDir = arg("--data", "IXVIREX_DATA", server.DataDir);
            server.DebugCode = arg("--debug-code", "IXVIREX_DEBUG_CODE", string.Empty);
            server.Start(int.Parse(arg("--http-port", "IXVIREX_HTTP_PORT", "8500")), int.Parse(arg("--tcp-port", "IXVIREX_TCP_PORT", "8501")));
            Console.WriteLine("IXVIREX_SERVER=" + server.BaseUrl);
            ManualResetEvent quit = new ManualResetEvent(false);
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; quit.Set(); };
            quit.WaitOne();
            server.Stop();
            return 0;
        }
    }
}
