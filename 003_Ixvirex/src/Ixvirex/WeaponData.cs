/*
 * Flattens one weapon's item row plus the player's upgrades into public fields that weapon classes
 * read directly; Melee_Base, for example, uses FireCD, BaseRange, CapRadius and FireSoundName. The
 * main constructor converts millisecond columns to seconds and adds WeaponExtra bonuses. It also
 * copies three spread stages from the ballistic row named by the item's Track. The empty
 * constructor leaves every field at its default, including null spread arrays.
 */
using System;

namespace Ixvirex
{
    /// <summary>
    /// The battle values of one weapon as the weapon classes use them: times in seconds, the
    /// upgrades of the player's copy (WeaponExtra) added to the item row's base values.
    /// </summary>
    public class WeaponData
    {
        /// <summary>
        /// ID and Level come from the WeaponExtra, not the item row, so a null extra leaves them at
        /// a new WeaponExtra's values.
        /// </summary>
        public string ID;
        public int Level;
        public string WType;
        public PropertyType Property;
        public float PropertyDamage;
        public float Damage;
        public float CriticalRate;
        public float CriticalMuti;
        public float ItemDamage;

        public float FireCD;
        public float PreheatTime;
        public float ReloadTime;
        public int BulletCount;
        public float MoveRatio;

        public float HoldTime1;
        public float HoldTime2;
        public float HoldTime3;

        public float BaseRange;
        public float DamageDecreasingRange;
        public float LockDecreasingRange;
        /// <summary>Spread while crouching, behind cover, and standing: X scatter, Y scatter, X rate, Y rate.</summary>
        public float[] TrajectoryR1;
        /// <summary>
        /// Both thresholds stay 0 when no ballistic row is found.
        /// </summary>
        public int R2Threshold;
        public float[] TrajectoryR2;
        public int R3Threshold;
        public float[] TrajectoryR3;
        public float TrajectoryReduceTime;

        public float RecoilMax;
        public float RecoilSpeed;
        public float RecoilKeepTime;
        public float RecoilRecoverSpeed;

        public string Buff;
        public float BuffTime;

        public float CapRadius;
        public float FireMoveSpeed;
        public float FireRotSpeedRatio;
        public int ShotBullets;
        public float HitRadius;
        public float EntityBulletRadius;
        public float EntityBulletSpeed;
        public float EntityBulletLifeTime;
        public string IconName;
        public SightType Sight;

        public string FireEffectName;
        public string BulletEffectName;
        public string HitEffectName;
        public string ExplosionEffectName;
        public string FireSoundName;
        public string LoopSoundName;
        public string HoldSoundName;
        public string HoldFireSoundName;
        public string ReloadSoundName;

        public WeaponData() { }

        /// <summary>
        /// Reads the weapon's item row; table times are in milliseconds. The extra's bonuses are
        /// added to the base values (a fire-rate bonus shortens the interval).
        /// </summary>
        public WeaponData(IItem_Weapon _item, WeaponExtra _extra)
        {
            // A null extra is replaced by a new WeaponExtra, so the bonus fields below can be read
            // without checks.
            WeaponExtra ex = _extra ?? new WeaponExtra();
            ID = ex.ItemID;
            Level = ex.Level;
            WType = _item.Genre;
            Property = (PropertyType)_item.Attribute;
            PropertyDamage = _item.AttributeDamage;
            Damage = _item.Damage + ex.ExDamage;
            // The row's Critical is the chance and its CriticalRate is the multiplier; they land
            // in CriticalRate and CriticalMuti respectively.
            CriticalRate = _item.Critical + ex.ExCritical;
            CriticalMuti = _item.CriticalRate;
            ItemDamage = _item.Attack;

            // The fire-rate bonus is subtracted before the millisecond-to-second scale: an
            // Interval of 600 with ExFireRate 100 gives a FireCD of 0.5 seconds. Warmup and reload
            // bonuses are added instead, so the extra's values set their direction.
            FireCD = (_item.Interval - ex.ExFireRate) * 0.001f;
            PreheatTime = (_item.Warmup + ex.ExPreheatTime) * 0.001f;
            ReloadTime = (_item.Reload + ex.ExReloadSpeed) * 0.001f;
            BulletCount = _item.Bullet + ex.ExClip;
            MoveRatio = _item.Movement;
            HoldTime1 = _item.HoldTime1 * 0.001f;
            HoldTime2 = _item.HoldTime2 * 0.001f;
            HoldTime3 = _item.HoldTime3 * 0.001f;

            BaseRange = _item.Distance;
            DamageDecreasingRange = _item.DamageDecreaseDistance;
            LockDecreasingRange = _item.LockDecreaseDistance;
            // 彈道 names the ballistic row: the spread (horizontal max/min, vertical max/min) of
            // each of the three stages, the shots each stage needs, and its cooldown.
            Data_Ballistic b;
            // Data.Ballistic may be null. A missing table or key leaves each stage as four zeros
            // rather than null.
            if (Data.Ballistic != null && Data.Ballistic.TryGet(_item.Track, out b))
            {
                TrajectoryR1 = new float[] { b.R1水平最大角, b.R1水平最小角, b.R1垂直最大角, b.R1垂直最小角 };
                TrajectoryR2 = new float[] { b.R2水平最大角, b.R2水平最小角, b.R2垂直最大角, b.R2垂直最小角 };
                TrajectoryR3 = new float[] { b.R3水平最大角, b.R3水平最小角, b.R3垂直最大角, b.R3垂直最小角 };
                R2Threshold = b.R2需求發數;
                R3Threshold = b.R3需求發數;
                TrajectoryReduceTime = b.冷卻時間 * 0.001f;
            }
            else
            {
                TrajectoryR1 = new float[4];
                TrajectoryR2 = new float[4];
                TrajectoryR3 = new float[4];
            }

            RecoilMax = _item.RecoilAngleMax;
            RecoilSpeed = _item.RecoilIncreateSpeed;
            RecoilKeepTime = _item.RecoilAvailableDuration * 0.001f;
            RecoilRecoverSpeed = _item.RecoilDecreaseSpeed;

            Buff = _item.Buff;
            BuffTime = _item.BuffTime * 0.001f;
            CapRadius = _item.CapsuleRadius;
            FireMoveSpeed = _item.FireMoveSpeed;
            FireRotSpeedRatio = _item.FireRotSpeed;
            // Clamped so that a shot always fires at least one bullet, even when the column is 0
            // or negative.
            ShotBullets = Math.Max(1, _item.BulletPerShot);
            // The blast-range bonus is added as is, with no 0.001 scale.
            HitRadius = _item.ExplosionRange + ex.ExBlastRange;
            EntityBulletRadius = _item.EntityBulletRadius;
            EntityBulletSpeed = _item.EntityBulletSpeed;
            EntityBulletLifeTime = _item.EntityBulletLifeTime * 0.001f;
            IconName = _item.Icon;
            Sight = (SightType)_item.SightId;

            FireEffectName = _item.GunFireEffect;
            BulletEffectName = _item.BulletEffect;
            HitEffectName = _item.HitEffect;
            ExplosionEffectName = _item.ExplosionEffect;
            FireSoundName = _item.SoundEffect;
            // The loop and hold sounds are not read from the row, so this constructor always
            // leaves them empty.
            LoopSoundName = string.Empty;
            HoldSoundName = string.Empty;
            HoldFireSoundName = string.Empty;
            ReloadSoundName = _item.ReloadSound;
        }
    }
}
