/*
 * Places a targeting mark that only the caster sees and turns it into a one-shot rain attack.
 * SetData shows the mark circle only for the local player and resets the once-only flag. On the
 * first Update, a controlled instance runs OnHoldAttack. That broadcasts the rain effect at the
 * circle's position, hides the circle and asks all peers to kill this item. Despawn shrinks the
 * circle to zero scale.
 */
namespace Ixvirex
{
    using UnityEngine;

    public class SkillItem_HatredBlood : SkillItemBase
    {

        #region Public Fields
        [SerializeField]
        private Transform m_MarkCircle;
        #endregion Public Fields

        /// <summary>
        /// Ensures the attack fires on the first Update only; SetData clears it for each reuse.
        /// </summary>
        private bool mIsEffectShow = false;

        #region Private Fields
        [SerializeField]
        private string m_RainEffectName = string.Empty;
        #endregion Private Fields

        #region Public Methods
        public override void SetData(int _userID, int _skItemID, string _skillID, float _lifeTime, Skillbase _linkSkill, int _weaponIndex, bool _isServerObject)
        {
            base.SetData(_userID, _skItemID, _skillID, _lifeTime, _linkSkill, _weaponIndex, _isServerObject);
            if (m_MarkCircle != null)
            {
                m_MarkCircle.gameObject.SetActive(mController == emControlMaster.MePlayer);
            }
            // Turns off the base life-time check; the kill RPC in OnAttack is what ends this item.
            mCheckLifeTime = false;
            mIsEffectShow = false;
        }

        public override void Despawn()
        {
            base.Despawn();
            if (m_MarkCircle != null)
            {
                m_MarkCircle.localScale = Vector3.zero;
            }
        }

        protected override void Update()
        {
            base.Update();

            if (!mIsEffectShow)
            {

                // The flag is set even when the item is uncontrolled, so no later frame retries.
                if (mController != emControlMaster.None)
                {
                    OnHoldAttack();
                }
                mIsEffectShow = true;
            }
        }
        #endregion Public Methods

        #region Protected Methods
        protected void OnHoldAttack()
        {

            if (mController == emControlMaster.MePlayer)
            {
                // OnAttack dereferences the circle, so a missing circle aborts here.
                if (m_MarkCircle == null) return;
                Vector3 attackPos = m_MarkCircle.transform.position;

                OnAttack(attackPos);
            }
        }

        public void OnAttack(Vector3 _pos)
        {
            GameNetwork.RPC("RPC_SkillExtension", GSRPCMode.All, UserID, _pos, Quaternion.identity,
                m_RainEffectName, WeaponIndex, SkillID, RawData.技能群組, SkillItemRID);
            m_MarkCircle.gameObject.SetActive(false);
            // Ends the item on every peer, not just locally.
            GameNetwork.RPC("RPC_KillSkillItem", GSRPCMode.All, SkillItemRID);
        }
        #endregion Protected Methods
    }
}
