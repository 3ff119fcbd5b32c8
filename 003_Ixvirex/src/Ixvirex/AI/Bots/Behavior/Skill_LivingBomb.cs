/*
 * Casts a skill only when at least one enemy bot already carries the buff named in this skill's
 * row. OnAwake reads that buff ID. OnUpdate picks the opposing team list, checks each member
 * through BuffManager, and sends the cast on the first match. If no enemy matches, it fails
 * without casting.
 */
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;
using UnityEngine;

namespace Ixvirex.AI.Bots.Behavior
{
    [TaskDescription("盜火者")]
    [TaskCategory("單人Bot對戰/Fury專用")]
    public class Skill_LivingBomb : Action
    {
        public SharedInt RID;
        public SharedInt Team;
        public SharedString SkillID;

        private string mBuffID = string.Empty;

        public Skill_LivingBomb() : base()
        {
        }

        public override void OnAwake()
        {
            var skillDat = Data.CharacterSkill[SkillID.Value];
            // mBuffID is the buff that must already be on an enemy; this task does not apply it.
            mBuffID = skillDat.判斷buff;
        }

        public override TaskStatus OnUpdate()
        {
            // Team 1 checks Team2Datas; any other team value, including 0, checks Team1Datas.
            var enemyDic = (Team.Value == 1) ?
                 BotManager.Team2Datas : BotManager.Team1Datas;

            bool isHaveBuff = false;
            for (int i = 0; i < enemyDic.Count; i++) // 檢查敵方有沒有 debuff
            {
                IBotData targetData = enemyDic[i];
                // The query passes the enemy's RID, this bot's RID and the buff ID, so the check
                // is scoped to this bot as well as the target.
                if (MonoSingletonBase<BuffManager>.Instance.HasBuff(targetData.RID, RID.Value, mBuffID))
                {
                    isHaveBuff = true;
                    break;
                }
            }

            // With an empty enemy list the loop never runs, isHaveBuff stays false, and the task
            // fails.
            if (isHaveBuff)
            {
                var charSkillDat = new UseSkillData
                {
                    User = RID.Value,
                    SkItemID = RidManager.GetSerialRID(RID.Value),
                    Pos = Vector3.zero,
                    Rot = Quaternion.identity,
                    SkillID = SkillID.Value,
                    WeaponIndex = 0
                };

                MonoSingletonBase<SkillManager>.Instance.UseSkill(charSkillDat);
                return TaskStatus.Success;
            }

            return TaskStatus.Failure;
        }
    }
}
