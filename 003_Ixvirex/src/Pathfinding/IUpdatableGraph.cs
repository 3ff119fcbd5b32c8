using UnityEngine;

namespace Pathfinding {
	/** Interface for graphs that supports updating them with a Pathfinding.GraphUpdateObject.
	 */
	public interface IUpdatableGraph {
		/// <summary>
		/// Applies the update to the graph area.
		/// </summary>
		void UpdateArea (GraphUpdateObject o);
		/// <summary>
		/// Called before UpdateArea to set up the update.
		/// </summary>
		void UpdateAreaInit (GraphUpdateObject o);
		/// <summary>
		/// Reports whether the update can run asynchronously, and on which thread.
		/// </summary>
		GraphUpdateThreading CanUpdateAsync (GraphUpdateObject o);
	}
}
