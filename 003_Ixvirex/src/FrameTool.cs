/*
 * Lets a caller skip a fixed number of frames with a counter it owns.
 */
using UnityEngine;

/// <summary>
/// 處理跳幀類
/// </summary>
public class FrameTool
{
    public static bool IsSkippingFrames( int _limit, ref int _count )
    {
        if ( _count < _limit )
        {
            ++_count;
            return true;
        }

        _count = 0;
        return false;
    }
}
