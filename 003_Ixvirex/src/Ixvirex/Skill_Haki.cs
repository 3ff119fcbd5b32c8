/*
 * A drag-button skill that shows an aiming arrow while the button is held, sends its use from the
 * use transform, and creates the skill item when performed. UpdateSkill spawns the arrow once and
 * keeps it flat along the use transform's forward. It sizes the arrow to SData.Length by twice
 * SData.Radius, and despawns it as soon as the button is released or CanUseSkill fails.
 */
using UnityEngine;

namespace Ixvirex
{
	public class Skill_Haki : Skillbase
	{
		#region Variable

		private ElongateArrow mElongateArrow;

		#endregion

		#region Constructor

		public Skill_Haki() { }

		public Skill_Haki(SkillData _data)
				: base(_data)
		{
			mTriggerType = SkillData.TriggerType.DragButton;
		}

		#endregion

		public override void UpdateSkill()
		{
			base.UpdateSkill();
			if (mIsPressingButton && CanUseSkill())
			{
				if (mElongateArrow == null)
				{
					mElongateArrow = SpawnManager.Instance.SpawnUnit(
							"effect/other_effect", "EF_ArrowMark_002", mMyOperator.transform.position + Vector3.up * 0.1f,
							mUseTrans.rotation, mUseTrans, 30f) as ElongateArrow;
					mElongateArrow.SetColor(new Color(0f, 0.254f, 1f));
				}
				Vector3 forward = mUseTrans.forward;
				forward.y = 0f;
				mElongateArrow.transform.rotation = Quaternion.LookRotation(forward);
				// The width is the diameter, so a Radius of 2 draws an arrow 4 wide.
				mElongateArrow.SetLength(SData.Length, SData.Radius * 2f);
			}
			else if (mElongateArrow != null)
			{
				mElongateArrow.Despawn();
				mElongateArrow = null;
			}
		}

		public override bool CanUseSkill()
		{
			if (MonoSingletonBase<CharacterStatus>.Instance.GetLocalPlayer().IsAgainst ||
					MonoSingletonBase<CharacterStatus>.Instance.GetLocalPlayer().IsCrouch)
				return false;

			// A SkillObstacleLayer collider within 1.5 in front of the use transform blocks use.
			// Because UpdateSkill checks CanUseSkill, the same obstacle also hides the arrow.
			if (Physics.Linecast(mUseTrans.position, mUseTrans.position + mUseTrans.forward * 1.5f,
					LayerManager.SkillObstacleLayer))
				return false;
			return base.CanUseSkill();
		}

		protected override void UseSkill()
		{
			base.UseSkill();
			SendUseSkill(mUseTrans.position, mUseTrans.rotation, null);
		}

		public override void PerformSkillEffect(UseSkillData _data)
		{
			MonoSingletonBase<SkillManager>.Instance.CreateSkillItem(
					_data.User, _data.SkItemID, _data.Pos, _data.Rot, _data.SkillData, _data.WeaponIndex, _data.IsServerObject, 0f);
		}
	}
}
