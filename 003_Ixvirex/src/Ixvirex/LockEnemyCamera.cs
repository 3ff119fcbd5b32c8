/*
 * Auto-aim mode that turns the camera toward the manager's lock target. Pull strength builds in
 * mLerpFactor: it grows each frame, resets when a new target is announced, halves when a ranged
 * weapon enters PoseReady, and full lock starts once the camera is aligned with the same target as
 * the frame before. CamEnter subscribes to the manager's lock-target event and CamLeave
 * unsubscribes, so the two must stay paired. Dragging toward the target strengthens the lock, a
 * long drag suspends it, and losing the target returns to free rotation.
 */
using UnityEngine;

namespace Ixvirex
{
	/// <summary>
	/// 自動瞄準攝影機 - 繼承攝影機控制類別
	/// </summary>
	public class LockEnemyCamera : CameraControl_Base
	{
		/// <summary>
		/// These are the per-second growth rates of mLerpFactor: slow during partial lock, fast
		/// once full lock is reached.
		/// </summary>
		public const float LERP_SPEED = 0.1f;
		public const float LERP_SPEED_LOCK = 2.0f;

		/// <summary>
		/// mLerpFactor is the blend weight that GetLockLerp returns; GetLockLerp clamps it to 0..1.
		/// </summary>
		private bool mIsFullLock = false;
		private float mLerpFactor = 0f;

		/// <summary>
		/// The previous frame's state, so FireResetLerp reacts only on the change into PoseReady.
		/// mLastTarget holds the previous frame's target and is compared by reference.
		/// </summary>
		private AttackManager.AttackStatus mLastAttackStatus = AttackManager.AttackStatus.Idle;
        private ILockableTarget mLastTarget = null;

        private float mLockBeginTime = 0.0f;

		/// <summary>
		/// Both branches return 0, so the time condition in OnInputHandle always holds.
		/// </summary>
		private float mLockQuitTime
		{
			get
			{
				if (mIsFullLock)
					return 0.0f;

				return 0f;
			}
		}

		/// <summary>
		/// Both branches return 15 in input-position units, whatever the lock state.
		/// </summary>
		private float mLockQuitDistance
		{
			get
			{
				if (mIsFullLock)
					return 15f;

				return 15f;
			}
		}

		#region 實作攝影機控制類別

		public override CameraType CameraType
		{
			get { return CameraType.LockEnemy; }
		}

		public override void OnInputBegin(int _fingerID, Vector2 _inputPos)
		{
			//// 玩家開始觸控螢幕的時間
			mLockBeginTime = Time.time;
		}

		public override void OnInputHandle(int _fingerID, Vector2 _inputPos)
		{
            if (mCameraContorl == null || mCameraContorl.MainCam == null || mCameraContorl.LockTarget == null || mCameraContorl.LockTarget.LockTrans == null)
                return;

			// 如果玩家是雙擊鏡頭鎖定的 可以直接放開 不用掛超久（快速鎖定）
			if (!mIsFullLock)
			{
				// 檢查玩家準星方向與準心對齊敵人的方向是否一致
                Vector3 _lookPos = mCameraContorl.LockTarget.LockTrans.position;
				// Takes the screen direction from the viewport centre to the target and compares
				// it with the drag direction. A dot of 0.75 or more (within about 41 degrees)
				// counts as dragging toward the target: it adds 2 per second to the pull and skips
				// the release check. A zero drag gives a dot of 0 and falls through to the release
				// check.
				Vector2 _lockTargetDire = ((Vector2)mCameraContorl.MainCam.WorldToViewportPoint(_lookPos) - new Vector2(0.5f, 0.5f)).normalized;
				Vector2 _inputDire = (mCameraContorl.InputPos - mCameraContorl.LastInputPos).normalized;
				
				// 允許鏡頭瞄準誤差數值
				if (Vector2.Dot(_lockTargetDire, _inputDire) >= 0.75f)
				{
					mLerpFactor += 2 * Time.deltaTime;
					return;
				}
			}

			// Release needs one frame's drag of at least the quit distance. During full lock the
			// toward-target check above is skipped, so any drag that long releases the lock.
			bool _checkQuitTime = (Time.time - mLockBeginTime) >= mLockQuitTime;
			bool _checkSlipDis = Vector2.Distance(mCameraContorl.LastInputPos, mCameraContorl.InputPos) >= mLockQuitDistance;

            if (_checkQuitTime && _checkSlipDis)
			{
				// 脫離自動瞄準
                mCameraContorl.TempCloseLock(0.30f);
			}
		}

		public override void OnInputEnd(int _fingerID, Vector2 _inputPos)
		{
		}

		public override void CamEnter()
		{
			// 初始化目標鎖定
			ResetLock();
			// 設定玩家開始觸控螢幕的時間
			mLockBeginTime = Time.time;

			// This mode never calls UpdateRoleForward, which is what clears this flag in the other
			// modes.
			mCameraContorl.IsFixingRoleFace = false;

            // 註冊鎖定目標事件
            CameraControlManager.Event_LockTarget += OnNewTarget;
        }

		public override void CamLateUpdate()
        {
            bool _isPlayerRotCenter = false;
            if (mFollowFrame != null)
                _isPlayerRotCenter = mFollowFrame.CurRolePose != Role.RolePose.Stand;

            KeepPlayerDistance(_isPlayerRotCenter);
			// Runs before the target update, so a fire pose this frame weakens the pull before it
			// is applied.
			FireResetLerp();

			// This is the same search as in FreeRotateCamera; if it fails, this mode hands back to
			// free rotation.
			if (mCameraContorl.TrySearchTarget(mAttackManager.Weapon.WData.BaseRange,
				mAttackManager.Weapon.WData.LockDecreasingRange, mCameraContorl.ViewPortRange, true))
			{
				// 有目標時處理目標位置旋轉
				UpdateLockTarget();
			}
			else
			{
				// 回到自由瞄準
				mCameraContorl.SwitchCamera(CameraType.FreeRotate);
			}
		}

		public override void CamLeave()
		{
            // 結束時 取消註冊鎖定目標事件
            CameraControlManager.Event_LockTarget -= OnNewTarget;
		}

        /// <summary>
        /// With the QuickAim buff the pull is not reset, since GetLockLerp returns 1 anyway in that
        /// case.
        /// </summary>
        private void OnNewTarget(ILockableTarget _target)
        {
            // 新目標出現 生成緩衝速度 - 超忍 帶buff 不判斷此

            if (QuickAimBuff())
                return;

            ResetLock();
        }

		/// <summary>
		/// 更新目標鎖定位置和旋轉 - 碰撞判斷用
		/// </summary>
		private void UpdateLockTarget()
		{
			// 計算攝影機需要旋轉的角度
			Transform _targetTrans = mCameraContorl.LockTarget.LockTrans;
			// Relies on the successful TrySearchTarget just before it to have set LockTarget.
			Vector3 _lookDir = (_targetTrans.position - mCameraContorl.CachedTrans.position).normalized;

			// 目標相同 補正速度 直接完全對齊
			if (!mIsFullLock && CheckFullLock(mCameraContorl.CachedTrans.forward, _lookDir))
				mIsFullLock = true;

            Quaternion _lookRot = Quaternion.LookRotation(_lookDir);
            // The turn is capped at GetLockSpeed degrees per second and then blended by
            // GetLockLerp. A ranged weapon without the buff turns at most about 2.5 degrees per
            // frame at 60 fps, scaled again by the factor.
            Quaternion _lerpRot_ = Quaternion.RotateTowards(mCameraContorl.CachedTrans.rotation, _lookRot, GetLockSpeed() * Time.deltaTime);

            mCameraContorl.CachedTrans.rotation = Quaternion.Lerp(mCameraContorl.CachedTrans.rotation, _lerpRot_, GetLockLerp());

            // Stored after rotating, so the next frame's CheckFullLock can tell whether the target
            // has changed.
            mLastTarget = mCameraContorl.LockTarget.ITarget;
		}

        private void ResetLock()
        {
            mIsFullLock = false;
            // From 0.05 at LERP_SPEED 0.1, the factor takes 9.5 seconds to reach 1 without full
            // lock or toward-target drags.
            mLerpFactor = 0.05f;
        }

		/// <summary>
		/// 開火時重置補正程度
		/// </summary>
		private void FireResetLerp()
		{
			// Fires once, on the frame the state changes into PoseReady; melee weapons are
			// excluded. Example: a factor of 0.6 becomes 0.3, and full lock is dropped.
			if (mAttackManager.AttackState != mLastAttackStatus && 
			    mAttackManager.AttackState == AttackManager.AttackStatus.PoseReady &&
			    mAttackManager.Weapon.WeaponType != WeaponType.Meele)
			{
				mIsFullLock = false;
				mLerpFactor *= 0.5f;
			}
			mLastAttackStatus = mAttackManager.AttackState;
		}

		/// <summary>
		/// 檢查是否攝影機和將左向量完全對齊
		/// </summary>
		/// <returns><c>true</c> 是 <c>false</c> 否.</returns>
		/// <param name="_formDir">攻擊攝影機.</param>
		/// <param name="_checkDir">向量.</param>
		private bool CheckFullLock(Vector3 _formDir, Vector3 _checkDir)
		{
			// Needs the camera within about 3.6 degrees of the target direction and the same
			// target object as last frame. On the first frame after a target change mLastTarget
			// still holds the old target, so full lock cannot begin then.
			return Vector3.Dot(_formDir, _checkDir) >= 0.998f && System.Object.ReferenceEquals(mLastTarget, mCameraContorl.LockTarget.ITarget);
		}

		/// <summary>
		/// 取得鎖定速度
		/// </summary>
		/// <returns>鎖定速度</returns>
		private float GetLockSpeed()
		{
			// Melee turns at up to 1500 degrees per second; ranged turns at 75 with QuickAim and
			// 150 without it.
			if (mAttackManager.Weapon.WeaponType == WeaponType.Meele)
				return AUTO_ROTATE_SPEED_LOCK * 10;

			return QuickAimBuff() ? AUTO_ROTATE_SPEED_LOCK * 0.5f : AUTO_ROTATE_SPEED_LOCK;
		}

        private float GetLockLerp()
        {
            // With QuickAim the blend weight is 1, so only the RotateTowards cap limits the turn.
            if (QuickAimBuff())
                return 1f;

            float _spd = mIsFullLock ? LERP_SPEED_LOCK : LERP_SPEED;
            // Grows on every call, so the pull increases with time spent locked. The 2-per-second
            // boost from OnInputHandle is unclamped until it reaches this clamp.
            mLerpFactor += _spd * Time.deltaTime;
            mLerpFactor = Mathf.Clamp(mLerpFactor, 0f, 1f);
            return mLerpFactor;
        }

        private bool QuickAimBuff()
        {
            // Checks the buff on the local player, not on the followed player ID.
            return CharacterStatus.Instance.HasBuff(CharacterStatus.Instance.MinePlayerID, BuffStatus.QuickAim);
        }
		#endregion
	}
}
