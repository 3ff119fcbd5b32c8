/*
 * Conditional that keeps the shared IsUnderAttack flag true for TimeRange seconds after the latest
 * under-attack event, then clears it. It always returns Success, so it reports state without
 * blocking the tree.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Ixvirex.AI.Tutorial.Behavior
{
    [TaskCategory("新手教學/教學關卡")]
    public class UnderAttackByUser : Conditional
    {
        public SharedInt RID;
        public SharedFloat TimeRange;
        public SharedBool IsUnderAttack;

        private bool mIsTrigger = false;
        private float mLastTriggerTime = 0;

        public override void OnAwake()
        {
            TutorialMonsterCore.Event_UnderAttack += Event_Attacked;
        }

        public override void OnBehaviorComplete()
        {
            TutorialMonsterCore.Event_UnderAttack -= Event_Attacked;
        }

        public override TaskStatus OnUpdate()
        {
            if (mIsTrigger && (Time.time - mLastTriggerTime >= TimeRange.Value))
            {
                mIsTrigger = false;
                IsUnderAttack.SetValue(false);
            }
            return TaskStatus.Success;
        }

        private void Event_Attacked(int _rid, Vector3 _hitPt)
        {
            // Every event restarts the window, and the RID is ignored, so an attack on any monster
            // sets the flag.
            mLastTriggerTime = Time.time;
            mIsTrigger = true;
            IsUnderAttack.SetValue(true);
        }
    }
}
