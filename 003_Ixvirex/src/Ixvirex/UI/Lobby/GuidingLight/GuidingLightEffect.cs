/*
 * Flies the light images from a start point toward a spot in the root along a cubic Bezier curve.
 * Start builds one MovingTween per light and hides the panel. Play places the start marker, sets
 * the end and two control markers for gold or diamond as fractions of half the root size, and
 * launches the lights 0.07 s apart. Gold lights take one fixed color, while diamond lights cycle
 * through six colors in a coroutine. Only light index 1 reports completion, and that report calls
 * Play's callback at most once.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections;
using UnityEngine.UI;
using System;

namespace Ixvirex.UI.Lobby.GuidingLight
{
    /// <summary>
    /// 賽後結算頁引導之光動畫
    /// </summary>
    public class GuidingLightEffect : MonoBehaviour
    {
        private const float COLOR_TWEEN_OFFSET = 0.08f;
        private const float TWEEN_DURATION = 1;

        [SerializeField]
        private CanvasGroup m_CanvasGroup;

        [SerializeField]
        private Image[] m_Lights = new Image[0];
        [SerializeField]
        private RectTransform[] m_ControlRectTrans = new RectTransform[2];

        Coroutine mColorTween;

        [SerializeField]
        private RectTransform m_RootRectTrans;
        [SerializeField]
        private RectTransform m_StartRectTrans;
        [SerializeField]
        private RectTransform m_EndRectTrans;
        private Vector2 mHalfOfRootSize;

        private MovingTween[] mMovingTweens = new MovingTween[0];

        private System.Action mCallback;

        #region 顏色設定
        private readonly Color[] COIN_TWEEN_COLORS = new Color[] { new Color(1, 1, 0.627f) };
        private readonly Color[] DIAMOND_TWEEN_COLORS = new Color[] { Color.red, new Color(1, 0.4f, 0), Color.yellow, Color.green, Color.blue, new Color(0.627f, 0, 1) };

        #endregion

        #region 終點與控制點設定
        private readonly Vector2 COIN_END_POINT_RELATIVE_POS = new Vector2(0.73f, 0.91f);
        private readonly Vector2 COIN_CONTROL_POINT_RELATIVE_POS_1 = new Vector2(0.87f, 0.43f);
        private readonly Vector2 COIN_CONTROL_POINT_RELATIVE_POS_2 = new Vector2(0.98f, 1.02f);

        private readonly Vector2 DIAMOND_END_POINT_RELATIVE_POS = new Vector2(0.52f - 0.13f, 0.43f + 0.48f);
        private readonly Vector2 DIAMOND_CONTROL_POINT_RELATIVE_POS_1 = new Vector2(0.52f, 0.43f);
        private readonly Vector2 DIAMOND_CONTROL_POINT_RELATIVE_POS_2 = new Vector2(0.64f, 1.02f);
        #endregion

        private void Start()
        {
            mHalfOfRootSize = m_RootRectTrans.GetSize() * 0.5f;

            int len = m_Lights.Length;
            mMovingTweens = new MovingTween[len];
            for (int i = 0; i < len; ++i)
            {
                // Only the second light carries the end callback, so at least two lights are
                // needed for Play's callback to run. With the 0.07 s stagger it fires about 1.07 s
                // after Play.
                var action = i == 1 ? OnEnd : (Action)null;
                var movingTween = new MovingTween(this, m_Lights[i].rectTransform, action);
                mMovingTweens[i] = movingTween;
            }

            Close();
        }

        public void Play(RewardType _type, Vector2 _startPos, System.Action _callback = null)
        {
            mCallback = _callback;
            m_StartRectTrans.anchoredPosition = _startPos;
            m_CanvasGroup.SetActiveWithAlpha(true);

            // Stops a color cycle left running by an earlier diamond play, so two coroutines never
            // recolor the lights together.
            if (mColorTween != null)
            {
                StopCoroutine(mColorTween);
            }

            // Reward types other than Gold and Diamond show the panel but start no motion.
            switch (_type)
            {
                case RewardType.Gold:
                    PlayCoinTween();
                    SetColor(COIN_TWEEN_COLORS);
                    break;
                case RewardType.Diamond:
                    PlayDiamondTween();
                    mColorTween = StartCoroutine(ColorTween(DIAMOND_TWEEN_COLORS, COLOR_TWEEN_OFFSET));
                    break;
            }
        }

        public void Close()
        {
            m_CanvasGroup.SetActiveWithAlpha(false);
        }

        #region Color
        private IEnumerator ColorTween(Color[] _colors, float _time)
        {
            int colorCount = _colors.Length;
            int firstColorIndex = 0;

            while (true)
            {
                SetColor(_colors, firstColorIndex);

                yield return new WaitForSeconds(_time);

                // The offset steps backwards and wraps; with six colors, 0 becomes 5, then 4. Each
                // color thus appears to move one light forward every 0.08 s. The loop runs until
                // Play stops it.
                firstColorIndex--;
                firstColorIndex = firstColorIndex < 0 ? firstColorIndex + colorCount : firstColorIndex;
            }
        }

        private void SetColor(Color[] _colors, int _offset = 0)
        {
            int count = _colors.Length;
            int next = _offset;
            for (int i = 0; i < m_Lights.Length; ++i)
            {
                var img = m_Lights[i];

                // Light i gets color (offset + i) modulo the count. One subtraction is enough
                // because the index grows by one from an offset below the count. A single-color
                // array gives every light the same color.
                next = next >= count ? next - count : next;
                var color = _colors[next];
                img.color = color;
                ++next;
            }
        }
   #endregion
        
        private Vector2 CalculateBezier(float _t)
        {
            var p0 = m_StartRectTrans.anchoredPosition;
            var p1 = m_ControlRectTrans[0].anchoredPosition;
            var p2 = m_ControlRectTrans[1].anchoredPosition;
            var p3 = m_EndRectTrans.anchoredPosition;

            // Cubic Bernstein blend: t = 0 gives the start, t = 1 gives the end, and t = 0.5
            // weights start and end by 0.125 and each control point by 0.375.
            var p = Mathf.Pow(1 - _t, 3) * p0 +
                    3 * Mathf.Pow(1 - _t, 2) * _t * p1 +
                    3 * (1 - _t) * Mathf.Pow(_t, 2) * p2 +
                    Mathf.Pow(_t, 3) * p3;

            return p;
        }

        private void PlayMovingTween()
        {
            var startPos = m_StartRectTrans.anchoredPosition;
            var endPos = m_EndRectTrans.anchoredPosition;

            float delay = 0;
            for (int i = 0; i < mMovingTweens.Length; ++i)
            {
                mMovingTweens[i].Play(startPos, endPos, TWEEN_DURATION, delay);
                // Light 0 starts at once, light 1 after 0.07 s, light 2 after 0.14 s, and so on.
                delay += 0.07f;
            }
        }

        #region 各貨幣動畫
        private void PlayCoinTween()
        {
            m_EndRectTrans.anchoredPosition = GetNewPos(mHalfOfRootSize, COIN_END_POINT_RELATIVE_POS);
            m_ControlRectTrans[0].anchoredPosition = GetNewPos(mHalfOfRootSize, COIN_CONTROL_POINT_RELATIVE_POS_1);
            m_ControlRectTrans[1].anchoredPosition = GetNewPos(mHalfOfRootSize, COIN_CONTROL_POINT_RELATIVE_POS_2);

            PlayMovingTween();
        }

        private void PlayDiamondTween()
        {
            m_EndRectTrans.anchoredPosition = GetNewPos(mHalfOfRootSize, DIAMOND_END_POINT_RELATIVE_POS);
            m_ControlRectTrans[0].anchoredPosition = GetNewPos(mHalfOfRootSize, DIAMOND_CONTROL_POINT_RELATIVE_POS_1);
            m_ControlRectTrans[1].anchoredPosition = GetNewPos(mHalfOfRootSize, DIAMOND_CONTROL_POINT_RELATIVE_POS_2);

            PlayMovingTween();
        }
        #endregion

        private Vector2 GetNewPos(Vector2 _halfOfSize, Vector2 _relativePos)
        {
            // Scales half the root size component-wise. A 1000 × 600 root has a half-size of 500 ×
            // 300, so the coin end (0.73, 0.91) maps to (365, 273) in anchored coordinates.
            float x = _halfOfSize.x * _relativePos.x;
            float y = _halfOfSize.y * _relativePos.y;
            return new Vector2(x, y);
        }

        private void OnEnd()
        {
            if(mCallback != null)
            {
                mCallback();
            }
            // Cleared after the call so the callback runs at most once per Play.
            mCallback = null;
        }

        private class MovingTween
        {
            GuidingLightEffect mMain;
            private RectTransform mTrans;

            private Action mCallback;

            private Tweener mTweener;

            private float mTime;

            /// <summary>
            /// Lights start inactive and are shown only when their tween begins after its delay.
            /// </summary>
            public MovingTween(GuidingLightEffect _main, RectTransform _trans, Action _callback = null)
            {
                mMain = _main;
                mTrans = _trans;
                mCallback = _callback;

                mTrans.gameObject.SetActive(false);
            }

            public void Play(Vector2 _startPos, Vector2 _endPos, float _duration, float _delay = 0)
            {
                mTime = 0;

                mTrans.anchoredPosition = _startPos;
                // Each frame, OnUpdate overwrites this straight eased motion with the Bezier
                // point, so the tween mainly supplies timing, the delay and the start and complete
                // callbacks.
                mTweener = mTrans.DOAnchorPos(_endPos, _duration);
                mTweener.SetEase(Ease.InCubic);
                mTweener.OnStart(OnStart);
                mTweener.OnComplete(OnEnd);
                mTweener.OnUpdate(OnUpdate);

                if (_delay > 0)
                {
                    mTweener.SetDelay(_delay);
                }

                mTweener.Play();
            }

            private void OnStart()
            {
                mTrans.gameObject.SetActive(true);
            }

            private void OnEnd()
            {
                if (mCallback != null)
                {
                    mCallback();
                }
                // The completion callback runs before the light is hidden.
                mTrans.gameObject.SetActive(false);
            }

            private void OnUpdate()
            {
                // The time fraction is this helper's own accumulated frame time over the
                // one-second duration, so the curve is walked at an even rate.
                mTime += Time.deltaTime;
                mTrans.anchoredPosition = mMain.CalculateBezier(mTime / TWEEN_DURATION);
            }
        }
    }
}
