/*
 * Hands out one cached BaseAbility instance per AbilityType, created on first request and kept in
 * a lazily built static dictionary. Every GetAbility call runs Initial on that instance with the
 * given role input. Callers asking for the same type therefore share one object and reset it. The
 * gun and melee overloads map every value to Base.
 */
using System.Collections.Generic;
using Ixvirex.Role;
using UnityEngine;

namespace Ixvirex
{
    public class AbilityFactory
    {
        public enum AbilityType
        {
            Base,
            ForwardOnly,
            FreezeMovement,
            RotateLeftOnly,
            RotateRightOnly,
        }

        /// <summary>
        /// Static and never cleared, so each instance lives for the rest of the process once
        /// created.
        /// </summary>
        private static Dictionary<AbilityType, BaseAbility> mTable = null;
        protected static Dictionary<AbilityType, BaseAbility> Table
        {
            get
            {
                if (mTable == null)
                {
                    mTable = new Dictionary<AbilityType, BaseAbility>();
                }
                return mTable;
            }
        }

        public static BaseAbility GetAbility(AbilityType _type, IRoleInput _roleInput)
        {
            BaseAbility _instance;
            if (!Table.TryGetValue(_type, out _instance))
            {
                _instance = CreateAbility(_type);
                Table.Add(_type, _instance);
            }

            // Runs on cache hits too. An instance handed out earlier therefore loses its previous
            // role input and touch state.
            _instance.Initial(_roleInput);
            return _instance;
        }

        /// <summary>
        /// The switch has only a default branch, so every GunType resolves to the Base ability.
        /// </summary>
        public static BaseAbility GetAbility(GunType _type, IRoleInput _roleInput)
        {
            AbilityType _abilityType = AbilityType.Base;
            switch (_type)
            {
                default: _abilityType = AbilityType.Base; break;
            }

            return GetAbility(_abilityType, _roleInput);
        }

        public static BaseAbility GetAbility(MeleeType _type, IRoleInput _roleInput)
        {
            AbilityType _abilityType = AbilityType.Base;
            switch (_type)
            {
                default: _abilityType = AbilityType.Base; break;
            }

            return GetAbility(_abilityType, _roleInput);
        }

        #region private
        /// <summary>
        /// Any type not listed here, including Base, falls through to a plain BaseAbility.
        /// </summary>
        protected static BaseAbility CreateAbility(AbilityType _type)
        {
            switch (_type)
            {
                case AbilityType.ForwardOnly:
                    return new ForwardOnlyAbility();
                case AbilityType.FreezeMovement:
                    return new FreezeMovementAbility();
                case AbilityType.RotateLeftOnly:
                    return new RotateLeftOnlyAbility();
                case AbilityType.RotateRightOnly:
                    return new RotateRightOnlyAbility();
                default:
                    return new BaseAbility();
            }
        }
        #endregion
    }
}
