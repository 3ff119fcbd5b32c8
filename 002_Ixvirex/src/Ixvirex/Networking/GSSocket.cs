/*
 * Runs one TCP connection on its own worker thread and reports every event through an
 * ISocketCallback. Connect stores the target and starts the thread, which connects with a timeout,
 * raises DidConnectToHost and then loops. Each pass flushes byte arrays that Write queued from
 * other threads, reads up to 8192 bytes when the socket is readable, hands them to DidReceiveData,
 * and sleeps 1 ms. The write queue is the only state shared with callers and is guarded by locking
 * the queue itself. Disconnect closes the client, which ends the loop; with needCallback false it
 * first swaps in a no-op callback so the exit events reach nothing.
 */
#define ENABLE_DEBUG_LOG

using System;
using System.Net.Sockets;
using System.Threading;

using System.Diagnostics;
using System.Collections.Generic;

namespace Ixvirex.Networking
{
    internal sealed class GSSocket
    {
        #region [Static Field/Property]
        
        public const int RECV_BUFFER_SIZE = 8192;
        /// <summary>
        /// Used when Connect gets a timeout of zero or less, so the worker's WaitOne waits for the
        /// connect with no limit.
        /// </summary>
        private const int DEFAULT_CONNECT_TIMEOUT = Timeout.Infinite;
        /// <summary>
        /// Shared no-op callback that stands in for a null callback and for the real one after
        /// Disconnect(false), so the worker never checks mCallback for null.
        /// </summary>
        private readonly static ISocketCallback DEFAULT_CALLBACK = new NullSocketCallback();

        #endregion [Static Field/Property]
        #region [Field][Socket]
        
        private readonly TcpClient mTcpClient;
        private string mHost;
        private int mPort;
        private int mConnectTimeout;
        private ISocketCallback mCallback;
        
        public TcpClient TcpClient { get { return mTcpClient; } }
        
        #endregion // [Field][Socket]
        #region [Field][Socket] Public
        
        public string Host { get { return mHost; } }
        public int Port { get { return mPort; } }
        
        #endregion // [Field][Socket] Public
        #region [Field][Queue]
        
        private readonly Queue<byte[]> mSocketWriteQueue = new Queue<byte[]>();
        
        #endregion // [Field][Queue]
        #region [Method]
        
        public GSSocket(TcpClient tcpClient)
        {
            // A null argument gets a fresh default TcpClient; the client is fixed for this
            // object's lifetime, so a new connection after Disconnect needs a new GSSocket.
            mTcpClient = (tcpClient != null) ? tcpClient : new TcpClient();
        }
        
        // If connection over time, throw System.Net.Sockets.SocketException
        public void Connect(string host, int port, ISocketCallback callback, int connectTimeout)
        {
            // A call while already connected returns without changing host, port or callback.
            if (Connected)
                return;
            
            mCallback = (callback != null) ? callback : DEFAULT_CALLBACK;
            mHost = host;
            mPort = port;
            // For example 1500 stays 1500 ms, while 0 or -5 becomes Timeout.Infinite.
            mConnectTimeout = (connectTimeout > 0) ? connectTimeout : DEFAULT_CONNECT_TIMEOUT;
            
            // The thread gets this object as its start parameter and no reference to it is kept,
            // so it only stops when the client is closed or the server closes the connection.
            Thread worker = new Thread(SocketThreadProc);
            worker.Name = "SocketThread #" + worker.ManagedThreadId;
            worker.Start(this);
        }
        
        /// <summary>
        /// With needCallback false the no-op callback is swapped in before closing, so the worker's
        /// WillDisconnect and DidDisconnect reach nothing; with true the current callback still
        /// gets both.
        /// </summary>
        public void Disconnect(bool needCallback)
        {
            if (!needCallback)
            {
                mCallback = DEFAULT_CALLBACK;
            }
            
            if (Connected)
            {
                var stream = mTcpClient.GetStream();
                stream.Close();
            }
            mTcpClient.Close();
        }
        
        public bool Connected
        {
            get
            {
                return (mTcpClient.Client != null) && mTcpClient.Connected; // make Connect to false when no data sending
            }
        }
        
        /// <summary>
        /// Bytes are only queued here and written later by the worker; while not connected they are
        /// dropped with no error. The array is queued by reference, so changes made to it before
        /// the worker sends it are what goes out.
        /// </summary>
        public void Write(byte[] data)
        {
            if (Connected)
            {
                lock (mSocketWriteQueue)
                {
                    mSocketWriteQueue.Enqueue(data);
                }
            }
        }
        
        // 10054, connection reset
        // 10053, 目標電腦拒絕連線
        // 10065, unreachable
        // 11001, 無法辨認的主機( proxy dns 解析錯誤 )
        private static void SocketThreadProc(object param)
        {
            Debug.Print(string.Format("{0} started", Thread.CurrentThread.Name), 0);
            GSSocket that = param as GSSocket;
            
            TcpClient tcpClient = that.mTcpClient;
            Queue<byte[]> sendQueue = that.mSocketWriteQueue;
            Exception exception = null;
            try
            {
                // BeginConnect plus WaitOne gives the connect a time limit; a timeout raises a
                // SocketException with TimedOut, which goes through the catch and finally below
                // like any other failure.
                IAsyncResult result = tcpClient.BeginConnect(that.mHost, that.mPort, null, null);
                if (!result.AsyncWaitHandle.WaitOne(that.mConnectTimeout, true))
                // 10060; // 不能怪，試了三個case, 本機網路有問題會主動丟錯誤10006, 否則只能被動timeout? msdn.microsoft.com/zh-tw/library/system.net.sockets.socketerror.aspx
                {
                    throw new SocketException((int)SocketError.TimedOut);
                }
                
                // EndConnect raises any connect error, such as a refused connection, on this
                // thread so it reaches the same catch.
                tcpClient.EndConnect(result);
                
                NetworkStream stream = tcpClient.GetStream();
                
                int recvSize;
                byte[] buffer = new byte[RECV_BUFFER_SIZE];
                // Runs on this worker thread before any data moves; Connected is already true
                // here, so the callback can queue first writes that the loop then sends.
                that.mCallback.DidConnectToHost(tcpClient);
                
                while (true)
                {
                    // try send first ( create socket object will send data down )
                    // suppose sendqueue connetion is slow and not thread-safe
                    if (sendQueue.Count > 0)
                    {
                        lock (sendQueue)
                        {
                            while (sendQueue.Count > 0)
                            {
                                // Peek, write, then Dequeue: an array leaves the queue only after
                                // stream.Write returned, and DidSendData reports the full array
                                // length.
                                byte[] raw = sendQueue.Peek();
                                stream.Write(raw, 0, raw.Length);
                                that.mCallback.DidSendData(tcpClient, raw.Length, raw);
                                sendQueue.Dequeue();
                            }
                        }
                    }
                    
                    
                    // then read
                    if (stream.DataAvailable || tcpClient.Client.Poll(0, SelectMode.SelectRead))
                    {
                        // read data server send as ping
                        if ((recvSize = stream.Read(buffer, 0, RECV_BUFFER_SIZE)) > 0)
                        {
                            // The same buffer is reused on every pass, so only the first recvSize
                            // bytes are valid and the callback has to take them before returning.
                            that.mCallback.DidReceiveData(tcpClient, recvSize, buffer);
                        }
                        else
                        {
                            // zero bytes read: the server closed the connection
                            break;
                        }
                    }
                    
                    
                    // reduce the performance
                    Thread.Sleep(1);
                }
            }
            catch (Exception e)
            {
                // Kept so the finally block can pass the error to both callbacks; it stays null
                // when the server closed the connection.
                exception = e;
                // Every exit, including an error, runs the finally block. It always runs
                // WillDisconnect, then close, then DidDisconnect, in that order and on this
                // thread. The loop ends normally only when the server closes the connection.
                return;
            }
            finally
            {
                that.mCallback.WillDisconnect(tcpClient, exception);
                // Goes through Disconnect with true, so whichever callback is in place now,
                // possibly the no-op set by Disconnect(false), receives DidDisconnect.
                that.Disconnect(true);
                that.mCallback.DidDisconnect(tcpClient, exception);
            }
        }
        
        #endregion // [Method]
        #region [Interface] NullSocketCallback
        private sealed class NullSocketCallback : ISocketCallback
        {
            public void DidConnectToHost(TcpClient tcpClient) { }
            public void DidReceiveData(TcpClient tcpClient, int bytesRead, byte[] data) { }
            public void DidSendData(TcpClient tcpClient, int bytesWrite, byte[] data) { }
            public void WillDisconnect(TcpClient tcpClient, Exception exception) { }
            public void DidDisconnect(TcpClient tcpClient, Exception exception) { }
        } // End of private sealed class NullSocketCallback : ISocketCallback
        #endregion // [Interface] NullSocketCallback
    } // End of internal sealed class GSSocket
} // End of namespace Ixvirex.Networking
