/*
 * Moves the skill object straight forward from its spawn point and sends a hit every 移動速度 units of
 * travel. It stops once it passes 影響長度 or once an obstacle lies between the start and the current
 * position. Init spawns the starting effect and sets the first hit distance.
 */
using UnityEngine;

namespace Ixvirex
{
	/// <summary>
	/// 貓王陣,逃跑大法
	/// </summary>
	public class SkillEx_MoveAttack : SkillExDetail
	{
		private float mNextDis;	//下次產生子物件的位置
		private bool mIsBlock;	// 是否撞牆

		public SkillEx_MoveAttack()
		{}

		public override void InitData( SkillExtension _skillEx , int _user , string _effect , int _wpIndex , string _skillID , SkillType _skillType , int _skItemID)
		{
			base.InitData( _skillEx , _user , _effect , _wpIndex , _skillID , _skillType , _skItemID);
			this.Init();
		}

		private void Init()
		{
			SpawnManager.Instance.SpawnUnit("effect/hit_effect" ,  this.mEffect, this.mTransform.position, this.mTransform.rotation, null, 30f);
			this.mNextDis = mRawData.移動速度;
			this.mIsBlock = false;
			this.mShootType = ShootType.Explosion_Sphere;
        }

		public override void Update()
		{
			base.Update();
			if( Time.time < this.mAttackStartTime ){ return; }

			// Speed is 影響長度 * 2 per second, so the full length is covered in about half a second
			// whatever its value.
			this.mTransform.position = this.mTransform.position + this.mTransform.forward * Time.deltaTime * this.mRawData.影響長度 * 2f ;

			float dist = Vector3.Distance( this.mTransform.position , this.mStartPos); 
			if( dist >= this.mNextDis )
			{
				// The line is cast from the start point with both ends raised 0.3 units. Once it
				// is blocked, no further hits are sent and the object despawns on this frame.
				if( Physics.Linecast( this.mStartPos + Vector3.up * 0.3f , this.mTransform.position + Vector3.up * 0.3f , LayerManager.SkillObstacleLayer ) ) this.mIsBlock = true;
				if( this.mIsBlock == false )
				{
					//送封包
					this.SendAttackRPC( this.mTransform.position , this.mTransform.forward );
					SpawnManager.Instance.SpawnUnit("effect/hit_effect", this.mEffect, this.mTransform.position, this.mTransform.rotation, null, 30f);
				}
				// Only one threshold advances per frame. With 移動速度 2 and 影響長度 6, hits are sent at
				// about 2, 4 and 6 units out, and the object despawns once it passes 6.
				this.mNextDis += this.mRawData.移動速度;
			}
			if( dist > this.mRawData.影響長度 || this.mIsBlock )
            {
				base.Despawn();
            }
		}
	}
}
