using System.Collections.Generic;

namespace Ixvirex
{
    /// <summary>Every log entry since start, oldest first (the log page and the log upload read it).</summary>
    static class LogManager
    {
        public static readonly List<LogData> AllLog = new List<LogData>();

        public static void Add(LogData _data)
        {
            lock (AllLog)
            {
                AllLog.Add(_data);
            }
        }

        /// <summary>Copies the whole log, in output style, to the clipboard.</summary>
        public static void ToClipboard()
        {
            Tools.Clipboard = LogBuilder.Log(AllLog, LogBuilder.StyleSetting.OutputStyle);
        }
    }
}
