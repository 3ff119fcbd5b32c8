/*
 * Keeps one process-wide connection to a server and hides connecting, reconnecting and framing
 * from the rest of the program. A Connect overload fills a queue of host and port candidates from
 * an HTTP server list, from list bytes or from one given host, and TryConnectToServer opens a
 * GSSocket to the next one; every socket end comes back through SocketCallback.DidDisconnect to
 * TryConnectToServer, which tries the next candidate, retries the last server with a reconnect
 * key, or reports the disconnect. Received bytes are cut into newline-ended text commands and
 * length-prefixed binary frames; a few commands are handled here and the rest wait in queues the
 * program polls. Outgoing text gets a rotating digit and a '\0', and PingPong timers keep the link
 * alive and measure latency. State is touched from the caller's thread, socket worker threads and
 * timer threads.
 */
#define ENABLE_DEBUG_LOG

using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Diagnostics;
using System.Collections.Generic;

using JsonFx.Json;


namespace Ixvirex.Networking
{
    #region [Class] NetworkManager

    public sealed class NetworkManager
    {
        #region [Interface] NetworkManager.IClientCallback

        /// <summary>
        /// Events raised to the program; they can arrive on the caller's thread, a socket worker
        /// thread or a timer thread.
        /// </summary>
        public interface IClientCallback
        {
            void OnStartConnect(string ip, int port);
            void OnConnected(string ip, int port);
            void OnDisconnect(DisconnectReason reason);
            void OnStartReconnect();
            void OnReconnected();
        }

        #endregion [Interface] NetworkManager.IClientCallback
        #region [Class] NetworkManager.NullClientCallback

        private sealed class NullClientCallback : NetworkManager.IClientCallback
        {
            public void OnStartConnect(string ip, int port) { }
            public void OnConnected(string ip, int port) { }
            public void OnDisconnect(DisconnectReason reason) { }
            public void OnStartReconnect() { }
            public void OnReconnected() { }
        } // End of private sealed class NullClientCallback : IClientCallback

        #endregion [Class] NetworkManager.NullClientCallback

        /// <summary>
        /// Handler for a command registered in mSocketCommandDispatcher; it gets the text after the
        /// first space, or null when there is none.
        /// </summary>
        private delegate void InternalSocketDelegate(string value);

        #region [Static Field/Property]

        /// <summary>
        /// Cap on reconnect attempts to the last server; ReconnectFailed sets the counter to this
        /// value so that no further attempt starts.
        /// </summary>
        private const int RECONNECT_MAX_RETRY = 5;
        /// <summary>
        /// Seconds used when the second word of "!setRC" is not a number.
        /// </summary>
        private const int RECONNECT_DEFAULT_MAX_TIME = 15;
        private const int TERMINATE_SERVER_LIST_REQUEST = 1;
        private const int TERMINATE_SOCKET_CONNECTION = 2;
        /// <summary>
        /// Bit flags for EndConnection: 1 ends the server list request, 2 the socket, and
        /// TERMINATE_BOTH is 3.
        /// </summary>
        private const int TERMINATE_BOTH = TERMINATE_SERVER_LIST_REQUEST | TERMINATE_SOCKET_CONNECTION;
        private static readonly IClientCallback DEFAULT_CLIENT_CALLBACK = new NullClientCallback();

        /// <summary>
        /// The instance is created once by the type initializer of the nested Singleton class, the
        /// first time this property reads it.
        /// </summary>
        public static NetworkManager Instance { get { return Singleton.SharedInstance; } }

        #endregion [Static Field/Property]
        #region [Field]

        private HttpWebRequestHelper mHttpWebRequestHelper;
        private GSSocket mSocket;
        private IClientCallback mCallback = DEFAULT_CLIENT_CALLBACK;
        /// <summary>
        /// Maps the first word of a received line to a handler that consumes it here; unmatched
        /// lines go to mSocketQueue.
        /// </summary>
        private readonly Dictionary<string, InternalSocketDelegate> mSocketCommandDispatcher = new Dictionary<string, InternalSocketDelegate>();
        private readonly PingPong mPingPong = new PingPong();
        private readonly Timer mReconnectTimer;
        private readonly ServerListRequestCallback mServerListRequestCallback = new ServerListRequestCallback();
        private readonly SocketCallback mSocketCallback = new SocketCallback();
        private readonly StringBuilder mProxyKey = new StringBuilder();
        private readonly StringBuilder mRCKey = new StringBuilder();
        /// <summary>
        /// Seconds the whole reconnect phase may last, taken from the second word of "!setRC";
        /// TryConnectToServer multiplies it by 1000 for the timer.
        /// </summary>
        private int mReconnectMaxTime = 0;
        /// <summary>
        /// Sent with "!RCi" and every "_ping"; it counts received lines whose key does not start
        /// with '!' or '_', plus each "!ping", and "!setSEQ" overwrites it.
        /// </summary>
        private uint mReconnetSeq = 0;
        /// <summary>
        /// Attempts made since the last fresh connect or "!RCOK"; PrepareConnection leaves it as it
        /// is.
        /// </summary>
        private uint mReconnectRetry = 0;
        private IPEndPoint mServerEndPoint;
        /// <summary>
        /// need_drt value from the server list, exposed as NeedDrt and reset to 0 on every new
        /// Connect.
        /// </summary>
        private int mNeedDrt = 0;
        private bool mCanReconnect = false;
        private readonly StringBuilder mCountry = new StringBuilder();

        #endregion [Field]

        public int ReconnectMaxTime { get { return mReconnectMaxTime; } }
        public long PingTime { get { return mPingPong.PingTime; } }

        #region [Property] ConnectionStatus, NeedDrt, Country, ProxyKey, ProxyHost

        public ConnectionState ConnectionStatus { get { return mConnectionState; } }
        public int NeedDrt { get { return mNeedDrt; } }
        public string Country { get { return mCountry.ToString(); } }
        public string ProxyKey { get { return mProxyKey.ToString(); } }
        /// <summary>
        /// Reads the server chosen by the last connection attempt; before any attempt
        /// mLastConnectSetting is null and this getter throws NullReferenceException.
        /// </summary>
        public string ProxyHost { get { return mLastConnectSetting.Host; } }
        public bool CanReconnect { get { return mCanReconnect; } }

        #endregion // [Property] ConnectionStatus, NeedDrt, Country, ProxyKey, ProxyHost

        #region [Property] ClientCallback

        public IClientCallback ClientCallback
        {
            // A null value restores the no-op callback, so mCallback is never null.
            set { mCallback = (value != null) ? value : DEFAULT_CLIENT_CALLBACK; }
        }

        #endregion // [Property] ClientCallback

        #region [Field] Connection

        /// <summary>
        /// The Connect overloads treat any value ordered after Disconnected as a connection in
        /// progress and refuse to start another.
        /// </summary>
        private ConnectionState mConnectionState = ConnectionState.Disconnected;
        private readonly Queue<SocketCommand> mSocketQueue = new Queue<SocketCommand>();
        private readonly Queue<BinaryCommand> mBinaryQueue = new Queue<BinaryCommand>();
        /// <summary>
        /// 10 is only the starting capacity; ParseServerList adds one entry per host and port.
        /// </summary>
        private readonly Queue<ServerParam> mServerParamQueue = new Queue<ServerParam>(10);
        /// <summary>
        /// Serializes the serial increment with the enqueue, so the digits on the wire follow the
        /// order of the write queue.
        /// </summary>
        private readonly object mSocketWriteLock = new object();
        /// <summary>
        /// Taken with TryEnter, so a Connect that races another one returns at once instead of
        /// waiting for it.
        /// </summary>
        private readonly object mConnectLock = new object();
        private uint mSocketSendSerial = 0;
        private ServerParam mLastConnectSetting;
        /// <summary>
        /// Outgoing lines that start with this text are not logged by DidSendData; an empty value
        /// disables the check.
        /// </summary>
        private string mConnectionTrackingName = string.Empty;

        #endregion // [Field] Connection
        #region [Method][Constructor]

        private NetworkManager()
        {
            // Created with no due time, so it stays idle until TryConnectToServer starts the
            // reconnect countdown.
            mReconnectTimer = new Timer(ReconnectFailed);
            mCallback = DEFAULT_CLIENT_CALLBACK;

            // Commands registered here are consumed on the socket worker thread and never reach
            // mSocketQueue.
            mSocketCommandDispatcher.Add("!setRC", OnSetReconnectKey);
            mSocketCommandDispatcher.Add("!setSEQ", OnSetSequence);
            mSocketCommandDispatcher.Add("!RCOK", OnReconnectOk);
            mSocketCommandDispatcher.Add("_pong", OnPong);
            mSocketCommandDispatcher.Add("!ping", OnPing);
        }

        #endregion // [Method][Constructor]
        #region [Method][Connection] Public

        public void Connect(string url)
        {
            // The state is checked before and again after TryEnter: the first check avoids the
            // lock on the common path, the second catches another Connect that moved the state on
            // in between. A null url is ignored.
            if (mConnectionState > ConnectionState.Disconnected || url == null)
                return;


            if (Monitor.TryEnter(mConnectLock))
            {
                try 
                {
                    if (mConnectionState > ConnectionState.Disconnected)
                        return;

                    // Set before the HTTP request starts, so further Connect calls return while
                    // the list is loading.
                    mConnectionState = ConnectionState.Connecting;
                    Debug.Print("prepare to login " + url, 0);
                    PrepareConnection();
                    // Returns at once; the outcome arrives through ServerListRequestCallback,
                    // which either parses the list and connects or ends the request and reports
                    // OnDisconnect.
                    RequestServerList(url, mServerListRequestCallback);
                }
                finally 
                {
                    Monitor.Exit(mConnectLock);
                }
           }
        }

        /// <summary>
        /// Same as the url overload but with the server list JSON already in hand; if parsing
        /// returns false the state stays Disconnected and no callback is raised.
        /// </summary>
        public void Connect(byte[] serverlist)
        {
            if (mConnectionState > ConnectionState.Disconnected)
                return;

            if (Monitor.TryEnter(mConnectLock))
            {
                try
                {
                    if (mConnectionState > ConnectionState.Disconnected)
                        return;

                    PrepareConnection();

                    if (ParseServerList(new MemoryStream(serverlist)))
                    {
                        mConnectionState = ConnectionState.Connecting;
                        TryConnectToServer();
                    }
                }
                finally
                {
                    Monitor.Exit(mConnectLock);
                }
            }

        }

        /// <summary>
        /// Connects to one given host and port over IPv4 with k as the proxy key, skipping the
        /// server list.
        /// </summary>
        public void Connect(string k, string a, int p)
        {
            if (mConnectionState > ConnectionState.Disconnected)
                return;

            if (Monitor.TryEnter(mConnectLock))
            {
                try
                {
                    if (mConnectionState > ConnectionState.Disconnected)
                        return;

                    mConnectionState = ConnectionState.Connecting;
                    PrepareConnection();
                    // Appended after PrepareConnection emptied the key, so it replaces any earlier
                    // value.
                    mProxyKey.Append(k);
                    mServerParamQueue.Enqueue(new ServerParam(a, p, false));
                    TryConnectToServer();
                }
                finally 
                {
                    Monitor.Exit(mConnectLock);
                }
            }
        }

        /// <summary>
        /// Stops the reconnect countdown first so it cannot fire afterwards; ending the socket with
        /// needCallback false swaps out its callbacks, so DidDisconnect does not run, no reconnect
        /// starts and no OnDisconnect is raised.
        /// </summary>
        public void Disconnect()
        {
            mReconnectTimer.Change(Timeout.Infinite, Timeout.Infinite);
            EndConnection(TERMINATE_BOTH, false);
        }

        public void WriteSocket(string data)
        {
            // each line has a SEQ between 0~9, and followed by a '\0' to split lines
            if (mSocket != null)
            {
                lock (mSocketWriteLock)
                {
                    // The prefix is the serial modulo 10: with mSocketSendSerial at 12, "!ping"
                    // goes out as "2!ping" followed by '\0', and the serial becomes 13.
                    // GSSocket.Write drops the bytes unless the socket is connected.
                    mSocket.Write(System.Text.Encoding.UTF8.GetBytes(
                        (mSocketSendSerial++ % 10) + data + '\0'));
                }
            }
        }

        public void Tracking(string data)
        {
            // Stored before the write so that DidSendData, which runs later on the worker thread,
            // already skips logging this line.
            mConnectionTrackingName = data;

            WriteSocket(data);
        }

        /// <summary>
        /// Sent as given, with no serial prefix or '\0'; null or empty arrays are ignored.
        /// </summary>
        public void WriteRawSocket(byte[] raw)
        {
            if ((mSocket != null) && (raw != null) && (raw.Length > 0))
            {
                lock (mSocketWriteLock)
                {
                    mSocket.Write(raw);
                }
            }
        }

        /// <summary>
        /// Only takes effect while Connected; both timers fire at once, then "!ping" every 10 s and
        /// "_ping" every 2 s.
        /// </summary>
        public void StartPingPong()
        {
            if ((mSocket != null) && (mConnectionState == ConnectionState.Connected))
            {
                mPingPong.StartKeppAlive();
                mPingPong.StartPingPong();
            }
        }

        #endregion // [Method][Connection] Public
        #region [Method][Connection] Private

        /// <summary>
        /// Clears everything learned from a previous server list or session so a new Connect starts
        /// fresh.
        /// </summary>
        private void PrepareConnection()
        {
            mServerParamQueue.Clear();
            mSocketQueue.Clear();

            mRCKey.Length = 0;
            mProxyKey.Length = 0;
            mCountry.Length = 0;
            mSocketSendSerial = 0;
            mReconnetSeq = 0;
            mReconnectMaxTime = 0;
            mNeedDrt = 0;
            mCanReconnect = false;
        }

        private void RequestServerList(string url, IHttpWebRequestCallback callback)
        {
            HttpWebRequest mHttpWebRequest = (HttpWebRequest)WebRequest.Create(new Uri(url));
            mHttpWebRequest.Method = "GET";
            mHttpWebRequest.AllowAutoRedirect = true;
            // With both timeouts infinite, the request ends only by a response, a failure, or
            // TerminateServerListRequest.
            mHttpWebRequest.Timeout = -1; // infinite
            mHttpWebRequest.ReadWriteTimeout = -1; // infinite

            mHttpWebRequestHelper = new HttpWebRequestHelper(mHttpWebRequest, callback);
            HttpWebRequestHelper.StartRequest(mHttpWebRequestHelper);
        }

        // 連線到server，如果server 列表是空的，reconnect. 還是不行，視為client 強制斷線
        private void TryConnectToServer()
        {
            // Closes any previous socket without callbacks, so its DidDisconnect cannot call back
            // into this method a second time; this also stops both ping timers.
            TerminateSocketConnection(false);

            // Three cases in order: the next untried candidate, a reconnect to the last server, or
            // giving up.
            if (mServerParamQueue.Count > 0)
            {
                // 有server 資料
                ServerParam server = mServerParamQueue.Dequeue();
                Debug.Print(string.Format("TryConnect count = {0}, server = {1}", mServerParamQueue.Count, server), 1);

                TcpClient tcpClient = CreateTcpInstance(server.UseIpV6);

                mLastConnectSetting = server;
                mSocket = new GSSocket(tcpClient);
                // Each candidate gets 1500 ms; when it fails, the socket's DidDisconnect returns
                // here and the next one is dequeued, so the list is walked one entry per attempt.
                mSocket.Connect(server.Host, server.Port, mSocketCallback, 1500);
                mCallback.OnStartConnect(server.Host, server.Port);
            }
            else if ((mRCKey.Length > 0) && (mReconnectRetry < RECONNECT_MAX_RETRY))
            {
                // 先檢查有無可送的reconnect key，再檢查有無超過最大重連次數
                mConnectionState = ConnectionState.Reconnecting;
                ++mReconnectRetry;
                Debug.Print(string.Format("Reconnect to {0}, retry = {1}", mLastConnectSetting.Host, mReconnectRetry), 2);

                // real reconnect
                TcpClient tcpClient = CreateTcpInstance(mLastConnectSetting.UseIpV6);
                mSocket = new GSSocket(tcpClient);
                mSocket.Connect(mLastConnectSetting.Host, mLastConnectSetting.Port, mSocketCallback, 1500);

                // Only the first attempt starts the countdown of mReconnectMaxTime seconds and
                // raises OnStartReconnect; later attempts come here from DidDisconnect after its 3
                // s pause.
                if (mReconnectRetry == 1)
                {
                    Debug.Print("reconnect countdown start", 2);
                    mReconnectTimer.Change(mReconnectMaxTime * 1000, Timeout.Infinite);

                    mCallback.OnStartReconnect();
                }
            }
            else
            {
                // Reconnecting here means the retry limit or the countdown ended the attempts,
                // reported as Reconnect; otherwise the candidates ran out without a reconnect key,
                // reported as Broken.
                if (mConnectionState == ConnectionState.Reconnecting)
                {
                    Debug.Print("disconnect because reconnect", 3);
                    mReconnectTimer.Change(Timeout.Infinite, Timeout.Infinite);
                    mCallback.OnDisconnect(DisconnectReason.Reconnect);
                }
                else
                {
                    Debug.Print("disconnect because other (see log)", 3);
                    mCallback.OnDisconnect(DisconnectReason.Broken);
                }

                mConnectionState = ConnectionState.Disconnected;
            }
        }

        private TcpClient CreateTcpInstance(bool _useV6)
        {
            // Linger on with 0 seconds makes Close reset the connection at once instead of a
            // graceful shutdown, and NoDelay turns off Nagle batching so short commands go out
            // immediately.
            return new TcpClient(_useV6 ? System.Net.Sockets.AddressFamily.InterNetworkV6 : System.Net.Sockets.AddressFamily.InterNetwork)
                 {
                     LingerState = new System.Net.Sockets.LingerOption(true, 0),
                     NoDelay = true,
                     SendTimeout = 0, // infinite (-1 is refused on Linux)
                     ReceiveTimeout = 0, // infinite
                 };
        }

        private bool ParseServerList(MemoryStream ms)
        {
            JsonReader reader = new JsonFx.Json.JsonReader(ms);
            object rootObj = reader.Deserialize();

			int[] pPortCandidateArray = new int[2]; 
			
			string hostList;
			string pKey;
			string country;

			// Array form: host list, port, second port, proxy key, reconnect flag, need_drt, then
			// country; fewer than six entries is rejected.
			if (rootObj.GetType() == typeof(System.Collections.Generic.List<object>)) {
                var proxyData = rootObj as List<object>;

                if (proxyData.Count < 6) {
                    return false;
                }

                hostList = proxyData.GetStringValue(0, string.Empty); // PHostX
                pPortCandidateArray[0] = proxyData.GetIntValue(1, 0); // pPort

                pPortCandidateArray[1] = proxyData.GetIntValue(2, 0); // pPort2
                pKey = proxyData.GetStringValue(3, string.Empty); // PKey
                mCanReconnect = proxyData.GetIntValue(4, 0) == 1;  // enable_proxy_reconnect
                mNeedDrt = proxyData.GetIntValue(5, 0);  // need_drt
                country = proxyData.GetStringValue(6, string.Empty); // country
			}
			else {
				// Object form keyed PHostX, PPort, PPort2, PKey, need_drt, enable_proxy_reconnect
				// and country; fewer than seven keys is rejected.
				var proxyData = rootObj as System.Collections.Generic.Dictionary<string, object>;
				
				if (proxyData.Count < 7) {
					return false;
				}
				
				pPortCandidateArray[0] = proxyData.GetIntValue("PPort", 0);
				pPortCandidateArray[1] = proxyData.GetIntValue("PPort2", 0);
				
				hostList = proxyData.GetStringValue("PHostX", string.Empty);
				
				pKey = proxyData.GetStringValue("PKey", string.Empty);
				
				mNeedDrt = proxyData.GetIntValue("need_drt", 0);
				mCanReconnect = (proxyData.GetIntValue("enable_proxy_reconnect", 0) == 1);
				
				country = proxyData.GetStringValue("country", string.Empty);
			}

            mProxyKey.Append(pKey);
            mCountry.Append(country);

            // Hosts are comma separated and enqueued per port: hosts "a,b" with ports 80 and 81
            // give a:80, b:80, a:81, b:81, all IPv4.
            var hosts = hostList.Split(',');
            for (int portIndex = 0; portIndex < pPortCandidateArray.Length; ++portIndex)
            {
                for (int hostsIndex = 0; hostsIndex < hosts.Length; ++hostsIndex)
                {
                    mServerParamQueue.Enqueue(new ServerParam(hosts[hostsIndex], pPortCandidateArray[portIndex], false));
                }
            }

            return true;
        }

        #endregion // [Method][Connection] Private
        #region [Method][Connection][Close] Private

        /// <summary>
        /// Set first so EnSocketQueue and EnBinaryQueue stop accepting anything still arriving.
        /// </summary>
        private void EndConnection(int type, bool needCallback)
        {
            mConnectionState = ConnectionState.Disconnected;

            if ((type & TERMINATE_SERVER_LIST_REQUEST) != 0)
            {
                TerminateServerListRequest(needCallback);
            }
            if ((type & TERMINATE_SOCKET_CONNECTION) != 0)
            {
                TerminateSocketConnection(needCallback);
            }
        }

        private void TerminateServerListRequest(bool needCallback)
        {
            if (mHttpWebRequestHelper != null)
            {
                mHttpWebRequestHelper.Disconnect(needCallback);
            }
            // Cleared even when no request existed; a helper is never reused.
            mHttpWebRequestHelper = null;
        }

        // 有以下原因socket會被關閉
        // 1) 伺服器關入斷線名單, 回的訊息(!drt)已經關了
        // 2) 主動呼叫 Disconnect
        // 3) socket 送資料時，因為異常被戳到 (ex.伺服器被駭，iptables 擋, IDC維修...)
        // 4) 伺服器出問題關Server (ex.java死掉???)
        private void TerminateSocketConnection(bool needCallback)
        {
            // With needCallback true the timers keep running until the socket's WillDisconnect
            // stops them.
            if (!needCallback)
            {
                mPingPong.StopKeepAlive();
                mPingPong.StopPingPong();
            }

            // Drops commands not yet polled, so nothing from the old connection is handed out
            // afterwards.
            ClearSocketQueue();
            if (mSocket != null)
            {
                // With true the worker still runs DidDisconnect, which goes on to
                // TryConnectToServer and the reconnect rules; with false the worker exits
                // silently.
                mSocket.Disconnect(needCallback);
            }
            mSocket = null;
        }
        #endregion // [Method][Connection][Close] Private
        #region [Method][Connection][Reconnect] Private

        /// <summary>
        /// Runs on a timer thread when the reconnect countdown expires; pushing the retry count to
        /// the limit makes the TryConnectToServer reached from DidDisconnect report
        /// OnDisconnect(Reconnect) instead of trying again.
        /// </summary>
        private void ReconnectFailed(object stateInfo)
        {
            Debug.Print("reconnect timeout!", 3);
            mReconnectTimer.Change(Timeout.Infinite, Timeout.Infinite);
            mReconnectRetry = RECONNECT_MAX_RETRY;
            TerminateSocketConnection(true);
        }

        #endregion // [Method][Connection][Reconnect] Private
        #region [Method] Debug

        /// <summary>
        /// Feeds a command into the poll queue as if received, skipping the dispatcher and the
        /// sequence count; it is dropped unless Connected.
        /// </summary>
        public void SimulateSocketRecive(string key, string value)
        {
            EnSocketQueue(key, value);
        }

        private void EnSocketQueue(string key, string value)
        {
            lock (mSocketQueue)
            {
                // no need to storage value after disconnect
                if (mConnectionState == ConnectionState.Connected)
                {
                    mSocketQueue.Enqueue(new SocketCommand(key, value));
                }
            }
        }

        private void EnBinaryQueue(byte type, ArraySegment<byte> segment)
        {
            lock (mBinaryQueue)
            {
                // no need to storage value after disconnect
                if (mConnectionState == ConnectionState.Connected)
                {
                    mBinaryQueue.Enqueue(new BinaryCommand(type, segment));
                }
            }
        }

        private void ClearSocketQueue()
        {
            lock (mSocketQueue)
            {
                mSocketQueue.Clear();
            }
            lock (mBinaryQueue)
            {
                mBinaryQueue.Clear();
            }
        }

        /// <summary>
        /// Called by the program to poll; returns null when the queue is empty. The Count check
        /// outside the lock skips locking when empty, and it is repeated inside the lock.
        /// </summary>
        public SocketCommand DeSocketQueue()
        {
            if (mSocketQueue.Count > 0)
            {
                lock (mSocketQueue)
                {
                    if(mSocketQueue.Count > 0)
                        return mSocketQueue.Dequeue();
                }
            }
            return null;
        }

        /// <summary>
        /// Binary counterpart of DeSocketQueue, with the same null result when empty.
        /// </summary>
        public BinaryCommand DeBinaryQueue()
        {
            if(mBinaryQueue.Count > 0)
            {
                lock(mBinaryQueue)
                {
                    if(mBinaryQueue.Count > 0)
                        return mBinaryQueue.Dequeue();
                }
            }
            return null;
        }

        private void NullSocketDispatcher(SocketCommand cmd)
        {
        }

        #endregion [Method] Debug
        #region [Method][Connection] Dispatch

        /// <summary>
        /// Immutable host, port and address-family entry of the candidate queue.
        /// </summary>
        private sealed class ServerParam
        {
            private string mHost;
            private int mPort;
            private bool mUseV6;
            public ServerParam(string host, int port, bool useIpV6)
            {
                mHost = host;
                mPort = port;
                mUseV6 = useIpV6;
            }

            public string Host { get { return mHost; } }
            public int Port { get { return mPort; } }
            public bool UseIpV6 { get { return mUseV6; } }

            public override string ToString()
            {
                // For example host "a" on port 80 prints "a:80@v4".
                return string.Format("{0}:{1}@{2}", mHost, mPort, mUseV6 ? "v6" : "v4");
            }
        } // End of private class ServerParam

        /// <summary>
        /// Collects the HTTP body of the server list request and starts the socket connection once
        /// it is complete.
        /// </summary>
        private sealed class ServerListRequestCallback : IHttpWebRequestCallback
        {
            private MemoryStream mMemoryStream;
            public void DidReceiveResponse(HttpWebRequest request, HttpWebResponse response)
            {
                // A fresh buffer per response, so bytes from an earlier response are not mixed in.
                mMemoryStream = new MemoryStream(4096);
            }

            public void DidReceiveData(HttpWebRequest requst, int bytesRead, byte[] data)
            {
                mMemoryStream.Write(data, 0, bytesRead);
            }

            public void DidFinishLoading(HttpWebRequest request)
            {
                try
                {
                    // Rewound so the JSON reader starts at the first byte written.
                    mMemoryStream.Position = 0;
                    if (Instance.ParseServerList(mMemoryStream))
                    {
                        // Ends the HTTP request without callbacks before the socket is opened.
                        Instance.TerminateServerListRequest(false);
                        Instance.TryConnectToServer();
                    }
                    else
                    {
                        // Thrown only to share the catch below; an exception from
                        // TryConnectToServer lands there too and is reported as Unknow.
                        throw new Exception("wrong server list data");
                    }
                }
                catch(System.Exception e)
                {
                    Debug.Print("server list fail because " + e.Message, 3);
                    Instance.EndConnection(TERMINATE_SERVER_LIST_REQUEST, false);
                    Instance.mCallback.OnDisconnect(DisconnectReason.Unknow);
                }
                finally
                {
                    // Runs on every path; the stream is not used again until the next response
                    // creates a new one.
                    mMemoryStream.Close();
                    mMemoryStream = null;
                }
            }

            public void DidConnectFail(HttpWebRequest request, Exception exception)
            {
                Debug.Print("didConnectFail " + exception.Message, 3);
                Instance.EndConnection(TERMINATE_SERVER_LIST_REQUEST, false);
                // A failed HTTP request is reported as ServerList, apart from the Unknow used for
                // a list that could not be parsed.
                Instance.mCallback.OnDisconnect(DisconnectReason.ServerList);
            }

        } // End of private sealed class ServerListRequestCallback : IHttpWebRequestCallback

        private sealed class SocketCallback : ISocketCallback
        {
            /// <summary>
            /// Starting capacity of the receive stream, which grows when more bytes are pending.
            /// </summary>
            private const int RECV_BUFFER_SIZE = 16384;
            private readonly MemoryStream mMemoryStream;
            private readonly StringBuilder mRecvData;
            private readonly System.Text.Encoding mEncoding;

            public SocketCallback()
            {
                mMemoryStream = new MemoryStream(RECV_BUFFER_SIZE);
                mRecvData = new StringBuilder();
                // UTF-8 with empty replacement strings: invalid byte sequences are removed from
                // decoded text instead of turning into replacement characters.
                mEncoding = System.Text.Encoding.GetEncoding(System.Text.Encoding.UTF8.BodyName,
                    new System.Text.EncoderReplacementFallback(string.Empty),
                    new System.Text.DecoderReplacementFallback(string.Empty));
            }

            public void DidConnectToHost(TcpClient tcpClient)
            {
                Debug.Print("connected to host " + tcpClient.Client.RemoteEndPoint, 0);
                // Drops partial data left from the previous connection so framing starts at a
                // frame boundary.
                mRecvData.Length = 0;
                mMemoryStream.SetLength(0);
                Instance.mServerEndPoint = tcpClient.Client.RemoteEndPoint as IPEndPoint;
                // Emptying the candidates means a later drop goes to the reconnect branch of
                // TryConnectToServer instead of another host.
                Instance.mServerParamQueue.Clear();

                // A reconnect with a key sends "!RCi key seq" and stays Reconnecting until
                // "!RCOK"; any other connect counts as fresh.
                if ((Instance.mConnectionState == ConnectionState.Reconnecting)
                    && (Instance.mRCKey.Length > 0))
                {
                    Instance.WriteSocket("!RCi " + Instance.mRCKey + " " + Instance.mReconnetSeq);
                    // do not notify reconnect callback until server confirm the reconnect key
                    // notify when receive "!RCOK"
                }
                else
                {
                    Instance.mReconnectRetry = 0;
                    Instance.mConnectionState = ConnectionState.Connected;
                    // Reports the resolved remote address, not the host name that was queued.
                    Instance.mCallback.OnConnected(Instance.mServerEndPoint.Address.ToString(), Instance.mServerEndPoint.Port);
                }
            }

            /// <summary>
            /// Appends the new bytes after any leftover tail and cuts frames from the start. A
            /// first byte below 0x80 starts a text line ending in '\n', dispatched without the
            /// newline; otherwise it is a binary frame of one type byte, a 4-byte length read by
            /// BitConverter in machine byte order, and the payload. For "ab\nc", "ab" is
            /// dispatched, index becomes 3, and "c" stays as the tail for the next call.
            /// </summary>
            public void DidReceiveData(TcpClient tcpClient, int bytesRead, byte[] data)
            {
                int index = 0;
                mMemoryStream.Write(data, 0, bytesRead);
                var memoryBuffer = mMemoryStream.GetBuffer();
                int memoryLength = (int)mMemoryStream.Length;

				int markIndex = index;

				do
				{
					// Text
					if (memoryBuffer[index] < 0x80)
					{
						// Scans for '\n' from markIndex; without one, markIndex reaches the end
						// and the partial line waits for more data.
						while (markIndex < memoryLength)
						{
							if (memoryBuffer[markIndex++] == '\n')
							{
								Instance.DispatchCommand(mEncoding.GetString(
									   memoryBuffer, index, markIndex - index - 1));

								index = markIndex;
								break;
							}
						}
					}
					// Binary
					else
					{
						// 8-bit type + 32-bit size + data
						markIndex += 5;
						// The header is read only when at least one byte follows it; otherwise the
						// loop ends and the frame waits.
						if (markIndex < memoryLength)
						{
							byte type = memoryBuffer[index];
							int size = BitConverter.ToInt32(memoryBuffer, index + 1);
							// A negative length throws, which ends the worker loop in GSSocket and
							// closes the connection with this exception.
							if (size < 0)
							{
								throw new InvalidDataException("invalid binary frame size " + size);
							}

							// Example: type 0x81 with length 3 needs 8 bytes in all; with only 7
							// present, markIndex jumps to the end and the frame is kept for the
							// next read.
							if (size <= memoryLength - markIndex)
							{
								markIndex += size;
								// The segment points into the shared receive buffer, which is
								// compacted and overwritten on later reads; the queued
								// BinaryCommand copies it before that.
								Instance.DispatchBinaryCommand(
									type, new ArraySegment<byte>(memoryBuffer, index + 1 + 4, size));

								index = markIndex;
							}
							else
							{
								// wait for the rest of the frame
								markIndex = memoryLength;
							}
						}
					}
				}
				while(markIndex < memoryLength);

                // Moves the unconsumed tail to the front of the buffer.
                memoryLength -= index;
                if (memoryLength > 0)
                {
                    Array.Copy(memoryBuffer, index, memoryBuffer, 0, memoryLength);
                }

                // SetLength also moves Position back to the new end, so the next Write appends
                // right after the kept tail.
                mMemoryStream.SetLength(memoryLength);
            }

            /// <summary>
            /// Logs outgoing text only: a first byte below 0x80 is taken as text, Substring(1)
            /// strips the serial digit, and ping traffic and the tracking line are left out.
            /// </summary>
            public void DidSendData(TcpClient tcpClient, int bytesWrite, byte[] data)
            {
                // do not echo binary data
                if (data[0] < 0x80)
                {
                    var send = System.Text.Encoding.UTF8.GetString(data);
                    var raw = send.Substring(1);

                    if (raw.StartsWith("!ping") || raw.StartsWith("_ping") || raw.StartsWith("_PONG"))
                    {
                        return;
                    }

                    if (!string.IsNullOrEmpty(Instance.mConnectionTrackingName) && raw.StartsWith(Instance.mConnectionTrackingName))
                    {
                        return;
                    }

                   DebugHelper.LogFormat("送出 {0}", send);
                }
            }

            /// <summary>
            /// Stops both timers on the worker thread before the socket is closed.
            /// </summary>
            public void WillDisconnect(TcpClient tcpClient, Exception exception)
            {
                // no send no recive?
                Instance.mPingPong.StopKeepAlive();
                Instance.mPingPong.StopPingPong();
            }

            /// <summary>
            /// Runs after every socket end, including a failed connect and an exception; the 3 s
            /// pause between reconnect attempts blocks only this worker thread, then
            /// TryConnectToServer chooses the next step.
            /// </summary>
            public void DidDisconnect(TcpClient tcpClient, Exception exception)
            {
                Debug.Print("disconnect because " + exception, 3);
                if (Instance.mConnectionState == ConnectionState.Reconnecting)
                {
                    Thread.Sleep(3000);
                }
                Instance.TryConnectToServer();
            }
        } // End of private sealed class SocketCallback : ISocketCallback

        #endregion [Method][Connection] Dispatch
        #region [Method][Connection][Queue] Private

        /// <summary>
        /// Logs the line except pong traffic, splits it at the first space, updates the sequence
        /// count and hands it to a handler or the poll queue.
        /// </summary>
        private void DispatchCommand(string command)
        {
        	// ignore ping log to keep output clean
        	if (command.StartsWith("_pong") || command.StartsWith("PING_OK"))
        	{
        	}
        	else
        	{
				DebugHelper.LogFormat("接收到{0}", command);
			}

            InternalSocketDelegate function = null;

            int index;
            string key = command;
            string value = null;

            // "!setRC abc 30" gives key "!setRC" and value "abc 30"; "foo " gives key "foo" and a
            // null value.
            if ((index = command.IndexOf(' ')) >= 0)
            {
                key = command.Substring(0, index);

                if ((index+1) < command.Length)
                {
                    value = command.Substring(index+1);
                }
            }

            // A line that starts with a space, or is empty, is dropped here.
            if (key.Length == 0)
                return;

            // 只有真正的proto應答需要seq++
            if ((key[0] != '!') && (key[0] != '_'))
            {
                // For example "_pong" and "!RCOK" leave the count alone, while a key such as "abc"
                // raises it by one.
                ++mReconnetSeq;
            }

            // Handlers run on the socket worker thread; other commands wait for DeSocketQueue.
            if (mSocketCommandDispatcher.TryGetValue(key, out function) && (function != null))
                function(value);
            else
                EnSocketQueue(key, value);
        }

        private void DispatchBinaryCommand(byte type, ArraySegment<byte> segment)
        {
            EnBinaryQueue(type, segment);
        }

        #endregion [Method][Connection][Queue] Private

        #region [Method][Dispatch] Private

        /// <summary>
        /// Value "abc 30" stores key abc and a 30 s reconnect window; "abc x" falls back to 15 s,
        /// and a single word leaves the window unchanged.
        /// </summary>
        private void OnSetReconnectKey(string value)
        {
            var args = value.Split(' ');

            if (args.Length > 0)
            {
                mRCKey.Length = 0;
                mRCKey.Append(args[0]);
            }

            if (args.Length > 1)
            {
                try
                {
                    mReconnectMaxTime = Convert.ToInt32(args[1]);
                }
                catch (Exception)
                {
                    mReconnectMaxTime = RECONNECT_DEFAULT_MAX_TIME;
                }
            }
        }

        /// <summary>
        /// TryParse sets the sequence to 0 when the value is not a number.
        /// </summary>
        private void OnSetSequence(string value)
        {
            //http://stackoverflow.com/questions/2052320/reading-value-of-int-out-parameter
            uint.TryParse(value, out mReconnetSeq);
        }

        /// <summary>
        /// Ends a reconnect: stops the countdown, resets the attempt count and restarts both ping
        /// timers, which WillDisconnect stopped when the old socket closed.
        /// </summary>
        private void OnReconnectOk(string value)
        {
            mReconnectTimer.Change(Timeout.Infinite, Timeout.Infinite);
            Instance.mReconnectRetry = 0;
            Instance.mConnectionState = ConnectionState.Connected;

            Instance.mPingPong.StartKeppAlive();
            Instance.mPingPong.StartPingPong();

            Instance.mCallback.OnReconnected();
        }

        private void OnPong(string value)
        {
            mPingPong.ServerResponsed();
        }

        /// <summary>
        /// The server's "!ping" raises the sequence count even though its key starts with '!'.
        /// </summary>
        private void OnPing(string value)
        {
            ++mReconnetSeq;
        }

        #endregion // [Method][Dispatch] Private
        #region [Class][Single] NetworkManager.Singleton

        /// <summary>
        /// 為了達成lazy load 線程安全, 要採用Lock 或node class/volatile key word方式
        /// </summary>
        private class Singleton
        {
            internal static readonly NetworkManager SharedInstance = new NetworkManager(); // CLR 會自動處理一定在 <Resolve Singleton> 後初始化
        } // End of private class Singleton

        #endregion [Class][Single] NetworkManager.Singleton
        #region [Class] NetworkManager.PingPong

        /// <summary>
        /// Two timers running on timer threads: keep-alive sends "!ping" every 10 s, and the ping
        /// timer sends "_ping 0 seq" every 2 s and pushes a Stopwatch. Each "_pong" pops the oldest
        /// one, records its milliseconds as PingTime and answers "_PONG ms 0".
        /// </summary>
        private sealed class PingPong
        {
            private const int KEEP_ALIVE_INTERVAL = 10000;
            private const int PING_INTERVAL = 2000;
            private const int PING_TIMEOUT = 1000;
            private const int DISCONNECT_TIME = 9000;

            private readonly Timer mKeepAliveTimer;
            private readonly Timer mPingPongTimer;
            private long mPingTime;
            private readonly Queue<Stopwatch> mPingQueue;

            public PingPong()
            {
                mPingPongTimer = new Timer(PingPongTick);
                mKeepAliveTimer = new Timer(KeepAliveTick);
                mPingQueue = new Queue<Stopwatch>();
                mPingTime = 0;
            }

            public void StartPingPong()
            {
                mPingTime = 0;
                mPingQueue.Clear();
                // First tick at once, then every 2000 ms.
                mPingPongTimer.Change(0, PING_INTERVAL);
            }

            public void StopPingPong()
            {
                mPingPongTimer.Change(Timeout.Infinite, Timeout.Infinite);
                // -1 marks the measurement as stopped until StartPingPong sets it back to 0.
                mPingTime = -1;
            }

            public void StartKeppAlive()
            {
                // delay=0, period=10秒
                mKeepAliveTimer.Change(0, KEEP_ALIVE_INTERVAL);
            }

            public void StopKeepAlive()
            {
                // dueTime and period  = Timeout.Infinite (infinitely long), timer 會被關閉, ref msdn.microsoft.com/zh-tw/library/708433as.aspx
                mKeepAliveTimer.Change(Timeout.Infinite, Timeout.Infinite);
            }

            private void KeepAliveTick(object stateInfo)
            {
                Instance.WriteSocket("!ping");
            }

            private void PingPongTick(object stateInfo)
            {
                // Example: pings at 0, 2, 4, 6 and 8 s with no answer leave five stopwatches; the
                // tick at 10 s closes the socket with callbacks, which leads to the reconnect
                // path.
                if (mPingQueue.Count > 4)
                {
                    Instance.TerminateSocketConnection(true);
                }
                else
                {
                    lock (mPingQueue)
                    {
                        mPingQueue.Enqueue(Stopwatch.StartNew());
                        Instance.WriteSocket("_ping 0 " + Instance.mReconnetSeq);
                    }
                }
            }

            /// <summary>
            /// 取得延遲時間
            /// </summary>
            public long PingTime { get 
            { 
                // Returns -1 while the oldest unanswered ping is older than 1000 ms, otherwise the
                // last measured round trip.
                if(mPingQueue.Count > 0)
                {
                    Stopwatch stopwatch = null;
                    // Peek throws InvalidOperationException when another thread empties the queue
                    // after the Count check; the catch treats that as no pending ping.
                    try
                    {
                        stopwatch = mPingQueue.Peek();
                    }
                    catch(System.InvalidOperationException)
                    {
                        // do nothing
                    }
                    
                    if(stopwatch != null)
                    {
                        if(stopwatch.ElapsedMilliseconds > PING_TIMEOUT)
                            return -1;
                    }
                }
                
                return mPingTime; 
            } }

            internal void ServerResponsed()
            {
                if (mPingQueue.Count > 0)
                {
                    lock (mPingQueue)
                    {
                        // Matches the reply to the oldest outstanding ping, so replies are taken
                        // to come back in order.
                        Stopwatch sw = mPingQueue.Dequeue();
                        sw.Stop();
                        mPingTime = sw.ElapsedMilliseconds;
                        Instance.WriteSocket("_PONG " + mPingTime + " 0");

                        // 超過倫輪等於timeout，視為網路異常，拋棄所有ping 佇列
                        if (mPingTime > PING_TIMEOUT)
                        {
                            // This also resets the count of unanswered pings, so the closing rule
                            // in PingPongTick starts over.
                            mPingQueue.Clear();
                        }
                    }
                }
            }
        } // End of private sealed class PingPong

        #endregion // [Class] NetworkManager.PingPong
    } // End of public sealed class NetworkManager

    #endregion [Class] NetworkManager
} // End of namespace Ixvirex.Networking
