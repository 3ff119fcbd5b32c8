/*
 * Casts a skill from the bot's current position and rotation and gives the bot a timed buff, in a
 * single OnUpdate tick. The buff ID and duration come from the skill row, read in OnAwake. The
 * task returns Success after each run, with no checks before casting.
 */
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;
using UnityEngine;

namespace Ixvirex.AI.Bots.Behavior
{
    [TaskDescription("全境防護")]
    [TaskCategory("單人Bot對戰/Gamba專用")]
    public class Skill_Survival : Action
    {
        public SharedInt RID;
        public SharedTransform MyMainTrans;
        public SharedString SkillID;

        protected string mBuffID = string.Empty;
        protected float mBuffDuration = 0.0f;

        public Skill_Survival() : base()
        {
        }

        public override void OnAwake()
        {
            var skillDat = Data.CharacterSkill[SkillID.Value];
            this.mBuffID = skillDat.自身buff;
            // The skill row's buff time is in milliseconds; 5000 becomes 5 seconds for SetBuff.
            this.mBuffDuration = skillDat.自身buff時間 * 0.001f;
        }

        public override TaskStatus OnUpdate()
        {
            Transform myTrans = MyMainTrans.Value;
            var charSkillDat = new UseSkillData()
            {
                User = RID.Value,
                SkItemID = RidManager.GetSerialRID(RID.Value),
                Pos = myTrans.position,
                Rot = myTrans.rotation,
                SkillID = SkillID.Value,
                WeaponIndex = 0
            };

            MonoSingletonBase<SkillManager>.Instance.UseSkill(charSkillDat);

            // The buff is set right after the request, so it is applied even if SkillManager does
            // not go on with the cast.
            BotManager.SetBuff(RID.Value, this.mBuffID, this.mBuffDuration);
            return TaskStatus.Success;
        }
    }
}
