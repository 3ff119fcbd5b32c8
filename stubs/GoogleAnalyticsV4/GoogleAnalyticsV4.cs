// Stand-in for the Google Analytics for Unity (GAv4) tracker component. Plain: it records nothing.
using UnityEngine;

public class GoogleAnalyticsV4 : MonoBehaviour
{
    public void StartSession() { }
    public void LogScreen(string title) { }
    public void LogScreen(AppViewHitBuilder builder) { }
    public void LogEvent(EventHitBuilder builder) { }
    public void LogTiming(TimingHitBuilder builder) { }
    public void LogTransaction(TransactionHitBuilder builder) { }
    public void LogTransaction(string transID, string affiliation, double revenue, double tax, double shipping) { }
    public void LogItem(string transID, string name, string sku, string category, double price, long quantity) { }
}
