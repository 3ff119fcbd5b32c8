/*
 * Shifts the buffed player's cool-down adjustment by the first parameter divided by 100. It adds
 * the value in Begin and subtracts the same cached value in End.
 */
using UnityEngine;

namespace Ixvirex.Buff
{
    /// <summary>
    /// 觀光結束
    /// </summary>
    public class BuffCommand_BoostCoolDown : BuffCommand
    {
        protected float mParam1 { get; set; }

        public BuffCommand_BoostCoolDown(BuffEffectUnit _owner, int[] _param, int _cmd) : base(_owner, _param, _cmd)
        {
            //params
            mParam1 = _param[0]/100f;
        }

        public override void Begin()
        {
            if (null == CharacterStatus.Instance || null == mOwner) return;

            CharacterStatus.Instance.AddCoolDownAdjusting(mOwner.Owner, mParam1);
        }

        public override void End()
        {
            if (null == CharacterStatus.Instance || null == mOwner) return;

            // This undoes Begin exactly only because mParam1 was cached at construction.
            CharacterStatus.Instance.AddCoolDownAdjusting(mOwner.Owner, -mParam1);
        }
    }
}
