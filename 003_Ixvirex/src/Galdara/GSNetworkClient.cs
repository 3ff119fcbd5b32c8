/*
 * Client-side RPC sending: optionally runs the call on the local target first, then frames it with
 * a mode byte and the two-byte identity and sends it reliably through the subclass's SendAll.
 */
using System;
using System.IO;

namespace Galdara
{
    public abstract class GSNetworkClient : GSNetwork
    {
        MemoryStream _buffer = new MemoryStream();
        public GSNetworkClient(ushort slotNum, int updateInterval)
            : base(slotNum, updateInterval) { }
        public override void RPC(ushort identity, string name, GSRPCMode mode, GSRPCInfo stampInfo, params object[] args)
        {
            var targetInfo = _targetInfos[identity];
            if (targetInfo == null)
            {
                throw new System.Exception("RPC call on non-exist target : " + identity);
            }

            // For All and AllBuffered the local target runs the method immediately, with stampInfo
            // prepended as the required leading GSRPCInfo argument; the other modes only send.
            if (mode == GSRPCMode.All || mode == GSRPCMode.AllBuffered)
            {
                var tmpArgs = new object[args.Length + 1];
                tmpArgs[0] = stampInfo;
                for (int i = 0; i < args.Length; i++)
                {
                    tmpArgs[i + 1] = args[i];
                }
                targetInfo.Invoke(name, tmpArgs);
            }

            // _buffer is reused for every call, so it is rewound and truncated here. SendAll must
            // consume the bytes before the next RPC overwrites them.
            _buffer.Seek(0, SeekOrigin.Begin);
            _buffer.SetLength(0);
            var writer = new BinaryWriter(_buffer);
            switch (mode)
            {
                case GSRPCMode.One:
                    writer.Write((byte)';');
                    break;
                case GSRPCMode.Vote:
                    writer.Write((byte)'5');
                    break;
                default:
                    writer.Write((byte)')');
                    break;
            }
            writer.Write(MyHelper.GetBytes(identity));
            SerializeRPCBuffer(_buffer, targetInfo, name, stampInfo, args);
            SendAll(true, _buffer.GetBuffer(), 0, (int)_buffer.Length);
        }
    }
}
