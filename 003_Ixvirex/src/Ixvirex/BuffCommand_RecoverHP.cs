namespace Ixvirex {

/// <summary>
/// Heals the owner once, in Begin, by sending negative damage through SetPlayerDamage. A value of
/// 50 becomes -50. The table value is used as is, not divided by 100.
/// </summary>
public class BuffCommand_RecoverHP : BuffCommand {
	protected float mParam1 { get; set; }

	public BuffCommand_RecoverHP( BuffEffectUnit _owner, int _param1 ) : base( _owner ) {
		mParam1 = _param1;
	}

	public override void Begin() {
		if( CharacterStatus.Instance == null || mOwner == null ) {
			return;
		}
		// Skipped until GameLogic is initialised, and skipped when this side does not maintain the
		// owner.
		if( !GameLogic.Inited || !GameLogic.IsMaintainByMine( mOwner.Owner ) ) {
			return;
		}
		if( mParam1 != 0.0f ) {
			CharacterStatus.Instance.SetPlayerDamage( mOwner.Owner, mOwner.Sender, -mParam1, string.Empty, emHitType.Normal );
		}
	}

	public override void End() {
	}

	public override void Exec() {
	}
}
}
