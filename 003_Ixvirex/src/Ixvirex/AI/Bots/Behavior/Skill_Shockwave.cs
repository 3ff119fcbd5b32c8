/*
 * Three Beast tasks. Skill_Shockwave sends one skill request from the body's position and
 * rotation. Skill_Vigor sends its own request and also applies a self buff read from the table.
 * ShockwaveTrigger succeeds only when nothing on the skill obstacle layer lies in the 1.5 units
 * ahead of the body. Both actions do all their work in OnStart and succeed on their first update.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Ixvirex.AI.Bots.Behavior
{
    /// <summary>
    /// 霸氣 - Beast Skill
    /// </summary>
    [TaskCategory("單人Bot對戰/Beast專用")]
    [TaskDescription("霸氣")]
    public class Skill_Shockwave : Action
    {
        public SharedInt RID;
        public SharedTransform MyMainTrans;
        public SharedTransform MyBodyTrans;
        public SharedMotionAdapter RoleMotion;
        public SharedString SkillID;

        public override void OnStart()
        {
            // The attack type here is NormalShoot, unlike the barrage's AreaEffect, and it is set
            // before the Skill action.
            RoleMotion.Value.SetAttackType(Ixvirex.Role.AttackType.NormalShoot);
            RoleMotion.Value.SetAction(Ixvirex.Role.ActionState.Skill);
            Transform _mainTrans = MyMainTrans.Value;
            Transform _bodyTrans = MyBodyTrans.Value;
            Vector3 _pos = _bodyTrans.position + _mainTrans.forward * 0.5f;
            // The request takes the body's position and rotation as they are, so the main
            // transform plays no part in where the shockwave starts.
            UseSkillData _data = new UseSkillData()
            {
                User = RID.Value,
                SkItemID = RidManager.GetSerialRID(RID.Value),
                Pos = _bodyTrans.position,
                Rot = _bodyTrans.rotation,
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

    /// <summary>
    /// 壁壘 - Beast 專用
    /// </summary>
    [TaskDescription("壁壘")]
    [TaskCategory("單人Bot對戰/Beast專用")]
    public class Skill_Vigor : Action
    {
        public SharedInt RID;
        public SharedTransform MyMainTrans;
        public SharedTransform MyBodyTrans;
        public SharedString SkillID;
        string mBuffID;
        /// <summary>
        /// Buff duration after the table's 自身buff時間 is scaled by 0.001, so 5000 becomes 5.
        /// </summary>
        float mBuffDuration;

        /// <summary>
        /// Table values are read once per task instance, so a later change to the shared SkillID is
        /// not picked up.
        /// </summary>
        public override void OnAwake()
        {
            Data_CharacterSkill _table = Data.CharacterSkill[SkillID.Value];
            mBuffID = _table.自身buff;
            mBuffDuration = _table.自身buff時間 * 0.001f;
        }

        public override void OnStart()
        {
            Transform _mainTrans = MyMainTrans.Value;
            Transform _bodyTrans = MyBodyTrans.Value;
            Vector3 _pos = _bodyTrans.position + _mainTrans.forward * 0.5f;
            UseSkillData _data = new UseSkillData()
            {
                User = RID.Value,
                SkItemID = RidManager.GetSerialRID(RID.Value),
                Pos = _bodyTrans.position,
                Rot = _bodyTrans.rotation,
                SkillID = SkillID.Value,
                WeaponIndex = 0,
            };
            MonoSingletonBase<SkillManager>.Instance.UseSkill(_data);
            // After the request, the buff goes through BotManager.SetBuff with this bot's RID as
            // the target.
            BotManager.SetBuff(RID.Value, mBuffID, mBuffDuration);
        }

        public override TaskStatus OnUpdate()
        {
            return TaskStatus.Success;
        }
    }

    /// <summary>
    /// 是否發動Beast技能
    /// </summary>
    [TaskCategory("單人Bot對戰/Beast專用")]
    [TaskDescription("是否發動Beast技能")]
    public class ShockwaveTrigger : Conditional
    {
        public SharedTransform MyMainTrans;
        public SharedTransform MyBodyTrans;

        public override TaskStatus OnUpdate()
        {
            Transform _bodyTrans = MyBodyTrans.Value;
            // Linecast from the body to 1.5 units along the main transform's facing. Any hit on
            // the skill obstacle layer fails the trigger.
            if (Physics.Linecast(_bodyTrans.position, _bodyTrans.position + MyMainTrans.Value.forward * 1.5f, LayerManager.SkillObstacleLayer))
            {
                return TaskStatus.Failure;
            }
            return TaskStatus.Success;
        }
    }
}
