/*
 * Shared base for the camera modes, plus a small holder that pairs a lockable target with the
 * transform to aim at. Each mode subclass implements the input callbacks and the
 * Enter/LateUpdate/Leave lifecycle. Subclasses reach the camera manager, attack state and followed
 * player through base properties that return null or zero when a singleton is missing.
 * SetFollowPlayer stores the followed operator, frame and ID that the protected helpers use. The
 * helpers all move the manager's cached camera transform: KeepPlayerDistance places it,
 * ControlRotHorizontal and ControlRotVertical apply drag input, UpdateFixedRotZ clears roll, and
 * UpdateRoleForward eases the yaw toward the role's facing.
 */
using Ixvirex.Role;
using UnityEngine;

namespace Ixvirex
{
    /// <summary>
    /// The target is fixed at construction; only the aim transform can be swapped later, through
    /// ChangeLockTrans.
    /// </summary>
    public class csLockInfo
    {
        public ILockableTarget ITarget { get; private set; }

        public Transform LockTrans { get; private set; }

        public csLockInfo(ILockableTarget _target, Transform _lockTrans)
        {
            ITarget = _target;
            LockTrans = _lockTrans;
        }

        public void ChangeLockTrans(Transform _lockTrans)
        {
            LockTrans = _lockTrans;
        }

    }

    /// <summary>
    /// 攝影機方法 - 基底類別
    /// </summary>
    public abstract class CameraControl_Base
    {

        /// <summary>
        /// Subclasses use AUTO_ROTATE_SPEED_LOCK as a degrees-per-second cap for
        /// Quaternion.RotateTowards, multiplied by Time.deltaTime.
        /// </summary>
        public const float AUTO_ROTATE_SPEED_LOCK = 150;
        public const float AUTO_ROTATE_SPEED_BACK_CENTER = 650;
        public const float AUTO_ROTATE_SPEED_BACK_BUFFER = 800;
        public const float AUTO_ROTATE_SPEED_SNIPER_LOCK = 150;
        public const float AUTO_ROTATE_SPEED_SEMILOCK = 250;

        /// <summary>
        /// 攝影機種類
        /// </summary>
        public abstract CameraType CameraType { get; }

        protected CharacterOperator mFollowOp = null;

        protected NetworkFrame mFollowFrame = null;

        protected int mFollowID;

        /// <summary>
        /// 六芒星攝影機控制器
        /// </summary>
        protected CameraControlManager mCameraContorl
        {
            get
            {
                if (!MonoSingletonBase<CameraControlManager>.IsExists)
                    return null;

                return CameraControlManager.Instance;
            }
        }

        /// <summary>
        /// 攝影機對齊點
        /// </summary>
        protected Transform mCamPointTrans
        {
            get
            {
                // Null until SetFollowPlayer receives a non-null status; KeepPlayerDistance and
                // UpdateRoleForward return early while it is null.
                if (mFollowOp == null)
                    return null;

                return mFollowOp.RoleLookPt;
            }
        }

        /// <summary>
        /// 攻擊管理器
        /// </summary>
        protected AttackManager mAttackManager
        {
            get
            {
                if (!MonoSingletonBase<AttackManager>.IsExists)
                    return null;

                return AttackManager.Instance;
            }
        }

        /// <summary>
        /// 攝影機狙擊倍率視角 - 用於數值微調
        /// </summary>
        protected Vector3 mCamSniperScopeFix
        {
            get
            {
                // If any of the three singletons is missing, the offset is zero.
                if (mCameraContorl == null || mAttackManager == null || !MonoSingletonBase<CharacterStatus>.IsExists)
                    return Vector3.zero;

                // The 0.15 upward offset applies only in sniper mode with the scope on, and only
                // when nothing on CameraObstacleLayer lies between the player's look point and
                // shoot point; otherwise the camera ray starts at the look point itself.
                if (mCameraContorl.CameraType == CameraType.Sniper && mAttackManager.IsSniperScopeOn)
                {
                    Vector3 _viewOrigin = CharacterStatus.Instance.GetLocalPlayerLookPoint();
                    Vector3 _viewEnd = CharacterStatus.Instance.GetLocalPlayerShootPoint();
                    if (!Physics.Linecast(_viewOrigin, _viewEnd, LayerManager.CameraObstacleLayer))
                    {
                        return new Vector3(0, 0.15f, 0);
                    }
                }

                return Vector3.zero;
            }
        }

        /// <summary>
        /// 攝影機Y軸固定角度限制
        /// </summary>
        protected float mYLookLimit
        {
            get
            {
                // This is a fixed 10 degrees. ControlRotVertical treats 0 as pitch disabled, so
                // setting it to 0 would turn off vertical input.
                return 10f;
            }
        }

        /// <summary>
        /// 攝影機Y軸轉動速度
        /// </summary>
        protected float mRotSpeedY
        {
            // Gives degrees per unit of input movement. With the scope on it uses the manager's
            // sniper speed; when idle it uses mouse sensitivity; in any other attack state it
            // scales sensitivity by the weapon's FireRotSpeedRatio. Unlike the properties above,
            // it assumes AttackManager and CameraControlManager exist.
            get
            {
                // 對應不同模式 調整轉動速度
                if (mAttackManager.IsSniperScopeOn)
                    return mCameraContorl.RotSpeed_Sniper;
                else
                {
                    // 非射擊狀態
                    if (mAttackManager.AttackState == AttackManager.AttackStatus.Idle)
                        return SystemSettings.MouseSensitivity;
                    else
                        return SystemSettings.MouseSensitivity * mAttackManager.Weapon.WData.FireRotSpeedRatio;
                }

            }
        }

        /// <summary>
        /// 攝影機X軸轉動速度
        /// </summary>
        protected float mRotSpeedX
        {
            get
            {
                // Both axes share one speed, so changing the Y speed also changes the X speed.
                return mRotSpeedY;
            }
        }

        public void SetFollowPlayer(CharacterStatus.PlayerStatus _followStatus)
        {
            // A null status keeps the previous follow target.
            if (_followStatus != null)
            {
                mFollowOp = _followStatus.CharacterOper;
                mFollowFrame = _followStatus.Frame;
                mFollowID = _followStatus.PlayerID;
            }
        }

        #region 通用介面

        /// <summary>
        /// 攝影機觸碰螢幕開始 - 外部呼叫
        /// </summary>
        public abstract void OnInputBegin(int _fingerID, Vector2 _inputPos);

        /// <summary>
        /// 攝影機觸碰螢幕更新 - 外部呼叫
        /// </summary>
        public abstract void OnInputHandle(int _fingerID, Vector2 _inputPos);

        /// <summary>
        /// 攝影機觸碰螢幕結束 - 外部呼叫
        /// </summary>
        public abstract void OnInputEnd(int _fingerID, Vector2 _inputPos);

        /// <summary>
        /// 攝影機進入時
        /// </summary>
        public abstract void CamEnter();

        /// <summary>
        /// 攝影機更新位置 - 外部呼叫
        /// </summary>
        public abstract void CamLateUpdate();

        /// <summary>
        /// 攝影機離開時
        /// </summary>
        public abstract void CamLeave();

        #endregion

        #region 共用操作方法

        /// <summary>
        /// 使攝影機與玩家距離保持一樣
        /// </summary>
        protected void KeepPlayerDistance(bool _isPlayerRotCenter = false)
        {
            // 算是測試 讓攝影機更自然

            if (mCamPointTrans == null)
                return;

            // This is the direction of the ray through the viewport centre, which is the camera's
            // look direction.
            Vector3 _camDire = mCameraContorl.MainCam.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0)).direction;

            // When the player is the rotation centre, the correction is the negated difference
            // between the look direction and the look point's forward. Otherwise only the negated
            // vertical part of the look direction is used; for example, looking down with y = -0.3
            // gives a correction of (0, 0.3, 0).
            Vector3 _correctDir;
            if (_isPlayerRotCenter)
                _correctDir = (_camDire - mCamPointTrans.forward) * -1;
            else
                _correctDir = new Vector3(0, _camDire.y, 0) * -1;

            // CamPlayerDir is rotated into the look point's frame and the correction is added. The
            // result is not renormalized, but Ray normalizes its direction, so the distance below
            // is measured correctly along it.
            Vector3 _myCamFireDire = (mCamPointTrans.rotation * mCameraContorl.CamPlayerDir) + _correctDir;
            Vector3 _camPosFix_ = Vector3.zero;
            Ray _camToPlayerRay_ = new Ray(mCamPointTrans.position + (mCamPointTrans.rotation * mCamSniperScopeFix), _myCamFireDire);
            RaycastHit _rayHit_;
            // Casts a sphere of radius 0.2 up to CamPlayerDis against camera obstacles. On a hit,
            // the camera target sits 0.2 out from the hit point along the surface normal, keeping
            // it in front of the wall. With no hit, it sits at the full CamPlayerDis along the
            // ray.
            if (Physics.SphereCast(_camToPlayerRay_, 0.2f, out _rayHit_, mCameraContorl.CamPlayerDis, LayerManager.CameraObstacleLayer))
            {
                _camPosFix_ = new Ray(_rayHit_.point, _rayHit_.normal).GetPoint(0.2f);
            }
            else
            {
                _camPosFix_ = _camToPlayerRay_.GetPoint(mCameraContorl.CamPlayerDis);
            }

            // Eases toward the target position by CameraMoveLerp on each call instead of snapping;
            // at 0.5, half of the remaining gap closes per frame.
            Vector3 _newPos = Vector3.Lerp(mCameraContorl.CachedTrans.position, _camPosFix_, mCameraContorl.CameraMoveLerp);
            mCameraContorl.CachedTrans.position = _newPos;
        }

        /// <summary>
        /// 處理鏡頭左右轉動
        /// </summary>
        protected virtual void ControlRotHorizontal(float _rightLimit, float _leftLimit, Vector3 _fixDir)
        {
            // Only the horizontal input delta since the last input position counts; with zero
            // movement there is no rotation.
            float _moveDis = (mCameraContorl.InputPos - mCameraContorl.LastInputPos).x;
            if (_moveDis == 0)
                return;

            float _rotY = mRotSpeedY * _moveDis;

            // When both limits are zero, yaw is unlimited. Otherwise the next yaw is measured from
            // _fixDir's yaw with Mathf.DeltaAngle (range -180..180). A rightward step is refused
            // at or past _rightLimit and a leftward step at or past -_leftLimit, while steps back
            // toward the centre are still allowed. Example: fix yaw 90, current yaw 120, step +10
            // gives 40, which is at least a limit of 36, so the step is refused.
            if (_rightLimit != 0f || _leftLimit != 0f)
            {
                float _fixDirAngle = Quaternion.LookRotation(_fixDir).eulerAngles.y;
                float _yNow = mCameraContorl.CachedTrans.eulerAngles.y;
                float _yNext = Mathf.DeltaAngle(_fixDirAngle, _yNow + _rotY);
                if (_rotY > 0)
                {
                    if (_yNext >= _rightLimit)
                        return;
                }
                else if (_rotY < 0)
                {
                    if (_yNext <= _leftLimit * -1)
                        return;
                }
            }

            // Multiplying on the right turns about the camera's local up axis; callers then call
            // UpdateFixedRotZ to clear any roll.
            mCameraContorl.CachedTrans.rotation = mCameraContorl.CachedTrans.rotation * Quaternion.Euler(Vector3.up * _rotY);

        }

        /// <summary>
        /// 處理鏡頭上下轉動
        /// </summary>
        protected void ControlRotVertical()
        {
            if (mYLookLimit == 0)
                return;

            float _moveDis = (mCameraContorl.InputPos - mCameraContorl.LastInputPos).y;
            if (_moveDis == 0)
                return;

            // 往上滑為向下轉 所以要多*-1
            float _rotX = mRotSpeedX * _moveDis * -1;
            // localEulerAngles.x lies in 0..360, so looking down reads as small values and looking
            // up as values near 360. Downward steps stop once x is above 10 and below 180; upward
            // steps stop once x is below 350 and at least 180. The check uses the current angle,
            // so one step can pass the limit before further steps that way are refused.
            float _xNowAngle = mCameraContorl.CachedTrans.localEulerAngles.x;

            if (_rotX > 0)
            {
                if (_xNowAngle > mYLookLimit && _xNowAngle < 180)
                    return;
            }
            else if (_rotX < 0)
            {
                if (_xNowAngle < 360 - mYLookLimit && _xNowAngle >= 180)
                    return;
            }

            // Turns about the camera's local right axis.
            mCameraContorl.CachedTrans.rotation = mCameraContorl.CachedTrans.rotation * Quaternion.Euler(Vector3.right * _rotX);

        }

        /// <summary>
        /// 更新鏡頭z軸固定
        /// </summary>
        protected void UpdateFixedRotZ()
        {
            // Rebuilds the rotation from its Euler x and y with z set to 0, which removes roll
            // left by combining local yaw and pitch.
            Vector3 _euler = mCameraContorl.CachedTrans.rotation.eulerAngles;
            mCameraContorl.CachedTrans.rotation = Quaternion.Euler(new Vector3(_euler.x, _euler.y, 0));
        }

        /// <summary>
        /// Eases the camera's yaw toward the look point's yaw by CameraRotLerp, keeping the
        /// camera's pitch and zero roll. While IsFixingRoleFace is set, the flag is cleared once
        /// the flattened camera forward is within about 3.6 degrees of the look point's forward
        /// (dot of at least 0.998).
        /// </summary>
        protected virtual void UpdateRoleForward()
        {
            try
            {
                if (mCamPointTrans == null)
                    return;

                Vector3 _targetRotEuler = mCamPointTrans.rotation.eulerAngles;
                Vector3 _camRotEuler = mCameraContorl.CachedTrans.rotation.eulerAngles;
                Quaternion _targetRot = Quaternion.Euler(new Vector3(_camRotEuler.x, _targetRotEuler.y, 0));

                Quaternion _newRot = Quaternion.Lerp(mCameraContorl.CachedTrans.rotation, _targetRot, mCameraContorl.CameraRotLerp);

                mCameraContorl.CachedTrans.rotation = _newRot;

                if (mCameraContorl.IsFixingRoleFace)
                {
                    Vector3 _camDir = mCameraContorl.CachedTrans.forward;
                    _camDir.y = 0;
                    if (Vector3.Dot(_camDir.normalized, mCamPointTrans.forward) >= 0.998f)
                    {
                        mCameraContorl.IsFixingRoleFace = false;
                    }
                }
            }
            catch 
            {
                // Any exception, such as a missing manager, is logged and this frame's update is
                // skipped rather than thrown further.
                DebugHelper.LogWarning("Camera update role forward error!");
            }
        }

        #endregion

    }
}
