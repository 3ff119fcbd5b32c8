/*
 * Condition that reports a skill ready when it was never started (StartTime 0) or when more than
 * Cooldown seconds have passed since StartTime; e.g. start 10 with cooldown 5 is ready after 15.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using Ixvirex.AI;
using Ixvirex.AI.Bots;
using Ixvirex.AI.Bots.Behavior;

namespace Ixvirex.AI.Bots.Behavior
{
    [TaskCategory("單人Bot對戰")]
    public class IsSkillReady : Conditional
    {
        public SharedFloat StartTime;
        public SharedFloat Cooldown;

        public override TaskStatus OnUpdate()
        {
            if(StartTime.Value == 0 || (Time.time - StartTime.Value) > Cooldown.Value)
            {
                return TaskStatus.Success;
            }
            return TaskStatus.Failure;
        }
    }
}
