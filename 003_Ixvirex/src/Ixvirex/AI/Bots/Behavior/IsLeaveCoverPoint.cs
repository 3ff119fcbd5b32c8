/*
 * Condition that succeeds once the bot's main transform is farther than AreaRange from the cover
 * point. It is the reverse of the cover distance check.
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
    public class IsLeaveCoverPoint : Conditional
    {
        public SharedTransform MyMainTrans;
        public SharedVector3 CoverPointLocation;
        public SharedFloat AreaRange;
        
        public override TaskStatus OnUpdate()
        {
            float _sqrDistance = (MyMainTrans.Value.position - CoverPointLocation.Value).sqrMagnitude;

            // Comparing squared distances avoids a square root; e.g. a range of 3 is compared
            // against 9.
            if(_sqrDistance > AreaRange.Value * AreaRange.Value )   //-- 玩家有甩掉Monkey 需要回到巡邏狀態
                return TaskStatus.Success;

            return TaskStatus.Failure;
        }
    }
}
