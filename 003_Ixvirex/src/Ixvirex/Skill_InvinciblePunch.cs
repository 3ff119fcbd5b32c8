/*
 * A standing-only punch that blocks other actions and, in RolePlaySkillAction, finds where the
 * blow lands and fires a sphere explosion there. A ray from 1.5 above the local player, pointing
 * straight ahead, decides the point. A DefaultLayer hit within 1.2 gives the nearest point on that
 * collider's bounds. Otherwise a point in the air beyond the skill's radius is used, and the
 * explode effect is broadcast there. The static explodeEffName overrides that effect for every
 * instance, with EF_Explosion014 as the fallback.
 */
using Ixvirex.Role;
using UnityEngine;

namespace Ixvirex
{
	public class Skill_InvinciblePunch : Skillbase
	{
		public static string explodeEffName;

		#region Variable

		private SkillItem_InvinciblePunch skillItem;

		#endregion

		#region Constructor

		public Skill_InvinciblePunch() { }

		public Skill_InvinciblePunch(SkillData _data)
				: base(_data)
		{
			mIsOtherActionBlockUse = true;
			// With AliveTime 2000, the block time is 2000 × 0.001 + 1 = 3.
			mAniBlockTime = SData.AliveTime * 0.001f + 1f;
		}

		#endregion

		#region IUseSkill Implementation

		protected override void UseSkill()
		{
			base.UseSkill();
			SendUseSkill(mUseTrans.position, mUseTrans.rotation, null);
			MonoSingletonBase<CameraControlManager>.Instance.TempCloseLock(SData.AliveTime);
		}

		public override bool CanUseSkill()
		{
			if (!base.CanUseSkill())
				return false;

			if (MonoSingletonBase<CharacterStatus>.Instance.GetLocalPlayerRolePose() != Role.RolePose.Stand)
				return false;
			// Besides the standing check, the ClimbF action state also blocks use.
			if (MonoSingletonBase<CharacterStatus>.Instance.GetLocalPlayerActionState() == ActionState.ClimbF)
				return false;
			return true;
		}

		protected override void RolePlaySkillAction()
		{
			base.RolePlaySkillAction();

			CharacterOperator currentPlayerOperator = MonoSingletonBase<CharacterStatus>.Instance.GetPlayerOperator(
					MonoSingletonBase<CharacterStatus>.Instance.MinePlayerID);

			LayerMask raycastLayerblack = LayerManager.DefaultLayer;
			Ray explodeRay = new Ray(new Vector3(currentPlayerOperator.transform.position.x,
					currentPlayerOperator.transform.position.y + 1.5f, currentPlayerOperator.transform.position.z), currentPlayerOperator.transform.forward);
			RaycastHit explodeHit = new RaycastHit();
			Vector3 colliderPos = Vector3.zero;
			float actualRadius = Data.CharacterSkill[SData.SkillID].影響半徑;

			Quaternion explodeEffRot = Quaternion.LookRotation(currentPlayerOperator.transform.forward);

			if (Physics.Raycast(explodeRay, out explodeHit, 1.2f, (int)raycastLayerblack))
			{
				// On a hit, the explosion starts at the point of the hit collider's bounds nearest
				// the player, and no extra effect is broadcast.
				colliderPos = explodeHit.collider.ClosestPointOnBounds(currentPlayerOperator.transform.position);
			}
			else
			{
				// With a miss, the point is the radius plus 0.2 ahead of the raised origin. For
				// example, 影響半徑 of 1 puts it 1.2 forward at 1.5 height.
				colliderPos = new Vector3(currentPlayerOperator.transform.position.x,
						currentPlayerOperator.transform.position.y + 1.5f, currentPlayerOperator.transform.position.z) + currentPlayerOperator.transform.forward * (actualRadius + 0.2f);
				string invincibleEffectName = explodeEffName;
				if (string.IsNullOrEmpty(invincibleEffectName))
					invincibleEffectName = "EF_Explosion014";
				GameNetwork.RPC("RPC_CreateEff", GSRPCMode.All,
						new object[]{ mUser, invincibleEffectName, colliderPos, explodeEffRot, 0f });
			}

			// The explosion is sent for the local player, from colliderPos along the player's
			// forward.
			MonoSingletonBase<SkillManager>.Instance.SendSkillShoot(
					MonoSingletonBase<CharacterStatus>.Instance.MinePlayerID, 0, colliderPos,
					currentPlayerOperator.transform.forward, SData.SkillID, ShootType.Explosion_Sphere, 0);

			// The camera shakes on every use, whether the ray hit or missed.
			MonoSingletonBase<CameraControlManager>.Instance.ShakeCamera(0.75f, 0.1f, 1.5f, 1.5f);
		}

		public override void PerformSkillEffect(UseSkillData _data)
		{
			MonoSingletonBase<SkillManager>.Instance.CreateSkillItem(
					_data.User, _data.SkItemID, _data.Pos, _data.Rot, _data.SkillData, _data.WeaponIndex, _data.IsServerObject, 0f);

			if (GameLogic.IsMaintainByMine(_data.User))
				MonoSingletonBase<CameraControlManager>.Instance.SpecialSkillCam(1f, 0.15f, 0.15f);
		}

		#endregion
	}
}
