// Stand-in for DOTween (DG.Tweening): the shortcut tweens on engine components.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static int DOKill(this Component target, bool complete = false)
        {
            return DG.Tweening.Core.DOTweenComponent.Kill(target, complete);
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return new TweenerCore<float>(target, () => target.alpha, v => target.alpha = v, endValue, duration, Lerp.Float);
        }

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return new TweenerCore<float>(target, () => target.color.a,
                v => { Color c = target.color; c.a = v; target.color = c; }, endValue, duration, Lerp.Float);
        }

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            return new TweenerCore<Color>(target, () => target.color, v => target.color = v, endValue, duration, Lerp.Color);
        }

        public static Tweener DOColor(this Camera target, Color endValue, float duration)
        {
            return new TweenerCore<Color>(target, () => target.backgroundColor, v => target.backgroundColor = v, endValue, duration, Lerp.Color);
        }

        /// <summary>
        /// The richTextEnabled, scrambleMode and scrambleChars arguments are ignored, so the text
        /// never scrambles, unlike DOTween, which scrambles it when given a ScrambleMode other than
        /// None.
        /// </summary>
        public static Tweener DOText(this Text target, string endValue, float duration, bool richTextEnabled = true, ScrambleMode scrambleMode = ScrambleMode.None, string scrambleChars = null)
        {
            return new TweenerCore<string>(target, () => target.text, v => target.text = v, endValue ?? string.Empty, duration, Lerp.Text);
        }

        public static Tweener DOValue(this Slider target, float endValue, float duration, bool snapping = false)
        {
            return new TweenerCore<float>(target, () => target.value,
                v => target.value = snapping ? Mathf.Round(v) : v, endValue, duration, Lerp.Float);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return new TweenerCore<Vector3>(target, () => target.localScale, v => target.localScale = v, endValue, duration, Lerp.Vector3);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScaleY(this Transform target, float endValue, float duration)
        {
            return new TweenerCore<Vector3>(target, () => target.localScale,
                v => { Vector3 s = target.localScale; s.y = v.y; target.localScale = s; }, new Vector3(0f, endValue, 0f), duration, Lerp.Vector3);
        }

        /// <summary>
        /// Here and in DOLocalMoveY, DOAnchorPos, DOAnchorPosX, DOAnchorPosY and DOSizeDelta the
        /// snapping argument is ignored, unlike DOTween, which rounds the values to whole numbers
        /// when it is true.
        /// </summary>
        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return new TweenerCore<Vector3>(target, () => target.localPosition,
                v => { Vector3 p = target.localPosition; p.x = v.x; target.localPosition = p; }, new Vector3(endValue, 0f, 0f), duration, Lerp.Vector3);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return new TweenerCore<Vector3>(target, () => target.localPosition,
                v => { Vector3 p = target.localPosition; p.y = v.y; target.localPosition = p; }, new Vector3(0f, endValue, 0f), duration, Lerp.Vector3);
        }

        // RotateMode.Fast turns the shortest way to the given angles; LocalAxisAdd turns by them about the local axes.
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            Quaternion from = Quaternion.identity;
            bool added = mode == RotateMode.LocalAxisAdd;
            return new TweenerCore<float>(target, () => { from = added ? target.localRotation : target.rotation; return 0f; },
                v =>
                {
                    if (added) target.localRotation = from * Quaternion.Euler(endValue * v);
                    else target.rotation = Quaternion.Slerp(from, Quaternion.Euler(endValue), v);
                }, 1f, duration, Lerp.Float);
        }

        // Moves along straight lines from the present local position through the given points.
        public static Tweener DOLocalPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear)
        {
            Vector3 from = Vector3.zero;
            return new TweenerCore<float>(target, () => { from = target.localPosition; return 0f; },
                v =>
                {
                    // The pathType argument is ignored, so a CatmullRom path is also walked in
                    // straight legs, unlike DOTween, which curves it. Each point gets an equal
                    // share of the time: with two points, v = 0.75 gives along = 1.5 and leg 1,
                    // halfway from path[0] to path[1].
                    float along = Mathf.Clamp(v, 0f, 1f) * path.Length;
                    int leg = Mathf.Min((int)along, path.Length - 1);
                    Vector3 start = leg == 0 ? from : path[leg - 1];
                    target.localPosition = Lerp.Vector3(start, path[leg], along - leg);
                }, 1f, duration, Lerp.Float);
        }

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return new TweenerCore<Vector2>(target, () => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration, Lerp.Vector2);
        }

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            return new TweenerCore<Vector2>(target, () => target.anchoredPosition,
                v => { Vector2 p = target.anchoredPosition; p.x = v.x; target.anchoredPosition = p; }, new Vector2(endValue, 0f), duration, Lerp.Vector2);
        }

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            return new TweenerCore<Vector2>(target, () => target.anchoredPosition,
                v => { Vector2 p = target.anchoredPosition; p.y = v.y; target.anchoredPosition = p; }, new Vector2(0f, endValue), duration, Lerp.Vector2);
        }

        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return new TweenerCore<Vector2>(target, () => target.sizeDelta, v => target.sizeDelta = v, endValue, duration, Lerp.Vector2);
        }
    }
}
