/*
 * Behavior-tree condition that succeeds when the aim point lies within a horizontal distance band
 * from the head, between MinRange and MaxRange inclusive, and fails otherwise.
 */
using Ixvirex.AI.Bots.Behavior;

namespace Ixvirex.AI.Bots.Behavior
{
    using UnityEngine;
    using BehaviorDesigner.Runtime;
    using BehaviorDesigner.Runtime.Tasks;

    [TaskCategory("單人Bot對戰/Fox專用")]
    [TaskDescription("是否發動Fox技能")]
    public class FrozenGrenadeTrigger : Conditional
    {
        public SharedTransform MyHeadTrans;
        public SharedVector3 AimPoint;
        public SharedFloat MaxRange;
        public SharedFloat MinRange;

        public override TaskStatus OnUpdate()
        {
            var _posSelf = MyHeadTrans.Value.position;
            var _posEnemy = AimPoint.Value;
            // Flattening the aim point to head height makes the test purely horizontal, so a
            // height difference never pushes a target out of the band.
            _posEnemy.y = _posSelf.y;
            float _dist = (_posSelf - _posEnemy).sqrMagnitude;

            // Both bounds are squared to match the squared distance: MinRange 3 and MaxRange 10
            // give 9 and 100, so a target 5 away (25) succeeds.
            float _maxSqr = MaxRange.Value * MaxRange.Value;
            float _minSqr = MinRange.Value * MinRange.Value;
            if (_dist <= _maxSqr && _dist >= _minSqr)
            {
                return TaskStatus.Success;
            }
            return TaskStatus.Failure;
        }
    }
}
