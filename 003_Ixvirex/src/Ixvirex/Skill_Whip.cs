/*
 * A drag-triggered skill aimed at the shared aim hit point that blocks other actions for 1.5 after
 * use. While the button is held and the skill is usable, UpdateSkill keeps an arrow under the
 * player that points toward the aim and stretches to reach it; otherwise the arrow is despawned.
 * UseSkill sends the request aimed at the hit point.
 */
using UnityEngine;

namespace Ixvirex
{
	public class Skill_Whip : Skillbase
	{
		private Quaternion mAimAngle
		{
			get
			{
				// This rotation includes any height difference between mUseTrans and the aim
				// point.
				return Quaternion.LookRotation((AttackManager.Instance.AimHitPoint - mUseTrans.position).normalized);
			}
		}
		
		private ElongateArrow mHintEffect;
		private string mHintName = "EF_ArrowMark_001";
		
		
		public Skill_Whip() { }
		public Skill_Whip(SkillData _data) : base(_data)
		{
			mTriggerType = SkillData.TriggerType.DragButton;
			mIsOtherActionBlockUse = true;
			mAniBlockTime = 1.5f;
		}
		
		protected override void UseSkill()
		{
			base.UseSkill();
			
			SendUseSkill(mUseTrans.position, mAimAngle, null);
		}
		
		public override void UpdateSkill()
		{
			base.UpdateSkill();
			
			UpdateHint();
		}
		
		public override bool CanUseSkill()
		{
			if(CharacterStatus.Instance.GetLocalPlayerRolePose() != Ixvirex.Role.RolePose.Stand)
				return false;
			
			if(CharacterStatus.Instance.GetLocalPlayerActionState() == Ixvirex.Role.ActionState.Skill)
				return false;
			
			return base.CanUseSkill();
		}
		
		public override void PerformSkillEffect(UseSkillData _data)
		{
			SkillManager.Instance.CreateSkillItem(
				_data.User,
				_data.SkItemID,
				_data.Pos, _data.Rot,
				_data.SkillData,
				_data.WeaponIndex,
				_data.IsServerObject,
				0
			);
		}
		
		
		//*************************
		// Private
		//*************************
		private void UpdateHint()
		{
			// 這邊因爲在技能期間會不能射擊，所以不需要擔心預測位置也同時會被特效影響
			if(mIsPressingButton && CanUseSkill())
			{
				Transform userTrans = CharacterStatus.Instance.GetPlayerObj(CharacterStatus.Instance.MinePlayerID).transform;
				
				// 如果沒有就先產生他
				if(mHintEffect == null)
				{
					// The arrow is spawned once, parented to the player and lifted 0.1 above the
					// player's origin.
					mHintEffect = SpawnManager.Instance.SpawnUnit(
						"effect/other_effect",
						mHintName,
						userTrans.position + Vector3.up * 0.1f,
						userTrans.rotation,
						userTrans,
						30) as ElongateArrow;
					
					// 這個技能應該不會打到隊友
					mHintEffect.SetColor(new Color(1.0f, 0.05f, 0));
				}
				
				// 驅動長度
				Vector3 direction = AttackManager.Instance.AimHitPoint - userTrans.position;
				// Dropping the height keeps the arrow level.
				direction.y = 0;
				mHintEffect.transform.rotation = Quaternion.LookRotation(direction);
				// For example, an aim point 12 away with a Length of 8 gives 8, and one 0.2 away
				// gives 0.5.
				float arrowLength = Mathf.Clamp(direction.magnitude, 0.5f, SData.Length);
				mHintEffect.SetLength(arrowLength);
			}
			else
			{
				if(mHintEffect != null)
				{
					// Clearing the field lets the next press spawn a fresh arrow.
					mHintEffect.Despawn();
					mHintEffect = null;
				}
			}
		}
		
	}
}
