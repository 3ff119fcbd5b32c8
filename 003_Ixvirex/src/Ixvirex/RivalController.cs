/*
 * Runs a remotely controlled opponent's character. Init fills the shared PlayerStatus with this
 * GameObject, its CharacterController and VoiceChatPlayer, then starts network monitoring and
 * sync. It subscribes to static model and team events, waits for the CharacterStatus singleton and
 * registers the player. IsInited reads false from the start of Init until the registration
 * callback sets it. Each frame the collider follows the character ID and position and direction
 * are interpolated.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using VoiceChat;

namespace Ixvirex
{
    public class RivalController : NetworkFrame
    {
        /// <summary>
        /// Set only by RegisterPlayerCompleted and cleared at the start of each Init.
        /// </summary>
        private bool mIsInitialed = false;
        /// <summary>
        /// 队伍
        /// </summary>
        private int Team
        {
            get
            {
                // Gives 0 before Init has assigned a status.
                return mPlayerStatus == null ? 0 : mPlayerStatus.Team;
            }
        }

        public bool IsInited
        {
            get
            {
                return mIsInitialed;
            }
        }

        private void Update()
        {
            if (mPlayerStatus != null)
            {
                UpdateCollider(mCharacterCtrl, mPlayerStatus.CharacterID);
            }

            // Interpolation runs every frame, even before a status exists, unlike the collider
            // update above.
            LerpRolePosAndDir();
        }

        private void OnDestroy()
        {
            ReleaseCommonEvent();
        }

        /// <summary>
        /// 初始化信息
        /// </summary>
        /// <returns></returns>
        public IEnumerator Init(CharacterStatus.PlayerStatus _PlayerStatus)
        {
            if (_PlayerStatus == null)
            {
                yield break;
            }
            // A repeated Init reads as unfinished until registration calls back again.
            mIsInitialed = false;
            mPlayerStatus = _PlayerStatus;
            mPlayerID = mPlayerStatus.PlayerID;
            mPlayerStatus.IsMine = false;
            mPlayerStatus.IsPartner = true;
            mPlayerStatus.Owner = gameObject;
            mPlayerStatus.Frame = this;
            mPlayerStatus.CharacterCtrl = GetComponent<CharacterController>();
            mPlayerStatus.Chat = GetComponent<VoiceChatPlayer>();
            //网络状态监控
            SetNetworkMonitor();

            //表现处理
            InitialSync();

            //初始化事件
            InitialCommonEvent();

            // 等候数据初始化完成
            while (CharacterStatus.Instance == null)
            {
                // Polls once per frame with no timeout until the singleton exists.
                yield return null;
            }

            // Init ends only when the registration coroutine ends.
            yield return StartCoroutine(CharacterStatus.Instance.RegisterPlayer_co(mPlayerStatus, RegisterPlayerCompleted));
        }

        /// <summary>
        /// 注册完成时
        /// </summary>
        protected override void RegisterPlayerCompleted()
        {
            // The flag is set before the base completion logic runs, so that logic already sees
            // IsInited as true.
            mIsInitialed = true;
            base.RegisterPlayerCompleted();
        }

        /// <summary>
        /// 初始化事件
        /// </summary>
        protected override void InitialCommonEvent()
        {
            // The flag keeps repeated Init calls from subscribing twice.
            if (!mIsEventInitialed)
            {
                CharacterStatus.Event_RoleModelChanged += OnRoleModelChanged;
                CharacterStatus.Event_RoleTeamChanged += OnRoleTeamChanged;
                mIsEventInitialed = true;
            }
        }

        /// <summary>
        /// 释放事件通知
        /// </summary>
        protected override void ReleaseCommonEvent()
        {
            // The guard lets OnDestroy call this even when Init returned early on a null status.
            if (mIsEventInitialed)
            {
                CharacterStatus.Event_RoleModelChanged -= OnRoleModelChanged;
                CharacterStatus.Event_RoleTeamChanged -= OnRoleTeamChanged;
                mIsEventInitialed = false;
            }
        }
        #region EventHandle

        /// <summary>
        /// 角色模型发生变化时
        /// </summary>
        /// <param name="_playerID"></param>
        private void OnRoleModelChanged(int _playerID)
        {
            // Events fire for every player, so only this controller's ID is handled.
            if (_playerID == PlayerID)
            {
                SetModel(mCharacterOper);
                SetAnimationLength(mCharacterOper.ActData.AttackTime, mCharacterOper.ActData.ReloadTime);
                SetWeaponEffect(mWeaponOper, mCharacterOper);
                if (null != CharacterStatus.Instance)
                {
                    // Reapplies the layer after the model swap, using the current teammate check.
                    OnRoleTeamChanged(_playerID, Team, CharacterStatus.Instance.IsTeammate(_playerID));
                }
            }
        }

        /// <summary>
        /// 角色队伍发生变化
        /// </summary>
        private void OnRoleTeamChanged(int _playerID, int _team, bool _isTeammate)
        {
            if (_playerID == PlayerID)
            {
                // IsTeammate true selects PlayerLayerValue, false selects EnemyLayerValue; _team
                // is ignored.
                int layer = _isTeammate ? LayerManager.PlayerLayerValue : LayerManager.EnemyLayerValue;
                SetLayer(layer);
            }
        }
        #endregion
    }
}
