/*
 * A shotgun that sends a shoot request when fire is pressed. For the resulting shot, it plays the
 * muzzle effect and sound, casts a spread of rays for damage, spawns one bullet effect and spends
 * ammo. FirePressed records the fire time and sets NextFireTime from the weapon cooldown scaled by
 * the shooter's firing-rate adjustment. It then sends the start point, the aim direction, the
 * shoot type and the weapon slot index through SendShootRPC. ShotDamage builds WData.ShotBullets
 * rays around that direction, turns each by random angles taken from TrajectoryR3 and mirrored
 * into four quadrants, and stores AttackManager's result in mHitResult.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Ixvirex
{
    /// <summary>샷건 구조
    /// </summary>
    public class Gun_Shotgun : Gun_Base
    {
        public Gun_Shotgun(WeaponData _data)
            : base(_data)
        {
        }
        /// <summary>공격 형식
        /// </summary>
        public override GunType GunType
        {
            get { return GunType.Shotgun; }
        }
        /// <summary>총알 발사 형식
        /// </summary>
        protected override ShootType GunShootType
        {
            get { return ShootType.MultipleRay; }
        }
        /// <summary>궤적 사용 정보 값
        /// </summary>
        protected override int mTrajectoryValue
        {
            get { return 1; }
        }

        /// <summary>입력 시작
        /// </summary>
        public override void FirePressed()
        {
            // If the weapon can't fire, this returns without touching the timers or sending
            // anything.
            if (!CanFire)
                return ;

            var shooterRID = CharacterStatus.Instance.MinePlayerID;

            FireTime = Time.time;
            // Example: a FireCD of 0.8 with an adjustment of 0.5 allows the next shot 0.4 seconds
            // later.
            NextFireTime = Time.time + WData.FireCD * CharacterStatus.Instance.GetFiringRateAdjusting(shooterRID);

            Vector3 shootPoint = mAttackManager.PlayerFirePoint;
            // This vector is not normalized, which is fine because ShotDamage only feeds it to
            // LookRotation, and LookRotation ignores length.
            Vector3 dir = mAttackManager.AimHitPoint - shootPoint; //기본 방향 구하기

            int index = AttackManager.Instance.IndexOfPlayerWeapon(shooterRID, this);
            SendShootRPC(shooterRID, shootPoint, dir, GunShootType, index);
        }

        protected override void FireEffectSound(ShotDetail _shotDetail)
        {
            // Effect and sound are both skipped when there is no CharacterStatus or no operator
            // for the shooter.
            if(!CharacterStatus.IsExists)
                return;
            var shooter = CharacterStatus.Instance.GetWeaponOperator(_shotDetail.ShooterRID);
            if( shooter == null)
                return;

            //생성
            if( SpawnManager.IsExists )
            {
                var shootPoint = shooter.GetUsingShootPoint();

                if (shootPoint != null)
                {
                    SpawnManager.Instance.SpawnUnit("effect/gun_effect", WData.FireEffectName, shootPoint.position, shootPoint.rotation, null, 30);
                }
            }

            //사운드
            if (AudioMixerManager.IsExists)
            {
                AudioMixerManager.Instance.PlaySound(_shotDetail.Pos, null, WData.FireSoundName, "sound/gun_sound", "sound", true, false);
            }
        }


        /// <summary>데미지 처리
        /// </summary>
        public override void ShotDamage(ShotDetail shotDetail, BulletInfo info)
        {
            //정보 구하기
            List<Ray> l_ray = new List<Ray>();
            // TrajectoryR3 must hold at least four values. Indices 0 and 1 bound the sideways
            // angle, and indices 2 and 3 bound the vertical angle.
            float[] randR3 = WData.TrajectoryR3;
            float scaterOfX = randR3[0];
            float scaterOfY = randR3[1];
            float rateOfX = randR3[2];
            float rateOfY = randR3[3];
            var defaultRot = Quaternion.LookRotation(shotDetail.Dir);

            //구하기
            for (int i = 1; i <= WData.ShotBullets; i++)
            {
                // Random.Range takes index 1 as the minimum and index 0 as the maximum, so index 0
                // is the upper yaw limit. For pitch, index 2 is likewise the upper limit and index
                // 3 the lower.
                float x = UnityEngine.Random.Range(scaterOfY, scaterOfX);
                float y = UnityEngine.Random.Range(rateOfY, rateOfX);

                // Because i starts at 1, pellets cycle through quadrants: 1 keeps both signs, 2
                // flips pitch, 3 flips both and 4 flips yaw. For example, 8 pellets put two in
                // each quadrant.
                switch(i % 4)
                {
                case 0:
                    x = -x;
                    break;
                case 2:
                    y = -y;
                    break;
                case 3:
                    x = -x;
                    y = -y;
                    break;
                }

                // Euler(y, x, 0) applies y as pitch around the X axis and x as yaw around the Y
                // axis, both relative to the aim rotation.
                var ghost = defaultRot * Quaternion.Euler(y, x, 0); //roty 적용
                var dir = ghost * Vector3.forward; //방향 적용
                // Every ray starts from the same shot position.
                l_ray.Add(new Ray(shotDetail.Pos, dir));
            }

            //계산
            mHitResult = AttackManager.Instance.CalculateDamage_Ray(shotDetail.ShooterRID, shotDetail.WeaponIndex, WData.ID, DamageSource.Weapon, l_ray.ToArray(), true);
        }

        /// <summary>총알 발사
        /// </summary>
        public override void ShotBullet(ShotDetail shotDetail, BulletInfo info)
        {
            //생성
            SpawnManager.Instance.SpawnUnit("effect/gun_effect", WData.BulletEffectName, shotDetail.Pos, Quaternion.LookRotation(shotDetail.Dir), null, 30);

            //총알 계산
            CostBullet();
        }
    }
}
