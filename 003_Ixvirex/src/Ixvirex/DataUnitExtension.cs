/*
 * Parses a mission row's start and end time text with a fixed invariant-culture pattern. Text that
 * is null or malformed is logged with the mission id and yields DateTime.MinValue.
 */
using System;
using System.Globalization;

namespace Ixvirex
{
    public static class DataUnitExtension
    {
        /// <summary>
        /// The match must be exact: a four-digit year, then two-digit month and day separated by
        /// slashes, then 24-hour hour and minute. Seconds are not accepted.
        /// </summary>
        private const string TimeFormat = "yyyy/MM/dd HH:mm";

        public static DateTime GetStartTime(this Data_Mission @this)
        {
            try
            {
                return DateTime.ParseExact(@this.開始時間, TimeFormat, CultureInfo.InvariantCulture);
            }
            catch
            {
                DebugHelper.LogErrorFormat("任務表時間格式錯誤: [{0}] {1}", @this.Id, @this.開始時間);
            }

            return DateTime.MinValue;
        }

        public static DateTime GetEndTime(this Data_Mission @this)
        {
            try
            {
                return DateTime.ParseExact(@this.結束時間, TimeFormat, CultureInfo.InvariantCulture);
            }
            catch
            {
                DebugHelper.LogErrorFormat("任務表時間格式錯誤: [{0}] {1}", @this.Id, @this.結束時間);
            }

            return DateTime.MinValue;
        }

    }
}
