/*
 * Implements a GSNetworkClient over a single TCP connection whose address is parsed from a string.
 * The constructor creates the endpoint, passing it a GSMVar and connect/disconnect callbacks. It
 * then starts a background thread that takes packets from that GSMVar and decodes each one by its
 * first byte. RPC and Sync payloads are routed to registered targets and observables, while
 * Control packets track which peer rids are connected. Callbacks into game code are dispatched to
 * Unity's main thread and check _isDisposed again there. Outgoing data leaves through SendAll,
 * which uses the endpoint's reliable or unreliable writer.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using System.IO;
using GSNetwork;

namespace Galdara
{
    public class GSNetworkClientSocket : GSNetworkClient
    {
        private GSNetworkEndPointTcp _endPoint;
        /// <summary>
        /// Holds the rids of peers announced by Control packets. The receive thread writes it, and
        /// it is emptied on TCP disconnect so that each peer can get a final OnPeerDisconnected.
        /// </summary>
        private HashSet<int> _peerRids;

        public GSNetworkClientSocket(int localRid, ushort slotNum, int updateInterval, string addrStr):base(slotNum, updateInterval)
        {
            Console.WriteLine("Init client, rid = " + localRid);
            // Captures a dotted four-number host, then a run of digits after one or more non-digit
            // separators as the port. Input that does not match, such as a hostname, throws.
            Match match = Regex.Match(addrStr, @"(\d+\.\d+\.\d+\.\d+)\D+(\d+)");
            if (!match.Success)
                throw new Exception("Can't parse addrStr: " + addrStr);

            _peerRids = new HashSet<int>();
            GSMVar<byte[]> acceptor = new GSMVar<byte[]>();
            // The TcpClient(host, port) constructor connects synchronously, so this constructor
            // waits for the connection and throws if it fails.
            _endPoint = new GSNetworkEndPointTcp(localRid, new System.Net.Sockets.TcpClient(match.Groups[1].Value, Convert.ToInt32(match.Groups[2].Value)), acceptor, NotifyTcpConnected, NotifyTcpDisconnected);

            // The receive loop runs until the client is disposed or until Take returns a null
            // packet. An empty packet is skipped.
            Thread th = new Thread(delegate()
            {
                while (!_isDisposed)
                {
                    byte[] packet = acceptor.Take();
                    if (packet == null)
                        break;

                    if (packet.Length < sizeof(byte))
                        continue;

                    // Byte 0 holds the command type. RPC and Sync packets carry a ushort id at
                    // bytes 1–2, and their payload starts at byte 3. For example, a 10-byte Sync
                    // packet yields a 7-byte stream starting at offset 3.
                    switch ((GSCmdType)packet[0])
                    {
                        case GSCmdType.RPC:
                            {
                                if (packet.Length < sizeof(byte) + sizeof(ushort))
                                    break;
                                ushort hashTargetId = MyHelper.UnsafeToUInt16(packet, 1);
                                // The ushort id indexes _targetInfos directly, and a null entry
                                // drops the packet.
                                TargetInfo targetInfo = _targetInfos[hashTargetId];
                                // packet is declared inside the loop, so each dispatched delegate
                                // captures its own array. The dispose check is repeated inside the
                                // delegate because disposal can happen before the main thread runs
                                // it.
                                if (!_isDisposed && targetInfo != null)
                                    UnityThreadHelper.Dispatcher.Dispatch(delegate()
                                    {
                                        if(!_isDisposed)
                                            InvokeRPCInBuffer(targetInfo, packet, sizeof(byte) + sizeof(ushort), packet.Length - (sizeof(byte) + sizeof(ushort)));
                                    });
                            }
                            break;
                        case GSCmdType.Sync:
                            {
                                if (packet.Length < sizeof(byte) + sizeof(ushort))
                                    break;
                                ushort npoId = MyHelper.UnsafeToUInt16(packet, 1);
                                GSObservable obs = _passiveObservable[npoId];
                                if (!_isDisposed && obs != null)
                                    UnityThreadHelper.Dispatcher.Dispatch(delegate()
                                    {
                                        if (!_isDisposed)
                                        {
                                            obs.OnObserve(new GSPassiveStream(new MemoryStream(packet, sizeof(byte) + sizeof(ushort), packet.Length - (sizeof(byte) + sizeof(ushort)))), false);
                                        }
                                    });
                            }
                            break;
                        case GSCmdType.Control:
                            {
                                // A Control packet needs a type byte, a control byte and a 4-byte
                                // rid at offset 2, so the minimum length is 6 bytes. Unknown
                                // control codes are ignored.
                                if (packet.Length < sizeof(byte) + sizeof(byte) + sizeof(int))
                                    break;
                                switch((GSControl)packet[1])
                                {
                                    case GSControl.PeerConnected:
                                        int rid = MyHelper.UnsafeToInt32(packet, sizeof(byte) + sizeof(byte));
                                        // The peer set is updated on the receive thread right
                                        // away, while the monitor hears about the change later on
                                        // the main thread.
                                        _peerRids.Add(rid);
                                        if (!_isDisposed)
                                            UnityThreadHelper.Dispatcher.Dispatch(delegate()
                                            {
                                                if (!_isDisposed && _monitor != null)
                                                    _monitor.OnPeerConnected(rid);
                                            });
                                        break;
                                    case GSControl.PeerDisconnected:
                                        int rid2 = MyHelper.UnsafeToInt32(packet, sizeof(byte) + sizeof(byte));
                                        _peerRids.Remove(rid2);
                                        if (!_isDisposed)
                                            UnityThreadHelper.Dispatcher.Dispatch(delegate()
                                            {
                                                if (!_isDisposed && _monitor != null)
                                                    _monitor.OnPeerDisconnected(rid2);
                                            });
                                        break;
                                }
                            }
                            break;
                    }
                }
            });

            th.IsBackground = true;
            th.Start();
        }

        /// <summary>
        /// Passed to the endpoint as its connect callback. It reports the local rid to the monitor
        /// on the main thread.
        /// </summary>
        private void NotifyTcpConnected()
        {
            if (!_isDisposed)
                UnityThreadHelper.Dispatcher.Dispatch(delegate()
                {
                    if (!_isDisposed && _monitor != null)
                        _monitor.OnConnected(_endPoint.GetRid());
                });
        }

        /// <summary>
        /// Snapshots and clears the peer set before dispatching. The monitor then gets
        /// OnPeerDisconnected for every peer that was known, followed by OnDisconnected for the
        /// local rid.
        /// </summary>
        private void NotifyTcpDisconnected()
        {
            int[] disPeer = new int[_peerRids.Count];
            _peerRids.CopyTo(disPeer);
            _peerRids.Clear();

            if (!_isDisposed)
                UnityThreadHelper.Dispatcher.Dispatch(delegate()
                {
                    if (!_isDisposed && _monitor != null)
                    {
                        for (int i = 0; i < disPeer.Length; ++i)
                            _monitor.OnPeerDisconnected(disPeer[i]);
                        _monitor.OnDisconnected(_endPoint.GetRid());
                    }
                });
        }

        /// <summary>
        /// Disposes the base first, then the endpoint. The endpoint is set to null, which makes
        /// later SendAll calls do nothing.
        /// </summary>
        public override void Dispose()
        {
            if (!_isDisposed)
            {
                base.Dispose();
                if(_endPoint != null)
                {
                    _endPoint.Dispose();
                    _endPoint = null;
                }
            }
        }

        /// <summary>
        /// The endpoint writers take a whole array, so a slice is copied into a new array of
        /// exactly size bytes. For example, offset 4 and size 10 copies buffer[4] through
        /// buffer[13]. A call covering the full array is passed through without a copy.
        /// </summary>
        protected override void SendAll(bool reliable, byte[] buffer, int offset, int size)
        {
            if (_endPoint != null)
            {
                if (offset != 0 || size != buffer.Length)
                {
                    byte[] tmpBuffer = new byte[size];
                    for (int i = 0; i < size; ++i)
                        tmpBuffer[i] = buffer[offset + i];
                    buffer = tmpBuffer;
                }

                if(reliable)
                    _endPoint.WriteReliable(buffer);
                else
                    _endPoint.WriteUnreliable(buffer);
            }
        }
    }
}
