/*
 * Drives a skill item that homes onto a selected victim and ends itself once that victim no longer
 * carries the expected buff. SetData reads the buff name from RawData.選定敵人buff and clears the
 * victim and the life-time check. Each Update then moves the item toward a point above the first
 * target's head. Despawn always spawns the end effect at the item's last position.
 */
namespace Ixvirex
{
    using UnityEngine;

    public class SkillItem_Detention : SkillItemBase
    {

        #region Public Fields
        private int mVictim;
        [SerializeField]
        private string m_EndEffect = string.Empty;
        #endregion Public Fields

        private string mCheckBuff = string.Empty;

        #region Public Methods

        public override void SetData(int _userID, int _skItemID, string _skillID, float _lifeTime, Skillbase _linkSkill, int _weaponIndex, bool _isServerObject)
        {
            base.SetData(_userID, _skItemID, _skillID, _lifeTime, _linkSkill, _weaponIndex, _isServerObject);
            mCheckBuff = RawData.選定敵人buff;
            mVictim = 0;
            // Turns off the base life-time check, so the despawns in UpdateCheckTarget are what
            // end this item.
            mCheckLifeTime = false;
        }

        protected override void Update()
        {
            base.Update();
            UpdateCheckTarget();
        }

        public override void Despawn()
        {
            SpawnManager.Instance.SpawnUnit("effect/hit_effect", m_EndEffect, transform.position, transform.rotation);
            base.Despawn();
        }

        #endregion Public Methods

        #region Private Methods
        private void UpdateCheckTarget()
        {
            // Nothing happens until a target is assigned; with no target, the item simply stays
            // where it is.
            if (TargetRID != null && TargetRID.Length > 0)
            {
                mVictim = TargetRID[0];
                var oper = CharacterStatus.Instance.GetPlayerOperator(mVictim);
                if (oper != null)
                {
                    Vector3 pos = transform.position;
                    // Aims one unit above the victim's head point.
                    Vector3 headPos = oper.RoleHeadPt.position + Vector3.up;
                    float dis = Vector3.Distance(pos, headPos);
                    // Moves 5% of the remaining distance per frame while far away, and 50% once
                    // within 1 unit. For example, at 10 units it moves 0.5 this frame; at 0.8
                    // units it moves 0.4.
                    float per = (dis <= 1f) ? 0.5f : 0.05f;
                    Vector3 dPos = Vector3.Lerp(pos, headPos, per);
                    transform.position = dPos;
                    // Arrival alone does not end the item. It despawns only when close enough and
                    // the victim lacks the buff this user applied, checked under mCheckBuff.
                    if (dis <= 1f && !BuffManager.Instance.HasBuff(mVictim, UserID, mCheckBuff))
                    {
                        Despawn();
                    }
                }
                else
                {
                    // A victim with no operator, for example one who has left, ends the item at
                    // once.
                    Despawn();
                }
            }
        }
        #endregion Private Methods
    }
}
