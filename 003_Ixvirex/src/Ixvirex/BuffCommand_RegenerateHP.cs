/*
 * Applies a random per-tick amount to the owner's health through the damage path, with a range
 * fixed when the buff is built. Begin runs one tick at once, and Exec rolls and applies the
 * amount. It acts only when the game is up and this client maintains the owner or the owner is AI
 * or a monster, and dispelling makes every later roll zero.
 */
using UnityEngine;

namespace Ixvirex
{
    public class BuffCommand_RegenerateHP : BuffCommand
    {
        public BuffCommand_RegenerateHP( BuffEffectUnit _owner, int _param1, int _param2 )
            : base( _owner )
        {
            mParam1 = _param1;
            // Random.Range on ints leaves out the upper bound, so adding one includes _param2. The
            // swap then orders the pair: 5 and 2 become 5 and 3, then 3 and 5, which rolls 3 or 4.
            mParam2 = _param2 + 1;

            if ( mParam2 < mParam1 )
            {
                int temp = mParam2;
                mParam2 = mParam1;
                mParam1 = temp;
            }
        }

        protected int mParam1
        {
            get;
            set;
        }

        protected int mParam2
        {
            get;
            set;
        }

        public override void Begin()
        {
            Exec();
        }

        public override void End()
        {
        }

        public override void Exec()
        {
            if ( CharacterStatus.Instance == null || mOwner == null )
            {
                return;
            }

            bool isAI = GameLogic.IsAI( mOwner.Owner );
            bool isMonster = GameLogic.IsMonster( mOwner.Owner );

            // 遊戲沒連線時、擁有者不為自己 且 不是 AI 且 不是 Monster 時 不作 DoT
            if ( !GameLogic.Inited || ( !GameLogic.IsMaintainByMine( mOwner.Owner ) && !isAI && !isMonster ) )
            {
                return;
            }

            int damage = UnityEngine.Random.Range( mParam1, mParam2 );

            // A zero roll sends nothing, so a dispelled buff stops reaching the damage calls.
            if ( damage != 0 )
            {
                if ( isMonster )
                {
                    TutorialMonsterCore.DebuffDamage( mOwner.Sender, mOwner.Owner, damage );
                }
                else
                {
                    CharacterStatus.Instance.SetPlayerDamage( mOwner.Owner, mOwner.Sender, damage, string.Empty, emHitType.Buff );
                }
            }
        }

        public override bool OnDispelBuff()
        {
            // The range [0, 1) can only roll 0, so later Exec calls do nothing.
            mParam1 = 0;
            mParam2 = 1;

            return true;
        }
    }
}
