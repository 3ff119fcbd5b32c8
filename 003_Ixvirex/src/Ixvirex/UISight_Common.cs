/*
 * Sizes the crosshair's outer ring from the trajectory value and pulses the ring when the local
 * player shoots. The base class Update, which drives lock detection, runs first in this class's
 * Update. The pulse is then eased back to normal scale.
 */
using UnityEngine;

namespace Ixvirex
{
    /// <summary>
    /// 準心元件
    /// </summary>
    public class UISight_Common : UISightBase
    {

        private float mOriHeight;
        private float mOriWidth;

        /// <summary>
        /// 準心類型
        /// </summary>
        public override SightType SightType { get { return SightType.Common; } }

        protected override void Awake()
        {
            base.Awake();
            // The outer ring must be assigned. Its authored size is captured once here as the
            // baseline for SetTrajectory.
            mOriHeight = mOuterRect.GetHeight();
            mOriWidth = mOuterRect.GetWidth();
        }

        /// <summary>
        /// 目標偏移值
        /// </summary>
        /// <param name="_value">偏移值(0.0~1.0)</param>
        public override void SetTrajectory(float _value)
        {
            // Example: a value of 50 gives a ratio of 1.5, with the result clamped to the range 1
            // to 10. Each call closes 20% of the gap between the current size and the target, so
            // the ring eases toward its size over repeated calls.
            float ratio = 1+_value*0.01f;
            ratio = Mathf.Clamp(ratio,1f,10f);
            mOuterRect.SetWidth(Mathf.Lerp(mOuterRect.GetWidth(), mOriWidth * ratio, 0.2f));
            mOuterRect.SetHeight(Mathf.Lerp(mOuterRect.GetHeight(), mOriHeight * ratio, 0.2f));
        }

        /// <summary>
        /// 目標偏移值
        /// </summary>
        /// <param name="_recoil">偏移值(0~10)</param>
        public override void SetRecoil(float _recoil)
        {
            //Do Nothing
        }

        /// <summary>
        /// This empty override means no normal trigger is sent. The base class still sends the lock
        /// trigger.
        /// </summary>
        protected override void SetNromal()
        {
        }

        protected override void OnShot(int _shooterRid)
        {
            if (GameLogic.IsMaintainByMine(_shooterRid))
            {
                // A shot from a shooter handled by this client sets the ring's scale to 1.1.
                // Update then moves it back to 1 at one unit per second, which takes 0.1 s.
                mOuterRect.localScale = new Vector2(1.1f, 1.1f);
            }
        }

        protected override void Update()
        {
            base.Update();

            if (mOuterRect != null)
            {
                mOuterRect.localScale = Vector2.MoveTowards(mOuterRect.localScale, new Vector2(1f, 1f), 1f * Time.deltaTime);
            }
        }
    }
}
