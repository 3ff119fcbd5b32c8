/*
 * Holds a current and a maximum energy amount, each stored through a FloatCode wrapper. Setters
 * report whether the stored value changed. The current value is clamped into [0, max] whenever it
 * is set.
 */
using UnityEngine;
using System;

namespace Ixvirex
{
    public class CombatEnergy
    {
        FloatCode mCurValue = new FloatCode(0.0f);
        FloatCode mMaxValue = new FloatCode(0.0f);

        #region Function : Get Set Property

        float CurrentValue
        {
            get => mCurValue.Value;
            set => mCurValue.Value = value;
        }

        float MaxValue
        {
            get => mMaxValue.Value;
            set => mMaxValue.Value = value;
        }

        /// <summary>
        /// Fraction of the maximum that is filled. For example, 30 of 120 gives 0.25. A maximum of
        /// zero or less yields 0 rather than dividing.
        /// </summary>
        public float normalized => MaxValue <= 0 ? 0.0f : CurrentValue / MaxValue;

        #endregion

        /// <summary>
        /// Both values start equal, so a new instance is full.
        /// </summary>
        public CombatEnergy(float _initial) : base()
        { CurrentValue = MaxValue = _initial; }

        public void Clone(CombatEnergy _src)
        {
            CurrentValue = _src.CurrentValue;
            MaxValue = _src.MaxValue;
        }

        public float GetCurrentValue() => CurrentValue;

        /// <summary>
        /// The value is clamped against the maximum before the comparison. With max 100, setting
        /// 130 stores 100 and returns true only if the old value was below 100.
        /// </summary>
        public bool SetCurrentValue(float _value)
        {
            var oldValue = CurrentValue;
            CurrentValue = _value;
            CurrentValue = Mathf.Clamp(CurrentValue, 0, MaxValue);
            if (oldValue != CurrentValue) return true;
            return false;
        }

        public float GetMaxValue() => MaxValue;

        /// <summary>
        /// The current value is not re-clamped here. The callback receives old minus new, so
        /// lowering the max from 100 to 80 passes 20, and raising it passes a negative number.
        /// Neither the callback nor true occurs when the value is unchanged.
        /// </summary>
        public bool SetMaxValue(float _value, Action<float> _callback = null)
        {
            var oldValue = MaxValue;

            MaxValue = _value;
            if (oldValue != MaxValue)
            {
                _callback?.Invoke(oldValue - MaxValue);
                return true;
            }
            return false;
        }
    }
}
