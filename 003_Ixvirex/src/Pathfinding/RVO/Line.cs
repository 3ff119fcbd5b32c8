using UnityEngine;
namespace Pathfinding.RVO
{
	/// <summary>
	/// A linear constraint in the form a*x+b*y \leq e.
	/// In 2D RVO, linear constraints are used as boundaries for the ClearPath linear program.
	/// @see RVO::Plane
	/// </summary>
	public struct Line
	{
		/// <summary>
		/// A point on the line.
		/// @see direction
		/// </summary>
		public Vector2 point;

		/// <summary>
		/// Direction of the line.
		/// If this value is normalized the RVO algorithm will perform better, but normalization is not required.
		/// </summary>
		public Vector2 dir;
	}
}
