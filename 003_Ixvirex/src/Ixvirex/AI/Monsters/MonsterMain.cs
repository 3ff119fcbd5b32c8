/*
 * Drives one monster bot's lifecycle. Init wires the serialized path finder, motion adapter and
 * animator to the monster's IBotData and behavior tree, and subscribes to MonsterCore's static
 * respawn and death events. Launch respawns the monster and enables the tree, and Shutdown
 * disables it. When this monster's RID dies, path finding stops and a respawn follows after 5
 * seconds; on respawn the current HP is pushed into the parameter adapter.
 */
using System.Collections;
using Ixvirex.AI.Bots;
using UnityEngine;
using BehaviorDesigner.Runtime;

namespace Ixvirex.AI.Monsters
{
    public class MonsterMain : MonoBehaviour
    {
        private const float RESPAWN_TIME = 5f;

        [SerializeField]
        private BotPathFinding m_Path;
        [SerializeField]
        private MotionAdapter m_Motion;
        [SerializeField]
        private MonsterAnimator m_Animator;

        private IBotData mPlayerData;
        private BehaviorTree mTree;
        private MonsterParamAdapter mParam;

        public IBotData PlayerData { get { return mPlayerData; } }
        public int Team { get { return mPlayerData.Team; } }

        void OnDestroy()
        {
            MonsterCore.Event_Respawn -= Event_Respawn;
            MonsterCore.Event_Death -= Event_Killed;
        }

        public void Init(IBotData _playerData, BehaviorTree _tree, MonsterParamAdapter _param, Data_Monster _table)
        {
            mPlayerData = _playerData;
            mTree = _tree;
            mParam = _param;
            m_Path.Init(_playerData.RID);
            mParam.Init(_playerData, m_Path, m_Motion);

            MonsterAIData tempPlayerData = _playerData as MonsterAIData;
            // Init needs a MonsterAIData: the cast gives null for any other IBotData.
            m_Animator.SetAnimator(tempPlayerData.Animator);

            MonsterCore.Event_Respawn += Event_Respawn;
            MonsterCore.Event_Death += Event_Killed;
        }

        public void Launch()
        {
            mPlayerData.Respawn();
            mTree.EnableBehavior();
        }

        public void Shutdown()
        {
            mTree.DisableBehavior();
        }

        private IEnumerator RespawnCountDown()
        {
            yield return new WaitForSeconds(RESPAWN_TIME);
            mPlayerData.Respawn();
        }

        /// <summary>
        /// The static events fire for every monster, so each handler first matches the RID.
        /// </summary>
        private void Event_Respawn(int _rid)
        {
            if(mPlayerData.RID != _rid)
                return;

            mParam.SetHP(mPlayerData.HP);
        }

        private void Event_Killed(int _RID)
        {
            if(mPlayerData == null || _RID != mPlayerData.RID)
                return;

            m_Path.ShutDown();
            // Only path finding is stopped; the behavior tree stays enabled through the countdown.
            StartCoroutine(RespawnCountDown());
        }
    }
}
