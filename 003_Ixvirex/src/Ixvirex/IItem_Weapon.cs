/*
 * Read-only view of one item-table row's weapon columns, from which WeaponData's constructor
 * builds a weapon's battle values. The interface only exposes raw values; unit conversion from
 * milliseconds and the adding of upgrade bonuses both happen in WeaponData.
 */
namespace Ixvirex
{
    /// <summary>
    /// A row of the item table seen as a weapon: the columns weapon code reads.
    /// Data_Item implements it.
    /// </summary>
    public interface IItem_Weapon
    {
        string Name { get; }
        string Genre { get; }
        string Tip { get; }
        string Icon { get; }
        int LevelMin { get; }
        int LevelMax { get; }
        string ExchangeItemId { get; }
        int ExchangeItemAmount { get; }
        int Rank { get; }
        int Price { get; }
        /// <summary>
        /// WeaponData copies Attack into ItemDamage and, separately, Damage plus the upgrade bonus
        /// into Damage, so the two values stay apart.
        /// </summary>
        float Attack { get; }
        float Damage { get; }
        float DamageMax { get; }
        int Attribute { get; }
        float AttributeDamage { get; }
        float AttributeDamageMax { get; }
        float Critical { get; }
        float CriticalMax { get; }
        /// <summary>
        /// WeaponData reads Critical as the critical chance and CriticalRate as the critical
        /// multiplier (its CriticalMuti field).
        /// </summary>
        float CriticalRate { get; }
        float Through { get; }
        float ThroughMax { get; }
        /// <summary>
        /// Interval, Warmup and Reload are in milliseconds. WeaponData applies the upgrade first
        /// and then scales by 0.001: an Interval of 500 with a fire-rate bonus of 100 gives a
        /// FireCD of 0.4 seconds.
        /// </summary>
        float Interval { get; }
        float IntervalMax { get; }
        float Warmup { get; }
        float WarmupMax { get; }
        float Reload { get; }
        float ReloadMax { get; }
        int Bullet { get; }
        int BulletMax { get; }
        float Movement { get; }
        float MovementMax { get; }
        int HoldTime1 { get; }
        int HoldTime2 { get; }
        int HoldTime3 { get; }
        /// <summary>
        /// Track is the key WeaponData looks up in the ballistic table. When nothing matches, every
        /// spread stage is left at zero.
        /// </summary>
        string Track { get; }
        float CapsuleRadius { get; }
        float Distance { get; }
        string ShootType { get; }
        float DamageDecreaseDistance { get; }
        float LockDecreaseDistance { get; }
        float RecoilAngleMax { get; }
        float RecoilIncreateSpeed { get; }
        float RecoilDecreaseSpeed { get; }
        float RecoilAvailableDuration { get; }
        float Stability { get; }
        float Precision { get; }
        int OperateModule { get; }
        int OperateModule01 { get; }
        /// <summary>
        /// WeaponData raises a BulletPerShot of zero or less to one bullet.
        /// </summary>
        int BulletPerShot { get; }
        float EntityBulletRadius { get; }
        float EntityBulletSpeed { get; }
        int EntityBulletLifeTime { get; }
        string Buff { get; }
        int BuffTime { get; }
        int BuffTimeMax { get; }
        float FireMoveSpeed { get; }
        float FireRotSpeed { get; }
        float ExplosionRange { get; }
        float ExplosionRangeMax { get; }
        string OutwardId { get; }
        int SightId { get; }
        float Impluse { get; }
        string Effect { get; }
        string GunFireEffect { get; }
        string BulletEffect { get; }
        string HitEffect { get; }
        string ExplosionEffect { get; }
        string SoundEffect { get; }
        string ReloadSound { get; }
    }
}
