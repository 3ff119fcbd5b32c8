/*
 * Spawns a skill item at the pose sent from the use transform. It cannot be used while the local
 * player has the Invisible buff. It derives directly from Skillbase, so UseSkill sends its own
 * request after the base call.
 */
using UnityEngine;
namespace Ixvirex
{
    /// <summary>诱敌克隆</summary>
    public class Skill_ClonePlayer : Skillbase
    {
        public Skill_ClonePlayer() { }
        public Skill_ClonePlayer(SkillData _data)
            : base(_data)
        {

        }

        public override bool CanUseSkill()
        {
            // The buff is checked before the base conditions, so it alone is enough to block use.
            if(CharacterStatus.Instance.HasBuff(CharacterStatus.Instance.MinePlayerID, BuffStatus.Invisible))
            {
                return false;
            }
            return base.CanUseSkill();
        }

        protected override void UseSkill()
        {
            base.UseSkill();

            SendUseSkill(mUseTrans.position, mUseTrans.rotation);
        }

        public override void PerformSkillEffect(UseSkillData _data)
        {
            SkillManager.Instance.CreateSkillItem(_data.User, _data.SkItemID,
                _data.Pos, _data.Rot,
                _data.SkillData, _data.WeaponIndex, _data.IsServerObject);
        }
    }
}
