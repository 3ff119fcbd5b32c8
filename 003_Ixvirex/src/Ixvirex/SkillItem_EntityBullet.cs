/*
 * A fired projectile whose motion comes from an EntityMoveBehaviour rather than from its own code.
 * SetData sets the collision layer and the hit mask from AttackManager, launches the mover along
 * the item's forward direction at 移動速度, and hooks the mover's collider callback. The item dies
 * when its HP is set to 0, either on hitting a masked layer or after travelling 影響長度. Despawn then
 * plays the hit sound, sends an explosion shot, may shake the camera, and recycles the mover.
 */
using UnityEngine;

namespace Ixvirex
{
	public class SkillItem_EntityBullet : SkillItemBase
	{
		protected Physical.EntityMoveBehaviour mGrenadeBullet;
		protected int mHitLayer;
		protected bool mIsUseGravity;

		public override void SetData(int _userID, int _skItemID, string _skillID, float _lifeTime,
			Skillbase _linkSkill, int _weaponIndex, bool _isServerObject)
		{
			base.SetData(_userID, _skItemID, _skillID, _lifeTime, _linkSkill, _weaponIndex, _isServerObject);
			//設定碰撞層
			gameObject.layer = MonoSingletonBase<AttackManager>.Instance.GetEntityBulletLayer(UserID, SkillID,
				DamageSource.Skill);
			//設定判定層
			mHitLayer = MonoSingletonBase<AttackManager>.Instance.GetSkillHitLayer(UserID, SkillID);
			//加入實體移動元件
			if (mGrenadeBullet == null)
			{
				mGrenadeBullet = gameObject.GetComponent<Physical.EntityMoveBehaviour>() ??
				                 gameObject.AddComponent<Physical.EntityMoveBehaviour>();
			}
			mGrenadeBullet.SetParam(RawData.移動速度 * (transform.rotation * Vector3.forward),
				mIsUseGravity ? 9.8f : 0f);
			if (!float.IsNaN(RawData.實彈半徑))
				mGrenadeBullet.SetSphereRadius(RawData.實彈半徑);
			mGrenadeBullet.ColliderEnterCallback = OnTriggerEnterCallback;
			mGrenadeBullet.Play();

			// Disables the base lifetime check so that CheckMoveDistance decides when the item is
			// removed.
			mCheckLifeTime = false;
		}

		protected override void Update()
		{
			base.Update();
			CheckMoveDistance();
		}

		protected virtual void CheckMoveDistance()
		{
			if (mCheckLifeTime) return;

			// Converts range to time. With 影響長度 30 and 移動速度 15, the bullet dies once LifeTime
			// exceeds 2 seconds.
			if (LifeTime > RawData.影響長度 / RawData.移動速度)
				SetHP(0f);
		}

		protected virtual void OnTriggerEnterCallback(Collider _col)
		{
			// Tests the collider's layer bit in the mask. For example, layer 9 checks the value
			// 512.
			if ((mHitLayer & 1 << _col.gameObject.layer) != 0)
			{
				mGrenadeBullet.Recycle();
				SetHP(0f);
			}
		}

		public override void Despawn()
		{
			AudioMixerManager.Instance.PlaySound(transform.position, null, RawData.擊中音效,"sound/skill_sound","sound", true,
				false);
			SendAttack();
			ShakeCamera();
			mGrenadeBullet.Recycle();
			base.Despawn();
		}

		protected virtual void SendAttack()
		{
			if (mController != emControlMaster.None)
				MonoSingletonBase<SkillManager>.Instance.SendSkillShoot(UserID, SkillItemRID, transform.position,
					transform.forward, SkillID, ShootType.Explosion_Sphere, WeaponIndex);
		}

		private void ShakeCamera()
		{
			switch ((SkillType) RawData.技能群組)
			{
				case SkillType.ForceGrenade:
				{
					if (GameLogic.IsMaintainByMine(UserID))
						MonoSingletonBase<CameraControlManager>.Instance.ShakeCamera(0.4f, 0.05f, 1.2f, 1.2f);
				}
					break;
			}
		}
	}
}
