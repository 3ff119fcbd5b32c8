namespace Ixvirex {

/// <summary>
/// Holds a range taken from two table values and checks its guards on Begin and each Exec.
/// </summary>
public class BuffCommand_RegenerateGP : BuffCommand {
	protected int mParam1 { get; set; }
	protected int mParam2 { get; set; }

	public BuffCommand_RegenerateGP( BuffEffectUnit _owner, int _param1, int _param2 ) : base( _owner ) {
		mParam1 = _param1;
		// The upper bound is raised by one and the pair is put in order. For example, (10, 20)
		// becomes 10 and 21, while (30, 5) becomes 6, then swaps to 6 and 30.
		mParam2 = _param2 + 1;
		if( mParam2 < mParam1 ) {
			int tmp = mParam2;
			mParam2 = mParam1;
			mParam1 = tmp;
		}
	}

	public override void Begin() {
		Exec();
	}

	public override void End() {
	}

	public override void Exec() {
		if( CharacterStatus.Instance == null || mOwner == null ) {
			return;
		}
		if( !GameLogic.Inited || !GameLogic.IsMaintainByMine( mOwner.Owner ) ) {
			return;
		}
	}

	public override bool OnDispelBuff() {
		// Resets to 0 and 1, the same pair the constructor builds from (0, 0).
		mParam1 = 0;
		mParam2 = 1;
		return true;
	}
}
}
