using System;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace Ixvirex.Tests.Lobby
{
    /// <summary>
    /// A second player online at the same time, for the jobs that need one (whispers, guild applicants):
    /// a bare connection to the stand-in server in NetworkManager's frames, logged in as LobbyWorld.OtherPlayer's record.
    /// </summary>
    sealed class OtherClient : IDisposable
    {
        readonly TcpClient mTcp;
        readonly StreamReader mReader;

        public OtherClient(string _name)
        {
            LobbyWorld.OtherPlayer(_name);
            mTcp = new TcpClient("127.0.0.1", LobbyWorld.Server.TcpPort);
            mReader = new StreamReader(mTcp.GetStream(), Encoding.UTF8);
            Ask("login {\"uuid\":\"other-" + _name + "\"}");
        }

        /// <summary>Sends a command and returns the payload of the first line of that name the server sends back.</summary>
        public string Ask(string _cmd)
        {
            Send(_cmd);
            return Next(_cmd.Split(' ')[0]);
        }

        /// <summary>The payload of the next line of that name the server sends.</summary>
        public string Next(string name)
        {
            mTcp.ReceiveTimeout = 10000;
            while (true)
            {
                string line = mReader.ReadLine();
                if (line == null) throw new IOException("closed");
                if (line.StartsWith(name + " ")) return line.Substring(name.Length + 1);
            }
        }

        public void Send(string _cmd)
        {
            byte[] frame = Encoding.UTF8.GetBytes("1" + _cmd + "\0");
            mTcp.GetStream().Write(frame, 0, frame.Length);
        }

        public void Dispose()
        {
            mTcp.Close();
        }
    }
}
