using UnityEngine;
namespace Pathfinding.Voxels
{
	/// <summary>
	/// Final output from the Voxelizer.
	/// Consists of a number of vertices and triangles indices into those.
	/// </summary>
	public struct VoxelMesh
	{
		/// <summary>Vertices in XZY tuples.</summary>
		public Int3[] verts;

		/// <summary>Vertices indices, 3 per triangle</summary>
		public int[] tris;
	}
}
