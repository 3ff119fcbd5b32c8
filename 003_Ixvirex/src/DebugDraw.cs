/*
 * Declares static drawing calls for lines, rays, spheres, cubes, capsules and swept sphere or
 * capsule shapes, each taking a duration and a color, plus a Clear call and a gizmo callback. The
 * shown bodies of all of these methods are empty, so each call returns without drawing or storing
 * anything.
 */
using UnityEngine;

public sealed class DebugDraw
{
#region Singleton
	/// <summary>
	/// Backing field for the lazily created instance; it stays null until the Singleton getter is
	/// first read.
	/// </summary>
	private static DebugDraw singleton = null;
	/// <summary>
	/// Creates the instance on first read and returns the same object on every later read.
	/// </summary>
	private static DebugDraw Singleton
	{
		get
		{
			if (singleton == null)
				singleton = new DebugDraw();
			return singleton;
		}
	}
#endregion

#region Public methods
	public static void DrawLine(Vector3 from, Vector3 to, float duration, Color color)
	{
	}
	public static void DrawLine(Vector3 from, Vector3 direction, float distance, float duration, Color color)
	{
	}
	public static void DrawRay(Ray ray, float duration, Color color)
	{
	}
	public static void DrawRay(Vector3 position, Vector3 direction, float duration, Color color)
	{
	}
	public static void DrawSphere(Vector3 position, float radius, float duration, Color color)
	{
	}
	public static void DrawSphereRay(Vector3 position, float radius, Vector3 direction, float distance, float duration, Color color)
	{
	}
	public static void DrawCube(Vector3 position, Vector3 size, float duration, Color color)
	{
	}
	public static void DrawCapsule(Vector3 top, Vector3 bottom, float radius, float duration, Color color)
	{
	}
	public static void DrawCapsuleRay(Vector3 top, Vector3 bottom, float radius, Vector3 direction, float distance, float duration, Color color)
	{
	}
	public static void Clear()
	{
	}
#endregion

#region Private methods
	void OnDrawGizmos()
	{
	}
#endregion

#region Private types
	/// <summary>
	/// One value per shape the public drawing calls accept, with the swept variants kept apart from
	/// their plain shapes.
	/// </summary>
	public enum GeometryType
	{ // See Gizmos
		Ray,
		Line,
		Cube,
		Sphere,
		Capsule,
		SphereRay,
		CapsuleRay
	}
#endregion
}
