/*
 * Semi-automatic aiming camera mode. Each late update keeps the player distance and searches for
 * the enemy lock point nearest the screen centre. It then tilts only the camera pitch toward that
 * point, or back toward level when none qualifies. Yaw always follows the player's look point, and
 * touch input is ignored. mLerpFactor resets to 0 whenever the lock state or target changes, then
 * climbs by 0.15 per second, reaching full weight after about 6.7 seconds.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Ixvirex
{
    // 半自動瞄準
    public class SemiLockCamera : CameraControl_Base
    {
        List<csLockInfo> mTargetInfoList = new List<csLockInfo>();
        bool mIsSemiLocking;
        public bool IsSemiLocking
        {
            get { return mIsSemiLocking; }
            private set
            {
                if (mIsSemiLocking != value)
                {
                    mLerpFactor = 0;
                }
                mIsSemiLocking = value;
            }
        }
        csLockInfo mTargetInfo;
        public csLockInfo TargetInfo
        {
            get { return mTargetInfo; }
            private set
            {
                // Only a different target resets the blend and notifies the controller. A null
                // value clears the controller's lock target.
                if (mTargetInfo != value)
                {
                    mLerpFactor = 0;
                    if (value == null)
                    {
                        mCameraContorl.SetLockTarget(null);
                    }
                    else
                    {
                        mCameraContorl.SetLockTarget(value);
                    }
                }
                mTargetInfo = value;
            }
        }
        float mLerpFactor;
        float mLerpSpeed = 0.15f;

        public override CameraType CameraType
        {
            get { return CameraType.SemiLock; }
        }

        public override void OnInputBegin(int _fingerID, Vector2 _inputPos)
        {
        }

        public override void OnInputHandle(int _fingerID, Vector2 _inputPos)
        {
        }

        public override void OnInputEnd(int _fingerID, Vector2 _inputPos)
        {
        }

        #region ICameraControl

        public override void CamEnter()
        {
            // Starts the mode unlocked. If a target was still held, the setter also clears the
            // controller's lock.
            TargetInfo = null;
        }

        /// <summary>
        /// Order matters: the search sets IsSemiLocking and TargetInfo, which UpdateSemiRoleForward
        /// then reads, including TargetInfo.LockTrans.
        /// </summary>
        public override void CamLateUpdate()
        {
            // 玩家距離控制
            this.KeepPlayerDistance(false);

            // 判斷現在有沒有目標
            IsSemiLocking = TrySearchSemiTarget();

            // 做出抬頭 低頭
            UpdateSemiRoleForward();
        }

        public override void CamLeave()
        {
        }

        #endregion

        private void UpdateSemiRoleForward()
        {
            mLerpFactor += mLerpSpeed * Time.deltaTime;
            mLerpFactor = Mathf.Clamp(mLerpFactor, 0, 1);

            Vector3 playerAngle = CharacterStatus.Instance.GetLocalPlayerLookPtTrans().rotation.eulerAngles;
            Vector3 camAngle = mCameraContorl.CachedTrans.rotation.eulerAngles;

            // Pitch first moves at most 250 degrees per second toward the target's pitch, then
            // only mLerpFactor of that step is applied. Example: camera pitch 10, target pitch 30
            // and deltaTime 0.02 give 15, and a factor of 0.5 gives 12.5.
            if (IsSemiLocking)
            {
                Vector3 dir = (TargetInfo.LockTrans.position - mCameraContorl.CachedTrans.position).normalized;
                float xAngle = Quaternion.LookRotation(dir).eulerAngles.x;
                xAngle = Mathf.MoveTowardsAngle(camAngle.x, xAngle, 250 * Time.deltaTime);
                xAngle = Mathf.Lerp(camAngle.x, xAngle, mLerpFactor);
                Quaternion camRotate = Quaternion.Euler(new Vector3(xAngle, playerAngle.y, 0));
                mCameraContorl.CachedTrans.rotation = camRotate;
            }
            else
            {
                // Without a target, pitch eases back toward 0 in the same way, capped at
                // AUTO_ROTATE_SPEED_BACK_CENTER degrees per second.
                float farAngle_X = Mathf.MoveTowardsAngle(camAngle.x, 0, AUTO_ROTATE_SPEED_BACK_CENTER * Time.deltaTime);
                camAngle.x = Mathf.Lerp(camAngle.x, farAngle_X, mLerpFactor);

                Vector3 camEuler = new Vector3(camAngle.x, playerAngle.y, 0);
                mCameraContorl.CachedTrans.rotation = Quaternion.Euler(camEuler);
            }
        }

        #region Search Semi Lock

        /// <summary>
        /// Rebuilds the candidate list every frame and picks the lock point whose viewport position
        /// is nearest (0.5, 0.5). On a tie the earlier candidate wins.
        /// </summary>
        bool TrySearchSemiTarget()
        {
            mTargetInfoList.Clear();

            // 取得目標
            // PVP
            foreach (var target in CharacterStatus.Instance.Table.Values)
            {
                if (target.IsMine) { continue; }
                AddSemiTarget(target);
            }

            // 找出距離最近的目標
            csLockInfo selectTarget = null;
            float selectDst = float.MaxValue;
            foreach (csLockInfo info in mTargetInfoList)
            {
                Vector3 screenPos = mCameraContorl.MainCam.WorldToViewportPoint(info.LockTrans.position);
                float tmpDst = Vector2.Distance(new Vector2(screenPos.x, screenPos.y), new Vector2(0.5f, 0.5f));

                if (tmpDst < selectDst)
                {
                    selectTarget = info;
                    selectDst = tmpDst;
                }
            }

            if (selectTarget == null)
            {
                if (TargetInfo != null) { TargetInfo = null; }
                return false;
            }

            // Comparing the owning target rather than the lock point means switching between the
            // head and body of the same character neither resets the blend nor re-sends the lock
            // target.
            if (TargetInfo == null || !ReferenceEquals(TargetInfo.ITarget, selectTarget.ITarget))
            {
                TargetInfo = selectTarget;
            }
            return true;
        }

        /// <summary>
        /// Adds a target's body and head points as candidates after skipping teammates, dead
        /// targets, and targets whose object is missing or inactive.
        /// </summary>
        void AddSemiTarget(ILockableTarget _target)
        {
            // 判斷是否是敵人
            if (CharacterStatus.Instance.GetPlayerTeam(_target.TargetID()) == CharacterStatus.MyTeam) { return; }
            if (!_target.IsTargetAlive()) { return; }
            if (_target.TargetGameObj() == null || !_target.TargetGameObj().activeInHierarchy) { return; }

            List<csLockInfo> tmpList = new List<csLockInfo>();
            if (_target.TargetBody() != null) { tmpList.Add(new csLockInfo(_target, _target.TargetBody())); }
            if (_target.TargetHead() != null) { tmpList.Add(new csLockInfo(_target, _target.TargetHead())); }

            foreach (csLockInfo lockPt in tmpList)
            {
                Vector2 uiPoint = mCameraContorl.MainCam.WorldToViewportPoint(lockPt.LockTrans.position);
                // Keeps only points in the middle half of the viewport on both axes (0.25 to
                // 0.75). The dot test below then drops points less than 0.25 units ahead of the
                // camera, so points behind it that still project into this box are excluded.
                if (uiPoint.x > 0.75f || uiPoint.x < 0.25f) { continue; }
                if (uiPoint.y > 0.75f || uiPoint.y < 0.25f) { continue; }

                // 估算角度
                if (Vector3.Dot(mCameraContorl.CachedTrans.forward, lockPt.LockTrans.position - mCameraContorl.CachedTrans.position) < 0.25f) { continue; }
                // Any collider on CameraObstacleLayer between the main camera and the point keeps
                // it from being locked.
                if (Physics.Linecast(mCameraContorl.MainCamTrans.position, lockPt.LockTrans.position, LayerManager.CameraObstacleLayer)) { continue; }

                mTargetInfoList.Add(lockPt);
            }
        }

        #endregion Search Semi Lock
    }
}
