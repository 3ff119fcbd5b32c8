namespace Ixvirex {

/// <summary>
/// Adds a firing-rate adjustment of the table percent over 100, for example 20 becomes 0.2. Begin
/// adds it and End subtracts it, with no zero check. Dispel is inherited from the base class.
/// </summary>
public class BuffCommand_FiringRate : BuffCommand {
	protected float mParam1 { get; set; }

	public BuffCommand_FiringRate( BuffEffectUnit _owner, int _param1 ) : base( _owner ) {
		mParam1 = _param1 / 100.0f;
	}

	public override void Begin() {
		if( CharacterStatus.Instance == null || mOwner == null ) {
			return;
		}
		CharacterStatus.Instance.AddFiringRateAdjusting( mOwner.Owner, mParam1 );
	}

	public override void End() {
		if( CharacterStatus.Instance == null || mOwner == null ) {
			return;
		}
		CharacterStatus.Instance.AddFiringRateAdjusting( mOwner.Owner, -mParam1 );
	}
}
}
