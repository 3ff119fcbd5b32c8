/*
 * Adds a firing-rate adjustment to the owning player in Begin and takes the same amount back in
 * End. The first parameter is read as a percent, so 15 becomes 0.15. Unlike defence and speed, a
 * zero value is still passed through.
 */
namespace Ixvirex.Buff
{
	public class BuffCommand_FiringRate : BuffCommand
	{
		protected float mParam1 { get; set;}
		public BuffCommand_FiringRate( BuffEffectUnit _owner, int [] _param,int _cmd ): base( _owner, _param, _cmd )
		{
			mParam1 = _param[0] / 100f ;
		}
		
		public override void Begin()
		{
            if( null == CharacterStatus.Instance || null == mOwner )
                return;

            CharacterStatus.Instance.AddFiringRateAdjusting( mOwner.Owner, mParam1 );
		}
		
		public override void End()
		{
			if( null == CharacterStatus.Instance || null == mOwner )
				return;

			// Passing the negation undoes exactly what Begin added, as long as Begin ran.
			CharacterStatus.Instance.AddFiringRateAdjusting( mOwner.Owner, - mParam1 );
		}
	}
}
