/*
 * Init subscribes once to Unity's Application.logMessageReceived, and every message then becomes a
 * LogData in LogManager. Each entry is tagged with CurrentUser, which LoggerBase sets just before
 * it logs and clears afterwards.
 */
using System;
using UnityEngine;

namespace Ixvirex
{
    /// <summary>Files every engine log message into LogManager, under the tag that wrote it.</summary>
    public static class LogMonitor
    {
        /// <summary>
        /// Each thread keeps its own value, so a tag set on one thread never labels messages raised
        /// on another.
        /// </summary>
        [ThreadStatic]
        internal static DebugUser CurrentUser;

        private static bool mInited;

        public static void Init()
        {
            if (mInited)
            {
                return;
            }
            mInited = true;
            Application.logMessageReceived += OnLogMessageReceived;
        }

        private static void OnLogMessageReceived(string _condition, string _stackTrace, LogType _type)
        {
            LogManager.Add(new LogData(CurrentUser, _condition, _stackTrace, _type));
        }
    }
}
