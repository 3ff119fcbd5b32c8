/*
 * Client-side RPC sender. It looks up the target's reflection cache, frames the serialized call
 * with a command byte chosen by the RPC mode and a 4-byte body length, and sends it reliably
 * through SendAll. For the All and AllBuffered modes it also runs the method locally, with the
 * same stamp info.
 */
using System;
using UnityEngine;
using System.IO;

namespace Ixvirex
{
    public abstract class GSNetworkClient : GSNetwork
    {
        /// <summary>
        /// A single frame buffer reused by every RPC call; the SendAll override copies the bytes
        /// when the slice is smaller than the array, before queuing them.
        /// </summary>
        MemoryStream _buffer = new MemoryStream();
        public GSNetworkClient(int updateInterval) : base(updateInterval) { }

        public override void RPC(int identity, string name, GSRPCMode mode, GSRPCInfo stampInfo, params object[] args)
        {
            TargetInfo target = _targetInfos.ContainsKey(identity) ? _targetInfos[identity] : null;
            if (target == null)
            {
                throw new Exception("RPC call on non-exist target : " + identity);
            }

            _buffer.Seek(0, SeekOrigin.Begin);
            _buffer.SetLength(0);

            // Server and One both map to RPCTo, Vote maps to RPCVote, and every other mode uses
            // the plain RPC command.
            switch (mode)
            {
                case GSRPCMode.Server:
                case GSRPCMode.One:
                    _buffer.WriteByte((byte)GSCmdType.RPCTo);
                    break;
                case GSRPCMode.Vote:
                    _buffer.WriteByte((byte)GSCmdType.RPCVote);
                    break;
                default:
                    _buffer.WriteByte((byte)GSCmdType.RPC);
                    break;
            }

            var result = SerializeRPCBuffer(identity, target, name, mode, stampInfo, args);

            _buffer.Write(result.Length.GetBytes(), 0, 4);
            _buffer.Write(result, 0, result.Length);

            SendAll(true, _buffer.GetBuffer(), 0, (int)_buffer.Length);

            // For the two broadcast modes the caller also runs the method locally, with stampInfo
            // prepended so the arguments match the full parameter list.
            if (mode == GSRPCMode.All || mode == GSRPCMode.AllBuffered)
            {
                object[] newArgs = new object[args.Length + 1];
                newArgs[0] = stampInfo;
                Array.Copy(args, 0, newArgs, 1, args.Length);
                target.Invoke(name, newArgs);
            }
        }
    }
}
