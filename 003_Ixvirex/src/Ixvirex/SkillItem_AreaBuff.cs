/*
 * A skill item that stays on its user, sends an area hit around the user's body at a fixed
 * interval, and renews a self buff each time. SetData fetches the Animator once, starts the
 * countdown at mAttackDelay, sets a 0.5 s despawn delay, and then sets up the layer and the
 * trigger collider. Update keeps the item at the user's effect root and stops counting once HP is
 * 0 or below. After each attempt it resets the countdown to 作用間隔 seconds.
 */
using UnityEngine;

namespace Ixvirex
{
	public class SkillItem_AreaBuff : SkillItemBase 
	{
        [SerializeField]
        protected Transform m_ScaleTarget;

        protected SphereCollider mCollider;
		protected float mCountDownNow;
		protected float mEffectRadius;
		protected Animator mAni;
		protected CharacterOperator mUserOp;

		public SkillItem_AreaBuff() {}

		public override void SetData(int _userID ,int _skItemID, string _skillID, float _lifeTime, Skillbase _linkSkill, int _weaponIndex, bool _isServerObject )
		{
			base.SetData( _userID , _skItemID ,_skillID , _lifeTime , _linkSkill , _weaponIndex , _isServerObject );
			if(mAni == null)
				mAni = this.gameObject.GetComponent<Animator>();
			this.mCountDownNow = mAttackDelay;
			this.mDespawnDelayTime = 0.5f;
			this.InitComponent();
		}

		protected override void Update()
		{
			base.Update();
			if(this.mUserOp != null)
				this.transform.position = this.mUserOp.EffectPt.Root.position;
			if (this.HP <= 0f) return ;
			this.mCountDownNow = Mathf.Max(0 , this.mCountDownNow - Time.deltaTime);
			if (this.mCountDownNow <= 0f) 
			{
				this.CheckSendAttack();
				this.mCountDownNow = this.RawData.作用間隔 * 0.001f;
			}
		}
		
		public override void DelayDespawn()
		{
			// The fade-out trigger is set only when the Animator defines a FadeOut trigger
			// parameter.
			if(this.mAni != null && mAni.ContainsParam("FadeOut", AnimatorControllerParameterType.Trigger))mAni.SetTrigger("FadeOut");
			base.DelayDespawn();
		}
	
		protected virtual void InitComponent()
		{
			this.mEffectRadius = this.RawData.影響半徑;
			this.mUserOp = MonoSingletonBase<CharacterStatus>.Instance.GetPlayerOperator(UserID);
			// The layer follows the team: teammates' items use the player bullet layer, and all
			// others use the enemy bullet layer.
			if (MonoSingletonBase<CharacterStatus>.Instance.IsTeammate(this.UserID)) this.gameObject.layer = LayerManager.PlayerBulletLayerValue;
			else this.gameObject.layer = LayerManager.EnemyBulletLayerValue;
			this.SetCollider();
		}

		protected virtual void SetCollider()
		{
			if (this.mCollider == null) this.mCollider = this.gameObject.AddComponent<SphereCollider>();
			this.mCollider.isTrigger = true;
			this.mCollider.radius = this.mEffectRadius;
            // The visual scale is the diameter, twice the collider radius.
            if (m_ScaleTarget != null) m_ScaleTarget.localScale = Vector3.one * this.mEffectRadius * 2;
        }

		protected virtual void EnsureSelfBuff()
		{
			// The buff lasts one interval plus 0.1 s so it is renewed before it runs out. With
			// 作用間隔 1000 it lasts 1.1 s and is reapplied every 1 s.
			MonoSingletonBase<BuffManager>.Instance.SetPlayerBuff(this.UserID, this.UserID, this.RawData.自身buff , this.RawData.作用間隔 * 0.001f + 0.1f);
		}

		protected virtual void CheckSendAttack()
		{
			// Items with no controlling master skip both the hit and the buff.
			if (this.mController == emControlMaster.None) return ;
			Vector3 pos = CharacterStatus.Instance.GetPlayerOperator(this.UserID).RoleBodyPt.position;
			MonoSingletonBase<SkillManager>.Instance.SendSkillShoot(this.UserID, this.SkillItemRID, pos , this.transform.forward, this.SkillID, ShootType.Explosion_Sphere, this.WeaponIndex);
			this.EnsureSelfBuff();
			return ;
		}
	}
}
