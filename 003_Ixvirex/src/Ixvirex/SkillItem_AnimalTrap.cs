/*
 * A landmine variant that stays inert until ActiveTrap runs after the table delay. ActiveTrap then
 * enables the collider and shows a blue field for the local player's teammates or a red one
 * otherwise. The field root is scaled by 偵測半徑, and the object sits on the owner's skill bullet
 * layer. Update does not call base.Update and instead uses its own timeout check, which, unlike
 * the base one, also applies to server objects. It despawns at once when the owner is missing or
 * dead. Death by HP plays FadeOut, hides both fields and despawns after 1 s.
 */
using UnityEngine;

namespace Ixvirex
{
    /// <summary>
    /// 追蹤獵物
    /// </summary>
    public class SkillItem_AnimalTrap : SkillItem_Landmine
    {
        [SerializeField] private Transform m_FieldRootTrans;
        [SerializeField] private GameObject m_BlueField;
        [SerializeField] private GameObject m_RedField;

        public override void SetData(int _userID, int _skItemID, string _skillID, float _lifeTime, Skillbase _linkSkill, int _weaponIndex, bool _isServerObject)
        {
            base.SetData(_userID, _skItemID, _skillID, _lifeTime, _linkSkill, _weaponIndex, _isServerObject);
            gameObject.layer = AttackManager.Instance.GetEntityBulletLayer(UserID, SkillID, DamageSource.Skill);
            float scale = RawData.偵測半徑;
            m_FieldRootTrans.localScale = new Vector3(scale, scale, scale);
            mCollider.enabled = false;
            m_BlueField.SetActive(false);
            m_RedField.SetActive(false);
            // The base SetData has already cancelled earlier invokes, so only this activation is
            // pending.
            Invoke("ActiveTrap", mAttackDelay);
            // Set after base.SetData so it overrides whatever the landmine base chose.
            mDespawnDelayTime = 1f;
        }

        public override void DelayDespawn()
        {
            PlayAnim("FadeOut");
            m_BlueField.SetActive(false);
            m_RedField.SetActive(false);
            base.DelayDespawn();
        }

        protected override void Update()
        {
            UpdateLifeTime();

            if (!CharacterStatus.Instance.Table.ContainsKey(UserID))
            {
                // Despawns straight away, skipping the HP path and the fade-out.
                Despawn();
                return;
            }

            if (!CharacterStatus.Instance.Table[UserID].IsAlive)
            {
                Despawn();
                return;
            }
        }

        private void UpdateLifeTime()
        {
            LifeTime += Time.deltaTime;
            if (!mCheckLifeTime)
            {
                return;
            }

            if (HP <= 0f)
            {
                return;
            }

            if (RawData.效果時間 <= 0)
            {
                return;
            }

            if (LifeTime > RawData.效果時間 * 0.001f)
            {
                SetHP(0f);
            }
        }

        private void ActiveTrap()
        {
            mCollider.enabled = true;
            if (CharacterStatus.IsExists && CharacterStatus.Instance.IsTeammate(UserID))
            {
                m_BlueField.SetActive(true);
                m_RedField.SetActive(false);
            }
            else
            {
                m_BlueField.SetActive(false);
                m_RedField.SetActive(true);
            }
        }
    }
}
