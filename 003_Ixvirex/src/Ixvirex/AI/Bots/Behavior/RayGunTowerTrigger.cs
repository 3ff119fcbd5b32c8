/*
 * Condition that succeeds only when two rays on the skill obstacle layer both hit nothing within
 * MaxRange: one straight ahead from the main transform and one from the body toward the aim point.
 */
using Ixvirex.AI.Bots.Behavior;

namespace Ixvirex.AI.Bots.Behavior
{
    using UnityEngine;
    using BehaviorDesigner.Runtime;
    using BehaviorDesigner.Runtime.Tasks;

    /// <summary>
    /// 是否發動Duc技能
    /// </summary>
    [TaskCategory("單人Bot對戰/Duc專用")]
    [TaskDescription("是否發動Duc技能")]
    public class RayGunTowerTrigger : Conditional
    {
        public SharedTransform MyMainTrans;
        public SharedTransform MyBodyTrans;
        public SharedFloat MaxRange;
        public SharedVector3 AimPoint;

        public override TaskStatus OnUpdate()
        {
            if (IsWithinSight())
            {
                return TaskStatus.Success;
            }
            return TaskStatus.Failure;
        }

        bool IsWithinSight()
        {
            Transform _bodyTrans = MyBodyTrans.Value;
            Transform _mainTrans = MyMainTrans.Value;

            // The forward ray starts at the main position shifted by BotMain.SkillDetectPoint and
            // follows the facing, not the aim point. A wall in front therefore fails the check
            // even when the aim line is clear.
            Ray _ray = new Ray(_mainTrans.position + BotMain.SkillDetectPoint, _mainTrans.forward);
            if (Physics.Raycast(_ray, MaxRange.Value, LayerManager.SkillObstacleLayer))
            {
                return false;
            }

            RaycastHit _rayhit;
            // The body ray aims at the target point rather than along the facing, so it catches
            // cases where the facing is clear but the path to the aim point is not.
            if (Physics.Raycast(_bodyTrans.position, AimPoint.Value - _bodyTrans.position, out _rayhit, MaxRange.Value, LayerManager.SkillObstacleLayer))
            {
                return false;
            }

            return true;
        }
    }
}
