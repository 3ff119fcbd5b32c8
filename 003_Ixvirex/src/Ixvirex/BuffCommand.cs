namespace Ixvirex {

/// <summary>
/// Base class for buff effects, built with the BuffEffectUnit that owns them. Its Begin, End, Exec
/// and OnRoleShoot hooks do nothing, and OnDispelBuff returns true unless a subclass overrides it.
/// Subclasses use IsContainBuff to test the owner's current buff list.
/// </summary>
public class BuffCommand {
	protected BuffEffectUnit mOwner { get; set; }

	public BuffCommand( BuffEffectUnit _owner ) {
		mOwner = _owner;
	}

	public virtual void Begin() {
	}

	public virtual void End() {
	}

	public virtual void Exec() {
	}

	public virtual void OnRoleShoot() {
	}

	public virtual bool OnDispelBuff() {
		return true;
	}

	/// <summary>
	/// True only when one entry has both the buff id and this sender. A null or empty list gives
	/// false. Senders are compared as their decimal strings, so 7 matches 7.
	/// </summary>
	protected bool IsContainBuff( CharacterStatus.BuffData[] _buffs, int senderID, string _buffID ) {
		if( _buffs == null ) 	return false;

		bool isContain = false;
		for( int i = 0; i < _buffs.Length; i++ ) {
			if( string.Equals( _buffs[ i ].BuffID, _buffID ) ) {
				if( string.Equals( _buffs[ i ].SenderID.ToString(), senderID.ToString() ) ) {
					isContain = true;
					break;
				}
			}
		}
		return isContain;
	}
}
}
