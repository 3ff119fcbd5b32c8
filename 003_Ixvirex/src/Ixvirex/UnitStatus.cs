/*
 * Gives IUnitStatus a base implementation for subclasses to override. It holds identity, team,
 * alive flag, unit type and object or transform references, all behind protected setters. Almost
 * every behavioural member here is a virtual stub. Each stub only hands a NotImplementedException,
 * named with the unit type and the method, to DebugHelper.LogException and then returns a default
 * value. A subclass therefore gets a logged report, not a crash from this class, for each
 * operation it forgets to override.
 */
using UnityEngine;
using System.Reflection;

namespace Ixvirex
{
    public class UnitStatus : IUnitStatus
    {
        protected CharacterStatus.PlayerStatus.AliveState mAliveState;

        /// <summary>
        /// UnitType returns this field, so subclasses set it to identify themselves. It also
        /// appears in every stub's error message.
        /// </summary>
        protected emUnitType mUnitType = emUnitType.Unknown;

        #region Proeprty

        public CharacterStatus.BuffTable Buff { get; protected set; }

        public virtual int Rid { get; protected set; }
        public virtual int Team { get; protected set; }

        /// <summary>
        /// Defaults to false until a subclass sets it.
        /// </summary>
        public virtual bool IsAlive { get; protected set; } = false;

        public virtual emUnitType UnitType => mUnitType;

        public virtual GameObject UnitObject { get; protected set; } = null;
        public virtual Transform UnitHead { get; protected set; } = null;
        public virtual Transform UnitBody { get; protected set; } = null;

        #endregion

        /// <summary>
        /// Team is assigned only when it differs from the current value.
        /// </summary>
        public virtual void SetTeam(int _team)
        {
            if (Team != _team)
            {
                Team = _team;
            }
        }

        /// <summary>
        /// The exception is constructed and passed along, not thrown here, so callers continue and
        /// receive the stub's default result.
        /// </summary>
        void PrintNowImplementError(string _methodName)
        {
            var msg = string.Format("UnitStatus type [{0}], 尚未實作 [{1}]", mUnitType.ToString(), _methodName);
            DebugHelper.LogException(new System.NotImplementedException(msg));
        }

        #region LifeStatus

        public virtual void SetAliveState(CharacterStatus.PlayerStatus.AliveState _alive)
        {
            // GetCurrentMethod resolves to this stub itself, so the message reports the name of
            // the method that was not overridden.
            PrintNowImplementError(MethodBase.GetCurrentMethod().Name);
        }

        #endregion

        public virtual void HealUnit(float _healAmount)
        {
            PrintNowImplementError(MethodBase.GetCurrentMethod().Name);
        }

        public virtual void DamageUnit(int _murdererID, float _damageAmount, emHitType _hitType = emHitType.Normal, bool directDamage = false)
        {
            PrintNowImplementError(MethodBase.GetCurrentMethod().Name);
        }

        public virtual void AddForce(Vector3 _direction, float _magnitude, bool _useOriginalDirection, RepulseType _repulseType = RepulseType.NormalRepulse)
        {
            PrintNowImplementError(MethodBase.GetCurrentMethod().Name);
        }

        public virtual void SeekTransform(int _targetID, bool _active)
        {
            PrintNowImplementError(MethodBase.GetCurrentMethod().Name);
        }

        public virtual void PullToDestination(Vector3 _destination, float _pullDuraiton)
        {
            PrintNowImplementError(MethodBase.GetCurrentMethod().Name);
        }

        #region Buff

        /// <summary>
        /// Returns false, so an unimplemented unit reports having no buff.
        /// </summary>
        public virtual bool HasBuff(BuffStatus _buffState)
        {
            PrintNowImplementError(MethodBase.GetCurrentMethod().Name);
            return false;
        }

        /// <summary>
        /// Returns 0 as the flag value when not overridden.
        /// </summary>
        public virtual byte GetBuffStatusFlag(BuffStatus _buffState)
        {
            PrintNowImplementError(MethodBase.GetCurrentMethod().Name);
            return 0;
        }

        public virtual void SetBuffStatusFlag(BuffStatus _buffState, int _value)
        {
            PrintNowImplementError(MethodBase.GetCurrentMethod().Name);
        }

        public virtual void AddBuffStatusFlag(BuffStatus _buffState, int _value)
        {
            PrintNowImplementError(MethodBase.GetCurrentMethod().Name);
        }

        #endregion

        #region Status

        /// <summary>
        /// Returns 0 for any parameter when not overridden.
        /// </summary>
        public virtual float GetStatusParam(CharacterStatus.ParamType _buffState)
        {
            PrintNowImplementError(MethodBase.GetCurrentMethod().Name);
            return 0.0f;
        }

        public virtual void SetStatusParam(CharacterStatus.ParamType _buffState, float _value)
        {
            PrintNowImplementError(MethodBase.GetCurrentMethod().Name);
        }

        public virtual void AddStatusParam(CharacterStatus.ParamType _buffState, float _value)
        {
            PrintNowImplementError(MethodBase.GetCurrentMethod().Name);
        }

        #endregion
    }
}
