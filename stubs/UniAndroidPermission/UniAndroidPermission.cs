// Stand-in for the UniAndroidPermission plugin (Android runtime permissions). There is no device:
// no permission is granted and every request is answered "denied".
using System;

public enum AndroidPermission
{
    ACCESS_FINE_LOCATION,
    READ_PHONE_STATE,
    RECORD_AUDIO,
}

public static class UniAndroidPermission
{
    private static Action onAllow;
    private static Action onDeny;

    public static bool IsPermitted(AndroidPermission permission)
    {
        return false;
    }

    public static void RequestPremission(AndroidPermission permission, Action onAllow = null, Action onDeny = null)
    {
        UniAndroidPermission.onAllow = onAllow;
        UniAndroidPermission.onDeny = onDeny;
        NotPermit();
    }

    // The device's answer, sent back to a scene object (Undead) that forwards it here.
    public static void OnPermit()
    {
        Action handler = onAllow;
        onAllow = onDeny = null;
        if (handler != null) handler();
    }

    public static void NotPermit()
    {
        Action handler = onDeny;
        onAllow = onDeny = null;
        if (handler != null) handler();
    }
}
