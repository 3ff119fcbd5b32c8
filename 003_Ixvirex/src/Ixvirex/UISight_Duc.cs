/*
 * Scales both rings of the scope crosshair from recoil. Their authored sizes are captured in Awake
 * as the baseline. Trajectory and shot events are ignored.
 */
using UnityEngine;

namespace Ixvirex
{
    /// <summary>
    /// 準心元件
    /// </summary>
    public class UISight_Duc : UISightBase
    {
        private float mOriHeight_Out;
        private float mOriWidth_Out;
        private float mOriHeight_In;
        private float mOriWidth_In;

        /// <summary>
        /// 準心類型
        /// </summary>
        public override SightType SightType { get { return SightType.DucScope; } }

        protected override void Awake()
        {
            base.Awake();
            // Both the inner and outer circles must be assigned, because their rects are read
            // without null checks.
            mOriHeight_Out = mOuterRect.GetHeight();
            mOriWidth_Out = mOuterRect.GetWidth();
            mOriHeight_In = mInnerRect.GetHeight();
            mOriWidth_In = mInnerRect.GetWidth();
        }

        /// <summary>
        /// 目標偏移值
        /// </summary>
        /// <param name="_value">偏移值(0.0~1.0)</param>
        public override void SetTrajectory(float _value)
        {
            //do noting
        }

        /// <summary>
        /// 目標偏移值
        /// </summary>
        /// <param name="_recoil">偏移值(0~10)</param>
        public override void SetRecoil(float _recoil)
        {
            // Example: recoil 10 gives a ratio of 2, doubling both rings. The size is set directly
            // without easing, so repeated calls with the same recoil give the same size.
            float ratio = 1 + _recoil * 0.1f;
            mOuterRect.SetHeight(mOriHeight_Out*ratio);
            mOuterRect.SetWidth(mOriWidth_Out * ratio);
            mInnerRect.SetHeight(mOriHeight_In * ratio);
            mInnerRect.SetWidth(mOriWidth_In * ratio);
        }

        protected override void OnShot(int _shooterRid)
        {
        }
    }
}
