/*
 * Hides the owner's weapon for the item's life and restores it on despawn. Each time it spawns the
 * break or the rebuild effect at the owner's right hand, and both SetData and Despawn go through
 * SetWeaponShow.
 */
using UnityEngine;

namespace Ixvirex {
	public class SkillItem_WeaponBreak : SkillItemBase {

		[SerializeField] private string m_WeaponBreakEffect = string.Empty;
		[SerializeField] private string m_WeaponRebuildEffect = string.Empty;

		#region Override

		public override void SetData(int _userID, int _skItemID, string _skillID, float 
			_lifeTime, Skillbase _linkSkill, int _weaponIndex, bool _isServerObject) {
			base.SetData(_userID, _skItemID, _skillID, _lifeTime, _linkSkill, _weaponIndex, _isServerObject);

			//設定武器破壞
			SetWeaponShow(false);
		}

		public override void Despawn() {
			base.Despawn();

			//設定武器恢復
			SetWeaponShow(true);
		}

		#endregion Override

		private void SetWeaponShow(bool _isShow) {
			string _effect = _isShow ? m_WeaponRebuildEffect : m_WeaponBreakEffect;
			
			//生成特效在玩家手上
			CharacterOperator player = CharacterStatus.Instance.GetPlayerOperator(UserID);

			// The effect needs the operator's hand point, but the weapon display is still set when
			// no operator is found.
			if (player != null) {
				Transform playerRightHandPt = player.RightHandPt;

				SpawnManager.Instance.SpawnUnit("effect/skill_effect",_effect, playerRightHandPt.position, playerRightHandPt.rotation, null, 30);
			}

			//設定槍械顯示
			CharacterStatus.Instance.SetWeaponDisplay(UserID, _isShow);
		}
	}
}
