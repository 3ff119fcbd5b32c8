/*
 * A whip that stays on the owner's body, strikes once after a delay and moves a chain of bone
 * transforms as a rope. SetData caches the owner's body and right hand and lays out the bones.
 * Each Update aims the item, moves mTimer through Release, Attached and Back, and moves the bones.
 * SendAttack runs at the Attached transition and sets mTargetPos for the end of the rope.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Ixvirex {
	public class SkillItem_Whip : SkillItemBase {
		[SerializeField] private List<Transform> m_BonePoints = null;

		/// <summary>
		/// Blend factor applied each frame: at 0.75 a bone covers three quarters of its remaining
		/// distance per frame, so the speed depends on frame rate.
		/// </summary>
		[SerializeField] private float m_Lerp = 0.75f;
		[SerializeField] private float m_AttackTiming = 0.45f;
		[SerializeField] private float m_BackTiming = 0.6f;

		private Transform mFollowTrans = null;
		private Transform mBoneFollowTrans = null;
		private float mTimer = 0;
		private emRopeStatus mRopeState = emRopeStatus.Release;
		private Vector3 mTargetPos = Vector3.zero;

		/// <summary>
		/// The difference between the item's forward and the body's forward at setup; other clients
		/// add it back to keep the initial aim offset.
		/// </summary>
		private Vector3 mWhipDirFix = Vector3.zero;
		//初始夾角 = 玩家方向（玩家當下轉向）、 石頭方向（玩家開始時的轉向）

		protected enum emRopeStatus {
			Release,
			Attached,
			Back
		}

		#region override function

		public override void SetData(int _userID, int _skItemID, string _skillID, float _lifeTime, Skillbase _linkSkill, int _weaponIndex, bool _isServerObject)
		{
			base.SetData(_userID, _skItemID, _skillID, _lifeTime, _linkSkill, _weaponIndex, _isServerObject);

			mFollowTrans = CharacterStatus.Instance.GetPlayerOperator (UserID).RoleBodyPt;
			mBoneFollowTrans = CharacterStatus.Instance.GetPlayerOperator (UserID).RightHandPt;

			mWhipDirFix = transform.forward - mFollowTrans.forward;

			mTimer = 0;
			mRopeState = emRopeStatus.Release;
			for (int _i = 0; _i < m_BonePoints.Count; _i++) {
				// Bones start hanging down from the hand, 0.15 units apart along the body's local
				// down axis and each shifted a further 0.01 sideways.
				m_BonePoints[_i].position = mBoneFollowTrans.position + mFollowTrans.rotation * new Vector3 (0.01f, -0.15f, 0) * _i;
			}
		}

		protected override void Update()
		{
			base.Update();

			RefreshAttackReftrans ();

			mTimer += Time.deltaTime;

			// Each transition changes the state it tests, so SendAttack runs exactly once per
			// spawn.
			if (mRopeState == emRopeStatus.Release && mTimer >= m_AttackTiming) {

				mRopeState = emRopeStatus.Attached;

				SendAttack ();
			}

			if (mRopeState == emRopeStatus.Attached && mTimer >= m_BackTiming) {
				mRopeState = emRopeStatus.Back;
			}

			UpdateRopeBone ();
		}

		#endregion

		/// <summary>
		/// Bone 0 is pinned to the hand. In Attached, the last bone is pinned to mTargetPos and the
		/// others ease toward the straight line between the two ends. In Release and Back, each
		/// bone eases toward the bone before it.
		/// </summary>
		private void UpdateRopeBone() {
			Vector3 new_pos = Vector3.zero;

			for (int _i = 0; _i < m_BonePoints.Count; _i++) {
				Transform _bone = m_BonePoints [_i];

				if (_i == 0) {
					_bone.position = mBoneFollowTrans.position;
				} else if (mRopeState == emRopeStatus.Attached && _i == m_BonePoints.Count - 1) {
					_bone.position = mTargetPos;
				} else {
					Transform _prev_pos = m_BonePoints [_i - 1];

					switch (mRopeState) {
					case emRopeStatus.Release:
					case emRopeStatus.Back:
						new_pos = _prev_pos.position;
						break;
					case emRopeStatus.Attached:
						// With 5 bones, bones 1 to 3 aim at 0.2, 0.4 and 0.6 of the way along the
						// line.
						float t = _i * 1f / m_BonePoints.Count;
						new_pos = Vector3.Lerp (m_BonePoints [0].position, m_BonePoints [m_BonePoints.Count - 1].position, t);
						break;
					}
					new_pos = Vector3.Lerp (_bone.position, new_pos, m_Lerp);
					_bone.position = new_pos;
				}
			}
		}

		//辨識
		private void SendAttack() {
			Ray _bullet_r = new Ray(transform.position, transform.forward);
			int _mask = AttackManager.Instance.GetSkillHitLayer(UserID, SkillID);
			RaycastHit _hit;

			// On a hit the rope end goes to the hit point; on a miss it goes to the full 影響長度
			// along the ray and no shot is sent.
			if (Physics.Raycast(_bullet_r, out _hit, RawData.影響長度, _mask)) {
				mTargetPos = _hit.point;
				//自己送出傷害
				if (mController != emControlMaster.None) {
					SkillManager.Instance.SendSkillShoot (UserID, SkillItemRID, transform.position, _bullet_r.direction, SkillID, ShootType.Ray, WeaponIndex);
				}
			} else {
				mTargetPos = _bullet_r.GetPoint(RawData.影響長度);
			}
		}

		private void RefreshAttackReftrans() {
			transform.position = mFollowTrans.position;
			// The maintaining client aims at its current aim point; other clients use the body's
			// facing plus mWhipDirFix.
			if (GameLogic.IsMaintainByMine (UserID)) {
				transform.rotation = Quaternion.LookRotation ((AttackManager.Instance.AimHitPoint - mFollowTrans.position).normalized);
			} else {
				transform.rotation = Quaternion.LookRotation(mFollowTrans.forward + mWhipDirFix);
			}
		}
	}
}
