/*
 * Heals the owning player once, in Begin, by the first parameter as a flat amount. This happens
 * only once the game is inited and this client maintains the owner; unlike the weapon-based heal,
 * there is no exception for AI or monsters. End and Exec do nothing.
 */
namespace Ixvirex.Buff
{
	public class BuffCommand_RecoverHP : BuffCommand
	{
		protected float mParam1 { get; set;}
		public BuffCommand_RecoverHP( BuffEffectUnit _owner, int [] _param ,int _cmd)
			: base( _owner, _param, _cmd )
		{
			// The stored float holds the raw table integer, not a percentage.
			mParam1 = _param[0];
		}
		
		public override void Begin()
		{
			if( null == CharacterStatus.Instance || null == mOwner )
				return;
			
			if( false == GameLogic.Inited || false == GameLogic.IsMaintainByMine( mOwner.Owner ) )
				return;
			
			if( 0 != mParam1 )
				CharacterStatus.Instance.HealPlayer( mOwner.Owner, mOwner.Sender, mParam1 );
		}
		public override void End()
		{
		}

		public override void Exec (){ }
	}
}
