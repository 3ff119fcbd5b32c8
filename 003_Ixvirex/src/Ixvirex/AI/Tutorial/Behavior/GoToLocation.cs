/*
 * Behavior tree action that drives the bot's path-finding to TargetPosition as read at task start
 * and keeps the speed in sync each frame. It succeeds when the arrival callback fires and shuts
 * the path-finding down whenever the task ends.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using Ixvirex.AI.Bots;

namespace Ixvirex.AI.Tutorial.Behavior
{
    [TaskCategory("新手教學/教學關卡")]
    public class GoToLocation : Action
    {
        public SharedFloat Speed;
        public SharedFloat StoppingDistance;
        public SharedBotPathFinding Path;
        public SharedVector3 TargetPosition;
        
        private bool mIsCompleted=false;
        
        public override void OnStart()
        {
            mIsCompleted = false;
            var pathFinding = Path.Value;
            pathFinding.Callback = Callback;
            // The stopping distance is clamped to 0..1, so a value of 2.5 stops 1 unit away.
            pathFinding.SetParameter(Speed.Value, Mathf.Clamp01(StoppingDistance.Value));
            pathFinding.GoTo(TargetPosition.Value);
        }
       
        public override TaskStatus OnUpdate()
        {
            if (mIsCompleted)
            {
                return TaskStatus.Success;
            }
            Path.Value.MoveSpeedUpdate(Speed.Value);
            return TaskStatus.Running;
        }

        public override void OnEnd()
        {
            Path.Value.ShutDown();
        }

        private void Callback()
        {
            mIsCompleted = true;
        }
    }
}
