namespace Ixvirex
{
    /// <summary>
    /// A gun: the IWeapon contract plus the ammunition, recoil and spread the HUD and cameras show.
    /// </summary>
    public interface IGun : IWeapon
    {
        GunType GunType { get; }
        int RemainBullet { get; }
        float RecoilNow { get; }
        bool InfinityBullets { get; }
        float ReloadRemainTime { get; }
        float TrajectoryAngle { get; }
    }
}
