/*
 * Action that steps a bot sideways out from a wall cover pose. OnStart decides once whether the
 * pose is AgainstL or AgainstR; for any other pose the task succeeds on its first update without
 * moving. Otherwise it fixes a target MoveOffset to the bot's left for AgainstL or right for
 * AgainstR, and each update eases the transform toward it until it is within 0.08 units.
 */
using UnityEngine;
using Ixvirex.Role;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Ixvirex.AI.Bots.Behavior
{
    [TaskCategory("單人Bot對戰")]
    [TaskDescription("靠牆掩蔽的時候,跳出掩體外")]
    public class ChangePositionFromCoverPoint : Action
    {
        //角色的位置
        public SharedTransform MyMainTrans;
        //角色動作管理器
        public SharedMotionAdapter RoleMotion;
        //移動速度
        public SharedFloat MoveSpeed;
        //移動偏移
        public SharedFloat MoveOffset;

        private bool mIsIgnore;

        private Vector3 mTargetPos;

        public override void OnStart()
        {
            mIsIgnore = IsIgnore();
            if (!mIsIgnore)
            {
                mTargetPos = GetNewPosition();
            }
        }

        public override TaskStatus OnUpdate()
        {
            if (mIsIgnore)
            {
                return TaskStatus.Success;
            }

            var myTrans = MyMainTrans.Value;
            // Lerp with deltaTime × MoveSpeed covers a share of the remaining gap each frame;
            // MoveSpeed 10 at 60 fps is about 17%, so the bot slows near the end.
            myTrans.position = Vector3.Lerp(myTrans.position, mTargetPos, Time.deltaTime * MoveSpeed.Value);

            // 0.0064 is 0.08 squared, so squared distances are compared without a square root.
            if ((myTrans.position - mTargetPos).sqrMagnitude < 0.0064f)
            {
                return TaskStatus.Success;
            }
            return TaskStatus.Running;
        }

        private bool IsIgnore()
        {
            var currentPose = RoleMotion.Value.CurrentPose;
            if (currentPose != RolePose.AgainstL && currentPose != RolePose.AgainstR)
            {
                return true;
            }
            return false;
        }

        private Vector3 GetNewPosition()
        {
            var currentPose = RoleMotion.Value.CurrentPose;
            var myPos = MyMainTrans.Value.position;
            if (currentPose == RolePose.AgainstL)
            {
                // The target uses the transform's right vector at start; turning afterwards does
                // not move it.
                return myPos - (MyMainTrans.Value.right * MoveOffset.Value);
            }

            if (currentPose == RolePose.AgainstR)
            {
                return myPos + (MyMainTrans.Value.right * MoveOffset.Value);
            }

            return myPos;
        }
    }
}
