namespace Ixvirex
{
    /// <summary>
    /// The kind of gun a weapon is; each Gun_* class answers one of these, and the abilities,
    /// cameras and HUD choose their behaviour by it.
    /// </summary>
    public enum GunType
    {
        None,
        Dual,
        HeavyMachineGun,
        LaserBeam,
        Poker,
        RocketLauncher,
        Shotgun,
        Sniper,
        Aircraft,
        Bow,
    }
}
