/*
 * Condition that checks whether the current aim point can be reached from the head or the body.
 * Each start point is linecast toward the aim point on the bot search layer, and the task succeeds
 * if either one passes.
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
    [TaskDescription("檢查瞄準點的距離")]
    public class CheckAimPointDistance : Conditional
    {
        public SharedTransform MyHeadTrans;
        public SharedTransform MyBodyTrans;
        public SharedVector3 CurrentAimPoint;
        public SharedFloat LimitedRange;
        
        public override TaskStatus OnUpdate()
        {
            bool _isHeadAvailable = IsAvailable(MyHeadTrans.Value.position);
            bool _isBodyAvailable = IsAvailable(MyBodyTrans.Value.position);

            return (_isHeadAvailable || _isBodyAvailable) ? TaskStatus.Success : TaskStatus.Failure;
        }

        bool IsAvailable(Vector3 _startPoint)
        {
            float _distance = Vector3.Distance(_startPoint, CurrentAimPoint.Value);

            RaycastHit _hit;
            // A hit passes only when the gap between the hit and the aim point, |distance -
            // hit.distance|, is within LimitedRange; e.g. distance 10 with a hit at 8 gives 2,
            // which passes with a range of 3. No hit passes outright.
            if(Physics.Linecast(_startPoint, CurrentAimPoint.Value, out _hit, LayerManager.BotSearchLayer))
            {
                float _startToCollision = Mathf.Abs(_distance - _hit.distance);
                return _startToCollision <= LimitedRange.Value ? true : false;
            }
            else return true;
        }
    }
}
