/*
 * Every frame aligns this object's forward and up with the camera's, optionally placing it just
 * past the near clip plane first; a missing camera is taken from Camera.main and that frame is
 * skipped.
 */
using UnityEngine;

/// <summary>
/// The billboard 3d.
/// </summary>
public class Billboard_3D :MonoBehaviour
{
	public bool PositionInFrontOfCamera = false;
	public float Offset = 0.001f ;
	public Camera TargetCam;
	
	void Update ()
	{
		if(TargetCam == null )
		{
			TargetCam = Camera.main;
			return;
		}
		
		Vector3 forward = TargetCam.transform.forward;
		forward.Normalize();
		if( PositionInFrontOfCamera == true )
		{
			transform.position = TargetCam.transform.position + forward * (TargetCam.nearClipPlane + Offset );
		}

		transform.LookAt( TargetCam.transform.position + TargetCam.transform.rotation * Vector3.forward, TargetCam.transform.rotation * Vector3.up);
	}
}
