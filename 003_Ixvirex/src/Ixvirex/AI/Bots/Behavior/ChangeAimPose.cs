/*
 * Action that makes a bot at cover stand up when the detected enemy lies too far off the cover
 * direction. It fails with no transform, a detected ID of 0 or an ID missing from
 * BotManager.BotDatas, and succeeds at once when no cover point is set or the bot already stands.
 * Otherwise it compares the directions from the bot to the cover point and to the enemy.
 */
using UnityEngine;
using Ixvirex.Role;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Ixvirex.AI.Bots.Behavior
{
    [TaskCategory("單人Bot對戰")]
    [TaskDescription("改變掩蔽的瞄準姿勢")]
    public class ChangeAimPose : Action
    {
        //角色的位置
        public SharedTransform MyMainTrans;
        //角色動作管理器
        public SharedMotionAdapter RoleMotion;
        //掩蔽的位置
        public SharedTransform CoverPointTrans;
        //偵測到的敵軍ID
        public SharedInt DetectedID;
        //限制的角度 , 角度絕對值小於這個值不會進行
        public SharedFloat LimitedAngle;

        public override TaskStatus OnUpdate()
        {
            var myTrans = MyMainTrans.Value;
            var detectedID = DetectedID.Value;
            if (myTrans == null || detectedID == 0)
            {
                return TaskStatus.Failure;
            }
            // Stand is the only pose this task sets, so a standing bot needs no angle check.
            if (CoverPointTrans.Value == null || RoleMotion.Value.CurrentPose == RolePose.Stand)
            {
                return TaskStatus.Success;
            }

            IBotData detectedData = null;
            if (!BotManager.BotDatas.TryGetValue(detectedID, out detectedData))
            {
                return TaskStatus.Failure;
            }

            //偵測敵軍位置
            var detectedPos = detectedData.Root.transform.position;
            //掩蔽點方向
            var coverPointDir = Quaternion.LookRotation(CoverPointTrans.Value.position - myTrans.position);
            //敵軍方向
            var detectedDir = Quaternion.LookRotation(detectedPos - myTrans.position);
            //判斷角度
            if (Quaternion.Angle(coverPointDir, detectedDir) > LimitedAngle.Value)
            {
                //設置姿勢
                RoleMotion.Value.SetPose(RolePose.Stand);
            }
            // The directions are not flattened, so height differences add to the angle. With
            // LimitedAngle 45 and the enemy 60° off the cover direction the bot stands; at 30° its
            // pose is kept. Both cases succeed.
            return TaskStatus.Success;
        }
    }
}
