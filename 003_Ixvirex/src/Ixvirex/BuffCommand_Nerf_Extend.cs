namespace Ixvirex {

/// <summary>
/// Bewitches the owner and forces it to seek the sender. Begin turns on Bewitch and the seek, and
/// End turns both off. Each Exec checks the sender: if it has changed, the seek is pointed at the
/// new sender. If the sender has died, the owner's Duration is set to 0.
/// </summary>
public class BuffCommand_Nerf_Extend : BuffCommand {
	protected int mParam1 { get; set; }
	/// <summary>
	/// Holds the sender last passed to ForcePlayerSeekTransform. Exec compares it with
	/// mOwner.Sender each tick to spot a change.
	/// </summary>
	protected int mSavedSender;

	public BuffCommand_Nerf_Extend( BuffEffectUnit _owner, int _param1 ) : base( _owner ) {
		mParam1 = _param1;
		mSavedSender = _owner.Sender;
	}

	public override void Begin() {
		if( CharacterStatus.Instance == null || mOwner == null ) {
			return;
		}
		if( mParam1 != 0 ) {
			CharacterStatus.Instance.ApplyPlayerBuff( mOwner.Owner, BuffStatus.Bewitch, true );
			CharacterStatus.Instance.ForcePlayerSeekTransform( mOwner.Sender, mOwner.Owner, true );
		}
	}

	public override void End() {
		if( CharacterStatus.Instance == null || mOwner == null ) {
			return;
		}
		if( mParam1 != 0 ) {
			CharacterStatus.Instance.ApplyPlayerBuff( mOwner.Owner, BuffStatus.Bewitch, false );
			CharacterStatus.Instance.ForcePlayerSeekTransform( mOwner.Sender, mOwner.Owner, false );
		}
	}

	public override void Exec() {
		if( CharacterStatus.Instance == null || mOwner == null ) {
			return;
		}
		if( mParam1 != 0 ) {
			if( mOwner.Sender != mSavedSender ) {
				CharacterStatus.Instance.ForcePlayerSeekTransform( mOwner.Sender, mOwner.Owner, true );
				mSavedSender = mOwner.Sender;
			}
			if( !CharacterStatus.Instance.IsPlayerAlive( mOwner.Sender ) ) {
				// Setting Duration to 0 is how this buff cuts its own time short once its sender
				// is dead.
				mOwner.Duration = 0.0f;
			}
		}
	}

	public override bool OnDispelBuff() {
		End();
		mParam1 = 0;
		return true;
	}
}
}
