/*
 * Implements a player clone whose behaviour depends on mController. For controllers other than
 * MePlayer it wanders near its master with pathfinding coroutines, turns toward the aim point and
 * sends its own ray shots whenever the master fires. For MePlayer it is moved by blending toward a
 * pose read in OnObserve. SetData builds the model, components and fire points, registers the
 * network observer, sets the team layer and blood bar, and subscribes to static events that
 * Despawn later unsubscribes. Each frame, Update runs the network blend, then the animator, then
 * the AI. UpdateAI, SwitchAI and the coroutines share mStatusTimer, mPath and mCurrentPathIndex.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Ixvirex
{
	/// <summary>
	/// 技能物件:分身
	/// </summary>
	public class SkillItem_ClonePlayer : SkillItem_CloneBase, GSObservable
	{
		private emAiStatus               mAiStatus          = emAiStatus.FollowMaster;
		/// <summary>
		/// Seconds left in the current AI plan. The coroutines count it down, and UpdateAI starts a
		/// new plan once it reaches 0, even if a path is still being walked.
		/// </summary>
		private float                    mStatusTimer       = 0f;
		/// <summary>
		/// Holds the latest successful path from SeekPath. It is cleared before each request so the
		/// coroutines can tell when the new result has arrived.
		/// </summary>
		private Pathfinding.Path         mPath              = null;
		private int                      mCurrentPathIndex  = 0;
		/// <summary>
		/// Index into mFireTrans of the muzzle for the next shot. ShootAttack cycles it, for
		/// example 0,1,0,1 with two muzzles.
		/// </summary>
		private int                      mFireIndex         = 0;
		private Coroutine                mAiBehaviour_Co    = null;

		private List<Transform>          mFireTrans         = new List<Transform>();
		private string                   mBulletEffect      = string.Empty;
		private string                   mFireEffect        = string.Empty;
		private float                    mMoveSpeed         = 3f;
		/// <summary>
		/// Spread in degrees, read by ShootAttack as [maxYaw, minYaw, maxPitch, minPitch]. InitData
		/// replaces it with the weapon's TrajectoryR3.
		/// </summary>
		private float[]                  mTrajectory        = new float[]{0.5f, 0f, 0.5f, 0f};
		/// <summary>
		/// Position at the previous UpdateAnimator call, used to measure how far the clone moved
		/// this frame.
		/// </summary>
		private Vector3                  mLastPos           = Vector3.zero;
		private Vector3                  mCachedAimPoint     = Vector3.one;
		/// <summary>
		/// Last pose read from the stream in OnObserve. UpdateSymcLerp blends toward it.
		/// </summary>
		private Vector3                  mSyncPos           = Vector3.zero;
		private Quaternion               mSyncRot           = Quaternion.identity;

		/// <summary>
		/// Colliders on these layers block a step in CanMoveNextPoint.
		/// </summary>
		private int                      mMoveTestLayer     = (int)LayerManager.DefaultLayer | (int)LayerManager.EnemyLayer | (int)LayerManager.EnemySkillItemLayer | (int)LayerManager.BlockBodyLayer | (int)LayerManager.SkillItemLayer;

		/// <summary>
		/// 瞄準點
		/// </summary>
		private Vector3 mAimPoint
		{
			// MePlayer aims at the AttackManager hit point and SingleAI at the point last pushed
			// by BotManager. Any other controller aims at Vector3.one.
			get
			{
				switch (mController)
				{
					case emControlMaster.MePlayer:
						return MonoSingletonBase<AttackManager>.Instance.AimHitPoint;
					case emControlMaster.SingleAI:
						return mCachedAimPoint;
				}

				return Vector3.one;
			}
		}

		public override void SetData(int _userID, int _skItemID, string _skillID, float _lifeTime, Skillbase _linkSkill, int _weaponIndex, bool _isServerObject)
		{
			mIsNeedBloodUI = true;

			base.SetData(_userID, _skItemID, _skillID, _lifeTime, _linkSkill, _weaponIndex, _isServerObject);

			// The model and components must exist before InitData, which looks up muzzle
			// transforms under the clone's hand points.
			InitModel();
			InitComponents();
			InitData();

			InitNetworkMonitor();

			// Teammates go on the player layer. Other clones go on the enemy layer and are also
			// registered with SkillManager as lock items.
			bool         isTeammate = MonoSingletonBase<CharacterStatus>.Instance.IsTeammate(UserID);
			string       roleName   = global::ClientData.Instance.GameRoom.RoleInfo[UserID].NickName;
			if (isTeammate)
			{
				gameObject.layer = LayerManager.PlayerLayerValue;
				mBloodUI.SetBloodType(UISimpleBlood.emBloodType.PlayerTeam, roleName);
			}
			else
			{
				gameObject.layer = LayerManager.EnemyLayerValue;
				MonoSingletonBase<SkillManager>.Instance.AddLockItem(this);
				mBloodUI.SetBloodType(UISimpleBlood.emBloodType.EnemyTeam, roleName);
			}

			// The blood bar follows the clone's title point and shows the master's nickname and
			// current HP.
			mBloodUI.SetFollowTrans(mCloneRole.Title);
			mBloodUI.SetDistanceScale(mCloneRole.RoleHeadPt, 1f, 0f);
			mBloodUI.SetOffset(Vector3.zero);
			mBloodUI.SetHP(MonoSingletonBase<CharacterStatus>.Instance.GetPlayerBlood(UserID));

			// These are static events, so each subscription here is matched by a removal in
			// Despawn.
			NetworkFrame.Event_RoleActionChange += OnRoleActionChange;
			NetworkFrame.Event_RolePoseChange   += OnRolePoseChange;
			AttackManager.Event_SomebodyShoot   += OnPlayerFire;
			BotManager.Event_UpdateAimPoint     += OnBotAimPointUpdate;
		}

		/// <summary>
		/// Frame order: network blend (MePlayer only), then animator parameters from the resulting
		/// movement, then AI (non-MePlayer only).
		/// </summary>
		protected override void Update()
		{
			base.Update();

			if (mController == emControlMaster.MePlayer)
			{
				UpdateSymcLerp();
			}

			UpdateAnimator();
			UpdateAI();
		}

		public override bool BeingHit(Vector3 _firePos, Vector3 _fireDir, Vector3 _hitPos, string _itemID)
		{
			return base.BeingHit(_firePos, _fireDir, _hitPos, _itemID);
		}
		
		public override void Despawn()
		{
			base.Despawn();

			NetworkFrame.Event_RoleActionChange -= OnRoleActionChange;
			NetworkFrame.Event_RolePoseChange   -= OnRolePoseChange;
			AttackManager.Event_SomebodyShoot   -= OnPlayerFire;
			BotManager.Event_UpdateAimPoint     -= OnBotAimPointUpdate;

			// Unregisters the observer that InitNetworkMonitor set up for SkillItemRID.
			GameNetwork.GSNetworking.RemoveObserver(SkillItemRID);
		}

		public override void Shot(SkillShotDetail _shotDetail, Ray _shotRay, csRayHitResult[] _results)
		{
			if (!SpawnManager.IsExists) return;

			var bullet = SpawnManager.Instance.SpawnUnit("effect/gun_effect", mBulletEffect, _shotDetail.Pos, Quaternion.LookRotation(_shotDetail.Dir), null, 30) as RayBulletUnit;
			if (bullet != null)
			{
				// Only the first result steers the tracer. Later hits only get impact effects.
				bullet.SetDestination(_results[0].HitInfo);
			}

			if (mCloneRole != null)
			{
				// The muzzle flash is parented to the clone so it moves with it.
				SpawnManager.Instance.SpawnUnit("effect/gun_effect", mFireEffect, _shotDetail.Pos, Quaternion.LookRotation(_shotDetail.Dir), mCloneRole.transform, 30);
			}

			for (int i = 0; i < _results.Length; i ++)
			{
				var result = _results[i];
				if (result.HitInfo.collider == null) continue;

				// Bullet holes appear only on non-player hits and are parented to the hit
				// collider, so they move with that object.
				if (!result.IsHitPlayer)
				{
					var hitUnit = SpawnManager.Instance.SpawnUnit("effect/gun_effect", "EF_Hit_BulletHoles01", result.HitInfo.point, Quaternion.LookRotation(result.HitInfo.normal), result.HitInfo.collider.transform, 30);
					if (hitUnit != null) hitUnit.transform.localScale = Vector3.one;
				}
			}
		}

		private void InitData()
		{
			// Muzzles are added right hand first, then left, which sets the order ShootAttack
			// cycles through.
			mFireTrans   = new List<Transform>();

			if (mMasterPlayer.WeaponOper.RightHandShootPt != null)
			{
				string       obj_name  = mMasterPlayer.WeaponOper.RightHandShootPt.name;
				// A muzzle is found by matching the name of the master's shoot point under the
				// first child of the clone's hand point. If no match is found, that hand is left
				// out.
				Transform    trans     = mCloneRole.RightHandPt.GetChild(0).Find(obj_name);
				if (trans != null) mFireTrans.Add(trans);
			}

			if (mMasterPlayer.WeaponOper.LeftHandShootPt != null)
			{
				string       obj_name  = mMasterPlayer.WeaponOper.LeftHandShootPt.name;
				Transform    trans     = mCloneRole.LeftHandPt.GetChild(0).Find(obj_name);
				if (trans != null) mFireTrans.Add(trans);
			}
			// Bullet and fire effects, spread and move speed all come from weapon slot 0 and the
			// master's character data.
			mMasterWeapon        = MonoSingletonBase<AttackManager>.Instance.GetPlayerWeapon(UserID, 0);
			mBulletEffect        = mMasterWeapon.WData.BulletEffectName;
			mFireEffect          = mMasterWeapon.WData.FireEffectName;
			mTrajectory          = MonoSingletonBase<AttackManager>.Instance.GetPlayerWeapon(UserID, 0).WData.TrajectoryR3;
			mMoveSpeed           = Data.Character[mMasterPlayer.CharacterID].普通速度;
			mStatusTimer         = 0f;
		}

		/// <summary>
		/// Registers only when SkillItemRID is non-negative. Non-MePlayer clones become active
		/// observers and MePlayer clones passive ones; both use OnObserve.
		/// </summary>
		private void InitNetworkMonitor()
		{
			if (SkillItemRID >= 0)
			{
				if (mController != emControlMaster.MePlayer)
				{
					GameNetwork.GSNetworking.SetActiveObserver(SkillItemRID, this);
				}
				else
				{
					GameNetwork.GSNetworking.SetPassiveObserver(SkillItemRID, this);
				}
			}
		}

		/// <summary>
		/// Mirrors the master's fire and reload states onto the clone's animator. It copies the
		/// master's ReloadSpeed so both reload animations run at the same rate.
		/// </summary>
		private void OnRoleActionChange(int _who, Role.ActionState _state)
		{
			if (_who != UserID || mAnimator == null) return;
			if (mAnimator == null) return;

			switch (_state)
			{
				case Role.ActionState.Fire:
					mAnimator.SetBool("isFire", true);
					break;
				case Role.ActionState.CeaseFire:
					mAnimator.SetBool("isFire", false);
					break;
				case Role.ActionState.Reload:
					mAnimator.SetBool("isReload", true);
					mAnimator.SetFloat("ReloadSpeed", mMasterAni.GetFloat("ReloadSpeed"));
					break;
				case Role.ActionState.CompleteReload:
					mAnimator.SetBool("isReload", false);
					break;
			}
		}

		/// <summary>
		/// Copies the master's AttackSpeed and plays the fire trigger. ShootAttack then sends real
		/// shots only for non-MePlayer controllers.
		/// </summary>
		private void OnPlayerFire(int _who)
		{
			if (_who != UserID) return;

			mAnimator.SetFloat("AttackSpeed", mMasterAni.GetFloat("AttackSpeed"));
			mAnimator.SetTrigger("triggerFire");

			ShootAttack();
		}

		private void OnRolePoseChange(int _who, Role.RolePose _pose)
		{
			if (_who != UserID) return;
		}

		private void OnBotAimPointUpdate(int _who, Vector3 _aimPoint)
		{
			if (_who != UserID) return;
			mCachedAimPoint = _aimPoint;
		}

		/// <summary>
		/// 跟隨主人身邊
		/// </summary>
		private IEnumerator Ai_FollowMaster_co()
		{
			// This plan lasts 2 to 3 seconds before UpdateAI replans.
			mStatusTimer = Random.Range(2f, 3f);

			var targetTrans = mMasterPlayer.TargetGameObj().transform;
			// rotation * forward is a unit vector, so the goal is one unit ahead of the master.
			var targetPos   = targetTrans.position + targetTrans.rotation * Vector3.forward;
			
			// Cleared so the wait loop below waits for this request's result instead of reusing an
			// old path.
			mPath = null;
			MonoSingletonBase<SkillManager>.Instance.SeekPath(transform.position, targetPos, OnPathComplete);

			// mPath is filled asynchronously by OnPathComplete, so the coroutine waits for it until
			// the timer runs out, then the timer forces a re-plan.
			while (HP > 0 && mPath == null && mStatusTimer > 0f)
			{
				mStatusTimer = Mathf.Max(0f, mStatusTimer - Time.deltaTime);
				yield return null;
			}

			// This loop has no timer check. When mStatusTimer reaches 0, UpdateAI calls SwitchAI,
			// which stops this coroutine and plans again.
			while (HP > 0 && mPath != null)
			{
				if (mCurrentPathIndex >= mPath.vectorPath.Count) break;

				targetPos   = mPath.vectorPath[mCurrentPathIndex];
				targetPos.y = transform.position.y;
				// A waypoint counts as reached within 0.35 units, measured with the height
				// flattened.
				if (Vector3.Distance(transform.position, targetPos) < 0.35f)
				{
					mCurrentPathIndex ++;
				}
				else if (CanMoveNextPoint(mPath.vectorPath[mCurrentPathIndex]))
				{
					// Example: at speed 3 and 0.02 s per frame, MoveTowards steps at most 0.06,
					// and the 0.75 blend makes the actual step 0.045.
					targetPos            = Vector3.MoveTowards(transform.position, targetPos, mMoveSpeed * Time.deltaTime);
					transform.position   = Vector3.Lerp(transform.position, targetPos, 0.75f);
				}

				mStatusTimer = Mathf.Max(0f, mStatusTimer - Time.deltaTime);
				yield return null;
			}

			// Zeroing the timer makes the next UpdateAI pick a new state right away.
			mStatusTimer = 0;

			yield break;
		}

		/// <summary>
		/// 主人附近活繞
		/// </summary>
		private IEnumerator Ai_StayAround_co()
		{
			mStatusTimer = Random.Range(1.5f, 3.5f);

			Vector3      targetPos = mMasterPlayer.TargetGameObj().transform.position;
			// Picks a random offset inside a circle of radius 偵測半徑 on the XZ plane around the
			// master.
			var          rPos      = Random.insideUnitCircle * RawData.偵測半徑;
			targetPos             += new Vector3(rPos.x, 0f, rPos.y);

			mPath = null;
			MonoSingletonBase<SkillManager>.Instance.SeekPath(transform.position, targetPos, OnPathComplete);
			while (HP > 0 && mPath == null && mStatusTimer > 0f)
			{
				mStatusTimer = Mathf.Max(0f, mStatusTimer - Time.deltaTime);
				yield return null;
			}
			while (HP > 0 && mPath != null)
			{
				// Unlike FollowMaster, reaching the last waypoint does not end this loop. The
				// clone idles there until the timer runs out and UpdateAI switches state.
				if (mCurrentPathIndex < mPath.vectorPath.Count)
				{
					targetPos    = mPath.vectorPath[mCurrentPathIndex];
					targetPos.y  = transform.position.y;
					if (Vector3.Distance(transform.position, targetPos) < 0.25f)
					{
						mCurrentPathIndex ++;
					}
					else if (CanMoveNextPoint(mPath.vectorPath[mCurrentPathIndex]))
					{
						targetPos            = Vector3.MoveTowards(transform.position, targetPos, mMoveSpeed * Time.deltaTime);
						transform.position   = Vector3.Lerp(transform.position, targetPos, 0.75f);
					}
				}

				mStatusTimer = Mathf.Max(0f, mStatusTimer - Time.deltaTime);
				yield return null;
			}

			mStatusTimer = 0;

			yield break;
		}

		private bool CanMoveNextPoint(Vector3 _nextPos)
		{
			Vector3   castPos      = new Vector3(0f, 0.25f, 0f);

			RaycastHit  hitInfo;

			// The line is raised 0.25 units at both ends. Any hit on mMoveTestLayer blocks this
			// frame's step, but the coroutine keeps trying each frame.
			if (Physics.Linecast(transform.position + castPos, _nextPos + castPos, out hitInfo, mMoveTestLayer))
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// 更新動畫
		/// </summary>
		private void UpdateAnimator()
		{
			if (mAnimator == null) return;

			mAnimator.SetFloat("Angle", mMasterAni.GetFloat("Angle"));

			// Movement is measured from the transform, not from rigidbody velocity, so it covers
			// both AI steps and network blending.
			Vector3 vMoveDir = transform.position - mLastPos;
			if (vMoveDir.magnitude > 0.001f)
			{
				mAnimator.SetBool("isMove", true);

				// Rotates the frame's movement into local axes, so Horizontal is the sideways part
				// and Vertical the forward part.
				var    rot    = Quaternion.FromToRotation(transform.forward, Vector3.forward);
				Vector3 move   = rot * vMoveDir;
				// Scaled by 60 and clamped: 0.01 units sideways in one frame gives 0.6, and 0.02
				// or more saturates at 1.
				mAnimator.SetFloat("Horizontal", Mathf.Clamp(move.x * 60, -1f, 1f));
				mAnimator.SetFloat("Vertical", Mathf.Clamp(move.z * 60, -1f, 1f));
			}
			else
			{
				mAnimator.SetBool("isMove", false);
			}

			mLastPos = transform.position;
		}

		private void UpdateAI()
		{
			if (mController == emControlMaster.MePlayer) return;

			// Clears horizontal velocity but keeps the vertical part, so physics does not drift
			// the clone while the coroutines move it by transform.
			mRigidbody.velocity = new Vector3(0f, mRigidbody.velocity.y, 0f);
			
			if (mStatusTimer <= 0)
			{
				// Beyond 偵測半徑 from the master, the clone follows; within it, the clone stays
				// around.
				if (Vector3.Distance(transform.position, mMasterPlayer.TargetGameObj().transform.position) > RawData.偵測半徑)
				{
					SwitchAI(emAiStatus.FollowMaster);
				}
				else
				{
					SwitchAI(emAiStatus.StayAround);
				}
			}

			Vector3 lookDir     = mAimPoint - transform.position;
			lookDir.y           = 0f;
			// Turns 25% of the remaining angle each frame toward the aim point, yaw only.
			transform.rotation  = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(lookDir), 0.25f);
		}

		/// <summary>
		/// 切換人工智慧
		/// </summary>
		private void SwitchAI(emAiStatus _status)
		{
			mAiStatus = _status;

			// Only one behaviour coroutine runs at a time.
			if (mAiBehaviour_Co != null) StopCoroutine(mAiBehaviour_Co);

			switch (mAiStatus)
			{
				case emAiStatus.FollowMaster:
					mAiBehaviour_Co = StartCoroutine(Ai_FollowMaster_co());
					break;
				case emAiStatus.StayAround:
					mAiBehaviour_Co = StartCoroutine(Ai_StayAround_co());
					break;
				default:
					break;
			}

			// Reset so the new path is walked from its first waypoint.
			mCurrentPathIndex = 0;
		}

		private void OnPathComplete(Pathfinding.Path _path)
		{
			// Errored paths are ignored, which leaves mPath null until the wait loop's timer runs
			// out.
			if (!_path.error)
			{
				mPath = _path;
			}
		}

		/// <summary>
		/// 射擊攻擊
		/// </summary>
		private void ShootAttack()
		{
			if (mController == emControlMaster.MePlayer) return;
			if (mFireTrans.Count == 0) return;
			
			Vector3      firePos     = mFireTrans[mFireIndex].position;
			Quaternion   fireRot     = Quaternion.LookRotation(mAimPoint - firePos);

			// With the default spread {0.5,0,0.5,0}, each axis gets a random 0 to 0.5 degrees with
			// a random sign.
			float        rX          = Random.Range(mTrajectory[1], mTrajectory[0]);
			float        rY          = Random.Range(mTrajectory[3], mTrajectory[2]);
			rX                       = Random.value > 0.5f ? rX : -rX;
			rY                       = Random.value > 0.5f ? rY : -rY;
			fireRot                  *= Quaternion.Euler(rY, rX, 0f);
			MonoSingletonBase<SkillManager>.Instance.SendSkillShoot(UserID, SkillItemRID, firePos, fireRot * Vector3.forward,
				SkillID, ShootType.Ray, WeaponIndex);

			if (mFireIndex >= mFireTrans.Count - 1)
			{
				mFireIndex = 0;
			}
			else
			{
				mFireIndex ++;
			}
		}

		public void OnObserve(GSStream _stream, bool _writing)
		{
			if (this == null) return;

			Vector3 pos = transform.position;
			// Yaw is sent in radians and converted back to degrees on read. Pitch and roll are not
			// sent.
			float rot_y = transform.rotation.eulerAngles.y * Mathf.Deg2Rad;

			_stream.Serialize(ref pos);
			_stream.Serialize(ref rot_y);

			if (!_writing)
			{
				mSyncPos = pos;
				if (rot_y != float.NaN)
					mSyncRot = Quaternion.Euler(new Vector3(0f, rot_y * Mathf.Rad2Deg, 0f));
			}
		}

		private void UpdateSymcLerp()
		{
			transform.position = NetworkFrame.vPosLerp(transform.position, mSyncPos);
			// Rotation covers 5% of the remaining angle per frame, so it settles over many frames.
			transform.rotation = Quaternion.Lerp(transform.rotation, mSyncRot, 0.05f);
		}

		private enum emAiStatus
		{
			FollowMaster,
			StayAround
		}
	}
}
