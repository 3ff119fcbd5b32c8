/*
 * Keeps a list of targets that carry the current weapon's buff, built from buff and alive-state
 * events rather than by polling. Use is allowed only while that list is non-empty. The constructor
 * subscribes both handlers to static events and ReleaseSkill unsubscribes them, so every
 * constructed instance needs a matching release. Using the skill sends the effect root's pose, and
 * the received request spawns a skill item.
 */
using System.Collections.Generic;
using UnityEngine;
namespace Ixvirex
{
    /// <summary>燃烧爆破</summary>
    public class Skill_BurningBlast : Skill_FlashIcon
    {
        public Skill_BurningBlast() { }
        public Skill_BurningBlast(SkillData _data) : base(_data)
        {
            mUseTrans = CharacterStatus.Instance.GetPlayerOperator(mUser).EffectPt.Root;

            BuffManager.Event_RoleEffectChanged += OnPlayerBuffChange;
            CharacterStatus.Event_RoleAliveChanged += OnPlayerAliveChange;
        }

        /// <summary>
        /// Read on each access, so a weapon change switches which buff is tracked without
        /// resubscribing.
        /// </summary>
        private string mSpecialBuff { get { return AttackManager.Instance.Weapon.WData.Buff; } }
        protected override void UseSkill()
        {
            base.UseSkill();
            SendUseSkill(mUseTrans.position, mUseTrans.rotation);
        }

        public override void ReleaseSkill()
        {
            base.ReleaseSkill();
            // Removes the same handlers the constructor added; otherwise the static events would
            // keep calling into this instance.
            BuffManager.Event_RoleEffectChanged -= OnPlayerBuffChange;
            CharacterStatus.Event_RoleAliveChanged -= OnPlayerAliveChange;
        }

        public override bool CanUseSkill()
        {
            if (mSpecialTargetList.Count == 0)
            {
                return false;
            }
            return base.CanUseSkill();
        }

        public override void PerformSkillEffect(UseSkillData _data)
        {
            SkillManager.Instance.CreateSkillItem(_data.User, _data.SkItemID,
                _data.Pos, _data.Rot,
                _data.SkillData, _data.WeaponIndex, _data.IsServerObject);
        }

        private void OnPlayerAliveChange(int _rid, CharacterStatus.PlayerStatus.AliveState _state)
        {
            // Dead targets are dropped at once; a later buff-removed event for them finds nothing
            // to remove.
            if (_state == CharacterStatus.PlayerStatus.AliveState.DIED && mSpecialTargetList.Contains(_rid))
            {
                mSpecialTargetList.Remove(_rid);
            }
        }
        private void OnPlayerBuffChange(BuffManager.BuffData _data)
        {
            // Events whose Who is not maintained by this client, or whose buff differs from the
            // weapon's buff, are ignored.
            if (!GameLogic.IsMaintainByMine(_data.Who)) return;
            if (_data.BuffID != mSpecialBuff) return;                

            // The Contains checks keep the list free of duplicates when the same open or close
            // event arrives twice.
            if (_data.IsOpen)
            {
                if(!mSpecialTargetList.Contains(_data.Rid)) mSpecialTargetList.Add(_data.Rid);
            }
            else
            {
                if (mSpecialTargetList.Contains(_data.Rid)) mSpecialTargetList.Remove(_data.Rid);
            }

            // The icon flash restarts on every matching buff event, even when the list did not
            // change.
            if (mIconFlashCo != null)
            {
                SkillManager.Instance.StopCoroutine(mIconFlashCo);
                mIconFlashCo = null;
            }
            mIconFlashCo = SkillManager.Instance.StartCoroutine(IconFlash_co());
        }
    }
}
