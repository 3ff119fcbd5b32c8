/*
 * Action that sidesteps a bot left or right of its facing. OnStart measures free space on each
 * side with rays from the main and body transforms and picks a side whose clearance exceeds
 * MinRange, at random when both do; with neither, the task is marked complete at once. While
 * running, the bot is driven through MoveControl until it covers the planned distance, a short ray
 * meets an obstacle, the Dodge animation reports through the action callback, or TimeOutDuration
 * passes. On success it sends a zero move, and OnEnd removes the callback.
 */
using UnityEngine;
using Ixvirex.Role;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Ixvirex.AI.Bots.Behavior
{
    /// <summary>
    /// 被攻擊 , 側向迴避
    /// </summary>
    [TaskCategory("單人Bot對戰")]
    [TaskDescription("隨機向左或右閃避,但必須有足夠的空間")]
    public class Dodge : Action
    {
        //角色的基礎位置
        public SharedTransform MyMainTrans;
        //角色身體位置
        public SharedTransform MyBodyTrans;
        //角色的編號
        public SharedInt RID;
        //移動速度
        public SharedFloat Speed;
        //角色動作管理器
        public SharedMotionAdapter RoleMotion;
        //左右偵測距離
        public SharedFloat MaxRange;
        //偵測允許的最小自由距離
        public SharedFloat MinRange;
        //最大持續時間
        public SharedFloat TimeOutDuration;
        //射線起始點
        public SharedVector3 StartPointOffset;

        private IBotData mPlayerData;
        /// <summary>
        /// 迴避是否結束
        /// </summary>
        private bool mIsDodgeCompleted;
        //開始時間
        private float mStartTime;
        //開始位置
        private Vector3 mStartPosition;
        //迴避方向
        private Vector3 mDodgeDirection;
        //必須移動的距離
        private float mTotalDis;

        public override void OnAwake()
        {
            // Indexed directly, so RID must already be in BotDatas when the tree wakes.
            mPlayerData = BotManager.BotDatas[RID.Value];
        }

        public override void OnStart()
        {
            //角色
            var myTrans = MyMainTrans.Value;
            //迴避方向
            mDodgeDirection = Vector3.zero;
            //空曠方向
            Vector3 openAreaDir = Vector3.zero;
            //空曠距離
            float openAreaDis = 0;
            //判斷方向
            if (GetDodgeInfo(myTrans, ref openAreaDir, ref openAreaDis))
            {
                SetDodge(myTrans, openAreaDir, openAreaDis);
                mIsDodgeCompleted = false;
            }
            else
            {
                mIsDodgeCompleted = true;
            }
            // Taken even when no dodge was possible; the task is then already complete and
            // succeeds on its first update.
            mStartTime = Time.time;
        }

        public override void OnEnd()
        {
            // The callback is registered only when a dodge starts but cleared in every case.
            RoleMotion.Value.SetActionCallback(null);
        }

        public override TaskStatus OnUpdate()
        {
            if (mIsDodgeCompleted || Time.time - mStartTime >= TimeOutDuration.Value)
            {
                // A zero move stops the movement driven below.
                mPlayerData.MoveControl.FixedUpdateMove(Vector3.zero, Space.World);
                return TaskStatus.Success;
            }

            var myTrans = MyMainTrans.Value;

            // Both sides are squared, since SetDodge stores mTotalDis squared.
            float currectMoveDis = (mStartPosition - myTrans.position).sqrMagnitude;
            // Once the planned distance is covered the bot is no longer moved, but the task stays
            // Running until the animation callback or the timeout ends it.
            if (currectMoveDis < mTotalDis)
            {
				var startPosition = myTrans.position + StartPointOffset.Value;
                RaycastHit hit;
                // A 0.2-unit probe from the offset start ends the dodge when an obstacle is just
                // ahead.
                if (Physics.Raycast(startPosition, mDodgeDirection, out hit, 0.2f, LayerManager.ObstacleLayer))
                {
                    mIsDodgeCompleted = true;
                }
                else
                {
                    mPlayerData.MoveControl.SetMoveSpeed(Speed.Value);
                    mPlayerData.MoveControl.FixedUpdateMove(mDodgeDirection, Space.World);
                }
            }
            return TaskStatus.Running;
        }

        private bool GetDodgeInfo(Transform _myTrans, ref Vector3 _dir, ref float _dis)
        {
            float leftLength = GetOpenAreaLength(-_myTrans.right);
            float rightLength = GetOpenAreaLength(_myTrans.right);

            // Comparisons are strict, so clearance exactly equal to MinRange counts as blocked.
            if (leftLength > MinRange.Value && rightLength > MinRange.Value)
            {
                bool isLeft = Random.value >= 0.5f;
                _dir = isLeft ? -_myTrans.right : _myTrans.right;
                _dis = isLeft ? leftLength : rightLength;
                return true;
            }

            if (leftLength > MinRange.Value)
            {
                _dir = -_myTrans.right;
                _dis = leftLength;
                return true;
            }

            if (rightLength > MinRange.Value)
            {
                _dir = _myTrans.right;
                _dis = rightLength;
                return true;
            }

            return false;
        }

        private float GetOpenAreaLength(Vector3 _direction)
        {
            var myTransf = MyMainTrans.Value;
            var bodyTransf = MyBodyTrans.Value;
            RaycastHit headHit, bodyHit;
			// Anything on either layer mask counts as blocking.
			LayerMask targetLayer = LayerManager.BotAttackHitLayer | LayerManager.ObstacleLayer;

            bool isHeadHit = Physics.Raycast(myTransf.position, _direction, out headHit, MaxRange.Value, targetLayer);
            bool isBodyHit = Physics.Raycast(bodyTransf.position, _direction, out bodyHit, MaxRange.Value, targetLayer);

            // No hit counts as full MaxRange; MaxRange 6 with a hit at 3.2 gives 3.2.
            float headLength = isHeadHit ? headHit.distance : MaxRange.Value;
            float bodyLength = isBodyHit ? bodyHit.distance : MaxRange.Value;

            // The shorter ray wins, so both heights must be clear.
            return Mathf.Min(headLength, bodyLength);
        }

        private void SetDodge(Transform _myTrans, Vector3 _dir, float _dis)
        {
            // Keeps a 2-unit margin: 5 units open means 3 units of travel, stored as 9; 2 units or
            // less gives 0, so the bot is not moved.
            mTotalDis = Mathf.Pow(Mathf.Max(_dis - 2, 0), 2);
            mStartPosition = _myTrans.position;
            mDodgeDirection = _dir;
            RoleMotion.Value.SetActionCallback(Event_ActionCallback);

            //設置動作
            RoleMotion.Value.SetPoseDirection(new Vector2(mDodgeDirection.x, mDodgeDirection.z));
            // SetPoseDirection above gets the world dodge vector's x and z; stand and cease fire
            // are set before the Dodge action starts.
            RoleMotion.Value.SetPose(RolePose.Stand);
            RoleMotion.Value.SetAction(ActionState.CeaseFire);
            RoleMotion.Value.SetAction(ActionState.Dodge);
        }

        private void Event_ActionCallback(string _action)
        {
            // Only the action named Dodge ends the dodge; other action events are ignored.
            if (_action == "Dodge")
            {
                mIsDodgeCompleted = true;
            }
        }
    }
}
