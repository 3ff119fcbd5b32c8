/*
 * Spawns a skill item from the position, rotation and other fields of the received use data; the
 * request itself is sent by the simple-use base.
 */
using UnityEngine;
namespace Ixvirex
{
    /// <summary>亲卫</summary>
    public class Skill_BodyGuard : Skill_SimpleUse
    {
        public Skill_BodyGuard() { }
        public Skill_BodyGuard(SkillData _data)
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
