/*
 * Makes a shadow Image trail a followed fill Image or Slider, as a delayed damage bar. When the
 * followed value drops, the catch-up factor resets to 0 and grows slowly, so the shadow lingers
 * and then closes in. When the value rises, the factor is set to 1 and the shadow jumps to it.
 */
namespace Ixvirex
{
    using UnityEngine;
    using UnityEngine.UI;

    public class UIBloodShadow : MonoBehaviour
    {
        /// <summary>
        /// The Image takes precedence over the Slider, and the value is 0 when neither is assigned.
        /// </summary>
        private float mTargetValue
        {
            get
            {
                if (this.m_FollowImage != null)
                {
                    return m_FollowImage.fillAmount;
                }
                if (this.m_FollowSlider != null)
                {
                    return m_FollowSlider.value;
                }
                return 0f;
            }
        }
        [SerializeField] private Image m_FollowImage;
        [SerializeField] private Slider m_FollowSlider;
        private Image mShadowImage;
        private float mLerp = 0.1f;
        private float mLastFollowFill = 1f;

        private void Start()
        {
            mShadowImage = this.gameObject.GetComponent<Image>();
        }

        private void Update()
        {
            if (mShadowImage == null)
                return;

            // The factor grows by half of deltaTime, reaching 1 after about 2 seconds. At 60 fps
            // that is roughly 0.0083 per frame, and because it is reused as the lerp step every
            // frame, the catch-up speeds up over time.
            mLerp = Mathf.Clamp(mLerp += (Time.deltaTime * 0.5f), 0f, 1f);
            if (mLastFollowFill > mTargetValue)
            {
                mLerp = 0f;
            }
            else if (mLastFollowFill < mTargetValue)
            {
                mLerp = 1f;
            }

            if (mShadowImage.fillAmount != mTargetValue)
            {
                mShadowImage.fillAmount = Mathf.Lerp(mShadowImage.fillAmount, mTargetValue, mLerp);
            }

            mLastFollowFill = mTargetValue;

        }
    }
}
