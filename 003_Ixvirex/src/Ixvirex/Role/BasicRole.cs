/*
 * Base component for a role. InitRole checks the player status and looks up the character data by
 * CharacterID. It then adds a sized, frictionless capsule collider, creates RoleMove and
 * subscribes to the static CharacterStatus events. Last, it waits on player registration, passing
 * CharacterStatusRegisterCompleted as the callback. After that, FixedUpdate feeds mMoveDirection
 * to RoleMove each physics step, and the event handlers act only for this role's PlayerID.
 * OnDestroy removes the same subscriptions, because the static events would otherwise keep
 * referencing this component after it is destroyed.
 */
namespace Ixvirex.Role
{
    using System.Collections;
    using UnityEngine;

    /// <summary>
    /// 角色邏輯行為元件
    /// </summary>
    public class BasicRole : MonoBehaviour
    {
        /// <summary>
        /// 角色數值資訊
        /// </summary>
        protected CharacterStatus.PlayerStatus mPlayerStatus;

        /// <summary>
        /// 角色移動控制
        /// </summary>
        protected RoleMove mRoleMove;

        /// <summary>
        /// 角色碰撞控制器
        /// </summary>
        protected CapsuleCollider mCollider;

        /// <summary>
        /// Character 物件控制器
        /// </summary>
        protected CharacterOperator mCharacterOperator;

        /// <summary>
        /// 角色動畫控制器
        /// </summary>
        protected IAnimatorController mAnimatorController;

        /// <summary>
        /// 角色動畫狀態
        /// </summary>
        protected RolePose mCurrentRolePose;

        /// <summary>
        /// 角色動作狀態
        /// </summary>
        protected ActionState mCurrentActionState;

        /// <summary>
        /// 角色目前攻擊狀態
        /// </summary>
        protected AttackType mCurrentAttackType;

        /// <summary>
        /// 角色移動方向(世界座標系)
        /// </summary>
        protected Vector3 mMoveDirection = Vector3.zero;

        /// <summary>
        /// 初始化角色
        /// </summary>
        /// <param name="_playerStatus">玩家數值資料</param>
        public virtual IEnumerator InitRole(CharacterStatus.PlayerStatus _playerStatus)
        {
            if (_playerStatus == null)
            {
                DebugHelper.LogError("_playerStatus == null");
                // Waiting one frame and then stopping leaves the role uninitialised: mRoleMove
                // stays null, so FixedUpdate does nothing, and no events are subscribed.
                yield return null;
                yield break;
            }

            mPlayerStatus = _playerStatus;
            // Collider size comes from the character data table, keyed by the status's
            // CharacterID.
            var data = Data.Character[mPlayerStatus.CharacterID];

            // init collider
            mCollider = gameObject.AddComponent<CapsuleCollider>();
            mCollider.radius = data.膠囊半徑;
            mCollider.height = data.站立時膠囊高度;

            // set material 
            PhysicMaterial material = new PhysicMaterial();
            material.dynamicFriction = 0;
            material.staticFriction = 0;
            material.bounciness = 0;
            // Minimum combine uses the lower friction of the two touching surfaces, which is zero
            // here, unless the other material's combine mode takes precedence.
            material.frictionCombine = PhysicMaterialCombine.Minimum;
            mCollider.material = material;

            mRoleMove = new RoleMove();
            mRoleMove.InitRoleMove(gameObject, true);
            // Subscribing after mPlayerStatus is set matters because the handlers read
            // mPlayerStatus.PlayerID. Doing it before registration lets events raised during
            // registration reach this role.
            InitEvent();
            yield return StartCoroutine(CharacterStatus.Instance.RegisterPlayer_co(mPlayerStatus, CharacterStatusRegisterCompleted));
        }

        protected virtual void FixedUpdate()
        {
            if (mRoleMove != null)
            {
                // Runs only once InitRole has created RoleMove, so it is idle before
                // initialisation.
                mRoleMove.FixedUpdateMove(mMoveDirection, Space.Self);
            }
        }

        private void OnDestroy()
        {
            if (this != null)
            {
                ReleaseEvent();
            }
        }

        protected virtual void CharacterStatusRegisterCompleted()
        {
        }

        /// <summary>
        /// 初始化並監聽事件
        /// </summary>
        protected virtual void InitEvent()
        {
            CharacterStatus.Event_RoleAliveChanged += OnRoleAliveChanged;
            CharacterStatus.Event_RoleTeamChanged += OnRoleTeamChanged;
            CharacterStatus.Event_RoleModelChanged += OnRoleModelChanged;
            CharacterStatus.Event_RoleBuffChanged += OnRoleBuffChanged;
        }

        protected virtual void ReleaseEvent()
        {
            CharacterStatus.Event_RoleAliveChanged -= OnRoleAliveChanged;
            CharacterStatus.Event_RoleTeamChanged -= OnRoleTeamChanged;
            CharacterStatus.Event_RoleModelChanged -= OnRoleModelChanged;
            CharacterStatus.Event_RoleBuffChanged -= OnRoleBuffChanged;
        }

        /// <summary>
        /// 角色隊伍改變
        /// </summary>
        /// <param name="_playerID"></param>
        /// <param name="_team"></param>
        /// <param name="_isTeammate"></param>
        protected void OnRoleTeamChanged(int _playerID, int _team, bool _isTeammate)
        {
            if (_playerID != this.mPlayerStatus.PlayerID)
            {
                return;
            }

            // Teammates go to the player layer and everyone else goes to the enemy layer.
            var layer = _isTeammate ? LayerManager.PlayerLayerValue : LayerManager.EnemyLayerValue;

            // The true argument includes inactive children, and the result also contains this
            // object's own transform, so the whole hierarchy switches layer.
            var allSubTransforms = this.gameObject.GetComponentsInChildren<Transform>(true);
            foreach (var subTransform in allSubTransforms)
            {
                subTransform.gameObject.layer = layer;
            }
        }

        /// <summary>
        /// 角色存活狀態改變
        /// </summary>
        /// <param name="_playerID"></param>
        /// <param name="_aliveState"></param>
        protected virtual void OnRoleAliveChanged(int _playerID, CharacterStatus.PlayerStatus.AliveState _aliveState)
        {
        }

        /// <summary>
        /// 角色 Buff 變更
        /// </summary>
        /// <param name="_playerID"></param>
        /// <param name="_buffType"></param>
        /// <param name="_isApply"></param>
        protected virtual void OnRoleBuffChanged(int _playerID, BuffStatus _buffType, bool _isApply)
        {
        }

        protected virtual void OnRoleModelChanged(int _playerID)
        {
            // Ignores events for other players, and does nothing while no character model is
            // attached.
            if (_playerID != mPlayerStatus.PlayerID || mPlayerStatus.CharacterOper == null)
            {
                return;
            }

            var animator = mPlayerStatus.CharacterOper.gameObject.GetComponent<Animator>();

            var localPos = Vector3.zero;
            // Moves the model down by half the capsule height, so a height of 2 gives a local y of
            // -1. This puts the model's origin at the bottom of the capsule, which is centred on
            // the transform.
            localPos.y = -mCollider.height * 0.5f;
            mPlayerStatus.CharacterOper.transform.localPosition = localPos;

            if (animator == null)
            {
                return;
            }

            // The local player's animator keeps updating even when off screen. Other players skip
            // transform updates while culled.
            if (mPlayerStatus.IsMine)
            {
                animator.cullingMode = AnimatorCullingMode.AlwaysAnimate;
            }
            else
            {
                animator.cullingMode = AnimatorCullingMode.CullUpdateTransforms;
            }

            // Starts at 1 to skip the base layer and set every other animator layer to full
            // weight.
            for (int i = 1; i < animator.layerCount; i++)
            {
                animator.SetLayerWeight(i, 1);
            }
        }

        /// <summary>
        /// 是否有 Buff
        /// </summary>
        /// <param name="_buff"></param>
        /// <returns></returns>
        protected bool DoIHaveBuff(BuffStatus _buff)
        {
            // With no CharacterStatus instance, every buff counts as absent instead of throwing.
            if (CharacterStatus.Instance == null)
            {
                return false;
            }

            return (CharacterStatus.Instance.HasBuff(mPlayerStatus.PlayerID, _buff));
        }
    }
}
