/*
 * Socket client that joins the socket end point to the RPC and sync machinery. The end point's
 * receive thread fills an acceptor, and a worker thread here takes each command, decodes it by
 * command type, and hands RPC calls, sync frames, peer changes and poke echoes to the Unity main
 * thread. Disposal stops the timer, ends the end point's threads, and through their null sentinel
 * ends the worker. Outgoing frames go through SendAll into the end point's reliable or unreliable
 * queue.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Threading;

namespace Ixvirex
{
    public class GSNetworkClientSocket : GSNetworkClient
    {
        public GSNetworkClientSocket(int localRid, int updateInterval)
            : base(updateInterval)
        {
            Console.WriteLine("Init client, rid = " + localRid);

            GSMVar<Ixvirex.Networking.BinaryCommand> acceptor = new GSMVar<Networking.BinaryCommand>();
            // The second callback runs when the end point is disposed and empties the set of known
            // peer rids.
            _endPoint = new GSNetworkEndPointSocket(localRid, acceptor, () => { }, () =>
                {
                    int[] tmepRids = new int[_peerRids.Count];
                    _peerRids.CopyTo(tmepRids);
                    _peerRids.Clear();
                });

            // Worker thread. It exits when _isDisposed is set before a take, or when the end
            // point's receive thread adds its null sentinel.
            new Thread(() =>
            {
                DebugHelper.Log("Starting worker thread...");
                while (!_isDisposed)
                {
                    Ixvirex.Networking.BinaryCommand cmd = acceptor.Take();
                    if (cmd == null)
                        break;

                    byte[] packet = cmd.Data;

                    switch ((GSCmdType)cmd.Type)
                    {
                        case GSCmdType.RPC:

                            // An RPC packet starts with the target identity, the same 4 bytes
                            // SerializeRPCBuffer writes first; the whole packet is still passed
                            // on, because InvokeRPCInBuffer reads that identity again.
                            int targetId = MyHelper.UnsafeToInt32(packet, 0);

                            var target = _targetInfos.ContainsKey(targetId) ? _targetInfos[targetId] : null;

                            // _isDisposed is checked before queuing and again inside the queued
                            // work, since disposal can happen between the two.
                            if (!_isDisposed && target != null)
                            {
                                UnityThreadHelper.Dispatcher.Dispatch(() =>
                                {
                                    if (!_isDisposed)
                                    {
                                        InvokeRPCInBuffer(target, packet, 0, packet.Length);
                                    }
                                });
                            }

                            break;
                        case GSCmdType.Sync:
                            {
                                // A sync packet starts with the 4-byte observer id, and the
                                // observer is given only the bytes after it.
                                int observerId = MyHelper.UnsafeToInt32(packet, 0);

                                GSObservable obs = _passiveObservable.ContainsKey(observerId) ? _passiveObservable[observerId] : null;

                                if (!_isDisposed && obs != null)
                                {
                                    UnityThreadHelper.Dispatcher.Dispatch(() =>
                                    {
                                        if (!_isDisposed)
                                        {
                                            obs.OnObserve(new GSPassiveStream(new MemoryStream(packet, 4, packet.Length - 4)), false);
                                        }
                                    });

                                    TrafficMonitor.GetSyncData(observerId);
                                }
                            }
                            break;
                        case GSCmdType.Control:

                            // Control packets carry the control code in byte 0 and a 4-byte peer
                            // rid from byte 1.
                            GSControl control = (GSControl)(packet[0]);

                            switch (control)
                            {
                                case GSControl.PeerConnected:

                                    int peerRid = MyHelper.UnsafeToInt32(packet, 1);
                                    // The peer set is changed on the worker thread at once, while
                                    // the monitor is told later on the main thread.
                                    _peerRids.Add(peerRid);
                                    if (!_isDisposed)
                                    {
                                        UnityThreadHelper.Dispatcher.Dispatch(() =>
                                        {
                                            DebugHelper.Log("GSCmdType.Control");
                                            if (!_isDisposed && _monitor != null)
                                            {
                                                _monitor.OnPeerConnected(peerRid);
                                            }
                                        });
                                    }
                                    break;

                                case GSControl.PeerDisconnected:

                                    int rid = MyHelper.UnsafeToInt32(packet, 1);
                                    _peerRids.Remove(rid);
                                    if (!_isDisposed)
                                    {
                                        UnityThreadHelper.Dispatcher.Dispatch(() =>
                                        {
                                            if (!_isDisposed && _monitor != null)
                                            {
                                                _monitor.OnPeerDisconnected(rid);
                                            }
                                        });
                                    }

                                    break;
                            }
                            break;
                        // A poke is answered by calling GameServerEcho on the main thread.
                        case GSCmdType.poke:

                            if (!_isDisposed)
                            {
                                UnityThreadHelper.Dispatcher.Dispatch(() =>
                                {
                                    ClientData.Instance.GameServerEcho();
                                });
                            }

                            break;
                    }
                }
                DebugHelper.Log("Worker thread stopping...");
            })
            {
                IsBackground = true
            }.Start();
        }

        private GSNetworkEndPointSocket _endPoint;
        HashSet<int> _peerRids = new HashSet<int>();

        /// <summary>
        /// Base disposal runs first so _isDisposed is set before the end point's callback and
        /// threads stop.
        /// </summary>
        public override void Dispose()
        {
            if (!_isDisposed)
            {
                base.Dispose();
                if (_endPoint != null)
                {
                    _endPoint.Dispose();
                    _endPoint = null;
                }
            }
        }

        protected override void SendAll(bool reliable, byte[] buffer, int offset, int size)
        {
            // Nothing is queued while InGameReLogin is set; such frames are dropped, not kept for
            // later.
            if (ClientData.Instance.InGameReLogin)
            {
                return;
            }

            if (_endPoint != null)
            {
                // End point queues take whole arrays. A slice such as the reused buffers'
                // GetBuffer output is copied into an exactly sized array: with offset 0, size 21
                // and a 256-byte buffer, a new 21-byte array is queued.
                if (offset != 0 || size != buffer.Length)
                {
                    byte[] tmp = new byte[size];
                    for (int i = 0; i < size; i++)
                    {
                        tmp[i] = buffer[offset + i];
                    }
                    buffer = tmp;
                }

                if (reliable)
                {
                    _endPoint.WriteReliable(buffer);
                }
                else
                {
                    _endPoint.WriteUnreliable(buffer);
                }
            }
        }
    }
}
