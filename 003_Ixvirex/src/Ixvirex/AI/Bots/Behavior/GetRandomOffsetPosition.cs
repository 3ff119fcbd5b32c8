/*
 * Action that moves TargetPosition forward along the bot's facing with a random diagonal jitter,
 * then succeeds.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Ixvirex.AI.Bots.Behavior
{
    /// <summary>
    /// 取得新位置
    /// </summary>
    [TaskCategory("單人Bot對戰")]
    [TaskDescription("往隨機位置偏移(搭配人物重疊偵測)")]
    public class GetRandomOffsetPosition : Action
    {
        /// <summary>
        /// 自己的Transform
        /// </summary>
        public SharedTransform MyMainTrans;
        /// <summary>
        /// 目標位置
        /// </summary>
        public SharedVector3 TargetPosition;
        /// <summary>
        /// 隨機在前後方的偏移
        /// </summary>
        public SharedFloat MoveOffset;
        /// <summary>
        /// 移動偏移
        /// </summary>
        public SharedFloat MoveDistance;

        public override TaskStatus OnUpdate()
        {
            // Forward is a unit vector, but ±MoveOffset is added to x and z separately; forward
            // (0,0,1) with +0.5 and −0.5 and MoveDistance 2 moves the target by (1, 0, 1).
            var newTargetPos = MyMainTrans.Value.forward;
            newTargetPos.x += GetRandomOffset();
            newTargetPos.z += GetRandomOffset();

            // Adds to the existing value, so repeated runs accumulate instead of starting from the
            // bot.
            TargetPosition.SetValue(TargetPosition.Value + newTargetPos*MoveDistance.Value);
            return TaskStatus.Success;
        }

        private float GetRandomOffset()
        {
            bool isLeft = Random.value >= 0.5f;
            return isLeft ? -MoveOffset.Value : MoveOffset.Value;
        }
    }
}
