namespace Ixvirex {

/// <summary>
/// Blocks auto-aim for the owner while mParam1 is nonzero, switching ProhibitAutoAim on in Begin
/// and off in End. Dispel runs End and zeroes the flag, so a later End does nothing.
/// </summary>
public class BuffCommand_Prohibit_Extend : BuffCommand {
	protected int mParam1 { get; set; }

	public BuffCommand_Prohibit_Extend( BuffEffectUnit _owner, int _param1 ) : base( _owner ) {
		mParam1 = _param1;
	}

	public override void Begin() {
		if( CharacterStatus.Instance == null || mOwner == null ) {
			return;
		}
		if( mParam1 != 0 ) {
			CharacterStatus.Instance.ApplyPlayerBuff( mOwner.Owner, BuffStatus.ProhibitAutoAim, true );
		}
	}

	public override void End() {
		if( CharacterStatus.Instance == null || mOwner == null ) {
			return;
		}
		if( mParam1 != 0 ) {
			CharacterStatus.Instance.ApplyPlayerBuff( mOwner.Owner, BuffStatus.ProhibitAutoAim, false );
		}
	}

	public override void Exec() {
	}

	public override bool OnDispelBuff() {
		End();
		mParam1 = 0;
		return true;
	}
}
}
