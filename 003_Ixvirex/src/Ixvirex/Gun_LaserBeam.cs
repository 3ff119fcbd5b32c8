/*
 * Drives a continuous laser weapon built around one reused LaserBeamBulletUnit: the first
 * ShotBullet creates the beam, later shots only spend ammo, and ShotDamage makes the beam fire and
 * apply damage. When the shooter is the local player, Update pins the beam to the player fire
 * point and aims it at the aim hit point each frame; otherwise a coroutine on mAttackManager eases
 * the beam toward the reported muzzle position and direction. A looping sound follows the beam's
 * IsShowing state, and Reset, Deactivate and Release all stop the coroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Ixvirex
{
    /// <summary>
    /// 레이저빔.
    /// </summary>
    public class Gun_LaserBeam : Gun_Base
    {
        public Gun_LaserBeam(WeaponData _gunData)
            : base(_gunData)
        {
        }

        /// <summary>
        /// The single beam reused across shots; FireReleased closes it but does not clear it, so
        /// the next burst reuses the same unit.
        /// </summary>
        private LaserBeamBulletUnit mUsingLaserBeam = null;
        private Transform mRefTrans = null;
        /// <summary>
        /// Set on every ShotBullet; chooses between per-frame aiming in Update and the smoothing
        /// coroutine.
        /// </summary>
        private bool mIsMineWeapon = false;
        /// <summary>
        /// Vector offset from the shooter's forward to the shot direction, added back to forward in
        /// the coroutine so the beam keeps its aim relative to the shooter as it turns.
        /// </summary>
        private Vector3 mFireAngFix = Vector3.zero;

        private Vector3 mTargetFirePos = Vector3.zero;
        /// <summary>
        /// Handle of the remote-beam coroutine; null means none is running.
        /// </summary>
        private Coroutine mLaserBeamUpdate = null;
        private SoundPlayUnit mSoundUnit = null;

        public override GunType GunType
        {
            get
            {
                return GunType.LaserBeam;
            }
        }

        protected override ShootType GunShootType
        {
            get
            {
                return ShootType.SphereRay;
            }
        }

        // 타격 데미지..
        public override void ShotDamage(ShotDetail shotDetail, BulletInfo info)
        {
            if (mUsingLaserBeam != null)
            {
                // The fire sound plays only while the beam is not showing, so ticks during a
                // visible beam add no extra fire sound.
                if (mUsingLaserBeam.IsShowing == false)
                {
                    if (AudioMixerManager.IsExists)
                        AudioMixerManager.Instance.PlaySound(shotDetail.Pos, null, WData.FireSoundName, "sound/gun_sound", "sound", true, false);
                }

                mUsingLaserBeam.FireAndDamage();
            }
        }

        // 쏘기 종료.
        public override void FireReleased()
        {
            base.FireReleased();

            if (mUsingLaserBeam != null)
                mUsingLaserBeam.Close();
        }

        // 업데이트.
        public override void Update()
        {
            base.Update();

            // Only the local player's beam is steered here; remote beams are moved by
            // UpdateLaserBeam_co.
            if (mUsingLaserBeam != null && mIsMineWeapon)
            {
                // 조준 및 위치 지정.
                Vector3 tempFirePos = mAttackManager.PlayerFirePoint;
                mUsingLaserBeam.transform.position = tempFirePos;
                mUsingLaserBeam.transform.rotation = Quaternion.LookRotation(MonoSingletonBase<AttackManager>.Instance.AimHitPoint - tempFirePos);
                // Starts or stops the loop sound to match whether the beam is visible.
                PlayLoopSound(mUsingLaserBeam.IsShowing);
            }
        }

        // 레이저 탄 생성.
        public override void ShotBullet(ShotDetail shotDetail, BulletInfo info)
        {
            mIsMineWeapon = GameLogic.IsMaintainByMine(shotDetail.ShooterRID);

            // Only the first shot creates the beam; later shots only call CostBullet.
            if (mUsingLaserBeam == null)
            {
                mUsingLaserBeam = this.CreateBullet<LaserBeamBulletUnit>(WData.BulletEffectName, shotDetail, info);
            }
            else
            {
                CostBullet();
            }

            // The shooter's transform is looked up once and cached; it parents the loop sound and
            // is the reference for the rotation offset.
            if (mRefTrans == null)
            {
                mRefTrans = MonoSingletonBase<CharacterStatus>.Instance.GetPlayerObj(shotDetail.ShooterRID).transform;
            }

            // 루프 사운드.
            if (mSoundUnit == null)
            {
                if(AudioMixerManager.IsExists)
                    mSoundUnit = (AudioMixerManager.Instance.PlaySound(shotDetail.Pos, mRefTrans, WData.LoopSoundName, "sound/gun_sound", "sound", true, true)) as SoundPlayUnit;
            }

            // 회전 보정.
            mFireAngFix = (shotDetail.Dir - mRefTrans.forward);

            // Remote shooters: the beam is parented to the shooter and its target muzzle position
            // refreshed from each shot, which the coroutine then eases toward.
            if(mIsMineWeapon == false)
            {
                // 위치 보정.
                if (mUsingLaserBeam != null)
                {
                    mUsingLaserBeam.transform.parent = mRefTrans;
                    mTargetFirePos = shotDetail.Pos;
                }

                // 코루틴 업데이트.
                if (mLaserBeamUpdate == null)
                {
                    // The null check keeps a second coroutine from starting while one runs.
                    mLaserBeamUpdate = mAttackManager.StartCoroutine(UpdateLaserBeam_co());
                }
            }
        }

        // 총기 이펙트 및 사운드.
        protected override void FireEffectSound(ShotDetail _shotDetail)
        {
            if(MonoSingletonBase<CharacterStatus>.IsExists == false)
                return;

            WeaponOperator tempWeOp = MonoSingletonBase<CharacterStatus>.Instance.GetWeaponOperator(_shotDetail.ShooterRID);
            if (tempWeOp == null) return;

            if (SpawnManager.IsExists)
            {
                Transform tempFxObj = tempWeOp.GetUsingShootPoint();

                if (tempFxObj != null)
                {
                    // A Penetrating buff swaps the muzzle effect for PENETRATE_EFFECT_FIRE.
                    string firePath = (MonoSingletonBase<CharacterStatus>.Instance.HasBuff(_shotDetail.ShooterRID, BuffStatus.Penetrating)) ? PENETRATE_EFFECT_FIRE : WData.FireEffectName;
                    SpawnManager.Instance.SpawnUnit("effect/gun_effect", firePath, tempFxObj.position, tempFxObj.rotation, tempFxObj, 30);
                }
            }
        }

        // 리셋함수.
        public override void Reset()
        {
            base.Reset();
            StopUpdate();
        }

        // 무장 교환시.
        public override void Deactivate()
        {
            base.Deactivate();
            StopUpdate();
        }

        // 무기 삭제시.
        public override void Release()
        {
            base.Release();
            StopUpdate();
        }

        // 업데이트 종료.
        void StopUpdate()
        {
            if (mLaserBeamUpdate != null && mAttackManager != null)
            {
                mAttackManager.StopCoroutine(mLaserBeamUpdate);
            }

            // The handle is cleared even when mAttackManager is gone, so the next remote shot
            // starts a fresh coroutine.
            mLaserBeamUpdate = null;
        }

        IEnumerator UpdateLaserBeam_co()
        {
            // Loops until StopUpdate stops it, one pass per frame.
            while(true)
            {
                // 빔이 있는 경우.
                if (mUsingLaserBeam != null)
                {

                    // 회전 보정.
                    Quaternion tempQu = Quaternion.Lerp(mUsingLaserBeam.transform.rotation, Quaternion.LookRotation(mRefTrans.forward + mFireAngFix), 0.5f);
                    // A lerp factor of 0.5 closes half the remaining rotation gap each frame, so a
                    // 40° gap becomes 20°, then 10°.
                    mUsingLaserBeam.transform.rotation = tempQu;

                    // 총구 보정.
                    if (Vector3.Distance(mTargetFirePos, mUsingLaserBeam.transform.position) > 1.0f)
                    {
                        // More than 1 unit away, the beam snaps to the target rather than sliding
                        // across the gap.
                        mUsingLaserBeam.transform.position = mTargetFirePos;
                    }
                    else
                    {
                        // Within 1 unit it moves 10% of the gap per frame, e.g. 0.5 units away
                        // becomes 0.45.
                        Vector3 tempVe = Vector3.Lerp(mUsingLaserBeam.transform.position, mTargetFirePos, 0.1f);
                        mUsingLaserBeam.transform.position = tempVe;
                    }

                    PlayLoopSound(mUsingLaserBeam.IsShowing);
                }
           
                yield return null;
            }
        }

        // 이펙트 사운드 플레이.
        void PlayLoopSound(bool _play)
        {
            if (mSoundUnit == null)
                return;

            if (_play == true)
            {
                // Play and Stop run only on a state change, so a playing loop is not restarted
                // every frame.
                if (mSoundUnit.CachedSource.isPlaying == true)
                    return;

                mSoundUnit.CachedSource.Play();
            }
            else
            {
                if (mSoundUnit.CachedSource.isPlaying == false)
                    return;

                mSoundUnit.CachedSource.Stop();
            }
        }
    }
}
