/*
 * Casts one skill toward AimPoint when the task starts. It sets the stand pose and throw action,
 * builds the packet from this bot's transforms and sends it through
 * SkillManager.Instance.UseSkill. OnUpdate succeeds on its first tick, so the cast happens once
 * per run of the task.
 */
using Ixvirex.Role;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
namespace Ixvirex.AI.Bots.Behavior
{
    [TaskCategory("單人Bot對戰/Smoke專用"), TaskDescription("黑洞風暴")]
    public class Skill_BlackHole : Action
    {
        public SharedMotionAdapter Motion;
        public SharedInt RID;
        public SharedTransform MyMainTrans;
        public SharedTransform MyBodyTrans;
        public SharedFloat MaxRange;
        public SharedVector3 AimPoint;
        public SharedString SkillID;

        public override void OnStart()
        {
            Motion.Value.SetPose(RolePose.Stand);
            Motion.Value.SetAction(ActionState.Throw);

            // 取施法角色資料
            var mainTrans = MyMainTrans.Value;
            var bodyTrans = MyBodyTrans.Value;
            var target = AimPoint.Value;
            // The aim point is flattened to body height before the rotation is computed, so
            // AIMath.GetRotation gets a target at the bot's own height. For example, a body at y 1
            // and an AimPoint of (10, 0, 3) give (10, 1, 3).
            target.y = bodyTrans.position.y;

            // 施放角色屁屁的位置
            var pos = bodyTrans.position + (mainTrans.forward * 0.5f);
            var rot = AIMath.GetRotation(mainTrans, bodyTrans, target, MaxRange.Value, 0);

            var data = new UseSkillData
            {
                User = RID.Value,
                SkItemID = RidManager.GetSerialRID(RID.Value),
                Pos = pos,
                Rot = rot,
                SkillID = SkillID.Value,
                WeaponIndex = 0
            };
            SkillManager.Instance.UseSkill(data);
        }

        public override TaskStatus OnUpdate()
        {
            return TaskStatus.Success;
        }
    }
}
