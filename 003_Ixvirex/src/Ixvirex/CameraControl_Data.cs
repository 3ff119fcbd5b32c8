/*
 * Serializable camera presets for a role: each pose or action gets a direction and distance pair,
 * and three plain distances are kept for the firing stances. Both classes only hold data, with
 * defaults that can be edited in the inspector.
 */
using UnityEngine;

namespace Ixvirex
{
    [System.Serializable]
	public class csCameraMovementPoint
	{
		/// <summary>
		/// The default directions are not normalized: z is -1 with small x and y components.
		/// </summary>
		public Vector3 Direction;

		public float Distance;
	}

	[System.Serializable]
	public class csRoleCameraData
	{
		/// <summary>
		/// 觀測鏡頭是否會各別控制視角
		/// </summary>
		public bool m_SpecialActionCam;

		/// <summary>
		/// m_SpecialSkill, m_DodgeAction and m_ClimbAction below start with exactly these values,
		/// so they differ from normal idle only once edited.
		/// </summary>
		public csCameraMovementPoint m_NormalIdle = new csCameraMovementPoint()
		{
			Direction = new Vector3(0.25f, -0.07f, -1f),
			Distance = 3.2f,
		};
		public csCameraMovementPoint m_CrouchIdle = new csCameraMovementPoint()
		                                                                          {
			Direction = new Vector3(0f, -0.1f, -1f),
			Distance = 2.5f,
		};

		/// <summary>
		/// The two wall presets share the 2.1 distance, but their x components differ in size as
		/// well as sign (0.35 against -0.45).
		/// </summary>
		public csCameraMovementPoint m_WallRightIdle = new csCameraMovementPoint()
		{
			Direction = new Vector3(0.35f, -0.1f, -1f),
			Distance = 2.1f,
		};
		public csCameraMovementPoint m_WallLeftIdle = new csCameraMovementPoint()
		{
			Direction = new Vector3(-0.45f, -0.1f, -1f),
			Distance = 2.1f,
		};

		public csCameraMovementPoint m_SpecialSkill = new csCameraMovementPoint() {
			Direction = new Vector3(0.25f, -0.07f, -1f),
			Distance = 3.2f,
		};
		public csCameraMovementPoint m_DodgeAction = new csCameraMovementPoint() {
			Direction = new Vector3(0.25f, -0.07f, -1f),
			Distance = 3.2f,
		};
		public csCameraMovementPoint m_ClimbAction = new csCameraMovementPoint() {
			Direction = new Vector3(0.25f, -0.07f, -1f),
			Distance = 3.2f,
		};

		/// <summary>
		/// 站姿射擊的數值
		/// </summary>
		public float m_StandFireDistance = 1.75f;

		/// <summary>
		/// 貼牆射擊的數值
		/// </summary>
		public float m_WallFireDistance = 0.5f;

		/// <summary>
		/// 蹲姿射擊的數值
		/// </summary>
		public float m_CrouchFireDistance = 0.5f;

	}
}
