/*
 * Condition that succeeds with a chance of SuccessProbability percent.
 */
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks
{
    [TaskDescription("使用unity的亂數,範圍0~100整數")]
    public class UnityProbability : Conditional
    {
        [Tooltip("成功機率")]
        public SharedInt SuccessProbability = 50;

        public override TaskStatus OnUpdate()
        {
            // Random.Range with int arguments returns 0 to 99. So 50 succeeds on 50 of 100 values,
            // 100 or more always succeeds, and 0 or less never does.
            if (Random.Range(0, 100) < SuccessProbability.Value)
            {
                return TaskStatus.Success;
            }

            return TaskStatus.Failure;
        }
    }
}
