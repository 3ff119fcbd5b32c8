/*
 * Packs RPC calls into a binary frame, ships them through the subclass's SendAll, and on the
 * receiving side rebuilds the arguments and calls the target method through cached reflection. It
 * also runs a periodic state sync: a timer thread hands work to the Unity main thread, each active
 * observable writes its state, and a frame is sent only when it differs from the last one sent for
 * that identity. Observers, RPC targets and the two sync stream maps are all keyed by the same
 * integer identity. The nested socket end point moves bytes between the network manager's queues
 * and the caller on two background threads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using System.Threading;

namespace Ixvirex
{
    public abstract class GSNetwork : IDisposable
    {
        /// <summary>
        /// Per identity, a scratch stream that the next outgoing sync frame is built in; after a
        /// send it swaps roles with the matching entry in _currSyncData.
        /// </summary>
        private Dictionary<int, MemoryStream> _lastSyncData = new Dictionary<int, MemoryStream>();
        /// <summary>
        /// Per identity, the last sync frame actually sent, used to tell whether a newly built
        /// frame is identical and can be skipped.
        /// </summary>
        private Dictionary<int, MemoryStream> _currSyncData = new Dictionary<int, MemoryStream>();

        /// <summary>
        /// Observables that only receive sync data; the receiving side feeds them incoming frames.
        /// </summary>
        protected Dictionary<int, GSObservable> _passiveObservable = new Dictionary<int, GSObservable>();
        /// <summary>
        /// Observables whose state this side writes and sends on every timer tick.
        /// </summary>
        protected Dictionary<int, GSObservable> _activeObservable = new Dictionary<int, GSObservable>();
        /// <summary>
        /// Reflection caches for RPC targets, keyed by identity, used both to serialize outgoing
        /// calls and to invoke incoming ones.
        /// </summary>
        protected Dictionary<int, TargetInfo> _targetInfos = new Dictionary<int, TargetInfo>();

        protected GSNetworkMonitor _monitor;

        /// <summary>
        /// Set once by Dispose and never cleared; background threads and queued main-thread work
        /// check it before acting.
        /// </summary>
        protected bool _isDisposed { get; private set; }
        private Timer _timer;

        /// <summary>
        /// updateInterval is the sync period in milliseconds for the timer; a negative value builds
        /// the object without any periodic sync.
        /// </summary>
        public GSNetwork(int updateInterval)
        {
            const int poolSize = 4;
            _rpcVector2Pool = new Vector2[poolSize];
            _rpcVector3Pool = new Vector3[poolSize];
            _rpcQuaternionPool = new Quaternion[poolSize];

            for (var i = 0; i < poolSize; i++)
            {
                _rpcVector2Pool[i] = new Vector2();
                _rpcVector3Pool[i] = new Vector3();
                _rpcQuaternionPool[i] = new Quaternion();
            }

            // Returning here skips the timer, so SyncCallback never runs and active observers are
            // never sent.
            if (updateInterval < 0)
            {
                return;
            }

            // System.Threading.Timer calls SyncCallback on a thread-pool thread, first after
            // updateInterval ms and then every updateInterval ms. With 50 it runs every 50 ms;
            // with 0 it runs once, immediately, because a zero period turns off repetition.
            _timer = new Timer(SyncCallback, null, updateInterval, updateInterval);
            Console.WriteLine("Start network update: " + _timer);
        }

        public virtual void SetMonitor(GSNetworkMonitor monitor)
        {
            _monitor = monitor;
        }

        /// <summary>
        /// Registers or replaces a receive-only observable and gives the identity fresh, empty sync
        /// streams in both maps.
        /// </summary>
        public void SetPassiveObserver(int identity, GSObservable obs)
        {
            if (_passiveObservable.ContainsKey(identity))
                _passiveObservable[identity] = obs;
            else
                _passiveObservable.Add(identity, obs);

            // Resetting both streams means the previous-frame record starts empty, so no earlier
            // data can match a new frame.
            if (_lastSyncData.ContainsKey(identity))
                _lastSyncData[identity] = new MemoryStream();
            else
                _lastSyncData.Add(identity, new MemoryStream());

            if (_currSyncData.ContainsKey(identity))
                _currSyncData[identity] = new MemoryStream();
            else
                _currSyncData.Add(identity, new MemoryStream());
        }

        /// <summary>
        /// Drops the identity from both observer maps; missing identities are ignored, and the sync
        /// streams and any RPC target for the identity stay registered.
        /// </summary>
        public void RemoveObserver(int identity)
        {
            LoggerBase<Dean>.Log("RemoveObserver " + identity);
            if (_activeObservable.ContainsKey(identity))
                _activeObservable.Remove(identity);

            if (_passiveObservable.ContainsKey(identity))
                _passiveObservable.Remove(identity);
        }

        /// <summary>
        /// Registers or replaces a sending observable. The empty streams created here give the
        /// first tick an empty previous frame, which can never equal a real frame of at least nine
        /// bytes, so that first frame is always sent.
        /// </summary>
        public void SetActiveObserver(int identity, GSObservable obs)
        {
            if (_activeObservable.ContainsKey(identity))
                _activeObservable[identity] = obs;
            else
                _activeObservable.Add(identity, obs);

            if (_lastSyncData.ContainsKey(identity))
                _lastSyncData[identity] = new MemoryStream();
            else
                _lastSyncData.Add(identity, new MemoryStream());

            if (_currSyncData.ContainsKey(identity))
                _currSyncData[identity] = new MemoryStream();
            else
                _currSyncData.Add(identity, new MemoryStream());
        }

        /// <summary>
        /// Builds a new TargetInfo for each call, so replacing a target also discards its cached
        /// method lookups.
        /// </summary>
        public virtual void SetRPCTarget(int identity, object target)
        {
            if (_targetInfos.ContainsKey(identity))
                _targetInfos[identity] = new TargetInfo(target);
            else
                _targetInfos.Add(identity, new TargetInfo(target));
        }

        /// <summary>
        /// args holds only the method's parameters after the leading GSRPCInfo; stampInfo supplies
        /// that first value.
        /// </summary>
        public abstract void RPC(int identity, string name, GSRPCMode mode, GSRPCInfo stampInfo, params object[] args);

        /// <summary>
        /// Implemented by subclasses to deliver size bytes starting at offset; reliable is false
        /// for sync frames and true for RPC frames.
        /// </summary>
        protected abstract void SendAll(bool reliable, byte[] buffer, int offset, int size);

        #region Network RPC
        #region RPC Helper

        #region Serialize
        /// <summary>
        /// Types are cached once so the serializer and deserializer can pick a wire format by
        /// reference comparison against each parameter type.
        /// </summary>
        static protected Type TypeOfGSRPCInfo = typeof(GSRPCInfo);
        static protected Type TypeOfGSCommandSeq = typeof(GSCommandSeq);
        static protected Type TypeOfBool = typeof(bool);
        static protected Type TypeOfByte = typeof(byte);
        static protected Type TypeOfSByte = typeof(sbyte);
        static protected Type TypeOfShort = typeof(short);
        static protected Type TypeOfUShort = typeof(ushort);
        static protected Type TypeOfInt = typeof(int);
        static protected Type TypeOfUInt = typeof(uint);
        static protected Type TypeOfLong = typeof(long);
        static protected Type TypeOfULong = typeof(ulong);
        static protected Type TypeOfFloat = typeof(float);
        static protected Type TypeOfDouble = typeof(double);
        static protected Type TypeOfString = typeof(string);
        static protected Type TypeOfByteArray = typeof(byte[]);
        static protected Type TypeOfVector2 = typeof(Vector2);
        static protected Type TypeOfVector3 = typeof(Vector3);
        static protected Type TypeOfQuaternion = typeof(Quaternion);
        /// <summary>
        /// Method names already reported as missing or not callable, so each name is logged only
        /// once for the life of the process.
        /// </summary>
        static HashSet<string> smCantFindMethodSet = new HashSet<string>();

        /// <summary>
        /// Wraps one target object and caches its method lookups by name. The target must not be
        /// null, because its type is read in the constructor.
        /// </summary>
        protected class TargetInfo
        {
            public class MInfo
            {
                public MInfo(System.Reflection.MethodInfo info)
                {
                    Info = info;
                    CachedParameterInfos = info.GetParameters();
                }

                public System.Reflection.MethodInfo Info { get; private set; }
                public System.Reflection.ParameterInfo[] CachedParameterInfos { get; private set; }
            }

            private object mTarget;
            private System.Type mCachedType;
            private Dictionary<string, MInfo> mMethodInfoDict = new Dictionary<string, MInfo>();

            public TargetInfo(object _target)
            {
                mTarget = _target;
                mCachedType = _target.GetType();
            }

            /// <summary>
            /// Returns true with a cached MInfo when the target's type has an instance method of
            /// that name, public or not. Failed lookups are cached as null too, so a missing name
            /// is looked up by reflection only once.
            /// </summary>
            public bool GetMethod(string methodName, out MInfo output)
            {
                if (!mMethodInfoDict.TryGetValue(methodName, out output))
                {
                    // Names must not be overloaded on the target type, because GetMethod with only
                    // a name throws AmbiguousMatchException when several methods share it.
                    var m = mCachedType.GetMethod(methodName, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
                    // Cache method
                    if (m != null)
                        output = new MInfo(m);
                    else
                        output = null;
                    // The indexer is used rather than Add so a null result can be stored in the
                    // cache as well.
                    mMethodInfoDict[methodName] = output;
                }

                return output != null;
            }

            /// <summary>
            /// Returns false without calling anything when the name is unknown. Exceptions thrown
            /// by the method surface wrapped in TargetInvocationException from MethodInfo.Invoke.
            /// </summary>
            public bool Invoke(string methodName, object[] args)
            {
                MInfo m;
                if (GetMethod(methodName, out m))
                {
                    m.Info.Invoke(mTarget, args);
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Builds the RPC body in this layout: identity (4 bytes), info.Seq (4 bytes), name length
        /// (1 byte), UTF-8 name, then each argument in parameter order. It throws if the method is
        /// missing or an argument type has no wire format, and it requires args[i] to be of exactly
        /// the parameter type for the cast to succeed.
        /// </summary>
        protected static byte[] SerializeRPCBuffer(int identity, TargetInfo target, string name, GSRPCMode mode, GSRPCInfo info, object[] args)
        {
            MemoryStream serializeStream = new MemoryStream();
            BinaryWriter serializeWriter = new BinaryWriter(serializeStream);

            TargetInfo.MInfo method;
            if (!target.GetMethod(name, out method))
            {
                throw new Exception(string.Format("Can't find specific method info from target instance : {0}", name));
            }

            var pInfos = method.CachedParameterInfos;
            // Identity comes first, so the receiver can read it from offset 0 to find the target
            // before decoding anything else.
            serializeWriter.Write(identity.GetBytes(), 0, 4);
            serializeWriter.Write(info.Seq.GetBytes(), 0, 4);

            var origin = System.Text.Encoding.UTF8.GetBytes(name);
            // Only one byte of the length is written, and InvokeRPCInBuffer reads a single byte
            // back as the length, so a method name must encode to no more than 255 UTF-8 bytes.
            serializeWriter.Write(origin.Length.GetBytes(), 0, 1);
            serializeWriter.Write(origin, 0, origin.Length);

            System.Type t;
            for (var i = 0; i < args.Length; i++)
            {
                // Parameter 0 of an RPC method is the GSRPCInfo, which is not in args, so args[i]
                // lines up with parameter i + 1. For example, in Foo(GSRPCInfo, int, string),
                // args[0] is the int and args[1] is the string.
                t = pInfos[i + 1].ParameterType;

                // GSCommandSeq parameters produce no bytes. The receiver also skips them and
                // leaves that argument null.
                if (t == TypeOfGSCommandSeq) continue;

                // Byte arrays are written as a 4-byte Int32 length followed by the raw bytes,
                // matching the ReadInt32 and ReadBytes pair on the receiving side.
                if (t == TypeOfByteArray)
                {
                    origin = (byte[])args[i];
                    serializeWriter.Write(origin.Length);
                    serializeWriter.Write(origin);
                }
                else if (t == TypeOfVector2)
                {
                    Vector2 v = (Vector2)args[i];
                    serializeWriter.Write(v.x);
                    serializeWriter.Write(v.y);
                }
                else if (t == TypeOfVector3)
                {
                    Vector3 v = (Vector3)args[i];
                    serializeWriter.Write(v.x);
                    serializeWriter.Write(v.y);
                    serializeWriter.Write(v.z);
                }
                else if (t == TypeOfQuaternion)
                {
                    Quaternion q = (Quaternion)args[i];
                    serializeWriter.Write(q.x);
                    serializeWriter.Write(q.y);
                    serializeWriter.Write(q.z);
                    serializeWriter.Write(q.w);
                }
                else if (t == TypeOfGSRPCInfo)
                {
                    // A GSRPCInfo after the first position is not sent and arrives as null on the
                    // receiving side.
                    continue;
                }
                else if (t == TypeOfBool) serializeWriter.Write((bool)args[i]);
                else if (t == TypeOfByte) serializeWriter.Write((byte)args[i]);
                else if (t == TypeOfSByte) serializeWriter.Write((sbyte)args[i]);
                else if (t == TypeOfShort) serializeWriter.Write((short)args[i]);
                else if (t == TypeOfUShort) serializeWriter.Write((ushort)args[i]);
                else if (t == TypeOfInt) serializeWriter.Write((int)args[i]);
                else if (t == TypeOfUInt) serializeWriter.Write((uint)args[i]);
                else if (t == TypeOfLong) serializeWriter.Write((long)args[i]);
                else if (t == TypeOfULong) serializeWriter.Write((ulong)args[i]);
                else if (t == TypeOfFloat) serializeWriter.Write((float)args[i]);
                else if (t == TypeOfDouble) serializeWriter.Write((double)args[i]);
                else if (t == TypeOfString) serializeWriter.Write((string)args[i]);
                else throw new Exception("Incorrect RPC param type: " + t.FullName + " at " + name + " : " + i);
            }

            serializeStream.Flush();
            serializeStream.Close();

            // ToArray still works after Close, which lets the method return an array cut to
            // exactly the written length.
            return serializeStream.ToArray();
        }
        #endregion

        #region Deserialize
        /// <summary>
        /// Reverses SerializeRPCBuffer over buffer[offset, offset + length) and calls the matching
        /// method on target. An unknown or non-RPC method is logged once and skipped. An
        /// unsupported parameter type throws to the caller, while exceptions from the invoked
        /// method are caught and logged.
        /// </summary>
        protected static void InvokeRPCInBuffer(TargetInfo target, byte[] buffer, int offset, int length)
        {
            BinaryReader reader = new BinaryReader(new MemoryStream(buffer, offset, length));

            int identity = reader.ReadInt32();
            // The incoming identity and sequence are rebuilt into a fresh GSRPCInfo, which is
            // handed to the method as its first argument.
            GSRPCInfo info = new GSRPCInfo(identity, reader.ReadInt32());
            // The single length byte read first sets how many name bytes follow.
            byte[] methodNameBuffer = reader.ReadBytes(reader.ReadByte());
            string methodName = System.Text.Encoding.UTF8.GetString(methodNameBuffer);
            TargetInfo.MInfo method;
            // A method that is found but fails IsRPCMethod is treated the same as a missing one,
            // so only instance methods whose first parameter is GSRPCInfo can be called from the
            // wire.
            if (!target.GetMethod(methodName, out method) || !IsRPCMethod(method))
            {
                if (!smCantFindMethodSet.Contains(methodName))
                {
                    smCantFindMethodSet.Add(methodName);
                    DebugHelper.LogErrorFormat("Can't find mthed in RPC instance : {0}", methodName);
                }
                return;
            }
            var pInfos = method.CachedParameterInfos;

            // The argument array matches the full parameter list, including the leading info slot,
            // which is why the loop starts at 1.
            object[] args = new object[pInfos.Length];
            args[0] = info;
            for (var i = 1; i < pInfos.Length; i++)
            {
                System.Type argType = pInfos[i].ParameterType;

                // Skipped parameters stay null in args and consume no bytes, matching what the
                // serializer wrote.
                if (argType == TypeOfGSCommandSeq) continue;

                if (argType == TypeOfByteArray)
                {
                    int count = reader.ReadInt32();
                    args[i] = reader.ReadBytes(count);
                }
                else if (argType == TypeOfVector2)
                    args[i] = new Vector2(reader.ReadSingle(), reader.ReadSingle());
                else if (argType == TypeOfVector3)
                    args[i] = new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
                else if (argType == TypeOfQuaternion)
                    args[i] = new Quaternion(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
                else if (argType == TypeOfBool) args[i] = reader.ReadBoolean();
                else if (argType == TypeOfByte) args[i] = reader.ReadByte();
                else if (argType == TypeOfSByte) args[i] = reader.ReadSByte();
                else if (argType == TypeOfShort) args[i] = reader.ReadInt16();
                else if (argType == TypeOfUShort) args[i] = reader.ReadUInt16();
                else if (argType == TypeOfInt) args[i] = reader.ReadInt32();
                else if (argType == TypeOfUInt) args[i] = reader.ReadUInt32();
                else if (argType == TypeOfLong) args[i] = reader.ReadInt64();
                else if (argType == TypeOfULong) args[i] = reader.ReadUInt64();
                else if (argType == TypeOfFloat) args[i] = reader.ReadSingle();
                else if (argType == TypeOfDouble) args[i] = reader.ReadDouble();
                else if (argType == TypeOfString) args[i] = reader.ReadString();
                else throw new Exception("Incorrect RPC param type: " + argType.FullName);
            }

            // Only the invocation is guarded; the wrapping exception carries the method name so
            // the log shows which RPC failed.
            try
            {
                target.Invoke(methodName, args);
            }
            catch (Exception e)
            {
                DebugHelper.LogException(new Exception(methodName, e));
            }
        }

        /// <summary>
        /// A method qualifies as an RPC only if it is an instance method, is not an open generic,
        /// and takes GSRPCInfo as its first parameter.
        /// </summary>
        private static bool IsRPCMethod(TargetInfo.MInfo method)
        {
            var pInfos = method.CachedParameterInfos;
            return !method.Info.IsStatic && !method.Info.ContainsGenericParameters
                && pInfos.Length > 0 && pInfos[0].ParameterType == TypeOfGSRPCInfo;
        }
        #endregion

        #endregion

        private string DumpMemory(MemoryStream memory)
        {
            string s = string.Empty;

            var b = memory.GetBuffer();

            for (long i = 0; i < memory.Length; ++i)
                s += b[i] + " ";

            return s;
        }

        /// <summary>
        /// Runs on a thread-pool thread for each timer tick and does all its work on the Unity main
        /// thread through the dispatcher, so observers are only touched there.
        /// </summary>
        private void SyncCallback(object obj)
        {
            // Every active identity must have entries in both sync maps; SetActiveObserver
            // guarantees this, and without them the lookups below throw KeyNotFoundException.
            UnityThreadHelper.Dispatcher.Dispatch(() =>
            {
                foreach (var n in _activeObservable)
                {
                    GSObservable obs = n.Value;

                    var buffer = _currSyncData[n.Key];
                    var last = _lastSyncData[n.Key];

                    // The observer writes into a fresh stream each tick; true marks this side as
                    // the writer.
                    var stream = new MemoryStream();
                    obs.OnObserve(new GSActiveStream(stream), true);
                    var currBuffer = stream.ToArray();

                    // The scratch stream is rewound and truncated before reuse, so no bytes from
                    // an older, longer frame remain.
                    last.Seek(0, SeekOrigin.Begin);
                    last.SetLength(0);

                    // Frame layout: command byte, a 4-byte length of payload plus 4, the 4-byte
                    // identity, then the payload. A 12-byte payload gives a length field of 16 and
                    // a frame of 1 + 4 + 4 + 12 = 21 bytes.
                    last.WriteByte((byte)GSCmdType.Sync);
                    last.Write((currBuffer.Length + 4).GetBytes(), 0, 4);
                    last.Write(n.Key.GetBytes(), 0, 4);
                    last.Write(currBuffer, 0, currBuffer.Length);

                    bool same;
                    // Frames of different lengths differ. When the lengths match, the raw buffers
                    // are compared byte by byte up to that length, because GetBuffer can return
                    // extra unused capacity past it.
                    if (last.Length == buffer.Length)
                    {
                        same = true;

                        var count = (int)last.Length;
                        var b0 = last.GetBuffer();
                        var b1 = buffer.GetBuffer();
                        for (var i = 0; i < count; ++i)
                        {
                            if (b0[i] != b1[i])
                            {
                                same = false;
                                break;
                            }
                        }
                    }
                    else
                        same = false;

                    // Unchanged frames are not sent at all, so a static observer costs no traffic
                    // after its first frame.
                    if (!same)
                    {
                        SendAll(false, last.GetBuffer(), 0, (int)last.Length);
                        // Swaps the two streams: the frame just sent becomes the comparison copy,
                        // and the old copy becomes next tick's scratch space, so no new stream is
                        // allocated per send.
                        _currSyncData[n.Key] = last;
                        _lastSyncData[n.Key] = buffer;
                    }
                }
            });
        }

        private static Vector2[] _rpcVector2Pool;
        private static Vector3[] _rpcVector3Pool;
        private static Quaternion[] _rpcQuaternionPool;
        #endregion

        /// <summary>
        /// Safe to call more than once; only the first call stops the timer. Subclasses override it
        /// and call this to set _isDisposed.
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

        public delegate void GSNotifyNull();

        /// <summary>
        /// The transport contract the end points implement: whether the end point prefers reliable
        /// sends, its rid, whether it has stopped, and two ways to queue outgoing bytes.
        /// </summary>
        private interface GSNetworkEndPoint : IDisposable
        {
            bool PreferReliable();
            int GetRid();
            bool IsBreak();
            void WriteReliable(byte[] buffer);
            void WriteUnreliable(byte[] buffer);
        }

        public class GSNetworkEndPointUdp : IDisposable, GSNetworkEndPoint
        {
            private int _rid;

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

        /// <summary>
        /// Moves network manager traffic on two background threads. One drains incoming binary
        /// commands into the acceptor; the other flushes queued outgoing buffers. Both run until
        /// Dispose sets mIsBreak.
        /// </summary>
        public class GSNetworkEndPointSocket : IDisposable, GSNetworkEndPoint
        {
            private int mRId;

            private bool mIsBreak;

            /// <summary>
            /// Writers append to these lists under lock(this), and the send thread swaps them for
            /// fresh lists under the same lock, so appends never touch a list that is being
            /// flushed.
            /// </summary>
            List<byte[]> mReliableWriteQueue = new List<byte[]>();
            List<byte[]> mUnreliableWriteQueue = new List<byte[]>();

            private GSNotifyNull mOnDisconnected;

            public GSNetworkEndPointSocket(int localRid, GSMVar<Ixvirex.Networking.BinaryCommand> acceptor, GSNotifyNull onConnected, GSNotifyNull onDisconnected)
            {
                ClientData.Instance.Event_SocketReconnectResult += OnReconnectResult;
                // Receive thread. It moves commands from the network manager into acceptor and,
                // when it exits for any reason, adds a null that tells the consumer of acceptor to
                // stop.
                var t = new System.Threading.Thread(() =>
                {
                    try
                    {
                        DebugHelper.Log("Starting receive thread...");
                        mOnDisconnected = onDisconnected;

                        int busyLoopTime = 0;
                        while (!mIsBreak)
                        {
                            Ixvirex.Networking.BinaryCommand cmd;

                            // At most ThreadTesting.Count commands are moved per pass before
                            // sleeping for ThreadTesting.Sleep ms. With a count of 20 and a sleep
                            // of 5, about 20 commands move every 5 ms.
                            while ((cmd = Ixvirex.Networking.NetworkManager.Instance.DeBinaryQueue()) != null)
                            {
                                busyLoopTime++;
                                acceptor.Add(cmd);

                                if (busyLoopTime >= ClientData.Instance.ThreadTesting.Count)
                                    break;
                            }

                            busyLoopTime = 0;

                            Thread.Sleep(ClientData.Instance.ThreadTesting.Sleep);
                        }
                    }
                    catch (Exception e)
                    {
                        DebugHelper.LogException(e);
                        Dispose();
                    }

                    // The null sentinel is added after the loop, so it is sent both on a normal
                    // stop and after an exception.
                    acceptor.Add(null);
                    DebugHelper.Log("Receiving thread stopping...");
                });

                // Send thread. Every 10 ms it takes both queues, writes all reliable buffers and
                // then all unreliable ones to the raw socket, so reliable traffic from one swap
                // always goes out first.
                var t2 = new Thread(() =>
                {
                    try
                    {
                        DebugHelper.Log("Starting send thread...");
                        while (!mIsBreak)
                        {
                            List<byte[]> unreliable;
                            List<byte[]> reliable;
                            // The lock is held only for the swap; the slow socket writes run on
                            // the detached lists outside it.
                            lock (this)
                            {
                                unreliable = mUnreliableWriteQueue;
                                mUnreliableWriteQueue = new List<byte[]>();

                                reliable = mReliableWriteQueue;
                                mReliableWriteQueue = new List<byte[]>();
                            }

                            for (int i = 0; i < reliable.Count; ++i)
                                Ixvirex.Networking.NetworkManager.Instance.WriteRawSocket(reliable[i]);

                            for (int i = 0; i < unreliable.Count; ++i)
                                Ixvirex.Networking.NetworkManager.Instance.WriteRawSocket(unreliable[i]);

                            System.Threading.Thread.Sleep(10);
                        }
                    }
                    catch
                    {
                        // Any failure while writing stops both threads through Dispose, which also
                        // runs the disconnect callback.
                        Dispose();
                    }

                    DebugHelper.Log("Sending thread stopping...");
                });
                // Background threads do not keep the process alive once foreground threads end.
                t.IsBackground = true;
                t.Start();

                t2.IsBackground = true;
                t2.Start();
            }

            public bool PreferReliable()
            {
                return true;
            }

            public bool IsBreak()
            {
                return mIsBreak;
            }

            public int GetRid()
            {
                return mRId;
            }

            /// <summary>
            /// Only queues the buffer; the caller must not change the array afterward, because the
            /// send thread writes it later.
            /// </summary>
            public void WriteReliable(byte[] buffer)
            {
                lock (this)
                {
                    mReliableWriteQueue.Add(buffer);
                }
            }

            public void WriteUnreliable(byte[] buffer)
            {
                lock (this)
                {
                    mUnreliableWriteQueue.Add(buffer);
                }
            }

            /// <summary>
            /// When a reconnect fails, pending outgoing buffers in both queues are dropped by
            /// replacing them with empty lists.
            /// </summary>
            private void OnReconnectResult(bool _isSuccess)
            {
                if (!_isSuccess)
                {
                    mReliableWriteQueue = new List<byte[]>();
                    mUnreliableWriteQueue = new List<byte[]>();
                }
            }

            /// <summary>
            /// Sets the stop flag for both threads and unsubscribes from reconnect events. The
            /// disconnect callback runs while this instance's lock is held.
            /// </summary>
            public void Dispose()
            {
                lock (this)
                {
                    mIsBreak = true;
                    ClientData.Instance.Event_SocketReconnectResult -= OnReconnectResult;

                    if (mOnDisconnected != null)
                        mOnDisconnected();
                }
            }
        }
    }
}
