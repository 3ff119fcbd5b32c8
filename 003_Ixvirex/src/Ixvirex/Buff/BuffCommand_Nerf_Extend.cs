/*
 * Bewitches the owning player: Begin sets the Bewitch flag and forces the owner to seek the
 * sender, and End clears both. Exec keeps the forced target in step with the unit's current
 * sender. It cuts the buff short by zeroing the duration once that sender is no longer alive.
 */
namespace Ixvirex.Buff
{
	public class BuffCommand_Nerf_Extend : BuffCommand
	{
		protected int mParam1 { get; set;}
		/// <summary>
		/// The sender at construction time, which Exec compares against to detect a change.
		/// </summary>
		protected int mSavedSender;
		public BuffCommand_Nerf_Extend( BuffEffectUnit _owner, int [] _param ,int _cmd): base( _owner, _param, _cmd )
		{
			mParam1 = _param[0];
			mSavedSender = _owner.Sender;
		}

		public override void Begin()
		{
			if( null == CharacterStatus.Instance || null == mOwner )
				return;

			if( 0 != mParam1 )
			{
				CharacterStatus.Instance.ApplyPlayerBuff( mOwner.Owner, BuffStatus.Bewitch, true );	
				CharacterStatus.Instance.ForcePlayerSeekTransform( mOwner.Sender, mOwner.Owner, true );
			}
		}
		
		public override void End()
		{
			if( null == CharacterStatus.Instance || null == mOwner )
				return;
			
			if( 0 != mParam1 )
			{
				CharacterStatus.Instance.ApplyPlayerBuff( mOwner.Owner, BuffStatus.Bewitch, false );	
				CharacterStatus.Instance.ForcePlayerSeekTransform( mOwner.Sender, mOwner.Owner, false );
			}
		}

		public override void Exec ()
		{
			if( null == CharacterStatus.Instance || null == mOwner )
				return;
			
			if( 0 != mParam1 )
			{
				// If the unit's sender was replaced, the seek target is switched to the new
				// sender. The saved value is then updated so this happens once per change.
				if( mOwner.Sender != mSavedSender )
				{
					CharacterStatus.Instance.ForcePlayerSeekTransform( mOwner.Sender, mOwner.Owner, true );
					mSavedSender = mOwner.Sender;
				}

				if( false == CharacterStatus.Instance.IsPlayerAlive( mOwner.Sender ) )
				{
					// Zeroing the owner unit's duration is how this command ends the buff early.
					mOwner.Duration = 0;
				}
			}
		}
	}
}
