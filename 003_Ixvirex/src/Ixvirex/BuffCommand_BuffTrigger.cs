namespace Ixvirex {

/// <summary>
/// Opens up to three more effects on the owner, but only if the owner already has one or two
/// required buffs from the same sender. Ids from the table become strings, and zero becomes an
/// empty string meaning "not used". Begin reads the owner's buff list from BuffManager and checks
/// the required ids in mParam1 and mParam2. It then opens whichever of mParam4 to mParam6 are set,
/// each with the duration mParam3. End and dispel are inherited.
/// </summary>
public class BuffCommand_BuffTrigger : BuffCommand {
	protected string mParam1 { get; set; }
	protected string mParam2 { get; set; }
	protected float mParam3 { get; set; }
	protected string mParam4 { get; set; }
	protected string mParam5 { get; set; }
	protected string mParam6 { get; set; }

	public BuffCommand_BuffTrigger( BuffEffectUnit _owner, int _param1, int _param2, int _param3, int _param4, int _param5, int _param6 ) : base( _owner ) {
		// An empty string makes the IsNullOrEmpty tests in Begin skip this slot, so a zero in the
		// table disables it.
		mParam1 = _param1 == 0 ? string.Empty : _param1.ToString();
		mParam2 = _param2 == 0 ? string.Empty : _param2.ToString();
		// The table time is converted by Tools.TableTimeToSecend and is shared by all three
		// effects opened in Begin.
		mParam3 = Tools.TableTimeToSecend( _param3 );
		mParam4 = _param4 == 0 ? string.Empty : _param4.ToString();
		mParam5 = _param5 == 0 ? string.Empty : _param5.ToString();
		mParam6 = _param6 == 0 ? string.Empty : _param6.ToString();
	}

	public override void Begin() {
		if( CharacterStatus.Instance == null || mOwner == null || BuffManager.Instance == null ) {
			return;
		}

		CharacterStatus.BuffData[] buffList = BuffManager.Instance.GetPlayerBuffList( mOwner.Owner );
		if( buffList == null ) {
			return;
		}

		// Both required buffs must be present when they are set. If either is missing, Begin
		// returns before any effect is opened.
		if( !string.IsNullOrEmpty( mParam1 ) && !IsContainBuff( buffList, mOwner.Sender, mParam1 ) ) {
			return;
		}
		if( !string.IsNullOrEmpty( mParam2 ) && !IsContainBuff( buffList, mOwner.Sender, mParam2 ) ) {
			return;
		}

		if( !string.IsNullOrEmpty( mParam4 ) ) {
			BuffManager.Instance.OpenPlayerEffect( mOwner.Owner, mOwner.Sender, mParam4, mParam3, null );
		}
		if( !string.IsNullOrEmpty( mParam5 ) ) {
			BuffManager.Instance.OpenPlayerEffect( mOwner.Owner, mOwner.Sender, mParam5, mParam3, null );
		}
		if( !string.IsNullOrEmpty( mParam6 ) ) {
			BuffManager.Instance.OpenPlayerEffect( mOwner.Owner, mOwner.Sender, mParam6, mParam3, null );
		}

	}
}
}
