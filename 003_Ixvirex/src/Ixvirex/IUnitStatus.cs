/*
 * Declares the status surface of a game unit: id, team, liveness, type and transforms, and
 * operations for heal, damage, force, seek and pull. Buff flags are read as bytes but set or added
 * as ints, and status parameters are read, set or added per ParamType.
 */
using UnityEngine;

namespace Ixvirex{
    public interface IUnitStatus
    {
        int Rid { get; }
        int Team { get; }
        bool IsAlive { get; }
        emUnitType UnitType { get; }
		GameObject UnitObject{get;}
		Transform UnitHead{get;}
		Transform UnitBody{get;}
		void SetAliveState( CharacterStatus.PlayerStatus.AliveState _aliveState );
	    void HealUnit(float _healAmount);
	    /// <summary>
	    /// Omitting the last two arguments gives a Normal hit with directDamage false.
	    /// </summary>
	    void DamageUnit(int _murdererID , float _damageAmount,emHitType _hitType = emHitType.Normal , bool directDamage = false );
		void AddForce(Vector3 _direction, float _magnitude, bool _useOriginalDirection , RepulseType _repulseType = RepulseType.NormalRepulse );
	    void SeekTransform(int _targetID,bool _active);
	    void PullToDestination( Vector3 _destination , float _pullDuraiton ); 
		// buff status
		bool HasBuff(BuffStatus _buffState);
		byte GetBuffStatusFlag(BuffStatus _buffState);
		void SetBuffStatusFlag(BuffStatus _buffState, int _value);
		void AddBuffStatusFlag(BuffStatus _buffState, int _value);


		// status param
		float GetStatusParam(CharacterStatus.ParamType _buffState);
		void SetStatusParam(CharacterStatus.ParamType _buffState, float _value);
		void AddStatusParam(CharacterStatus.ParamType _buffState, float _value);
    }
}
