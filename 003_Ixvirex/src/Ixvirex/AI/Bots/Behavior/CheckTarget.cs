/*
 * Condition that keeps a target lock. OnStart looks up the bot data for DetectedID once, and each
 * update fails if the ID is zero, the lookup missed, or the target is dead, invincible or
 * stealthed.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Ixvirex.AI.Bots.Behavior
{
    [TaskCategory("單人Bot對戰")]
    [TaskDescription("檢查是否繼續鎖定目標")]
    public class CheckTarget : Conditional
    {
        public SharedInt DetectedID;
        IBotData mCachedTarget;

        public override void OnStart()
        {
            // The lookup is cached for the run, so a DetectedID change while the task is running
            // is not seen until it restarts.
            if(!BotManager.BotDatas.TryGetValue(DetectedID.Value, out mCachedTarget))
                mCachedTarget = null;
        }

        public override TaskStatus OnUpdate()
        {
            if(DetectedID.Value == 0 || mCachedTarget == null)
                return TaskStatus.Failure;

            if(!mCachedTarget.IsAlive)
                return TaskStatus.Failure;

            if(PlayerModel.IsInvincible(mCachedTarget) || PlayerModel.HasBuff(mCachedTarget , BuffStatus.Stealth))
                return TaskStatus.Failure;

            return TaskStatus.Success;
        }
    }
}
