/*
 * A bomb that sticks to whatever it hits, blinks faster as its life runs, and then explodes as a
 * sphere. SetData resets the visuals through InitSetting. In single mode, OnTriggerEnterCallback
 * decides whether a hit becomes a target or an attached object. SetTarget then recycles the bullet
 * and runs AttachSetting, which shows the range hint and restarts LifeTime from zero. Update emits
 * flashes, follows the target and sets HP to 0 when the target dies or the attached object
 * deactivates.
 */
using UnityEngine;

namespace Ixvirex {
	public class SkillItem_StickyBomb : SkillItem_Rocket {

		//發亮範圍上限(幅度：秒)
		private const float FLASH_GAP_MIN = 0.075f;

		//發亮範圍下限(幅度：秒)
		private const float FLASH_GAP_MAX = 1f;

		[SerializeField] private GameObject m_ExplosionRangeHint = null;
		[SerializeField] private GameObject m_LightFlash = null;
		[SerializeField] private ParticleSystem m_Smoke = null;
		[SerializeField] private Transform m_BombBody = null;

		private Material mMat = null;
		private ParticleSystem mPar = null;
		private float mNextEmitTime = 0;
		/// <summary>
		/// Offset along the target body's local z from the target head; -0.5 puts the bomb body
		/// half a unit behind it.
		/// </summary>
		private float mOffset = -0.5f;

		//發亮Gap，用mFlashLerp插值線性
		private float mFlashGap {
			get {
				// Moves from FLASH_GAP_MAX toward FLASH_GAP_MIN, so flashes start one second apart
				// and close in on 0.075 seconds.
				return Mathf.Lerp(FLASH_GAP_MAX, FLASH_GAP_MIN, mFlashLerp);
			}
		}

		//發亮插值
		private float mFlashLerp {
			get {
				// Rises from 0 to 1 as LifeTime goes from 0 to mLifeMax. With mLifeMax 4 and
				// LifeTime 2 it is 0.5, which gives a 0.5375 second gap.
				return 1 - Mathf.Abs((mLifeMax - LifeTime) / mLifeMax);
			}
		}

		private float mLifeMax
		{
			get
			{
				// 效果時間 is scaled by 0.001, so 4000 gives four seconds.
				return RawData.效果時間 * 0.001f;
			}
		}

		#region private function

		private void InitSetting () {
			if (m_ExplosionRangeHint != null) {
				m_ExplosionRangeHint.transform.localScale = Vector3.zero;
				m_ExplosionRangeHint.SetActive(false);

				if (mMat == null) {
					// Cached once, so AttachSetting can tint it on each spawn.
					mMat = m_ExplosionRangeHint.GetComponent<Renderer> ().materials [0];
				}
			}

			if (m_LightFlash != null) {
				m_LightFlash.SetActive(false);

				if (mPar == null) {
					mPar = m_LightFlash.GetComponent<ParticleSystem> ();
				}

				// Automatic emission stays off; Update emits single particles on its own schedule.
				mPar.enableEmission = false;
			}

			if (m_Smoke != null) {
				m_Smoke.enableEmission = true;
			}

			if (m_BombBody != null) {
				m_BombBody.localPosition = Vector3.zero;
				m_BombBody.localRotation = Quaternion.identity;
			}
		}

		private void AttachSetting () {
			if (m_ExplosionRangeHint != null) {
				// The hint scale is twice 影響半徑, so a radius of 3 gives 6.
				var scale = RawData.影響半徑 * 2;
				m_ExplosionRangeHint.transform.localScale = Vector3.one * scale;
				m_ExplosionRangeHint.transform.rotation = Quaternion.LookRotation(Vector3.up);
				m_ExplosionRangeHint.SetActive(true);
			}

			if (mMat != null) {
				var is_allay = CharacterStatus.Instance.IsTeammate(UserID);
				// Teammates of the owner see the ally colour and everyone else sees the enemy
				// colour.
				mMat.SetColor ("_TintColor", is_allay ? AreaAlarmUnit.COLOR_ALLAY : AreaAlarmUnit.COLOR_ENEMY);
			}

			if (m_LightFlash != null) {
				m_LightFlash.SetActive(true);
			}

			if (m_Smoke != null) {
				m_Smoke.enableEmission = false;
			}

			RaycastHit hit;
			// When stuck to a surface rather than a target, a 10-unit ray forward finds the
			// surface and the body is turned to lie along its normal.
			if (AttackTarget == null && Physics.Raycast(new Ray(transform.position, transform.forward), out hit, 10, mHitLayer)) {
				m_BombBody.rotation = Quaternion.LookRotation(hit.normal) * Quaternion.AngleAxis(90, Vector3.right);
			}

			// The lifetime check starts here, and LifeTime and mNextEmitTime restart so the flash
			// schedule counts from the moment of attachment.
			mCheckLifeTime = true;
			LifeTime = 0;
			mNextEmitTime = 0;
		}

		#endregion

		#region override function

		public override void SetData(int _userID, int _skItemID, string _skillID, float _lifeTime, Skillbase _linkSkill, int _weaponIndex, bool _isServerObject)
		{
			base.SetData(_userID, _skItemID, _skillID, _lifeTime, _linkSkill, _weaponIndex, _isServerObject);

			InitSetting ();
		}

		protected override void Update()
		{
			base.Update();

			//發亮
			if (mPar != null && LifeTime >= mNextEmitTime) {
				mPar.Emit(1);
				mNextEmitTime = LifeTime + mFlashGap;
			}

			// A deactivated attached object or a dead target destroys the bomb through SetHP(0).
			if (AttachObject != null && !AttachObject.activeInHierarchy) {
				SetHP(0);
			}

			if (AttackTarget != null && !AttackTarget.IsTargetAlive()) {
				SetHP(0);
			}

			if (AttackTarget != null) {
				//更新地雷姿態，依照目標法線
				var _follow = AttackTarget.TargetBody();
				var _target_head_pos = AttackTarget.TargetHead().position;
				m_BombBody.rotation = Quaternion.LookRotation(_follow.forward) * Quaternion.AngleAxis(90, Vector3.left);
				// The bomb body sits behind the target head along the target's facing, while the
				// item transform follows the target body's position.
				m_BombBody.position = _target_head_pos + _follow.rotation * new Vector3(0, 0, mOffset);
				transform.position = _follow.position;
			}
		}
			
		protected override void CheckMoveDistance() {

			if (!GameLogic.IsSingleMode ) return;

			base.CheckMoveDistance ();
		}

		protected override void OnTriggerEnterCallback(Collider _col)
		{
			if (!GameLogic.IsSingleMode) return;

			// Only layers in mHitLayer count. A player wins first, then a field item, then a skill
			// item, and any other hit clears both the target and the attached object.
			if ((mHitLayer & (1 << _col.gameObject.layer)) != 0) {
				NetworkFrame _net_frame = _col.GetComponent<NetworkFrame> ();
				if (_net_frame != null) {
					AttachObject = null;
					AttackTarget = CharacterStatus.Instance.Table [_net_frame.PlayerID];
					return;
				}

				FieldItem _field_item = _col.GetComponent <FieldItem>();
				if (_field_item != null) {
					AttachObject = _field_item.gameObject;
					AttackTarget = null;
					return;
				}

				SkillItemBase _item = _col.GetComponent<SkillItemBase>();
				if (_item != null) {
					// Lockable skill items become the target; all other skill items become the
					// attached object.
					ILockableTarget _turnover_item = _item as ILockableTarget;
					if (_turnover_item != null) {
						AttachObject = null;
						AttackTarget = _turnover_item;
					}
					else {
						AttachObject = _item.gameObject;
						AttackTarget = null;
					}
					return;
				}

				AttackTarget = null;
				AttachObject = null;
			}

		}

		protected override void SetTarget(ILockableTarget _target) {
			//碰撞到物體時，關閉子彈碰撞
			mGrenadeBullet.Recycle();
			AttachSetting ();
		}

        public override void Despawn()
		{
			base.Despawn();
			// Recycled again after base cleanup, so the bullet is returned even if SetTarget never
			// ran.
			mGrenadeBullet.Recycle ();
		}

		protected override void SendAttack()
		{
			MonoSingletonBase<SkillManager>.Instance.SkillShoot(UserID, SkillItemRID, SkillID, transform.position, transform.forward, ShootType.Explosion_Sphere, WeaponIndex);
		}
		#endregion
	}
}
