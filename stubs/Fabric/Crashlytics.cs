// Stand-in for Fabric Crashlytics (namespace Fabric.Crashlytics). Plain: reports go nowhere.
namespace Fabric.Crashlytics
{
    public static class Crashlytics
    {
        public static void RecordCustomException(string name, string reason, string stackTrace) { }
        public static void RecordCustomException(string name, string reason, System.Diagnostics.StackTrace stackTrace) { }
        public static void SetKeyValue(string key, string value) { }
    }
}
