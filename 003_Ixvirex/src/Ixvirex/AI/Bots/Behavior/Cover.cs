/*
 * Action that snaps a bot into cover in one tick: it applies the stored pose with the idle action,
 * moves the transform to CoverPointLocation at its current height, takes the cover point's
 * rotation, and succeeds.
 */
using UnityEngine;
using Ixvirex.Role;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Ixvirex.AI.Bots.Behavior
{
    /// <summary>
    /// 掩蔽
    /// </summary>
    [TaskCategory("單人Bot對戰")]
    public class Cover : Action
    {
        //角色基礎Transform
        public SharedTransform MyMainTrans;
        //角色動作管理器
        public SharedMotionAdapter Motion;
        //掩體姿勢
        public SharedRolePoseType RolePose;
        //掩體的Transfrom
        public SharedTransform CoverPointTrans;
        //掩體位置
        public SharedVector3 CoverPointLocation;

        public override TaskStatus OnUpdate()
        {
            //改變姿勢
            Motion.Value.SetPose(RolePose.Value);
            //改變動作
            Motion.Value.SetAction(ActionState.Idle);
            //改變位置
            var myPos = CoverPointLocation.Value;
            // Keeping the current y avoids lifting or sinking the bot when the stored location has
            // a different height.
            myPos.y = MyMainTrans.Value.position.y;
            MyMainTrans.Value.position = myPos;
            //改變方向
            MyMainTrans.Value.rotation = CoverPointTrans.Value.rotation;
            return TaskStatus.Success;
        }
    }
}
