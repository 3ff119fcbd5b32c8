// Stand-in for DOTween (DG.Tweening): the tween base class. A tween moves a position from 0 to its
// full length (delay aside) over the player loop, forwards or backwards, and calls its callbacks.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate void DOSetter<in T>(T pNewValue);

    /// <summary>
    /// Only these eases exist here; DOTween's Ease has many more, such as the sine, expo and bounce
    /// families.
    /// </summary>
    public enum Ease { Unset, Linear, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InQuint, OutBack, InOutBack, OutElastic }
    /// <summary>
    /// LoopType lacks DOTween's Incremental, and RotateMode, PathType and ScrambleMode each hold
    /// only some of DOTween's values.
    /// </summary>
    public enum LoopType { Restart, Yoyo }
    public enum RotateMode { Fast, LocalAxisAdd }
    public enum PathType { Linear, CatmullRom }
    public enum ScrambleMode { None, All }

    public abstract class Tween
    {
        public bool isBackwards;

        internal object target;
        internal float duration, delay, delayLeft, position;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal bool autoKill = true, active = true, playing = true, started, startCalled, firePlay = true, inSequence;
        /// <summary>
        /// There is no step-complete callback; DOTween also has OnStepComplete, called as each loop
        /// ends.
        /// </summary>
        internal TweenCallback onStart, onPlay, onPause, onRewind, onUpdate, onComplete, onKill;

        protected Tween()
        {
            DG.Tweening.Core.DOTweenComponent.Add(this);
        }

        internal float FullDuration
        {
            get { return loops < 0 ? float.PositiveInfinity : duration * loops; }
        }

        // Moves the tween's values to the given position, without delay (start values are read first).
        internal abstract void ApplyLoopTime(float time, bool backwards);

        internal virtual void Startup() { }

        internal void Apply(float fullPosition)
        {
            if (!started)
            {
                started = true;
                Startup();
            }
            position = Mathf.Clamp(fullPosition, 0f, FullDuration);
            float time = position;
            if (duration > 0f)
            {
                int loop = Mathf.Min((int)(position / duration), loops < 0 ? int.MaxValue : loops - 1);
                time = position - loop * duration;
                if (loopType == LoopType.Yoyo && loop % 2 == 1) time = duration - time;
            }
            ApplyLoopTime(time, isBackwards);
        }

        // One frame of the player loop (sequence children are moved by their sequence instead).
        internal void Update(float deltaTime)
        {
            // The frame's deltaTime is used as given; DOTween also scales it by the tween's own
            // timeScale.
            if (!active || !playing) return;
            if (delayLeft > 0f)
            {
                delayLeft -= deltaTime;
                if (delayLeft > 0f) return;
                deltaTime = -delayLeft;
                delayLeft = 0f;
            }
            if (!startCalled) { startCalled = true; Call(onStart); }
            if (firePlay) { firePlay = false; Call(onPlay); }
            Apply(position + (isBackwards ? -deltaTime : deltaTime));
            Call(onUpdate);
            if (!isBackwards && position >= FullDuration)
            {
                playing = false;
                Call(onComplete);
                if (autoKill) Kill(false);
            }
            else if (isBackwards && position <= 0f)
            {
                playing = false;
                Call(onRewind);
            }
        }

        internal void Play()
        {
            if (!active || playing) return;
            if (isBackwards ? position <= 0f : position >= FullDuration) return;
            playing = true;
            firePlay = true;
        }

        internal void Pause()
        {
            if (!playing) return;
            playing = false;
            Call(onPause);
        }

        internal void Kill(bool complete)
        {
            if (!active) return;
            if (complete)
            {
                Apply(FullDuration);
                Call(onComplete);
            }
            active = false;
            playing = false;
            DG.Tweening.Core.DOTweenComponent.Remove(this);
            Call(onKill);
        }

        internal static void Call(TweenCallback callback)
        {
            if (callback == null) return;
            try
            {
                callback();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.InQuad: return t * t;
                case Ease.OutQuad: return t * (2f - t);
                case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: return 1f + (t - 1f) * (t - 1f) * (t - 1f);
                case Ease.InQuint: return t * t * t * t * t;
                // Overshoot, elastic amplitude and period are fixed in these formulas; DOTween
                // lets each tween set them.
                case Ease.OutBack: return 1f + 2.70158f * Mathf.Pow(t - 1f, 3f) + 1.70158f * Mathf.Pow(t - 1f, 2f);
                case Ease.InOutBack:
                    const float s = 2.5949095f;
                    return t < 0.5f
                        ? (Mathf.Pow(2f * t, 2f) * ((s + 1f) * 2f * t - s)) / 2f
                        : (Mathf.Pow(2f * t - 2f, 2f) * ((s + 1f) * (t * 2f - 2f) + s) + 2f) / 2f;
                case Ease.OutElastic:
                    return t <= 0f || t >= 1f ? t : Mathf.Pow(2f, -10f * t) * Mathf.Sin((t * 10f - 0.75f) * (2f * Mathf.PI / 3f)) + 1f;
                default: return t;
            }
        }
    }
}
