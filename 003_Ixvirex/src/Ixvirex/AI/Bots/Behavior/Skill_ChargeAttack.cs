/*
 * Dash task. OnStart switches the motion to the charge skill action, records the start position
 * and time, and sends the skill packet. Each OnUpdate then pushes the bot forward through its
 * MoveControl until it has covered the table length or the effect time has passed. OnEnd restores
 * the normal shoot attack type and the idle action.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using Ixvirex.Role;
using UnityEngine;

namespace Ixvirex.AI.Bots.Behavior
{
    [TaskCategory("單人Bot對戰/共用技能")]
    [TaskDescription("衝刺技能")]
    public class Skill_ChargeAttack : Action
    {
        public SharedInt RID;
        public SharedTransform MyMainTrans;
        public SharedTransform MyBodyTrans;
        public SharedMotionAdapter RoleMotion;
        public SharedString SkillID;

        protected Data_CharacterSkill mTable;
        protected IBotData mPlayerData;
        protected float mDuration;
        protected Vector3 mStartPos;
        protected float mStartTime;

        public override void OnAwake()
        {
            mTable = Data.CharacterSkill[SkillID.Value];
            mPlayerData = BotManager.BotDatas[RID.Value];
            mDuration = 0.001f * mTable.效果時間;
        }

        public override void OnStart()
        {
            RoleMotion.Value.SetAttackType(AttackType.Charge);
            RoleMotion.Value.SetAction(ActionState.Skill);
            mStartPos = MyMainTrans.Value.position;
            mStartTime = Time.time;

            var trans = MyBodyTrans.Value;
            var pos = trans.position + (trans.forward * 0.2f);
            var rot = trans.rotation;

            var skillData = new UseSkillData
            {
                User = RID.Value,
                SkItemID = RidManager.GetSerialRID(RID.Value),
                Pos = pos,
                Rot = rot,
                SkillID = SkillID.Value,
                WeaponIndex = 0,
            };
            SkillManager.Instance.UseSkill(skillData);
        }

        public override void OnEnd()
        {
            RoleMotion.Value.SetAttackType(AttackType.NormalShoot);
            RoleMotion.Value.SetAction(ActionState.Idle);
        }

        public override TaskStatus OnUpdate()
        {
            // The step per tick is forward times 移動速度 times deltaTime, divided by mDuration. For
            // example, with 移動速度 6, 效果時間 500 and a 0.02 frame, the step is 6 × 0.02 / 0.5 = 0.24
            // along forward.
            var velocity = MyMainTrans.Value.forward * mTable.移動速度
                         * Time.deltaTime / mDuration;

            var distance = Vector3.Distance(MyMainTrans.Value.position, mStartPos);
            var time = Time.time - mStartTime;
            RaycastHit hitInfo;

            // On any tick where an ObstacleLayer collider lies within 0.05 ahead of the body, the
            // bot does not move. The task keeps running until the distance or the time limit ends
            // it.
            if (!Physics.Raycast(MyBodyTrans.Value.position,
                                 MyBodyTrans.Value.forward,
                                 out hitInfo, 0.05f,
                                 (int)global::LayerManager.ObstacleLayer))
            {
                mPlayerData.MoveControl.FixedUpdateMove(velocity, Space.World);
            }

            return ((distance >= mTable.影響長度)
                || (time > mDuration))
                ? TaskStatus.Success
                : TaskStatus.Running;
        }
    }
}
