/*
 * Adds a random amount of SP to the owner when Exec runs, once at Begin and whenever the owning
 * unit calls Exec; the amount may be negative.
 */
using Ixvirex;
using UnityEngine;

namespace Ixvirex.Buff
{
    /// <summary>
    /// 指令:玩家再生SP
    /// </summary>
    public class BuffCommand_RegenerateSP : BuffCommand
    {
        public BuffCommand_RegenerateSP(BuffEffectUnit _owner, int[] _param, int _cmd) : base(_owner, _param, _cmd)
        {
            mParam1 = _param[0];

            // The int overload of Random.Range excludes its upper bound, so the +1 makes the
            // second parameter a possible result, e.g. 5 and 8 give 5 to 8.
            mParam2 = _param[1] + 1;

            if (mParam2 < mParam1)
            {
                int _temp = mParam2;
                mParam2 = mParam1;
                mParam1 = _temp;
            }
        }

        /// <summary>
        /// 參數1(下限值)
        /// </summary>
        protected int mParam1 { get; set; }

        /// <summary>
        /// 參數2(上限值)
        /// </summary>
        protected int mParam2 { get; set; }

        #region Overrides
        /// <summary>
        /// 開始
        /// </summary>
        public override void Begin()
        {
            Exec();
        }

        /// <summary>
        /// 結束
        /// </summary>
        public override void End()
        {

        }

        /// <summary>
        /// 執行
        /// </summary>
        public override void Exec()
        {
            if (CharacterStatus.Instance == null)
                return;

            if (mOwner == null)
                return;

            // Unlike the HP command, only players maintained by this client are affected; AI and
            // monsters are skipped.
            if (!GameLogic.Inited || !GameLogic.IsMaintainByMine(mOwner.Owner))
                return;

            int _value = UnityEngine.Random.Range(mParam1, mParam2);

            if (_value == 0)
                return;

			CharacterStatus.Instance.AddPlayerSP(mOwner.Owner, _value);
        }
        #endregion
    }
}
