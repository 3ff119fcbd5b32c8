namespace Ixvirex
{
    /// <summary>
    /// Decides, for one way of operating a weapon (ButtonFire, HoldSkill, None, ...), when the
    /// local player may take the fire pose, fire, and stop firing. AttackManager asks it at each
    /// input event (InputBegin/InputEnd), when the pose is ready, on reload and every frame.
    /// </summary>
    public abstract class WeaponControlBase
    {
        public abstract WeaponControlType ControlType { get; }
        public abstract bool IsAttackMove { get; }

        public abstract bool CanFirePose_InputEnd();
        public abstract bool CanFirePose_Update();
        public abstract bool CanFire_PoseReady();
        public abstract bool CanFire_InputBegin();
        public abstract bool CanFire_InputEnd();
        public abstract bool CanFire_Update();
        public abstract bool CanFireStop_Reload();
        public abstract bool CanFireStop_Update();

        protected AttackManager mAttackMan { get { return AttackManager.Instance; } }
        protected IWeapon Weapon { get { return mAttackMan.Weapon; } }

        /// <summary>The pose is up and the weapon is ready to shoot.</summary>
        protected bool CanFire()
        {
            return Weapon != null && mAttackMan.AttackState == AttackManager.AttackStatus.PoseReady && Weapon.CanFire;
        }

        /// <summary>The player is not yet in the fire pose and the weapon is not reloading.</summary>
        protected bool CanFirePose()
        {
            return Weapon != null && mAttackMan.AttackState == AttackManager.AttackStatus.Idle && !Weapon.IsReloading;
        }

        /// <summary>Firing has to end: no weapon, or it is reloading.</summary>
        protected bool CanStopFire()
        {
            return Weapon == null || Weapon.IsReloading;
        }
    }
}
