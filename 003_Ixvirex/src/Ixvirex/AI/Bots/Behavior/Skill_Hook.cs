/*
 * Action that throws Fury's chain once from OnStart and succeeds on the first update. The request
 * starts at the body and faces the aim point.
 */
using Ixvirex.AI.Bots.Behavior;

namespace Ixvirex.AI.Bots.Behavior
{
    using UnityEngine;
    using BehaviorDesigner.Runtime;
    using BehaviorDesigner.Runtime.Tasks;

    /// <summary>
    /// 炙燄鎖鍊 - Fury專用
    /// </summary>
    [TaskDescription("炙燄鎖鍊")]
    [TaskCategory("單人Bot對戰/Fury專用")]
    public class Skill_Hook : Action
    {
        public SharedInt RID;
        public SharedTransform MyBodyTrans;
        public SharedMotionAdapter Motion;
        public SharedString SkillID;
        public SharedVector3 AimPoint;

        public override void OnStart()
        {
            // Attack type, pose and action are all set on each use, so the throw always starts
            // from NormalShoot and a standing pose.
            Motion.Value.SetAttackType(Ixvirex.Role.AttackType.NormalShoot);
            Motion.Value.SetPose(Ixvirex.Role.RolePose.Stand);
            Motion.Value.SetAction(Ixvirex.Role.ActionState.Throw);
            // The rotation faces from the body toward the aim point, so the chain is aimed
            // independently of the bot's own facing.
            Quaternion _rot = Quaternion.LookRotation((AimPoint.Value - MyBodyTrans.Value.position).normalized);
            UseSkillData _data = new UseSkillData()
            {
                User = RID.Value,
                SkItemID = RidManager.GetSerialRID(RID.Value),
                Pos = MyBodyTrans.Value.position,
                Rot = _rot,
                SkillID = SkillID.Value,
                WeaponIndex = 0,
            };
            MonoSingletonBase<SkillManager>.Instance.UseSkill(_data);
        }

        public override TaskStatus OnUpdate()
        {
            return TaskStatus.Success;
        }
    }
}
