// The lobby's single-player pages: the game mode page, the role list and a role's chapter page with its stage detail and
// sweep panel, as their scenes set them.
using Ixvirex;
using UnityEngine;

public static partial class Host
{
    static partial void SinglePlayPages(LobbyParts parts)
    {
        parts.Pages[LobbyPage.SinglePlayRole] = typeof(Ixvirex.RoleSelectPanel);
        parts.Pages[LobbyPage.SinglePlayChapter] = typeof(Ixvirex.ChapterSelectPanel);
        parts.Fills.Add(pages =>
        {
            // a role row's chapter marks (finished, current, ahead)
            PlaceholderFill.FillArray((Component)GetField(pages[(int)LobbyPage.SinglePlayRole], "m_RoleCellPanelPrefab"), "m_ChapterStatusSprites", 3);
            Component chapters = pages[(int)LobbyPage.SinglePlayChapter];
            Component control = (Component)GetField(chapters, "m_ChapterScrollerControl"), detail = (Component)GetField(chapters, "m_DetailPanel");
            PlaceholderFill.FillArray((Component)GetField(control, "m_CellPrefab"), "m_Stars.m_Stars", 3);
            // the stage detail follows the page's own list (the scene holds no second one), its drops four a half, its medals three
            Object.DestroyImmediate(((Component)GetField(detail, "m_ChapterScrollerControl")).gameObject);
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
            SetField(GetField(GetField(rewards, "m_SweepingSample"), "m_SweepingAni"), "m_UltraAnimFile", AnimClip());
        });
    }

    /// <summary>The battle HUD's control layout (CustomizeGameUI) over a 1920x1080 screen: the buttons it places at the
    /// points the player saved (the fire, dodge, three skill places, med pack, item, voice and emote buttons); the touch
    /// input and its move stick; the skill button templates' buttons of their kind.</summary>
    private static void HudControls(GameObject ui)
    {
        GameObject root = new GameObject("CustomizeGameUI", typeof(RectTransform), typeof(Ixvirex.Game.CustomizeGameUI));
        root.transform.SetParent(ui.transform, false);
        ((RectTransform)root.transform).sizeDelta = new Vector2(1920, 1080);
        Component layout = root.GetComponent<Ixvirex.Game.CustomizeGameUI>(), manager = ui.GetComponent<UIManager>(), items = ui.GetComponentInChildren<GameItemUI>(true);
        System.Func<object, Transform> place = o =>
        {
            if (o != null) return ((Component)o).transform;
            GameObject button = new GameObject("Button", typeof(RectTransform));
            button.transform.SetParent(root.transform, false);
            return button.transform;
        };
        SetField(layout, "m_RootRectTrans", root.transform);
        SetField(layout, "m_SkillButtons", ((System.Collections.Generic.List<RectTransform>)GetField(ui.GetComponentInChildren<GameSkillUI>(true), "m_SkillButtonPos")).GetRange(0, 3).ToArray());
        SetField(layout, "m_AttackButton", place(GetField(manager, "m_AttackButton")));
        SetField(layout, "m_DodgeButton", place(GetField(manager, "m_ActionButton")));
        SetField(layout, "m_MedKitButton", place(GetField(items, "m_MedPackButton")));
        SetField(layout, "m_ItemButton", place(GetField(items, "m_ItemUseButton")));
        SetField(layout, "m_VoiceButton", place(null));
        SetField(layout, "m_EmotionButton", place(GetField(ui.GetComponentInChildren<GameEmoUI>(true), "m_EmotionSelectButton")));
        // the touch input the move stick steers by, and the stick it shows
        ui.AddComponent<InputManager>();
        Child(ui, "JoyStick", typeof(JoyStick));
        // the skill buttons' templates hold the button of their kind: a tap uses a fixed skill, a release a held one
        foreach (var kind in new[] { ("m_FixedButton", typeof(Ixvirex.UI.Game.SkillButton_Fixed)), ("m_PassiveButton", typeof(Ixvirex.UI.Game.SkillButton_AttackHold)) })
        {
            var template = (Ixvirex.UI.Game.UISkillButton)GetField(ui.GetComponentInChildren<GameSkillUI>(true), kind.Item1);
            GameObject button = template.UIButton.gameObject;
            Object.DestroyImmediate(template.UIButton);
            template.UIButton = (Ixvirex.UI.Game.SkillButtonBase)button.AddComponent(kind.Item2);
        }
    }
}
