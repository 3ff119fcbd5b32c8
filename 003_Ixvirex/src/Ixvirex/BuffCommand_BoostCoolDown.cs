namespace Ixvirex {

/// <summary>
/// Raises the owner's cool-down adjustment while the buff is active. The table value is a percent,
/// so 25 becomes 0.25. Begin adds it and End adds its negative, so a matched pair cancels out.
/// Dispel is left to the base class.
/// </summary>
public class BuffCommand_BoostCoolDown : BuffCommand {
	protected float mParam1 { get; set; }
	public BuffCommand_BoostCoolDown( BuffEffectUnit _owner, int _param1 ) : base( _owner ) {
		mParam1 = _param1 / 100.0f;
	}

	public override void Begin() {
		if( CharacterStatus.Instance == null || mOwner == null ) {
			return;
		}
		CharacterStatus.Instance.AddCoolDownAdjusting( mOwner.Owner, mParam1 );
	}

	public override void End() {
		if( CharacterStatus.Instance == null || mOwner == null ) {
			return;
		}
		CharacterStatus.Instance.AddCoolDownAdjusting( mOwner.Owner, -mParam1 );
	}
}
}
