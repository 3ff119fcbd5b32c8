/*
 * A GSNetwork for single-player play where RPCs never leave the process. RPC calls the registered
 * target directly, and SendAll does nothing. The first SetRPCTarget reports the local Rid to the
 * monitor as connected, and it does so only once.
 */
using System;

namespace Ixvirex
{
  public class SingleClient : GSNetwork
  {

    public int Rid { get; private set; }
    private bool mIsInit = false;

    public SingleClient(int _localRid)
      : base(-1)
    {
      Rid = _localRid;
    }

    /// <summary>
    /// Throws if the identity has no registered target. Only the All and AllBuffered modes invoke
    /// locally, and other modes are dropped without error. The stamp is placed first, so args (a,
    /// b) become (stampInfo, a, b).
    /// </summary>
    public override void RPC(int identity, string name, GSRPCMode mode, GSRPCInfo stampInfo, params object[] args)
    {
      TargetInfo target = (_targetInfos.ContainsKey(identity)) ? _targetInfos[identity] : null;

      if (target == null)
      {
        throw new Exception("RPC call on non-exist target : " + name + ", " + identity);
      }

      if (mode == GSRPCMode.All || mode == GSRPCMode.AllBuffered)
      {
        int newLen = args.Length + 1;
        object[] newArgs = new object[newLen];

        newArgs[0] = stampInfo;

        for (int i = 0; i < args.Length; ++i)
        {
          newArgs[i + 1] = args[i];
        }

        target.Invoke(name, newArgs);
      }
    }

    public override void SetRPCTarget(int identity, object target)
    {
      base.SetRPCTarget(identity, target);

      // mIsInit makes the connect notice fire only on the first registration.
      if (!mIsInit)
      {
        _monitor.OnPeerConnected(Rid);
        mIsInit = true;
      }
    }

    protected override void SendAll(bool reliable, byte[] buffer, int offset, int size)
    {
    }
  }
}
