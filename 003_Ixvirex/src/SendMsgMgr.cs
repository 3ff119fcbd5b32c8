/*
 * Maps each Transform to its SendMsgCtrl in one static dictionary shared by every caller, so
 * messages can be sent to an object knowing only its transform. Entries live until Remove or
 * Clear.
 */
using UnityEngine;
using System.Collections.Generic;

public class SendMsgMgr
{
    protected static Dictionary<Transform, SendMsgCtrl> MsgPool = new Dictionary<Transform, SendMsgCtrl>();

    public static void Init()
    {

    }

    /// <summary>
    /// The first registration for a transform wins, and later ones are ignored.
    /// </summary>
    public static void Register(Transform _trans, SendMsgCtrl _sendMsgCtrl)
    {
        if (!MsgPool.ContainsKey(_trans))
        {
            MsgPool.Add(_trans, _sendMsgCtrl);
        }
    }

    public static void Remove(Transform _transform)
    {
        MsgPool.Remove(_transform);
    }

    /// <summary>
    /// Messages to unregistered transforms are dropped without error.
    /// </summary>
    public static void DispatchMessage(Transform _transform, string _function_name, object _obj)
    {
        if (!MsgPool.ContainsKey(_transform))
            return;
        var val = MsgPool[_transform];
        val.DispatchFunction(_function_name, _obj);
    }

    public static void DispatchMessage(Transform _transform, string _function_name)
    {
        if (!MsgPool.ContainsKey(_transform))
            return;
        var val = MsgPool[_transform];
        val.DispatchFunction(_function_name, null);
    }
    /// <summary>
    /// Removes every registration at once. Controllers must call Init again to become reachable.
    /// </summary>
    public static void Clear()
    {
        MsgPool.Clear();
    }
}
