/*
 * Action that walks a bot toward the detected target until it has a clear line of sight within a
 * shortened attack range or the path finder reports arrival. OnStart resolves the target, sets
 * standing move, computes the stop distance and sends the path finder to where the target stood at
 * that moment. OnUpdate keeps the move speed updated with the bot's MagSpeed and every few frames
 * linecasts head to head; a hit on the target's root within the stop distance, or the path
 * callback, completes the task. OnEnd stops the path finder and idles the motion.
 */
using UnityEngine;
using Ixvirex.Role;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Ixvirex.AI.Bots.Behavior
{
    /// <summary>
    /// 追逐目標
    /// </summary>
    [TaskCategory("單人Bot對戰")]
    public class ChaseTarget : Action
    {
        //角色動作管理器
        public SharedMotionAdapter Motion;
        //我的編號
        public SharedInt RID;
        //偵測到目標的編號
        public SharedInt DetectedID;
        //移動速度
        public SharedFloat Speed;
        //攻擊範圍
        public SharedFloat AttackRange;
        //射線起始點
        public SharedVector3 HeadOffset;
        //偵測射線的頻率
        public SharedInt SkippedFrames;
        //攻擊範圍縮減比例
        public SharedFloat StoppingDistanceRate;
        //尋路器
        public SharedBotPathFinding Path;

        /// <summary>
        /// 角色資料
        /// </summary>
        private IBotData mMyData;
        /// <summary>
        /// 偵測到的目標資料
        /// </summary>
        private IBotData mTargetData;
        /// <summary>
        /// 是否已停止
        /// </summary>
        private bool mIsCompleted;
        /// <summary>
        /// 停止距離
        /// </summary>
        private float mStoppedDistance;
        /// <summary>
        /// 當前幀數
        /// </summary>
        private int mFrames;

        public override void OnAwake()
        {
            mMyData = BotManager.BotDatas[RID.Value];
        }

        public override void OnStart()
        {
            // With no target the task fails in OnUpdate. If the ID is missing from BotDatas, it
            // also fails there.
            mIsCompleted = false;
            //判斷是否有偵測到任何人
            if (DetectedID.Value == 0)
            {
                return;
            }

            mTargetData = null;
			if (!BotManager.BotDatas.TryGetValue(DetectedID.Value, out mTargetData))
			{
				return;
			}
            
            //切換動作為站立
            Motion.Value.SetPose(RolePose.Stand);
            //切換動作為行走
            Motion.Value.SetAction(ActionState.Move);
            //同步角色方向
            Motion.Value.SetDefaultPoseDirection();
            //停止距離
            mStoppedDistance = AttackRange.Value * Mathf.Clamp01(StoppingDistanceRate.Value);
            //目標角色
            var target = mTargetData.Root;
            //尋路控制
            var myPath = Path.Value;
            // Arrival on the path sets mIsCompleted through Callback.
            myPath.Callback = Callback;
            // This passes a fixed 0.5 where GoToLocation passes its clamped StoppingDistance.
            myPath.SetParameter(Speed.Value, 0.5f);
            // The destination is taken once; a moving target is not followed, since the path is
            // not reissued during OnUpdate.
            myPath.GoTo(target.transform.position);
        }

        public override TaskStatus OnUpdate()
        {
            if (DetectedID.Value == 0 || mTargetData == null)
            {
                return TaskStatus.Failure;
            }

            if (mIsCompleted)
            {
                return TaskStatus.Success;
            }

            // MagSpeed is added on every tick, so changes to it apply while moving.
            Path.Value.MoveSpeedUpdate(Speed.Value + mMyData.MagSpeed);

            // mFrames is not reset in OnStart; after the first cast a linecast runs every
            // SkippedFrames + 1 updates, so 3 means every fourth update.
            if (mFrames > SkippedFrames.Value)
            {
                //射線起始點
				var rayStart = mMyData.Head.position - HeadOffset.Value;
                //碰撞點
                RaycastHit raycastHit;
                //自己和目標的起始點
                var startPoint = mTargetData.Head.position - HeadOffset.Value;
                //如果之間有其他障礙物則不計算
                if (Physics.Linecast(rayStart, startPoint, out raycastHit, LayerManager.BotSearchLayer) &&
                    raycastHit.collider.gameObject == mTargetData.Root &&
                    raycastHit.distance <= mStoppedDistance)
                {
					// The hit collider must sit on the target's root object, and any obstacle
					// earlier on the line blocks it; the stop distance is AttackRange × clamped
					// rate, e.g. 20 × 0.8 = 16, and a rate of 1.5 is clamped to give 20.
					mIsCompleted = true; 
                }
                mFrames = 0;
            }
            mFrames++;

            return TaskStatus.Running;
        }

        public override void OnEnd()
        {
            // Runs however the task ended, including failure with no target.
            Path.Value.ShutDown();
            Motion.Value.SetAction(ActionState.Idle);
        }

        private void Callback()
        {
            mIsCompleted = true;
        }
    }
}
