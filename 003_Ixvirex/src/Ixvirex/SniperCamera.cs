/*
 * Scoped sniper mode. With the scope on, the field of view narrows toward SniperFOV, and a target
 * search may set a lock that slowly pulls the camera toward the target; with the scope off, the
 * FOV returns to 40 and any lock is cleared. A drag past a small distance suspends the lock.
 * Dragging turns the camera with the same wall-lean yaw limits as free rotation, but pitch changes
 * only while unlocked. CamEnter and CamLeave pair a subscription to role-alive changes, which
 * drops the lock when the locked player stops being alive.
 */
using UnityEngine;

namespace Ixvirex
{
    /// <summary>
    /// 狙擊攝影機 - 繼承攝影機控制類別
    /// </summary>
    public class SniperCamera : CameraControl_Base
    {
        /// <summary>
        /// 原始數值視野
        /// </summary>
        public const float NORMAL_FOV = 40f;

        /// <summary>
        /// 最大數值視野
        /// </summary>
        private const float SNIPER_FOV = 25;

        /// <summary>
        /// 輔助瞄準下 原始數值視野
        /// </summary>
        private const float AUTO_SNIPER_FOV = 30f;

        /// <summary>
        /// The field initializer reads SniperFOV once, at construction. With 25 the speed is 15 *
        /// 6.25 = 93.75 FOV degrees per second; with 30 it is 62.5. Either way the full zoom takes
        /// 0.16 seconds.
        /// </summary>
        private float mScopeSpeed = Mathf.Abs(NORMAL_FOV - SniperFOV) * 6.25f;

        /// <summary>
        /// At 0.30 per second while locked, the factor takes about 3.3 seconds to reach 1.
        /// </summary>
        private float mLerpFactor = 0.0f;
        private float mLerpSpeed = 0.30f;

        /// <summary>
        /// 是否狙擊鎖定中
        /// </summary>
        public bool IsScopeLock
        {
            get
            {
                // Locked means the manager has any lock target, whatever the scope state.
                return (mCameraContorl.LockTarget != null);
            }
        }

        public static float SniperFOV
        {
            get
            {
                // ScopeCanFire weapons use the wider 30 FOV; all other weapons, or a missing
                // AttackManager, use 25.
                if (MonoSingletonBase<AttackManager>.IsExists)
                {
                    WeaponControlType _ctrlType = MonoSingletonBase<AttackManager>.Instance.WeaponControl.ControlType;
                    if (_ctrlType == WeaponControlType.ScopeCanFire)
                    {
                        return AUTO_SNIPER_FOV;
                    }
                }

                return SNIPER_FOV;
            }
        }

        #region 實作攝影機控制類別

        public override CameraType CameraType
        {
            get { return CameraType.Sniper; }
        }

        public override void OnInputBegin(int _fingerID, Vector2 _inputPos)
        {
        }

        public override void OnInputHandle(int _fingerID, Vector2 _inputPos)
        {
            float _moveDis = Vector2.Distance(mCameraContorl.InputPos, mCameraContorl.LastInputPos);
            // A drag longer than 15% of the role controller's rotate threshold suspends the lock
            // for 0.20; smaller movements keep it.
            if (_moveDis > RoleController.THRESHOLD_ROTATE_DISTANCE * 0.15f)
            {
                mCameraContorl.TempCloseLock(0.20f);
            }

            // While locked, pitch input is ignored, but yaw below still applies.
            if (!IsScopeLock)
                ControlRotVertical();

            RightScreenControl _ctrl = mCameraContorl.RightControl();

            if (_ctrl == RightScreenControl.CamRotOnly || _ctrl == RightScreenControl.CamControlRole)
            {
                Vector3 _checkDir = mCameraContorl.AgainstZoneNow == null ? Vector3.zero : mCameraContorl.AgainstZoneNow.transform.forward;
                float _rightRot = mCameraContorl.AgainstZoneNow == null ? 0 : 36f;
                Role.RolePose _nowPose = CharacterStatus.Instance.GetLocalPlayerRolePose();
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

            UpdateFixedRotZ();
        }

        public override void OnInputEnd(int _fingerID, Vector2 _inputPos)
        {
        }

        public override void CamEnter()
        {
            // Starts with no lock target; the subscription added here is removed in CamLeave.
            mCameraContorl.SetLockTarget(null);
            CharacterStatus.Event_RoleAliveChanged += OnRoleAliveChange;
        }

        public override void CamLateUpdate()
        {
            // The search runs only with the scope on, and its bool result is unused; UpdateCamLock
            // reads LockTarget afterward instead.
            if (mAttackManager.IsSniperScopeOn)
            {
                mCameraContorl.TrySearchTarget(mAttackManager.Weapon.WData.BaseRange,
                    mAttackManager.Weapon.WData.LockDecreasingRange, mCameraContorl.ViewPortRange, false);
            }

            bool _isPlayerRotCenter = false;
            if (mFollowFrame != null)
                _isPlayerRotCenter = mFollowFrame.CurRolePose != Role.RolePose.Stand;

            KeepPlayerDistance(_isPlayerRotCenter);

            // Lock rotation runs after positioning. UpdateCamParam then clears the lock whenever
            // the scope is off.
            UpdateCamLock();
            UpdateCamParam();
        }

        public override void CamLeave()
        {
            // 鏡頭縮放復原
            if (mCameraContorl.MainCam != null)
                mCameraContorl.MainCam.fieldOfView = NORMAL_FOV;

            // 移除Target對象
            mCameraContorl.SetLockTarget(null);

            // Unlike the gradual change in UpdateCamParam, the FOV above is restored at once.
            CharacterStatus.Event_RoleAliveChanged -= OnRoleAliveChange;
        }
        #endregion

        /// <summary>
        /// 更新攝影機鎖定目標
        /// </summary>
        private void UpdateCamLock()
        {
            if (IsScopeLock)
            {
                mLerpFactor += mLerpSpeed * Time.deltaTime;
                mLerpFactor = Mathf.Clamp(mLerpFactor, 0f, 1f);

                // Uses the same RotateTowards-then-Lerp steps as LockEnemyCamera, capped at 150
                // degrees per second and weighted by the growing factor.
                Vector3 _lookDir = (mCameraContorl.LockTarget.LockTrans.position - mCameraContorl.CachedTrans.position).normalized;
                Quaternion _lookRot = Quaternion.LookRotation(_lookDir);
                Quaternion _lerpRot_ = Quaternion.RotateTowards(mCameraContorl.CachedTrans.rotation, _lookRot, AUTO_ROTATE_SPEED_LOCK * Time.deltaTime);
                mCameraContorl.CachedTrans.rotation = Quaternion.Lerp(mCameraContorl.CachedTrans.rotation, _lerpRot_, mLerpFactor);
            }
            else
            {
                // Without a lock, the yaw follows the role only while the role drives the camera.
                if (mCameraContorl.RightControl() == RightScreenControl.RoleControlCam)
                {
                    UpdateRoleForward();
                }

                // Reset so that each new lock starts from zero pull.
                mLerpFactor = 0.0f;
            }
        }

        /// <summary>
        /// 更新攝影機視野和速度
        /// </summary>
        private void UpdateCamParam()
        {
            float _destinationFieldOfView = mAttackManager.IsSniperScopeOn ? SniperFOV : NORMAL_FOV;
            // MoveTowards changes the FOV by at most mScopeSpeed per second and never overshoots
            // the destination.
            mCameraContorl.MainCam.fieldOfView = Mathf.MoveTowards(mCameraContorl.MainCam.fieldOfView, _destinationFieldOfView, mScopeSpeed * Time.deltaTime);

            // 鏡頭解除鎖定狙擊
            if (!mAttackManager.IsSniperScopeOn)
                mCameraContorl.SetLockTarget(null);
        }

        /// <summary>
        /// Events for other players are ignored; only a non-ALIVE state for the locked target's ID
        /// clears the lock.
        /// </summary>
        private void OnRoleAliveChange(int _playerID, CharacterStatus.PlayerStatus.AliveState _aliveState)
        {
            // 如果沒有鎖定什麼 不用處理
            if (mCameraContorl.LockTarget == null)
                return;

            // 死的不是鎖定目標 不用處理
            if (mCameraContorl.LockTarget.ITarget.TargetID() != _playerID)
                return;

            // 死掉
            if (_aliveState != CharacterStatus.PlayerStatus.AliveState.ALIVE)
            {
                // 解除鎖定目標
                mCameraContorl.SetLockTarget(null);
            }
        }
    }
}
