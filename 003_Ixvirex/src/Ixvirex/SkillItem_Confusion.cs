/*
 * Implements a decoy clone that draws enemies' attention. When an enemy of the opposite team is
 * found inside radius 偵測半徑, either by an overlap check at spawn or by a trigger on a child
 * detector, the clone turns to face that enemy and plays its fire animation for about
 * FAKE_ATTACK_TIME seconds. mFakeHitList makes each enemy trigger this at most once per life. A
 * newly engaged enemy interrupts the current action. On despawn it plays a sound and a death
 * effect, and for controllers other than MePlayer it fires a sphere explosion shot.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Ixvirex
{
	/// <summary>
	/// 技能物件:混亂
	/// </summary>
	public class SkillItem_Confusion : SkillItem_CloneBase
	{
		/// <summary>
		/// Length in seconds of one fake attack in DoFakeAction.
		/// </summary>
		private const float               FAKE_ATTACK_TIME    = 3f;

		[SerializeField]
		private string                    m_ExplosionEffect;

		private Coroutine                 mFakeActionCo       = null;
		private SphereCollider            mDetectEnemyCol     = null;
		private GameObject                mTargetObj          = null;

		/// <summary>
		/// Enemies already engaged during this life. It is cleared on spawn and on despawn.
		/// </summary>
		private List<NetworkFrame>        mFakeHitList        = new List<NetworkFrame>();
		/// <summary>
		/// A layer index, not a mask. DetectOverlayEnemy shifts it into a mask, while
		/// Event_OnDetectEnemy compares it directly.
		/// </summary>
		private int                       mHitLayer           = 0;

		public override void SetData(int _userID, int _skItemID, string _skillID, float _lifeTime, Skillbase _linkSkill, int _weaponIndex, bool _isServerObject)
		{
			mIsNeedBloodUI                    = true;
			
			base.SetData(_userID, _skItemID, _skillID, _lifeTime, _linkSkill, _weaponIndex, _isServerObject);

			InitModel();
			InitComponents();

			AttachObject                      = mCloneRole.gameObject;

			bool         isTeammate           = MonoSingletonBase<CharacterStatus>.Instance.IsTeammate(UserID);
			string       roleName             = global::ClientData.Instance.GameRoom.RoleInfo[UserID].NickName;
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

			mBloodUI.SetFollowTrans(mCloneRole.Title);
			mBloodUI.SetDistanceScale(mCloneRole.RoleHeadPt, 1f, 0f);
			mBloodUI.SetOffset(Vector3.zero);
			mBloodUI.SetHP(MonoSingletonBase<CharacterStatus>.Instance.GetPlayerBlood(UserID));

			// Falls back to a default death effect when none is set.
			if (string.IsNullOrEmpty(m_DieEffect)) m_DieEffect = "EF_Explosion017";

			// Targets the team opposite to the master.
			if (MonoSingletonBase<CharacterStatus>.Instance.IsTeammate(UserID))
			{
				mHitLayer = LayerManager.EnemyLayerValue;
			}
			else
			{
				mHitLayer = LayerManager.PlayerLayerValue;
			}

			// 清空要攻擊名單
			mFakeHitList.Clear();
			// 偵測範圍內重疊的敵人
			DetectOverlayEnemy();
		}
		
		protected override void InitComponents()
		{
			base.InitComponents();

			if (mController != emControlMaster.MePlayer)
			{
				// Non-MePlayer clones have all rigidbody motion frozen.
				mRigidbody.constraints = RigidbodyConstraints.FreezeAll;
			}

			// The detector child is created once and re-enabled on later spawns; OnDespawn
			// disables it.
			if (mDetectEnemyCol == null)
			{
				var         detectObj         = Tools._GameObject.NewTo(gameObject);
				detectObj.name                = "DetectEnemyObj";
				var         detector          = detectObj.AddComponent<SkillItemDetector>();
				detector.Event_OnTriggerEnter += Event_OnDetectEnemy;
				if (MonoSingletonBase<CharacterStatus>.Instance.IsTeammate(UserID))
				{
					// The detector uses the bullet layer of its own side.
					detectObj.layer = LayerManager.PlayerBulletLayerValue;
				}
				else
				{
					detectObj.layer = LayerManager.EnemyBulletLayerValue;
				}
				mDetectEnemyCol               = detectObj.AddComponent<SphereCollider>();
				mDetectEnemyCol.isTrigger     = true;
				mDetectEnemyCol.radius        = RawData.偵測半徑;
			}
			mDetectEnemyCol.enabled           = true;
		}

		/// <summary>
		/// 偵測範圍內重疊的敵人
		/// </summary>
		private void DetectOverlayEnemy()
		{
			// Converts the layer index into a bitmask for OverlapSphere.
			int                hitLayer      = 1 << mHitLayer;
			Collider[]         cols          = Physics.OverlapSphere(mCloneRole.transform.position, mDetectEnemyCol.radius, hitLayer);

			for (int i = 0; i < cols.Length; i ++)
			{
				var            role          = cols[i].gameObject.GetComponent<NetworkFrame>();
				if (role == null) continue;

				if (mFakeHitList.Contains(role)) continue;

				if (role != null)
				{
					mFakeHitList.Add(role);
					FakeAttackEnemy(role);
					// Only the first new enemy found is engaged. Others inside the sphere are not
					// added here.
					break;
				}
			}
		}

		private void Event_OnDetectEnemy(NetworkFrame _hitPlayer)
		{
			if (mFakeHitList.Contains(_hitPlayer)) return;

			// Trigger entries from the clone's own team are ignored.
			if (_hitPlayer.gameObject.layer == mHitLayer)
			{
				mFakeHitList.Add(_hitPlayer);
				FakeAttackEnemy(_hitPlayer);
			}
		}

		private void FakeAttackEnemy(NetworkFrame _hitPlayer)
		{
			if (!MonoSingletonBase<CharacterStatus>.IsExists) return;

			// Any running action is stopped first, so only one target is tracked at a time.
			StopFakeAction();

			mTargetObj = MonoSingletonBase<CharacterStatus>.Instance.GetPlayerObj(_hitPlayer.PlayerID);
			mFakeActionCo = StartCoroutine(DoFakeAction());
		}

		protected override void OnDespawn()
		{
			MonoSingletonBase<SkillManager>.Instance.RemoveLockItem(this);

			StopFakeAction();

			// 清空要攻擊名單
			mFakeHitList.Clear();

			mDetectEnemyCol.enabled      = false;

			// The sound and death effect play at the clone's position for every controller.
			AudioMixerManager.Instance.PlaySound(mCloneRole.transform.position, null, RawData.擊中音效, "sound/skill_sound", "sound", true);

			SpawnManager.Instance.SpawnUnit("effect/hit_effect", m_DieEffect, mCloneRole.transform.position, mCloneRole.transform.rotation);

			//爆炸攻擊
			if (mController != emControlMaster.MePlayer)
			{
				// The explosion shot is sent only for non-MePlayer controllers.
				MonoSingletonBase<SkillManager>.Instance.SkillShoot(UserID, SkillItemRID, SkillID, mCloneRole.transform.position, mCloneRole.transform.forward, ShootType.Explosion_Sphere, WeaponIndex);
			}
		}

		/// <summary>
		/// 設定角色位置
		/// </summary>
		public override void SetPosition(Vector3 _pos)
		{
			// Moves the clone role rather than this object.
			mCloneRole.transform.position = _pos;
		}

		private void StopFakeAction()
		{
			// Does nothing if no action is running.
			if (mFakeActionCo != null)
			{
				StopCoroutine(mFakeActionCo);
				mFakeActionCo = null;
				mTargetObj    = null;
				SetCloneFireAnim(false);
			}
		}

		private IEnumerator DoFakeAction()
		{
			// Waits one frame before turning.
			yield return null;

			float         fakeTime          = 0f;
			SetCloneFireAnim(true);
			while (fakeTime <= FAKE_ATTACK_TIME)
			{
				// Ends early if the clone or target has been removed.
				if (mCloneRole == null || mTargetObj == null) break;

				mCloneRole.transform.LookAt(mTargetObj.transform);
				// Drops the local X tilt produced by LookAt and keeps only the local Y and Z
				// angles.
				mCloneRole.transform.localRotation = Quaternion.Euler(0f, mCloneRole.transform.localEulerAngles.y, mCloneRole.transform.localEulerAngles.z);
				fakeTime      += Time.deltaTime;
				yield return new WaitForEndOfFrame();
			}

			SetCloneFireAnim(false);
			mTargetObj        = null;
			mFakeActionCo     = null;
		}

		private void SetCloneFireAnim(bool _enable)
		{
			if (mAnimator != null)
			{
				mAnimator.SetBool("isFire", _enable);
			}
		}
	}
}
