/*
 * Maps integer priorities onto DebugHelper's severity methods, so Print output obeys the same
 * PlayerPrefs-backed level.
 */
using System;
using System.Diagnostics;

namespace Ixvirex
{
    internal static class Debug
    {
        public const int LOG_PRIORITY_INFO = 0;
        public const int LOG_PRIORITY_DEBUG = 1;
        public const int LOG_PRIORITY_WARNING = 2;
        public const int LOG_PRIORITY_ERROR = 3;
        public const int LOG_PRIORITY_EXCEPTION = 4;

        public const int LOG_PRIORITY_INFO2 = 5;

        [Conditional("ENABLE_DEBUG_LOG")]
        internal static void Print(string message, int priority = LOG_PRIORITY_DEBUG)
        {
            // INFO, DEBUG, INFO2 and any unknown number fall to default, so they only show at
            // LogLevel.All.
            switch (priority)
            {
                case LOG_PRIORITY_WARNING:
                    DebugHelper.LogWarning(message);
                    break;
                case LOG_PRIORITY_ERROR:
                    DebugHelper.LogError(message);
                    break;
                case LOG_PRIORITY_EXCEPTION:
                    // The message is wrapped in a new Exception that is never thrown, so it is
                    // logged at any level but None and carries no stack trace.
                    DebugHelper.LogException(new Exception(message));
                    break;
                default:
                    DebugHelper.Log(message);
                    break;
            }
        }
    }
}
