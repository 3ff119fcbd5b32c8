/*
 * Casts a targeted skill at the bot recorded in DetectedID and gives the caster a timed buff, in a
 * single OnUpdate tick. The task fails without casting when nothing is detected, when this bot is
 * dead or when it has the Stealth buff. The buff ID and duration come from the skill row, read in
 * OnAwake.
 */
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;
using UnityEngine;

namespace Ixvirex.AI.Bots.Behavior
{
    [TaskDescription("失能禁錮")]
    [TaskCategory("單人Bot對戰/Gamba專用")]
    public class Skill_PowerFailure : Action
    {
        public SharedInt RID;
        public SharedTransform MyMainTrans;
        public SharedString SkillID;
        public SharedInt DetectedID;

        protected string mBuffID = string.Empty;
        protected float mBuffDuration = 0.0f;

        public Skill_PowerFailure() : base()
        {
        }

        public override void OnAwake()
        {
            var skillDat = Data.CharacterSkill[SkillID.Value];
            this.mBuffID = skillDat.自身buff;
            // The skill row stores the buff time in milliseconds; 3000 becomes 3 seconds.
            this.mBuffDuration = skillDat.自身buff時間 * 0.001f;
        }

        public override TaskStatus OnUpdate()
        {
            // A DetectedID of 0 means no detected target.
            if (DetectedID.Value == 0) return TaskStatus.Failure;

            // The bot data is looked up on every tick rather than cached, so its alive and buff
            // state are current.
            IBotData myData = BotManager.BotDatas[RID.Value];
            if (!myData.IsAlive) return TaskStatus.Failure;
            if (PlayerModel.HasBuff(myData, BuffStatus.Stealth)) return TaskStatus.Failure;

            Transform myTrans = MyMainTrans.Value;
            var charSkillDat = new UseSkillData()
            {
                User = RID.Value,
                SkItemID = RidManager.GetSerialRID(RID.Value),
                Pos = myTrans.position,
                Rot = myTrans.rotation,
                SkillID = SkillID.Value,
                WeaponIndex = 0,
                TargetRID = new int[] { DetectedID.Value }
            };

            MonoSingletonBase<SkillManager>.Instance.UseSkill(charSkillDat);

            // The buff is applied right after the request, whatever SkillManager does with it.
            BotManager.SetBuff(RID.Value, this.mBuffID, this.mBuffDuration);
            return TaskStatus.Success;
        }
    }
}
