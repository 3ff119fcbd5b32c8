namespace Pathfinding.Util
{
	/// <summary>
	/// Interface which triggers special behaviour for objects pooled with the ObjectPool. Used in the same way as the Unity-defined interfaces for special behaviour. @see http://docs.unity3d.com/Documentation/ScriptReference/MonoBehaviour.OnDisable.html.
	/// </summary>
	public interface IAstarPooledObject
	{
		/// <summary>
		/// Called when the object is handed back to the pool, so it must leave no state that the
		/// next user of the object would see.
		/// </summary>
		void OnEnterPool();
	}
}
