/*
 * A damage aura that follows its user's body point each frame. It hits each collider once as that
 * collider enters or leaves its trigger sphere of radius 影響半徑. Only a controlling instance with HP
 * above zero sends shots. mColliders records the colliders already hit and is cleared in SetData,
 * so a reused item starts fresh. DelayDespawn plays a FadeOut trigger when the animator has one.
 */
using System.Collections.Generic;
using UnityEngine;
namespace Ixvirex
{
	/// <summary>
	/// 觸發型傷害
	/// </summary>
	public class SkillItem_TriggerDamage : SkillItemBase
	{
		protected SphereCollider mTriggerCollider;
		protected Rigidbody mRigid;
		protected Animator mAni;
		protected List<Collider> mColliders = new List<Collider>();

		public override void SetData(int _userID, int _skItemID, string _skillID, float _lifeTime,
			Skillbase _linkSkill, int _weaponIndex, bool _isServerObject)
		{
			base.SetData(_userID, _skItemID, _skillID, _lifeTime, _linkSkill, _weaponIndex, _isServerObject);

			if (MonoSingletonBase<CharacterStatus>.Instance.IsTeammate(UserID))
				gameObject.layer = LayerManager.PlayerBulletLayerValue;
			else
				gameObject.layer = LayerManager.EnemyBulletLayerValue;
			if (mTriggerCollider == null)
				mTriggerCollider = gameObject.AddComponent<SphereCollider>();
			mTriggerCollider.isTrigger = true;
			mTriggerCollider.radius = RawData.影響半徑;
			if (mRigid == null) mRigid = gameObject.GetComponent<Rigidbody>();
			mRigid.useGravity = false;
			mRigid.constraints = RigidbodyConstraints.FreezeAll;
			if (mAni == null) mAni = gameObject.GetComponent<Animator>();
			mDespawnDelayTime = 0.5f;
			mColliders.Clear();
		}

		protected override void Update()
		{
			base.Update();
			if (MonoSingletonBase<CharacterStatus>.Instance == null) return;
			var oper = MonoSingletonBase<CharacterStatus>.Instance.GetPlayerOperator(UserID);
			if (oper == null || oper.RoleBodyPt == null) return;
			transform.position = oper.RoleBodyPt.position;
		}

		public override void DelayDespawn()
		{
			if (mAni != null && mAni.ContainsParam("FadeOut", AnimatorControllerParameterType.Trigger))
				mAni.SetTrigger("FadeOut");
			base.DelayDespawn();
		}

		private void OnTriggerEnter(Collider _col)
		{
			TriggerDamage(_col);
		}

		private void OnTriggerExit(Collider _col)
		{
			// Exit runs the same check as entry, and mColliders stops a collider that was hit on
			// entry from being hit again when it leaves.
			TriggerDamage(_col);
		}

		protected virtual void TriggerDamage(Collider _col)
		{
			if (mController == emControlMaster.None)
				return;
			if (HP <= 0f) return;
			// Removes the Default layer bit from the hit mask, so objects on Default never take
			// damage from the aura.
			var checkLayer = MonoSingletonBase<AttackManager>.Instance.GetBulletHitLayer(UserID, false) &
			                 ~(int) LayerManager.DefaultLayer; //實彈判定清空Default
			if ((checkLayer & 1 << _col.gameObject.layer) != 0)
			{
				if (mColliders.Contains(_col)) return;
				var srcPt = transform.position;
				// The shot direction points from the aura's centre to the nearest point on the
				// collider's bounds.
				var curPt = _col.ClosestPointOnBounds(srcPt);
				MonoSingletonBase<SkillManager>.Instance.SendSkillShoot(UserID, SkillItemRID, srcPt, curPt - srcPt,
					SkillID, ShootType.Ray, WeaponIndex);
				mColliders.Add(_col);
			}
		}
	}
}
