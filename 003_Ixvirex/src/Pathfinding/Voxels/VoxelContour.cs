using UnityEngine;
namespace Pathfinding.Voxels
{
	/// <summary>
	/// Holds polygonal contours of tiles in a polygon world.
	/// This is the 2D equivalent of the VoxelMesh class.
	/// </summary>
	public struct VoxelContour
	{
		/// <summary>Number of vertices in the 'verts' array</summary>
		public int nverts;

		/// <summary>Raw vertex data for the contour which is yet to be simplified</summary>
		public int[] verts;

		/// <summary>Simplified vertex data for the contour</summary>
		public int[] rverts;

		/// <summary>Region which this contour belongs to</summary>
		public int reg;

		/// <summary>Area type which this contour belongs to</summary>
		public int area;
	}
}
