namespace Ixvirex {

/// <summary>
/// Has up to three chances to remove buffs the same sender placed on the owner. Odd parameters are
/// chances passed to Tools._Probability.IsSuccess with 100f. Even parameters are buff ids. Begin
/// fetches the owner's buff list once and runs the three slots in order.
/// </summary>
public class BuffCommand_CleanBuff : BuffCommand {
	protected float mParam1 { get; set; }
	protected string mParam2 { get; set; }
	protected float mParam3 { get; set; }
	protected string mParam4 { get; set; }
	protected float mParam5 { get; set; }
	protected string mParam6 { get; set; }

	public BuffCommand_CleanBuff( BuffEffectUnit _owner, int _param1, int _param2, int _param3, int _param4, int _param5, int _param6 ) : base( _owner ) {
		mParam1 = _param1;
		// An int's ToString is never empty, so a zero id becomes "0" and is still looked up. The
		// slot is skipped only when IsContainBuff finds no match.
		mParam2 = _param2.ToString();
		mParam3 = _param3;
		mParam4 = _param4.ToString();
		mParam5 = _param5;
		mParam6 = _param6.ToString();
	}

	public override void Begin() {
		if( mOwner == null || BuffManager.Instance == null ) {
			return;
		}
		CharacterStatus.BuffData[] buffList = BuffManager.Instance.GetPlayerBuffList( mOwner.Owner );
		if( buffList == null ) {
			return;
		}
		// Because && short-circuits, the chance is rolled only when the buff is present. A chance
		// of 0 still calls IsSuccess.
		if( !string.IsNullOrEmpty( mParam2 ) && IsContainBuff( buffList, mOwner.Sender, mParam2 ) && Tools._Probability.IsSuccess( mParam1, 100f ) ) {
			BuffManager.Instance.ClosePlayerEffect( mOwner.Owner, mOwner.Sender, mParam2 );
		}
		if( !string.IsNullOrEmpty( mParam4 ) && IsContainBuff( buffList, mOwner.Sender, mParam4 ) && Tools._Probability.IsSuccess( mParam3, 100f ) ) {
			BuffManager.Instance.ClosePlayerEffect( mOwner.Owner, mOwner.Sender, mParam4 );
		}
		if( !string.IsNullOrEmpty( mParam6 ) && IsContainBuff( buffList, mOwner.Sender, mParam6 ) && Tools._Probability.IsSuccess( mParam5, 100f ) ) {
			BuffManager.Instance.ClosePlayerEffect( mOwner.Owner, mOwner.Sender, mParam6 );
		}
	}
}
}
