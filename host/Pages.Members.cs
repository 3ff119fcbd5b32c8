// The lobby's role pages (roles, their skins, weapons, weapon parameters and skills) and the armory's pages (exchanges,
// selling), as the lobby scene sets them.
using System;
using Ixvirex;
using Ixvirex.UI.Lobby.Members;
using UnityEngine;
using UnityEngine.UI;

public static partial class Host
{
    static partial void MembersPages(LobbyParts parts)
    {
        parts.Pages[LobbyPage.Members] = typeof(MembersPanel);
        parts.Pages[LobbyPage.MembersSkinSelect] = parts.Pages[LobbyPage.GameSkinSelect] = typeof(MembersSkinPanel);
        parts.Pages[LobbyPage.MembersWeaponSelect] = parts.Pages[LobbyPage.GameWeaponSelect] = typeof(MembersWeaponSelectPanel);
        parts.Modals.AddRange(new[] { "m_ItemDetailDialog", "m_ExchangeModal", "m_VoucherModel" });
        parts.Fills.Add(pages =>
        {
            // the cell prefabs (typed as the list's base cell) hold the page's own cell
            SetField(pages[(int)LobbyPage.Members], "m_MemberCellPrefab", CellPrefab(typeof(MemberCell)));
            foreach (LobbyPage page in new[] { LobbyPage.MembersSkinSelect, LobbyPage.GameSkinSelect })
                SkinSelect(pages[(int)page]);
            foreach (LobbyPage page in new[] { LobbyPage.MembersWeaponSelect, LobbyPage.GameWeaponSelect })
                WeaponSelect(pages[(int)page]);
        });
    }

    /// <summary>A role's skin page (the members' one and the room's one): its skin cell.</summary>
    private static void SkinSelect(UnityEngine.UI.PanelEx page)
    {
        SetField(page, "m_CellPrefab", Child(page.gameObject, "MemberSkinCell", typeof(MemberSkinCell)));
    }

    /// <summary>A role's weapon page (the members' one and the room's one): its weapon cell.</summary>
    private static void WeaponSelect(UnityEngine.UI.PanelEx page)
    {
        SetField(page, "m_CellPrefab", Child(page.gameObject, "MembersWeaponCell", typeof(MembersWeaponCell)));
    }
}
