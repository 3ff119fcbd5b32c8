/*
 * Spawns a skill item at the player's position raised by the configured Y offset, facing the use
 * transform's rotation. Use also needs a role controller, fetched once at construction, that does
 * not report flag 1791.
 */
using UnityEngine;

namespace Ixvirex
{
    /// <summary>迷惑</summary>
    public class Skill_Confusion : Skillbase
    {
        private RoleController mUserController;
        public Skill_Confusion() { }
        public Skill_Confusion(SkillData _data)
            : base(_data)
        {
            mUserController = CharacterStatus.Instance.GetRoleController();
        }

        public override bool CanUseSkill()
        {
            if (!base.CanUseSkill())
            {
                return false;
            }

            // A null controller blocks use too, so the skill stays unusable if no controller
            // existed when it was built.
            if (mUserController == null || mUserController.HasFlag(1791))
            {
                return false;
            }
            return true;
        }

        protected override void UseSkill()
        {
            base.UseSkill();

            // For example, OffsetY 1.2 with the player at y 0 sends a position at y 1.2.
            Vector3 offset = new Vector3(0, SData.OffsetY, 0);
            SendUseSkill(mMyOperator.transform.position + offset, mUseTrans.rotation);
        }

        public override void PerformSkillEffect(UseSkillData _data)
        {
            SkillManager.Instance.CreateSkillItem(_data.User, _data.SkItemID,
                _data.Pos, _data.Rot,
                _data.SkillData, _data.WeaponIndex, _data.IsServerObject);
        }
    }
}
