/*
 * Locks role movement and allows camera-driven role rotation only to the right. The role is
 * stopped in Initial, and every role handler returns false. The camera handlers repeat
 * BaseAbility's threshold logic but reject any step with a negative horizontal delta. Only
 * rightward or purely vertical steps are consumed.
 */
using UnityEngine;
using Ixvirex.Role;

namespace Ixvirex
{
    public class RotateRightOnlyAbility : BaseAbility
    {
        public override AbilityFactory.AbilityType CurrentType
        {
            get
            {
                return AbilityFactory.AbilityType.RotateRightOnly;
            }
        }

        public override void Initial(Ixvirex.Role.IRoleInput _roleInput)
        {
            base.Initial(_roleInput);

            // Requires a non-null role input, because StopRoleMove is called on it directly.
            mRoleInputInterface.StopRoleMove();
        }

        #region role
        public override bool OnRoleControlBegin(Vector2 _pos)
        {
            return false;
        }

        public override bool OnRoleControlHandle(Vector2 _pos)
        {
            return false;
        }

        public override bool OnRoleControlEnd(Vector2 _pos)
        {
            return false;
        }
        #endregion

        #region camera control
        public override bool OnCameraControlBegin(Vector2 _pos)
        {
            mLastHandlePos = _pos;

            mIsOverRotateThreshold = false;
            return true;
        }

        public override bool OnCameraControlHandle(Vector2 _pos)
        {
            Vector2 _newDist = Vector2.zero;

            if (!mIsOverRotateThreshold)
            {
                var v = Vector2.Distance(_pos, mLastHandlePos);
                // A leftward opening drag that passes the threshold still sets the crossed flag,
                // even though that step is then rejected. Later steps then skip the threshold
                // check.
                if (v < RoleController.THRESHOLD_ROTATE_DISTANCE)
                {
                    return false;
                }

                _newDist = (_pos - mLastHandlePos).normalized * (v - RoleController.THRESHOLD_ROTATE_DISTANCE);
                mIsOverRotateThreshold = true;
            }
            else
            {
                _newDist = _pos - mLastHandlePos;
            }

            // Updated before the direction filter, so a rejected leftward step is dropped rather
            // than added to the next one. For example, moving left 5 and then right 3 gives a
            // delta of +3, not +8.
            mLastHandlePos = _pos;

            // 只能往右
            if (_newDist.x < 0)
            {
                return false;
            }

            if (mRoleInputInterface == null)
            {
                return false;
            }

            if (!mRoleInputInterface.CanRotate())
            {
                return false;
            }

            var rightScreenControl = MonoSingletonBase<CameraControlManager>.Instance.RightControl();
            if (rightScreenControl == RightScreenControl.RoleControlCam || rightScreenControl == RightScreenControl.RoleRotOnly)
            {
                // A purely vertical step (x == 0) gets past the filter and returns true without
                // rotating the role.
                if (_newDist.x != 0)
                {
                    var _valueH = _newDist.x * mRoleInputInterface.GetRotateSensitivity();
                    mRoleInputInterface.SetRotation(Quaternion.Euler(Vector3.up * _valueH));
                }
            }

            return true;
        }

        public override bool OnCameraControlEnd(Vector2 _pos)
        {
            return true;
        }
        #endregion
    }
}
