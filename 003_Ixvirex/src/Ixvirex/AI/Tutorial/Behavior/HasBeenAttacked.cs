/*
 * Conditional that stays Running until the tutorial monster core raises its under-attack event,
 * then succeeds. It listens from tree awake until the behavior completes.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using Ixvirex.AI.Bots;

namespace Ixvirex.AI.Tutorial.Behavior
{
    [TaskCategory("新手教學/教學關卡")]
    [TaskDescription("偵測被攻擊")]
    public class HasBeenAttacked : Conditional
    {
        private bool mIsCompleted = false;

        public override void OnAwake()
        {
            TutorialMonsterCore.Event_UnderAttack += Event_Attacked;
        }

        public override void OnBehaviorComplete()
        {
            TutorialMonsterCore.Event_UnderAttack -= Event_Attacked;
        }

        public override void OnStart()
        {
            // Resets on each run, so an event heard while the task was idle does not count.
            mIsCompleted = false;
        }

        public override TaskStatus OnUpdate()
        {
            if (mIsCompleted)
            {
                return TaskStatus.Success;
            }
            return TaskStatus.Running;
        }

        private void Event_Attacked(int _rid, Vector3 _hitPt)
        {
            // The RID and hit point are ignored, so an attack on any monster completes the task.
            mIsCompleted=true;
        }
    }
}
