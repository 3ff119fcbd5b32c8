// The lobby's single-player pages: the game mode page, the role list and a role's chapter page with its stage detail and
// sweep panel, as their scenes set them.
using Ixvirex;
using UnityEngine;

public static partial class Host
{
    static partial void SinglePlayPages(LobbyParts parts)
    {
        parts.Pages[LobbyPage.GameMode] = typeof(Ixvirex.UI.Lobby.Battle.GameModePanel);
        parts.Pages[LobbyPage.SinglePlayRole] = typeof(Ixvirex.RoleSelectPanel);
        parts.Pages[LobbyPage.SinglePlayChapter] = typeof(Ixvirex.ChapterSelectPanel);
        parts.Fills.Add(pages =>
        {
            // a role row's chapter marks (finished, current, ahead)
            PlaceholderFill.FillArray((Component)GetField(pages[(int)LobbyPage.SinglePlayRole], "m_RoleCellPanelPrefab"), "m_ChapterStatusSprites", 3);
            Component chapters = pages[(int)LobbyPage.SinglePlayChapter];
            Component control = (Component)GetField(chapters, "m_ChapterScrollerControl"), detail = (Component)GetField(chapters, "m_DetailPanel");
            PlaceholderFill.FillArray((Component)GetField(control, "m_CellPrefab"), "m_Stars.m_Stars", 3);
            // the stage detail follows the page's own list, its drops four a half, its medals three
            SetField(detail, "m_ChapterScrollerControl", control);
            PlaceholderFill.FillArray(detail, "m_Unlock.ItemButtons", 4);
            PlaceholderFill.FillArray(detail, "m_Lock.ItemButtons", 4);
            PlaceholderFill.FillArray(detail, "m_Unlock.Stars.m_Stars", 3);
            // the sweep panel's log lies deeper than placeholders reach: its samples, a run's four drops, the sweeping clip
            object unlock = GetField(detail, "m_Unlock");
            Component rewards = (Component)GetField(unlock.GetType().GetField("SweepPanel").GetValue(unlock), "m_RewardUI");
            PlaceholderFill.Fill(rewards);
            Component runs = (Component)GetField(rewards, "m_RewardSetSample");
            PlaceholderFill.FillArray(runs, "m_DropItems", 4);
            runs.gameObject.SetActive(false);
            UltraAnimFile clip = ScriptableObject.CreateInstance<UltraAnimFile>();
            clip.FrameRate = 30;
            clip.EndFrame = 2;
            clip.Images = new[] { new UltraAnimImage { Sprite = Sprite.Create(new Texture2D(2, 2), new Rect(0, 0, 2, 2), Vector2.zero) } };
            clip.Sections = new[] { new UltraAnimSection { Name = "play", EndFrame = 2 } };
            clip.Frames = new[] { new UltraAnimFrame(), new UltraAnimFrame(), new UltraAnimFrame() };
            SetField(GetField(GetField(rewards, "m_SweepingSample"), "m_SweepingAni"), "m_UltraAnimFile", clip);
        });
    }
}
