/*
 * Base class for a skill item that shows a copy of its user's character model and can be locked
 * onto as a target. InitModel clones the user's CharacterOperator object as a child of this item,
 * and reuses the clone when the same user spawns the item again. InitComponents reads the clone's
 * Animator, so it must run after InitModel. It also sizes a capsule collider from RawData and adds
 * or removes a Rigidbody according to mController. Despawn plays m_DieEffect and removes the item
 * from SkillManager's lock list before the base despawn.
 */
using UnityEngine;
namespace Ixvirex
{
	/// <summary>
	/// 仿製角色道具基底
	/// </summary>
	public class SkillItem_CloneBase : SkillItemBase, ILockableTarget
	{
		[SerializeField]
		protected string m_DieEffect = string.Empty;
		protected CharacterStatus.PlayerStatus mMasterPlayer;
		protected Animator mMasterAni;
		protected IWeapon mMasterWeapon;
		protected CharacterOperator mCloneRole;
		protected int mLastUser;
		protected CapsuleCollider mCollier;
		protected Animator mAnimator;
		protected Rigidbody mRigidbody;
		protected float mSkinWidth = 0.08f;

		public override void Despawn()
		{
			OnDespawn();
			base.Despawn();
		}

		protected virtual void OnDespawn()
		{
			SpawnManager.Instance.SpawnUnit("effect/skill_effect", m_DieEffect, transform.position, transform.rotation, null, 30);
			MonoSingletonBase<SkillManager>.Instance.RemoveLockItem(this);
		}

		/// <summary>
		/// When the shot origin equals the hit point, the direction would be zero. In that case a
		/// ray from the clone's body point toward the hit point gives the direction, and the point
		/// half a unit along that ray gives the effect position. The method always returns true.
		/// </summary>
		public override bool BeingHit(Vector3 _firePos, Vector3 _fireDir, Vector3 _hitPos, string _itemID)
		{
			var dir = _firePos - _hitPos;
			var pt = _hitPos;
			if (_firePos == _hitPos)
			{
				var startPos = mCloneRole.RoleBodyPt.position;
				var ray = new Ray(startPos, _hitPos - startPos);
				dir = ray.direction;
				pt = ray.GetPoint(0.5f);
			}
			MonoSingletonBase<AttackManager>.Instance.ShowHitBloodEffect("EF_Hurt_Hit002", pt, dir, _itemID);
			return true;
		}

		protected virtual void InitModel()
		{
			//記錄原角色數值
			mMasterPlayer = MonoSingletonBase<CharacterStatus>.Instance.Table[UserID];
			mMasterAni = mMasterPlayer.CharacterOper.GetComponent<Animator>();
			var pos = transform.position + Vector3.down * (RawData.召喚物1高度 * 0.5f);
			//產生角色模型
			if (UserID != mLastUser)
			{
				if (mCloneRole != null) Destroy(mCloneRole.gameObject);
				var obj = Instantiate(mMasterPlayer.CharacterOper.gameObject, pos, transform.rotation) as GameObject;
				mCloneRole = obj.GetComponent<CharacterOperator>();
				mCloneRole.transform.parent = transform;
				mLastUser = UserID;
			}
			else
			{
				mCloneRole.transform.position = pos;
			}
		}

		protected virtual void InitComponents()
		{
			//初始化角色撞擊區域
			if (mCollier == null) mCollier = gameObject.AddComponent<CapsuleCollider>();
			// mSkinWidth adds a small margin to the height. For example, a 召喚物1高度 of 2 gives a
			// collider height of 2.08.
			mCollier.height = RawData.召喚物1高度 + mSkinWidth;
			mCollier.radius = RawData.召喚物1寬度;
			// Zero friction with the Minimum combine mode means contacts with other colliders
			// produce no friction.
			PhysicMaterial _physicsMaterial = new PhysicMaterial("0");
			_physicsMaterial.dynamicFriction = 0f;
			_physicsMaterial.staticFriction = 0f;
			_physicsMaterial.frictionCombine = PhysicMaterialCombine.Minimum;
			mCollier.material = _physicsMaterial;
			//初始化角色剛體
			if (mController != emControlMaster.None)
			{
				if (mRigidbody == null) mRigidbody = gameObject.AddComponent<Rigidbody>();

				mRigidbody.mass = 0.001f;
				mRigidbody.useGravity = true;
				mRigidbody.constraints = RigidbodyConstraints.FreezeRotation;
			}
			else
			{
				if (mRigidbody != null) Destroy(mRigidbody);
			}
			//記錄出模型Layer值
			mAnimator = mCloneRole.GetComponent<Animator>();
			// Layer 0 keeps its own weight, and every other animator layer is set to full weight.
			for (int i = 1; i < mAnimator.layerCount; i++)
			{
				mAnimator.SetLayerWeight(i, 1f);
			}
		}

		#region ILockableTarget implements

		public LockTargetType GetTargetType()
		{
			return LockTargetType.MimicPlayer;
		}

		public bool IsTargetAlive()
		{
			return HP > 0f;
		}

		public int TargetID()
		{
			return SkillItemRID;
		}

		public GameObject TargetGameObj()
		{
			return gameObject;
		}

		public Transform TargetBody()
		{
			return mCloneRole.RoleBodyPt;
		}

		public Transform TargetHead()
		{
			return mCloneRole.RoleHeadPt;
		}

		public int GetTeam()
		{
			return MonoSingletonBase<CharacterStatus>.Instance.GetPlayerTeam(UserID);
		}

		#endregion
	}
}
