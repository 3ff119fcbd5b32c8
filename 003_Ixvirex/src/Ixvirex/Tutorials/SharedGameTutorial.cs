/*
 * Behavior Designer actions for the tutorial tree. GameTutorialScenario and GameTutorialStep clear
 * IsCompleted, activate their targets and begin their step on the shared tutorial main. They then
 * report Running on every update until IsCompleted turns true, at which point they close all steps
 * and succeed. The scenario action also runs a coroutine that waits, plays the drama script chosen
 * by DramaIndex, waits again and then calls StepEnd. GetRemainAI stores the count of tutorial
 * monsters left in a shared int and succeeds at once.
 */
using System.Collections;
using System.Collections.Generic;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

using Ixvirex.Tutorials;

namespace Ixvirex.Tutorials
{
    [TaskDescription("遊戲新手教學:劇情對話")]
    [TaskCategory("新手教學")]
    public class GameTutorialScenario : Action
    {
        public SharedTutorialStep CurrentStep;
        public SharedGameTutorialMain Main;
        public SharedTinyDrama Drama;
        public SharedInt DramaIndex;
        public SharedString DramaTag;
        public SharedGameObject[] Targets = new SharedGameObject[0];
        public SharedFloat DelayToStart;
        public SharedFloat DelayToEnd;
        public SharedBool IsCompleted;

        public override void OnStart()
        {
            // Reset before anything else, so a true value left from an earlier run of this task
            // cannot end it on its first update.
            IsCompleted.SetValue(false);

            for (var count = 0; count < Targets.Length; count++)
            {
                Targets[count].Value.SetActive(true);
            }

            StartCoroutine(WaitForCompleted());

            Main.Value.StepBegin(CurrentStep.Value);
        }

        public override TaskStatus OnUpdate()
        {
            // Nothing in this class sets IsCompleted to true, so the task ends only when another
            // writer of the shared variable sets it.
            if (IsCompleted.Value)
            {
                Main.Value.CloseAllStep();
                return TaskStatus.Success;
            }
            else
            {
                return TaskStatus.Running;
            }
        }

        IEnumerator WaitForCompleted()
        {
            // When the delay is zero or less, the wait is skipped. The script lookup and the drama
            // start then run inside the StartCoroutine call, before StepBegin.
            if (DelayToStart.Value > 0)
            {
                yield return new UnityEngine.WaitForSeconds(DelayToStart.Value);
            }

            var scripts = Main.Value.GetScenarioScript(DramaIndex.Value);
            var args = Main.Value.GetScenarioArgs(DramaIndex.Value);

            // Yielding on the nested coroutine holds back DelayToEnd and StepEnd until the drama
            // has finished.
            yield return StartCoroutine(Drama.Value.Go_co(scripts, DramaTag.Value, args));

            if (DelayToEnd.Value > 0)
            {
                yield return new UnityEngine.WaitForSeconds(DelayToEnd.Value);
            }
            Main.Value.StepEnd();
        }
    }

    [TaskDescription("遊戲新手教學專用")]
    [TaskCategory("新手教學")]
    public class GameTutorialStep : Action
    {
        public SharedTutorialStep CurrentStep;
        public SharedGameTutorialMain Main;
        public SharedGameObject[] Targets = new SharedGameObject[0];
        public SharedBool IsCompleted;

        public override void OnStart()
        {
            IsCompleted.SetValue(false);

            for (var count = 0; count < Targets.Length; count++)
            {
                Targets[count].Value.SetActive(true);
            }

            Main.Value.StepBegin(CurrentStep.Value);
        }

        public override TaskStatus OnUpdate()
        {
            if (IsCompleted.Value)
            {
                Main.Value.CloseAllStep();
                return TaskStatus.Success;
            }
            else
            {
                return TaskStatus.Running;
            }
        }
    }

    [TaskCategory("新手教學")]
    [TaskDescription("遊戲新手教學:取得還未殲滅的AI數量")]
    public class GetRemainAI : Action
    {
        public SharedInt RemainAI;

        public override void OnStart()
        {
            RemainAI.SetValue(TutorialMonsterCore.GetRemainCount());
        }

        public override TaskStatus OnUpdate()
        {
            return TaskStatus.Success;
        }
    }
}
