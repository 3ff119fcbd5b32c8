/*
 * Handles local touch input for the player's own role. Role-control touches steer movement and set
 * the left-screen flag; camera-control touches set the right-screen flag. Each touch is forwarded
 * to mAbility and ignored while it is null. The move direction comes from the ability, flattened
 * to the ground, reversed under Confuse, and its x and z go to the animator. Alive and buff events
 * reset movement and action state, and a model change reloads SP rates and speeds from
 * CharacterStatus.
 */
using Ixvirex;
using UnityEngine;
namespace Ixvirex.Role
{
    public class RoleControlByPlayer : BasicRole
    {
        /// <summary>
        /// These SP values stay 0 until the first model change reads them from CharacterStatus.
        /// </summary>
        protected float mIdleRecoverSpeedSP;
        protected float mMoveRecoverSpeedSP;
        protected float mZoneRecoverSpeedSP;
        protected float mDodgeConsumeSP;
        /// <summary>
        /// The speed defaults hold only until the first model change overwrites them.
        /// </summary>
        protected float mWalkSpeed = 5f;
        protected float mDodgeSpeed = 7f;
        protected float mCrouchSpeed = 1.25f;
        protected BaseAbility mAbility;
        protected bool mScreenLeftControlling;
        protected bool mScreenRightControlling;
        /// <summary>
        /// x holds the world X and y holds the world Z of the move direction, the form passed to
        /// SetInputAxis.
        /// </summary>
        protected Vector2 mInputAxis = Vector2.zero;

        protected override void InitEvent()
        {
            base.InitEvent();
        }

        protected override void ReleaseEvent()
        {
            base.ReleaseEvent();
        }

        #region 本地角色控制
        /// <summary>
        /// 角色控制开始
        /// </summary>
        private void OnRoleControlBegin(int _fingerID, Vector2 _pos)
        {
            // With no ability set, touches change neither flags nor animation state.
            if (mAbility == null)
            {
                return;
            }
            // The ability gets the touch first; then the left flag is set and the animator enters
            // Move.
            mAbility.OnRoleControlBegin(_pos);
            mScreenLeftControlling = true;
            mAnimatorController.SetActionState(ActionState.Move);
        }

        /// <summary>
        /// 角色控制中
        /// </summary>
        private void OnRoleControlHandle(int _fingerID, Vector2 _pos)
        {
            if (mAbility == null)
            {
                return;
            }
            // Direction and animator input change only when the ability reports the touch as
            // handled.
            if (mAbility.OnRoleControlHandle(_pos))
            {
                
                // Normalise, zero y and normalise again keeps a unit vector on the ground plane.
                // For example, (0, 0.6, 0.8) becomes (0, 0, 0.8), then (0, 0, 1).
                mMoveDirection = mAbility.MovDir.normalized;
                mMoveDirection.y = 0;
                mMoveDirection = mMoveDirection.normalized;

                //客户端 对于有混淆状态时会 行走方向相反
                if (DoIHaveBuff(BuffStatus.Confuse))
                {
                    // Confuse flips both ground axes, e.g. (1, 0, 0) to (-1, 0, 0), so the
                    // animator gets the reversed input too.
                    mMoveDirection *= -1;
                }

                mInputAxis.x = mMoveDirection.x;
                mInputAxis.y = mMoveDirection.z;
                mAnimatorController.SetInputAxis(mInputAxis);
            }
        }

        /// <summary>
        /// 角色控制结束
        /// </summary>
        private void OnRoleControlEnd(int _fingerID, Vector2 _pos)
        {
            if (mAbility == null)
            {
                return;
            }
            // Ending a touch clears the left flag and returns the animator to Idle, whatever the
            // last direction was.
            mAbility.OnRoleControlEnd(_pos);
            mScreenLeftControlling = false;
            mAnimatorController.SetActionState(ActionState.Idle);
        }
        #endregion

        #region 本地摄像机控制
        /// <summary>
        /// 摄像机控制开始
        /// </summary>
        private void OnCameraControlBegin(int _fingerID, Vector2 _pos)
        {
            if (mAbility == null)
            {
                return;
            }
            // Camera touches only set the right flag; the animator state is left as it is.
            mAbility.OnCameraControlBegin(_pos);
            mScreenRightControlling = true;
        }

        /// <summary>
        /// 摄像机控制中
        /// </summary>
        private void OnCameraControlHandle(int _fingerID, Vector2 _pos)
        {
            if (mAbility == null)
            {
                return;
            }
            mAbility.OnCameraControlHandle(_pos);
        }

        /// <summary>
        /// 摄像机控制结束
        /// </summary>
        private void OnCameraControlEnd(int _fingerID, Vector2 _pos)
        {
            if (mAbility == null)
            {
                return;
            }
            mAbility.OnCameraControlEnd(_pos);
            // Clears the right flag once the ability has handled the release.
            mScreenRightControlling = false;
        }
        #endregion

        #region 角色动作状态灯

        #region EventHandle
        /// <summary>
        /// 当存活状态发生变化时
        /// </summary>
        protected override void OnRoleAliveChanged(int _playerID, CharacterStatus.PlayerStatus.AliveState _aliveState)
        {
            // Alive events fire for every player; only this role's own ID is handled.
            if (_playerID == mPlayerStatus.PlayerID)
            {
                switch (_aliveState)
                {
                    case CharacterStatus.PlayerStatus.AliveState.ALIVE:
                        break;
                    case CharacterStatus.PlayerStatus.AliveState.DIED:
                        break;
                }
                // Alive and dead both end the same way: movement cleared, Idle set, and pitch and
                // roll zeroed while yaw is kept, so the role stands upright.
                mMoveDirection = Vector2.zero;
                mAnimatorController.SetActionState(ActionState.Idle);
                transform.eulerAngles = new Vector3(0, transform.eulerAngles.y, 0);
            }
        }


        /// <summary>
        /// 角色增益Buffer变化时(目前仅存在生效Buffer)
        /// </summary>
        protected override void OnRoleBuffChanged(int _playerID, BuffStatus _buffType, bool _isApply)
        {
            // Only applied buffs are handled; removing a buff changes nothing here.
            if (!_isApply)
            {
                return;
            }
            switch (_buffType)
            {
                case BuffStatus.ProhibitMove:
                    // ProhibitMove stops movement and idles the animator.
                    mMoveDirection = Vector2.zero;
                    mAnimatorController.SetActionState(ActionState.Idle);
                    break;
                case BuffStatus.ProhibitShoot:
                    // ProhibitShoot sets CeaseFire and leaves the move direction unchanged.
                    mAnimatorController.SetActionState(ActionState.CeaseFire);
                    break;
            }
        }
        #endregion

        #endregion
        protected override void OnRoleModelChanged(int _playerID)
        {
            // The base handler runs first; no player ID check is made, and the seven values are
            // always read for this role's own PlayerID.
            base.OnRoleModelChanged(_playerID);
            mIdleRecoverSpeedSP = CharacterStatus.Instance.GetIdleRecoverSpeedSP(mPlayerStatus.PlayerID);
            mMoveRecoverSpeedSP = CharacterStatus.Instance.GetMoveRecoverSpeedSP(mPlayerStatus.PlayerID);
            mZoneRecoverSpeedSP = CharacterStatus.Instance.GetZoneRecoverSpeedSP(mPlayerStatus.PlayerID);
            mDodgeConsumeSP = CharacterStatus.Instance.GetDodgeConsumeSP(mPlayerStatus.PlayerID);
            mWalkSpeed = CharacterStatus.Instance.GetWalkSpeed(mPlayerStatus.PlayerID);
            mDodgeSpeed = CharacterStatus.Instance.GetDodgeSpeed(mPlayerStatus.PlayerID);
            mCrouchSpeed = CharacterStatus.Instance.GetCrouchSpeed(mPlayerStatus.PlayerID);
        }
    }

}
