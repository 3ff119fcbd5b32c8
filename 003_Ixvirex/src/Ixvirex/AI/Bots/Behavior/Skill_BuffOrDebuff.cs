/*
 * Base task for skills whose bot-side effect is a self-buff. OnAwake reads the buff ID and time
 * from the skill table. Each OnUpdate sends the packet from GetSkillData, applies the buff to RID
 * through BotManager.SetBuff, and succeeds. The shown subclasses either inherit everything or
 * override only GetSkillData.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Ixvirex.AI.Bots.Behavior
{
    [TaskCategory("單人Bot對戰/共用技能"),
     TaskDescription("只觸發Buff或Debuff")]
    public class Skill_BuffOrDebuff : Action
    {
        public SharedInt RID;
        public SharedString SkillID;

        protected string mBuffID;
        protected float mBuffDuration;

        public override void OnAwake()
        {
            var table = Data.CharacterSkill[SkillID.Value];
            mBuffID = table.自身buff;
            // The table time is scaled by 0.001, so a value of 2500 gives a duration of 2.5.
            mBuffDuration = 0.001f * table.自身buff時間;
        }

        public override TaskStatus OnUpdate()
        {
            // 技能封包
            var skillData = GetSkillData();

            // 進行施法
            SkillManager.Instance.UseSkill(skillData);

            BotManager.SetBuff(RID.Value, mBuffID, mBuffDuration);

            return TaskStatus.Success;
        }

        protected virtual UseSkillData GetSkillData()
        {
            return new UseSkillData()
            {
                User = RID.Value,
                SkItemID = RidManager.GetSerialRID(RID.Value),
                Pos = Vector3.zero,
                Rot = Quaternion.identity,
                SkillID = SkillID.Value,
                WeaponIndex = 0,
            };
        }
    }
}
