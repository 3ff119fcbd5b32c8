/*
 * Calls a delegate by late binding through DynamicInvoke, doing nothing when it is null, with or
 * without an argument array.
 */
using UnityEngine;
using System;

[Obsolete( "效能似乎不好,之後應該會移除" )]
public class EventTool
{
    public static void trigger( Delegate _event )
    {
        if ( _event != null )
        {
            _event.DynamicInvoke( null );
        }
    }

    public static void trigger( Delegate _event, params object [] _param )
    {
        if ( _event!= null )
        {
            _event.DynamicInvoke( _param );
        }
    }
}
