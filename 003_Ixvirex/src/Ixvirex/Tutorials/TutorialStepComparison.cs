/*
 * Behavior tree condition that succeeds while Main's current step equals Step and fails otherwise,
 * rechecked on every update.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Ixvirex.Tutorials
{
	[TaskCategory("新手教學")]
	public class TutorialStepComparison : Conditional
	{
		public SharedLobbyTutorialMain Main;
		public SharedTutorialStep		Step;

		public override TaskStatus OnUpdate()
		{
			if (Main.Value.CurrentStep == Step.Value)
				return TaskStatus.Success;
			else
				return TaskStatus.Failure;
		}
	}
}
