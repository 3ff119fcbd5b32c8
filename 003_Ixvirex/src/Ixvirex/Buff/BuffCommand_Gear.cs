/*
 * Adds a speed adjustment to the owning player in Begin and removes it in End. The first parameter
 * is read as a percent, so -30 becomes -0.3. A zero value skips both calls, so no adjustment is
 * ever made.
 */
namespace Ixvirex.Buff
{
	public class BuffCommand_Gear : BuffCommand
	{
		protected float mParam1 { get; set;}
		public BuffCommand_Gear( BuffEffectUnit _owner, int [] _param,int _cmd ): base( _owner, _param, _cmd )
		{
			mParam1 = _param[0] / 100f ;
		}
		
		public override void Begin()
		{
			if( null == CharacterStatus.Instance || null == mOwner )
				return;
			
			if( 0 != mParam1 )
				CharacterStatus.Instance.AddSpeedAdjusting( mOwner.Owner, mParam1 );
		}
		
		public override void End()
		{
			if( null == CharacterStatus.Instance || null == mOwner )
				return;
			
			if( 0 != mParam1 )
				CharacterStatus.Instance.AddSpeedAdjusting( mOwner.Owner, - mParam1 );
		}
	}
}
