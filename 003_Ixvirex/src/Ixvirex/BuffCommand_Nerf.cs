namespace Ixvirex {
/// <summary>
/// Applies Blind when mParam1 is nonzero and Confuse when mParam2 is nonzero. Begin switches them
/// on and End switches them off.
/// </summary>
public class BuffCommand_Nerf : BuffCommand
{
	protected int mParam1 { get; set; }
	protected int mParam2 { get; set; }

	public BuffCommand_Nerf( BuffEffectUnit _owner, int _param1, int _param2 ) : base( _owner ) {
		mParam1 = _param1;
		mParam2 = _param2;
	}

	public override void Begin() {
		if( CharacterStatus.Instance == null || mOwner == null ) {
			return;
		}
		if( mParam1 != 0 ) {
			CharacterStatus.Instance.ApplyPlayerBuff( mOwner.Owner, BuffStatus.Blind, true );
		}
		if( mParam2 != 0 ) {
			CharacterStatus.Instance.ApplyPlayerBuff( mOwner.Owner, BuffStatus.Confuse, true );
		}
	}

	public override void End() {
		if( CharacterStatus.Instance == null || mOwner == null ) {
			return;
		}
		if( mParam1 != 0 ) {
			CharacterStatus.Instance.ApplyPlayerBuff( mOwner.Owner, BuffStatus.Blind, false );
		}
		if( mParam2 != 0 ) {
			CharacterStatus.Instance.ApplyPlayerBuff( mOwner.Owner, BuffStatus.Confuse, false );
		}
	}

	public override void Exec() {
	}

	/// <summary>
	/// Calling End before zeroing the flags clears both statuses. Any End called later finds
	/// nothing set and does nothing.
	/// </summary>
	public override bool OnDispelBuff() {
		End();
		mParam1 = mParam2 = 0;
		return true;
	}
}
}
