/*
 * Condition for Duc's stealth. It fails while PlayerModel reports the bot invincible, and
 * otherwise succeeds once CurrentHP is at or below LimitedHP.
 */
using Ixvirex.AI.Bots.Behavior;

namespace Ixvirex.AI.Bots.Behavior
{
    using UnityEngine;
    using BehaviorDesigner.Runtime;
    using BehaviorDesigner.Runtime.Tasks;

    [TaskDescription("是否發動Duc技能")]
    [TaskCategory("單人Bot對戰/Duc專用")]
    public class StealthTrigger : Conditional
    {
        public SharedInt RID;
        public SharedFloat CurrentHP;
        public SharedFloat LimitedHP;
        IBotData mPlayerData;

        public override void OnAwake()
        {
            // The bot's IBotData is cached once at awake for the invincibility check.
            mPlayerData = BotManager.BotDatas[RID.Value];
        }

        public override TaskStatus OnUpdate()
        {
            if (PlayerModel.IsInvincible(mPlayerData) == true)
            {
                return TaskStatus.Failure;
            }

            // The comparison is inclusive: with LimitedHP 30, an HP of exactly 30 already
            // triggers.
            if (CurrentHP.Value <= LimitedHP.Value)
            {
                return TaskStatus.Success;
            }
            return TaskStatus.Failure;
        }
    }
}
