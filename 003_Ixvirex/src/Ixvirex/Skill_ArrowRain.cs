/*
 * Hold-trigger skill that spawns a skill item at the pose carried in the use data. The constructor
 * takes the use transform from the user's current weapon shoot point, so requests start from that
 * point.
 */
using UnityEngine;

namespace Ixvirex
{
    /// <summary>箭神</summary>
    public class Skill_ArrowRain : Skill_HoldTrigger
    {
        public Skill_ArrowRain() { }
        public Skill_ArrowRain(SkillData _data)
            : base(_data)
        {
            mUseTrans = CharacterStatus.Instance.GetWeaponOperator(mUser).GetUsingShootPoint();
        }

        public override void PerformSkillEffect(UseSkillData _data)
        {
            SkillManager.Instance.CreateSkillItem(_data.User, _data.SkItemID,
                _data.Pos, _data.Rot,
                _data.SkillData, _data.WeaponIndex, _data.IsServerObject);
        }
    }
}
