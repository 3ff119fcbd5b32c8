/*
 * Buff task that places its skill packet at MyMainTrans raised 0.1 on y, rather than at the origin
 * used by Skill_BuffOrDebuff. The cast and the self-buff still run through the inherited OnUpdate.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
namespace Ixvirex.AI.Bots.Behavior
{
    [TaskCategory("單人Bot對戰/Noise專用")]
    [TaskDescription("範圍致盲")]
    public class Skill_AreaBlind : Skill_BuffOrDebuff
    {
        public SharedTransform MyMainTrans;

        protected override UseSkillData GetSkillData()
        {
            return new UseSkillData()
            {
                User = RID.Value,
                SkItemID = RidManager.GetSerialRID(RID.Value),
                Pos = MyMainTrans.Value.position + new Vector3(0, 0.1f),
                Rot = Quaternion.identity,
                SkillID = SkillID.Value,
                WeaponIndex = 0,
            };
        }
    }
}
