/*
 * Ray-based weapon for monster attacks. Shot wraps the shot in a BulletInfo, and ShotDamage casts
 * one ray through MonsterAttackLogic with distance decay on; HitEffect then places a bullet hole.
 * The firing, reloading and lifecycle members that IGun requires do nothing here, and CreateBullet
 * creates no bullet object.
 */
using UnityEngine;

namespace Ixvirex
{
	public class MonsterCommonSkill : IGun
    {
        public const string BULLET_HOLE_EFFECT = "EF_Hit_BulletHoles01";

        public MonsterCommonSkill(WeaponData _weaponData)
        {
            WData = _weaponData;
        }

        public WeaponData WData { get; private set; }
        public bool CanFire { get; private set; }
        public bool IsReloading { get; private set; }
        public WeaponType WeaponType { get; private set; }
        /// <summary>
        /// Always None, whatever weapon data is supplied.
        /// </summary>
        public GunType GunType { get { return GunType.None; } }
        public bool InfinityBullets { get; private set; }
        public int RemainBullet { get; private set; }
        public float RecoilNow { get; private set; }
        public float CanFireRemainTime { get; private set; }
        public float ReloadRemainTime { get; private set; }
        public float TrajectoryAngle { get; private set; }

        public virtual void ShotDamage(ShotDetail shotDetail, BulletInfo info)
        {
            Ray ray = new Ray(shotDetail.Pos, shotDetail.Dir);
            // The skill passes itself as the weapon, so the damage logic reads WData, including
            // its ID and hit effect name.
            csRayHitResult rayResult = MonsterAttackLogic.CalculateDamage_Ray(shotDetail.ShooterRID, shotDetail.WeaponIndex, this, ray, true);

            HitEffect(rayResult, shotDetail);
        }

        /// <summary>
        /// Misses get no mark, and a player hit gets no bullet hole, only the hit effect already
        /// spawned by the damage logic.
        /// </summary>
        protected virtual void HitEffect(csRayHitResult _rayResult, ShotDetail _shotDetail)
        {
            if (_rayResult.HitInfo.collider == null)
            {
                return;
            }

            if (!_rayResult.IsHitPlayer)
            {
                // The hole faces along the surface normal and is parented to the hit collider's
                // transform, so it moves with that object.
                SpawnManager.Instance.SpawnUnit("effect/gun_effect", BULLET_HOLE_EFFECT, _rayResult.HitInfo.point, Quaternion.LookRotation(_rayResult.HitInfo.normal), _rayResult.HitInfo.collider.transform, 30);
            }
        }

        public void FirePressed()
        { }
        public void FireReleased()
        { }

        public void Shot(ShotDetail shotDetail)
        {
            // The second argument is fixed at 0 for every shot.
            BulletInfo info = new BulletInfo(shotDetail.ShooterRID, 0);
            ShotDamage(shotDetail, info);
        }

        public void Activate()
        { }

        public void Update()
        { }

        public void Deactivate()
        { }

        public void Reset()
        { }

        public void Release()
        { }

        public virtual T CreateBullet<T>(string _assetName, ShotDetail _shotDetail, BulletInfo _info) where T : BulletBaseUnit
        {
            return null;
        }

        public void Reload()
        { }
    }
}
