/*
 * Sets Blind and Confuse on the owning player for the buff's life, controlled by the first two
 * parameters as on/off switches. End clears the same flags Begin set. The parameter array needs at
 * least two entries.
 */
namespace Ixvirex.Buff
{
	public class BuffCommand_Nerf : BuffCommand
	{
		protected int mParam1 { get; set;}
		protected int mParam2 { get; set;}
		public BuffCommand_Nerf( BuffEffectUnit _owner, int [] _param ,int _cmd): base( _owner, _param, _cmd )
		{
			mParam1 = _param[0];
			mParam2 = _param[1];
		}
		
		public override void Begin()
		{
			// Uses the IsExists check, while other commands test Instance against null.
			if( false == CharacterStatus.IsExists || null == mOwner )
				return;
			
			if( 0 != mParam1 )
				CharacterStatus.Instance.ApplyPlayerBuff( mOwner.Owner, BuffStatus.Blind, true ); 
			
			if( 0 != mParam2 )
				CharacterStatus.Instance.ApplyPlayerBuff( mOwner.Owner, BuffStatus.Confuse, true ); 
		}
		
		public override void End()
		{
			if( false == CharacterStatus.IsExists || null == mOwner )
				return;
			
			if( 0 != mParam1 )
				CharacterStatus.Instance.ApplyPlayerBuff( mOwner.Owner, BuffStatus.Blind, false ); 
			
			if( 0 != mParam2 )
				CharacterStatus.Instance.ApplyPlayerBuff( mOwner.Owner, BuffStatus.Confuse, false ); 
		}
	}
}
