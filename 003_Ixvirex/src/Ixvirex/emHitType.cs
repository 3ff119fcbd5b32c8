/*
 * Hit kinds with explicit values 0, 1, 2 and 9; Normal is the default.
 */
namespace Ixvirex
{
    public enum emHitType
    {
        Normal = 0,
        HeadShot = 1,
        Critical = 2,
        Buff = 9,
    }
}
