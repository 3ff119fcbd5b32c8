// Stand-in for DOTween (DG.Tweening): a sequence places tweens on one timeline and moves them by
// its own position; a nested tween starts (and reads its start values) when the timeline reaches it.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public sealed class Sequence : Tween
    {
        private readonly List<KeyValuePair<float, Tween>> items = new List<KeyValuePair<float, Tween>>();
        private float lastAppendAt;

        internal Sequence()
        {
            ease = Ease.Linear;
        }

        internal void Insert(float at, Tween tween)
        {
            if (tween == null) return;
            DG.Tweening.Core.DOTweenComponent.Remove(tween);
            tween.inSequence = true;
            items.Add(new KeyValuePair<float, Tween>(at, tween));
            duration = Mathf.Max(duration, at + tween.delay + Length(tween));
        }

        internal void Append(Tween tween)
        {
            lastAppendAt = duration;
            Insert(duration, tween);
        }

        internal void Join(Tween tween)
        {
            Insert(lastAppendAt, tween);
        }

        internal void AppendInterval(float interval)
        {
            lastAppendAt = duration;
            duration += interval;
        }

        internal void PrependInterval(float interval)
        {
            for (int i = 0; i < items.Count; i++)
            {
                items[i] = new KeyValuePair<float, Tween>(items[i].Key + interval, items[i].Value);
            }
            lastAppendAt += interval;
            duration += interval;
        }

        private static float Length(Tween tween)
        {
            return tween.loops < 0 ? tween.duration : tween.FullDuration;
        }

        /// <summary>
        /// Time reaches the nested tweens uneased, so an ease set on the sequence has no effect;
        /// DOTween eases a sequence's whole timeline by it.
        /// </summary>
        internal override void ApplyLoopTime(float time, bool backwards)
        {
            for (int n = 0; n < items.Count; n++)
            {
                KeyValuePair<float, Tween> item = items[backwards ? items.Count - 1 - n : n];
                Tween tween = item.Value;
                float local = Mathf.Clamp(time - item.Key - tween.delay, 0f, Length(tween));
                if (!tween.active || (!tween.started && time < item.Key + tween.delay)) continue;
                bool wasEnded = tween.position >= Length(tween);
                bool firstStart = !tween.startCalled;
                tween.Apply(local);
                if (firstStart) { tween.startCalled = true; Call(tween.onStart); }
                Call(tween.onUpdate);
                if (!wasEnded && local >= Length(tween)) Call(tween.onComplete);
            }
        }
    }
}
