/*
 * Adds a lock-blood adjustment to the owner on Begin and takes the same amount off on End, so the
 * two calls cancel out only when both run.
 */
namespace Ixvirex
{
    public class BuffCommand_Special : BuffCommand
    {
        public BuffCommand_Special( BuffEffectUnit _owner, int _param1 )
            : base( _owner )
        {
            // _param1 is read as a percentage: 25 becomes 0.25.
            mParam1 = (float) _param1 / 100.0f;
        }

        protected float mParam1
        {
            get;
            set;
        }

        public override void Begin()
        {
            if ( CharacterStatus.Instance == null || mOwner == null )
            {
                return;
            }

            CharacterStatus.Instance.AddLockBloodAdjusting( mOwner.Owner, mParam1 );
        }

        public override void End()
        {
            if ( CharacterStatus.Instance == null || mOwner == null )
            {
                return;
            }

            CharacterStatus.Instance.AddLockBloodAdjusting( mOwner.Owner, -mParam1 );
        }
    }
}
