/*
 * Server feature toggle keys numbered 0 to 8, from lowWifi to duplicated_role_in_team.
 */
namespace Ixvirex
{
    /// <summary>
    /// 伺服器的指令開關類型
    /// </summary>
    public enum ServerToggleType
    {
        lowWifi,
        freeBox,
        dailyCheckin,
        snsInvite,
        inputInviteCode,
        announcement,
        fbinvite,
        additionalPing,
        duplicated_role_in_team,
    }
}
