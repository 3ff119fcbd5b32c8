/*
 * Action that picks a sidestep destination around a detected target and stores it in NewPosition
 * without moving the bot. It takes the unit direction from the bot to the target, rotates it about
 * the vertical axis by a random angle between rotateMin and rotateMax with a random sign, and
 * places the point MoveOffset along that direction. It fails when the target ID is missing from
 * BotDatas or the target has no root.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Ixvirex.AI.Bots.Behavior
{
    [TaskCategory("單人Bot對戰")]
    [TaskDescription("搭配偵測人物重疊(攻擊模式),隨機往側邊移動")]
    public class ChangeAttackPosition : Action
    {
        /// <summary>
        /// 自己的Transform
        /// </summary>
        public SharedTransform MyMainTrans;
        /// <summary>
        /// 偵測到的目標
        /// </summary>
        public SharedInt DetectedID;
        /// <summary>
        /// 往目標移動的距離
        /// </summary>
        public SharedFloat MoveOffset;
        /// <summary>
        /// 旋轉角度最小值
        /// </summary>
        public SharedFloat rotateMin;
        /// <summary>
        /// 旋轉角度最大值
        /// </summary>
        public SharedFloat rotateMax;
        /// <summary>
        /// 新位置資料
        /// </summary>
        public SharedVector3 NewPosition;

        public override TaskStatus OnUpdate()
        {
            //目標角色
            IBotData target;

            if (!BotManager.BotDatas.TryGetValue(DetectedID.Value, out target))
            {
                return TaskStatus.Failure;
            }
            var targetRoot = target.Root;
            if (targetRoot == null)
            {
                return TaskStatus.Failure;
            }

            //自己的Trans
            var myTrans = MyMainTrans.Value;
            var myPos = myTrans.position;

            //目標的位置
            var targetPos = targetRoot.transform.position;
            //新的方向
            var newDir = (targetPos - myPos).normalized;
            //角度
            float angle = Random.Range(rotateMin.Value, rotateMax.Value);
            // The sign flip makes either side equally likely.
            angle = (Random.value >= 0.5f) ? angle*-1 : angle;
            // With the target straight ahead on +Z, 30° and MoveOffset 2 give roughly (1, 0, 1.73)
            // from the bot; −30° mirrors it. Height difference stays in the direction, so the
            // point can rise or fall.
            newDir = Quaternion.Euler(0, angle, 0)*newDir;
            //設定新座標
            NewPosition.SetValue(myPos + newDir * MoveOffset.Value);
            return TaskStatus.Success;
        }
    }
}
