/*
 * Spawns a skill item at the position and rotation in the use data, passing the other use data
 * fields on unchanged. Sending goes through the inherited simple-use UseSkill.
 */
using UnityEngine;
namespace Ixvirex
{
    /// <summary>兽夹陷阱（地刺）</summary>
    public class Skill_AnimalTrap : Skill_SimpleUse
    {
        public Skill_AnimalTrap() { }
        public Skill_AnimalTrap(SkillData _data)
            : base(_data)
        {

        }

        public override void PerformSkillEffect(UseSkillData _data)
        {
            SkillManager.Instance.CreateSkillItem(_data.User, _data.SkItemID,
                _data.Pos, _data.Rot,
                _data.SkillData, _data.WeaponIndex, _data.IsServerObject);
        }
    }
}
