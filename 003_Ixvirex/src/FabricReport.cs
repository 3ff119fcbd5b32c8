/*
 * Sends error reports to the Fabric Crashlytics SDK, either from direct static calls or from
 * reports raised through PluginsEventDispatcher. Initialize subscribes to that dispatcher. Each
 * incoming report is first recorded as a custom exception, and its key-value pairs are then
 * attached with SetKeyValue.
 */
using UnityEngine;
using Fabric.Crashlytics;

public class FabricReport
{

    /// <summary>
    /// Guards Initialize so the handler is attached at most once. Nothing in the class sets it back
    /// to false.
    /// </summary>
    private static bool mIsInitialized = false;
    public FabricReport()
    {
    }

    public static void Initialize()
    {
        if (mIsInitialized)
        {
            return;
        }

        PluginsEventDispatcher.Event_FabricReport += Event_ReportFromPlugins;
        mIsInitialized = true;
    }

    public static void RecordCustomException(string _name, string _reason, string _stackTrace = "")
    {
        Crashlytics.RecordCustomException(_name, _reason, _stackTrace);
    }

    public static void RecordCustomException(string _name, string _reason, System.Diagnostics.StackTrace _stackTrace)
    {
        Crashlytics.RecordCustomException(_name, _reason, _stackTrace);
    }

    public static void SetKeyValue(string _key, string _value)
    {
        Crashlytics.SetKeyValue(_key, _value);
    }

    /// <summary>
    /// Uses the richest stack trace the report has: a StackTrace object first, then a non-empty
    /// message string, and otherwise an empty string. KeyValueList must not be null, because it is
    /// iterated without a check.
    /// </summary>
    private static void Event_ReportFromPlugins(PluginsEvent.FabricReportData _data)
    {
        if (_data.StackTraceData != null)
        {
            RecordCustomException(_data.Name, _data.Reason, _data.StackTraceData);
        }
        else if (!string.IsNullOrEmpty(_data.StackTraceMessage))
        {
            RecordCustomException(_data.Name, _data.Reason, _data.StackTraceMessage);
        }
        else
        {
            RecordCustomException(_data.Name, _data.Reason, string.Empty);
        }

        var _data_list = _data.KeyValueList;
        for (int i = 0; i < _data_list.Count; ++i)
        {
            var data = _data_list[i];
            SetKeyValue(data.Key, data.Value);
        }
    }
}
