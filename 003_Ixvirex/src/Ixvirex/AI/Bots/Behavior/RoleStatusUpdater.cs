/*
 * Action that mirrors the bot's HP and SP into shared variables, writing each one only when it
 * changed since the last update.
 */
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;
using UnityEngine;
using Ixvirex.AI;
using Ixvirex.AI.Bots;
using Ixvirex.AI.Bots.Behavior;

namespace Ixvirex.AI.Bots.Behavior
{
    [TaskCategory("單人Bot對戰")]
    public class RoleStatusUpdater : Action
    {
        public SharedInt RID;
        public SharedFloat CurrentHP;
        public SharedFloat CurrentSP;

        IBotData mPlayerData;
        /// <summary>
        /// Both caches start at 0, so a value of 0 is not written on the first update.
        /// </summary>
        float mCachedHP = 0;
        float mCachedSP = 0;

        public override void OnAwake()
        {
            mPlayerData = BotManager.BotDatas[RID.Value];
        }

        public override TaskStatus OnUpdate() 
        {
            // A null bot data logs an error and fails on every update.
            if(mPlayerData == null)
            {
                DebugHelper.LogErrorFormat("找不到 {0} 的IBotData" , RID.Value);
                return TaskStatus.Failure;
            }

            if(mCachedHP != mPlayerData.HP)
            {
                mCachedHP = mPlayerData.HP;
                CurrentHP.SetValue(mCachedHP);
            }

            // SP is skipped when no shared variable is assigned to CurrentSP.
            if(CurrentSP != null && mCachedSP != mPlayerData.SP)
            {
                mCachedSP = mPlayerData.SP;
                CurrentSP.SetValue(mCachedSP);
            }

            return TaskStatus.Success;
        }

    }
}
