/*
 * Pre-battle mode that ignores input and, on every late update, copies the position and rotation
 * of the world setting's CameraFollow object onto the camera. Enter and leave do nothing, and
 * without a follow object the camera keeps its last pose.
 */
using UnityEngine;

namespace Ixvirex
{
    /// <summary>
    /// 進入關卡預播放之攝影機 使用Cinemachine 控制
    /// </summary>
    public class WaitBattleCamera : CameraControl_Base
    {
        #region 實作攝影機控制類別

        public override CameraType CameraType
        {
            get { return CameraType.WaitBattle; }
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
            if (mFollowGameObj != null)
            {
                mCameraContorl.CachedTrans.rotation = mFollowGameObj.transform.rotation;
                mCameraContorl.CachedTrans.position = mFollowGameObj.transform.position;
            }
        }

        public override void CamLeave()
        {
        }

        #endregion

        /// <summary>
        /// Read fresh on each access, so a replaced follow object takes effect on the next late
        /// update.
        /// </summary>
        private GameObject mFollowGameObj
        {
            get
            {
                return WorldManager.Setting.CameraFollow;
            }
        }
    }
}
