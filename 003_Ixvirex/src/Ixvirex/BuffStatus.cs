namespace Ixvirex
{
    /// <summary>
    /// The states a buff can put a unit in; CharacterStatus keeps one counter per value (indexed
    /// by the value, so they stay numbered 0..n-1). Not the wire on/off status SBuff.BuffStatus.
    /// </summary>
    public enum BuffStatus
    {
        Stealth,
        Invisible,
        Fake,
        Radar,
        Blind,
        Confuse,
        Bewitch,
        Revive,
        Invincible,
        Invincible_Lv1,
        Invincible_Lv2,
        Invincible_Lv3,
        ProhibitSkill,
        ProhibitShoot,
        ProhibitDodge,
        ProhibitMove,
        ProhibitItem,
        ProhibitAutoAim,
        UnlimitSP,
        UnlimitAmmo,
        QuickAim,
        Penetrating,
    }
}
