/*
 * Provides runtime debug shapes, a box and a capsule, that remove themselves after a set duration
 * and can switch their colliders on or off. JsonDataTool turns float arrays into Vector3,
 * Quaternion and Color values, falling back to a default when the array is too short. SDebugCube
 * and SDebugCapsule are serializable records whose float-array fields have the shape those
 * converters accept.
 */
using UnityEngine;
using Ixvirex;

namespace Ixvirex
{
	internal class DebugObject : MonoBehaviour
	{
		bool mDestoryNextFrame = false;
		/// <summary>
		/// A negative remaining time means no countdown: the object stays until Show gives it a
		/// duration.
		/// </summary>
		float mRemainTime = -1;

		public void Show(float _duration)
		{
			mRemainTime = _duration;
			// The new name keeps the old name and adds the duration and the time it was shown.
			name = string.Format("_______{0}, {1}, {2}", name, _duration, Time.time);
		}

		private void Update()
		{
			// Destruction happens on the frame after the countdown reaches zero, because the flag
			// is set at the end of the previous Update.
			if(mDestoryNextFrame) {
				DestroyImmediate(gameObject);
				return;
			}

			if(mRemainTime < 0) {
				return;
			}

			mRemainTime -= Time.deltaTime;
			mDestoryNextFrame = mRemainTime <= 0;
		}
	}

	internal class DebugObject_Capsule : DebugObject
	{
		public Transform Trans_UpperSphere;
		public Transform Trans_ButtomSphere;
		public Transform Trans_Cylinder;
		public CapsuleCollider Collider;

		public float Radius = 0.5f;
		public float Height = 1.5f;

		[ContextMenu("refresh")]
		public void Refresh()
		{
			// Example: Radius 0.5 and Height 1.5 give width 1 and cylinder Y scale (1.5 - 1) * 0.5
			// = 0.25, so the spheres sit at +0.25 and -0.25. A height below the diameter clamps
			// the scale to 0.
			float _width = Radius * 2;
			float _yScale = Mathf.Max((Height - Radius * 2) * 0.5f, 0);

			Trans_Cylinder.localScale = new Vector3(_width, _yScale, _width);
			Trans_UpperSphere.localScale = Trans_ButtomSphere.localScale = new Vector3(_width, _width, _width);

			Trans_UpperSphere.localPosition = new Vector3(0, _yScale, 0);
			Trans_ButtomSphere.localPosition = new Vector3(0, -_yScale, 0);
		}

		/// <summary>
		/// The collider gets the raw radius and height, while Refresh rebuilds the visible mesh
		/// from those same values.
		/// </summary>
		public void Set(float _r, float _h, bool _hit)
		{
			Radius = _r;
			Height = _h;
			Collider.radius = _r;
			Collider.height = _h;
			Collider.enabled = _hit;

			Refresh();
		}
	}

	internal class DebugObject_Cube : DebugObject
	{
		public BoxCollider Collider;

		public void Set(bool _hit)
		{
			Collider.enabled = _hit;
		}
	}

	public class JsonDataTool
	{
		public static Vector3 ToVector3(float[] _data)
		{
			Vector3 _result = Vector3.zero;
			// Arrays that are null or shorter than 3 give Vector3.zero.
			if(_data == null || _data.Length < 3) {
				return _result;
			}
			_result.x = _data[0];
			_result.y = _data[1];
			_result.z = _data[2];
			return _result;
		}

		public static Quaternion ToQuaternion(float[] _data)
		{
			Quaternion _result = Quaternion.identity;
			if(_data == null || _data.Length < 3) {
				return _result;
			}
			// Three values are read as Euler angles in degrees. Four or more are copied straight
			// into x, y, z and w without normalizing.
			if(_data.Length < 4) {
				_result.eulerAngles = ToVector3(_data);
			}
			else {
				_result.x = _data[0];
				_result.y = _data[1];
				_result.z = _data[2];
				_result.w = _data[3];
			}
			return _result;
		}

		public static Color ToColor(float[] _data)
		{
			Color _result = Color.white;
			if(_data == null || _data.Length < 3) {
				return _result;
			}
			_result.r = _data[0];
			_result.g = _data[1];
			_result.b = _data[2];
			// With only three values, alpha keeps the 1 from Color.white.
			if(_data.Length > 3) {
				_result.a = _data[3];
			}
			return _result;
		}
	}


	[System.Serializable]
	public class SDebugCube
	{
		public float[] center;
		public float[] size;
		public float[] orientation;
		public float[] color;
		public float duration;
		public bool hit;
	}

	[System.Serializable]
	public class SDebugCapsule
	{
		public float[] center;
		public float height;
		public float radius;
		public float[] orientation;
		public float duration;
		public float[] color;
		public bool hit;
	}
}
