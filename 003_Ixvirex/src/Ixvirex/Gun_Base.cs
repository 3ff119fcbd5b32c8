/*
 * Drives a gun along two paths. FirePressed runs for the local player: it checks CanFire, works
 * out the aim with pose spread, and sends the shot over the network or straight to AttackManager
 * when offline. Shot plays a received shot on every client. Magazine, reload and recoil are state
 * kept in this object and advanced by Update, which must run every frame for reloads to finish and
 * recoil to recover. Subclasses supply GunType and ShotBullet, and may change damage, effects,
 * shoot type and spread use.
 */
using UnityEngine;

namespace Ixvirex
{
    /// <summary>
    /// Shared gun behaviour: fire rate, magazine and reload, recoil, and the order of a shot
    /// (muzzle effect, damage, then the visible bullet). The Gun_* classes override the parts
    /// that differ.
    /// </summary>
    public abstract class Gun_Base : IGun
    {
        protected const string PENETRATE_EFFECT_FIRE = "EF_Fire_Penetrate01";

        /// <summary>
        /// Starts with a full magazine of BulletCount rounds.
        /// </summary>
        public Gun_Base(WeaponData _data)
        {
            WData = _data;
            RemainBullet = _data.BulletCount;
        }

        public WeaponData WData { get; private set; }
        public WeaponType WeaponType { get { return WeaponType.Gun; } }
        public abstract GunType GunType { get; }
        public virtual bool InfinityBullets { get { return false; } }
        public int RemainBullet { get; protected set; }
        public float RecoilNow { get; protected set; }

        /// <summary>Half the spread the local player's pose gives, in degrees, for the sight.</summary>
        public float TrajectoryAngle
        {
            get
            {
                float[] t = GetTrajectory();
                // Uses only the first two spread values; a null or shorter array gives 0. For
                // example, -3 and 2 give 3.
                return t == null || t.Length < 2 ? 0f : Mathf.Max(Mathf.Abs(t[0]), Mathf.Abs(t[1]));
            }
        }

        /// <summary>
        /// A positive end time marks a reload in progress; Update, Deactivate and Reset set it back
        /// to 0.
        /// </summary>
        public bool IsReloading { get { return mReloadEndTime > 0f; } }
        /// <summary>
        /// Clamped at 0, so a finished reload that Update has not yet ended still reads 0.
        /// </summary>
        public float ReloadRemainTime { get { return IsReloading ? Mathf.Max(0f, mReloadEndTime - Time.time) : 0f; } }

        public bool CanFire
        {
            // All three must hold: no reload running, the cooldown passed, and either infinite
            // ammo or at least one round left.
            get { return !IsReloading && Time.time >= NextFireTime && (InfinityBullets || RemainBullet > 0); }
        }

        protected float FireTime;
        protected float NextFireTime;
        protected csRayHitResult[] mHitResult;
        private float mReloadEndTime;
        private float mRecoilKeepUntil;

        protected AttackManager mAttackManager
        {
            // Null when no AttackManager exists.
            get { return AttackManager.IsExists ? AttackManager.Instance : null; }
        }

        protected virtual ShootType GunShootType { get { return ShootType.Ray; } }

        /// <summary>0: the pose's spread bends the aim; 1: the gun spreads its own pellets.</summary>
        protected virtual int mTrajectoryValue { get { return 0; } }

        /// <summary>One shot of the local player toward the aim point, if the gun may fire.</summary>
        public virtual void FirePressed()
        {
            if (!CanFire)
                return;

            var shooterRID = CharacterStatus.Instance.MinePlayerID;
            FireTime = Time.time;
            // The cooldown starts before the shot is sent. For example, FireCD 0.1 with a rate
            // adjustment of 1.5 allows the next shot 0.15 s later.
            NextFireTime = Time.time + WData.FireCD * CharacterStatus.Instance.GetFiringRateAdjusting(shooterRID);

            Vector3 shootPoint = mAttackManager.PlayerFirePoint;
            Vector3 dir = mAttackManager.AimHitPoint - shootPoint;
            float[] t = GetTrajectory();
            // Pose spread bends the aim only when the gun does not spread its own pellets and the
            // spread has at least four values. The new direction points at the spot
            // CalculateTrajectory returns, tested against the shooter's bullet-hit layer.
            if (mTrajectoryValue == 0 && t != null && t.Length >= 4)
            {
                int layer = AttackManager.Instance.GetBulletHitLayer(shooterRID, true);
                dir = AttackManager.CalculateTrajectory(shootPoint, Quaternion.LookRotation(dir), t[0], t[1], t[2], t[3], layer, true) - shootPoint;
            }

            // The network path sends only position, direction and shoot type; the shooter ID and
            // this weapon index are passed only to the offline call.
            int index = AttackManager.Instance.IndexOfPlayerWeapon(shooterRID, this);
            SendShootRPC(shooterRID, shootPoint, dir, GunShootType, index);
            // Recoil grows only on the firing client. No round is spent here; CreateBullet spends
            // it.
            AddRecoil();
        }

        public virtual void FireReleased()
        {
        }

        /// <summary>Plays a shot that every client receives: effects, damage, then the bullet.</summary>
        public void Shot(ShotDetail shotDetail)
        {
            // One BulletInfo is shared by the damage and bullet steps, in the order effects,
            // damage, then bullet.
            BulletInfo info = new BulletInfo(shotDetail.ShooterRID, 0);
            FireEffectSound(shotDetail);
            ShotDamage(shotDetail, info);
            ShotBullet(shotDetail, info);
        }

        public virtual void ShotDamage(ShotDetail shotDetail, BulletInfo info)
        {
            Ray ray = new Ray(shotDetail.Pos, shotDetail.Dir);
            // Damage uses a single ray along the shot. The hit results replace the previous shot's
            // in mHitResult.
            mHitResult = AttackManager.Instance.CalculateDamage_Ray(shotDetail.ShooterRID, shotDetail.WeaponIndex, WData.ID, DamageSource.Weapon, new Ray[] { ray }, true);
        }

        public abstract void ShotBullet(ShotDetail shotDetail, BulletInfo info);

        protected virtual void FireEffectSound(ShotDetail _shotDetail)
        {
            // Without CharacterStatus or a shooter there are no effects. The muzzle effect needs
            // the shooter's shoot point, while the sound plays at the shot position.
            if (!CharacterStatus.IsExists)
                return;
            var shooter = CharacterStatus.Instance.GetWeaponOperator(_shotDetail.ShooterRID);
            if (shooter == null)
                return;

            var shootPoint = shooter.GetUsingShootPoint();
            if (SpawnManager.IsExists && shootPoint != null)
                SpawnManager.Instance.SpawnUnit("effect/gun_effect", WData.FireEffectName, shootPoint.position, shootPoint.rotation, shootPoint, 30);

            if (AudioMixerManager.IsExists)
                AudioMixerManager.Instance.PlaySound(_shotDetail.Pos, null, WData.FireSoundName, "sound/gun_sound", "sound", true, false);
        }

        /// <summary>Spawns the bullet object of a shot; each bullet spends one round.</summary>
        protected T CreateBullet<T>(string _assetName, ShotDetail _shotDetail, BulletInfo _info) where T : BulletBaseUnit
        {
            // The round is spent before the spawn is checked, so it counts even when no bullet
            // object is created.
            CostBullet();
            if (!SpawnManager.IsExists)
                return null;
            T bullet = SpawnManager.Instance.SpawnUnit("effect/gun_effect", _assetName, _shotDetail.Pos, Quaternion.LookRotation(_shotDetail.Dir), null, 30) as T;
            if (bullet != null)
                bullet.SetParam(_info, WData, _shotDetail.WeaponIndex, DamageSource.Weapon);
            return bullet;
        }

        /// <summary>Spends one round; an empty magazine starts reloading.</summary>
        protected void CostBullet()
        {
            if (InfinityBullets)
                return;
            // Never drops below 0. For example, one round left becomes 0 and starts a reload at
            // once.
            RemainBullet = Mathf.Max(0, RemainBullet - 1);
            if (RemainBullet == 0)
                Reload();
        }

        public void Reload()
        {
            // Does nothing while reloading, with infinite ammo, or with a full magazine. Update
            // refills the magazine once ReloadTime has passed.
            if (IsReloading || InfinityBullets || RemainBullet >= WData.BulletCount)
                return;
            mReloadEndTime = Time.time + WData.ReloadTime;
        }

        protected void SendShootRPC(int _shooterRID, Vector3 _pos, Vector3 _dir, ShootType _shootType, int _weaponIndex)
        {
            // With the network up, the shot is sent with GSRPCMode.All; otherwise AttackManager
            // plays it here directly.
            if (GameNetwork.Inited)
                GameNetwork.RPC("RPC_PlayerShoot", GSRPCMode.All, _pos, _dir, (byte)_shootType);
            else
                AttackManager.Instance.PlayerShoot(_shooterRID, _pos, _dir, (byte)_shootType, _weaponIndex);
        }

        public virtual void Activate()
        {
        }

        public virtual void Update()
        {
            // A finished reload always refills the whole magazine, whatever was left.
            if (IsReloading && Time.time >= mReloadEndTime)
            {
                mReloadEndTime = 0f;
                RemainBullet = WData.BulletCount;
            }
            // Recoil holds for RecoilKeepTime after the last shot, then falls. For example, 5 at a
            // recover speed of 10 over 0.1 s drops to 4.
            if (RecoilNow > 0f && Time.time > mRecoilKeepUntil)
                RecoilNow = Mathf.Max(0f, RecoilNow - WData.RecoilRecoverSpeed * Time.deltaTime);
        }

        public virtual void Deactivate()
        {
            // Cancels a reload without refilling, so the magazine keeps its current count; recoil
            // is cleared.
            mReloadEndTime = 0f;
            RecoilNow = 0f;
        }

        public virtual void Reset()
        {
            // Returns the gun to its starting state: full magazine, no reload, no recoil, no
            // cooldown and no stored hits.
            RemainBullet = WData.BulletCount;
            mReloadEndTime = 0f;
            RecoilNow = 0f;
            NextFireTime = 0f;
            mHitResult = null;
        }

        public virtual void Release()
        {
            mHitResult = null;
        }

        private void AddRecoil()
        {
            // Capped at RecoilMax. For example, 4 plus a RecoilSpeed of 2 with a maximum of 5
            // gives 5.
            RecoilNow = Mathf.Min(WData.RecoilMax, RecoilNow + WData.RecoilSpeed);
            mRecoilKeepUntil = Time.time + WData.RecoilKeepTime;
        }

        /// <summary>The spread for the local player's pose: crouching, behind cover, or standing.</summary>
        private float[] GetTrajectory()
        {
            // Without CharacterStatus the standing spread, TrajectoryR3, is used.
            if (!CharacterStatus.IsExists)
                return WData.TrajectoryR3;
            switch (CharacterStatus.Instance.GetLocalPlayerRolePose())
            {
                case Role.RolePose.CrouchL:
                case Role.RolePose.CrouchR:
                    return WData.TrajectoryR1;
                case Role.RolePose.AgainstL:
                case Role.RolePose.AgainstR:
                    return WData.TrajectoryR2;
                default:
                    return WData.TrajectoryR3;
            }
        }
    }
}
