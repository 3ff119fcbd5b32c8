/*
 * Grants a revive buff: Begin sets the shared revive HP ratio and flags the owner with the Revive
 * status, and End clears the flag; both do nothing when the first parameter is not positive.
 */
namespace Ixvirex.Buff
{
	/// <summary>
    /// 指令:救活
    /// </summary>
	public class BuffCommand_Revive : BuffCommand
	{
		public BuffCommand_Revive(BuffEffectUnit _owner, int[] _param, int _cmd) : base(_owner, _param, _cmd) { }

		#region Override
        public override void Begin()
		{
            if (!CharacterStatus.IsExists || mOwner == null)
				return;

            if (mParams[0] > 0)
            {
                // The parameter is a percentage, e.g. 50 becomes 0.5.
                CharacterStatus.Instance.ReviveHP = mParams[0] / 100f;
                CharacterStatus.Instance.ApplyPlayerBuff(mOwner.Owner, BuffStatus.Revive, true);
            }
		}

		public override void End()
        {
            if (!CharacterStatus.IsExists || mOwner == null)
				return;

            if (mParams[0] > 0)
            {
                CharacterStatus.Instance.ApplyPlayerBuff(mOwner.Owner, BuffStatus.Revive, false);
            }
        }
		#endregion
	}
}
