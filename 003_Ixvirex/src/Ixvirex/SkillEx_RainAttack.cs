/*
 * Marks a circle on the ground, waits out the start delay, then spawns a light-column effect and
 * sends repeated vertical capsule hits at this point until its lifetime ends. Init shows an alert
 * sized to the 影響半徑 diameter for the length of the delay, colored by whether the user is a
 * teammate, and plays the hit sound. On the first active frame the column is shortened if a
 * ceiling is in the way, and that radius is cached for later frames.
 */
using UnityEngine;

namespace Ixvirex
{
	/// <summary>
	/// 地面光柱(在該區域產生光柱代表會有攻擊判定)
	/// </summary>
	public class SkillEx_RainAttack : SkillExDetail
	{
		private bool mIsRaining;	//是否已經生成下雨光柱
		private float mRainRadius;	//天花板調整後的光柱半徑

		public SkillEx_RainAttack()
		{}
			
		public override void InitData( SkillExtension _skillEx , int _user , string _effect , int _wpIndex , string _skillID , SkillType _skillType , int _skItemID)
		{
			base.InitData( _skillEx , _user , _effect , _wpIndex , _skillID , _skillType , _skItemID);
			this.Init();
		}

		private void Init()
		{
			AreaAlarmUnit areaAlarmObj = SpawnManager.Instance.SpawnUnit("effect/other_effect" , "EF_Hurt_Alert01", this.mTransform.position, Quaternion.identity, null, 30f) as AreaAlarmUnit ;
			areaAlarmObj.SetParam(mRawData.影響半徑 * 2f, this.mAttackDelay, MonoSingletonBase<CharacterStatus>.Instance.IsTeammate(this.mUser) ? AreaAlarmUnit.emColorType.Allay : AreaAlarmUnit.emColorType.Enemy);
			AudioMixerManager.Instance.PlaySound( this.mTransform.position , null , this.mRawData.擊中音效 , "sound/skill_sound" , "sound" , true , false);
			this.mIsRaining = false;

			//傷害與buff
			this.mNextAttackTime = Time.time;	//設定為即時
			this.mShootType = ShootType.Explosion_Capsule_Vertical;
		}

		public override void Update()
		{
			base.Update();
			if( Time.time < this.mAttackStartTime ){ return; }
			float radius = this.mIsRaining ? this.mRainRadius : this.mRawData.影響半徑;
			float rainHeight = 5f;
			if ( this.mIsRaining == false )
			{
				RaycastHit hit;
				// The ray goes up at most 影響半徑. If it hits an obstacle, the radius is limited to
				// just under the distance to that ceiling.
				if (Physics.Raycast(this.mTransform.position , Vector3.up , out hit , this.mRawData.影響半徑 , LayerManager.ObstacleLayer) == true)
				{
					radius = hit.distance - 0.05f;
				}

				// The effect is placed rainHeight below the adjusted top, while its scale still
				// uses the unadjusted 影響半徑 diameter.
				ParticleScalerUnit rainEffectObj = SpawnManager.Instance.SpawnUnit("effect/hit_effect" , this.mEffect, this.mTransform.position + Vector3.up * (radius - rainHeight) , mTransform.rotation, null, 30f) as ParticleScalerUnit ;
				this.mIsRaining = true;
				this.mRainRadius = radius;
				if (null != rainEffectObj) rainEffectObj.SetParam( this.mRawData.影響半徑 * 2f , this.mRawData.效果時間 * 0.001f);
			}
			
			if( Time.time >= this.mNextAttackTime )
			{
				// The hit center moves down by however much the ceiling shortened the radius. With
				// 影響半徑 4 and a ceiling 3 units up, radius becomes 2.95 and the center drops by
				// 1.05.
				this.SendAttackRPC( this.mTransform.position + Vector3.up * (radius - mRawData.影響半徑) , Vector3.down );
				mNextAttackTime = Time.time + this.mRawData.作用間隔 * 0.001f;
			}
			this.LifeTimeCheck();
		}
	}
}
