/*
 * A fire controller tied to a held skill. The pose may begin while the fire button is held, but
 * the shot itself only fires once the button is released and SkillItem_HoldAttack has no holding
 * skill. Attack movement is reported exactly while a holding skill is set. Releasing the button
 * always stops fire; while it is held, CanStopFire decides.
 */
using UnityEngine;

namespace Ixvirex
{
    /// <summary>홀드 기능 체크 처리 - AR
    /// </summary>
    public class WeaponControl_LinkSkill : WeaponControlBase
    {
        /// <summary>형식
        /// </summary>
        public override WeaponControlType ControlType
        {
            get { return WeaponControlType.HoldSkill; }
        }

        public override bool IsAttackMove { get { return ( SkillItem_HoldAttack.HoldingSkill != SkillType.None ); } }

        public override bool CanFirePose_InputEnd() { return false; }

        /// <summary>포즈 후 업데이트에서 체크
        /// </summary>
        public override bool CanFirePose_Update()
        {
            if( mAttackMan.IsPressFireButton )
                return CanFirePose();
            else
                return false;
        }
        /// <summary>발사 포즈 후 발사가 가능한지?
        /// </summary>
        public override bool CanFire_PoseReady()
        {
            // This is the reverse of the pose check. Example: if the button is still pressed, or
            // HoldingSkill is anything other than None, this returns false without consulting
            // CanFire.
            if(!mAttackMan.IsPressFireButton && SkillItem_HoldAttack.HoldingSkill == SkillType.None)
                return CanFire();
            else
                return false;
        }
        /// <summary>
        /// The input hooks never fire, so the release is detected through the pose-ready and update
        /// checks instead.
        /// </summary>
        public override bool CanFire_InputBegin() { return false; }
        public override bool CanFire_InputEnd() { return false; }

        public override bool CanFire_Update()
        {
            if( !mAttackMan.IsPressFireButton && SkillItem_HoldAttack.HoldingSkill == SkillType.None )
                return CanFire();
            else    
                return false;            
        }

        public override bool CanFireStop_Reload() { return CanStopFire(); }
        public override bool CanFireStop_Update()
        {
            // Unlike ButtonFire, a release stops fire without checking Weapon.CanFire.
            if(!mAttackMan.IsPressFireButton)
                return true;

            return CanStopFire();
        }
    }
}
