/*
 * Provides the shared per-frame logic for skill objects hosted by SkillExtension, plus an area
 * variant that keeps hitting around a fixed point. SkillExDetail.InitData caches the owner, the
 * skill's Data_CharacterSkill row, and the spawn time and position, and works out when attacks may
 * begin. SkillEx_AreaAttack, SkillEx_MoveAttack and SkillEx_RainAttack each call base InitData
 * before their own Init, and their Update returns early until mAttackStartTime. SkillEx_AreaAttack
 * sends its first hit on the first eligible frame, repeats every 作用間隔 ms, spawns its visual effect
 * once, and despawns through LifeTimeCheck.
 */
using UnityEngine;

namespace Ixvirex
{
	public abstract class SkillExDetail : ISkillEx
	{
		protected int mUser;		//發射者
		protected int mWeaponIndex;	//武器位置
		protected SkillType mSkillType;		//技能類型
		protected int mSkillItemRID;	//技能道具唯一碼
		protected Data_CharacterSkill mRawData; 
		protected float mBornTime;	//道具生成時間
		protected ShootType mShootType;		//判定類型
		protected float mNextAttackTime;	//下次攻擊的時間
		protected float mAttackStartTime;	//第一次可攻擊的時間
		protected string mEffect = string.Empty; //武器效果
		protected string mSkillID = string.Empty;	// 技能ID
		protected Vector3 mStartPos = Vector3.zero; //初始位置

		/// <summary>
		/// Converts 延遲n秒出招 from milliseconds to seconds and treats zero or negative values as no
		/// delay; for example, 1500 gives 1.5.
		/// </summary>
		protected float mAttackDelay{ get{ return mRawData.延遲n秒出招 <= 0 ? 0 : mRawData.延遲n秒出招 * 0.001f; }} //第一次攻擊的延遲時間
		protected SkillExtension mSkillEx { get; set; }	// SkillExtensioni 物件
		protected Transform mTransform { get{return mSkillEx.transform;}}

		protected SkillExDetail()
		{}

		public virtual void InitData( SkillExtension _skillEx , int _user , string _effect , int _wpIndex , string _skillID , SkillType _skillType , int _skItemID)
		{
			this.mUser = _user;
			this.mEffect = _effect;
			this.mWeaponIndex = _wpIndex;
			this.mSkillID = _skillID;
			this.mSkillType = _skillType;
            this.mRawData = Data.CharacterSkill[_skillID];
			this.mSkillItemRID = _skItemID;
			this.mSkillEx = _skillEx;
			this.mStartPos = _skillEx.transform.position;
			this.mBornTime = Time.time;
			// mAttackDelay reads mRawData, so the row must be loaded before this start time is
			// computed.
			this.mAttackStartTime = Time.time + mAttackDelay;
		}

		public virtual void Update()
		{

		}

		// 物件存活時間倒數
		protected void LifeTimeCheck()
		{
			//時間到,刪除
			if ( Time.time > (this.mBornTime + this.mRawData.效果時間 * 0.001f + this.mAttackDelay) )
			{
				// Lifetime is 效果時間 ms counted from the delayed start rather than from birth. Born
				// at 10 s with 3000 ms and a 0.5 s delay, the object despawns on the first frame
				// after 13.5 s.
				Despawn();
			}
		}

		// 送出攻擊封包
		protected void SendAttackRPC(Vector3 _pos , Vector3 _dir)
		{
			// Only the client that maintains this user, or any client when the user is an AI,
			// sends the hit; every other client returns here without sending.
			if (GameLogic.IsMaintainByMine(this.mUser) == false && GameLogic.IsAI(this.mUser) == false)
			{
				return;
			}
			//sender,itemRID,mShootType,pos,dir_forward,skillID
			MonoSingletonBase<SkillManager>.Instance.SendSkillShoot( this.mUser , this.mSkillItemRID , _pos , _dir.normalized , this.mSkillID , this.mShootType , this.mWeaponIndex );
		}

		// 刪除物件
		protected void Despawn()
		{
			if( this.mSkillEx != null )	this.mSkillEx.Despawn();
			return;
		}
	}

	/// <summary>
	/// 毒霧,空間竊取
	/// </summary>
	public class SkillEx_AreaAttack : SkillExDetail
	{
		protected bool mIsEffectCreated;

		public SkillEx_AreaAttack()
		{}

		public override void InitData( SkillExtension _skillEx , int _user , string _effect , int _wpIndex , string _skillID , SkillType _skillType , int _skItemID)
		{
			base.InitData( _skillEx , _user , _effect , _wpIndex , _skillID , _skillType , _skItemID);
			this.Init();
		}

		private void Init()
		{
			//傷害與buff
			this.mNextAttackTime = Time.time;	//設定為即時
			this.mShootType = ShootType.Explosion_Sphere;
			this.mIsEffectCreated = false;
		}

		public override void Update()
		{
			base.Update();
			if( Time.time < this.mAttackStartTime ){ return; }

			if( Time.time >= this.mNextAttackTime )
			{
				//送封包
				this.SendAttackRPC( this.mTransform.position , this.mTransform.forward );
				// The next hit is scheduled from the current time, so with 作用間隔 500 the hits land
				// about every 0.5 s after the first.
				this.mNextAttackTime = Time.time + (this.mRawData.作用間隔 * 0.001f);
				if (false == this.mIsEffectCreated)
				{
					// The effect is spawned only with the first hit, and its own timer is set to
					// the full 效果時間, so it lasts as long as the area does.
					AutoDestroyUnit effectObj = SpawnManager.Instance.SpawnUnit("effect/hit_effect" , this.mEffect, this.mTransform.position, this.mTransform.rotation, null, 30f) as AutoDestroyUnit ;
					if (effectObj != null) effectObj.SetTimer(this.mRawData.效果時間 * 0.001f);			//設定刪除時間
					this.mIsEffectCreated = true;
				}
			}
			base.LifeTimeCheck();
		}
	}
}
