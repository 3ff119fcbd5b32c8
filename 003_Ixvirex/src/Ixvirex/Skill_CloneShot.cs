/*
 * Simple-use skill whose use transform is the user's effect root, so the inherited UseSkill sends
 * that root's position and rotation. The received request spawns a skill item at them.
 */
using UnityEngine;

namespace Ixvirex
{
    /// <summary>诱敌克隆-新-发射</summary>
    public class Skill_CloneShot : Skill_SimpleUse
    {
        public Skill_CloneShot() { }
        public Skill_CloneShot(SkillData _data)
            : base(_data)
        {
            mUseTrans = CharacterStatus.Instance.GetPlayerOperator(mUser).EffectPt.Root;
        }

        public override void PerformSkillEffect(UseSkillData _data)
        {
            SkillManager.Instance.CreateSkillItem(_data.User, _data.SkItemID,
                _data.Pos, _data.Rot,
                _data.SkillData, _data.WeaponIndex, _data.IsServerObject);
        }
    }
}
