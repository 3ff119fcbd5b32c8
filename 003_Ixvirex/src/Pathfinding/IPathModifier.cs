using UnityEngine;

namespace Pathfinding {
	/// <summary>
	/// A path post-processor; Order decides the order in which modifiers run.
	/// </summary>
	public interface IPathModifier {

		/// <summary>
		/// Modifiers run in order of this value.
		/// </summary>
		int Order { get; }

		/**
		 * Called before PerformModifications if this object is a part of a Seeker object.
		 */
		void PreProcess (Path p);

		/**
		 * Called when the Seeker has calculated a path.
		 */
		void Apply (Path p);
	}
}
