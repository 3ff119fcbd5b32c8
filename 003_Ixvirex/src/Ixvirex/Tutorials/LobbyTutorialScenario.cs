/*
 * Behavior tree action that activates a target object, begins the current lobby step, plays a
 * drama script with optional delays around it, then ends the step and succeeds once IsCompleted is
 * set. During a restore, a task whose step is not the saved checkpoint does nothing and succeeds
 * at once; the task matching the checkpoint clears IsRestoring so later tasks run normally.
 */
using System.Collections;
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Ixvirex.Tutorials
{
	[TaskCategory("新手教學")]
	[TaskDescription("大廳新手教學:劇情對話")]
	public class LobbyTutorialScenario : Action
	{
		[BehaviorDesigner.Runtime.Tasks.Tooltip("是否進行還原")]
		public SharedBool IsRestoring;
		[BehaviorDesigner.Runtime.Tasks.Tooltip("還原的步驟")]
		public SharedTutorialStep	RestoringCheckpoint;
		public SharedTutorialStep	CurrentStep;
		public SharedLobbyTutorialMain Main;
		public SharedTinyDrama		Drama;
		public SharedGameObject	Target; // 啟動本步驟的GameObject
		public SharedInt DramaIndex; // 劇情劇本的索引
		public SharedString DramaTag;
		public SharedFloat DelayToStart; // 延遲開始劇情
		public SharedFloat DelayToEnd; // 劇情後延遲操作關閉UI
		public SharedBool IsCompleted;
		public SharedBool IsKeepingUI;


		public override void OnStart()
		{
			if (IsSkipped())
				return;

			if (IsRestoring.Value)
				IsRestoring.SetValue(false);

			IsCompleted.SetValue(false);
			Target.Value.SetActive(true);
			// With no start delay, the coroutine runs to its first yield inside StartCoroutine, so
			// the script lookup and drama start happen before StepBegin.
			this.StartCoroutine(WaitForCompleted());

			Main.Value.StepBegin(CurrentStep.Value);
		}

		public override TaskStatus OnUpdate()
		{
			if (IsSkipped())
				return TaskStatus.Success;

			if (IsCompleted.Value)
			{
				Main.Value.CloseAllStep(IsKeepingUI.Value);
				return TaskStatus.Success;
			}
			else
				return TaskStatus.Running;
		}

		IEnumerator WaitForCompleted()
		{
			if (DelayToStart.Value > 0)
				yield return new WaitForSeconds(DelayToStart.Value);

			string scripts = Main.Value.GetScenarioScript(DramaIndex.Value);
			ArrayList args = Main.Value.GetScenarioArgs(DramaIndex.Value);

			yield return this.StartCoroutine(Drama.Value.Go_co(
				scripts,
				DramaTag.Value,
				args));

			if (DelayToEnd.Value > 0)
				yield return new WaitForSeconds(DelayToEnd.Value);
			
			Main.Value.StepEnd();
		}
		
		bool IsSkipped()
		{
			if (!IsRestoring.Value)
				return false;

			return !(CurrentStep.Value == RestoringCheckpoint.Value);
		}
	}
}
