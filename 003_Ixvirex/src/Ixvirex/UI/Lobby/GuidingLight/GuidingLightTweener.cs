/*
 * Plays a two-stage reward animation for diamonds or gold. A GuidingLightEffect first moves from a
 * start position, and then the matching CurrencyEffect counts from a start value to an end value.
 * Each reward type has its own moving effect and callback slot, index 0 for diamonds and 1 for
 * gold, so both types can run at once. Start clones the second moving effect from the sample. When
 * the counter finishes, the stored callback runs, and the overlay closes if auto-close was
 * requested.
 */
using DG.Tweening;
using UnityEngine;

namespace Ixvirex.UI.Lobby.GuidingLight
{
    public class GuidingLightTweener : MonoBehaviour
    {
        [SerializeField]
        private Canvas m_Canvas;
        [SerializeField]
        private CanvasGroup m_CanvasGroup;
        [SerializeField]
        private RectTransform m_MovingTweenRoot;
        [SerializeField]
        private GuidingLightEffect m_MovingTweenSample;
        [SerializeField]
        private CurrencyEffect m_DiamondTween;
        [SerializeField]
        private CurrencyEffect m_CoinTween;

        /// <summary>
        /// Shared by both reward types, so the value from the most recent Play applies to whichever
        /// type finishes.
        /// </summary>
        private bool mAutoClose;
        /// <summary>
        /// Slot 0 serves diamonds and slot 1 serves gold; both are filled in Start.
        /// </summary>
        private GuidingLightEffect[] mMovingTweens = new GuidingLightEffect[2];
        private System.Action[] mCallbacks = new System.Action[2];

        private void Start()
        {
            mMovingTweens[0] = m_MovingTweenSample;
            mMovingTweens[1] = CloneMovingTween();
            // Closing in Start keeps the overlay hidden until the first Play.
            Close();
        }

        public void Play(RewardType _type, int _startValue, int _endValue, bool _autoClose, System.Action _callback = null)
        {
            // Uses Vector2.zero as the start position.
            Play(_type, Vector2.zero, _startValue, _endValue, _autoClose, _callback);
        }

        public void Play(RewardType _type, Vector2 _startPos, int _startValue, int _endValue, bool _autoClose, System.Action _callback = null)
        {
            m_Canvas.enabled = true;
            m_CanvasGroup.SetActiveWithAlpha(true);
            mAutoClose = _autoClose;

            // Captures the type and end value so the end of the moving stage can start the counter
            // stage.
            var movingTweenEndCallback = new System.Action(() =>
            {
                OnMovingTweenEnd(_type, _endValue);
            });

            switch (_type)
            {
                case RewardType.Diamond:
                    // A new Play of the same type replaces any callback still pending for that
                    // type.
                    mCallbacks[0] = _callback;
                    m_DiamondTween.Show(_startValue);
                    mMovingTweens[0].Play(RewardType.Diamond, _startPos, movingTweenEndCallback);
                    break;
                case RewardType.Gold:
                    mCallbacks[1] = _callback;
                    m_CoinTween.Show(_startValue);
                    mMovingTweens[1].Play(RewardType.Gold, _startPos, movingTweenEndCallback);
                    break;
                default:
                    // Other types only log an error; the canvas enabled above stays on.
                    DebugHelper.LogErrorFormat("GuidingLightTweener Error, type:{0}", _type);
                    break;
            }
        }

        public void Close()
        {
            // Clearing both slots means a tween that ends after Close finds no callback to run.
            m_Canvas.enabled = false;
            m_CanvasGroup.SetActiveWithAlpha(false);
            mCallbacks[0] = null;
            mCallbacks[1] = null;
        }

        private void OnEnd(RewardType _type)
        {
            System.Action callback = null;
            switch (_type)
            {
                case RewardType.Diamond:
                    callback = mCallbacks[0];
                    break;
                case RewardType.Gold:
                    callback = mCallbacks[1];
                    break;
            }
            if (callback != null)
                callback();
            // Nulling the local does not clear the stored slot, which keeps the callback until
            // Close or the next Play of that type.
            callback = null;

            // With auto-close, finishing either type closes the overlay and clears both slots,
            // even while the other type is still running.
            if (mAutoClose)
                Close();
        }

        private void OnMovingTweenEnd(RewardType _type, int _endValue)
        {
            var tweenEndCallback = new System.Action(() =>
            {
                OnEnd(_type);
            });

            switch (_type)
            {
                case RewardType.Diamond:
                    m_DiamondTween.Play(_endValue, tweenEndCallback);
                    break;
                case RewardType.Gold:
                    m_CoinTween.Play(_endValue, tweenEndCallback);
                    break;
            }
        }

        /// <summary>
        /// The clone is reparented under m_MovingTweenRoot, so the sample's anchors, pivot and
        /// offsets are copied over to give it the sample's layout; SetDefaultScale is applied
        /// afterwards.
        /// </summary>
        private GuidingLightEffect CloneMovingTween()
        {
            var sampleRect = m_MovingTweenSample.GetComponent<RectTransform>();
            var cloneObj = Instantiate(m_MovingTweenSample.gameObject);
            var cloneRect = cloneObj.GetComponent<RectTransform>();
            cloneRect.SetParent(m_MovingTweenRoot);
            cloneRect.anchorMin = sampleRect.anchorMin;
            cloneRect.anchorMax = sampleRect.anchorMax;
            cloneRect.pivot = sampleRect.pivot;
            cloneRect.offsetMin = sampleRect.offsetMin;
            cloneRect.offsetMax = sampleRect.offsetMax;
            cloneRect.SetDefaultScale();

            return cloneObj.GetComponent<GuidingLightEffect>();
        }
    }
}
