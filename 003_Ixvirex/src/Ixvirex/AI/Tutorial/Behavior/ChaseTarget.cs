/*
 * Behavior tree action that sends the bot's path-finding toward the local player's position as
 * read when the task starts, and succeeds once the path-finding callback reports arrival.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using Ixvirex.AI.Bots;

namespace Ixvirex.AI.Tutorial.Behavior
{
    [TaskCategory("新手教學/教學關卡")]
    public class ChaseTarget : Action
    {
        public SharedInt RID;
        public SharedFloat Speed;
        public SharedFloat AttackRange;
        public SharedFloat StoppingDistanceRate;//0~1
        public SharedBotPathFinding Path;
        
        private CharacterStatus.PlayerStatus mTarget;
        private bool mIsCompleted=false;

        public override void OnAwake()
        {
            mTarget = CharacterStatus.Instance.Table[CharacterStatus.Instance.MinePlayerID];
        }

        public override void OnStart()
        {
            mIsCompleted = false;
            var pathFinding = Path.Value;
            pathFinding.Callback = Callback;
            // The stopping distance is a fraction of the attack range, with the rate clamped to
            // 0..1; for example, range 20 and rate 0.5 stop 10 units away.
            pathFinding.SetParameter(Speed.Value, AttackRange.Value * Mathf.Clamp01(StoppingDistanceRate.Value));
            pathFinding.GoTo(mTarget.TargetGameObj().transform.position);
        }

        public override TaskStatus OnUpdate()
        {
            if (mIsCompleted)
            {
                return TaskStatus.Success;
            }
            // Speed is pushed every frame, so changes to the shared value take effect mid-route.
            Path.Value.MoveSpeedUpdate(Speed.Value);
            return TaskStatus.Running;
        }

        public override void OnEnd()
        {
            // Runs whether the task succeeded or was interrupted, so movement stops either way.
            Path.Value.ShutDown();
        }

        private void Callback()
        {
            mIsCompleted = true;
        }
    }
}
