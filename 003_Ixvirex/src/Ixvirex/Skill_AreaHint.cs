/*
 * Base for ground-targeted skills. While the button is held and the skill can be used, each update
 * casts from the camera to find a ground point, then moves a reused alarm ring there and stores
 * its position in mUsePos for subclasses. When either condition stops holding, the ring is
 * despawned.
 */
using UnityEngine;

namespace Ixvirex
{
	public abstract class Skill_AreaHint : Skillbase
	{
		protected Vector3 mUsePos;
		private AreaAlarmUnit mAlarmUnit;

		
		public Skill_AreaHint()
		{
		
		}
	
		public Skill_AreaHint(SkillData _data) : base(_data) 
		{
						
		}
		
		public override void UpdateSkill()
		{
			base.UpdateSkill();

			if (mIsPressingButton && CanUseSkill())
			{
				var camTrans = MonoSingletonBase<CameraControlManager>.Instance.CachedTrans;
				var forward = camTrans.forward;
				// Clamping y to zero or below stops the aim ray from ever pointing above the
				// horizon.
				forward.y = Mathf.Min(0, forward.y);

				var ray = new Ray(camTrans.position, forward);
				Vector3 center = Vector3.zero;
								
				// Unity's pitch is 0–360. When the camera looks up, the angle is 360 minus the
				// pitch, which is positive; when it looks down, it is minus the pitch. For
				// example, with DetectRadius 10, looking down 30° gives -30 * 0.2 = -6, so the
				// range is 4.
				var angle = Vector3.Dot(Vector3.up, camTrans.forward) > 0 ? 360 - camTrans.rotation.eulerAngles.x : -Mathf.Abs(camTrans.rotation.eulerAngles.x);
				angle *= 0.2f;
				float rayMaxDistance = SData.DetectRadius + angle;

				LayerMask layerMask = LayerManager.DefaultLayer;				

				RaycastHit hit;
				if (Physics.Raycast(ray, out hit, rayMaxDistance, layerMask))
				{
					// The point is lifted 0.05 above the hit surface.
					center = hit.point + Vector3.up * 0.05f;
				}
				else
				{
					center = ray.GetPoint(rayMaxDistance);
				}

				var playerObj = MonoSingletonBase<CharacterStatus>.Instance.GetPlayerObj(mUser);
				var playerPos = playerObj.transform;
				float playerHeight = playerPos.position.y;

				// A second ray is cast straight down from the chosen point to snap it to the
				// floor. If nothing is below, the point is set to the player's height.
				if(Physics.Raycast(center, Vector3.down, out hit, float.MaxValue, layerMask) )
				{
					center = hit.point + Vector3.up * 0.05f;
				}
				else
				{
					center = new Vector3(center.x, playerHeight, center.z);
				}


				if (mAlarmUnit == null)
				{
					// Spawned once and reused on later updates, until it is despawned.
					mAlarmUnit = SpawnManager.Instance.SpawnUnit("effect/other_effect", "EF_Hurt_Alert01", center, Quaternion.identity, null, 30f) as AreaAlarmUnit;
				}

				mAlarmUnit.transform.position = center;
				mAlarmUnit.transform.rotation = Quaternion.identity;
				// The radius is doubled before it is passed to SetParam.
				float radius = SData.Radius * 2f;
				mAlarmUnit.SetParam( radius, 1000f, AreaAlarmUnit.emColorType.Neutral);
				
				mUsePos = mAlarmUnit.transform.position;
			}
			else if (mAlarmUnit != null)
			{
				mAlarmUnit.Despawn();
				mAlarmUnit = null;
			}
		}
	}
}
