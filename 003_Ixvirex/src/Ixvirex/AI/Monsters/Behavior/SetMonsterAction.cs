/*
 * Behavior tree action that applies every listed pose, then every listed action, to the shared
 * monster animator and then succeeds. Empty arrays leave the animator untouched.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Ixvirex.AI.Monsters.Behavior
{
    [TaskCategory("Monster系列")]
    [TaskDescription("改變姿勢或動作(用陣列比較好控制)")]
    public class SetMonsterAction : Action
    {
        public SharedMonsterAnimator Animator;
        public MonsterPoseType[] PoseTypes = new MonsterPoseType[] { };
        public MonsterActionType[] ActionTypes = new MonsterActionType[] { };

        public override TaskStatus OnUpdate()
        {
            var animator = Animator.Value;
            // Every pose is sent before any action, and each array is applied in its listed order.
            for (int i = 0; i < PoseTypes.Length; i++)
            {
                animator.SetPose(PoseTypes[i]);
            }

            for (int i = 0; i < ActionTypes.Length; i++)
            {
                animator.SetAction(ActionTypes[i]);
            }
            return TaskStatus.Success;
        }
    }
}
