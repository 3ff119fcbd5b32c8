/*
 * A fire controller for holding the button: the pose and fire checks pass only while the fire
 * button is held, and the input begin and end hooks always return false. Firing stops once the
 * button is released while the weapon can still fire; otherwise CanStopFire decides. Attack
 * movement is reported whenever the attack state is not Idle and CanFire allows firing.
 */
using UnityEngine;

namespace Ixvirex
{
    /// <summary>일반 공격 컨트롤러
    /// </summary>
    public class WeaponControl_ButtonFire : WeaponControlBase
    {
        /// <summary>형식
        /// </summary>
        public override WeaponControlType ControlType
        {
            get { return WeaponControlType.ButtonFire; }
        }
        /// <summary>무빙샷 중인지에 대한 판단 처리
        /// </summary>
        public override bool IsAttackMove
        {
            get { return mAttackMan.AttackState != AttackManager.AttackStatus.Idle && CanFire(); }
        }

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
        public override bool CanFire_PoseReady() { return CanFire(); }
        /// <summary>
        /// Firing is decided only in the per-update checks, never on input begin or end.
        /// </summary>
        public override bool CanFire_InputBegin() { return false; }
        public override bool CanFire_InputEnd() { return false; }

        public override bool CanFire_Update()
        {
            if( mAttackMan.IsPressFireButton )
                return CanFire();
            else    
                return false;            
        }

        public override bool CanFireStop_Reload() { return CanStopFire(); }
        public override bool CanFireStop_Update()
        {
            // A release stops fire right away only when Weapon.CanFire is true. In every other
            // case, including while the button is still held, CanStopFire decides.
            if(!mAttackMan.IsPressFireButton && Weapon.CanFire)
                return true;

            return CanStopFire();
        }
    }
}
