namespace Ixvirex
{
    /// <summary>
    /// The crowd control a unit is under; bots read it to decide whether they may act.
    /// </summary>
    public enum CrowdControlType
    {
        None,
        KnockBack,
        Graviton,
        Hook,
        OnlyShoot,
        Stun,
    }
}
