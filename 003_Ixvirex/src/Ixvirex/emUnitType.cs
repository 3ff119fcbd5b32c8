/*
 * Unit kinds with Unknown at -1, so default(emUnitType) is Character at 0.
 */
namespace Ixvirex
{
    public enum emUnitType
    {
        Unknown = -1,
        Character = 0,
        Monster = 1,
        SkillItem = 2,
        FieldItem = 3,
    }
}
