/*
 * Action that releases the cover point this bot has claimed in BotManager, clears the shared cover
 * transform, and succeeds.
 */
using UnityEngine;
using Ixvirex.Role;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Ixvirex.AI.Bots.Behavior
{
    /// <summary>
    /// 清除認領
    /// </summary>
    [TaskCategory("單人Bot對戰")]
    [TaskDescription("清除目前認領的掩蔽地點")]
    public class ClearMyCaptureStatus : Action
    {
        public SharedInt RID;
        public SharedTransform CoverPointTrans;

        public override TaskStatus OnUpdate()
        {
            BotManager.DeregisterCoverPoint(RID.Value);
            CoverPointTrans.SetValue(null);
            return TaskStatus.Success;
        }
    }
}
