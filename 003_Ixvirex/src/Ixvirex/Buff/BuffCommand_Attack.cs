/*
 * When the buff begins, adds two percentage adjustments from the parameters to the buffed player
 * through CharacterStatus. When it ends, it takes the same amounts back, so Begin and End have to
 * run in pairs.
 */
using UnityEngine;

namespace Ixvirex.Buff
{
    /// <summary>
    /// Buff傷害的傷害
    /// </summary>
    public class BuffCommand_Attack : BuffCommand
    {
        protected float mParam1 { get; set; }
        protected float mParam2 { get; set; }
        protected float mParam3 { get; set; }

        /// <summary>
        /// Parameters are whole percentages, so 25 becomes 0.25. At least three entries are needed
        /// or indexing throws. The values are fixed here, so a later UpdateParam does not change
        /// what End removes.
        /// </summary>
        public BuffCommand_Attack(BuffEffectUnit _owner, int[] _param, int _cmd) : base(_owner, _param, _cmd)
        {
            //params
            mParam1 = _param[0]/100f;
            mParam2 = _param[1]/100f;
            mParam3 = _param[2]/100f;            
        }


        public override void Begin()
        {   
            if (null == CharacterStatus.Instance || null == mOwner) return;

            //Severity 1 輕傷害
            if (mParam1 != 0)
            {
                CharacterStatus.Instance.AddDamageAdjusting(mOwner.Owner, mParam1);
            }

            //Severity 2 重傷害
            if (mParam2 != 0)
            {
                CharacterStatus.Instance.AddDemolishAdjusting(mOwner.Owner, mParam2);
            }
        }

        public override void End()
        {
            if (null == CharacterStatus.Instance || null == mOwner) return;

            if (mParam1 != 0)
            {
                CharacterStatus.Instance.AddDamageAdjusting(mOwner.Owner, -mParam1);
            }
            if (mParam2 != 0)
            {
                CharacterStatus.Instance.AddDemolishAdjusting(mOwner.Owner, -mParam2);
            }
        }
    }
}
