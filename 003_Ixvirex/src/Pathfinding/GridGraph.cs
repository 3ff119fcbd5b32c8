using UnityEngine;

namespace Pathfinding {
	/// <summary>
	/// The shape used for collision checks on the grid.
	/// </summary>
	public enum ColliderType {
		Sphere,
		Capsule,
		Ray,
	}

	/// <summary>
	/// Number of neighbours for a single grid node.
	/// Determines which shape is used as a base for the nodes in the graph.
	/// The graph can use size 4 (square), 8 (square, diagonals) or 6 (hexagonal) modes.
	/// </summary>
	public enum NumNeighbours {
		/// <summary>
		/// Four is square only, Eight adds the diagonals, and Six is hexagonal.
		/// </summary>
		Four,
		Eight,
		Six
	}

	/// <summary>Direction to use as "up" for a grid graph</summary>
	public enum RayDirection {
		/// <summary>Connections will be in the up direction</summary>
		Up,
		/// <summary>Connections will be in the down direction</summary>
		Down,
		/// <summary>Connections will be in both directions (for backwards compatibility)</summary>
		Both
	}
}
