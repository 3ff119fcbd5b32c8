/*
 * Advances a fractional frame counter by rate times elapsed time. It marks the vertices dirty only
 * when the whole frame number changes and HandleEndOfFrame returns true.
 */
using UnityEngine;

namespace UnityEngine.UI
{
    [AddComponentMenu("UI/FrameAnim")]
    public class FrameAnim : UltraAnim
    {
        private float mFrame;
        //当前播放模型帧
        private float mRenderFrame;

        //更新帧
        protected override void UpdateFrame(float dt)
        {
            mFrame += mFramePerSecond * dt;

            mCurrentFrame = Mathf.Floor(mFrame);

            if (HandleEndOfFrame(ref mCurrentFrame, mEndOfFrame))
            {
                if (mRenderFrame != mCurrentFrame)
                {
                    mRenderFrame = mCurrentFrame;
                    SetVerticesDirty();
                }
            }
        }

        protected override void Play(int start, int end)
        {
            base.Play(start, end);
            mFrame = mCurrentFrame;
            // -1 forces a redraw on the next accepted frame.
            mRenderFrame = -1f;
        }

    }
}
