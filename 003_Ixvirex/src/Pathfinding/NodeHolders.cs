using UnityEngine;
using Pathfinding;

namespace Pathfinding {

	/// <summary>
	/// Gives a navmesh access to vertices packed per tile.
	/// </summary>
	public interface INavmeshHolder {
		/// <summary>
		/// Returns a vertex as an Int3, in integer world coordinates.
		/// </summary>
		Int3 GetVertex (int i);
		/** Index of a vertex inside a tile in the VertexArray.
		 * Note: not V3 compatible (vertex arrays are packed per tile) */
		int GetVertexArrayIndex (int index);
		/** Tile at index with tile coordinates */
		void GetTileCoordinates (int tileIndex, out int x, out int z);
	}

	/// <summary>
	/// Walks over the nodes; the cancelable delegate returns false to stop.
	/// </summary>
	public interface INavmesh {
		void GetNodes (GraphNodeDelegateCancelable del);
	}
}
