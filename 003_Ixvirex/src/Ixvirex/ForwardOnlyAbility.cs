/*
 * Restricts role movement to straight ahead relative to the camera. A drag within 45 degrees of
 * screen-up moves the role forward, and any other drag stops it. Camera-driven rotation is
 * inherited unchanged from BaseAbility.
 */
using UnityEngine;

namespace Ixvirex
{
    public class ForwardOnlyAbility : BaseAbility
    {
        public override AbilityFactory.AbilityType CurrentType
        {
            get
            {
                return AbilityFactory.AbilityType.ForwardOnly;
            }
        }

        public override bool OnRoleControlHandle(Vector2 _pos)
        {
            mLastTouchPos = _pos;
            mLastTouchTime = Time.time;

            if (mRoleInputInterface == null)
            {
                return false;
            }

            if (!mRoleInputInterface.CanControl())
            {
                return false;
            }

            var _magnitude = Vector2.Distance(_pos, mStartPos);
            var _delta = (_pos - mStartPos).normalized;
            // The angle to screen-up picks the outcome. A drag at 30 degrees off vertical still
            // moves straight forward, while one at 60 degrees sets _delta to zero.
            float v = Vector2.Angle(_delta, Vector2.up);
            int s = v > 45f ? 0 : 1;
            _delta = s == 1 ? Vector2.up : Vector2.zero;
            
            if (!mIsOverMoveThreshold)
            {
                if (_magnitude < THRESHOLD_MOVE_DISTANCE)
                {
                    return false;
                }

                mIsOverMoveThreshold = true;
            }

            // Past the threshold, each step either starts or stops the role. Sweeping the finger
            // sideways therefore halts it without ending the gesture.
            if (s != 1)
            {
                mRoleInputInterface.StopRoleMove();
            }
            else
            {
                mRoleInputInterface.StartRoleMove();
            }

            // When the role is stopped, _delta is zero, so mMovDir also becomes zero.
            mMovDir = Camera.main.transform.TransformDirection(new Vector3(_delta.x, 0, _delta.y));

            return true;
        }
    }
}
