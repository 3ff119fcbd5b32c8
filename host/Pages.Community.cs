// The lobby's community pages as their scene sets them: the community hub (Company and CommunityMain, one panel), the
// leaderboard, the friend list, the mail and the player's profile; their modals, cell prefabs, tab groups and arrays.
using System;
using Ixvirex;
using Ixvirex.UI.Lobby;
using Ixvirex.UI.Lobby.Community;
using Ixvirex.UI.Lobby.Community.Friends;
using Ixvirex.UI.Lobby.Community.Friends.WeaponMaterial;
using Ixvirex.UI.Lobby.Community.Mail;
using Ixvirex.UI.Lobby.Leaderboard;
using Ixvirex.UI.Lobby.PreferenceMenu;
using UnityEngine;
using UnityEngine.UI;

public static partial class Host
{
    static partial void CommunityPages(LobbyParts parts)
    {
        parts.Pages[LobbyPage.Company] = typeof(CommunityPanel);
        parts.Pages[LobbyPage.CommunityRanking] = typeof(LeaderboardMain);
        parts.Pages[LobbyPage.CommunityFriend] = typeof(CommunityFriendPanel);
        parts.Pages[LobbyPage.CommunityMail] = typeof(CommunityMailPanel);
        parts.Pages[LobbyPage.PlayerInfo] = typeof(PlayerInfoMain);
        foreach (string modal in new[] { "m_ItemDetailDialog", "m_CommunityDeleteMailAlertModal", "m_CommunityFriendAddPanel", "m_CommunityFriendDeletePanel",
            "m_CommunityFriendResponsePanel", "m_WeaponMaterialGetSupportModal", "m_WeaponMaterialRequestReward", "m_CommunityFBAccountPanel", "m_HeadIconUploader" })
            if (!parts.Modals.Contains(modal)) parts.Modals.Add(modal);
        parts.Fills.Add(pages =>
        {
            // one hub panel in both slots
            UnityEngine.Object.Destroy(pages[(int)LobbyPage.CommunityMain].gameObject);
            pages[(int)LobbyPage.CommunityMain] = pages[(int)LobbyPage.Company];
            Leaderboard(pages[(int)LobbyPage.CommunityRanking]);
            Friends(pages[(int)LobbyPage.CommunityFriend]);
            Mail(pages[(int)LobbyPage.CommunityMail]);
            // the lists' views are the screen's size in their art
            foreach (LobbyPage page in new[] { LobbyPage.CommunityRanking, LobbyPage.CommunityFriend, LobbyPage.CommunityMail, LobbyPage.PlayerInfo })
                foreach (EnhancedUI.EnhancedScroller.EnhancedScroller list in pages[(int)page].GetComponentsInChildren<EnhancedUI.EnhancedScroller.EnhancedScroller>(true))
                    ((RectTransform)list.transform).sizeDelta = new Vector2(1280, 720);
            // the profile's battle record cells (its rank cell a row per tier) and role cells
            Component info = pages[(int)LobbyPage.PlayerInfo], record = (Component)GetField(info, "m_BattleRecordControl");
            foreach (string cell in new[] { "SubTitle", "Row", "SplitLine", "Rank" })
                SetCell(record, "m_" + cell + "CellViewPrefab", typeof(PlayerInfoMain).Assembly.GetType("Ixvirex.UI.Lobby.PreferenceMenu.PlayerInfo.CellView_" + cell));
            PlaceholderFill.FillArray((Component)GetField(record, "m_RankCellViewPrefab"), "m_Contents", 5);
            PlaceholderFill.FillArray((Component)GetField(record, "m_RankCellViewPrefab"), "m_RankGroupTextures", 5);
            PlaceholderFill.FillArray(info, "m_Roles", 3); // the profile's best roles
        });
    }

    /// <summary>A cell prefab of a page's art in the field: an asset holding the cell's script, its parts blank (in place of
    /// the scene placeholder of the field's type).</summary>
    private static void SetCell(object owner, string field, Type cell)
    {
        Component placeholder = GetField(owner, field) as Component;
        if (placeholder != null) UnityEngine.Object.Destroy(placeholder.gameObject);
        SetField(owner, field, CellPrefab(cell));
    }

    /// <summary>Toggles in one group, as their scene sets them.</summary>
    private static void Group(Component owner, System.Collections.IEnumerable toggles, ToggleExGroup group = null)
    {
        group = group ?? (ToggleExGroup)Child(owner.gameObject, "ToggleGroup", typeof(ToggleExGroup));
        foreach (ToggleEx toggle in toggles) SetField(toggle, "m_Group", group);
    }

    /// <summary>The leaderboard's four tabs (world, friends, rewards, rules; the world's on), its list's cells and tier art, the reward tiers' tabs.</summary>
    private static void Leaderboard(Component page)
    {
        var tabs = (System.Collections.Generic.List<MenuToggleStyle1>)GetField(page, "m_MenuToggles");
        foreach (string tab in new[] { "World", "Friend", "Reward", "Rules" }) tabs.Add((MenuToggleStyle1)Child(page.gameObject, tab + "Toggle", typeof(MenuToggleStyle1)));
        Group(page, tabs);
        SetField(page, "m_DefaultToggle", tabs[0]);
        SetField(tabs[0], "m_IsOn", true);
        Component list = (Component)GetField(page, "m_ListPanel"), rewards = (Component)GetField(page, "m_RewardPanel");
        SetCell(list, "m_CellPrefab", typeof(LeaderboardRankCellView));
        PlaceholderFill.FillArray((Component)GetField(list, "m_CellPrefab"), "m_RankTextures", 10);
        PlaceholderFill.FillArray(list, "m_RankGroupTextures", 5);
        PlaceholderFill.FillArray((Component)GetField(list, "m_ListMenu"), "m_MenuIconList", 5);
        SetCell(rewards, "m_CellPrefab", typeof(LeaderboardRewardCellView));
        SetCell(rewards, "m_HelpCellPrefab", typeof(LeaderboardRewardHelpCellView));
        var tiers = (System.Collections.Generic.List<LeaderboardRankGroupToggle>)GetField(rewards, "m_Menus");
        for (int i = 1; i <= 5; i++) tiers.Add((LeaderboardRankGroupToggle)Child(rewards.gameObject, "Tier" + i, typeof(LeaderboardRankGroupToggle)));
        Group(rewards, tiers);
        SetField(rewards, "m_DefaultToggle", tiers[0]);
        SetField(tiers[0], "m_IsOn", true);
        PlaceholderFill.FillArray(rewards, "m_MenuTitles", 5);
    }

    /// <summary>The friend page's tabs in their group, each list's cell, the weapon-material request's panels below the fill's depth.</summary>
    private static void Friends(Component page)
    {
        object toggles = GetField(page, "m_Toggles");
        InGroup(toggles, page, "Friend", "Recommand", "Invite", "WeaponMaterial", "FBInvite");
        foreach (string list in new[] { "m_FriendPage", "m_InviteListPage", "m_NearFriendPage" })
            SetCell(GetField(page, list), "m_CellPrefab", typeof(CommunityFriendCell));
        SetCell(GetField(GetField(page, "m_FbPage"), "m_FbPanel"), "m_CellPrefab", typeof(Ixvirex.UI.Lobby.Community.Facebook.CommunityFacebookCell));
        Component requests = (Component)GetField(GetField(page, "m_WeaponMaterialPage"), "m_WeaponMaterialRequestPanel");
        SetCell(requests, "m_Prefab", typeof(WeaponMaterialRequestCell));
        ScrollRect requestList = ((EnhancedUI.EnhancedScroller.EnhancedScroller)GetField(requests, "m_EnhancedScroller")).ScrollRect;
        requestList.content = (RectTransform)new GameObject("Content", typeof(RectTransform)).transform; // where its cells are found
        requestList.content.SetParent(requestList.transform, false);
        Component members = (Component)GetField(requests, "m_WeaponMaterialMemberPanel");
        SetCell(members, "m_MemberCellPrefab", typeof(Ixvirex.UI.Lobby.Members.MemberCell));
        Component ask = (Component)GetField(members, "m_WeaponMaterialAskPanel");
        PlaceholderFill.Fill(ask);
        SetCell(ask, "m_Prefab", typeof(WeaponMaterialAskCellView));
    }

    /// <summary>The mail page's cell, the view's reward slots, the send panel's input placeholders and its friend chooser's cell.</summary>
    private static void Mail(Component page)
    {
        SetCell(page, "m_CellPrefab", typeof(CommunityCommonCellView));
        PlaceholderFill.FillArray((Component)GetField(page, "m_MailViewPanel"), "m_RewardCells", 5);
        Component send = (Component)GetField(page, "m_MailSendPanel");
        foreach (string input in new[] { "m_TitleInput", "m_ContentInput" })
            ((InputField)GetField(send, input)).placeholder = (Text)Child(((Component)GetField(send, input)).gameObject, "Placeholder", typeof(Text));
        SetCell(GetField(send, "m_ChooseFriendPanel"), "m_CellPrefab", typeof(CommunityMailChooseFriendCellView));
    }
}
