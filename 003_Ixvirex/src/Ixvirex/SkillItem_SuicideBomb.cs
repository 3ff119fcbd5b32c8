/*
 * A time bomb strapped to the owner's chest, with a ground ring under the owner and a countdown
 * number above the bomb. The ring is blue for teammates and red otherwise. SetData caches the
 * owner's operator and team flag, sizes both rings and sets up the counter. Each Update moves the
 * bomb and the active ring with the player and refreshes the counter. Despawn hides the counter
 * and shakes the camera for the client that maintains the owner.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex
{
	public class SkillItem_SuicideBomb : SkillItem_TimeBomb {
		[SerializeField] private Transform m_RedHint;
		[SerializeField] private Transform m_BlueHint;

		private float mOffsetZ = 0.1f;
		/// <summary>
		/// Offsets in the chest point's local frame: 0.35 up and 0.1 forward.
		/// </summary>
		private float mOffsetY = 0.75f - 0.4f;
		private CharacterOperator mPlayer;
		private bool mIsTeammate;
		private UINumberCounter mCounter;

		#region override function
		public override void SetData(int _userID, int _skItemID, string _skillID, float _lifeTime, Skillbase _linkSkill, int _weaponIndex, bool _isServerObject)
		{
			base.SetData(_userID, _skItemID, _skillID, _lifeTime, _linkSkill, _weaponIndex, _isServerObject);

			mPlayer = CharacterStatus.Instance.GetPlayerOperator(UserID);
			mIsTeammate = CharacterStatus.Instance.IsTeammate(UserID);

			//設置光源大小
			float _scale = RawData.影響半徑 * 2;
			// The ring spans twice 影響半徑 on x and z and keeps 1 on y, so a radius of 4 gives 8 by
			// 8.
			Vector3 _target_scale = new Vector3(_scale, 1f, _scale);

			m_RedHint.localScale = _target_scale;
			m_BlueHint.localScale = _target_scale;

			m_RedHint.gameObject.SetActive(!mIsTeammate);
			m_BlueHint.gameObject.SetActive(mIsTeammate);

			this.InitUiCounter ();
		}

		protected override void Update()
		{
			base.Update();

			// ***** 更新位置 ***** //

			if (mPlayer == null)
				return;

			// Reached only when the owner's operator exists; without one, both positioning and the
			// counter refresh are skipped.
			Transform _follow = mPlayer.RoleChestPt;

			// ***** 更新姿態，以及位置 ***** //
			//姿態：依照玩家看的方向
			transform.rotation = Quaternion.LookRotation(_follow.forward) * Quaternion.AngleAxis(270, Vector3.left);

			//位置：移動到身上，
			transform.position = _follow.position + _follow.rotation * new Vector3(0, mOffsetY, mOffsetZ);

			// ***** 更新提示光源 ***** //

			Transform _follow2 = mPlayer.EffectPt.Root;

			//顯示光源位置，在地面上，跟隨玩家
			if (mIsTeammate) {
				// The ring stays 0.01 units above the owner's root point with no rotation.
				m_BlueHint.position =  _follow2.position + Vector3.up * 0.01f;
				m_BlueHint.rotation = Quaternion.identity;
			} else {
				m_RedHint.position =  _follow2.position + Vector3.up * 0.01f;
				m_RedHint.rotation = Quaternion.identity;
			}

			this.UpdateUiCounter ();
		}

		public override void Despawn() {
			base.Despawn();

			if (mCounter != null) {
				mCounter.gameObject.SetActive (false);
			}

			if (GameLogic.IsMaintainByMine(UserID)) {
				CameraControlManager.Instance.ShakeCamera(0.4f, 0.05f, 1.2f, 1.2f);
			}
		}
		#endregion

		private void InitUiCounter() {
			if (mCounter == null) {
				// Created once, set to follow this transform 0.25 units up, and simply reactivated
				// on later spawns.
				mCounter = MonoSingletonBase<UIManager>.Instance.MarksUI.CreateCounterUI ();
				mCounter.SetFollowTrans (transform);
				mCounter.SetOffset (new Vector3 (0, 0.25f, 0));
			} else {
				mCounter.gameObject.SetActive (true);
			}

			// Shows the full duration rounded up, so 效果時間 4500 gives 5.
			mCounter.SetNumber (Mathf.CeilToInt(RawData.效果時間 * 0.001f));
		}

		private void UpdateUiCounter() {
			if (mCounter == null)
				return;

			// Counts down the remaining time: with 效果時間 5000 and LifeTime 1.2 it shows ceil(3.8) =
			// 4.
			mCounter.SetNumber (Mathf.CeilToInt(RawData.效果時間 * 0.001f - LifeTime));
		}
	}
}
