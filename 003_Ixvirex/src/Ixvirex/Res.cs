/*
 * Static helpers over Unity's Resources API that load an asset or prefab by path and can
 * instantiate it under a parent. A missing asset gives null, and InstantiatePrefab also logs an
 * error in that case.
 */
using UnityEngine;
using System;

namespace Ixvirex
{
	public class Res : MonoBehaviour
	{
		//! Load a asset by key name.
		public static T Load<T>( string _key ) where T : UnityEngine.Object
		{
			return Resources.Load<T>( _key );
		}
		//! Load and instantiate a asset by key name.
		public static T Instantiate<T>( string _key ) where T : UnityEngine.Object
		{
			T obj = Load<T>( _key );
			if (obj != null) {
				return GameObject.Instantiate<T> (obj);
			}
			return null;
		}
		public static ResourceRequest LoadAsyc<T>( string _key ) where T : UnityEngine.Object
		{
			return Resources.LoadAsync<T>( _key );
		}
		public static GameObject GetPrefab( string _key )
		{
			return Load<GameObject>(_key);
		}

		public static GameObject InstantiatePrefab( string _key, GameObject _targetRoot = null )
		{
			var obj = GetPrefab (_key);
			if (obj == null) {
				DebugHelper.LogErrorFormat ("obj == null in InstantiatePrefab : {0}", _key);
				return null;
			}

			if (_targetRoot != null) {
				// InstantiateTo is used to parent the copy under _targetRoot.
				return obj.InstantiateTo (_targetRoot);
			} else {
				return GameObject.Instantiate (obj) as GameObject;
			}
		}
		public static GameObject InstantiatePrefab( string _key, Transform _targetRootTrans )
		{
			// _targetRootTrans is dereferenced without a check, so it must not be null; to
			// instantiate with no parent, call the GameObject overload with null instead.
			return InstantiatePrefab( _key, _targetRootTrans.gameObject);
		}
		public static T InstantiateComponent<T>( string _key, GameObject _targetRoot = null ) where T : Component
		{
			var obj = InstantiatePrefab (_key, _targetRoot);
			if (obj != null) {
				// Also returns null when the prefab has no component of type T.
				return obj.GetComponent<T> ();
			}
			return null;
		}
	}
}
