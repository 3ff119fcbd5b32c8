/*
 * Drag-button linear-shoot skill that places its skill item where the aim ray lands, oriented to
 * the surface it hits. Use is refused while the local player is against something or crouched.
 * Using the skill sends the use transform's pose. The received request raycasts along that pose,
 * picks a point and an orientation, plays the cast sound and spawns the item.
 */
using UnityEngine;
namespace Ixvirex
{
    /// <summary>弹幕地狱</summary>
    public class Skill_BulletHell : Skill_LinearShoot
    {
        public Skill_BulletHell() { }
        public Skill_BulletHell(SkillData _data)
            : base(_data)
        {
            mTriggerType = SkillData.TriggerType.DragButton;
            mIsOtherActionBlockUse = true;
        }
        protected override float mInitSpeed { get { return 100; } }
        protected override float mLifeTime { get { return 10; } }

        /// <summary>
        /// Both the IsAgainst and IsCrouch states of the local player refuse use before the base
        /// checks run.
        /// </summary>
        public override bool CanUseSkill()
        {
            if (CharacterStatus.Instance.GetLocalPlayer().IsAgainst || CharacterStatus.Instance.GetLocalPlayer().IsCrouch)
            {

                return false;
            }
            return base.CanUseSkill();
        }
        protected override void UseSkill()
        {
            base.UseSkill();

            SendUseSkill(mUseTrans.position, mUseAngle);
        }
        public override void PerformSkillEffect(UseSkillData _data)
        {
            int _layerMask = AttackManager.Instance.GetSkillHitLayer(_data.User, _data.SkillID);
            Ray ray = new Ray(_data.Pos, _data.Rot * Vector3.forward);

            RaycastHit hitInfo = new RaycastHit();
            if (Physics.Raycast(ray, out hitInfo, int.MaxValue, _layerMask))
            {
            }

            Quaternion quate;
            Vector3 pos;
            // On a hit, the item goes at the hit point facing along the surface normal. With no
            // hit, the collider stays null in the fresh RaycastHit, so the item goes 100 units
            // along the ray, facing the ray direction.
            if (hitInfo.collider != null)
            {
                pos = hitInfo.point;
                quate = Quaternion.LookRotation(hitInfo.normal);
            }
            else
            {
                pos = new Ray(_data.Pos, _data.Rot * Vector3.forward).GetPoint(100);
                quate = Quaternion.LookRotation(_data.Rot * Vector3.forward);
            }
            // Composing with the up-to-forward rotation turns the item's local up axis onto the
            // chosen facing. On a hit, for example, the item's up points along the wall normal.
            quate *= Quaternion.FromToRotation(Vector3.up, Vector3.forward);
            AudioMixerManager.Instance.PlaySound(_data.Pos, null, _data.SkillData.施放音效, "sound/skill_sound", "sound");
            SkillManager.Instance.CreateSkillItem(_data.User, _data.SkItemID,
                pos, quate,
                _data.SkillData, _data.WeaponIndex, _data.IsServerObject);
        }

    }
}
