// Stand-in for the UniAndroidPermission plugin (Android runtime permissions). There is no device: its prompt is
// answered as a user who allows, so a permission is granted once it has been asked for.
using System;
using System.Collections.Generic;

public enum AndroidPermission
{
    ACCESS_FINE_LOCATION,
    READ_PHONE_STATE,
    RECORD_AUDIO,
}

public static class UniAndroidPermission
{
    private static readonly HashSet<AndroidPermission> granted = new HashSet<AndroidPermission>();
    private static AndroidPermission asked;
    private static Action onAllow;
    private static Action onDeny;

    public static bool IsPermitted(AndroidPermission permission)
    {
        return granted.Contains(permission);
    }

    public static void RequestPremission(AndroidPermission permission, Action onAllow = null, Action onDeny = null)
    {
        asked = permission;
        UniAndroidPermission.onAllow = onAllow;
        UniAndroidPermission.onDeny = onDeny;
        OnPermit();
    }

    // The device's answer, sent back to a scene object (Undead) that forwards it here.
    public static void OnPermit()
    {
        granted.Add(asked);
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
