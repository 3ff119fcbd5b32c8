/*
 * Behavior tree actions for lobby tutorial steps that share one restore rule: while IsRestoring is
 * set, a task whose CurrentStep differs from RestoringCheckpoint does nothing and succeeds, and
 * the matching task clears IsRestoring. LobbyTutorialStep activates its targets, begins the step
 * and runs until IsCompleted is set; LobbyTutorialStepBegin and LobbyTutorialStepEnd only call
 * StepBegin or StepEnd and succeed on their first update.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Ixvirex.Tutorials
{
	[TaskCategory("新手教學")]
	[TaskDescription("大廳新手教學專用")]
	public class LobbyTutorialStep : Action
	{
		[Tooltip("是否進行還原")]
		public SharedBool	IsRestoring;
		[Tooltip("還原的步驟")]
		public SharedTutorialStep	RestoringCheckpoint;
		public SharedTutorialStep	CurrentStep;
		public SharedLobbyTutorialMain Main;

		public SharedGameObject[]		Targets = new SharedGameObject[0]; // 啟動本步驟的GameObject列
		public SharedBool	IsCompleted;
		public SharedBool	IsKeepingUI;


		public override void OnStart()
		{
			if (IsSkipped())
				return;

			// Clearing the flag here is what lets this task and all later ones run instead of
			// being skipped, since OnUpdate checks IsSkipped again.
			if (IsRestoring.Value)
				IsRestoring.SetValue(false);

			// Reset before StepBegin so a true value left from an earlier step cannot end this one
			// on the first update.
			IsCompleted.SetValue(false);

			for(int i = 0; i < Targets.Length; i++)
				Targets[i].Value.SetActive(true);

			Main.Value.StepBegin(CurrentStep.Value);
		}

		public override TaskStatus OnUpdate()
		{
			if (IsSkipped())
				return TaskStatus.Success;

			if (IsCompleted.Value)
			{
				// Runs once per completion, as the task returns Success on the same update.
				Main.Value.CloseAllStep(IsKeepingUI.Value);
				return TaskStatus.Success;
			}
			else
				return TaskStatus.Running;
		}

		bool IsSkipped()
		{
			if (!IsRestoring.Value)
				return false;

			return !(CurrentStep.Value == RestoringCheckpoint.Value);
		}
	}



	[TaskDescription("大廳新手教學專用")]
	[TaskCategory("新手教學")]
	public class LobbyTutorialStepBegin : Action
	{
		[Tooltip("是否進行還原")]
		public SharedBool	IsRestoring;
		[Tooltip("還原的步驟")]
		public SharedTutorialStep	RestoringCheckpoint;
		public SharedTutorialStep	CurrentStep;
		public SharedLobbyTutorialMain Main;


		public override void OnStart()
		{
			if (IsSkipped())
			{
				return;
			}
			if (IsRestoring.Value)
				IsRestoring.SetValue(false);

			Main.Value.StepBegin(CurrentStep.Value);
		}

		public override TaskStatus OnUpdate()
		{
			// Succeeds even when OnStart was skipped.
			return TaskStatus.Success;
		}

		bool IsSkipped()
		{
			if (!IsRestoring.Value)
				return false;

			return !(CurrentStep.Value == RestoringCheckpoint.Value);
		}
	}


	[TaskCategory("新手教學")]
	[TaskDescription("大廳新手教學專用")]
	public class LobbyTutorialStepEnd : Action
	{
		[Tooltip("是否進行還原")]
		public SharedBool	IsRestoring;
		[Tooltip("還原的步驟")]
		public SharedTutorialStep	RestoringCheckpoint;
		public SharedTutorialStep	CurrentStep;
		public SharedLobbyTutorialMain Main;


		public override void OnStart()
		{
			if (IsSkipped())
			{
				return;
			}
			if (IsRestoring.Value)
				IsRestoring.SetValue(false);

			Main.Value.StepEnd();
		}

		public override TaskStatus OnUpdate()
		{
			return TaskStatus.Success;
		}

		bool IsSkipped()
		{
			if (!IsRestoring.Value)
				return false;

			return !(CurrentStep.Value == RestoringCheckpoint.Value);
		}
	}
}
