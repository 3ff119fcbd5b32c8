namespace Ixvirex {
/// <summary>
/// Blocks the owner's actions while the buff is active. mParam1 blocks shooting, skills, items and
/// dodging together. mParam2 to mParam5 each block one of those four, and mParam6 blocks movement.
/// Flags can overlap: with mParam1 and mParam2 both set, ProhibitShoot is applied twice. End
/// mirrors Begin call for call, so every true set in Begin has a matching false in End.
/// </summary>
public class BuffCommand_Prohibit : BuffCommand {
    protected int mParam1 { get; set; }
    protected int mParam2 { get; set; }
    protected int mParam3 { get; set; }
    protected int mParam4 { get; set; }
    protected int mParam5 { get; set; }
    protected int mParam6 { get; set; }

    public BuffCommand_Prohibit( BuffEffectUnit _owner, int _param1, int _param2, int _param3, int _param4, int _param5, int _param6 ) : base( _owner ) {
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
        // The bundle flag covers the same four statuses as mParam2 to mParam5. It does not cover
        // ProhibitMove, which only mParam6 controls.
        if( mParam1 != 0 ) {
            CharacterStatus.Instance.ApplyPlayerBuff( mOwner.Owner, BuffStatus.ProhibitShoot, true );
            CharacterStatus.Instance.ApplyPlayerBuff( mOwner.Owner, BuffStatus.ProhibitSkill, true );
            CharacterStatus.Instance.ApplyPlayerBuff( mOwner.Owner, BuffStatus.ProhibitItem, true );
            CharacterStatus.Instance.ApplyPlayerBuff( mOwner.Owner, BuffStatus.ProhibitDodge, true );
        }
        if( mParam2 != 0 ) {
            CharacterStatus.Instance.ApplyPlayerBuff( mOwner.Owner, BuffStatus.ProhibitShoot, true );
        }
        if( mParam3 != 0 ) {
            CharacterStatus.Instance.ApplyPlayerBuff( mOwner.Owner, BuffStatus.ProhibitSkill, true );
        }
        if( mParam4 != 0 ) {
            CharacterStatus.Instance.ApplyPlayerBuff( mOwner.Owner, BuffStatus.ProhibitItem, true );
        }
        if( mParam5 != 0 ) {
            CharacterStatus.Instance.ApplyPlayerBuff( mOwner.Owner, BuffStatus.ProhibitDodge, true );
        }
        if( mParam6 != 0 ) {
            CharacterStatus.Instance.ApplyPlayerBuff( mOwner.Owner, BuffStatus.ProhibitMove, true );
        }
    }

    public override void End() {
        if( CharacterStatus.Instance == null || mOwner == null ) {
            return;
        }
        if( mParam1 != 0 ) {
            CharacterStatus.Instance.ApplyPlayerBuff( mOwner.Owner, BuffStatus.ProhibitShoot, false );
            CharacterStatus.Instance.ApplyPlayerBuff( mOwner.Owner, BuffStatus.ProhibitSkill, false );
            CharacterStatus.Instance.ApplyPlayerBuff( mOwner.Owner, BuffStatus.ProhibitItem, false );
            CharacterStatus.Instance.ApplyPlayerBuff( mOwner.Owner, BuffStatus.ProhibitDodge, false );
        }
        if( mParam2 != 0 ) {
            CharacterStatus.Instance.ApplyPlayerBuff( mOwner.Owner, BuffStatus.ProhibitShoot, false );
        }
        if( mParam3 != 0 ) {
            CharacterStatus.Instance.ApplyPlayerBuff( mOwner.Owner, BuffStatus.ProhibitSkill, false );
        }
        if( mParam4 != 0 ) {
            CharacterStatus.Instance.ApplyPlayerBuff( mOwner.Owner, BuffStatus.ProhibitItem, false );
        }
        if( mParam5 != 0 ) {
            CharacterStatus.Instance.ApplyPlayerBuff( mOwner.Owner, BuffStatus.ProhibitDodge, false );
        }
        if( mParam6 != 0 ) {
            CharacterStatus.Instance.ApplyPlayerBuff( mOwner.Owner, BuffStatus.ProhibitMove, false );
        }
    }

    public override void Exec() {
    }

    /// <summary>
    /// End clears every status that Begin set. Zeroing all six flags then makes any later End do
    /// nothing.
    /// </summary>
    public override bool OnDispelBuff() {
        End();
        mParam1 = mParam2 = mParam3 = mParam4 = mParam5 = mParam6 = 0;
        return true;
    }
}
}
