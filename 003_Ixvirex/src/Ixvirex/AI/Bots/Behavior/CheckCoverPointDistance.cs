/*
 * Condition that succeeds while the bot's main transform stays within SensorRange of the cover
 * point location, by straight-line distance, and fails once it is farther.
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
    public class CheckCoverPointDistance : Conditional
    {
        public SharedTransform MyMainTrans;
        public SharedVector3 CoverPointLocation;
        public SharedFloat SensorRange;
        
        public override TaskStatus OnUpdate()
        {
            float _distance = Vector3.Distance(MyMainTrans.Value.position, CoverPointLocation.Value);

            // A distance exactly equal to the range still counts as inside.
            if(_distance > SensorRange.Value)   //-- 玩家有甩掉Monkey 需要回到巡邏狀態
                return TaskStatus.Failure;

            return TaskStatus.Success;
        }
    }
}
