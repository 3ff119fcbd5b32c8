using UnityEngine;

namespace Pathfinding 
{
	/// <summary>Handler for graph node events</summary>
	public delegate void GraphNodeDelegate (GraphNode node);
	/// <summary>Handler for cancelable graph node events</summary>
	public delegate bool GraphNodeDelegateCancelable (GraphNode node);
}
