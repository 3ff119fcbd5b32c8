/*
 * A Skill_BuffOrDebuff variant that casts on one chosen target. OnAwake loads the skill's table
 * row and sets the inherited buff ID and duration from it. GetSkillData builds the skill item 1.35
 * units ahead of the bot, raised by the table's height offset. It targets ResistantTargetRID, or
 * the bot itself when that value is 0.
 */
using System.Collections.Generic;
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Ixvirex.AI.Bots.Behavior
{
    [TaskDescription("神恩")]
    [TaskCategory("單人Bot對戰/Azel專用")]
    public class Skill_DeathResistant : Skill_BuffOrDebuff
    {
        public SharedTransform MyMainTrans;
        public SharedInt ResistantTargetRID;

        private Data_CharacterSkill mTable;

        public override void OnAwake()
        {
            mTable = Data.CharacterSkill[SkillID.Value];
            mBuffID = mTable.選定自己buff;
            // The table value is scaled by 0.001, so 2500 becomes 2.5.
            mBuffDuration = mTable.選定自己buff時間 * 0.001f;
        }

        protected override UseSkillData GetSkillData()
        {
            Transform tr = MyMainTrans.Value;
            Vector3 pt = tr.position + tr.forward * 1.35f;
            pt.y += BotMain.GetSkillItemPositionOffset(mTable);

            var targetRIDs = new List<int>();
            // A value of 0 means no target was chosen, so the skill falls back to the caster's own
            // RID.
            if (ResistantTargetRID.Value != 0)
            {
                targetRIDs.Add(ResistantTargetRID.Value);
            }
            else
            {
                targetRIDs.Add(RID.Value);
            }

            UseSkillData data = new UseSkillData()
            {
                User = this.RID.Value,
                SkItemID = RidManager.GetSerialRID(this.RID.Value),
                Pos = pt,
                Rot = tr.rotation,
                SkillID = this.SkillID.Value,
                WeaponIndex = 0,
                IsServerObject = false,
                TargetRID = targetRIDs.ToArray(),
            };

            return data;
        }
    }
}
