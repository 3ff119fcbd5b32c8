/*
 * Every frame turns this object so its forward axis points opposite the camera's forward, with the
 * camera's up. It can also first place the object just past the near clip plane. Awake falls back
 * to Camera.main.
 */
using UnityEngine;

public class Billboard_2D : MonoBehaviour {
	public Camera m_Camera;
	public bool PositionInFrontOfCamera = false;
	public float Offset = 0.001f ;

	void Awake(){
		if(m_Camera == null){
			m_Camera = Camera.main;
		}
	}

	void Update () {
		if(m_Camera != null){
			Vector3 forward = m_Camera.transform.forward;
			forward.Normalize();
			if( PositionInFrontOfCamera == true ){
				transform.position = m_Camera.transform.position + forward * (m_Camera.nearClipPlane + Offset );
			}

			transform.LookAt( transform.position + m_Camera.transform.rotation * Vector3.back, m_Camera.transform.rotation * Vector3.up);  
		}
	}
}
