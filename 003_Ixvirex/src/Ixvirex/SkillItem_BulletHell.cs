/*
 * Runs a barrage skill item. On SetData it flashes the fire particles at the owner's shoot point,
 * shortens LifeTime and launches RawData.目標上限 small missiles from the owner's body. Each missile
 * is driven by its own SingleMissileSetup coroutine: the missile flies to a hover point taken from
 * mMissileStayPos, waits a staggered delay, then is given a target point from mExplosionPos and
 * released. The skill item ID kept in mRandomIndex offsets both tables, so items with different
 * IDs start at different slots. When a missile despawns, OnSmallMissileExplosion plays the hit
 * sound and effect, and for an item that has a controller it also sends an explosion shot at that
 * spot.
 */
using UnityEngine;
using System.Collections;

namespace Ixvirex
{
    public class SkillItem_BulletHell : SkillItemBase
    {
        [SerializeField]
        ParticleSystem[] m_FireParticles;
        [SerializeField]
        string m_ExplosionEffectName = string.Empty;
        [SerializeField]
        string m_SmallMissileName = string.Empty;

        CharacterOperator mUsePlayer;
        int mRandomIndex;

        /// <summary>
        /// Hover offsets in the frame of the owner's body point; 18 entries, and the index wraps
        /// around.
        /// </summary>
        Vector3[] mMissileStayPos = new[]
        {
                new Vector3(0f, 0.5f, 0.2f),
                new Vector3(-0.25f, 0.45f, 0.2f),
                new Vector3(0.25f, 0.45f, 0.2f),
                new Vector3(-0.35f, 0.35f, 0.2f),
                new Vector3(0.35f, 0.35f, 0.2f),
                new Vector3(0f, 0f, 0.2f),
                new Vector3(-0.25f, 0f, 0.2f),
                new Vector3(0.25f, 0.25f, 0.2f),
                new Vector3(-0.35f, 0.25f, 0.2f),
                new Vector3(0.35f, 0.35f, 0.2f),
                new Vector3(-0.45f, 0.25f, 0.2f),
                new Vector3(0.45f, 0.25f, 0.2f),
                new Vector3(-0.55f, 0.15f, 0.3f),
                new Vector3(0.55f, 0.15f, 0.3f),
                new Vector3(-0.45f, 0.35f, 0.2f),
                new Vector3(0.45f, 0.45f, 0.2f),
                new Vector3(-0.55f, 0.45f, 0.3f),
                new Vector3(0.55f, 0.5f, 0.3f),
        };

        /// <summary>
        /// Target offsets in the item's own frame; 10 entries, indexed with the same wrap.
        /// </summary>
        Vector3[] mExplosionPos = new[] {
                new Vector3(0f, 0f, 0.2f),
                new Vector3(-1f, 0f, 0.2f),
                new Vector3(1f, 0f, 0.2f),
                new Vector3(-1.5f, 0f, 0.2f),
                new Vector3(1.5f, 0f, 0.2f),
                new Vector3(0.2f, 0f, 0f),
                new Vector3(0.2f, 0f, 1f),
                new Vector3(0.2f, 0f, -1f),
                new Vector3(0.2f, 0f, 1.5f),
                new Vector3(0.2f, 0f, -1.5f),
        };

        public override void SetData(int _userID, int _skItemID, string _skillID, float _lifeTime, Skillbase _linkSkill, int _weaponIndex, bool _isServerObject)
        {
            base.SetData(_userID, _skItemID, _skillID, _lifeTime, _linkSkill, _weaponIndex, _isServerObject);

            // The item ID is used only as a table offset, and its sign is dropped wherever it is
            // read.
            mRandomIndex = _skItemID;
            mUsePlayer = CharacterStatus.Instance.GetPlayerOperator(UserID);

            //開火效果
            for (int i = 0; i < m_FireParticles.Length; i++)
            {
                var particle = m_FireParticles[i];
                // Each particle is placed on the same current shoot point, faces along it, and
                // emits one particle.
                var point = CharacterStatus.Instance.GetWeaponOperator(UserID).GetUsingShootPoint();
                particle.transform.position = point.position;
                particle.transform.rotation = Quaternion.LookRotation(point.forward);
                particle.Emit(1);
            }

            // LifeTime drops by 0.01 × RawData.效果時間, e.g. by 0.5 for a value of 50.
            LifeTime -= 0.01f * RawData.效果時間;

            SetEntityBullets();
        }

        protected override void Awake()
        {
            base.Awake();
            SpawnManager spawnManager = SpawnManager.Instance;
            // Fills the pool with 8 small missiles and 8 explosion effects ahead of use. These
            // coroutines run on GameLogic, not on this item.
            GameLogic.Instance.StartCoroutine(spawnManager.PreSpawnUnit_co("effect/skill_effect", m_SmallMissileName, 8, 1));
            GameLogic.Instance.StartCoroutine(spawnManager.PreSpawnUnit_co("effect/hit_effect", m_ExplosionEffectName, 8, 1));
        }

        void SetEntityBullets()
        {
            // With no owner or no body point, no missiles are launched, although LifeTime has
            // already been shortened.
            if (mUsePlayer == null)
                return;
            if (mUsePlayer.RoleBodyPt == null)
                return;

            var holdPt = mUsePlayer.RoleBodyPt;

            var bornPos = holdPt.position;
            var stayPos = Vector3.zero;

            for (int i = 0; i < this.RawData.目標上限; i++)
            {
                // Slots wrap modulo 18: with item ID 20, missile 0 uses slot 2 and missile 16 uses
                // slot 0.
                int index = (Mathf.Abs(mRandomIndex) + i) % mMissileStayPos.Length;
                stayPos = holdPt.position + holdPt.rotation * mMissileStayPos[index];

                // Missile i waits i × RawData.作用間隔 × 0.001 s after it arrives, e.g. 0.6 s for i =
                // 3 at a value of 200.
                float delayFireTime = i * this.RawData.作用間隔 * 0.001f;

                var missile = SingleMissileSetup(i, bornPos, stayPos, holdPt.rotation, delayFireTime);
                // Runs on SkillManager, so each missile's coroutine keeps going whatever happens
                // to this item's GameObject.
                MonoSingletonBase<SkillManager>.Instance.StartCoroutine(missile);
            }
        }

        IEnumerator SingleMissileSetup(int _index, Vector3 _bornPos, Vector3 _stayPos, Quaternion _rot, float _delayFireTime)
        {
            var unit = SpawnManager.Instance.SpawnUnit("effect/skill_effect", m_SmallMissileName, _bornPos, _rot) as MoveTowardUnit;
            // The layer follows the owner's side, so a teammate's missiles go on the player bullet
            // layer.
            unit.gameObject.layer = MonoSingletonBase<CharacterStatus>.Instance.IsTeammate(UserID) ? LayerManager.PlayerBulletLayerValue : LayerManager.EnemyBulletLayerValue;

            // The despawn callback is where the explosion effect and the explosion shot are
            // produced.
            unit.SetDespawnCallBack(OnSmallMissileExplosion);

            while (Vector3.Distance(unit.transform.position, _stayPos) > 0.1f)
            {
                // Moves the missile 2 units per second until it is within 0.1 of its hover point.
                // The staggered delay starts only after it arrives.
                unit.transform.position = Vector3.MoveTowards(unit.transform.position, _stayPos, Time.deltaTime * 2f);
                yield return null;
            }

            //飛行等待
            yield return new WaitForSeconds(_delayFireTime);

            float dis = Vector3.Distance(_stayPos, this.transform.position);
            // Hover points nearer the item get a faster turn rate: 偵測半徑 6, distance 2 and 轉速 90
            // give 270.
            float rotSpeed = this.RawData.偵測半徑 / dis * this.RawData.轉速;

            // Uses the same wrap as the hover slots but modulo 10: item ID 20 with missile 3 uses
            // slot 3.
            int index = (Mathf.Abs(mRandomIndex) + _index) % mExplosionPos.Length;
            Vector3 pos = this.transform.position + this.transform.rotation * mExplosionPos[index];

            unit.SetTargetTrans(pos, rotSpeed, this.RawData.移動速度, 0.5f, 1f, true);

            Quaternion rot;
            if (dis < 3f) //特殊表現方式，距離小於3直接反向
                rot = Quaternion.LookRotation(this.transform.position - _stayPos);
            else
                rot = Quaternion.LookRotation(_stayPos - _bornPos);

            // The heading is set after SetTargetTrans, so the missile leaves facing the chosen
            // direction.
            unit.transform.rotation = rot;

            unit.SetDetectLayer();
            yield break;
        }

        void OnSmallMissileExplosion(Vector3 _pos)
        {
            AudioMixerManager.Instance.PlaySound(_pos, null, RawData.擊中音效, "sound/skill_sound");
            SpawnManager.Instance.SpawnUnit("effect/hit_effect", m_ExplosionEffectName, _pos, Quaternion.identity);

            // Sound and effect play on every copy; the explosion shot is sent only when the item
            // has a controller.
            if (mController != SkillItemBase.emControlMaster.None)
            {
                MonoSingletonBase<SkillManager>.Instance.SendSkillShoot(UserID, SkillItemRID, _pos, Vector3.forward, SkillID, ShootType.Explosion_Sphere, this.WeaponIndex);
            }
        }
    }
}
