/*
 * Casts a skill from the bot's current position in a single OnUpdate tick. The cast is skipped and
 * the task fails while the bot has the Invisible buff. The bot's data is cached in OnAwake, so the
 * RID must already be registered in BotManager.
 */
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;
using UnityEngine;

namespace Ixvirex.AI.Bots.Behavior
{
    [TaskDescription("分身")]
    [TaskCategory("單人Bot對戰/Joker專用")]
    public class Skill_Decoy : Action
    {
        public SharedInt RID;
        public SharedTransform MyMainTrans;
        public SharedString SkillID;

        private IBotData mMyData;

        public Skill_Decoy()
            : base()
        {
        }

        public override void OnAwake()
        {
            mMyData = BotManager.BotDatas[RID.Value];
        }

        public override TaskStatus OnUpdate()
        {
            // Returning Failure here lets the tree choose another branch instead of casting again
            // while the bot is invisible.
            if (PlayerModel.HasBuff(mMyData, BuffStatus.Invisible)) return TaskStatus.Failure;

            // The cast happens inside OnUpdate, so each time the task runs it sends exactly one
            // request and then succeeds.
            var charSkillDat = new UseSkillData
            {
                User = RID.Value,
                SkItemID = RidManager.GetSerialRID(RID.Value),
                Pos = MyMainTrans.Value.position,
                Rot = MyMainTrans.Value.rotation,
                SkillID = SkillID.Value,
                WeaponIndex = 0
            };

            MonoSingletonBase<SkillManager>.Instance.UseSkill(charSkillDat);
            return TaskStatus.Success;
        }
    }
}
