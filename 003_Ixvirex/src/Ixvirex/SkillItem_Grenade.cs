/*
 * Fires a gravity-driven grenade bullet that leaves an explosion effect where it despawns. SetData
 * turns on gravity and clears the stored effect. Despawn spawns the explosion at the current
 * transform and keeps the result in mEffect for subclasses.
 */
namespace Ixvirex
{

    using UnityEngine;

    public class SkillItem_Grenade : SkillItem_EntityBullet
    {

        #region Public Fields
        [SerializeField]
        private string m_ExplosionEffect;
        #endregion Public Fields

        #region Protected Fields
        /// <summary>
        /// Holds the spawned explosion, or null if the spawned unit is not an AutoDestroyUnit.
        /// </summary>
        protected AutoDestroyUnit mEffect;
        #endregion Protected Fields

        #region Public Methods
        public SkillItem_Grenade()
        {
        }

        public override void SetData(int _userID, int _skItemID, string _skillID, float _lifeTime, Skillbase _linkSkill, int _weaponIndex, bool _isServerObject)
        {
            // The gravity flag is set ahead of base.SetData, so whatever the base does during
            // setup already sees it as true.
            mIsUseGravity = true;
            base.SetData(_userID, _skItemID, _skillID, _lifeTime, _linkSkill, _weaponIndex, _isServerObject);
            mEffect = null;
        }

        public override void Despawn()
        {
            // The effect is spawned before base.Despawn so it uses the grenade's position and
            // rotation at impact.
            mEffect =
                SpawnManager.Instance.SpawnUnit("effect/hit_effect", m_ExplosionEffect, transform.position, transform.rotation) as AutoDestroyUnit;
            base.Despawn();
        }
        #endregion Public Methods
    }
}
