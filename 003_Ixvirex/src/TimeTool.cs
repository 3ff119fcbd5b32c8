/*
 * Converts between DateTime and seconds counted from the Unix epoch held in unixStartTime. It also
 * turns a count of seconds into whole days, hours or minutes, each rounded down.
 */
using System;
using UnityEngine;

public class TimeTool
{
    private static DateTime unixStartTime = new DateTime(1970, 1, 1, 0, 0, 0);

    public static int GetDays(long _unixTime)
    {
        // Uses floor, not truncation, so 90000 seconds gives 1 day and -1 second gives -1.
        return Mathf.FloorToInt((float)(_unixTime / 86400f));
    }

    public static int GetDays(double _unixTime)
    {
        return Mathf.FloorToInt((float)(_unixTime / 86400d));
    }

    public static int GetHours(long _unixTime)
    {
        return Mathf.FloorToInt((float)(_unixTime / 3600f));
    }

    public static int GetHours(double _unixTime)
    {
        return Mathf.FloorToInt((float)(_unixTime / 3600d));
    }

    public static int GetMinutes(long _unixTime)
    {
        return (int)Math.Floor(_unixTime / 60d);
    }

    public static int GetMinutes(double _unixTime)
    {
        return (int)Math.Floor(_unixTime / 60d);
    }

    public static long ConvertToUnixTime(DateTime _dateTime)
    {
        // The epoch has DateTimeKind Unspecified, so the input's kind is not taken into account,
        // and the cast to long drops any fractional second.
        return (long)(_dateTime - unixStartTime).TotalSeconds;
    }

    /// <summary>
    /// [輸出時可自行轉換為當地時間或是世界統一時間:: 用世界統一時間作為基時比較合理，轉換為當地時間取得一般人所知的時間]
    /// </summary>
    /// <param name="_unixTime"></param>
    /// <param name="_isUniversalTime"></param>
    /// <returns></returns>
    public static DateTime ConvertToDateTime(long _unixTime, bool _isUniversalTime = false)
    {
        var result = unixStartTime.AddSeconds(_unixTime);
        return _isUniversalTime ? result : result.ToLocalTime();
    }
}
