/*
 * A skill item that stays at the user's active shoot point while the fire button is held. It fires
 * one ray shot when AttackManager raises Event_HoldAttack. SetData subscribes to that event only
 * if the button is still pressed; otherwise it asks every client to kill the item at once. The
 * static HoldingSkill records the held skill type and is reset to None on kill or despawn. A buff
 * change that gives the user ProhibitSkill also kills the item.
 */
using UnityEngine;
using UnityEngine.Rendering;
namespace Ixvirex
{
	/// <summary>
	/// Hold attack to release skill
	/// </summary>
	public class SkillItem_HoldAttack : SkillItemBase
	{
		[SerializeField]
		protected string m_BulletEffectName = string.Empty;
		protected Transform mFireTrans;
		protected Animator mAni;

		public static SkillType HoldingSkill { get; private set; }

		public override void SetData(int _userID, int _skItemID, string _skillID, float _lifeTime,
			Skillbase _linkSkill, int _weaponIndex, bool _isServerObject)
		{
			base.SetData(_userID, _skItemID, _skillID, _lifeTime, _linkSkill, _weaponIndex, _isServerObject);
			// If CharacterStatus or the weapon operator is missing, the error is logged and HP is
			// set to 0, so the item dies instead of running without a fire point.
			if (MonoSingletonBase<CharacterStatus>.Instance == null)
			{
				DebugHelper.LogException(new System.Exception("CharacterStatus is NULL!! [SkillItem_HoldAttack.SetData]"));
				SetHP(0);
				return;
			}
			mDespawnDelayTime = 0.5f;
			WeaponOperator _weaponOperator = MonoSingletonBase<CharacterStatus>.Instance.GetWeaponOperator(UserID);
			if (_weaponOperator == null)
			{
				DebugHelper.LogException(
					new System.Exception("weaponOperator is NULL!! [SkillItem_HoldAttack.SetData]"));
				SetHP(0);
				return;
			}
			mFireTrans = _weaponOperator.GetUsingShootPoint();
			if (mAni == null) mAni = gameObject.GetComponent<Animator>();
			if (LinkRoleSkill != null)
			{
				//加入事件
				if (MonoSingletonBase<AttackManager>.Instance.IsPressFireButton)
				{
					AttackManager.Event_HoldAttack += OnHoldAttack;
					HoldingSkill = LinkRoleSkill.SData.SType;
				}
				else
				{
					//若已放開攻擊鍵，則在一楨時間後自動消失
					mDespawnDelayTime = 0f;
					GameNetwork.RPC("RPC_KillSkillItem", GSRPCMode.All, SkillItemRID);
					HoldingSkill = SkillType.None;
				}
			}
			BuffManager.Event_MineBuffChanged += OnMineBuffChanged;
		}

		protected override void Update()
		{
			base.Update();
			if (mFireTrans != null)
			{
				transform.position = mFireTrans.position;
				transform.rotation = mFireTrans.rotation;
			}
		}

		public override void DelayDespawn()
		{
			// Unsubscribes here, before the despawn delay, so a hold event that arrives during the
			// delay cannot fire a second shot.
			if (LinkRoleSkill != null)
				AttackManager.Event_HoldAttack -= OnHoldAttack;
			if (mAni != null) mAni.SetTrigger("SkillFire");
			base.DelayDespawn();
		}

		public override void Despawn()
		{
			if (LinkRoleSkill != null)
			{
				AttackManager.Event_HoldAttack -= OnHoldAttack;
				HoldingSkill = SkillType.None;
			}
			// The buff handler is subscribed whether or not LinkRoleSkill is set, so it is removed
			// here with no check.
			BuffManager.Event_MineBuffChanged -= OnMineBuffChanged;
			base.Despawn();
		}

		public override void Shot(SkillShotDetail _shotDetail, Ray _shotRay, csRayHitResult[] _results)
		{
			var obj = SpawnManager.Instance.SpawnUnit("effect/gun_effect", m_BulletEffectName, _shotDetail.Pos,
				Quaternion.LookRotation(_shotDetail.Dir), null,30) as RayBulletUnit;
			obj.SetDestination(_results[0].HitInfo);
		}

		protected virtual void OnHoldAttack()
		{
			OnAttack(MonoSingletonBase<AttackManager>.Instance.PlayerFirePoint,
				MonoSingletonBase<AttackManager>.Instance.AimHitPoint);
		}

		protected virtual void OnMineBuffChanged(string _buffID, int _senderID, bool _isON)
		{
			if (MonoSingletonBase<CharacterStatus>.Instance.HasBuff(UserID, BuffStatus.ProhibitSkill))
			{
				GameNetwork.RPC("RPC_KillSkillItem", GSRPCMode.All, SkillItemRID);
				HoldingSkill = SkillType.None;
			}
		}

		public void OnAttack(Vector3 _pos, Vector3 _aimPt)
		{
			// The direction is the vector from the fire point to the aim point and is not
			// normalized here. The item is then killed on all clients, so each hold fires once.
			MonoSingletonBase<SkillManager>.Instance.SendSkillShoot(UserID, SkillItemRID, _pos, _aimPt - _pos, SkillID,
				ShootType.Ray, WeaponIndex);
			GameNetwork.RPC("RPC_KillSkillItem", GSRPCMode.All, SkillItemRID);
		}
	}
}
