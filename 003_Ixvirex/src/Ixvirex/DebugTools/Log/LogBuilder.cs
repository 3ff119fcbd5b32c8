/*
 * Formats LogData entries as text under a StyleSetting, either one entry at a time or a whole list
 * joined into lines. The static Setting starts as the screen style. UseOutputStyle or
 * UseSimpleStyle replace it for every later caller. The overloads that take no style read Setting
 * at the moment of the call.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Ixvirex
{
    /// <summary>Turns log entries into text in the current style: coloured rows for the screen, simple rows, or the full output style for copies and uploads.</summary>
    static class LogBuilder
    {
        /// <summary>
        /// Three flags control what Log(LogData, StyleSetting) adds: colour tags around non-Log
        /// messages, an index-and-time prefix, and the stack trace after the message.
        /// </summary>
        public class StyleSetting
        {
            public bool Colored;
            public bool ShowTime;
            public bool ShowStackTrace;

            public static readonly StyleSetting ScreenStyle = new StyleSetting { Colored = true, ShowTime = true };
            public static readonly StyleSetting SimpleStyle = new StyleSetting { Colored = true };
            public static readonly StyleSetting OutputStyle = new StyleSetting { ShowTime = true, ShowStackTrace = true };
        }

        /// <summary>
        /// Shared by all callers, so reassigning it changes the output of every later call to the
        /// overloads that take no style.
        /// </summary>
        public static StyleSetting Setting = StyleSetting.ScreenStyle;

        public static void UseOutputStyle() { Setting = StyleSetting.OutputStyle; }

        public static void UseSimpleStyle() { Setting = StyleSetting.SimpleStyle; }

        public static string Log(LogData _data)
        {
            return Log(_data, Setting);
        }

        public static string Log(List<LogData> _list)
        {
            return Log(_list, Setting);
        }

        public static string Log(List<LogData> _list, StyleSetting _style)
        {
            StringBuilder sb = new StringBuilder();
            // Locks the list itself, so writers that also lock it cannot change it during the
            // loop; each entry ends with a line break.
            lock (_list)
            {
                foreach (LogData d in _list)
                {
                    sb.AppendLine(Log(d, _style));
                }
            }
            return sb.ToString();
        }

        public static string Log(LogData _data, StyleSetting _style)
        {
            // A null entry gives an empty string, which the list overload still turns into a blank
            // line.
            if (_data == null)
            {
                return string.Empty;
            }
            StringBuilder sb = new StringBuilder();
            if (_style.ShowTime)
            {
                // Writes the entry index in brackets, then the time as
                // hours:minutes:seconds.milliseconds, for example "[12] 03:04:05.678 ".
                sb.AppendFormat("[{0}] {1:hh\\:mm\\:ss\\.fff} ", _data.Index, _data.Time);
            }
            if (_data.User != (int)DebugUser.None)
            {
                sb.AppendFormat("<{0}> ", (DebugUser)_data.User);
            }
            string msg = _data.Msg;
            // Plain Log messages stay uncoloured; Warning gets the first colour, and every other
            // type, such as Error or Exception, gets the second.
            if (_style.Colored && _data.LogType != LogType.Log)
            {
                msg = string.Format("<color={0}>{1}</color>", _data.LogType == LogType.Warning ? "#CCCC66" : "#CC6666", msg);
            }
            sb.Append(msg);
            if (_style.ShowStackTrace && !string.IsNullOrEmpty(_data.StackTrace))
            {
                // The stack trace goes on its own line after the message and is skipped when
                // empty.
                sb.AppendLine().Append(_data.StackTrace);
            }
            return sb.ToString();
        }
    }
}
