// Stand-in for DOTween (DG.Tweening): the DOTween entry point and the hidden component whose
// Update moves every running tween on the player loop.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        public static void Init()
        {
            DG.Tweening.Core.DOTweenComponent.Instance.enabled = true;
        }

        public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration)
        {
            return new TweenerCore<float>(null, () => startValue, v => setter(v), endValue, duration, Lerp.Float);
        }

        public static Sequence Sequence()
        {
            return new Sequence();
        }
    }
}

namespace DG.Tweening.Core
{
    public class DOTweenComponent : MonoBehaviour
    {
        private static readonly List<Tween> tweens = new List<Tween>();
        private static DOTweenComponent instance;

        internal static DOTweenComponent Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new GameObject("[DOTween]").AddComponent<DOTweenComponent>();
                    DontDestroyOnLoad(instance.gameObject);
                }
                return instance;
            }
        }

        internal static void Add(Tween tween)
        {
            if (Instance != null) tweens.Add(tween);
        }

        internal static void Remove(Tween tween)
        {
            tweens.Remove(tween);
        }

        // Kills the tweens made on the given target (DOKill).
        internal static int Kill(object target, bool complete)
        {
            int count = 0;
            foreach (Tween tween in tweens.ToArray())
            {
                if (tween.target == target) { tween.Kill(complete); count++; }
            }
            return count;
        }

        void Update()
        {
            foreach (Tween tween in tweens.ToArray())
            {
                Object targetObject = tween.target as Object;
                if (tween.target != null && targetObject == null) tween.Kill(false);
                else
                {
                    // safe mode: a tween (or a sequence's part) whose target is gone is killed
                    try { tween.Update(Time.deltaTime); }
                    catch (System.NullReferenceException) { tween.Kill(false); }
                }
            }
        }
    }
}
