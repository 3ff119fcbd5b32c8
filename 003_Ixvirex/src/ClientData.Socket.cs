using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using JsonFx.Json;
using Ixvirex;
using Ixvirex.Networking;

/// <summary>
/// The socket side of ClientData: the login exchange and the Socket component that drains the
/// network's command queue into the com_* handlers on the main thread.
/// </summary>
public partial class ClientData
{
    public LoginResult CurrentLoginState { get { return mResult; } }

    public string SessionKey { get { return mSessionKey; } }

    public string Account { get { return mAccount; } }

    /// <summary>Set while the store build is under review: payment choices and some links are hidden. The login reply says.</summary>
    public static bool ReviewFlag { get { return mReviewFlag != 0; } }

    /// <summary>
    /// Logs in on the open connection: 2 from the lobby and login flow, 3 when a battle logs in
    /// again. The device id names a guest account; the reply (com_login) raises Socket_LoginResult.
    /// </summary>
    public void StartLogin(int _type, params string[] _args)
    {
        mResult = LoginResult.Unknown;
        var login = new Dictionary<string, object>
        {
            { "type", _type },
            { "uuid", Platform.getUUID() },
            { "account", mAccount },
            { "session_key", mSessionKey ?? string.Empty },
            { "ver", Platform.getAppVersion() },
            { "args", _args ?? new string[0] },
        };
        NetworkManager.Instance.WriteSocket("login " + JsonWriter.Serialize(login));
    }

    /// <summary>login {"result":1,"account":..,"session_key":..,"review":0} or {"result":0,"err":..}.</summary>
    private void com_login(string _value)
    {
        var json = JsonReader.Deserialize(_value) as Dictionary<string, object>;
        string[] msg;
        if (json != null && json.GetIntValue("result") == 1)
        {
            mAccount = json.GetStringValue("account", mAccount);
            mSessionKey = json.GetStringValue("session_key", string.Empty);
            mReviewFlag = json.GetIntValue("review", mReviewFlag);
            mResult = LoginResult.Done;
            msg = new string[] { mAccount };
            NetworkManager.Instance.StartPingPong();
        }
        else
        {
            mResult = LoginResult.Unknown;
            msg = new string[] { json == null ? string.Empty : json.GetStringValue("err", string.Empty) };
        }

        if (Socket_LoginResult != null)
        {
            Socket_LoginResult(mResult, msg);
        }
    }

    /// <summary>Runs a server command's com_ handler, then ends the waits for that command.</summary>
    private void DispatchSocketCommand(string _key, string _value)
    {
        UnityAction<string> handler;
        if (mSocketDispatcher.TryGetValue(_key, out handler))
        {
            try
            {
                handler(_value);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
        else
        {
            DebugHelper.LogWarningFormat("未處理的指令 {0}", _key);
        }
        mSocket.EndWaits(_key, _value);
    }

    /// <summary>
    /// Lives on the DontDestroyOnLoad ">Socket<" object: hosts ClientData's coroutines, hands the
    /// network's connection events and server commands to ClientData each frame, and sends the
    /// commands written before login once login is done.
    /// </summary>
    public class Socket : MonoBehaviour, NetworkManager.IClientCallback
    {
        public readonly Queue<string> pendingSocketCmd = new Queue<string>();

        private readonly List<WaitUnit> mWaits = new List<WaitUnit>();

        // connection events arrive on the network threads
        private readonly Queue<Action> mConnectionEvents = new Queue<Action>();

        private void Awake()
        {
            NetworkManager.Instance.ClientCallback = this;
        }

        public WaitUnit Wait(string _cmd)
        {
            WaitUnit unit = new WaitUnit(_cmd);
            mWaits.Add(unit);
            return unit;
        }

        public void CancelWait(WaitUnit _unit)
        {
            mWaits.Remove(_unit);
        }

        internal void EndWaits(string _cmd, string _value)
        {
            List<WaitUnit> done = mWaits.FindAll(w => w.Command == _cmd);
            mWaits.RemoveAll(w => w.Command == _cmd);
            foreach (WaitUnit w in done)
            {
                w.Done(_value);
            }
        }

        private void Update()
        {
            ClientData data = ClientData.Instance;
            while (true)
            {
                Action connectionEvent;
                lock (mConnectionEvents)
                {
                    if (mConnectionEvents.Count == 0)
                    {
                        break;
                    }
                    connectionEvent = mConnectionEvents.Dequeue();
                }
                connectionEvent();
            }

            SocketCommand cmd;
            while ((cmd = NetworkManager.Instance.DeSocketQueue()) != null)
            {
                data.DispatchSocketCommand(cmd.Key, cmd.Value);
            }

            while (data.mResult != LoginResult.Unknown && pendingSocketCmd.Count > 0)
            {
                NetworkManager.Instance.WriteSocket(pendingSocketCmd.Dequeue());
            }
        }

        private void Post(Action _action)
        {
            lock (mConnectionEvents)
            {
                mConnectionEvents.Enqueue(_action);
            }
        }

        public void OnStartConnect(string ip, int port)
        {
            Post(() => ClientData.Instance.SocketStartConnect());
        }

        public void OnConnected(string ip, int port)
        {
            Post(() =>
            {
                ClientData data = ClientData.Instance;
                data.SocketConnected();
                if (data.Socket_ConnectInfo != null)
                {
                    data.Socket_ConnectInfo(1, ip + ":" + port);
                }
            });
        }

        /// <summary>A connection that ends before login reports code 3 with the reason to the login flow.</summary>
        public void OnDisconnect(DisconnectReason reason)
        {
            Post(() =>
            {
                ClientData data = ClientData.Instance;
                bool wasLoggedIn = data.mResult != LoginResult.Unknown;
                data.SocketDisconnect();
                if (!wasLoggedIn && data.Socket_ConnectInfo != null)
                {
                    data.Socket_ConnectInfo(3, reason.ToString());
                }
            });
        }

        public void OnStartReconnect()
        {
            Post(() => ClientData.Instance.SocketReconnectStart());
        }

        public void OnReconnected()
        {
            Post(() =>
            {
                ClientData.Instance.SocketReconnected();
                NetworkManager.Instance.StartPingPong();
            });
        }
    }
}
