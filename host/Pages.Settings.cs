// The lobby's settings pages (the main menu's settings button and its menu: account, sign-in form, game settings and the
// battle buttons' layout, report, serial code, invite code), the payment pages (the diamond and gold "+") and the debug
// window's prefab, as their scenes and prefabs set them.
using System;
using Ixvirex;
using Ixvirex.UI.Lobby.PreferenceMenu;
using UnityEngine;
using UnityEngine.UI;

public static partial class Host
{
    static partial void SettingsPages(LobbyParts parts)
    {
        parts.Pages[LobbyPage.PreferenceMenu] = typeof(PreferenceMenuMain);
        parts.Pages[LobbyPage.AccountSetting] = typeof(AccountSetting);
        parts.Pages[LobbyPage.Authentication] = typeof(AccountInfoMain);
        parts.Pages[LobbyPage.GameSetting] = typeof(GameSettingMain);
        parts.Pages[LobbyPage.CustomizeGameUISettings] = typeof(CustomizeGameUISettings);
        parts.Pages[LobbyPage.Report] = typeof(ReportMenuMain);
        parts.Pages[LobbyPage.AwardReceipt] = typeof(AwardReceiptMain);
        parts.Pages[LobbyPage.InviteCode] = typeof(Ixvirex.UI.Lobby.PreferenceMenu.InviteCode.InviteCodeMain);
        parts.Pages[LobbyPage.Iap] = typeof(Ixvirex.UI.Lobby.Iap.IapPanel);
        parts.Pages[LobbyPage.IapDiamondToGold] = typeof(Ixvirex.UI.Lobby.Iap.BuyGoldPanel);
        parts.Modals.AddRange(new[] { "m_WarningPanel", "m_SwitchAccPanel", "m_IapDialog", "m_ItemDetailDialog" });
        parts.Fills.Add(pages =>
        {
            // the main menu's settings button (its scene calls Option)
            MainMenuPanel menu = (MainMenuPanel)pages[(int)LobbyPage.Main];
            ((Button)Child(menu.gameObject, "OptionButton", typeof(Button))).onClick.AddListener(menu.Option);
            // the menu's eight entries, a title and a description each
            PlaceholderFill.FillArray(pages[(int)LobbyPage.PreferenceMenu], "m_TitleTexts", 8);
            PlaceholderFill.FillArray(pages[(int)LobbyPage.PreferenceMenu], "m_DescriptionTexts", 8);
            // the layout editor's three skill buttons, on its screen and its smaller view of the battle
            var layout = pages[(int)LobbyPage.CustomizeGameUISettings];
            PlaceholderFill.FillArray(layout, "m_SkillButtons", 3);
            ((RectTransform)GetField(layout, "m_RootRectTrans")).sizeDelta = new Vector2(1280, 720);
            ((RectTransform)GetField(layout, "m_ViewAreaRectTrans")).sizeDelta = new Vector2(1024, 576);
            // the invite code page's tabs (its main page, its help) in their group, and its reward slots
            var invite = pages[(int)LobbyPage.InviteCode];
            var group = (ToggleExGroup)Child(invite.gameObject, "Tabs", typeof(ToggleExGroup));
            var tabs = (System.Collections.Generic.List<Ixvirex.UI.Lobby.MenuToggleStyle1>)GetField(invite, "m_MenuToggles");
            foreach (string tab in new[] { "MainPageToggle", "HelpToggle" })
            {
                var toggle = (Ixvirex.UI.Lobby.MenuToggleStyle1)Child(group.gameObject, tab, typeof(Ixvirex.UI.Lobby.MenuToggleStyle1));
                SetField(toggle, "m_Group", group);
                tabs.Add(toggle);
            }
            tabs[0].isOn = true;
            PlaceholderFill.FillArray((Component)GetField(invite, "m_MainPage"), "m_Rewards", 3);
        });
    }

    /// <summary>The battle HUD's layout script on its screen: it puts the skill buttons' places where the saved layout has them.</summary>
    private static void BattleLayout(GameObject ui, System.Collections.Generic.List<RectTransform> skillPlaces)
    {
        var layout = Child(ui, "CustomizeGameUI", typeof(Ixvirex.Game.CustomizeGameUI));
        ((RectTransform)GetField(layout, "m_RootRectTrans")).sizeDelta = new Vector2(1280, 720);
        SetField(layout, "m_SkillButtons", skillPlaces.GetRange(0, 3).ToArray());
    }

    /// <summary>The settings screen that the game settings page and the battle's menu
    /// load, and the debug window (its switch button, its window and its pages: the function list first, a button of it
    /// for each other page).</summary>
    private static void SettingsPrefabs()
    {
        SceneTable.RegisterPrefab("Prefabs/UI/Common/SystemSettingsUI", () =>
        {
            GameObject ui = new GameObject("SystemSettingsUI", typeof(RectTransform), typeof(Ixvirex.UI.SystemSettingsUI));
            Component main = Child(ui, "MainSettings", typeof(Ixvirex.UI.Common.SystemSettings.MainSettings));
            SetField(ui.GetComponent<Ixvirex.UI.SystemSettingsUI>(), "m_MainSettings", main);
            // performance: high, medium, low, custom; language: one a language type
            foreach (var choice in new[] { Tuple.Create("m_Performance", Enum.GetValues(typeof(SystemSettings.PerformanceType)).Length), Tuple.Create("m_Language", Enum.GetValues(typeof(LanguageType)).Length) })
            {
                PlaceholderFill.FillArray(main, choice.Item1 + ".m_Buttons", choice.Item2);
                PlaceholderFill.FillArray(main, choice.Item1 + ".m_Icons", choice.Item2);
                var titles = new Graphic[choice.Item2];
                for (int i = 0; i < titles.Length; i++)
                    titles[i] = (Graphic)Child(main.gameObject, choice.Item1 + "Title" + i, typeof(Text));
                SetField(GetField(main, choice.Item1), "m_Titles", titles);
            }
            SetField(GetField(main, "m_TexturesFilter"), "m_DisplayValues", new[] { 0, 1, 2 });
            // the bars' ranges around the values the settings take (resolution 0.6 to 1, 30 to 60 fps, texture levels 0 to 2,
            // sensitivities about their defaults 100 and 2)
            foreach (var bar in new[] { Tuple.Create("m_Resolution", 0.5f, 1f), Tuple.Create("m_FPS", 30f, 60f), Tuple.Create("m_TexturesFilter", 0f, 2f),
                Tuple.Create("m_NormalSensitivity", 0f, 200f), Tuple.Create("m_SniperSensitivity", 0f, 5f) })
            {
                Slider slider = (Slider)GetField(GetField(main, bar.Item1), "m_Bar");
                slider.minValue = bar.Item2;
                slider.maxValue = bar.Item3;
            }
            return ui;
        });
        SceneTable.RegisterPrefab("Prefabs/DebuggerUI", () =>
        {
            GameObject debug = new GameObject("DebuggerUI", typeof(RectTransform), typeof(DebuggerUI));
            GameObject window = new GameObject("m_Window", typeof(RectTransform));
            window.transform.SetParent(debug.transform, false);
            SetField(debug.GetComponent<DebuggerUI>(), "m_Window", window);
            Type[] kinds = { typeof(DebugFunctionSelection), typeof(LoggerUI), typeof(DebugTestButtonPage), typeof(DebugTestSettingPage),
                typeof(DebugSwithButtonSettingUI), typeof(DebugOtherTest), typeof(Ixvirex.Debugger.Profiler.DebugRenderProfiler), typeof(Ixvirex.Debugger.CustomBattle.CustomBattle) };
            var pages = new FunctionUIBase[kinds.Length];
            for (int i = 0; i < kinds.Length; i++)
            {
                pages[i] = (FunctionUIBase)Child(window, kinds[i].Name, kinds[i]);
                pages[i].gameObject.SetActive(false);
            }
            SetField(debug.GetComponent<DebuggerUI>(), "m_Pages", pages);
            PlaceholderFill.FillArray(pages[0], "m_FunctionBtns", kinds.Length - 1);
            // the samples the pages copy (log rows, test buttons, test switches) stand in lists of their own, with their titles
            DebugSample(pages[1], "m_LogSample", typeof(LogUnitUI));
            DebugSample(pages[2], "m_ButtonSample", typeof(Button));
            DebugSample(pages[3], "m_ToggleSample", typeof(Toggle));
            return debug;
        });
    }

    private static void DebugSample(Component page, string field, Type sample)
    {
        GameObject list = new GameObject("List", typeof(RectTransform));
        list.transform.SetParent(page.transform, false);
        Component made = Child(list, field.Substring(2), sample);
        if (sample != typeof(LogUnitUI)) Child(made.gameObject, "Title", typeof(Text));
        SetField(page, field, made);
    }
}
