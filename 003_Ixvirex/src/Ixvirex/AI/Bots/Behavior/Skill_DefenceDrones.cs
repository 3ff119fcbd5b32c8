/*
 * Casts a skill from the bot's current position and rotation in a single OnUpdate tick. It always
 * returns Success after one request to SkillManager and keeps no state between runs.
 */
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;
using UnityEngine;

namespace Ixvirex.AI.Bots.Behavior
{
    [TaskDescription("死亡轟炸")]
    [TaskCategory("單人Bot對戰/Gamba專用")]
    public class Skill_DefenceDrones : Action
    {
        public SharedInt RID;
        public SharedTransform MyMainTrans;
        public SharedString SkillID;

        public Skill_DefenceDrones() : base()
        {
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

            // No result is read back from UseSkill, so success here means only that the request
            // was sent.
            MonoSingletonBase<SkillManager>.Instance.UseSkill(charSkillDat);

            return TaskStatus.Success;
        }
    }
}
