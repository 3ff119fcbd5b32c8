/*
 * Declares four Linecast overloads between two points, each adding one argument: a GraphNode hint,
 * then an out GraphHitInfo, then a trace list.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Pathfinding {
	/** Represents a graph that supports raycasting.
	  */
	public interface IRaycastableGraph {
		bool Linecast (Vector3 start, Vector3 end);
		bool Linecast (Vector3 start, Vector3 end, GraphNode hint);
		bool Linecast (Vector3 start, Vector3 end, GraphNode hint, out GraphHitInfo hit);
		bool Linecast (Vector3 start, Vector3 end, GraphNode hint, out GraphHitInfo hit, List<GraphNode> trace);
	}
}
