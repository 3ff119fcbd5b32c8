/*
 * Throws the poison grenade in a single tick. OnStart sets the standing pose and throw action. It
 * places the item half a unit ahead of the head along the main forward and aims it with
 * AIMath.GetRotation from AimPoint, MaxRange and MaxAngle. OnUpdate returns Success immediately.
 * Unlike Skill_GroundHit, no table row or height offset is used.
 */
using Ixvirex.Role;
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Ixvirex.AI.Bots.Behavior
{
    /// <summary>
    /// 毒氣彈
    /// </summary>
    [TaskDescription("毒氣彈")]
    [TaskCategory("單人Bot對戰/Ace專用")]
    public class Skill_PoisonGrenade : Action
    {
        public SharedMotionAdapter Motion;
        public SharedInt RID;
        public SharedTransform MyMainTrans;
        public SharedTransform MyHeadTrans;
        public SharedFloat MaxRange;
        public SharedFloat MaxAngle;
        public SharedVector3 AimPoint;
        public SharedString SkillID;

        public override void OnStart()
        {
            Motion.Value.SetPose(RolePose.Stand);
            Motion.Value.SetAction(ActionState.Throw);

            Transform mainTr = MyMainTrans.Value;
            Transform headTr = MyHeadTrans.Value;

            //大概要放在手前方一點點
            Vector3 pt = headTr.position + (mainTr.forward * 0.5f);

            //計算角度...
            Quaternion rot = AIMath.GetRotation(mainTr, headTr, AimPoint.Value, MaxRange.Value, MaxAngle.Value);

            //用來發射用的道具資料
            UseSkillData data = new UseSkillData()
            {
                User = this.RID.Value,
                SkItemID = RidManager.GetSerialRID(this.RID.Value),
                Pos = pt,
                Rot = rot,
                SkillID = this.SkillID.Value,
                WeaponIndex = 0,
            };

            SkillManager.Instance.UseSkill(data);
        }

        public override TaskStatus OnUpdate()
        {
            return TaskStatus.Success;
        }
    }
}
