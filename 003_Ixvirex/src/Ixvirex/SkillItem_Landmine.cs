/*
 * A stationary mine with a trigger sphere of radius 偵測半徑 and a frozen, gravity-free Rigidbody, so
 * trigger events fire without the mine moving. The first collider on the opposing side's layer
 * arms it a single time, plays the Fire trigger, and schedules DelayDespawn one second later. Only
 * in single mode does it deal damage directly and drop onto the ground below it when spawned.
 */
using UnityEngine;
namespace Ixvirex
{
	/// <summary>
	/// 地雷
	/// </summary>
	public class SkillItem_Landmine : SkillItemBase
	{
		protected bool mIsActive;
		protected Animator mAnimator;
		protected SphereCollider mCollider;
		protected Rigidbody mRigidBody;

		public override void SetData(int _userID, int _skItemID, string _skillID, float _lifeTime,
			Skillbase _linkSkill, int _weaponIndex, bool _isServerObject)
		{
			base.SetData(_userID, _skItemID, _skillID, _lifeTime, _linkSkill, _weaponIndex, _isServerObject);
			InitPhysicsComponent();
			mIsActive = false;
			mAnimator = gameObject.GetComponent<Animator>();
			if (!GameLogic.IsSingleMode) return;
			RaycastHit _hit;
			// Searches up to 10 units down for an obstacle and rests the mine 0.3 units above the
			// hit point. For example, ground at y 2 places the mine at y 2.3.
			if (Physics.Raycast(transform.position, Vector3.down, out _hit, 10f, LayerManager.ObstacleLayer))
			{
				var aNew = new Vector3(transform.position.x, _hit.point.y + 0.3f, transform.position.z);
				SetPosition(aNew);
			}
		}

		protected void InitPhysicsComponent()
		{
			mCollider = gameObject.GetComponent<SphereCollider>();
			if (mCollider == null) mCollider = gameObject.AddComponent<SphereCollider>();
			mRigidBody = gameObject.GetComponent<Rigidbody>();
			if (mRigidBody == null) mRigidBody = gameObject.AddComponent<Rigidbody>();
			mCollider.isTrigger = true;
			mCollider.radius = RawData.偵測半徑;
			mRigidBody.useGravity = false;
			mRigidBody.constraints = RigidbodyConstraints.FreezeAll;
		}

		protected virtual void OnTriggerEnter(Collider _hitCol)
		{
			if (mIsActive) return;
			int _checkLayer = 0;
			// A mine owned by a teammate reacts to the enemy layer; any other mine reacts to the
			// player layer. The check compares a single layer value, not a mask.
			if (MonoSingletonBase<CharacterStatus>.Instance.IsTeammate(UserID))
			{
				_checkLayer = LayerManager.EnemyLayerValue;
			}
			else
			{
				_checkLayer = LayerManager.PlayerLayerValue;
			}
			if (_hitCol.gameObject.layer == _checkLayer)
			{
				mIsActive = true;
				if (mController != emControlMaster.None)
				{
					var myPt = transform.position;
					var hitPt = _hitCol.ClosestPointOnBounds(myPt);
					//單機模式直接傷害
					if (GameLogic.IsSingleMode)
					{
						MonoSingletonBase<SkillManager>.Instance.SkillShoot(UserID, SkillItemRID, SkillID, myPt,
							hitPt - myPt, ShootType.Ray, WeaponIndex);
					}
				}
				PlayAnim("Fire");
				// DelayDespawn is invoked by its name as a string, so renaming that method would
				// silently stop the despawn.
				Invoke("DelayDespawn", 1f);
			}
		}

		protected void PlayAnim(string _param)
		{
			if (mAnimator != null && mAnimator.ContainsParam(_param, AnimatorControllerParameterType.Trigger))
				mAnimator.SetTrigger(_param);
		}
	}
}
