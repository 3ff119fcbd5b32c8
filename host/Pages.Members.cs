// The lobby's role pages (roles, their skins, weapons, weapon parameters and skills) and the armory's pages (exchanges,
// selling), as the lobby scene sets them.
using System;
using Ixvirex;
using Ixvirex.UI.Lobby.Members;
using UnityEngine;

public static partial class Host
{
    static readonly LobbyPage[] MembersPageSlots = { LobbyPage.Members, LobbyPage.MembersSkinSelect, LobbyPage.GameSkinSelect, LobbyPage.MembersWeaponSelect,
        LobbyPage.GameWeaponSelect, LobbyPage.MembersWeaponParameterUpgrade, LobbyPage.MembersSkillUpgrade, LobbyPage.Warehouse, LobbyPage.WarehouseExchangeWeapon,
        LobbyPage.WarehouseExchangeSkin, LobbyPage.StoreItemSell };

    static partial void MembersPages(LobbyParts parts)
    {
        parts.Pages[LobbyPage.Members] = typeof(MembersPanel);
        parts.Pages[LobbyPage.MembersSkinSelect] = parts.Pages[LobbyPage.GameSkinSelect] = typeof(MembersSkinPanel);
        parts.Pages[LobbyPage.MembersWeaponSelect] = parts.Pages[LobbyPage.GameWeaponSelect] = typeof(MembersWeaponSelectPanel);
        parts.Pages[LobbyPage.MembersWeaponParameterUpgrade] = typeof(MembersWeaponParametersUpgradePanel);
        parts.Pages[LobbyPage.MembersSkillUpgrade] = typeof(MembersSkillUpgradePanel);
        parts.Pages[LobbyPage.Warehouse] = typeof(Ixvirex.UI.Lobby.Warehouse.WarehouseMain);
        parts.Pages[LobbyPage.WarehouseExchangeWeapon] = typeof(Ixvirex.UI.Lobby.Warehouse.Exchange.WarehouseExchangeMain);
        parts.Pages[LobbyPage.WarehouseExchangeSkin] = typeof(Ixvirex.UI.Lobby.Warehouse.Exchange.SkinExchangePanel);
        parts.Pages[LobbyPage.StoreItemSell] = typeof(Ixvirex.UI.Lobby.Store.ItemBox.StoreItemSellPanel);
        parts.Modals.AddRange(new[] { "m_ItemDetailDialog", "m_ExchangeModal", "m_VoucherModel", "m_ParameterConfirmDialog", "m_SkillUpgradeConfirmDialog", "m_SellItemModal", "m_ChestAnimPanel",
            "m_MembersWeaponBuyPanel" });
        // the chest dialog's studio: the three chests of the lobby's own
        SceneTable.RegisterPrefab("Prefabs/ChestStudio", () =>
        {
            GameObject studio = new GameObject("ChestStudio", typeof(Ixvirex.UI.Lobby.ChestStudio));
            PlaceholderFill.FillArray(studio.GetComponent<Ixvirex.UI.Lobby.ChestStudio>(), "m_Treasure", 3);
            return studio;
        });
        // the voucher dialog's cells, a voucher each
        parts.ModalFills.Add(m => PlaceholderFill.FillArray(m.VoucherModel, "m_Cells", 3));
        parts.Fills.Add(pages =>
        {
            // the scene keeps a page's canvas off until the page is shown
            foreach (LobbyPage page in MembersPageSlots)
                ((Canvas)GetField(pages[(int)page], "m_Canvas")).enabled = false;
            // the cell prefabs (typed as the list's base cell) hold the page's own cell
            SetField(pages[(int)LobbyPage.Members], "m_MemberCellPrefab", CellPrefab(typeof(MemberCell)));
            ListSize(pages[(int)LobbyPage.Members], "m_EnhancedScroller");
            foreach (LobbyPage page in new[] { LobbyPage.MembersSkinSelect, LobbyPage.GameSkinSelect })
                SkinSelect(pages[(int)page]);
            foreach (LobbyPage page in new[] { LobbyPage.MembersWeaponSelect, LobbyPage.GameWeaponSelect })
                WeaponSelect(pages[(int)page]);
            // the parameter page: its cells (two parameters a row) and the upgrade's material cell
            UnityEngine.UI.PanelEx parameters = pages[(int)LobbyPage.MembersWeaponParameterUpgrade];
            SetField(parameters, "m_CellPrefab", CellPrefab(typeof(MembersWeaponParametersCell)));
            ListSize(parameters, "m_EnhancedScroller");
            PlaceholderFill.FillArray(parameters, "m_MaterialCells", 1);
            // the skill page: a skill slot for each order of the skill tree (the server's data has one), its level-up animations
            UnityEngine.UI.PanelEx skills = pages[(int)LobbyPage.MembersSkillUpgrade];
            PlaceholderFill.FillArray(skills, "m_Skills", 1);
            foreach (object skill in (Array)GetField(skills, "m_Skills"))
                foreach (string anim in new[] { "nextAnim", "levelupAnim", "levelupArrowAnim" })
                    SetField(skill.GetType().GetField(anim).GetValue(skill), "m_UltraAnimFile", AnimClip());
            // the armory: its six texts, the exchange lists' cells, the item list's cells and a lucky bag's content rows
            PlaceholderFill.FillArray(pages[(int)LobbyPage.Warehouse], "m_Texts", 6);
            foreach (var (page, list, cell, type) in new[] { (LobbyPage.WarehouseExchangeWeapon, "m_EnhancedScroller", "m_CellPrefab", typeof(Ixvirex.UI.Lobby.Warehouse.Exchange.ExchangeWeaponCell)),
                (LobbyPage.WarehouseExchangeSkin, "m_ItemScroller", "m_ItemCellPrefab", typeof(Ixvirex.UI.Lobby.Warehouse.Exchange.ExchangeSkinCell)),
                (LobbyPage.StoreItemSell, "m_EnhancedScroller", "m_CellPrefab", typeof(Ixvirex.UI.Lobby.Store.ItemBox.ItemList.ItemCellView)) })
            {
                SetField(pages[(int)page], cell, CellPrefab(type));
                ListSize(pages[(int)page], list);
            }
            // the exchange lists' filters show their choice in a caption
            foreach (LobbyPage page in new[] { LobbyPage.WarehouseExchangeWeapon, LobbyPage.WarehouseExchangeSkin })
            {
                var filter = (UnityEngine.UI.Dropdown)GetField(pages[(int)page], "m_Filter");
                filter.captionText = (UnityEngine.UI.Text)Child(filter.gameObject, "Label", typeof(UnityEngine.UI.Text));
            }
            SetField(GetField(pages[(int)LobbyPage.StoreItemSell], "m_LuckyBagPanel"), "m_CellPrefab", CellPrefab(typeof(Ixvirex.UI.Lobby.Store.ItemBox.LuckyBag.LuckyBagCellView)));
        });
    }

    /// <summary>A role's skin page (the members' one and the room's one): its skin cell.</summary>
    private static void SkinSelect(UnityEngine.UI.PanelEx page)
    {
        SetField(page, "m_CellPrefab", CellPrefab(typeof(MemberSkinCell)));
        ListSize(page, "m_EnhancedScroller");
    }

    /// <summary>A role's weapon page (the members' one and the room's one): its weapon cell.</summary>
    private static void WeaponSelect(UnityEngine.UI.PanelEx page)
    {
        SetField(page, "m_CellPrefab", CellPrefab(typeof(MembersWeaponCell)));
        ListSize(page, "m_EnhancedScroller");
    }

    /// <summary>An animation of the page's art (not here): a short "play" section.</summary>
    private static UltraAnimFile AnimClip()
    {
        UltraAnimFile clip = ScriptableObject.CreateInstance<UltraAnimFile>();
        clip.FrameRate = 30;
        clip.EndFrame = 2;
        clip.Images = new[] { new UltraAnimImage { Sprite = Sprite.Create(new Texture2D(2, 2), new Rect(0, 0, 2, 2), Vector2.zero) } };
        clip.Sections = new[] { new UltraAnimSection { Name = "play", EndFrame = 2 } };
        clip.Frames = new[] { new UltraAnimFrame(), new UltraAnimFrame(), new UltraAnimFrame() };
        return clip;
    }

    /// <summary>A page's list is as large as its scene lays it out: five cells of 288.</summary>
    private static void ListSize(Component page, string scroller)
    {
        ListSize((EnhancedUI.EnhancedScroller.EnhancedScroller)GetField(page, scroller));
    }

    private static void ListSize(EnhancedUI.EnhancedScroller.EnhancedScroller list)
    {
        ((RectTransform)list.ScrollRect.transform).sizeDelta = new Vector2(1440, 1440);
    }

    /// <summary>Every list under the root as large, before the pages that lay theirs out otherwise set their own.</summary>
    private static void ListSizes(GameObject root)
    {
        foreach (EnhancedUI.EnhancedScroller.EnhancedScroller list in root.GetComponentsInChildren<EnhancedUI.EnhancedScroller.EnhancedScroller>(true))
            ListSize(list);
    }
}
