using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
namespace Ixvirex.Tests.Lobby
{
    /// <summary>
    /// Another player on a connection of its own to the stand-in server, speaking the client's frames (serial digit,
    /// command, NUL) and reading the server's lines, for the jobs that need a second player online (whispers, guild
    /// applicants, friends, room members).
    /// </summary>
    sealed class Peer : IDisposable
    {
        readonly TcpClient mClient;
        readonly List<string> mLines = new List<string>();
        readonly List<byte[]> mFrames = new List<byte[]>();
        public readonly JsonObject Record;

        public Peer(string _name)
        {
            // on the server of the start's lobby when a test runs in it
            var server = Ixvirex.Tests.Start.StartLobby.Running ? Ixvirex.Tests.Start.StartLobby.Server : null;
            Record = server == null ? LobbyWorld.OtherPlayer(_name) : server.Players.Find("other-" + _name, System.IO.File.ReadAllText(System.IO.Path.Combine(server.DataDir, "new_player.json")));
            if (server != null) server.Players.Change(Record, p => p["user"]["name"] = _name);
            mClient = new TcpClient("127.0.0.1", (server ?? LobbyWorld.Server).TcpPort);
            new Thread(Read) { IsBackground = true }.Start();
            Send("login {\"uuid\":\"other-" + _name + "\"}");
            Wait("login");
        }

        public string Fuid { get { return (string)Record["user"]["fuid"]; } }

        public void Send(string _cmd)
        {
            byte[] frame = Encoding.UTF8.GetBytes("0" + _cmd + "\0");
            mClient.GetStream().Write(frame, 0, frame.Length);
        }

        /// <summary>The peer's role moved as its client's sync reports it: a Sync frame [0x82][int32 size][int32 rid][position][yaw in radians].</summary>
        public void Move(int _rid, UnityEngine.Vector3 _position, float _yaw)
        {
            var body = new List<byte>();
            foreach (float f in new[] { _position.x, _position.y, _position.z, _yaw }) body.AddRange(BitConverter.GetBytes(f));
            byte[] frame = new byte[] { 0x82 }.Concat(BitConverter.GetBytes(body.Count + 4)).Concat(BitConverter.GetBytes(_rid)).Concat(body).ToArray();
            mClient.GetStream().Write(frame, 0, frame.Length);
        }

        /// <summary>Sends a command and returns the payload of the first line of that name the server sends back.</summary>
        public string Ask(string _cmd)
        {
            Send(_cmd);
            return Wait(_cmd.Split(' ')[0]).ToJsonString();
        }

        /// <summary>Runs the game's frames until the server sends this player a line of that name (and match), and takes it.</summary>
        public JsonNode Wait(string _name, Func<JsonNode, bool> _match = null, int _ms = 20000)
        {
            JsonNode found = null;
            LobbyWorld.RunUntil(() =>
            {
                lock (mLines)
                {
                    for (int i = 0; i < mLines.Count && found == null; i++)
                    {
                        if (!mLines[i].StartsWith(_name + " ")) continue;
                        JsonNode payload = JsonNode.Parse(mLines[i].Substring(_name.Length + 1));
                        if (_match != null && !_match(payload)) continue;
                        mLines.RemoveRange(0, i + 1);
                        found = payload;
                    }
                }
                return found != null;
            }, _ms);
            return found;
        }

        /// <summary>Runs the game's frames until a battle frame reaches this player calling the named RPC; its bytes.</summary>
        public byte[] WaitRpc(string _method)
        {
            byte[] name = Encoding.UTF8.GetBytes(_method);
            byte[] found = null;
            LobbyWorld.RunUntil(() =>
            {
                lock (mLines)
                    // an RPC body: int32 identity, int32 seq, byte name length, the name
                    found = mFrames.FirstOrDefault(f => f.Length >= 14 + name.Length && f[13] == name.Length && f.Skip(14).Take(name.Length).SequenceEqual(name));
                return found != null;
            });
            return found;
        }

        void Read()
        {
            var pending = new List<byte>();
            byte[] buffer = new byte[16384];
            try
            {
                int n;
                while ((n = mClient.GetStream().Read(buffer, 0, buffer.Length)) > 0)
                {
                    pending.AddRange(buffer.Take(n));
                    while (pending.Count > 0)
                    {
                        // a battle frame [type >= 0x80][int32 size][body] is passed over; a text line ends at '\n'
                        int frame = pending[0] >= 0x80 ? (pending.Count >= 5 ? BitConverter.ToInt32(pending.Skip(1).Take(4).ToArray(), 0) + 5 : 0) : pending.IndexOf((byte)'\n') + 1;
                        if (frame <= 0 || frame > pending.Count) break;
                        if (pending[0] < 0x80) lock (mLines) mLines.Add(Encoding.UTF8.GetString(pending.Take(frame - 1).ToArray()));
                        else lock (mLines) mFrames.Add(pending.Take(frame).ToArray());
                        pending.RemoveRange(0, frame);
                    }
                }
            }
            catch (Exception) { }
        }

        public void Dispose()
        {
            mClient.Close();
        }
    }
}
