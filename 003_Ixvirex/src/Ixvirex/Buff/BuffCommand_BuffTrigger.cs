/*
 * In single mode, grants up to three more buffs from the same sender when this buff begins. It can
 * first require one or two other buffs from that sender. End is not overridden, so nothing granted
 * is removed when this buff ends.
 */
using Ixvirex;

namespace Ixvirex.Buff
{
    public class BuffCommand_BuffTrigger : BuffCommand
    {
        protected string mParam1 { get; set; }
        protected string mParam2 { get; set; }
        protected float mParam3 { get; set; }
        protected string mParam4 { get; set; }
        protected string mParam5 { get; set; }
        protected string mParam6 { get; set; }

		/// <summary>
		/// Needs six entries. A zero ID becomes an empty string, which means no condition in slots
		/// one and two and no grant in slots four to six.
		/// </summary>
		public BuffCommand_BuffTrigger(BuffEffectUnit _owner, int[] _param, int _cmd) : base(_owner, _param, _cmd)
		{
            //params
            mParam1 = (_param[0] == 0) ? string.Empty : _param[0].ToString();
            mParam2 = (_param[1] == 0) ? string.Empty : _param[1].ToString();
            mParam3 = Tools.TableTimeToSecend(_param[2]);
            mParam4 = (_param[3] == 0) ? string.Empty : _param[3].ToString();
            mParam5 = (_param[4] == 0) ? string.Empty : _param[4].ToString();
            mParam6 = (_param[5] == 0) ? string.Empty : _param[5].ToString();
        }
        
		public override void Begin()
		{
            if (!GameLogic.IsSingleMode || !CharacterStatus.IsExists || null == mOwner || !BuffManager.IsExists) return;

            if (!string.IsNullOrEmpty(mParam1) &&
                !BuffManager.Instance.HasBuff(mOwner.Owner, mOwner.Sender, mParam1))
                return;

            if (!string.IsNullOrEmpty(mParam2) &&
                !BuffManager.Instance.HasBuff(mOwner.Owner, mOwner.Sender, mParam2))
                return;

            // For parameters 501, 0, t, 502, 0, 0: 502 is set for the converted time t only if the
            // player has 501 from this sender. The two empty IDs return at once.
            BuffManager.Instance.SetPlayerBuff(mOwner.Owner, mOwner.Sender, mParam4, mParam3);
            BuffManager.Instance.SetPlayerBuff(mOwner.Owner, mOwner.Sender, mParam5, mParam3);
            BuffManager.Instance.SetPlayerBuff(mOwner.Owner, mOwner.Sender, mParam6, mParam3);
        }
    }
}
