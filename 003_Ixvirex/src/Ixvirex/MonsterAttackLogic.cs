/*
 * Resolves a monster's hitscan shot. A single ray is cast against a layer mask built from the
 * shooter's team relative to the local player, and a hit leads to hit collection, an impact
 * effect, optional damage calculation and a hit report. CalculateDamage_Ray is the entry point and
 * GetBulletHitLayer supplies the mask. When the ray hits nothing, no effect, damage or report is
 * produced, and the returned result carries an empty hit.
 */
using UnityEngine;

namespace Ixvirex
{
    public class MonsterAttackLogic
    {
        public static csRayHitResult CalculateDamage_Ray(int _shooterID, int _wpIndex, IWeapon _weapon, Ray _shotRay, bool _isDistanceDecay)
        {
            csHitCollection hitCollection = new csHitCollection();
            int bulletHitLayer = GetBulletHitLayer(_shooterID, true);
            string hitEffect = _weapon.WData.HitEffectName;

            RaycastHit hit;
            // The boolean result of Raycast is not used; a miss is detected below by the collider
            // being null.
            Physics.Raycast(_shotRay, out hit, float.MaxValue, bulletHitLayer);
            if (hit.collider != null)
            {
                AttackManager.Instance.CollectHitTarget(_shooterID, hit.collider, hit.point, string.Empty, ref hitCollection);

                if (!string.IsNullOrEmpty(hitEffect))
                {
                    SpawnManager.Instance.SpawnUnit("effect/hit_effect", hitEffect, hit.point, Quaternion.LookRotation(_shotRay.direction), null, 30);
                }

                // Damage is computed locally only when GameLogic.CalculateDamage() allows it, but
                // the hit info below is sent either way.
                if (GameLogic.CalculateDamage())
                {
                    AttackManager.Instance.CalculateAllSourceDamage(_shooterID, _weapon, _weapon.WData.ID, DamageSource.Weapon, _isDistanceDecay, hit.distance, ref hitCollection);

                    AttackManager.Instance.ClientHitResult(_shooterID, _weapon.WData.ID, hitCollection, _shotRay.origin, _shotRay.direction, hit.point);
                }

                // 送出攻擊結果

                ClientData.Instance.SendHitInfo(
                    _shooterID,
                    _weapon.WData.ID,
                    DamageSource.Weapon,
                    hitCollection,
                    _shotRay.origin,
                    hit.point,
                    _isDistanceDecay
                );
            }

            // 回傳本輪攻擊結果

            return new csRayHitResult(hit, hitCollection.IsHitPlayer);
        }

        /// <summary>
        /// Builds the raycast mask. A monster on a different team from the local player starts from
        /// AttackHitLayer, gains the player, player skill item and UchihaObitoLayer bits, and loses
        /// both enemy bits; on the same team the base mask is kept unchanged.
        /// </summary>
        private static int GetBulletHitLayer(int _shooterRID, bool _considerPenetrateBuff = false)
        {
            int bullet_hit_layer = (int)LayerManager.AttackHitLayer;

            int shooter_team = MonsterManager.GetTeam(_shooterRID);
            int player_team = MonoSingletonBase<CharacterStatus>.Instance.GetPlayerTeam(MonoSingletonBase<CharacterStatus>.Instance.MinePlayerID);
            if (shooter_team != player_team)
            {
                bullet_hit_layer |= (int)(LayerManager.PlayerLayer | LayerManager.PlayerSkillItemLayer | LayerManager.UchihaObitoLayer);
                bullet_hit_layer &= ~(int)LayerManager.EnemyLayer;
                bullet_hit_layer &= ~(int)LayerManager.EnemySkillItemLayer;
            }

            // With the penetrating buff the mask is replaced rather than extended, so
            // AttackHitLayer is dropped and only the opposing side's layers remain.
            if (_considerPenetrateBuff && MonoSingletonBase<CharacterStatus>.Instance.HasBuff(_shooterRID, BuffStatus.Penetrating))
            {
                if (shooter_team == player_team)
                {
                    bullet_hit_layer = (int)LayerManager.EnemyLayer;
                }
                else
                {
                    bullet_hit_layer = (int)(LayerManager.PlayerLayer | LayerManager.UchihaObitoLayer);
                }
            }

            return bullet_hit_layer;
        }
    }
}
