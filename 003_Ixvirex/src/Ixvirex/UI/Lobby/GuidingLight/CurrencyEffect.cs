/*
 * Shows a currency amount for the guiding-light result. Show fades the panel in with the starting
 * value. Play writes the final value and runs two effects: a border pulse on the root and a
 * delayed half-turn of the light images. Both tweens target their current values, so they act as
 * timers whose update callbacks compute scale and rotation from separately accumulated time. When
 * the light tween completes, the lights are hidden and Play's callback is called.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using System;

namespace Ixvirex.UI.Lobby.GuidingLight
{
    /// <summary>
    /// 引導之光結算用幣值UI
    /// </summary>
    public class CurrencyEffect : MonoBehaviour
    {
        private const float BORDER_DURATION = 0.5f;
        private const float HALF_OF_BORDER_DURATION = BORDER_DURATION * 0.5f;
        private const float LIGHT_DURATION = 0.4f;
        private const float LIGHT_DELAY = 0.1f;
        private const float BORDER_SCALE_OFFSET = 0.5f;

        [SerializeField]
        private CanvasGroup m_CanvasGroup;

        [SerializeField]
        private RectTransform m_Root;
        [SerializeField]
        private RectTransform m_LightRectTrans;
        [SerializeField]
        private Image[] m_LightImages = new Image[0];

        [SerializeField]
        private Text m_Value;

        private System.Action mCallback;
        private int mStartValue;
        private int mEndValue;

        private Tweener mBorderTweener;
        private float mBorderTweenTime;

        private Tweener mLightRotateTweener;
        private float mLightRotateTweenTime;

        private void Start()
        {
            m_CanvasGroup.SetActiveWithAlpha(false);
            SetLights(false);
        }

        public void Show(int _value)
        {
            mStartValue = _value;
            m_Value.text = GetValue(mStartValue);
            m_CanvasGroup.SetActiveWithAlpha(true);
            SetLights(false);
        }

        public void Play(int _endValue, Action _callback)
        {
            // Negative totals show as 0, and the text jumps straight to the final amount rather
            // than counting up from the start value.
            mEndValue = Mathf.Max(_endValue, 0);
            mCallback = _callback;

            m_Value.text = GetValue(mEndValue);

            PlayBorderTween();
            PlayLightTween();
        }

        private void PlayBorderTween()
        {
            mBorderTweenTime = 0;

            m_Root.transform.localScale = Vector3.one;
           // Scaling from one to one changes nothing by itself; the 0.5 second tween only drives
           // OnBorderTweenUpdate.
           mBorderTweener = m_Root.DOScale(Vector3.one, BORDER_DURATION);
           mBorderTweener.OnUpdate(OnBorderTweenUpdate);
            mBorderTweener.Play();
        }

        private void PlayLightTween()
        {
            mLightRotateTweenTime = 0;

            m_LightRectTrans.transform.localEulerAngles = Vector3.zero;
           mLightRotateTweener = m_LightRectTrans.DORotate(Vector3.zero, LIGHT_DURATION, RotateMode.Fast);
            mLightRotateTweener.OnStart(OnLightTweenStart);
            mLightRotateTweener.OnUpdate(OnLightTweenUpdate);
            mLightRotateTweener.OnComplete(OnEnd);
            // The lights stay hidden through the 0.1 second delay and appear when the tween
            // starts.
            mLightRotateTweener.SetDelay(LIGHT_DELAY);
            mLightRotateTweener.Play();
        }

        private void SetLights(bool _isVisible)
        {
            for(int i = 0; i < m_LightImages.Length; ++i)
            {
                m_LightImages[i].enabled = _isVisible;
            }
        }

        #region Border Tween CB
        private void OnBorderTweenUpdate()
        {
            mBorderTweenTime += Time.deltaTime;
            // After 0.5 seconds of accumulated frame time the updates stop changing anything,
            // leaving the last scale in place.
            if(mBorderTweenTime > BORDER_DURATION)
            {
                return;
            }

            // Triangle pulse peaking at the half-way point. At 0.25 s edge is 0.25 and scale is 1
            // + 0.25 / 0.5 × 0.5 = 1.25; at 0.4 s edge is 0.1 and scale is 1.1.
            float edge = mBorderTweenTime > HALF_OF_BORDER_DURATION ? BORDER_DURATION - mBorderTweenTime : mBorderTweenTime;
            float scale = 1 + edge / BORDER_DURATION * BORDER_SCALE_OFFSET;
            m_Root.transform.localScale = Vector3.one * scale;
        }
        #endregion

        #region Light Tween CB
        private void OnLightTweenStart()
        {
            SetLights(true);
        }

        private void OnLightTweenUpdate()
        {
            mLightRotateTweenTime += Time.deltaTime;
            if(mLightRotateTweenTime > LIGHT_DURATION)
            {
                return;
            }

            var angle = m_LightRectTrans.transform.localEulerAngles;
            // Rotation climbs from 0 to 180 degrees over 0.4 s, while scale rises to 2.5 at 90
            // degrees and falls back to 1. At 0.1 s, z is 45 and scale is 1 + 0.5 × 1.5 = 1.75.
            var z = mLightRotateTweenTime / LIGHT_DURATION * 180;
            angle.z = z;
            m_LightRectTrans.transform.localEulerAngles = angle;

            float scale = 1 + (1 - Mathf.Abs(90 - z) / 90) * 1.5f;
            m_LightRectTrans.transform.localScale = new Vector3(scale, scale, 1f);
        }
        #endregion

        private void OnEnd()
        {
            SetLights(false);
            if (mCallback != null)
            {
                mCallback();
            }
        }

        /// <summary>
        /// 以遊戲中的編號轉成顯示字串
        /// </summary>
        /// <param name="_value"></param>
        /// <returns></returns>
        private string GetValue(int _value)
        {
            // Amounts of 100000000 or more are replaced by a fixed capped string; smaller values,
            // including negatives passed to Show, print as they are.
            return _value < 100000000 ? _value.ToString() : "99999999+";
        }
    }
}
