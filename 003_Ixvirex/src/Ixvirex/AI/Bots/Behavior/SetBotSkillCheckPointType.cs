/*
 * Action that copies EnumValue into StoreResult and succeeds; OnReset sets both back to None.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
using Ixvirex.AI;
using Ixvirex.AI.Bots;
using Ixvirex.AI.Bots.Behavior;

namespace Ixvirex.AI.Bots.Behavior
{
	[TaskCategory("單人Bot對戰")]
	public class SetBotSkillCheckPointType : Action
	{
		public SharedBotSkillCheckPointType EnumValue;
		public SharedBotSkillCheckPointType StoreResult;
		
		public override TaskStatus OnUpdate()
		{
			// The copy runs on each update, so StoreResult follows EnumValue every time the task
			// runs.
			StoreResult.Value = EnumValue.Value;
			return TaskStatus.Success;
		}
		
		public override void OnReset()
		{
			EnumValue.Value = BotSkillCheckPointType.None;
			StoreResult.Value = BotSkillCheckPointType.None;
		}
	}
}
