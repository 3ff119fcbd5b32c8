/*
 * Spawns a skill item at the received pose and forwards the use data fields unchanged; the
 * simple-use base sends the request.
 */
using UnityEngine;
namespace Ixvirex
{
    /// <summary>轰炸空洞</summary>
    public class Skill_Bombing : Skill_SimpleUse
    {
        public Skill_Bombing() { }
        public Skill_Bombing(SkillData _data)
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
