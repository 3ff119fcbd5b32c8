/*
 * Scales only the inner ring of this scope crosshair from recoil, measured against its size at
 * Awake. Trajectory and shot events are ignored.
 */
using UnityEngine;

namespace Ixvirex
{
    /// <summary>
    /// 準心元件
    /// </summary>
    public class UISight_Fox : UISightBase
    {
        private float mOriHeight_In;
        private float mOriWidth_In;

        /// <summary>
        /// 準心類型
        /// </summary>
        public override SightType SightType { get { return SightType.FoxScope; } }

        protected override void Awake()
        {
            base.Awake();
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
            // Example: recoil 5 gives a ratio of 1.5. The inner circle must be assigned.
            float ratio = 1 + _recoil * 0.1f;
            mInnerRect.SetHeight(mOriHeight_In * ratio);
            mInnerRect.SetWidth(mOriWidth_In * ratio);
        }

        protected override void OnShot(int _shooterRid)
        {
        }
    }
}
