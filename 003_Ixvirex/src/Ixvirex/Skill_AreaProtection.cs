/*
 * Spawns a skill item at the received pose with the user, item id, skill data, weapon index and
 * server-object flag from the use data; the simple-use base does the sending.
 */
using UnityEngine;
namespace Ixvirex
{
    /// <summary>领域防护罩</summary>
    public class Skill_AreaProtection : Skill_SimpleUse
    {
        public Skill_AreaProtection() { }
        public Skill_AreaProtection(SkillData _data)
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
