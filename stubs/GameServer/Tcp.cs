// Stand-in for the game's socket server (not available), speaking NetworkManager's protocol on 127.0.0.1. Client
// frames: one serial digit, the command ("name" or "name argument"), NUL; or binary [type >= 0x80][int32 LE size][body].
// Server lines: "name payload\n", no digit; binary frames as the client's. After login the server sends
// "!setRC <key> <seconds>"; a new connection that opens with "!RCi <key> <count>" takes that session over again,
// gets "!RCOK" and every reply line after the count it had received.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace GameServer
{
    internal sealed class Tcp
    {
        public const int RECONNECT_SECONDS = 30;

        private readonly Server mServer;
        private readonly TcpListener mListener;
        private readonly Dictionary<string, Session> mByKey = new Dictionary<string, Session>();
        public readonly Commands Commands;

        public int Port { get { return ((IPEndPoint)mListener.LocalEndpoint).Port; } }

        public Tcp(Server _server, int _port)
        {
            mServer = _server;
            Commands = new Commands(_server);
            mListener = new TcpListener(IPAddress.Loopback, _port);
            mListener.Start();
            Task.Run(AcceptLoop);
        }

        public void Stop()
        {
            mListener.Stop();
            lock (mByKey)
            {
                foreach (Session s in mByKey.Values) s.Close();
                mByKey.Clear();
            }
        }

        private async Task AcceptLoop()
        {
            while (true)
            {
                TcpClient client;
                try { client = await mListener.AcceptTcpClientAsync(); }
                catch (Exception) { return; }
                client.NoDelay = true;
                _ = Task.Run(() => Read(client));
            }
        }

        /// <summary>The logged-in players whose connection is up.</summary>
        public Session[] Online()
        {
            lock (mByKey) return mByKey.Values.Where(s => s.Connected).ToArray();
        }

        /// <summary>Gives the session a reconnect key and tells the client (after login).</summary>
        public void SetReconnectKey(Session _session)
        {
            lock (mByKey)
            {
                // a new login of the same account ends its older sessions
                foreach (var old in mByKey.Where(kv => kv.Value == _session || kv.Value.Account == _session.Account).ToList())
                {
                    mByKey.Remove(old.Key);
                    if (old.Value == _session) continue;
                    if (old.Value.Room != null) old.Value.Room.Leave(old.Value);
                    old.Value.Close();
                }
                _session.RcKey = Guid.NewGuid().ToString("N");
                mByKey[_session.RcKey] = _session;
            }
            _session.Send("!setRC " + _session.RcKey + " " + RECONNECT_SECONDS);
        }

        private void Read(TcpClient _client)
        {
            Session session = new Session(this, _client);
            Server.Log("connected " + _client.Client.RemoteEndPoint);
            MemoryStream pending = new MemoryStream();
            byte[] buffer = new byte[16384];
            try
            {
                NetworkStream stream = _client.GetStream();
                int n;
                while ((n = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    pending.Write(buffer, 0, n);
                    byte[] data = pending.ToArray();
                    int used = 0;
                    while (used < data.Length)
                    {
                        int frame = data[used] < 0x80 ? Array.IndexOf(data, (byte)0, used) + 1 - used : BinaryLength(data, used);
                        if (frame <= 0) break;
                        if (data[used] < 0x80)
                        {
                            string text = Encoding.UTF8.GetString(data, used + 1, frame - 2);
                            session = Handle(session, _client, text);
                        }
                        else
                        {
                            mServer.RelayBinary(session, data.AsSpan(used, frame).ToArray());
                        }
                        used += frame;
                    }
                    pending = new MemoryStream();
                    pending.Write(data, used, data.Length - used);
                }
            }
            catch (Exception e)
            {
                if (!(e is IOException || e is ObjectDisposedException)) Server.Log("tcp: " + e);
            }
            session.Dropped(_client);
            Server.Log("disconnected " + (session.Account ?? "(no login)"));
        }

        private static int BinaryLength(byte[] _data, int _at)
        {
            if (_data.Length - _at < 5) return 0;
            int size = BitConverter.ToInt32(_data, _at + 1);
            return _data.Length - _at - 5 >= size ? size + 5 : 0;
        }

        private Session Handle(Session _session, TcpClient _client, string _text)
        {
            int space = _text.IndexOf(' ');
            string name = space < 0 ? _text : _text.Substring(0, space);
            string arg = space < 0 ? string.Empty : _text.Substring(space + 1);
            if (name == "!RCi")
            {
                string[] args = arg.Split(' ');
                Session old;
                lock (mByKey) mByKey.TryGetValue(args[0], out old);
                if (old != null && old.Resume(_client, args.Length > 1 ? int.Parse(args[1]) : 0))
                {
                    Server.Log("reconnected " + old.Account);
                    return old;
                }
                Server.Log("refused reconnect " + arg);
                _client.Close();
                return _session;
            }
            Commands.Handle(_session, name, arg);
            return _session;
        }
    }

    /// <summary>One logged-in player's connection; it outlives a drop for the reconnect window.</summary>
    internal sealed class Session
    {
        public readonly Tcp Tcp;
        public string Account;
        public string RcKey;
        public Room Room;
        public System.Text.Json.Nodes.JsonObject Player;
        private TcpClient mClient;
        private DateTime mDroppedAt = DateTime.MaxValue;
        // reply lines the client counts for "!RCi" (those not starting with '!' or '_'), the last ones of them
        private readonly List<string> mCounted = new List<string>();
        private int mCountedBefore;

        public Session(Tcp _tcp, TcpClient _client)
        {
            Tcp = _tcp;
            mClient = _client;
        }

        public bool Connected { get { lock (this) return mClient != null; } }

        public void Send(string _line)
        {
            lock (this)
            {
                if (_line[0] != '!' && _line[0] != '_') mCounted.Add(_line);
                if (mCounted.Count > 1000)
                {
                    mCounted.RemoveRange(0, 500);
                    mCountedBefore += 500;
                }
                Write(Encoding.UTF8.GetBytes(_line + "\n"));
            }
        }

        public void Send(string _name, string _payload)
        {
            Send(_name + " " + _payload);
        }

        public void Write(byte[] _data)
        {
            lock (this)
            {
                try { if (mClient != null) mClient.GetStream().Write(_data, 0, _data.Length); }
                catch (Exception) { }
            }
        }

        public bool Resume(TcpClient _client, int _received)
        {
            lock (this)
            {
                if ((DateTime.UtcNow - mDroppedAt).TotalSeconds > Tcp.RECONNECT_SECONDS && mClient == null) return false;
                if (_received < mCountedBefore) return false;
                if (mClient != null) mClient.Close();
                mClient = _client;
                mDroppedAt = DateTime.MaxValue;
                Write(Encoding.UTF8.GetBytes("!RCOK\n"));
                for (int i = _received - mCountedBefore; i < mCounted.Count; i++)
                    Write(Encoding.UTF8.GetBytes(mCounted[i] + "\n"));
                return true;
            }
        }

        public void Dropped(TcpClient _client)
        {
            lock (this)
            {
                if (mClient != _client) return;
                mClient = null;
                mDroppedAt = DateTime.UtcNow;
            }
            _client.Close();
            if (Room != null && RcKey == null) Room.Leave(this);
        }

        public void Close()
        {
            lock (this)
            {
                if (mClient != null) mClient.Close();
                mClient = null;
            }
        }
    }
}
