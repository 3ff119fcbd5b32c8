/*
 * Holds one report: a name, a reason, a stack trace given either as text or as a StackTrace
 * object, and an ordered list of key/value pairs added by chained SetKeyValue calls.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace PluginsEvent
{
    public class FabricReportData
    {
        public struct KeyValueData
        {
            public string Key;
            public string Value;
        }

        List<KeyValueData> mKeyValueList = new List<KeyValueData>();

        public FabricReportData(string _name, string _reason, string _stackTrace = "")
        {
            Name = _name;
            Reason = _reason;
            StackTraceMessage = _stackTrace;
        }

        /// <summary>
        /// Sets StackTraceMessage to empty here, while the string constructor leaves StackTraceData
        /// null.
        /// </summary>
        public FabricReportData(string _name, string _reason, StackTrace _stackTrace)
        {
            Name = _name;
            Reason = _reason;
            StackTraceData = _stackTrace;
            StackTraceMessage = string.Empty;
        }

        public string Name { get; private set; }
        public string Reason { get; private set; }
        public StackTrace StackTraceData { get; private set; }
        public string StackTraceMessage { get; private set; }
        public List<KeyValueData> KeyValueList { get { return mKeyValueList; } }

        /// <summary>
        /// Appends without checking for an existing key, so duplicates are kept in insertion order;
        /// returns this so calls can be chained.
        /// </summary>
        public FabricReportData SetKeyValue(string _key, string _value)
        {
            mKeyValueList.Add(new KeyValueData { Key = _key, Value = _value });
            return this;
        }
    }
}
