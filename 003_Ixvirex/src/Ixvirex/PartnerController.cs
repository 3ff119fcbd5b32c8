/*
 * Drives a networked character that is not the local player. Init fills the shared PlayerStatus
 * with this GameObject and its CharacterController, then starts network monitoring and sync. It
 * subscribes to static model and team events, waits for the CharacterStatus singleton and
 * registers the player with RegisterPlayerCompleted as callback. A model change re-applies visuals
 * and reruns the team handler, so the physics layer follows teammate status.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using VoiceChat;

namespace Ixvirex
{
    public class PartnerController : NetworkFrame
    {

        /// <summary>
        /// 队伍
        /// </summary>
        public int Team
        {
            get
            {
                // Gives 0 until Init has assigned a status.
                return mPlayerStatus == null ? 0 : mPlayerStatus.Team;
            }
        }

        private void Update()
        {
            // Update can run before Init assigns a status, so collider updates wait until then.
            if (mPlayerStatus != null)
            {
                UpdateCollider(mCharacterCtrl, mPlayerStatus.CharacterID);
            }
        }

        private void OnDestroy()
        {
            // The events are static, so without this they would keep calling handlers on a
            // destroyed controller.
            ReleaseCommonEvent();
        }

        /// <summary>
        /// 初始化信息
        /// </summary>
        /// <returns></returns>
        public IEnumerator Init(CharacterStatus.PlayerStatus _PlayerStatus)
        {
            // A null status ends Init at once, with no status and no event subscriptions.
            if (_PlayerStatus == null)
            {
                yield break;
            }
            mPlayerStatus = _PlayerStatus;
            mPlayerID = mPlayerStatus.PlayerID;
            mPlayerStatus.IsMine = false;
            mPlayerStatus.IsPartner = true;
            mPlayerStatus.Owner = gameObject;
            mPlayerStatus.Frame = this;
            mPlayerStatus.CharacterCtrl = GetComponent<CharacterController>();
            //网络状态监控
            SetNetworkMonitor();

            //表现处理
            InitialSync();

            //初始化事件
            InitialCommonEvent();

            // 等候数据初始化完成
            while (CharacterStatus.Instance == null)
            {
                // Polls once per frame with no timeout, so Init waits as long as the singleton is
                // missing.
                yield return null;
            }

            yield return StartCoroutine(CharacterStatus.Instance.RegisterPlayer_co(mPlayerStatus, RegisterPlayerCompleted));
        }

        /// <summary>
        /// 初始化事件
        /// </summary>
        protected override void InitialCommonEvent()
        {
            // The flag keeps repeated calls from adding each handler twice, which would run it
            // twice per event.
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
            // The guard lets OnDestroy call this even when Init never subscribed.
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
            // Events fire for every player, so each handler acts only on its own ID.
            if (_playerID == PlayerID)
            {
                SetModel(mCharacterOper);
                SetAnimationLength(mCharacterOper.ActData.AttackTime, mCharacterOper.ActData.ReloadTime);
                SetWeaponEffect(mWeaponOper, mCharacterOper);
                if (null != CharacterStatus.Instance)
                {
                    // Sets the layer again after the model swap; only the teammate flag is read by
                    // the handler.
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
                // For example, IsTeammate true gives PlayerLayerValue and false gives
                // EnemyLayerValue; _team is not read.
                int layer = _isTeammate ? LayerManager.PlayerLayerValue : LayerManager.EnemyLayerValue;
                SetLayer(layer);
            }
        }
        #endregion
    }
}
