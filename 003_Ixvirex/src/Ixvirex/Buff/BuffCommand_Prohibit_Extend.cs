/*
 * Sets the ProhibitAutoAim flag on the owning player in Begin and clears it in End when the first
 * parameter is nonzero. A zero value leaves the flag untouched both times.
 */
namespace Ixvirex.Buff
{
	public class BuffCommand_Prohibit_Extend : BuffCommand
	{
		protected int mParam1 { get; set;}
		public BuffCommand_Prohibit_Extend( BuffEffectUnit _owner, int [] _param,int _cmd ): base( _owner, _param, _cmd )
		{
			mParam1 = _param[0];
		}
		
		public override void Begin()
		{
			if( null == CharacterStatus.Instance || null == mOwner )
				return;
			
			// Guarded by the same switch in End, so the set and clear stay paired.
			if( 0 != mParam1 )
				CharacterStatus.Instance.ApplyPlayerBuff( mOwner.Owner, BuffStatus.ProhibitAutoAim, true ); 
		}
		
		public override void End()
		{
			if( null == CharacterStatus.Instance || null == mOwner )
				return;
			
			if( 0 != mParam1 )
				CharacterStatus.Instance.ApplyPlayerBuff( mOwner.Owner, BuffStatus.ProhibitAutoAim, false ); 
		}
	}
}
