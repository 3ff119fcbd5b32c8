/*
 * Base of a slot-based networking layer, where each ushort identity indexes a sync observer pair
 * and an RPC target. A timer asks every active observer for a state snapshot and sends it
 * unreliably through the subclass's SendAll only when the bytes differ from the last ones sent.
 * RPC calls are encoded by reflection from the target method's parameter list, so
 * SerializeRPCBuffer and InvokeRPCInBuffer must walk the same types in the same order. The nested
 * TCP endpoint runs a reader thread that hands length-prefixed frames to a GSMVar one at a time,
 * and a writer thread that drains queued frames every 10 ms.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityThreading;

namespace Galdara
{
    public abstract class GSNetwork : IDisposable
    {
        public delegate void GSNetworkReadCallback(byte[] buffer, int offset, int size);
        public delegate void GSNotifyNull();

        protected delegate void ClientListModifier();

        /// <summary>
        /// PreferReliable lets a caller choose between WriteReliable and WriteUnreliable per
        /// transport: the TCP endpoint returns true and the UDP one returns false.
        /// </summary>
        private interface GSNetworkEndPoint : IDisposable
        {
            bool PreferReliable();
            int GetRid();
            bool IsBreak();
            void WriteReliable(byte[] buffer);
            void WriteUnreliable(byte[] buffer);
        }

        public class GSNetworkEndPointUdp : System.IDisposable, GSNetworkEndPoint
        {
            int _rid;
            public GSNetworkEndPointUdp()
            {
            }

            public bool PreferReliable()
            {
                return false;
            }

            public int GetRid()
            {
                return _rid;
            }

            public bool IsBreak()
            {
                return false;
            }

            public void WriteReliable(byte[] buffer)
            {
            }

            public void WriteUnreliable(byte[] buffer)
            {
            }

            public void Dispose()
            {
            }
        }

        public class GSNetworkEndPointTcp : System.IDisposable, GSNetworkEndPoint
        {
            int _rid;
            /// <summary>
            /// Set once Dispose runs and never cleared, so IsBreak stays true after either I/O
            /// thread fails.
            /// </summary>
            bool _isBreak;
            System.Net.Sockets.TcpClient _client;
            /// <summary>
            /// Holds only the newest unreliable buffer, so a later WriteUnreliable in the same 10
            /// ms cycle replaces an earlier one; reliable buffers all queue in order.
            /// </summary>
            byte[] _unreliableWriteQueue;
            List<byte[]> _reliableWriteQueue = new List<byte[]>();
            GSNotifyNull _onDisconnected;

            /// <summary>
            /// Starts both I/O threads at once. The handshake is symmetric: each side first sends
            /// its own rid as four little-endian bytes and reads the peer's. Every later frame is
            /// an Int32 length followed by that many bytes, both written little-endian by
            /// BinaryWriter.
            /// </summary>
            public GSNetworkEndPointTcp(int localRid, System.Net.Sockets.TcpClient client, GSMVar<byte[]> acceptor, GSNotifyNull onConnected, GSNotifyNull onDisconnected)
            {
                _client = client;
                Thread readThread = new Thread(
                    new ThreadStart(() =>
                    {
                        try
                        {
                            var stream = client.GetStream();
                            // The peer's rid arrives before any frame, and onConnected fires only
                            // after it is read, so GetRid already returns the peer's value inside
                            // that callback.
                            _rid = MyHelper.ReadInt32(stream);
                            var reader = new BinaryReader(stream);
                            // Because _onDisconnected is assigned only here, a failure before the
                            // rid arrives closes the socket without calling onDisconnected.
                            _onDisconnected = onDisconnected;
                            onConnected();
                            while (true)
                            {
                                var buffsize = reader.ReadInt32();
                                var buffer = reader.ReadBytes(buffsize);
                                // The GSMVar holds one frame, so this blocks until the consumer
                                // takes the previous one; a slow consumer stalls reading from the
                                // socket.
                                acceptor.Add(buffer);
                            }
                        }
                        catch
                        {
                            // Any read failure, including the peer closing the connection, ends
                            // the loop and disposes the endpoint, which makes the writer thread's
                            // next write fail as well.
                            Dispose();
                        }
                        // A null frame tells the consumer the connection is over. It is pushed
                        // after Dispose and, like any frame, waits until the previous one is
                        // taken.
                        acceptor.Add(null);
                    }
                ));
                Thread writeThread = new Thread(
                    new ThreadStart(() =>
                    {
                        var stream = client.GetStream();
                        var writer = new BinaryWriter(stream);
                        try
                        {
                            // Sends our rid first, matching the ReadInt32 that the peer's reader
                            // thread performs before it reads any frame.
                            MyHelper.Write(stream, localRid);
                            while (true)
                            {
                                byte[] unreliableData;
                                List<byte[]> reliableData;
                                // Swaps both queues out under the same lock that the Write methods
                                // take, so socket writes happen outside the lock and producers
                                // never wait on socket I/O.
                                lock (this)
                                {
                                    unreliableData = _unreliableWriteQueue;
                                    _unreliableWriteQueue = null;
                                    reliableData = _reliableWriteQueue;
                                    _reliableWriteQueue = new List<byte[]>();
                                }
                                // In each cycle the pending unreliable buffer goes out before the
                                // reliable ones collected in that cycle.
                                if (unreliableData != null)
                                {
                                    writer.Write(unreliableData.Length);
                                    writer.Write(unreliableData);
                                }

                                foreach (var data in reliableData)
                                {
                                    writer.Write(data.Length);
                                    writer.Write(data);
                                }
                                // Polls every 10 ms instead of waiting on a signal, so a queued
                                // buffer can wait up to that long before it is written.
                                Thread.Sleep(10);
                            }
                        }
                        catch
                        {
                            // A write failure disposes the endpoint; the closed socket then makes
                            // the reader thread's blocked read fail too.
                            Dispose();
                        }
                    }
                ));
                // Background threads do not keep the process alive once the foreground threads
                // end.
                readThread.IsBackground = true;
                readThread.Start();
                writeThread.IsBackground = true;
                writeThread.Start();
            }

            public bool PreferReliable()
            {
                return true;
            }

            public int GetRid()
            {
                return _rid;
            }

            public void Dispose()
            {
                // Both I/O threads can call Dispose. Nulling _client under the lock makes the
                // close and the _onDisconnected call happen at most once.
                lock (this)
                {
                    _isBreak = true;
                    if (_client != null)
                    {
                        _client.Close();
                        _client = null;

                        if (_onDisconnected != null)
                        {
                            _onDisconnected();
                        }
                    }
                }
            }

            public bool IsBreak()
            {
                return _isBreak;
            }

            public void WriteReliable(byte[] buffer)
            {
                lock (this)
                {
                    _reliableWriteQueue.Add(buffer);
                }
            }

            public void WriteUnreliable(byte[] buffer)
            {
                lock (this)
                {
                    _unreliableWriteQueue = buffer;
                }
            }
        }

        /// <summary>
        /// Wraps one RPC target object and caches the reflection lookup for each method name.
        /// </summary>
        protected class TargetInfo
        {
            public class MInfo
            {
                public MethodInfo Info { get; private set; }
                public ParameterInfo[] CachedParameterInfos { get; private set; }
                public MInfo(MethodInfo info)
                {
                    Info = info;
                    CachedParameterInfos = info.GetParameters();
                }
            }

            object mTarget;
            Type mCachedType;
            Dictionary<string, MInfo> mMethodInfoDict = new Dictionary<string, MInfo>();

            public TargetInfo(object _target)
            {
                mTarget = _target;
                mCachedType = _target.GetType();
            }

            /// <summary>
            /// Misses are cached as null too, so an unknown name is reflected only once.
            /// Type.GetMethod(string) finds only public methods and throws AmbiguousMatchException
            /// when the name is overloaded. Returns true only for methods whose first parameter is
            /// GSRPCInfo.
            /// </summary>
            public bool GetMethod(string methodName, out MInfo output)
            {
                if (!mMethodInfoDict.TryGetValue(methodName, out output))
                {
                    var method = mCachedType.GetMethod(methodName);
                    if (method != null && IsRPCMethod(method))
                    {
                        output = new MInfo(method);
                    }
                    else
                    {
                        output = null;
                    }
                    mMethodInfoDict[methodName] = output;
                }
                return output != null;
            }

            private static bool IsRPCMethod(MethodInfo method)
            {
                var parameters = method.GetParameters();
                return parameters.Length > 0 && parameters[0].ParameterType == TypeOfGSRPCInfo;
            }

            /// <summary>
            /// Returns false without invoking when the name is not an RPC method. An exception
            /// thrown by the method itself comes back wrapped in a TargetInvocationException.
            /// </summary>
            public bool Invoke(string methodName, object[] args)
            {
                MInfo method;
                if (GetMethod(methodName, out method))
                {
                    method.Info.Invoke(mTarget, args);
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Per-identity scratch buffer: each tick rewrites the current snapshot here before
        /// comparing it.
        /// </summary>
        private MemoryStream[] _lastSyncData;
        /// <summary>
        /// Per-identity copy of the last snapshot actually sent. The two streams swap roles after
        /// each send, so neither is reallocated.
        /// </summary>
        private MemoryStream[] _currSyncData;
        protected GSObservable[] _passiveObservable;
        protected GSObservable[] _activeObservable;
        protected TargetInfo[] _targetInfos;
        protected GSNetworkMonitor _monitor;
        private System.Threading.Timer _timer;

        /// <summary>
        /// Cached Type objects that the serializer branches compare by reference; only these types
        /// can follow the leading GSRPCInfo in an RPC method.
        /// </summary>
        protected static System.Type TypeOfGSRPCInfo = typeof(GSRPCInfo);
        protected static System.Type TypeOfGSCommandSeq = typeof(GSCommandSeq);
        protected static System.Type TypeOfBool = typeof(bool);
        protected static System.Type TypeOfByte = typeof(byte);
        protected static System.Type TypeOfSByte = typeof(sbyte);
        protected static System.Type TypeOfShort = typeof(short);
        protected static System.Type TypeOfUShort = typeof(ushort);
        protected static System.Type TypeOfInt = typeof(int);
        protected static System.Type TypeOfUInt = typeof(uint);
        protected static System.Type TypeOfLong = typeof(long);
        protected static System.Type TypeOfULong = typeof(ulong);
        protected static System.Type TypeOfFloat = typeof(float);
        protected static System.Type TypeOfDouble = typeof(double);
        protected static System.Type TypeOfString = typeof(string);
        protected static System.Type TypeOfByteArray = typeof(byte[]);
        protected static System.Type TypeOfVector2 = typeof(Vector2);
        protected static System.Type TypeOfVector3 = typeof(Vector3);
        protected static System.Type TypeOfQuaternion = typeof(Quaternion);

        /// <summary>
        /// Set once by Dispose and checked so a repeated Dispose does nothing.
        /// </summary>
        protected bool _isDisposed
        {
            get;
            private set;
        }

        public abstract void RPC(ushort identity, string name, GSRPCMode mode, GSRPCInfo stampInfo, params object[] args);
        protected abstract void SendAll(bool reliable, byte[] buffer, int offset, int size);

        /// <summary>
        /// slotNum fixes how many identities exist, and every identity passed to the setters or to
        /// RPC must be below it or array indexing throws. updateInterval, in milliseconds, is both
        /// the first delay and the period of the sync timer.
        /// </summary>
        public GSNetwork(ushort slotNum, int updateInterval)
        {
            _lastSyncData = new MemoryStream[slotNum];
            _currSyncData = new MemoryStream[slotNum];
            _passiveObservable = new GSObservable[slotNum];
            _activeObservable = new GSObservable[slotNum];
            _targetInfos = new TargetInfo[slotNum];

            UnityThreadHelper.EnsureHelper();
            // System.Threading.Timer fires on a thread-pool thread, and the snapshot work is
            // handed to UnityThreadHelper's dispatcher so that observers and SendAll run through
            // it rather than on the pool thread.
            _timer = new System.Threading.Timer((arg) =>
            {
                UnityThreadHelper.Dispatcher.Dispatch(() =>
                {
                    for (ushort identity = 0; identity < slotNum; ++identity)
                    {
                        var obs = _activeObservable[identity];
                        if (obs != null)
                        {
                            var currSyncData = _currSyncData[identity];
                            var lastSyncData = _lastSyncData[identity];
                            // Reuses the scratch stream by rewinding and truncating it, then
                            // writes a three-byte header (one leading byte and the identity as two
                            // little-endian bytes). The observer's state follows that header.
                            lastSyncData.Seek(0, SeekOrigin.Begin);
                            lastSyncData.SetLength(0);
                            lastSyncData.WriteByte(37);
                            lastSyncData.Write(MyHelper.GetBytes(identity), 0, 2);
                            obs.OnObserve(new GSActiveStream(lastSyncData), true);

                            bool isSame;
                            {
                                // Compares the whole frame, header included, byte by byte, and
                                // only the first Length bytes count because GetBuffer can be
                                // longer. For example, an observer that writes one int makes a
                                // 7-byte frame; if the int is unchanged, all 7 bytes match and
                                // nothing is sent. On the first tick the sent copy is empty, so
                                // the first snapshot is always sent.
                                if (lastSyncData.Length == currSyncData.Length)
                                {
                                    isSame = true;
                                    var len = (int)lastSyncData.Length;
                                    var lastBuffer = lastSyncData.GetBuffer();
                                    var currBuffer = currSyncData.GetBuffer();
                                    for (int i = 0; i < len; i++)
                                    {
                                        if (lastBuffer[i] != currBuffer[i])
                                        {
                                            isSame = false;
                                            break;
                                        }
                                    }
                                }
                                else
                                {
                                    isSame = false;
                                }
                            }
                            if (!isSame)
                            {
                                // Sent unreliably. The comparison is against what was sent, not
                                // what arrived, so a lost snapshot goes out again only after the
                                // state changes.
                                SendAll(false, lastSyncData.GetBuffer(), 0, (int)lastSyncData.Length);
                                // Swaps the streams, so the frame just sent becomes the comparison
                                // base and the old one becomes the next tick's scratch buffer.
                                _currSyncData[identity] = lastSyncData;
                                _lastSyncData[identity] = currSyncData;
                            }
                        }
                    }
                });
            }, null, updateInterval, updateInterval);
            Console.WriteLine("Start network update: " + _timer);
        }

        public virtual void SetMonitor(GSNetworkMonitor monitor)
        {
            _monitor = monitor;
        }

        /// <summary>
        /// Passive and active observers share the identity's stream pair, which whichever setter
        /// runs first allocates. The timer snapshots only identities with a non-null active
        /// observer, so setting it to null stops sending for that slot.
        /// </summary>
        public void SetPassiveObserver(ushort identity, GSObservable obs)
        {
            _passiveObservable[identity] = obs;
            if (_lastSyncData[identity] == null)
            {
                _lastSyncData[identity] = new MemoryStream();
                _currSyncData[identity] = new MemoryStream();
            }
        }

        public void SetActiveObserver(ushort identity, GSObservable obs)
        {
            _activeObservable[identity] = obs;
            if (_lastSyncData[identity] == null)
            {
                _lastSyncData[identity] = new MemoryStream();
                _currSyncData[identity] = new MemoryStream();
            }
        }

        /// <summary>
        /// Replaces any earlier target for the identity together with its method cache.
        /// </summary>
        public virtual void SetRPCTarget(ushort identity, object target)
        {
            _targetInfos[identity] = new TargetInfo(target);
        }

        /// <summary>
        /// Layout: Rid and Seq as Int32s, the method name as a length-prefixed UTF-8 string, then
        /// each parameter after the first in declaration order. args holds only those parameters,
        /// so parameter i uses args[i - 1]. For example, Foo(GSRPCInfo, int, Vector3) with a
        /// three-letter name writes 4 + 4 + (1 + 3) + 4 + 12 = 28 bytes.
        /// </summary>
        protected static void SerializeRPCBuffer(Stream stream, TargetInfo targetInfo, string name, GSRPCInfo stampInfo, object[] args)
        {
            TargetInfo.MInfo minfo;
            // Throws before anything is written when the name is not an RPC method of the target.
            if (!targetInfo.GetMethod(name, out minfo))
            {
                throw new System.Exception(string.Format("Can't find specific method info from target instance : {0}", name));
            }
            var paramInfos = minfo.CachedParameterInfos;

            var writer = new BinaryWriter(stream);
            writer.Write(stampInfo.Rid);
            writer.Write(stampInfo.Seq);
            writer.Write(name);

            int len = paramInfos.Length;
            for (int i = 1; i < len; i++)
            {
                var parameterInfo = paramInfos[i].ParameterType;
                int iarg = i - 1;
                // Each cast unboxes, so the argument's runtime type must match the parameter
                // exactly; passing an int for a float parameter throws InvalidCastException.
                if (parameterInfo == TypeOfGSCommandSeq)
                {
                    var seq = (GSCommandSeq)args[iarg];
                    writer.Write(seq.Rid);
                    writer.Write(seq.Seq);
                }
                else if (parameterInfo == TypeOfGSRPCInfo)
                {
                    // Writes no bytes for this parameter and only logs.
                    LoggerBase<Fred>.Error("如果需要再一般參數帶 rpc info 的話在開啟這項目~");
                }
                else if (parameterInfo == TypeOfBool)
                {
                    writer.Write((bool)args[iarg]);
                }
                else if (parameterInfo == TypeOfByte)
                {
                    writer.Write((byte)args[iarg]);
                }
                else if (parameterInfo == TypeOfSByte)
                {
                    writer.Write((sbyte)args[iarg]);
                }
                else if (parameterInfo == TypeOfShort)
                {
                    writer.Write((short)args[iarg]);
                }
                else if (parameterInfo == TypeOfUShort)
                {
                    writer.Write((ushort)args[iarg]);
                }
                else if (parameterInfo == TypeOfInt)
                {
                    writer.Write((int)args[iarg]);
                }
                else if (parameterInfo == TypeOfUInt)
                {
                    writer.Write((uint)args[iarg]);
                }
                else if (parameterInfo == TypeOfLong)
                {
                    writer.Write((long)args[iarg]);
                }
                else if (parameterInfo == TypeOfULong)
                {
                    writer.Write((ulong)args[iarg]);
                }
                else if (parameterInfo == TypeOfFloat)
                {
                    writer.Write((float)args[iarg]);
                }
                else if (parameterInfo == TypeOfDouble)
                {
                    writer.Write((double)args[iarg]);
                }
                else if (parameterInfo == TypeOfString)
                {
                    writer.Write((string)args[iarg]);
                }
                else if (parameterInfo == TypeOfByteArray)
                {
                    // The Int32 length prefix tells the reader how many bytes follow; a null array
                    // throws here.
                    var arr = (byte[])args[iarg];
                    writer.Write(arr.Length);
                    writer.Write(arr);
                }
                else if (parameterInfo == TypeOfVector2)
                {
                    var o = (Vector2)args[iarg];
                    writer.Write(o.x);
                    writer.Write(o.y);
                }
                else if (parameterInfo == TypeOfVector3)
                {
                    var o = (Vector3)args[iarg];
                    writer.Write(o.x);
                    writer.Write(o.y);
                    writer.Write(o.z);
                }
                else if (parameterInfo == TypeOfQuaternion)
                {
                    var o = (Quaternion)args[iarg];
                    writer.Write(o.x);
                    writer.Write(o.y);
                    writer.Write(o.z);
                    writer.Write(o.w);
                }
                else
                {
                    // Any other parameter type aborts serialization, and the bytes already written
                    // stay in the stream.
                    throw new System.Exception("Incorrect RPC param type: " + parameterInfo.FullName + " at " + name + " : " + i);
                }
            }
        }

        /// <summary>
        /// Decodes a frame laid out by SerializeRPCBuffer and invokes the target. The GSRPCInfo
        /// read from the header becomes args[0], and every other parameter is read with the width
        /// and order it was written with. A frame shorter than the parameters need makes
        /// BinaryReader throw EndOfStreamException.
        /// </summary>
        protected static void InvokeRPCInBuffer(TargetInfo targetInfo, byte[] buffer, int offset, int size)
        {
            // The reader sees only buffer[offset .. offset + size); bytes outside that window are
            // never read.
            var reader = new BinaryReader(new MemoryStream(buffer, offset, size));
            GSRPCInfo info = new GSRPCInfo(reader.ReadInt32(), reader.ReadInt32());
            var name = reader.ReadString();
            TargetInfo.MInfo minfo;
            if (!targetInfo.GetMethod(name, out minfo))
            {
                throw new System.Exception("Can't find mthed in RPC instance.");
            }
            var paramInfos = minfo.CachedParameterInfos;
            var args = new object[paramInfos.Length];
            int len = paramInfos.Length;
            args[0] = info;
            for (int i = 1; i < len; i++)
            {
                var parameterType = paramInfos[i].ParameterType;
                if (parameterType == TypeOfGSCommandSeq)
                {
                    args[i] = new GSCommandSeq(reader.ReadInt32(), reader.ReadInt32());
                }
                else if (parameterType == TypeOfBool)
                {
                    args[i] = reader.ReadBoolean();
                }
                else if (parameterType == TypeOfByte)
                {
                    args[i] = reader.ReadByte();
                }
                else if (parameterType == TypeOfSByte)
                {
                    args[i] = reader.ReadSByte();
                }
                else if (parameterType == TypeOfShort)
                {
                    args[i] = reader.ReadInt16();
                }
                else if (parameterType == TypeOfUShort)
                {
                    args[i] = reader.ReadUInt16();
                }
                else if (parameterType == TypeOfInt)
                {
                    args[i] = reader.ReadInt32();
                }
                else if (parameterType == TypeOfUInt)
                {
                    args[i] = reader.ReadUInt32();
                }
                else if (parameterType == TypeOfLong)
                {
                    args[i] = reader.ReadInt64();
                }
                else if (parameterType == TypeOfULong)
                {
                    args[i] = reader.ReadUInt64();
                }
                else if (parameterType == TypeOfFloat)
                {
                    args[i] = reader.ReadSingle();
                }
                else if (parameterType == TypeOfDouble)
                {
                    args[i] = reader.ReadDouble();
                }
                else if (parameterType == TypeOfString)
                {
                    args[i] = reader.ReadString();
                }
                else if (parameterType == TypeOfByteArray)
                {
                    var sz = reader.ReadInt32();
                    args[i] = reader.ReadBytes(sz);
                }
                else if (parameterType == TypeOfVector2)
                {
                    args[i] = new Vector2(reader.ReadSingle(), reader.ReadSingle());
                }
                else if (parameterType == TypeOfVector3)
                {
                    args[i] = new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
                }
                else if (parameterType == TypeOfQuaternion)
                {
                    args[i] = new Quaternion(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
                }
                else
                {
                    throw new System.Exception("Incorrect RPC param type: " + parameterType.FullName);
                }
            }
            // GetMethod already succeeded above and its result is cached, so this Invoke always
            // finds the method.
            targetInfo.Invoke(name, args);
        }

        // for debuging
        private string DumpMemory(MemoryStream memory)
        {
            string str = string.Empty;
            var buffer = memory.GetBuffer();
            for (long i = 0; i < memory.Length; i++)
            {
                str += buffer[i] + " ";
            }
            return str;
        }

        /// <summary>
        /// Stops only the sync timer; a second call does nothing. Subclasses override this to
        /// release their own resources.
        /// </summary>
        public virtual void Dispose()
        {
            if (!_isDisposed)
            {
                _isDisposed = true;
                if (_timer != null)
                {
                    _timer.Dispose();
                    _timer = null;
                }
            }
        }
    }
}
