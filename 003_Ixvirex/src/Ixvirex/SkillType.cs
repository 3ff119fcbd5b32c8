/*
 * Skill ids with explicit values: most run from 1 to 55, Landmine sits apart at 999, and 18 has no
 * member, so code that sizes arrays or loops by value has to allow for both gaps.
 */
namespace Ixvirex
{
    public enum SkillType
    {
        /// <summary>
        /// None is 0, the value of default(SkillType).
        /// </summary>
        None              =  0,
        /// <summary>
        /// Listed second yet valued 999; since every member has an explicit value, declaration
        /// order has no effect on the numbers.
        /// </summary>
        Landmine          = 999,
        DetectionBuff     =  1,
        PoisonGrenade     =  2,
        CrouchWall        =  3,
        InvisibleBuff     =  4,
        RayGunTower       =  5,
        PenetrateBuff     =  6,
        RushAimBuff       =  7,
        TimeRevert        =  8,
        RushBlinkArea     =  9,
        ArrowRain         = 10,
        MultiLock         = 11,
        HoldAttack        = 12,
        BodyGuard         = 13,
        EnAttackBuff      = 14,
        SwordWind         = 15,
        MoveSpeedBuff     = 16,
        DashAttack        = 17,
        /// <summary>
        /// StickyBomb follows DashAttack's 17 at 19, so casting 18 to SkillType gives a value with
        /// no name.
        /// </summary>
        StickyBomb        = 19,
        FirstKiss         = 20,
        FastShootBuff     = 21,
        ForceGrenade      = 22,
        JumpBackShoot     = 23,
        BurningBlast      = 24,
        Allure            = 25,
        HumanTorch        = 26,
        BlackHole         = 27,
        SuicideBomb       = 28,
        AnimalTrap        = 29,
        Whip              = 30,
        ClonePlayer       = 31,
        CloneShot         = 32,
        FlashAppear       = 33,
        FlashGuardian     = 34,
        BloodDrain        = 35,
        Blessing          = 36,
        BulletHell        = 37,
		Haki			  = 38,
		LifeLink		  = 39,
        InvinciblePunch   = 40,
        DashRepulse       = 41,
        JumpThenStunDmg   = 42,
        Fake              = 43,
        Confusion         = 44,
        Explosion         = 45,
        AreaProtection    = 46,
        AreaSpeedUp       = 47,
        Relive            = 48,
        Bombing           = 49,
        Detention         = 50,
        WeaponBreak       = 51,
        ShieldAegis       = 52,
        BlastHunter       = 53,
        HatredBlood       = 54,
        HexagramHand      = 55,
    }
}
