/*
 * Two behavior tree actions for the in-game tutorial: one launches the AI group numbered by
 * RespawnGroup, the other shuts down all AI; each acts in OnStart and succeeds on its first
 * update.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Ixvirex.Tutorials
{
	[TaskDescription("遊戲新手教學:啟動AI群組")]
	[TaskCategory("新手教學")]
	public class RespawnAI : Action
	{
		/// <summary>
		/// 要啟動的AI群組
		/// </summary>
		public SharedInt RespawnGroup;

		public override void OnStart()
		{
			TutorialAIManager.Launch(RespawnGroup.Value);
		}

		public override TaskStatus OnUpdate()
		{
			return TaskStatus.Success;
		}
	}

	[TaskDescription("遊戲新手教學:關閉所有AI")]
	[TaskCategory("新手教學")]
	public class ShutdownAllAI : Action
	{
		public override void OnStart()
		{
			TutorialAIManager.ShutdownAll();
		}

		public override TaskStatus OnUpdate()
		{
			return TaskStatus.Success;
		}
	}
}
