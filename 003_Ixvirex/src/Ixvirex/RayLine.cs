/*
 * Moves the end point to the hit position and, ten seconds after SetLine, despawns this object
 * through its SpawnUnit if it has one.
 */
using UnityEngine;

namespace Ixvirex
{
	public class RayLine : MonoBehaviour
	{
		[SerializeField] Transform m_EndPoint;

		private SpawnUnit mUnit = null;


		public void SetLine (Vector3 _startPos, Vector3 _hitPos)
		{
			if (m_EndPoint != null)
				m_EndPoint.position = _hitPos;

			if (mUnit == null)
				mUnit = GetComponent<SpawnUnit> ();

			Invoke ("Despawn", 10f);
		}

		void Despawn ()
		{
			if (mUnit == null)
				return;

			mUnit.Despawn ();
		}
	}
}
