/*
 * Heals or damages the owner by a random amount drawn from the first two parameters each time Exec
 * runs: once on Begin, and again whenever the owning unit calls Exec.
 */
using UnityEngine;

namespace Ixvirex.Buff
{
    /// <summary>
    /// 指令:玩家再生HP
    /// </summary>
    public class BuffCommand_RegenerateHP : BuffCommand
    {
        public BuffCommand_RegenerateHP(BuffEffectUnit _owner, int[] _param, int _cmd) : base(_owner, _param, _cmd)
        {
            mParam1 = _param[0];

            // The int overload of UnityEngine.Random.Range excludes its upper bound, so adding 1
            // makes the second parameter reachable: parameters 10 and 20 give Range(10, 21), a
            // value from 10 to 20.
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

			bool IsBot = GameLogic.IsAI(mOwner.Owner);
			bool IsMonster = GameLogic.IsMonster(mOwner.Owner);

			// Runs only for players this client maintains, or for AI and monster targets.
			if (!GameLogic.Inited || (!GameLogic.IsMaintainByMine(mOwner.Owner) && !IsBot && !IsMonster))
                return;

			int heal = UnityEngine.Random.Range(mParam1, mParam2);

			if (heal == 0)
				return;

			// Monsters take the value as debuff damage; players are healed by positive values and
			// damaged by negative ones, and 0 does nothing.
			if (IsMonster)
				TutorialMonsterCore.DebuffDamage(mOwner.Sender, mOwner.Owner, (float)heal);
			else
			{
				if(heal > 0)
					CharacterStatus.Instance.HealPlayer(mOwner.Owner, mOwner.Sender, heal);
				else
					CharacterStatus.Instance.DamagePlayer(mOwner.Owner, mOwner.Sender, heal, emHitType.Buff);
			}
		}
        #endregion
    }
}
