/*
 * Base for melee weapons. FirePressed gates each swing by a cooldown, then sends a
 * horizontal-capsule shot, either as an RPC to all players when networked or straight to
 * AttackManager offline. Shot turns a ShotDetail into the swing sound and capsule damage, using
 * the weapon's range and capsule radius.
 */
using UnityEngine;

namespace Ixvirex
{
    /// <summary>
    /// Shared melee behaviour: a swing every FireCD seconds that hits what stands in a capsule
    /// in front of the attacker, as long as the weapon's range.
    /// </summary>
    public abstract class Melee_Base : IMelee
    {
        public Melee_Base(WeaponData _data)
        {
            WData = _data;
        }

        public WeaponData WData { get; private set; }
        public WeaponType WeaponType { get { return WeaponType.Meele; } }
        public abstract MeleeType MeeleType { get; }
        /// <summary>
        /// mNextFireTime starts at zero, so a new weapon, or one after Reset, can swing at once.
        /// </summary>
        public bool CanFire { get { return Time.time >= mNextFireTime; } }
        public bool IsReloading { get { return false; } }

        private float mNextFireTime;

        public virtual void FirePressed()
        {
            if (!CanFire || !AttackManager.IsExists)
                return;

            var attacker = CharacterStatus.Instance.MinePlayerID;
            // The cooldown is FireCD scaled by the player's firing-rate adjustment. For example, a
            // FireCD of 0.8 with a factor of 0.5 allows the next swing 0.4 seconds later.
            mNextFireTime = Time.time + WData.FireCD * CharacterStatus.Instance.GetFiringRateAdjusting(attacker);
            var atk = AttackManager.Instance;
            Vector3 pos = atk.PlayerFirePoint;
            int index = atk.IndexOfPlayerWeapon(attacker, this);
            // The RPC carries no weapon index, while the offline call passes the index found
            // above.
            if (GameNetwork.Inited)
                GameNetwork.RPC("RPC_PlayerShoot", GSRPCMode.All, pos, atk.AimHitPoint - pos, (byte)ShootType.Explosion_Capsule_Horizontal);
            else
                atk.PlayerShoot(attacker, pos, atk.AimHitPoint - pos, (byte)ShootType.Explosion_Capsule_Horizontal, index);
        }

        public virtual void FireReleased()
        {
        }

        public void Shot(ShotDetail shotDetail)
        {
            PlaySound(shotDetail.Pos);
            AttackManager.Instance.CalculateDamage_Capsule(shotDetail.ShooterRID, shotDetail.WeaponIndex, WData.ID, DamageSource.Weapon,
                shotDetail.Pos, shotDetail.Dir, WData.BaseRange, WData.CapRadius);
        }

        protected virtual void PlaySound(Vector3 _pos)
        {
            if (AudioMixerManager.IsExists)
                AudioMixerManager.Instance.PlaySound(_pos, null, WData.FireSoundName, "sound/gun_sound", "sound", true, false);
        }

        public virtual void Activate() { }
        public virtual void Update() { }
        public virtual void Deactivate() { }
        public virtual void Reset() { mNextFireTime = 0f; }
        public virtual void Release() { }
    }
}
