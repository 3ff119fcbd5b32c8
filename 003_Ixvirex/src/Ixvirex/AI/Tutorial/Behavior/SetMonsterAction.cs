/*
 * Behavior tree action that applies every listed pose and then every listed action to the shared
 * monster animator in a single update, then succeeds; empty arrays leave the animator untouched.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using Ixvirex.AI.Bots;

namespace Ixvirex.AI.Tutorial.Behavior
{
    [TaskCategory("新手教學/教學關卡")]
    [TaskDescription("改變姿勢或動作(用陣列比較好控制)")]
    public class SetMonsterAction : Action
    {
        public SharedMonsterAnimator Animator;
        public MonsterPoseType[] PoseTypes = new MonsterPoseType[0];
        public MonsterActionType[] ActionTypes = new MonsterActionType[0];

        public override TaskStatus OnUpdate()
        {
            MonsterAnimator animator = Animator.Value;
            // Poses are applied before actions, and each list is applied in array order.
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
