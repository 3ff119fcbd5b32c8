/*
 * Action that walks a bot to TargetPosition with the shared path finder. OnStart looks up the bot
 * data, registers Callback, sets speed and a stop value clamped to 0–1, starts the path, and sets
 * standing move facing its root's forward direction. OnUpdate updates the move speed with MagSpeed
 * until the callback marks arrival; OnEnd stops the path finder and returns the bot to idle.
 */
using UnityEngine;
using Ixvirex.Role;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Ixvirex.AI.Bots.Behavior
{
    /// <summary>
    /// 前往指定位置
    /// </summary>
    [TaskCategory("單人Bot對戰")]
    public class GoToLocation : Action
    {
        //角色動作管理器
        public SharedMotionAdapter Motion;
        //角色編號
        public SharedInt RID;
        //移動速度
        public SharedFloat Speed;
        //停止距離
        public SharedFloat StoppingDistance;
        //尋路器
        public SharedBotPathFinding Path;
        //目標的位置
        public SharedVector3 TargetPosition;

        /// <summary>
        /// 角色資料
        /// </summary>
        private IBotData mPlayerData;
        /// <summary>
        /// 是否已停止
        /// </summary>
        private bool mIsCompleted;

        public override void OnStart()
        {
            mIsCompleted = false;
            mPlayerData = BotManager.BotDatas[RID.Value];

            //尋路控制
            var myPath = Path.Value;
            myPath.Callback = Callback;
            // Clamped to 0–1, so a StoppingDistance of 2 is passed as 1.
            myPath.SetParameter(Speed.Value, Mathf.Clamp01(StoppingDistance.Value));
            myPath.GoTo(TargetPosition.Value);

            //切換動作為站立
            Motion.Value.SetPose(RolePose.Stand);
            //切換動作為行走
            Motion.Value.SetAction(ActionState.Move);
            //方向
            var myDir = mPlayerData.Root.transform.forward;
            Motion.Value.SetPoseDirection(new Vector2(myDir.x, myDir.z));
        }

        public override TaskStatus OnUpdate()
        {
            if (mIsCompleted)
            {
                return TaskStatus.Success;
            }
            // Speed is re-sent every tick so changes to MagSpeed take effect while moving.
            Path.Value.MoveSpeedUpdate(Speed.Value + mPlayerData.MagSpeed);
            return TaskStatus.Running;
        }

        public override void OnEnd()
        {
            Path.Value.ShutDown();
            Motion.Value.SetAction(ActionState.Idle);
        }

        private void Callback()
        {
            mIsCompleted = true;
        }
    }
}
