/*
 * Per-bot controller that connects a spawned bot's data, behavior tree, parameter adapter, path
 * finder, motion and time-revert helper. Init must run before Launch, since it stores the tree
 * that Launch enables and subscribes to the global role-killed event. When this bot's own id is
 * killed, it stops path finding, tells BotManager to clear its effects, and respawns its data
 * after a fixed delay.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Ixvirex.AI.Bots
{
    public class BotMain : MonoBehaviour
    {
        #region Display
        public static readonly Vector3 SkillDetectPoint = new Vector3(0f, 0.8f, 0f);       //偵測中心點

        /// <summary>
        /// A NaN summon height means there is no offset. Otherwise half the height is used, so a
        /// height of 2 gives 1.
        /// </summary>
        public static float GetSkillItemPositionOffset(Data_CharacterSkill _table)
        {
            if(float.IsNaN(_table.召喚物1高度))
            {
                return 0f;
            }

            return _table.召喚物1高度 * 0.5f;
        }
        #endregion

        #region Parameter
        private const float RESPAWN_TIME = 5f;

        #endregion

        [SerializeField]
        private BotPathFinding m_Path;

        [SerializeField]
        private MotionAdapter m_Motion;

        [SerializeField]
        private TimeRevertHelper m_TimeRevertHelper;

        private IBotData mPlayerData;
        private BehaviorTree mTree;
        private ParamAdapter mParam;
        private Data_Character_AI mTable;

        public IBotData PlayerData
        {
            get { return mPlayerData; }
        }

        public int Team
        {
            get { return mPlayerData.Team; }
        }

        private void OnDestroy()
        {
            // Removes the handler from the static event so the destroyed bot is no longer called
            // on later kills.
            CharacterStatus.Event_RoleKilled -= Event_Killed;
        }

        public void Init(IBotData _playerData
            , BehaviorTree _tree
            , ParamAdapter _param
            , Data_Character_AI _table
            , int _characterLevel
            , int _weaponLevel
        )
        {
            mPlayerData = _playerData;
            mTree = _tree;
            mParam = _param;
            mTable = _table;

            mParam.Init(mTable, _playerData.RID, _playerData.Team, m_Path, m_Motion, m_TimeRevertHelper, _characterLevel, _weaponLevel);
            m_Path.Init(_playerData.RID);

            // The time-revert helper is initialized only for bots with this skill. Launch and
            // Shutdown still call it for every bot.
            if (mParam.HasSkill("時光回溯"))
            {
                m_TimeRevertHelper.Init(_playerData);
            }

            CharacterStatus.Event_RoleKilled += Event_Killed;
        }

        #region Behavior
        public void Launch()
        {
            mTree.EnableBehavior();
            m_TimeRevertHelper.Launch();
        }

        public void Shutdown()
        {
            mTree.DisableBehavior();
            m_Motion.SetDefault();

            m_TimeRevertHelper.ShutdownAndReset();
        }

        public void SetSmart(float _rate)
        {
            mParam.SetSmart(_rate);
        }
        #endregion

        #region Event
        private IEnumerator RespawnCountDown()
        {
            // Waits RESPAWN_TIME (5) seconds of scaled time. The coroutine belongs to this
            // component, so deactivating the bot stops it before Respawn runs.
            yield return new WaitForSeconds(RESPAWN_TIME);
            mPlayerData.Respawn();
        }

        private void Event_Killed(int _targetID, int _fromID)
        {
            // The static event fires for every role's death, so only this bot's own id proceeds.
            // It returns early before Init, while mPlayerData is null.
            if (mPlayerData == null || _targetID != mPlayerData.RID)
            {
                return;
            }

            m_Path.ShutDown();
            BotManager.Death(_targetID);

            StartCoroutine(RespawnCountDown());
        }
        #endregion
    }
}
