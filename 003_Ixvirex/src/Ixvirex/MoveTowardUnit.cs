/*
 * Steers a pooled unit toward a followed Transform or a fixed point, turning at a capped rate and
 * moving along its facing each frame. It despawns on arrival, on an obstacle hit when checking is
 * on, or after 10 s. Despawn spawns the disappear effect, passes the final position to the
 * callback and clears the target.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Ixvirex
{
	public class MoveTowardUnit : SpawnUnit{
		Transform mMoveTarget;
		float mMoveSpeed;
		float mRotSpeed;
		float mAccelerate;
		bool mCheckObscale;
		Vector3 mMoveTargetPos = Vector3.zero;
		/// <summary>
		/// Default mask for the obstacle check. SetDetectLayer replaces it on the two bullet layers
		/// and leaves it untouched on any other layer.
		/// </summary>
		int mDetectLayer = LayerManager.ObstacleLayer;
		float mCheckDistance = 1;
		[SerializeField]
		string m_DisappearEffect=string.Empty;

		UnityAction<Vector3> mDespawnCallBack;

		bool mIsSetPos = false;

		public void SetTargetTrans(Transform _target,
			float _rotSpeed = 350.0f, 
			float _moveSpeed = 5.0f,  
			float _accelerate = 0.5f, 
			float _checkDistance = 1.0f, 
			bool _checkObscale = false)
		{
			mIsSetPos = false;
			mMoveTarget = _target;
			mRotSpeed = _rotSpeed;
			mMoveSpeed = _moveSpeed;
			mAccelerate = _accelerate;
			mCheckDistance = _checkDistance;
			mCheckObscale = _checkObscale;
			// Starts a 10 s lifetime timer; Despawn calls CancelInvoke so the timer cannot fire
			// later on a reused instance.
			Invoke("Despawn",10.0f);
		}

		public void SetTargetTrans(Vector3 _targetPos,
			float _rotSpeed = 350.0f, 
			float _moveSpeed = 5.0f,  
			float _accelerate = 0.5f, 
			float _checkDistance = 1.0f, 
			bool _checkObscale = false)
		{
			mIsSetPos = true;
			mMoveTargetPos = _targetPos;
			mRotSpeed = _rotSpeed;
			mMoveSpeed = _moveSpeed;
			mAccelerate = _accelerate;
			mCheckDistance = _checkDistance;
			mCheckObscale = _checkObscale;
			Invoke("Despawn",10.0f);
		}

		public void SetDespawnCallBack(UnityAction<Vector3> _callBack){
			mDespawnCallBack = _callBack;
		}

		public void SetDetectLayer(){
			if(gameObject.layer == LayerManager.PlayerBulletLayerValue){
				mDetectLayer = LayerManager.CameraObstacleLayer | LayerManager.EnemyLayer;
			}
			else if(gameObject.layer == LayerManager.EnemyBulletLayerValue){
				mDetectLayer = LayerManager.CameraObstacleLayer | LayerManager.PlayerLayer;
			}

		}

		protected override void Awake(){
			base.Awake();
			if(!string.IsNullOrEmpty( m_DisappearEffect ) ){
				GameLogic.Instance.StartCoroutine( SpawnManager.Instance.PreSpawnUnit_co("effect/hit_effect", m_DisappearEffect, 1, 1) );
			}
		}

		protected override void Update(){
			base.Update();
			UpdateMoving();
		}

		public override void Despawn(){
			base.Despawn();
			CancelInvoke();

			SpawnManager.Instance.SpawnUnit("effect/hit_effect",m_DisappearEffect,transform.position,transform.rotation,null, 30.0f);
			if(mDespawnCallBack != null){
				mDespawnCallBack(transform.position);
			}
			mDespawnCallBack =null;
			mMoveTarget = null;
			mMoveTargetPos = Vector3.zero;
		}

		void UpdateMoving(){
			if(!mIsSetPos && mMoveTarget == null){
				return;
			}
			// Vector3.zero counts as no target, so a fixed target exactly at the world origin is
			// never pursued; Despawn resets the point to zero, which halts movement.
			if(mIsSetPos && mMoveTargetPos == Vector3.zero){
				return;
			}


			Vector3 targetPos = mIsSetPos ? mMoveTargetPos : mMoveTarget.position;

			Quaternion lookRotation = Quaternion.LookRotation( targetPos - transform.position);
			// Turning is capped per second; e.g. 350 at 60 fps allows about 5.8 degrees a frame.
			transform.rotation = Quaternion.RotateTowards(transform.rotation, lookRotation ,  mRotSpeed * Time.deltaTime);

			float moveDistance = mMoveSpeed* Time.deltaTime;
			Vector3 moveTargetPosition = transform.position + transform.rotation * Vector3.forward  * moveDistance; 
			RaycastHit hit;
			if(mCheckObscale ==true  && Physics.Linecast(transform.position, moveTargetPosition , out hit, mDetectLayer ) ){
				// The stop point is pulled back toward the start by 1% of this frame's step, e.g.
				// 0.001 for a 0.1 step. This leaves the unit just in front of the hit surface.
				moveTargetPosition = hit.point + (transform.position- moveTargetPosition) *0.01f;
				transform.position = moveTargetPosition;
				Despawn();
				return;
			} else {
				transform.position = moveTargetPosition;
			}
				
			if(Vector3.Distance(transform.position, targetPos) < mCheckDistance){
				Despawn();
			}

			// Speed grows by mAccelerate each frame, not per second, while one frame's step is
			// shorter than mCheckDistance; e.g. speed 5 at 60 fps steps about 0.083, so it keeps
			// accelerating.
			if(moveDistance < mCheckDistance ){
				mMoveSpeed += mAccelerate ;
			}
		}
	}
}
