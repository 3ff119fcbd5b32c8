/*
 * Lobby page ids are counted by declaration order, except for three explicit values that leave 4,
 * 17 and 25 without a page.
 */
namespace Ixvirex
{
    public enum LobbyPage
    {
        Main,
        News,
        Mission,
        Members,
        /// <summary>
        /// Skips 4, so Store through Attendance take 6 to 16.
        /// </summary>
        Company = 5,
        Store,
        PreferenceMenu,
        GameMode,
		SinglePlayRole,
		SinglePlayChapter,
		Aresnal,
		WeaponUpgrade,
		EquipSlot,
        Gatcha,
		StoreMallItem,
		Attendance,
        /// <summary>
        /// Skips 17; the pages after it run 19 to 24.
        /// </summary>
        AccountSetting = 18,
        MissionList,
        Warehouse,
        WarehouseExchangeWeapon,
        StoreItemSell,
        WarehouseExchangeSkin,
		Authentication,
        /// <summary>
        /// Skips 25; the count then climbs to ChooseGuild at 50.
        /// </summary>
        GameSetting = 26,
        Report,
        PlayerInfo,
        MultiPlayGame,
        GameSelectRole,
        GameWeaponSelect,
        GameSkinSelect,
        GameMapSelect,
        MembersSkinSelect,
        MembersWeaponSelect,
        MembersWeaponUpgrade,
        CommunityMain,
        CommunityRanking,
        CommunityFriend,
        CommunityMail,
		MembersWeaponParameterUpgrade,
		MembersSkillUpgrade,
        Iap,
        IapDiamondToGold,
        AwardReceipt,
        MembersInvite,
        CustomizeGameUISettings,
        InviteCode,
        Guild,
        ChooseGuild,
    }
}
