namespace Ixvirex {

/// <summary>
/// Grants Penetrating when mParam1 is nonzero and Invincible when mParam2 is nonzero. Begin
/// switches these on and End switches them off.
/// </summary>
public class BuffCommand_Burst_Extend : BuffCommand {
	protected int mParam1 { get; set; }
	protected int mParam2 { get; set; }

	public BuffCommand_Burst_Extend( BuffEffectUnit _owner, int _param1, int _param2 ) : base( _owner ) {
		mParam1 = _param1;
		mParam2 = _param2;
	}

	public override void Begin() {
		if( CharacterStatus.Instance == null || mOwner == null ) {
			return;
		}
		if( mParam1 != 0 ) {
			CharacterStatus.Instance.ApplyPlayerBuff( mOwner.Owner, BuffStatus.Penetrating, true );
		}
		if( mParam2 != 0 ) {
			CharacterStatus.Instance.ApplyPlayerBuff( mOwner.Owner, BuffStatus.Invincible, true );
		}
	}

	public override void End() {
		if( CharacterStatus.Instance == null || mOwner == null ) {
			return;
		}
		if( mParam1 != 0 ) {
			CharacterStatus.Instance.ApplyPlayerBuff( mOwner.Owner, BuffStatus.Penetrating, false );
		}
		if( mParam2 != 0 ) {
			CharacterStatus.Instance.ApplyPlayerBuff( mOwner.Owner, BuffStatus.Invincible, false );
		}
	}

	public override void Exec() {
	}

	/// <summary>
	/// End runs first, while the flags are still set, so both statuses are removed. The flags are
	/// then zeroed, so a later End call does nothing. Dispel is always allowed.
	/// </summary>
	public override bool OnDispelBuff() {
		End();
		mParam1 = 0;
		mParam2 = 0;
		return true;
	}
}
}
