/*
 * Behavior tree condition that compares two shared check point type values and succeeds when their
 * equality matches the IsEqual flag.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;



namespace Ixvirex.AI.Bots.Behavior
{
	[TaskCategory("單人Bot對戰")]
	public class BotSkillCheckPointTypeComparison : Conditional
	{
		public SharedBotSkillCheckPointType Type1;
		public SharedBotSkillCheckPointType Type2;
		public SharedBool IsEqual;
	
		public override TaskStatus OnUpdate()
		{
			// IsEqual picks the test: true succeeds on a match, false succeeds on a mismatch.
			if(IsEqual.Value)
			{
				if(Type1.Value == Type2.Value) return TaskStatus.Success;
				else  return TaskStatus.Failure;
			}
			else
			{
				if(Type1.Value != Type2.Value) return TaskStatus.Success;
				else return TaskStatus.Failure;
			}
			
		}
	}
}
