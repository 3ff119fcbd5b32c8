/*
 * Adds a defence adjustment to the owning player in Begin and subtracts the same amount in End, so
 * the pair nets out. The first parameter is read as a percent, so 20 becomes 0.2. A zero value
 * skips both calls.
 */
namespace Ixvirex.Buff
{
	public class BuffCommand_Defence : BuffCommand
	{
		protected float mParam1 { get; set;}
		public BuffCommand_Defence( BuffEffectUnit _owner, int [] _param,int _cmd ): base( _owner, _param, _cmd )
		{
			// Float division keeps fractions: 5 becomes 0.05, not 0.
			mParam1 = _param[0] / 100f ;
		}
		
		public override void Begin()
		{
			if( null == CharacterStatus.Instance || null == mOwner )
				return;
			
			if( 0 != mParam1 )
				CharacterStatus.Instance.AddDefenceAdjusting( mOwner.Owner, mParam1 );
		}
		
		public override void End()
		{
			if( null == CharacterStatus.Instance || null == mOwner )
				return;
			
			if( 0 != mParam1 )
				CharacterStatus.Instance.AddDefenceAdjusting( mOwner.Owner, - mParam1 );
		}
		
		public override void Exec (){ }
	}
}
