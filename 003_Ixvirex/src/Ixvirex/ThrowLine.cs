/*
 * Lays a list of bone transforms along a projectile arc and stops them at the first obstacle.
 * SetThrowLine splits the lifetime into one equal time step per bone and places bone i at the arc
 * position for time step × i. It line-casts each segment toward the next point on the attack hit
 * layer. After a hit, every later bone is snapped to the hit point. The end mark sits on the last
 * bone and faces the hit normal, or straight up when nothing was hit.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Ixvirex
{
	public class ThrowLine : SpawnUnit
	{
		[SerializeField] List<Transform> m_BonePoints;

		[SerializeField] Transform m_EndMark;


		private float Gforce = -9.8f;


		public void SetThrowLine (Vector3 _startPos, Quaternion _rotation, Vector3 _initSpeed, float _lifeTime, float _gForce = -9.8f)
		{
			if (m_BonePoints == null || m_BonePoints.Count == 0)
				return;

			// Stored before any points are computed, because GetThrowPoint reads Gforce.
			Gforce = _gForce;

			// Example: a lifetime of 2 with 4 bones gives steps of 0.5 and bone times 0, 0.5, 1
			// and 1.5. The last bone sits one step before the full lifetime.
			float _delta = _lifeTime / m_BonePoints.Count;

			// 標點
			RaycastHit _hit = new RaycastHit ();
			for (int i = 0; i < m_BonePoints.Count; i++) {
				float _time = _delta * i;
				Vector3 _point = GetThrowPoint (_startPos, _time, _initSpeed);
				Vector3 _next = GetThrowPoint (_startPos, Mathf.Min (_lifeTime, _time + _delta), _initSpeed);

				// Uses the hit found on the previous segment, so from the bone after a hit onward
				// all bones collapse onto that point.
				if (_hit.collider != null) {
					m_BonePoints [i].position = _hit.point;
				} else {
					m_BonePoints [i].position = _point;
					_hit = HasWall (_point, _next);
				}
				m_BonePoints [i].rotation = _rotation;
			}


			// 標尾
			if (m_EndMark != null) {
				m_EndMark.position = m_BonePoints [m_BonePoints.Count - 1].position;

				if (_hit.collider != null) {
					m_EndMark.rotation = Quaternion.LookRotation (_hit.normal);
				} else {
					m_EndMark.rotation = Quaternion.LookRotation (Vector3.up);
				}
			}
		}


		/// <summary>
		/// 判斷是否有擋路 
		/// </summary>
		RaycastHit HasWall (Vector3 _startPos, Vector3 _endPos)
		{

			// A default RaycastHit has a null collider, so when Linecast finds nothing the caller
			// sees no hit.
			RaycastHit _hitInfo = new RaycastHit ();
			// 判斷特定障礙物
			Physics.Linecast (_startPos, _endPos, out _hitInfo, (int)LayerManager.AttackHitLayer);
			return _hitInfo;
		}


		/// <summary>
		/// 取得拋物線上的某個時間點的位置
		/// </summary>
		Vector3 GetThrowPoint (Vector3 _startPos, float _goTime, Vector3 _initSpeed)
		{
			Vector3 _horSpeed = _initSpeed;
			_horSpeed.y = 0;

			float _verSpeed = _initSpeed.y;

			Vector3 _horPoint = _startPos + _horSpeed * _goTime;
			_horPoint.y = 0;
			// Vertical position follows y0 + vy·t + ½·g·t², while horizontal motion is linear in
			// time. For example, vy 5, g −9.8 and t 1 give y0 + 0.1.
			float _verPoint = _startPos.y + _verSpeed * _goTime + 0.5f * Gforce * (_goTime * _goTime);

			Vector3 _curThroePoint = new Vector3 (_horPoint.x, _verPoint, _horPoint.z);
			return _curThroePoint;
		}
	}
}
