/*
 * Wraps the DOTween tweens used by the kill feed and returns each tween's WaitForCompletion, so a
 * coroutine can yield until the tween ends. All durations are in seconds.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Ixvirex
{
    public class BattleMessageUtility : MonoBehaviour
    {

        public const float Debug係數 = 1f;
        
        public const float FadeInDuration = 0.2f;
        public const float FadeOutDuration = 0.2f;
        public const float MovingAnimDuration = 0.4f;
        public const float ScaleAnimDuration = 0.5f;

        public static YieldInstruction RootFadeIn(CanvasGroup _g)
        {
            Tweener ter = _g.DOFade(1, FadeInDuration);
            return ter.WaitForCompletion();
        }
        public static YieldInstruction RootFadeout(CanvasGroup _g)
        {
            Tweener ter = _g.DOFade(0, FadeOutDuration);
            return ter.WaitForCompletion();
        }

        public static YieldInstruction PlayMovingUp(RectTransform _trans, float _destPosY, ref Tweener _ter)
        {
            var targetPos = _trans.anchoredPosition;
            targetPos.y = _destPosY;
            // Only y changes. The last argument turns on DOTween snapping to whole values, and the
            // tween is written to _ter so the caller keeps a handle to it.
            _ter = _trans.DOAnchorPos(targetPos, MovingAnimDuration, true);
            return _ter.WaitForCompletion();
        }
        public static YieldInstruction PlayScaling(RectTransform _trans, ref Tweener _ter)
        {
            // Always tweens back to unit scale, undoing the 1.35 enlargement set before the
            // fade-in.
            _ter = _trans.DOScale(new Vector3(1f,1f,1f), ScaleAnimDuration);
            return _ter.WaitForCompletion();
        }
    }
}
