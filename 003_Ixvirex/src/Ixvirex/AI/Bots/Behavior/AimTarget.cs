/*
 * Behavior tree action that turns a bot toward a detected target until it faces it within a random
 * tolerance. OnStart rolls that tolerance between MinAngle and MaxAngle and looks the target up
 * once in BotManager.BotDatas. Each OnUpdate then takes a point one unit above the target's root,
 * lets GetAimPoint decide whether to offset it, publishes the result to CurrentAimPoint and
 * BotManager, and turns the yaw of MyMainTrans toward it. Because the lookup is cached, a target
 * added after OnStart is seen only when the task starts again.
 */
using UnityEngine;
using Ixvirex.Role;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Ixvirex.AI.Bots.Behavior
{
    /// <summary>
    /// 瞄準目標
    /// </summary>
    [TaskCategory("單人Bot對戰")]
    public class AimTarget : Action
    {
        //角色的編號
        public SharedInt RID;
        //角色的基礎位置
        public SharedTransform MyMainTrans;
        //瞄準目標轉動速度
        public SharedFloat AimSpeed;
        //瞄準精度, 0為0% 1為100%
        public SharedFloat Precision;
        //偵測到目標的編號
        public SharedInt DetectedID;
        //目標方位最大角度
        public SharedFloat MaxAngle;
        //目標方位最小角度
        public SharedFloat MinAngle;
        //瞄準位置
        public SharedVector3 CurrentAimPoint;

        /// <summary>
        /// 偵測到的目標資料
        /// </summary>
        private IBotData mTargetData;
        /// <summary>
        /// 隨機角度
        /// </summary>
        private float mRandomAngle;

        public override void OnStart()
        {
            // The float overload of Random.Range includes both ends, so the tolerance can equal
            // either bound.
            mRandomAngle = Random.Range(MinAngle.Value, MaxAngle.Value);

			if (!BotManager.BotDatas.TryGetValue(DetectedID.Value, out mTargetData))
			{
				mTargetData = null;
			}
        }

        public override TaskStatus OnUpdate()
        {
            Transform myTrans = MyMainTrans.Value;

			if (mTargetData == null)
			{
				return TaskStatus.Failure;
			}

            //目標控制集中點
            Vector3 targetPos = mTargetData.Root.transform.position;
            targetPos.y++;
            //目標瞄準位置
            Vector3 targetAim = GetAimPoint(targetPos, Precision.Value);
            //保存瞄準結果
            CurrentAimPoint.SetValue(targetAim);
            //記錄目標點
            BotManager.SetAimPoint(RID.Value, targetAim);

            // Vector3 is a struct, so flattening the height here does not touch the stored aim
            // point; it only makes LookRotation produce a pure yaw.
            targetAim.y = myTrans.position.y;
            Quaternion targetRotate = Quaternion.LookRotation(targetAim - myTrans.position);

            // With t = deltaTime × AimSpeed the bot turns a fixed share of the remaining angle
            // each frame; AimSpeed 5 at 60 fps is about 8% per frame, so it slows as it closes in.
            myTrans.rotation = Quaternion.Slerp(myTrans.rotation, targetRotate, Time.deltaTime * AimSpeed.Value);

            if (Quaternion.Angle(myTrans.rotation, targetRotate) <= mRandomAngle)
            {
                return TaskStatus.Success;
            }

            return TaskStatus.Running;
        }

        private Vector3 GetAimPoint(Vector3 _point , float _precision)
        {
			// The int overload returns 0 to 100, so precision 0.7 hits exactly on rolls 0–70 (71
			// of 101), precision 1 always hits, and precision 0 still hits on a roll of 0.
			if (Random.Range(0, 101) <= _precision * 100)
            {
                return _point;
            }
            // A miss offsets each axis by 1 − precision to 1 units; precision 0.7 gives 0.3 to 1.
            float offsetX = Random.Range(1 - _precision, 1f),
                  offsetY = Random.Range(1 - _precision, 1f);

            // Each axis picks its sign separately, so the miss can fall in any of four quadrants.
            offsetX = IsNegative() ? offsetX * -1f : offsetX * 1f;
            offsetY = IsNegative() ? offsetY * -1f : offsetY * 1f;

            _point.x += offsetX;
            _point.y += offsetY;
            return _point;
        }

        private bool IsNegative()
        {
            return Random.value <= 0.5f;
        }
    }
}
