/*
 * Runs a delayed close-range blast in front of the caster. Awake pre-spawns the hit effect through
 * a coroutine on GameLogic. SetData starts SendSkillAtk on this item. That coroutine waits,
 * flashes the muzzle particles at the weapon's shoot point, and works out a point ahead of the
 * player. On a controlled instance it spawns the explosion visual, sends a sphere explosion shot
 * and broadcasts the hit effect by RPC.
 */
namespace Ixvirex
{
    using System.Collections;

    using UnityEngine;

    public class SkillItem_Haki : SkillItemBase
    {

        #region Private Fields
        /// <summary>
        /// Seconds from SetData until the muzzle flash.
        /// </summary>
        private const float DELAY_TIME = 0.4f;
        /// <summary>
        /// Distance in front of the player where the blast is centred.
        /// </summary>
        private const float ATKPOS = 1.2f;
        #endregion Private Fields


        [SerializeField]
        private ParticleSystem[] m_FireParticles;

        #region Private Fields
        [SerializeField]
        private string m_EffectName = string.Empty, m_ExplosionEffectName = string.Empty;
        #endregion Private Fields

        #region Public Methods
        public override void SetData(int _userID, int _skItemID, string _skillID, float _lifeTime, Skillbase _linkSkill, int _weaponIndex, bool _isServerObject)
        {
            base.SetData(_userID, _skItemID, _skillID, _lifeTime, _linkSkill, _weaponIndex, _isServerObject);
            StartCoroutine(SendSkillAtk());
        }

        protected override void Awake()
        {
            base.Awake();

            SpawnManager Instance = SpawnManager.Instance;
            // The pre-spawn coroutine runs on GameLogic rather than this item, so it is not bound
            // to this object's active state.
            GameLogic.Instance.StartCoroutine(Instance.PreSpawnUnit_co("effect/hit_effect", m_EffectName, 4, 1));
        }

        #endregion Public Methods

        #region Private Methods

        private IEnumerator SendSkillAtk()
        {

            yield return new WaitForSeconds(DELAY_TIME);

            // Leaves quietly if the character registry is gone, for example during teardown.
            if (!CharacterStatus.IsExists)
            {
                yield break;
            }

            WeaponOperator weaponOp = CharacterStatus.Instance.GetWeaponOperator(UserID);
            GameObject playerOp = CharacterStatus.Instance.GetPlayerObj(UserID);
            if (weaponOp == null || playerOp == null)
            {
                yield break;
            }

            //拉槍口特效
            for (int i = 0; i < m_FireParticles.Length; i++)
            {
                ParticleSystem par = m_FireParticles[i];

                // The shoot point is read for each particle, so each one is placed at the weapon's
                // current muzzle.
                Transform fireRefTrans = weaponOp.GetUsingShootPoint();
                par.transform.position = fireRefTrans.position;
                par.transform.rotation = Quaternion.LookRotation(fireRefTrans.forward);
                par.Emit(1);
            }
            yield return new WaitForSeconds(0.1f);
            Transform RefTrans = playerOp.transform;
            // The blast centre is 1.2 units ahead of the player and 0.6 units up.
            Vector3 pos = RefTrans.position + RefTrans.forward * ATKPOS + Vector3.up * 0.6f;

            if (mController != emControlMaster.None)
            {
                // The explosion visual drops the 0.6 lift, so it sits at the player's height while
                // the shot and RPC use the raised point.
                SpawnManager.Instance.SpawnUnit("effect/skill_effect", m_ExplosionEffectName,
                    pos - Vector3.up * 0.6f, transform.rotation);
                SkillManager.Instance.SendSkillShoot(UserID, SkillItemRID,
                     pos, Vector3.forward, SkillID, ShootType.Explosion_Sphere, WeaponIndex);
                yield return new WaitForSeconds(0.1f);
                // Sent 0.1 seconds after the shot; it uses the player's rotation rather than the
                // item's.
                GameNetwork.RPC("RPC_SkillExtension", GSRPCMode.All, 
                    UserID, pos, RefTrans.rotation, m_EffectName, WeaponIndex,SkillID,RawData.技能群組, SkillItemRID);
            }
        }

        #endregion Private Methods

    }
}
