/*
 * Action that asks ZoneModel for the pose matching the bot's position relative to its cover point,
 * writes it to RolePoseType, and succeeds.
 */
using UnityEngine;
using Ixvirex.Role;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Ixvirex.AI.Bots.Behavior
{
    /// <summary>
    /// 取得掩蔽姿勢
    /// </summary>
    [TaskCategory("單人Bot對戰")]
    public class GetCoverPose : Action
    {
        //角色位置
        public SharedTransform MyMainTrans;
        //掩護物位置
        public SharedTransform CoverPointTrans;
        //回傳的值
        public SharedRolePoseType RolePoseType;

        public override TaskStatus OnUpdate()
        {
            RolePoseType.SetValue(ZoneModel.GetRolePose(CoverPointTrans.Value, MyMainTrans.Value));
            return TaskStatus.Success;
        }
    }
}
