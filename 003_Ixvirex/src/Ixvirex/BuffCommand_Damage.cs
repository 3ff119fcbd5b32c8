namespace Ixvirex {

/// <summary>
/// Adjusts the owner's damage from mParam1 and demolish from mParam2, both as percent over 100. For
/// example, 150 gives 1.5. Begin adds only the nonzero values and End subtracts the same ones.
/// mParam3 is scaled too, but no method here reads it.
/// </summary>
public class BuffCommand_Damage : BuffCommand {
	protected float mParam1 { get; set; }
	protected float mParam2 { get; set; }
	protected float mParam3 { get; set; }

	public BuffCommand_Damage( BuffEffectUnit _owner, int _param1, int _param2, int _param3 ) : base( _owner ) {
		mParam1 = _param1 / 100.0f;
		mParam2 = _param2 / 100.0f;
		mParam3 = _param3 / 100.0f;
	}

	public override void Begin() {
		if( CharacterStatus.Instance == null || mOwner == null ) {
			return;
		}
		if( mParam1 != 0 ) {
			CharacterStatus.Instance.AddDamageAdjusting( mOwner.Owner, mParam1 );
		}
		if( mParam2 != 0 ) {
			CharacterStatus.Instance.AddDemolishAdjusting( mOwner.Owner, mParam2 );
		}
	}

	public override void End() {
		if( CharacterStatus.Instance == null || mOwner == null ) {
			return;
		}
		if( mParam1 != 0 ) {
			CharacterStatus.Instance.AddDamageAdjusting( mOwner.Owner, -mParam1 );
		}
		if( mParam2 != 0 ) {
			CharacterStatus.Instance.AddDemolishAdjusting( mOwner.Owner, -mParam2 );
		}
	}

	public override void Exec() {
	}

	/// <summary>
	/// End removes the adjustments before the values are zeroed. A later End then adds nothing.
	/// </summary>
	public override bool OnDispelBuff() {
		End();
		mParam1 = mParam2 = mParam3 = 0.0f;
		return true;
	}
}
}
