/*
 * Rotates m_RotateTrans every frame by RotateAngle degrees per second times Speed, and does
 * nothing while no transform is set.
 */
using UnityEngine;

public class AutoSpin : MonoBehaviour
{
	[SerializeField]
	private Transform m_RotateTrans = null;
	public Vector3 RotateAngle = Vector3.zero;
	public float Speed = 1;

	// Update is called once per frame
	void Update()
	{
		if (m_RotateTrans != null)
		{
			m_RotateTrans.Rotate(RotateAngle * Time.deltaTime * Speed);
		}
	}
}
