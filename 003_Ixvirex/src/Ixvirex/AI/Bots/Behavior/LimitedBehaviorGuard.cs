/*
 * A decorator that lets its child run only while the bot carries none of four prohibiting buffs
 * (move, dodge, shoot, skill) and the child is not already running. OnChildStarted and OnEnd set
 * and clear mExecuting, and CanExecute and OverrideStatus both read it.
 */
using UnityEngine;
using Ixvirex.AI;
using Ixvirex.AI.Bots.Behavior;
using Ixvirex.Role;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Ixvirex.AI.Bots.Behavior
{
    /// <summary>
    /// 判斷是否受到技能效果
    /// </summary>
    [TaskDescription("受到特殊效果")]
    [TaskCategory("單人Bot對戰")]
    public class LimitedBehaviorGuard : Decorator
    {
        public SharedInt RID;
        /// <summary>
        /// 是否執行中
        /// </summary>
        private bool mExecuting = false;
        /// <summary>
        /// Looked up once in OnAwake from BotManager.BotDatas by RID, so RID must already hold a
        /// registered bot at that point.
        /// </summary>
        private IBotData mData;

        public override void OnAwake()
        {

            mData = BotManager.BotDatas[RID.Value];
        }

        public override bool CanExecute()
        {
            //是否可以移動
            bool isBan_Move = PlayerModel.HasBuff(mData, BuffStatus.ProhibitMove);
            //是否可以閃避
            bool isBan_Dodge = PlayerModel.HasBuff(mData, BuffStatus.ProhibitDodge);
            //是否可以射擊
            bool isBan_Shoot = PlayerModel.HasBuff(mData, BuffStatus.ProhibitShoot);
            //是否可以發動技能
            bool isBan_Skill = PlayerModel.HasBuff(mData, BuffStatus.ProhibitSkill);

            // Any single prohibiting buff is enough to block the child.
            bool isBan = isBan_Move || isBan_Dodge || isBan_Shoot || isBan_Skill;

            return !isBan && !mExecuting;
        }

        public override void OnChildStarted()
        {
            // The child has started to run so indicate that this task is running
            mExecuting = true;
        }

        public override void OnEnd()
        {
            // The task is no longer running
            mExecuting = false;
        }

        public override TaskStatus OverrideStatus(TaskStatus _status)
        {
            // While the guard is not marked as executing, the child's status is replaced by
            // Running. Once the child has started, its status passes through unchanged.
            return mExecuting ? _status : TaskStatus.Running;
        }
    }

}
