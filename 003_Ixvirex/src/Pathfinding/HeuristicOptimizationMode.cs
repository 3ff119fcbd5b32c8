using UnityEngine;
using System;

using Pathfinding;

namespace Pathfinding {
	/** Heuristic options.
	 * When calculating paths, the cost of a node is F = G+H.
	 */
	public enum HeuristicOptimizationMode {
		/// <summary>No optimization</summary>
		None = 0,

		/// <summary>
		/// Pivot points are picked at random.
		/// </summary>
		Random = 1,

		/// <summary>
		/// Pivot points are picked at random but kept spread out.
		/// </summary>
		RandomSpreadOut = 2,

		/// <summary>
		/// Pivot points are chosen by the user.
		/// </summary>
		Custom = 3,
	}
}
