namespace Ixvirex {

/// <summary>
/// Adds a defence adjustment of mParam1 percent over 100 on Begin and removes it on End; a zero
/// value does nothing in either. Dispel removes it and zeroes the value, so a later End does
/// nothing.
/// </summary>
public class BuffCommand_Defence : BuffCommand {
	protected float mParam1 { get; set; }

	public BuffCommand_Defence( BuffEffectUnit _owner, int _param1 ) : base( _owner ) {
		mParam1 = _param1 / 100.0f;
	}

	public override void Begin() {
		if( CharacterStatus.Instance == null || mOwner == null ) {
			return;
		}
		if( mParam1 != 0 ) {
			CharacterStatus.Instance.AddDefenceAdjusting( mOwner.Owner, mParam1 );
		}
	}

	public override void End() {
		if( CharacterStatus.Instance == null || mOwner == null ) {
			return;
		}
		if( mParam1 != 0 ) {
			CharacterStatus.Instance.AddDefenceAdjusting( mOwner.Owner, -mParam1 );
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
