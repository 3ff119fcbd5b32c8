/*
 * Base for buff behaviours, built from an owning buff effect unit, an integer parameter array and
 * a command ID. Begin, End, OnDestroy and Exec are empty here, so a subclass overrides only what
 * it needs.
 */
using UnityEngine;

namespace Ixvirex.Buff
{
	public class BuffCommand
	{
		public const int BuffParamMax = 6;

		public BuffCommand(BuffEffectUnit _owner, int[] _param, int _cmdID)
		{
			mOwner = _owner;
			mParams = _param;
            CommandID = _cmdID;

            // Too many parameters are only logged; the whole array is still kept.
            if (mParams.Length > BuffParamMax)
			{
                DebugHelper.LogErrorFormat("Buff {0} 的參數數量超過上限 {1} !!", mOwner.BuffID, BuffParamMax);
            }
		}

        public int CommandID { get; protected set; }
		protected BuffEffectUnit mOwner { get; set; }
		protected int[] mParams { get; set; }

		public virtual void Begin()
		{
		}
		public virtual void End()
		{
		}
        public virtual void UpdateParam(int[] _param)
        {
            mParams = _param;
        }
      
		public virtual void OnDestroy()
		{
		}
		public virtual void Exec()
		{
		}
	}
}
