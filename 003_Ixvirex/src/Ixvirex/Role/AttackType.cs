/*
 * Attack kinds numbered 0 to 6, from NormalShoot through Charge2 to CantMove.
 */
namespace Ixvirex.Role
{
    /// <summary>
    /// 攻擊類型
    /// </summary>
    public enum AttackType
    {
        NormalShoot,
        Melee,
        AreaEffect,
        UseItem,
		Charge,
		Charge2,
		CantMove
    }
}
