// Stand-in for DOTween (DG.Tweening): the control methods of a tween.
using System.Collections;
using UnityEngine;

namespace DG.Tweening
{
    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t != null) t.Kill(complete);
        }

        public static T Play<T>(this T t) where T : Tween
        {
            t.Play();
            return t;
        }

        public static T Pause<T>(this T t) where T : Tween
        {
            t.Pause();
            return t;
        }

        public static void PlayForward(this Tween t)
        {
            t.isBackwards = false;
            t.Play();
        }

        public static void PlayBackwards(this Tween t)
        {
            t.isBackwards = true;
            t.Play();
        }

        public static void Flip(this Tween t)
        {
            t.isBackwards = !t.isBackwards;
        }

        public static void Restart(this Tween t, bool includeDelay = true)
        {
            if (!t.active) return;
            t.isBackwards = false;
            t.Apply(0f);
            t.delayLeft = includeDelay ? t.delay : 0f;
            t.playing = true;
            t.firePlay = true;
        }

        // Jumps to the position (clamped to the tween's length) and pauses there, or plays on.
        public static void Goto(this Tween t, float to, bool andPlay = false)
        {
            if (!t.active) return;
            t.Apply(to);
            t.playing = false;
            if (andPlay) t.Play();
        }

        public static bool IsPlaying(this Tween t)
        {
            return t.active && t.playing;
        }

        public static bool IsBackwards(this Tween t)
        {
            return t.isBackwards;
        }

        public static float Duration(this Tween t, bool includeLoops = true)
        {
            return includeLoops ? t.FullDuration : t.duration;
        }

        // A coroutine step that ends when the tween has completed or been killed.
        public static YieldInstruction WaitForCompletion(this Tween t)
        {
            return DG.Tweening.Core.DOTweenComponent.Instance.StartCoroutine(WaitFor(t));
        }

        private static IEnumerator WaitFor(Tween t)
        {
            while (t.active && !(t.position >= t.FullDuration && !t.isBackwards))
            {
                yield return null;
            }
        }
    }
}
