/*
 * Stretches this image over a parent and plays a brief flash. The image fades to alpha 0.5 in 0.25
 * s and back to 0 in 0.25 s after an optional delay.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.UI.Lobby
{
    public class WhiteImageFlicker : MonoBehaviour
    {
        RectTransform mRect;
        Sequence mShowTweener;

        public void Initiate(Transform _parent)
        {
            mRect = this.GetComponent<RectTransform>();
            // Passing false keeps local layout values rather than the world position.
            mRect.SetParent(_parent, false);
            mRect.ResetAnchorAll();
            mRect.offsetMin = Vector2.zero;
            mRect.offsetMax = Vector2.zero;
            mRect.SetSize(_parent.GetComponent<RectTransform>().GetSize());
        }

        public void StartEffect(float _delayTime = 0)
        {
            // Each call builds a new sequence and replaces the stored reference. One run lasts 0.5
            // s plus the delay.
            mShowTweener = DOTween.Sequence();
            mShowTweener.Append(GetComponent<Image>().DOFade(0.5f, 0.25f));
            mShowTweener.Append(GetComponent<Image>().DOFade(0.0f, 0.25f));
            mShowTweener.SetAutoKill(true);
            mShowTweener.SetDelay(_delayTime);
            mShowTweener.Play();
        }
    }
}
