/*
 * An item pinned to the owner's weapon shoot point. For the local owner it fires one ray skill
 * shot from the player fire point toward the aim point on its first Update, then kills itself on
 * all clients. Shot spawns the bullet effect aimed at the first hit result. Death fires the
 * SkillFire trigger and despawns after 0.5 s.
 */
using UnityEngine;

namespace Ixvirex
{
    /// <summary>
    /// BB彈轟
    /// </summary>
    public class SkillItem_BlastHunter : SkillItemBase
    {
        protected Transform mFireTrans;
        protected Animator mAni;
        [SerializeField] protected string m_BulletEffectName = string.Empty;
        private bool IsAttackDone;

        public override void SetData(int _userID, int _skItemID, string _skillID, float _lifeTime, Skillbase _linkSkill, int _weaponIndex, bool _isServerObject)
        {
            base.SetData(_userID, _skItemID, _skillID, _lifeTime, _linkSkill, _weaponIndex, _isServerObject);

            // If the status or weapon lookup fails, the item is killed and never gets a fire
            // point.
            if (CharacterStatus.Instance == null)
            {
                DebugHelper.LogException(new System.Exception("CharacterStatus is NULL!! [SkillItem_HoldAttack.SetData]"));
                SetHP(0f);
                return;
            }

            mDespawnDelayTime = 0.5f;

            // Reset on each use, so a pooled item fires exactly once per SetData.
            IsAttackDone = false;

            WeaponOperator weaponOperator = CharacterStatus.Instance.GetWeaponOperator(UserID);
            if (weaponOperator == null)
            {
                DebugHelper.LogException(new System.Exception("weaponOperator is NULL!! [SkillItem_HoldAttack.SetData]"));
                SetHP(0f);
                return;
            }

            mFireTrans = weaponOperator.GetUsingShootPoint();

            if (mAni == null)
            {
                mAni = gameObject.GetComponent<Animator>();
            }
        }

        protected override void Update()
        {
            base.Update();

            // Follows the shoot point each frame; without one, the item stays where it is.
            if (mFireTrans != null)
            {
                transform.position = mFireTrans.position;
                transform.rotation = mFireTrans.rotation;
            }

            // Only this player's own item fires here: a locally run AI fires it from its tree, and
            // a remote copy is fired by its owner's client.
            if (mController != emControlMaster.MePlayer)
            {
                return;
            }

            OnHoldAttack();
        }

        public override void DelayDespawn()
        {
            if (mAni != null)
            {
                mAni.SetTrigger("SkillFire");
            }

            base.DelayDespawn();
        }

        public override void Shot(SkillShotDetail _shotDetail, Ray _shotRay, csRayHitResult[] _results)
        {
            RayBulletUnit effObj = SpawnManager.Instance.SpawnUnit("effect/gun_effect", m_BulletEffectName, _shotDetail.Pos, Quaternion.LookRotation(_shotDetail.Dir)) as RayBulletUnit;
            // Only the first result is used, so at least one hit result is expected.
            effObj.SetDestination(_results[0].HitInfo);
        }

        protected void OnHoldAttack()
        {
            if (IsAttackDone)
            {
                return;
            }

            // The direction is the raw difference between aim point and fire point, not
            // normalized.
            OnAttack(AttackManager.Instance.PlayerFirePoint, AttackManager.Instance.AimHitPoint);
            IsAttackDone = true;
        }

        public void OnAttack(Vector3 _pos, Vector3 _aimPt)
        {
            SkillManager.Instance.SendSkillShoot(UserID, SkillItemRID, _pos, _aimPt - _pos, SkillID, ShootType.Ray, WeaponIndex);
            GameNetwork.RPC("RPC_KillSkillItem", GSRPCMode.All, SkillItemRID);
        }
    }
}
