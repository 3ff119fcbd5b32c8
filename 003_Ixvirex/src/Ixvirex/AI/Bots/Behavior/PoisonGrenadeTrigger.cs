/*
 * Succeeds when AimPoint lies within a horizontal band around the head. The distance is measured
 * with heights equalised and squared, then compared against the squared MinRange and MaxRange.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Ixvirex.AI.Bots.Behavior
{
    [TaskCategory("單人Bot對戰/Ace專用")]
    [TaskDescription("是否發動Ace技能")]
    public class PoisonGrenadeTrigger : Conditional
    {
        public SharedTransform MyHeadTrans;

        public SharedVector3 AimPoint;
        public SharedFloat MaxRange;
        public SharedFloat MinRange;

        public override TaskStatus OnUpdate()
        {
            Vector3 myPt = MyHeadTrans.Value.position;
            Vector3 targetPt = AimPoint.Value;

            //排除高度只算水平距離
            targetPt.y = myPt.y;

            //距離 (使用 sqrMagnitude 算速度會快一些)
            float range = (myPt - targetPt).sqrMagnitude;
            // The limits are squared to match sqrMagnitude. For example, MinRange 3 and MaxRange
            // 10 give 9 and 100, so a target 4 units away (16) succeeds and one 11 away (121)
            // fails.
            float maxRange = MaxRange.Value * MaxRange.Value;
            float minRange = MinRange.Value * MinRange.Value;

            if (range <= maxRange && range >= minRange)
            {
                //在安全距離之內...
                return TaskStatus.Success;
            }

            return TaskStatus.Failure;
        }
    }
}
