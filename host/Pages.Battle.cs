// The lobby's PvP pages as their scene sets them: the game modes, the multi-play modes, the room (its role cells, its
// custom room from Resources, the wait and invite modals) and the invite page.
using System;
using Ixvirex;
using Ixvirex.UI.Lobby.Battle;
using Ixvirex.UI.Lobby.Members;
using Ixvirex.UI.Lobby.Members.Invite;
using UnityEngine;

public static partial class Host
{
    static partial void BattlePages(LobbyParts parts)
    {
        parts.Pages[LobbyPage.GameMode] = typeof(GameModePanel);
        parts.Pages[LobbyPage.MultiPlayGame] = typeof(MultiPlayPanel);
        parts.Pages[LobbyPage.GameSelectRole] = typeof(BattleMemberPanel);
        parts.Pages[LobbyPage.MembersInvite] = typeof(MembersInvitePanel);
        parts.Modals.AddRange(new[] { "m_WaitPanel", "m_MembersWaitReadyPanel", "m_MembersTeamInvitePanel", "m_PlayerOperationModal" });
        // the custom room: four places a side (the invite slot opens MembersInvite), the map picker
        SceneTable.RegisterPrefab(CustomGameRoomMain.PREFAB_PATH, () =>
        {
            GameObject room = new GameObject("CustomGameRoom", typeof(RectTransform), typeof(CustomGameRoomMain));
            PlaceholderFill.Fill(room.GetComponent<CustomGameRoomMain>());
            PlaceholderFill.FillArray(room.GetComponent<CustomGameRoomMain>(), "m_Team1", 4);
            PlaceholderFill.FillArray(room.GetComponent<CustomGameRoomMain>(), "m_Team2", 4);
            return room;
        });
        parts.Fills.Add(pages =>
        {
            // the room's role cells and the invite page's rows, and the invite page's tabs in their group
            Component room = pages[(int)LobbyPage.GameSelectRole], invite = pages[(int)LobbyPage.MembersInvite];
            SetField(room, "m_MemberCellPrefab", CellPrefab(typeof(MemberCell)));
            // the role list's view, four cells high
            ((RectTransform)((Component)GetField(room, "m_EnhancedScroller")).transform).sizeDelta = new Vector2(1152, 1152);
            SetField(GetField(room, "m_RoleSkill"), "m_SkillCellPrefab", CellPrefab(typeof(MultiPlayRoleSkillCell)));
            SetField(invite, "m_CellPrefab", CellPrefab(typeof(MembersInviteCell)));
            InGroup(invite, "m_AllianceToggle", "m_NearbyFriendsToggle", "m_SnsToggle");
        });
    }
}
