/*
 * Decides whether a bonus event is active by comparing the current time of day, taken from
 * ClientData's Unix time, with up to two daily windows per mode entry. ActivityTime scans every
 * mode entry through CheckBonusTime, which tests each enabled window with IsBonusTime.
 */
using Ixvirex;
using System;
using System.Collections.Generic;
using UnityEngine;

public class ActivityBonus : SingletonBase<ActivityBonus>
{
    /// <summary>
    /// 判斷1，2時段資料
    /// </summary>
    public bool CheckBonusTime(ModeData _data)
    {
        if (_data.IsBonusTime1 && IsBonusTime(_data.BonusStart1, _data.BonusEnd1)) return true;
        if (_data.IsBonusTime2 && IsBonusTime(_data.BonusStart2, _data.BonusEnd2)) return true;

        return false;
    }

    /// <summary>
    /// 判斷全時段資料
    /// </summary>
    public bool ActivityTime()
    {
        List<ModeData> dataList = ClientData.Instance.ModeDataList;
        if (dataList.Count == 0) return false;
        bool isBonus = false;

        for (int i = 0; i < dataList.Count; i++)
        {
            isBonus = CheckBonusTime(dataList[i]);
            if (isBonus) return true;
        }

        return false;
    }

    /// <summary>
    /// 判斷有無活動
    /// </summary>       
    bool IsBonusTime(string start, string end)
    {
        TimeSpan TimeSpan = Utility.GetDateTime(ClientData.Instance.NowUnixTime).TimeOfDay;
        // TimeSpan.Parse throws a FormatException when the stored text is not a valid time.
        TimeSpan Start = TimeSpan.Parse(start);
        TimeSpan End = TimeSpan.Parse(end);

        // Both bounds are exclusive. With a 12:00–14:00 window, 13:30 is inside but exactly
        // 12:00:00 or 14:00:00 is outside. Only the time of day is compared, so a window whose end
        // is earlier than its start never matches.
        if (TimeSpan > Start && TimeSpan < End) return true;

        return false;
    }
}
