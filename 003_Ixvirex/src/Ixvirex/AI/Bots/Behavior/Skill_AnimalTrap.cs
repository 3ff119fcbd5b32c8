/*
 * Casts a skill at the bot's feet in a single task tick. OnStart sends the skill request to
 * SkillManager, and OnUpdate then reports success on its first call.
 */
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;
using UnityEngine;

namespace Ixvirex.AI.Bots.Behavior
{
    [TaskDescription("捕獸夾")]
    [TaskCategory("單人Bot對戰/Horror專用")]
    public class Skill_AnimalTrap : Action
    {
        public SharedMotionAdapter Motion;
        public SharedTransform MyMainTrans;
        public SharedInt RID;
        public SharedString SkillID;

        public Skill_AnimalTrap() : base()
        {
        }

        public override void OnStart()
        {
            Transform myTrans = MyMainTrans.Value;
            // The spawn point is raised 0.2 units above the bot's origin, so a bot at y = 1 places
            // it at y = 1.2.
            var charSkillDat = new UseSkillData
            {
                User = RID.Value,
                SkItemID = RidManager.GetSerialRID(RID.Value),
                Pos = myTrans.position + Vector3.up * 0.2f,
                Rot = myTrans.rotation,
                SkillID = SkillID.Value,
                WeaponIndex = 0
            };

            // SkItemID comes from RidManager.GetSerialRID for this bot's RID; nothing here keeps
            // it or looks the spawned item up again.
            MonoSingletonBase<SkillManager>.Instance.UseSkill(charSkillDat);
        }

        public override TaskStatus OnUpdate()
        {
            return TaskStatus.Success;
        }
    }
}
