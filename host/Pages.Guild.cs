// The lobby's guild pages (ChooseGuild, Guild) and news page (News): their scripts, the guild modals, and what their
// scenes set (tab toggles in their groups, cell prefabs holding their cell scripts, the news cells by type, the main menu's
// news button, the badge editor's colours).
using System;
using Ixvirex;
using Ixvirex.UI.Lobby.Guild;
using UnityEngine;
using UnityEngine.UI;

public static partial class Host
{
    static partial void GuildPages(LobbyParts parts)
    {
        parts.Pages[LobbyPage.ChooseGuild] = typeof(NoGuildPanel);
        parts.Pages[LobbyPage.Guild] = typeof(GuildPanel);
        parts.Pages[LobbyPage.News] = typeof(Ixvirex.UI.Lobby.News.NewsPanel);
        parts.Modals.AddRange(new[] { "m_GuildSettingModal", "m_EditGuildIconPanel", "m_EditGuildJobPanel", "m_CheckApplyModal" });
        parts.ModalFills.Add(m =>
        {
            // the badge editor's choices: each part's colours
            foreach (string part in new[] { "m_Icon", "m_IconFrame", "m_IconBackground" })
                SetField(GetField(m.EditGuildIconPanel, part), "m_color", new[] { Color.white, Color.red, Color.blue });
            InGroup(m.EditGuildJobPanel, "m_JobButton", "m_KickButton");
            SetCell(m.CheckApplyModal, "m_CellPrefab", typeof(ApplyInfoCell));
        });
        parts.Fills.Add(pages =>
        {
            Component none = pages[(int)LobbyPage.ChooseGuild], guild = pages[(int)LobbyPage.Guild];
            InGroup(GetField(none, "m_Toggle"), none, "GuildList", "GuildInvite", "GuildCreate");
            InGroup(GetField(guild, "m_Toggle"), guild, "GuildLobby", "GuildMembers", "GuildMission", "GuildSkill", "GroupMail");
            SetField(GetField(guild, "m_GuildLobbyPanel"), "m_GuildSettingPanel", GetField(guild, "m_GuildSettingPanel"));
            SetCell(GetField(guild, "m_GuildMemberPanel"), "m_CellPrefab", typeof(GuildMemberCell));
            // the main menu's news button (its scene calls NewsButton_OnClick)
            MainMenuPanel menu = (MainMenuPanel)pages[(int)LobbyPage.Main];
            ((Button)Child(menu.gameObject, "NewsButton", typeof(Button))).onClick.AddListener(menu.NewsButton_OnClick);
            // eight news cells, by the news' type (1 to 8), each with two content slots
            PlaceholderFill.FillArray(pages[(int)LobbyPage.News], "m_NewsCellPrefabs", 8);
            foreach (Component cell in (Component[])GetField(pages[(int)LobbyPage.News], "m_NewsCellPrefabs"))
                PlaceholderFill.FillArray(cell, "m_Contents", 2);
        });
    }

    /// <summary>The toggles (fields of holder) in the group of owner's m_ToggleGroup.</summary>
    private static void InGroup(object holder, Component owner, params string[] toggles)
    {
        Group(owner, Array.ConvertAll(toggles, t => holder.GetType().GetField(t, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(holder)),
            (ToggleExGroup)GetField(owner, "m_ToggleGroup"));
    }

    private static void InGroup(Component owner, params string[] toggles) { InGroup(owner, owner, toggles); }
}
