/*
 * Provides a static publish/subscribe hub. Handlers are registered per EventDef key in a shared
 * dictionary of handler lists, and a dispatch hands one EventData to every handler listed under
 * its key. EventData carries the key plus optional typed payload arrays and callbacks. Each typed
 * DispatchEvent overload fills exactly one of those arrays and leaves the rest null. The pool is
 * created on the first AddEvent, and ResetEventPool discards all registrations.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One instance is passed by reference to every listener of a dispatch, so a change one listener
/// makes to it is seen by the listeners that run after it.
/// </summary>
public class EventData
{
   public EventDef EventDef { get; set; }
   public int[] IntArray { get; set; }
   public bool[] BoolArray { get; set; }
   public float[] FloatArray { get; set; }
   public string[] StringArray { get; set; }

   public GameObject[] GameObjectArray { get; set; }
   public ScriptableObject[] ScriptableObjectArray { get; set; }
   public Vector3[] Vector3Array { get; set; }
   public Vector2[] Vector2Array { get; set; }
   public object[] ObjectArray { get; set; }


   public Action[] CallBacks { get; set; }
   public Action CallBack { get; set; }
}

public class EventMgr
{
	/// <summary>
	/// Shared by all callers and null until the first AddEvent or ResetEventPool. A key's list may
	/// hold the same handler more than once, and each copy runs once per dispatch.
	/// </summary>
	public static Dictionary<EventDef, List<Action<EventData>>> EventPool;


	/// <summary>
	/// Empties each existing handler list before swapping in a fresh dictionary, so the old lists
	/// are left empty as well as detached.
	/// </summary>
	public static void ResetEventPool()
	{
		if (EventPool != null)
		{
			foreach (var eventName in EventPool)
			{
				eventName.Value.Clear();
			}
		}

		EventPool = new Dictionary<EventDef, List<Action<EventData>>>();
	}


	/// <summary>
	/// Duplicates are not checked, so registering the same handler twice makes it run twice per
	/// dispatch.
	/// </summary>
	public static void AddEvent(EventDef _eventName, Action<EventData> _func)
	{
		if (EventPool == null)
			EventPool = new Dictionary<EventDef, List<Action<EventData>>>();

		if (!EventPool.ContainsKey(_eventName))
			EventPool.Add(_eventName, new List<Action<EventData>> { _func });
		else
			EventPool[_eventName].Add(_func);
	}

	public static void AddEvent(Dictionary<EventDef, Action<EventData>> _dict)
	{
		foreach (var item in _dict)
		{
			AddEvent(item.Key, item.Value);
		}
	}

	/// <summary>
	/// List.Remove drops only the first matching delegate, so a handler added twice needs two
	/// removals. Unknown keys and absent handlers are ignored.
	/// </summary>
	public static void RemoveEventListener(EventDef _eventName, Action<EventData> _func)
	{
		if (EventPool != null && EventPool.ContainsKey(_eventName))
		{
			EventPool[_eventName].Remove(_func);
		}
	}

	/// <summary>
	/// A null event logs an error and returns. A key with no list, or an empty list, returns
	/// quietly, and null entries in a list are skipped.
	/// </summary>
	public static void DispatchEvent(EventData _evt)
	{
		if (_evt == null)
		{
			Debug.LogError("* Error : event is null ! ");
			return;
		}

		if (EventPool == null || !EventPool.ContainsKey(_evt.EventDef))
		{
			return;
		}
		List<Action<EventData>> list = EventPool[_evt.EventDef];
		if (list == null || list.Count <= 0)
			return;

		// A copy of the list is enumerated, so a listener may add or remove a handler for the same
		// event while running.
		foreach (var listener in list.ToArray())
		{
			if (listener != null)
				listener(_evt);
		}
	}

	/// <summary>
	/// Each typed overload wraps its arguments in a new EventData and forwards it to the EventData
	/// overload above.
	/// </summary>
	public static void DispatchEvent(EventDef _def, params ScriptableObject[] _objs)
	{
		EventData _evt = new EventData { EventDef = _def, ScriptableObjectArray = _objs };

		DispatchEvent(_evt);
	}
	public static void DispatchEvent(EventDef _def, params GameObject[] _objs)
	{
		EventData _evt = new EventData { EventDef = _def, GameObjectArray = _objs };

		DispatchEvent(_evt);
	}
	public static void DispatchEvent(EventDef _def, params Vector2[] _objs)
	{
		EventData _evt = new EventData { EventDef = _def, Vector2Array = _objs };

		DispatchEvent(_evt);
	}
	public static void DispatchEvent(EventDef _def, params Vector3[] _objs)
	{
		EventData _evt = new EventData { EventDef = _def, Vector3Array = _objs };

		DispatchEvent(_evt);
	}
	public static void DispatchEvent(EventDef _def, params string[] _objs)
	{
		EventData _evt = new EventData { EventDef = _def, StringArray = _objs };

		DispatchEvent(_evt);
	}

	/// <summary>
	/// Listeners must read the array that matches the overload used. For example,
	/// DispatchEvent(def, 3, 5) sets IntArray to {3, 5} and leaves every other array null.
	/// </summary>
	public static void DispatchEvent(EventDef _def, params int[] _objs)
	{
		EventData _evt = new EventData { EventDef = _def, IntArray = _objs };

		DispatchEvent(_evt);
	}

	public static void DispatchEvent(EventDef _def, params bool[] _objs)
	{
		EventData _evt = new EventData { EventDef = _def, BoolArray = _objs };

		DispatchEvent(_evt);
	}

	public static void DispatchEvent(EventDef _def, params float[] _objs)
	{
		EventData _evt = new EventData { EventDef = _def, FloatArray = _objs };

		DispatchEvent(_evt);
	}

	public static void DispatchEvent(EventDef _def, params object[] _objs)
	{
		EventData _evt = new EventData { EventDef = _def, ObjectArray = _objs };

		DispatchEvent(_evt);
	}

	public static void DispatchEvent(EventDef _def, params Action[] _objs)
	{
		EventData _evt = new EventData { EventDef = _def, CallBacks = _objs };

		DispatchEvent(_evt);
	}

	/// <summary>
	/// Sends an EventData whose payload arrays and callbacks are all null.
	/// </summary>
	public static void DispatchEventByName(EventDef _def)
	{
		EventData _evt = new EventData { EventDef = _def };

		DispatchEvent(_evt);
	}
}
