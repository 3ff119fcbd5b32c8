/*
 * Raises the static Event_FabricReport with a report; with no subscribers the report is dropped.
 */
using PluginsEvent;
using System;

public class PluginsEventDispatcher
{
    public static event Action<FabricReportData> Event_FabricReport;

    public static void FabricReport(FabricReportData _data)
    {
        if (Event_FabricReport != null)
        {
            Event_FabricReport(_data);
        }
    }
}
