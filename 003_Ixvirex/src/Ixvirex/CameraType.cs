namespace Ixvirex
{
    /// <summary>
    /// The battle camera modes; each CameraControl_MainClass subclass answers one.
    /// </summary>
    public enum CameraType
    {
        None,
        FreeRotate,
        SemiLock,
        LockEnemy,
        Sniper,
        ThirdPersonFreeze,
        WaitBattle,
        Death,
    }
}
