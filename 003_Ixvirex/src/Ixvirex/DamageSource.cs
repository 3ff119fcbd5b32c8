namespace Ixvirex
{
    /// <summary>
    /// What dealt a hit: a weapon shot, a skill, or a thrown battle item.
    /// </summary>
    public enum DamageSource
    {
        Weapon,
        Skill,
        Item,
    }
}
