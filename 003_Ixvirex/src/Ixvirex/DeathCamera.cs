/*
 * Camera mode for death. It ignores input, and on each late update it turns toward the followed
 * player's ragdoll look point, moving above the ragdoll if the camera drifts too far. On leave it
 * resets the pitch to level.
 */
using UnityEngine;

namespace Ixvirex
{
    /// <summary>
    /// 死亡鏡頭 - 繼承攝影機控制類別
    /// </summary>
    public class DeathCamera : CameraControl_Base
    {
        #region 實作攝影機控制類別

        public override CameraType CameraType
        {
            get { return CameraType.Death; }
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
        }

        public override void CamLateUpdate()
        {
            if (!MonoSingletonBase<CharacterStatus>.IsExists)
                return;

            // Uses the mFollowID stored by SetFollowPlayer; if there is no ragdoll point, the
            // camera is left untouched.
            Transform _tar = MonoSingletonBase<CharacterStatus>.Instance.GetRagDollLookPt(mFollowID);
            if (_tar != null)
            {
                Vector3 _lookDir = (_tar.position - mCameraContorl.CachedTrans.position).normalized;
                Quaternion _lookRot = Quaternion.LookRotation(_lookDir);
                // RotateTowards caps the turn at 150 degrees per second, and the Lerp at 0.5 then
                // applies half of that step each frame.
                Quaternion _lerpRot_ = Quaternion.RotateTowards(mCameraContorl.CachedTrans.rotation, _lookRot, AUTO_ROTATE_SPEED_LOCK * Time.deltaTime);
                mCameraContorl.CachedTrans.rotation = Quaternion.Lerp(mCameraContorl.CachedTrans.rotation, _lerpRot_, 0.5f);

                // Past 10 units the camera jumps to 1.5 above the ragdoll; this is the only place
                // this mode changes position.
                if (Vector3.Distance(mCameraContorl.CachedTrans.position, _tar.position) > 10)
                    mCameraContorl.CachedTrans.position = _tar.position + new Vector3(0, 1.5f, 0);
            }
        }

        public override void CamLeave()
        {
            // 張頭 恢復鏡頭角度
            Vector3 _euler = mCameraContorl.CachedTrans.rotation.eulerAngles;
            _euler.x = 0;
            mCameraContorl.CachedTrans.rotation = Quaternion.Euler(_euler);
        }

        #endregion
    }
}
