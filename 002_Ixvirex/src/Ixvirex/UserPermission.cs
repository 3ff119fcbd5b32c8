namespace Ixvirex
{
    /// <summary>The device permissions the game asks for through PermissionManager.</summary>
    public enum UserPermission
    {
        Location,
        ReadPhoneState,
        RecordAudio,
    }
}
