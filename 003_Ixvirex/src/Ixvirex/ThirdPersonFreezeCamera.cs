/*
 * Input-free third-person mode. Each late update keeps the camera at its distance from the player
 * and slowly turns its yaw toward the look point's facing. It repeats the base forward logic with
 * a rotation blend one tenth of CameraRotLerp, captured on entry. The facing check uses the local
 * player's look point rather than the followed one.
 */
using UnityEngine;

namespace Ixvirex
{
    /// <summary>
    /// 第三人稱固定鏡頭 - 繼承攝影機控制類別
    /// <para>避免 miniMap 轉動, 導致 ArrowButtonCtrl 的 OnPointerExit OnPointerUp 被呼叫.</para>
    /// </summary>
    public class ThirdPersonFreezeCamera : CameraControl_Base
    {
        /// <summary>
        /// Set only in CamEnter, so later changes to CameraRotLerp are not picked up; before
        /// CamEnter it is 0, and the yaw does not move.
        /// </summary>
        private float mRotateLerp;

        #region 實作攝影機控制類別

        public override CameraType CameraType
        {
            get { return CameraType.ThirdPersonFreeze; }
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

        public override void CamEnter()
        {
            mRotateLerp = mCameraContorl.CameraRotLerp * 0.1f;
        }

        public override void CamLateUpdate()
        {
            bool _isPlayerRotCenter = false;
            if (mFollowFrame != null)
                _isPlayerRotCenter = mFollowFrame.CurRolePose != Role.RolePose.Stand;

            KeepPlayerDistance(_isPlayerRotCenter);
            UpdateRoleForward();
        }

        public override void CamLeave()
        {
        }

        /// <summary>
        /// There is no exception handling here, unlike the base version.
        /// </summary>
        protected override void UpdateRoleForward()
        {
            if (mCamPointTrans == null)
                return;

            Vector3 _targetRotEuler = mCamPointTrans.rotation.eulerAngles;
            Vector3 _camRotEuler = mCameraContorl.CachedTrans.rotation.eulerAngles;
            Quaternion _targetRot = Quaternion.Euler(new Vector3(_camRotEuler.x, _targetRotEuler.y, 0));

            Quaternion _newRot = Quaternion.Lerp(mCameraContorl.CachedTrans.rotation, _targetRot, mRotateLerp);

            mCameraContorl.CachedTrans.rotation = _newRot;

            if (mCameraContorl.IsFixingRoleFace)
            {
                Vector3 _camDir = mCameraContorl.CachedTrans.forward;
                _camDir.y = 0;
                // If the local player has no look point, the flag stays set.
                Transform _lookPt = MonoSingletonBase<CharacterStatus>.Instance.GetLocalPlayerLookPtTrans();
                if (_lookPt != null)
                {
                    if (Vector3.Dot(_camDir.normalized, _lookPt.forward) >= 0.998f)
                    {
                        mCameraContorl.IsFixingRoleFace = false;
                    }
                }
            }
        }
        #endregion
    }
}
