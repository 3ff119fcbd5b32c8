/*
 * Spawns a skill item at the received pose, forwarding all identifying fields of the use data as
 * they are; the inherited simple-use UseSkill sends the request.
 */
using UnityEngine;

namespace Ixvirex
{
    /// <summary>生成节点对象</summary>
    public class Skill_AreaSpeedUp : Skill_SimpleUse
    {
        public Skill_AreaSpeedUp() { }
        public Skill_AreaSpeedUp(SkillData _data)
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
