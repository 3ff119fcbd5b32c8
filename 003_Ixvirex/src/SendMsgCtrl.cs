/*
 * Routes named messages to callbacks on one GameObject. Each name maps to a Handler whose
 * multicast event accumulates every callback registered under that name. Init publishes this
 * controller in SendMsgMgr under its transform. Release, which OnDestroy also calls, removes the
 * controller and drops all handlers. Direct DispatchFunction calls work without Init, but only
 * Init makes the object reachable through SendMsgMgr.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public class SendMsgCtrl : MonoBehaviour
{
    /// <summary>
    /// Wraps a multicast Action so that several callbacks can share one name. Dispatch with no
    /// subscribers does nothing.
    /// </summary>
    public class Handler
    {
        public event Action<object> Actions;

        public void Dispatch(object obj)
        {
            if (Actions != null)
                Actions(obj);
        }
    }

    //General Function Call Pool
    protected Dictionary<string, Handler> eventPool = new Dictionary<string, Handler>();

    private void OnDestroy()
    {
        Release();
    }

    public void Init()
    {
        SendMsgMgr.Register(this.transform, this);
    }

    public void Release()
    {
        SendMsgMgr.Remove(this.transform);
        eventPool.Clear();
    }

    /// <summary>
    /// Registering the same delegate twice under one name adds it twice, so it then runs twice per
    /// dispatch.
    /// </summary>
    public void RegisterFunction(string _function_name, Action<object> _func_ptr)
    {
        if (eventPool.ContainsKey(_function_name))
        {
            Handler val = eventPool[_function_name];
            val.Actions += _func_ptr;
        }
        else
        {
            Handler val = new Handler();
            val.Actions += _func_ptr;
            eventPool.Add(_function_name, val);
        }
    }

    public void RegisterFunction(Dictionary<string, Action<object>> _registerDictionary)
    {
        foreach (var item in _registerDictionary)
        {
            RegisterFunction(item.Key, item.Value);
        }
    }

    /// <summary>
    /// Unknown names are ignored silently.
    /// </summary>
    public void DispatchFunction(string _function_name, object _obj)
    {
        if (!eventPool.ContainsKey(_function_name)) return;
        Handler val = eventPool[_function_name];
        val.Dispatch(_obj);
    }

    public void DispatchFunction(string _function_name)
    {
        DispatchFunction(_function_name, null);
    }
}
