// Stand-in for DOTween (DG.Tweening): a tweener moves one value of its target from a start value
// (read when it first runs, unless given) to an end value.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public abstract class Tweener : Tween
    {
        internal abstract void SetStartValue(object value);
        internal abstract void MakeFrom();
    }

    internal sealed class TweenerCore<T> : Tweener
    {
        private readonly Func<T> getter;
        private readonly Action<T> setter;
        private readonly Func<T, T, float, T> lerp;
        private T startValue, endValue;
        private bool startSet;

        internal TweenerCore(object target, Func<T> getter, Action<T> setter, T endValue, float duration, Func<T, T, float, T> lerp)
        {
            this.target = target;
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.duration = duration;
            this.lerp = lerp;
        }

        internal override void Startup()
        {
            if (!startSet) startValue = getter();
            startSet = true;
        }

        internal override void ApplyLoopTime(float time, bool backwards)
        {
            float t = duration > 0f ? time / duration : 1f;
            setter(lerp(startValue, endValue, Evaluate(ease, t)));
        }

        internal override void SetStartValue(object value)
        {
            startValue = value is T ? (T)value : (T)Convert.ChangeType(value, typeof(T));
            startSet = true;
        }

        // From(): the given value becomes the start, the target's present value the end.
        internal override void MakeFrom()
        {
            startValue = endValue;
            endValue = getter();
            startSet = true;
            setter(startValue);
        }
    }
}
