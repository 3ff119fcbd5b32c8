/*
 * Default free-aim mode. Dragging turns the camera, with yaw limits while the local player leans
 * on a wall, and each late update keeps the camera at its distance from the player. When the
 * manager's target search succeeds for the current weapon's ranges, the mode hands over to
 * lock-enemy.
 */
using UnityEngine;

namespace Ixvirex
{
    /// <summary>
    /// 自由轉向攝影機 - 繼承攝影機控制類別
    /// </summary>
    public class FreeRotateCamera : CameraControl_Base
    {

        #region 實作攝影機控制類別

        public override CameraType CameraType
        {
            get { return CameraType.FreeRotate; }
        }

        public override void OnInputBegin(int _fingerID, Vector2 _inputPos)
        {
        }

        public override void OnInputHandle(int _fingerID, Vector2 _inputPos)
        {
            // 攝影機處理手勢

            RightScreenControl _ctrl = mCameraContorl.RightControl();

            // Yaw is applied only when the right-screen control lets input drive the camera; the
            // pitch and roll steps below run in every case.
            if (_ctrl == RightScreenControl.CamRotOnly || _ctrl == RightScreenControl.CamControlRole)
            {
                // When there is an against zone, limits are measured from the zone's forward:
                // AgainstL allows 5 degrees right and 36 left, and AgainstR the reverse.
                Vector3 _checkDir = mCameraContorl.AgainstZoneNow == null ? Vector3.zero : mCameraContorl.AgainstZoneNow.transform.forward;
                float _rightRot = mCameraContorl.AgainstZoneNow == null ? 0 : 36f;
                Role.RolePose _nowPose = CharacterStatus.Instance.GetLocalPlayerRolePose();
                // Poses not listed here get no yaw from input.
                switch (_nowPose)
                {
                    case Role.RolePose.AgainstL:  // 靠左牆可右邊較多  // 左邊角度微調
                        ControlRotHorizontal(5, _rightRot, _checkDir);
                        break;
                    case Role.RolePose.AgainstR:  // 靠右牆可左邊較多  // 右邊角度微調
                        ControlRotHorizontal(_rightRot, 5, _checkDir);
                        break;
                    case Role.RolePose.Stand:
                    case Role.RolePose.CrouchL:
                    case Role.RolePose.CrouchR:
                        ControlRotHorizontal(0, 0, Vector3.zero);
                        break;
                }
            }

            ControlRotVertical();
            UpdateFixedRotZ();
        }

        public override void OnInputEnd(int _fingerID, Vector2 _inputPos)
        {
        }

        public override void CamEnter()
        {
        }

        public override void CamLateUpdate()
        {
            bool _isPlayerRotCenter = false;
            // Non-standing poses base the offset correction on the look point's forward (see
            // KeepPlayerDistance).
            if (mFollowFrame != null)
                _isPlayerRotCenter = mFollowFrame.CurRolePose != Role.RolePose.Stand;

            KeepPlayerDistance(_isPlayerRotCenter);

            // The yaw follows the role's facing only while the role drives the camera.
            if (mCameraContorl.RightControl() == RightScreenControl.RoleControlCam)
            {
                UpdateRoleForward();
            }

            // The camera has already been placed this frame before the switch happens; the last
            // argument here is true, while SniperCamera passes false.
            if (mCameraContorl.TrySearchTarget(mAttackManager.Weapon.WData.BaseRange,
                mAttackManager.Weapon.WData.LockDecreasingRange, mCameraContorl.ViewPortRange, true))
            {
                mCameraContorl.SwitchCamera(CameraType.LockEnemy);
            }
        }

        public override void CamLeave()
        {
        }
        #endregion
    }
}
