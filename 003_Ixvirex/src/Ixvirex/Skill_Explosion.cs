/*
 * Tracks the user's latest Confusion skill item through SkillManager's use-skill event. On use, it
 * either moves the user to that item or fires a sphere explosion from the user.
 * OnUseConfusionSkill stores the item ID, and UseSkill looks it up and records the outcome in
 * mHasConfusionObj. PerformSkillEffect reads that flag to choose the Use or Special effect and to
 * decide whether to move the owner. ReleaseSkill removes the event subscription made in the
 * constructor.
 */
using Ixvirex.Role;
using UnityEngine;

namespace Ixvirex
{
	public class Skill_Explosion : Skillbase
	{
		#region Variable

		private SkillItemBase mConfusionObj;
		private int mCheckSkillItemID;
		private GameObject mUserObj;
		private bool mHasConfusionObj;

		#endregion

		#region Constructor

		public Skill_Explosion() { }

		public Skill_Explosion(SkillData _data)
				: base(_data)
		{
			mUserObj = MonoSingletonBase<CharacterStatus>.Instance.GetPlayerObj(mUser);
			mUseTrans = MonoSingletonBase<CharacterStatus>.Instance.GetPlayerOperator(mUser).EffectPt.Root;
			SkillManager.Event_SomebodyUseSkill += OnUseConfusionSkill;
		}

		public override void ReleaseSkill()
		{
			base.ReleaseSkill();
			SkillManager.Event_SomebodyUseSkill -= OnUseConfusionSkill;
		}

		#endregion

		#region Function

		private bool HasConfusionObject()
		{
			// When the ID is not in the collection, including 0 after a reset, TryGetValue writes
			// null into mConfusionObj, so an old reference does not carry over.
			MonoSingletonBase<SkillManager>.Instance.SkillItemCollect.TryGetValue(mCheckSkillItemID, out mConfusionObj);

			if (mConfusionObj != null && mConfusionObj.HP > 0f && mUserObj != null)
				return true;
			return false;
		}

		#endregion

		#region IUseSkill Implementation

		protected override void UseSkill()
		{
			base.UseSkill();

			// The flag is set before SendUseSkill so that PerformSkillEffect sees the result of
			// this use.
			mHasConfusionObj = HasConfusionObject();
			SendUseSkill(mUseTrans.position, mUseTrans.rotation, null);

			if (mHasConfusionObj)
			{
				if (GameLogic.IsSingleMode)
				{
					// In single mode the confusion item is ended locally by setting its HP to 0.
					// The stored ID is also cleared, so later uses take the explosion branch until
					// another Confusion skill is used.
					mConfusionObj.SetHP(0f);
					mCheckSkillItemID = 0;
				}
			}
			else
			{
				MonoSingletonBase<SkillManager>.Instance.SendSkillShoot(mUser, 0, mUseTrans.position,
						Vector3.forward, SData.SkillID, ShootType.Explosion_Sphere, mWeaponIndex);
			}
		}

		public override void PerformSkillEffect(UseSkillData _data)
		{
			CharacterOperator playerOperator = MonoSingletonBase<CharacterStatus>.Instance.GetPlayerOperator(_data.User);
			if (playerOperator == null)
				return;

			string effectName = string.Empty;
			if (mHasConfusionObj)
			{
				effectName = MonoSingletonBase<SkillManager>.Instance.GetEffectFullName(
					_data.User, _data.SkillData, SkillEffectType.Use);

				if (GameLogic.IsMaintainByMine(_data.User))
				{
					// The user is moved to the item's attached object when it has one, and
					// otherwise to the item itself. The camera lock is then paused for 0.5.
					if (mConfusionObj.AttachObject != null)
						mUserObj.transform.position = mConfusionObj.AttachObject.transform.position;
					else
						mUserObj.transform.position = mConfusionObj.transform.position;
					MonoSingletonBase<CameraControlManager>.Instance.TempCloseLock(0.5f);
					MonoSingletonBase<CameraControlManager>.Instance.SpecialSkillCam(0.5f, 0f, -0.05f);
				}
			}
			else
			{
				effectName = MonoSingletonBase<SkillManager>.Instance.GetEffectFullName(
					_data.User, _data.SkillData, SkillEffectType.Special);
			}
			AudioMixerManager.Instance.PlaySound(playerOperator.transform.position, null,
					_data.SkillData.施放音效, "sound/skill_sound", "sound", true, false);

			// Only when this client maintains the user is the chosen effect broadcast to all
			// through RPC_CreateEff, at the operator's position.
			if (GameLogic.IsMaintainByMine(_data.User))
				GameNetwork.RPC("RPC_CreateEff", GSRPCMode.All,
						new object[]{ _data.User, effectName, playerOperator.transform.position, _data.Rot, 0f });
		}

		#endregion

		#region Event Handler

		private void OnUseConfusionSkill(int _rid, string _skillID, SkillType _type, int _skillItemID)
		{
			// Only Confusion uses by this skill's own user update the tracked item ID.
			if (_rid != mUser || _type != SkillType.Confusion)
				return;
			mCheckSkillItemID = _skillItemID;
		}

		#endregion
	}
}
