namespace Ixvirex {

/// <summary>
/// Adjusts the owner's speed by the table percent over 100; 30 gives 0.3. Begin adds it and End
/// subtracts it, skipping zero. Dispel calls End, then zeroes the value so a later End does
/// nothing.
/// </summary>
public class BuffCommand_Gear : BuffCommand {
	protected float mParam1 { get; set; }

	public BuffCommand_Gear( BuffEffectUnit _owner, int _param1 ) : base( _owner ) {
		mParam1 = _param1 / 100.0f;
	}

	public override void Begin() {
		if( CharacterStatus.Instance == null || mOwner == null ) {
			return;
		}
		if( mParam1 != 0 ) {
			CharacterStatus.Instance.AddSpeedAdjusting( mOwner.Owner, mParam1 );
		}
	}

	public override void End() {
		if( CharacterStatus.Instance == null || mOwner == null ) {
			return;
		}
		if( mParam1 != 0 ) {
			CharacterStatus.Instance.AddSpeedAdjusting( mOwner.Owner, -mParam1 );
		}
	}

	public override void Exec() {
	}

	public override bool OnDispelBuff() {
		End();
		mParam1 = 0.0f;
		return true;
	}
}
}
