using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using Ixvirex.Networking;
using UnityEngine;

namespace Ixvirex.Tests.Screens
{
    /// <summary>
    /// A game server on a loopback port that the client has logged in to: the lobby's commands
    /// arrive here as the client framed them, and lines sent from here reach ClientData's handlers.
    /// </summary>
    sealed class LobbyServer : IDisposable
    {
        readonly TcpListener mListener;
        readonly TcpClient mClient;
        readonly NetworkStream mStream;
        readonly List<byte> mBuffer = new List<byte>();

        public LobbyServer()
        {
            mListener = new TcpListener(IPAddress.Loopback, 0);
            mListener.Start();
            int port = ((IPEndPoint)mListener.LocalEndpoint).Port;
            ClientData data = ClientData.Instance;
            EnsureLanguage();
            // a link left open by another test is closed first, so the client dials this server
            NetworkManager.Instance.Disconnect();
            NetworkManager.Instance.Connect(Encoding.UTF8.GetBytes("[\"127.0.0.1\"," + port + "," + port + ",\"k\",1,0,\"tw\"]"));
            var accept = mListener.AcceptTcpClientAsync();
            if (!accept.Wait(5000)) throw new TimeoutException("the client did not connect");
            mClient = accept.Result;
            mStream = mClient.GetStream();
            mStream.ReadTimeout = 5000;
            Frames(() => NetworkManager.Instance.ConnectionStatus == ConnectionState.Connected);
            // the login reply logs the client in; it names the account the client already holds
            Send("login {\"result\":1,\"account\":\"" + data.Account + "\",\"session_key\":\"" + data.SessionKey + "\"}");
            Frames(() => data.CurrentLoginState == LoginResult.Done);
        }

        /// <summary>The lobby runs with a language table loaded; an empty one answers each key with itself.</summary>
        public static void EnsureLanguage()
        {
            FieldInfo language = typeof(Localization).GetField("Instance", BindingFlags.NonPublic | BindingFlags.Static);
            if (language.GetValue(null) == null) language.SetValue(null, new Localization());
        }

        /// <summary>Drives the player loop until done says true.</summary>
        public static void Frames(Func<bool> done)
        {
            DateTime end = DateTime.UtcNow.AddSeconds(5);
            while (!done())
            {
                if (DateTime.UtcNow > end) throw new TimeoutException();
                PlayerLoopDriver.Frame(0.02f);
                Thread.Sleep(2);
            }
        }

        public void Send(string line)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(line + "\n");
            mStream.Write(bytes, 0, bytes.Length);
        }

        /// <summary>The next command named name that the client sent (other traffic is skipped).</summary>
        public string Next(string name)
        {
            byte[] buf = new byte[4096];
            while (true)
            {
                int nul = mBuffer.IndexOf(0);
                if (nul >= 0)
                {
                    string frame = Encoding.UTF8.GetString(mBuffer.GetRange(1, nul - 1).ToArray());
                    mBuffer.RemoveRange(0, nul + 1);
                    if (frame == name || frame.StartsWith(name + " ")) return frame;
                    continue;
                }
                int n = mStream.Read(buf, 0, buf.Length);
                if (n <= 0) throw new InvalidOperationException("connection closed");
                for (int i = 0; i < n; i++) mBuffer.Add(buf[i]);
            }
        }

        public void Dispose()
        {
            NetworkManager.Instance.Disconnect();
            mClient.Close();
            mListener.Stop();
        }
    }
}
