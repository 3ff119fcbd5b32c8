/*
 * Pushes the ragdoll body nearest to a hit point away from it by setting that body's velocity
 * directly.
 */
using UnityEngine;

namespace Ixvirex
{
	public class CharacterRagDoll : MonoBehaviour
	{
		[SerializeField]
		private Rigidbody[] mRigidbodyList;

		public Rigidbody[] RigidbodyList { get { return mRigidbodyList; } }
		public void AddForce(Vector3 _hit, float _impluse)
		{
			if (mRigidbodyList == null || mRigidbodyList.Length == 0)
				return;
			// If the first slot is empty the search starts from 100, so only a body closer than
			// that can be chosen.
			float result_distance = 100;
			Rigidbody chooseRigidbody = mRigidbodyList[0];
			if (chooseRigidbody != null)
			{
				result_distance = Vector3.Distance(_hit, chooseRigidbody.transform.position);
			}
			for (int i = 0; i < mRigidbodyList.Length; i++)
			{
				if (mRigidbodyList[i] == null)
					continue;
				float distance = Vector3.Distance(_hit, mRigidbodyList[i].transform.position);
				if (distance < result_distance)
				{
					result_distance = distance;
					chooseRigidbody = mRigidbodyList[i];
				}
			}
			Vector3 dir = (chooseRigidbody.transform.position - _hit).normalized;
			// Forcing y to 1 after normalising adds a fixed upward part: a body 2 units ahead of
			// the hit along z gives dir (0,1,1), and with _impluse 5 the velocity becomes (0,5,5).
			dir.y = 1;
			chooseRigidbody.velocity = dir * _impluse;
		}
	}
}
