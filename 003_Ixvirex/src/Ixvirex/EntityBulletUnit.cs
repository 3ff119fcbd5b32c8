/*
 * Thrown or lobbed projectiles that fly along an EntityMoveBehaviour path and then explode once,
 * spawning a hit effect and applying sphere damage. A bullet with a nonzero ServerSn counts as
 * server controlled: it is registered in ClientData's EntityBulletCollect, stops moving on
 * contact, and explodes only when ServerDynamite is called. Any other bullet explodes on its first
 * collision or when its data's lifetime runs out. One of the SetBehaviour overloads must run
 * before any explosion, because Explosion recycles the movement component that SetBehaviour
 * creates.
 */
using System;
using Ixvirex.Physical;
using UnityEngine;

namespace Ixvirex
{
    public class EntityBulletUnit : BulletBaseUnit
    {
        [SerializeField] protected GameObject m_Bullet;
        [SerializeField] private float m_DelayRecycleTime;
        /// <summary>
        /// A ServerSn of 0 marks a bullet that the client simulates locally.
        /// </summary>
        protected bool mIsServerControl => mInfo.ServerSn != 0;
        protected EntityMoveBehaviour mGrenade;
        /// <summary>
        /// Guards Explosion so a bullet explodes only once. Both SetParam overloads clear it when a
        /// pooled instance is reused.
        /// </summary>
        protected bool mIsExploded;

        public override void SetParam(BulletInfo _info)
        {
            base.SetParam(_info);
            mIsExploded = false;
        }

        public override void SetParam(BulletInfo _info, WeaponData _data, int _weaponIndex = -1, DamageSource _source = DamageSource.Weapon)
        {
            base.SetParam(_info, _data, _weaponIndex, _source);
            // The key check keeps a reused ServerSn from throwing on Dictionary.Add. The entry is
            // removed only in ServerDynamite.
            if (mIsServerControl && !ClientData.Instance.EntityBulletCollect.ContainsKey(mInfo.ServerSn))
                ClientData.Instance.EntityBulletCollect.Add(mInfo.ServerSn, this);

            mIsExploded = false;

            // This timer is a fallback for local bullets that never hit anything. Despawn cancels
            // it through CancelInvoke.
            if (!mIsServerControl)
                Invoke("Explosion", _data.EntityBulletLifeTime);
        }

        public void SetBehaviour(float _distance, float _zxSpeed, float _gravity = 9.8f)
        {
            // The movement component is found or added once and then kept across pool reuse.
            if (mGrenade == null)
                mGrenade = gameObject.GetComponent<EntityMoveBehaviour>() ??
                           gameObject.AddComponent<EntityMoveBehaviour>();
            mGrenade.SetParam(_distance, _zxSpeed, _gravity);
            mGrenade.SetSphereRadius(mData.EntityBulletRadius);
            mGrenade.ColliderEnterCallback = OnColliderEnterCallback;
            mGrenade.Play();
            if (m_Bullet != null)
                m_Bullet.SetActive(true);
        }

        public void SetBehaviour(Vector3 _initDir, float _gravity = 9.8f)
        {
            if (mGrenade == null)
                mGrenade = gameObject.GetComponent<EntityMoveBehaviour>() ??
                           gameObject.AddComponent<EntityMoveBehaviour>();
            // The direction is normalized, so the launch speed always comes from EntityBulletSpeed
            // and not from the length of _initDir.
            mGrenade.SetParam(_initDir.normalized * mData.EntityBulletSpeed, _gravity);
            mGrenade.SetSphereRadius(mData.EntityBulletRadius);
            mGrenade.ColliderEnterCallback = OnColliderEnterCallback;
            mGrenade.Play();
            if (m_Bullet != null)
                m_Bullet.SetActive(true);
        }

        /// <summary>
        /// Unregisters the bullet before detonating it, so the collection no longer maps the serial
        /// to a spent bullet.
        /// </summary>
        public void ServerDynamite()
        {
            if (ClientData.Instance.EntityBulletCollect.ContainsKey(mInfo.ServerSn))
                ClientData.Instance.EntityBulletCollect.Remove(mInfo.ServerSn);
            Explosion();
        }

        public override void Respawn()
        {
            base.Respawn();
        }

        public override void Despawn()
        {
            CancelInvoke();
            base.Despawn();
        }

        protected virtual void OnColliderEnterCallback(Collider _col)
        {
            // A server-controlled bullet only halts at the impact point and waits for
            // ServerDynamite.
            if (mIsServerControl)
            {
                mGrenade.Recycle();
            }
            else
            {
                Explosion();
            }
        }

        protected virtual void Explosion()
        {
            if (mIsExploded) return;

            mGrenade.Recycle();
            if (m_Bullet != null)
                m_Bullet.SetActive(false);
            var EffectPath = mData.ExplosionEffectName;
            // Only skill damage overrides the effect. It uses the shooter's skill hit effect and
            // plays that skill's hit sound at the bullet position.
            switch (mSource)
            {
                case DamageSource.Skill:
                    EffectPath = SkillManager.Instance.GetEffectFullName(mInfo.ShooterPlayerID,
                        Data.CharacterSkill[mData.ID], SkillEffectType.Hit);
                    AudioMixerManager.Instance.PlaySound(transform.position, null,
                        Data.CharacterSkill[mData.ID].擊中音效, "sound/skill_sound", "sound", true, false);
                    break;
            }

            // The effect folder is chosen by substring. For example, a name containing "Explosion"
            // loads from effect/hit_effect, and a name containing neither word loads from
            // effect/gun_effect.
            string eftParentPath = EffectPath.Contains("Hit") || EffectPath.Contains("Explosion")
                ? "effect/hit_effect"
                : "effect/gun_effect";
            SpawnManager.Instance.SpawnUnit(eftParentPath, EffectPath, transform.position, transform.rotation, null, 30);
            AttackManager.Instance.CalculateDamage_Sphere(mInfo.ShooterPlayerID, mWeaponIndex, mData.ID, mSource,
                transform.position, transform.rotation * Vector3.forward, mData.HitRadius, -1f);
            // The object stays alive for m_DelayRecycleTime after the blast before it returns to
            // the pool.
            Invoke("Despawn", m_DelayRecycleTime);
            mIsExploded = true;
        }
    }
}
