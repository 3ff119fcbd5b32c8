/*
 * Mission destination codes are set explicitly from 1 to 17 without gaps, so zero matches no
 * member and default(MissionGotoType) names nothing listed.
 */
namespace Ixvirex
{
    public enum MissionGotoType   //use rawdata
    {
        GotoAssaultMode = 1,
        GotoSingleMode = 2,
        GotoCommunityFriend = 3,
        GotoRole = 4,
        GotoWeaponUpgrade = 5,
        GotoStore = 6,
        GotoIap = 7,
        EnterBirthDay = 8,
        Questionnaire = 9,
        GotoMember = 10,
        GotoLeaderboard = 11,
        GotoGameSettings = 12,
        GotoFBPage = 13,
        GotoMultiMode = 14,
        GotoOccupy = 15,
        GotoAccountSettings = 16,
        GotoDeathMatch = 17,
    }
}
