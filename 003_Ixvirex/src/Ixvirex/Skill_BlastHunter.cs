/*
 * Drag-button linear-shoot skill fired from the weapon's current shoot point. When the role action
 * plays, it sends the use transform's position with the base use angle, and the received request
 * spawns a skill item there. It blocks other actions for 1.5 and is refused while the local
 * player's frame reports IsAgainst.
 */
using UnityEngine;

namespace Ixvirex
{
    /// <summary>爆炸猎手</summary>
    public class Skill_BlastHunter : Skill_LinearShoot
    {
        public Skill_BlastHunter() { }
        public Skill_BlastHunter(SkillData _data)
            : base(_data)
        {
            mUseTrans = CharacterStatus.Instance.GetWeaponOperator(mUser).GetUsingShootPoint();
            mTriggerType = SkillData.TriggerType.DragButton;
            mIsOtherActionBlockUse = true;
            mAniBlockTime = 1.5f;
        }

        /// <summary>
        /// Launch speed 100 and lifetime 10 override the linear-shoot defaults, matching the allure
        /// skill.
        /// </summary>
        protected override float mInitSpeed { get { return 100; } }
        protected override float mLifeTime { get { return 10; } }
        public override bool CanUseSkill()
        {
            // The local player is looked up by MinePlayerID in the status table, and its IsAgainst
            // flag is checked before any base condition.
            var MyPlayer = CharacterStatus.Instance.Table[CharacterStatus.Instance.MinePlayerID];
            if (MyPlayer.Frame.IsAgainst) return false;
            return base.CanUseSkill();
        }
        protected override void RolePlaySkillAction()
        {
            base.RolePlaySkillAction();

            SendUseSkill(mUseTrans.position, mUseAngle);
        }
        public override void PerformSkillEffect(UseSkillData _data)
        {
            SkillManager.Instance.CreateSkillItem(_data.User, _data.SkItemID,
                _data.Pos, _data.Rot,
                _data.SkillData, _data.WeaponIndex, _data.IsServerObject);
        }
    }
}
