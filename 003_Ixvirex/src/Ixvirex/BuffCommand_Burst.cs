namespace Ixvirex {
/// <summary>
/// Turns on a set of player statuses for the owner, one for each nonzero flag: 1 UnlimitSP, 2
/// UnlimitAmmo, 3 Stealth, 4 Radar, 5 QuickAim and 6 Invincible. Begin sets them to true and End
/// sets the same ones to false. Shooting ends stealth early. Dispelling clears the first five
/// statuses but keeps invincibility, and tells the caller so through its return value.
/// </summary>
public class BuffCommand_Burst : BuffCommand {
	protected int mParam1 { get; set; }
	protected int mParam2 { get; set; }
	protected int mParam3 { get; set; }
	protected int mParam4 { get; set; }
	protected int mParam5 { get; set; }
	protected int mParam6 { get; set; }

	public BuffCommand_Burst( BuffEffectUnit _owner, int _param1, int _param2, int _param3, int _param4, int _param5, int _param6 ) : base( _owner ) {
		mParam1 = _param1;
		mParam2 = _param2;
		mParam3 = _param3;
		mParam4 = _param4;
		mParam5 = _param5;
		mParam6 = _param6;
	}

	public override void Begin() {
		if( CharacterStatus.Instance == null || mOwner == null ) {
			return;
		}
		if( mParam1 != 0 ) {
			CharacterStatus.Instance.ApplyPlayerBuff( mOwner.Owner, BuffStatus.UnlimitSP, true );
		}
		if( mParam2 != 0 ) {
			CharacterStatus.Instance.ApplyPlayerBuff( mOwner.Owner, BuffStatus.UnlimitAmmo, true );
		}
		if( mParam3 != 0 ) {
			CharacterStatus.Instance.ApplyPlayerBuff( mOwner.Owner, BuffStatus.Stealth, true );
		}
		if( mParam4 != 0 ) {
			CharacterStatus.Instance.ApplyPlayerBuff( mOwner.Owner, BuffStatus.Radar, true );
		}
		if( mParam5 != 0 ) {
			CharacterStatus.Instance.ApplyPlayerBuff( mOwner.Owner, BuffStatus.QuickAim, true );
		}
		if( mParam6 != 0 ) {
			CharacterStatus.Instance.ApplyPlayerBuff( mOwner.Owner, BuffStatus.Invincible, true );
		}

		// When invincibility is granted, the owner's DispelFunc is also called with the owner's
		// id. This happens after all the statuses are applied.
		if( mParam6 != 0 && mOwner != null && mOwner.DispelFunc != null ) {
			mOwner.DispelFunc( mOwner.Owner );
		}
	}

	public override void End() {
		if( CharacterStatus.Instance == null || mOwner == null ) {
			return;
		}
		if( mParam1 != 0 ) {
			CharacterStatus.Instance.ApplyPlayerBuff( mOwner.Owner, BuffStatus.UnlimitSP, false );
		}
		if( mParam2 != 0 ) {
			CharacterStatus.Instance.ApplyPlayerBuff( mOwner.Owner, BuffStatus.UnlimitAmmo, false );
		}
		if( mParam3 != 0 ) {
			CharacterStatus.Instance.ApplyPlayerBuff( mOwner.Owner, BuffStatus.Stealth, false );
		}
		if( mParam4 != 0 ) {
			CharacterStatus.Instance.ApplyPlayerBuff( mOwner.Owner, BuffStatus.Radar, false );
		}
		if( mParam5 != 0 ) {
			CharacterStatus.Instance.ApplyPlayerBuff( mOwner.Owner, BuffStatus.QuickAim, false );
		}
		if( mParam6 != 0 ) {
			CharacterStatus.Instance.ApplyPlayerBuff( mOwner.Owner, BuffStatus.Invincible, false );
		}
	}

	public override void Exec() {
	}

	/// <summary>
	/// Only the first shot acts. Zeroing mParam3 turns stealth off once and makes End and
	/// OnDispelBuff skip it later.
	/// </summary>
	public override void OnRoleShoot() {
		if( mParam3 != 0 ) {
			mParam3 = 0;
			CharacterStatus.Instance.ApplyPlayerBuff( mOwner.Owner, BuffStatus.Stealth, false );
		}
	}

	public override bool OnDispelBuff() {
		if( CharacterStatus.Instance == null || mOwner == null ) {
			return true;
		}
		if( mParam1 != 0 ) {
			CharacterStatus.Instance.ApplyPlayerBuff( mOwner.Owner, BuffStatus.UnlimitSP, false );
		}
		if( mParam2 != 0 ) {
			CharacterStatus.Instance.ApplyPlayerBuff( mOwner.Owner, BuffStatus.UnlimitAmmo, false );
		}
		if( mParam3 != 0 ) {
			CharacterStatus.Instance.ApplyPlayerBuff( mOwner.Owner, BuffStatus.Stealth, false );
		}
		if( mParam4 != 0 ) {
			CharacterStatus.Instance.ApplyPlayerBuff( mOwner.Owner, BuffStatus.Radar, false );
		}
		if( mParam5 != 0 ) {
			CharacterStatus.Instance.ApplyPlayerBuff( mOwner.Owner, BuffStatus.QuickAim, false );
		}

		// Zeroing the first five flags makes a later End touch only Invincible. That is why End
		// afterwards switches invincibility off while leaving the rest alone.
		mParam1 = mParam2 = mParam3 = mParam4 = mParam5 = 0;
		// Returns false when Invincible is set, the one case here that departs from the base
		// class's true. Invincibility then stays on until End.
		return mParam6 == 0;
	}
}
}
