/*
 * Log entry records: LogDataBase stamps each entry with a running index from a static counter and
 * the current local time of day. LogData adds the Unity LogType and stores the DebugUser value as
 * an int.
 */
using UnityEngine;
using System;

namespace Ixvirex
{
    class LogDataBase
    {
        /// <summary>
        /// Shared by all instances, so indexes follow creation order; as a uint in unchecked
        /// arithmetic it wraps from 4294967295 back to 0.
        /// </summary>
        static uint CurrentIndex = 0;

        public uint Index;
        public TimeSpan Time;
        public string Msg;
        public string StackTrace;

        public int User;

        public LogDataBase(int _user, string _msg, string _stackTrace)
        {
            Index = CurrentIndex++;
            // Only the time of day is kept, so entries from different days cannot be told apart by
            // Time alone.
            Time = DateTime.Now.TimeOfDay;
            Msg = _msg;
            StackTrace = _stackTrace;

            User = _user;
        }
    }
    class LogData : LogDataBase
    {
        public LogData(DebugUser _user, string _msg, string _stackTrace, LogType _type)
            : base((int)_user, _msg, _stackTrace)
        {
            LogType = _type;
        }

        public LogType LogType { get; set; }
    }
}
