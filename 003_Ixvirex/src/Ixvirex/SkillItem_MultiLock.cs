/*
 * Locks onto up to RawData.目標上限 enemies in front of the item and, when the hold attack is
 * released, sends one ray shot at each of them. For the local player, SetData builds the lock-mark
 * UI once and caches the player transform. Each Update then rebuilds mLockList through TestTarget
 * and moves the marks onto the target heads. OnHoldAttack reads that list to send the shots,
 * broadcasts RPC_KillSkillItem and clears the marks. Shot only draws the ray effect and sets
 * mIsShot, which freezes the mark display.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Ixvirex
{
	public class SkillItem_MultiLock : SkillItem_HoldAttack {

		[SerializeField] private Transform m_Mark = null;

		/// <summary>
		/// One UI mark per lock slot. It is created on the first SetData by the local player and
		/// reused on later spawns, and it stays null on other clients.
		/// </summary>
		private List<UILockMark> mLockMarkList;
		private List<ILockableTarget> mLockList = new List<ILockableTarget>();
		private Transform mMinePlayerTrans = null;
		/// <summary>
		/// Set by Shot. While it is true, UpdateTargets still rebuilds mLockList but no longer
		/// moves the UI marks.
		/// </summary>
		private bool mIsShot = false;

		#region  override function

		public override void SetData(int _userID, int _skItemID, string _skillID, float _lifeTime, Skillbase _linkSkill, int _weaponIndex, bool _isServerObject)
		{
			base.SetData(_userID, _skItemID, _skillID, _lifeTime, _linkSkill, _weaponIndex, _isServerObject);

			mIsShot = false;

			// Only the client whose local player owns the item gets marks and the cached
			// transform, and UpdateTargets returns early on every other client.
			if (mController == emControlMaster.MePlayer) {
				if (null == mLockMarkList) {
					mLockMarkList = new List<UILockMark>();
					// The loop runs from 1 to 目標上限 inclusive, so a cap of 4 gives exactly four
					// marks, matching the cap TestTarget enforces.
					for (int _i = 1; _i <= RawData.目標上限; _i++) {
						mLockMarkList.Add(UIManager.Instance.MarksUI.CreateLockMarkUI());
					}
				}
                mMinePlayerTrans = CharacterStatus.Instance.GetPlayerObj(UserID).transform;
			}

            if (m_Mark != null) {
                m_Mark.gameObject.SetActive(mController == emControlMaster.MePlayer);
            }
        }

		public override void Shot(SkillShotDetail _shotDetail, Ray _shotRay, csRayHitResult[] _results) {
			var effect = SpawnManager.Instance.SpawnUnit("effect/gun_effect", m_BulletEffectName, _shotDetail.Pos, Quaternion.LookRotation(_shotDetail.Dir), null, 30) as RayBulletUnit;
            effect.SetDestination(_results[0].HitInfo);
			mIsShot = true;
		}

		protected override void Update()
		{
			base.Update();

			this.UpdateTargets();
		}

		#endregion

		private void UpdateTargets() {

			if (mController != emControlMaster.MePlayer) return;

			if (CharacterStatus.Instance == null) return;
			if (!GameNetwork.Inited) return;

			// A fresh list is made each frame, so targets that leave range, die or turn stealthy
			// drop out at once.
			mLockList = new List<ILockableTarget>();

			//人
			foreach (var chara in CharacterStatus.Instance.Table.Values) {
				if (TestTarget(chara)) {
					mLockList.Add(chara);
				}
			}

			foreach (var chara in SkillManager.Instance.LockItemList) {
				if (chara.GetTargetType() != LockTargetType.MimicPlayer)
					continue;
				
				if (TestTarget(chara)) {
					mLockList.Add(chara);
				}
			}

			if (mMinePlayerTrans != null && m_Mark != null) {
				m_Mark.position = mMinePlayerTrans.position;
				m_Mark.rotation = Quaternion.LookRotation(mMinePlayerTrans.forward);
				// The marker scale is twice 偵測半徑, so a radius of 15 gives 30 and a unit-sized
				// marker spans the whole detection circle.
				float _scale = RawData.偵測半徑 * 2;
				m_Mark.localScale = new Vector3(_scale, _scale, _scale);
			}

			if (!mIsShot) {
				//更新顯示鎖定目標
				for (int _i = 0; _i < mLockMarkList.Count; _i++) {
					// Slots past the number of locked targets are detached: with 2 targets and 4
					// marks, marks 2 and 3 follow nothing.
					if (mLockList.Count - 1 < _i) {
						mLockMarkList[_i].SetFollowTrans(null);
					}
					else {
						mLockMarkList[_i].SetFollowTrans(mLockList[_i].TargetHead());
					}
				}
			}
		}

		/// <summary>
		/// Checks run in order and the first failure returns false: cap reached, target maintained
		/// by this client, dead, same team as the owner, stealth buff, no head, outside the forward
		/// cone, beyond 偵測半徑, or blocked. Position and facing come from this item's transform, not
		/// the player's.
		/// </summary>
		private bool TestTarget(ILockableTarget _target) {

			if (!CharacterStatus.IsExists) return false;

			//已達目標上限就return
			if (mLockList.Count >= RawData.目標上限)
				return false;

			//測試是自己就return						
			if (GameLogic.IsMaintainByMine(_target.TargetID())) return false;

			//已死亡就return
			if (!_target.IsTargetAlive())
				return false;
			
			//測試是相同隊伍就return
			if (_target.GetTeam() == CharacterStatus.Instance.GetPlayerTeam(UserID))
				return false;

			//測試是隱身目標就return
			if (CharacterStatus.Instance.HasBuff(_target.TargetID(), BuffStatus.Stealth)) {
				return false;
			}

			//測試視線內	
			var target_head = _target.TargetHead();
			if (target_head == null)
				return false;

			var _linecast_target = target_head.position;
			var _dir = (_linecast_target - transform.position).normalized;
			// For unit vectors the dot product is the cosine of the angle between them, so 0.25
			// keeps targets within about 75.5 degrees of the item's forward.
			if (Vector3.Dot(transform.forward, _dir) < 0.25f)
				return false;

			//是否範圍內
			if (Vector3.Distance(transform.position, _linecast_target) > RawData.偵測半徑)
				return false;

			//測試視線內
			if (Physics.Linecast(transform.position, _linecast_target, LayerManager.ObstacleLayer))
				return false;

			return true;
		}

		#region override function

		/// <summary>
		/// Each locked target gets its own ray from the player fire point to its head, so three
		/// targets mean three SendSkillShoot calls.
		/// </summary>
		protected override void OnHoldAttack()
        {
			foreach (var target in mLockList) {

				var start = AttackManager.Instance.PlayerFirePoint;
				var shot_dir = target.TargetHead().position - start;

                SkillManager.Instance.SendSkillShoot(UserID, SkillItemRID, start, shot_dir, SkillID, ShootType.Ray, WeaponIndex);
            }
			// When nothing is locked, a single ray goes toward the current aim point.
			if(mLockList.Count == 0)
            {
                Vector3 Start = AttackManager.Instance.PlayerFirePoint;
                Vector3 Dir = AttackManager.Instance.AimHitPoint - Start;

                SkillManager.Instance.SendSkillShoot(UserID, SkillItemRID, Start, Dir, SkillID, ShootType.Ray, WeaponIndex);
			}

            GameNetwork.RPC("RPC_KillSkillItem", GSRPCMode.All, SkillItemRID);

            for (int i = 0; i < mLockMarkList.Count; i++)
            {
                mLockMarkList[i].SetFollowTrans(null);
            }

            if (m_Mark != null) {
                m_Mark.gameObject.SetActive(false);
            }
        }

		/// <summary>
		/// Fires from _pos at each target's head. Unlike OnHoldAttack, an empty list sends no shot,
		/// only the kill RPC.
		/// </summary>
		public void OnHoldAttackByAI(List<ILockableTarget> _list, Vector3 _pos) {

			for (int i = 0; i < _list.Count; ++i) {
				var target = _list[i];
				SkillManager.Instance.SendSkillShoot(UserID, SkillItemRID, _pos, target.TargetHead().position - _pos, SkillID, ShootType.Ray, WeaponIndex);
            }

            GameNetwork.RPC("RPC_KillSkillItem", GSRPCMode.All, SkillItemRID);
        }

        public void OnHoldAttackByAI(Vector3 _pos, Vector3 _dir)
        {
            SkillManager.Instance.SendSkillShoot(UserID, SkillItemRID, _pos, _dir, SkillID, ShootType.Ray, WeaponIndex);

            GameNetwork.RPC("RPC_KillSkillItem", GSRPCMode.All, SkillItemRID);
        }

        #endregion

        /// <summary>
        /// Shrinks the range marker to zero and detaches every mark. mLockMarkList is null on
        /// clients that are not the owner, which is why it is checked.
        /// </summary>
        public override void Despawn() {
			base.Despawn();

            if (m_Mark != null) {
                m_Mark.localScale = Vector3.zero;
            }

			if (mLockMarkList != null) {
				for (int _i = 0; _i < mLockMarkList.Count; _i++) {
					mLockMarkList[_i].SetFollowTrans(null);
				}
			}
		}
	}
}
