/*
 * An item that marks an area with a team-colored alarm, then, after the table delay, delivers one
 * vertical capsule explosion and shows a drain effect from each victim to the owner. SetData emits
 * each fire particle once at the owner's shoot point and raises the item 0.5. It starts LifeTime
 * negative by the delay, so the hit happens in the first Update where the base lifetime counter
 * has pushed LifeTime past zero. It subscribes to the drain event, and Despawn unsubscribes it.
 */
using UnityEngine;

namespace Ixvirex
{
    /// <summary>
    /// 汲血之咒
    /// </summary>
    public class SkillItem_BloodDrain : SkillItemBase
    {
        [SerializeField] private ParticleSystem[] m_FireParticles;         
        private bool mIsEffectShow;
        [SerializeField] private string m_AreaEffect = string.Empty;
        [SerializeField] private string m_BloodDrainEffect = string.Empty;

        public override void SetData(int _userID, int _skItemID, string _skillID, float _lifeTime, Skillbase _linkSkill, int _weaponIndex, bool _isServerObject)
        {
            base.SetData(_userID, _skItemID, _skillID, _lifeTime, _linkSkill, _weaponIndex, _isServerObject);
            AttackManager.Event_SomebodyDrainBlood += OnSomeoneDrainBlood;

            for (int i = 0; i < m_FireParticles.Length; i++)
            {
                ParticleSystem effect = m_FireParticles[i];
                Transform tran = CharacterStatus.Instance.GetWeaponOperator(UserID).GetUsingShootPoint();
                effect.transform.position = tran.position;
                effect.transform.rotation = Quaternion.LookRotation(tran.forward);
                effect.Emit(1);
            }
           
            mIsEffectShow = false;

            // With _lifeTime 0 and a 延遲n秒出招 of 800, LifeTime starts at -0.8, so the hit lands
            // about 0.8 s later.
            LifeTime = _lifeTime - RawData.延遲n秒出招 * 0.001f;

            //招中即出
            AreaAlarmUnit areaAlarm = SpawnManager.Instance.SpawnUnit("effect/other_effect", "EF_Hurt_Alert01", transform.position, Quaternion.identity) as AreaAlarmUnit;
            // The alarm's diameter is 影響半徑 times 2 and it lasts as long as the attack delay.
            areaAlarm.SetParam(RawData.影響半徑 * 2f, mAttackDelay, CharacterStatus.Instance.IsTeammate(UserID) ? AreaAlarmUnit.emColorType.Allay : AreaAlarmUnit.emColorType.Enemy);
            transform.position += Vector3.up * 0.5f;
        }

        protected override void Update()
        {
            base.Update();

            //延遲攻擊
            if (!mIsEffectShow && LifeTime > 0f)
            {
                // The area effect plays on every client, but only a controlling client sends the
                // shot.
                SpawnManager.Instance.SpawnUnit("effect/hit_effect", m_AreaEffect, transform.position, transform.rotation);

                if (mController != emControlMaster.None)
                {
                    float lastUp = 0f;
                    RaycastHit hit;
                    // An obstacle overhead within the radius moves the shot origin down by the
                    // part of the radius it cuts off, plus 0.05. With radius 3 and a ceiling 1
                    // above, the origin drops 2.05.
                    if (Physics.Raycast(transform.position, Vector3.up, out hit, RawData.影響半徑, LayerManager.ObstacleLayer))
                    {
                        lastUp = RawData.影響半徑 - hit.distance + 0.05f;
                    }

                    SkillManager.Instance.SendSkillShoot(UserID, SkillItemRID, transform.position + Vector3.down * lastUp, Vector3.down, SkillID, ShootType.Explosion_Capsule_Vertical, WeaponIndex);
                }

                // Ensures the hit is sent only once per use.
                mIsEffectShow = true;
            }
        }

        public override void Despawn()
        {
            base.Despawn();
            AttackManager.Event_SomebodyDrainBlood -= OnSomeoneDrainBlood;
        }

        private void OnSomeoneDrainBlood(int _shooter, int _victim, string _tableID)
        {
            // Only drains from this skill row that were caused by this item's owner produce an
            // effect.
            if (_tableID != RawData.Id)
            { 
                return; 
            }

            if (_shooter != UserID)
            { 
                return; 
            }

            CharacterStatus.PlayerStatus targetStatus = CharacterStatus.Instance.Table[_shooter];

            GameObject vicObj = CharacterStatus.Instance.GetPlayerObj(_victim);
            // Uses the item's own position when the victim's object is not found.
            Vector3 pos = vicObj == null ? transform.position : vicObj.transform.position;

            MoveTowardUnit effect = SpawnManager.Instance.SpawnUnit("effect/skill_effect", m_BloodDrainEffect, pos, Quaternion.LookRotation(Vector3.up)) as MoveTowardUnit;
            if (effect != null)
            {
                // Sends the effect from the victim toward the owner's body.
                effect.SetTargetTrans(targetStatus.TargetBody(), 350f, 5f, 0.5f, 1f, false);
            }
        }
    }
}
