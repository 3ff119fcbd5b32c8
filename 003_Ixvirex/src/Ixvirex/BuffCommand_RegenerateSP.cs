/*
 * Adds a random amount to the owner's energy at index 1 on each tick, with a range fixed when the
 * buff is built. It acts only when the game is up and this client maintains the owner, with no AI
 * or monster case as in the HP variant.
 */
using UnityEngine;

namespace Ixvirex
{
    public class BuffCommand_RegenerateSP : BuffCommand
    {
        public BuffCommand_RegenerateSP( BuffEffectUnit _owner, int _param1, int _param2 )
            : base( _owner )
        {
            mParam1 = _param1;
            // The upper bound becomes inclusive for the int Random.Range, and the swap keeps the
            // smaller value first.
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

            // 遊戲沒連線、擁有者不為自己 時 不作 DoT
            if ( !GameLogic.Inited || !GameLogic.IsMaintainByMine( mOwner.Owner ) )
            {
                return;
            }

            float recover = UnityEngine.Random.Range( mParam1, mParam2 );

            if ( recover != 0.0f )
            {
                // The new value is the current energy plus the roll, written back with
                // SetPlayerEnergy.
                recover += CharacterStatus.Instance.GetPlayerEnergy( mOwner.Owner, 1, false );

                CharacterStatus.Instance.SetPlayerEnergy( mOwner.Owner, 1, recover, false );
            }
        }

        public override bool OnDispelBuff()
        {
            // Only 0 can be rolled now, so Exec leaves energy unchanged.
            mParam1 = 0;
            mParam2 = 1;

            return true;
        }
    }
}
