/*
 * Action that copies the shared crowd control value EnumValue into StoreResult on each update and
 * succeeds; OnReset puts both back to None.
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
	public class SetCrowdControlType : Action
	{
		public SharedCrowdControlType EnumValue;
		public SharedCrowdControlType StoreResult;
		
		public override TaskStatus OnUpdate()
		{
			StoreResult.Value = EnumValue.Value;
			return TaskStatus.Success;
		}
		
		public override void OnReset()
		{
			EnumValue.Value = CrowdControlType.None;
			StoreResult.Value = CrowdControlType.None;
		}
	}
}
