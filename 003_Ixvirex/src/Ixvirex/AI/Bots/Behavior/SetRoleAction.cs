/*
 * Action that applies every listed pose, then every listed action, to the shared motion adapter.
 * It optionally resets the pose direction and succeeds within one update.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using Ixvirex.Role;
using Ixvirex.AI;
using Ixvirex.AI.Bots;
using Ixvirex.AI.Bots.Behavior;

namespace Ixvirex.AI.Bots.Behavior
{
	[TaskCategory("單人Bot對戰/共用")]
    [TaskDescription("改變人物姿勢或動作(可複選)")]
	public class SetRoleAction : Action
	{
		public SharedMotionAdapter Motion;
		public ActionState[] Actions = new ActionState[1];
		public RolePose[] Poses;
		public SharedBool IsResetDirection;

		public override TaskStatus OnUpdate()
		{
			// Poses are applied before actions, each in array order.
			for (int _i = 0, _imax = Poses.Length; _i < _imax; _i++)
			{
				var _pose = Poses[_i];
				Motion.Value.SetPose(_pose);
			}
			for (int _i = 0, _imax = Actions.Length; _i < _imax; _i++)
			{
				var _action = Actions[_i];

				Motion.Value.SetAction(_action);
			}

			if (IsResetDirection.Value)
				Motion.Value.SetDefaultPoseDirection();

			return TaskStatus.Success;
		}
	}
}
