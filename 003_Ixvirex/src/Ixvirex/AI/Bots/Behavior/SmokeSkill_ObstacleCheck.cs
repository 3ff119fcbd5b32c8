/*
 * Condition that succeeds when a line from the body to AimPoint, taken at the body's height, hits
 * any collider on BotSearchLayer. It fails when the line is clear, so Success means something lies
 * in the way.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Ixvirex.AI.Bots.Behavior
{
    [TaskCategory("單人Bot對戰/Smoke專用")]
    [TaskDescription("檢查施放技能會不會被障礙物擋住")]
    public class SmokeSkill_ObstacleCheck : Conditional
    {
        public SharedTransform MyBodyTrans;
        public SharedVector3 AimPoint;

        public override TaskStatus OnUpdate()
        {
            var bodyTrans = MyBodyTrans.Value;

            var pos = bodyTrans.position;
            var target = AimPoint.Value;
            target.y = pos.y;

            // 射線偵測是否被場景物件擋住
            RaycastHit hitInfo;
            return Physics.Linecast(pos, target, out hitInfo, (int)global::LayerManager.BotSearchLayer)
                ? TaskStatus.Success
                : TaskStatus.Failure;
        }
    }
}
