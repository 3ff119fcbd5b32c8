/*
 * GD_LockEffect follows a lock target's position every frame and deactivates its own object when
 * it has no target. Once inactive, its Update no longer runs. TargetLockManager keeps two
 * ResourceStream tables, one for main and one for sub lock effects. Each table is built on first
 * access with a factory that instantiates the matching prefab and makes sure the clone carries a
 * GD_LockEffect. The manager also subscribes to CameraControlManager.Event_LockTarget in Awake and
 * unsubscribes in OnDestroy.
 */
using UnityEngine;

namespace Ixvirex
{
	public class GD_LockEffect : MonoBehaviour
	{
		Transform mLockTarget = null;

		void Awake ()
		{

		}

		void OnDestroy ()
		{

		}

		void Update ()
		{
            if (mLockTarget != null)
            {
                transform.position = mLockTarget.position;
            }
            else
            {
                if (gameObject.activeSelf)
                {
                    gameObject.SetActive (false);
                }
            }
		}
	}


	public class TargetLockManager : MonoBehaviour
	{
		[SerializeField] GameObject mMainLockTargetPerfab;

		[SerializeField] GameObject mSubLockTargetPerfab;


		protected ResourceStream<GD_LockEffect> mMainLockTargetTable;
		/// <summary>
		/// Created on first access, so the factory is only bound when a table is actually used.
		/// </summary>
		protected ResourceStream<GD_LockEffect> MainLockTargetTable {
			get {
				if (mMainLockTargetTable == null)
					mMainLockTargetTable = new ResourceStream<GD_LockEffect> (ResMainFactory);
				return mMainLockTargetTable;
			}
		}

		protected ResourceStream<GD_LockEffect> mSubLockTargetTable;
		protected ResourceStream<GD_LockEffect> SubLockTargetTable {
			get {
				if (mSubLockTargetTable == null)
					mSubLockTargetTable = new ResourceStream<GD_LockEffect> (ResSubFactory);
				return mSubLockTargetTable;
			}
		}

		#region Methods

		void Awake ()
		{
			// This static event is paired with the removal in OnDestroy, so the event does not
			// keep holding a delegate to this destroyed component.
			CameraControlManager.Event_LockTarget += OnMainLockTarget;
		}

		void OnDestroy ()
		{
			CameraControlManager.Event_LockTarget -= OnMainLockTarget;
		}

		void Update ()
		{
			
		}

		void OnMainLockTarget (ILockableTarget _lockTarget)
		{
			

		}
		#endregion Methods


		GD_LockEffect ResMainFactory ()
		{
			// Returns null when no prefab is assigned, so the stream receives null instead of an
			// instance.
			if (mMainLockTargetPerfab == null)
				return null;

			GameObject go = GameObject.Instantiate (mMainLockTargetPerfab);
			GD_LockEffect _script = go.GetComponent<GD_LockEffect> ();
			// If the prefab lacks the component, one is added so the factory never returns null
			// for a valid prefab.
			if (_script == null)
				_script = go.AddComponent<GD_LockEffect> ();
			return _script;
		}


		GD_LockEffect ResSubFactory ()
		{
			if (mSubLockTargetPerfab == null)
				return null;

			GameObject go = GameObject.Instantiate (mSubLockTargetPerfab);
			GD_LockEffect _script = go.GetComponent<GD_LockEffect> ();
			if (_script == null)
				_script = go.AddComponent<GD_LockEffect> ();
			return _script;
		}
	}
}
