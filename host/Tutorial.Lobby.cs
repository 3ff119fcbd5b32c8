// The lobby tutorial's root as its scene holds it: LobbyTutorialMain and its tree (an asset, not here) of the project's
// lobby step tasks, the steps' pages (Tutorials/Lobby), the tutorial's main menu and the dialogues' player.
using System;
using BehaviorDesigner.Runtime;
using Ixvirex;
using Ixvirex.Tutorials;
using UnityEngine;
using UnityEngine.UI;

public static partial class Host
{
    /// <summary>The tree as a sequence in the scenario's order: the naming (a player with no name yet), the daily login, the
    /// dialogues 1 to 5 each before the step it leads to (the menu's mission button, the mission page's achievement, the
    /// achievement's button, the multiplayer page's button), then the members page, whose begin completes the tutorial and
    /// whose battle button starts a PvP match (its back button leaves for the lobby). The sixth dialogue (the player named,
    /// as the fifth) has no step left on this way. Each step's page is named in the tree's variables and lets its buttons through the tutorial's input (its
    /// LobbyPageSettings); the buttons the scene wires to StepEnd are wired here.</summary>
    private static void LobbyTutorialRoot()
    {
        Scene("LobbyTutorial", root =>
        {
            LobbyTutorialMain main = root.GetComponent<LobbyTutorialMain>();
            var tree = root.GetComponent<BehaviorTree>();
            tree.startWhenEnabled = false;
            SetField(main, "m_Behavior", tree);
            // the input the tutorial lets through everywhere: the dialogues and the lobby's modals
            SetField(main, "m_CommonObjRoots", new[] { Child(root, "TinyDrama", typeof(TinyDrama)).gameObject, UnityEngine.Object.FindObjectOfType<LobbyModal>().gameObject });
            // the tutorial's main menu over the lobby's, its buttons locked but the one a step opens
            var buttons = new System.Collections.Generic.List<Ixvirex.Tutorials.Lobby.MenuButtonControl>();
            foreach (string toggle in new[] { "GameToggle", "MembersToggle", "MissionToggle", "CompanyToggle", "StoreToggle" })
                buttons.Add((Ixvirex.Tutorials.Lobby.MenuButtonControl)Child(root, toggle, typeof(Ixvirex.Tutorials.Lobby.MenuButtonControl)));
            SetField(main, "m_MainMenuButtons", buttons.ToArray());
            ((ToggleEx)GetField(buttons[2], "m_Button")).onValueChanged.AddListener((toggle, on) => { if (on) main.StepEnd(); });

            var pages = new System.Collections.Generic.List<GameObject>();
            Func<string, Type, string, Component> page = (name, script, button) =>
            {
                GameObject go = new GameObject(name, typeof(RectTransform));
                go.SetActive(false);
                go.transform.SetParent(root.transform, false);
                Component c = go.AddComponent(script);
                if (script.GetField("m_Main", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance) != null) SetField(c, "m_Main", main);
                PlaceholderFill.Fill(c);
                LobbyPageSettings settings = c as LobbyPageSettings;
                if (settings == null) settings = go.AddComponent<LobbyPageSettings>();
                if (button == "StepButton") ((Button)Child(go, button, typeof(Button))).onClick.AddListener(main.StepEnd);
                if (button != null) SetField(settings, "m_ActivatedButtons", new[] { go.transform.Find(button).GetComponent<Button>() });
                tree.SetVariable(name, new SharedGameObject { Value = go });
                pages.Add(go);
                return c;
            };
            page("RegisterNameInLobby", typeof(Ixvirex.Tutorials.Lobby.RegisterNameInLobby), null);
            SetField(GetField(page("DailyLogin", typeof(Ixvirex.Tutorials.Lobby.DailyLogin), null), "m_DailyLoginModal"), "m_GotAnimController", GotAnimController());
            page("Dialogue", typeof(RectTransform), null);
            SetField(page("MissionMenu", typeof(LobbyPageSettings), null), "m_ActivatedMainMenuButtons", new[] { buttons[2] });
            page("Mission", typeof(Ixvirex.Tutorials.Lobby.Mission), "StepButton");
            page("Achievement", typeof(Ixvirex.Tutorials.Lobby.Achievement), "StepButton");
            page("MultiPlay", typeof(Ixvirex.Tutorials.Lobby.MultiPlay), "m_Button");
            // the members page: its back button and its battle button, and the list's cell (a role's row) as the page's prefab
            Component members = page("Members", typeof(Ixvirex.Tutorials.Lobby.Members), "StepButton");
            Component cell = Child(members.gameObject, "m_CellSample", typeof(Ixvirex.Tutorials.Lobby.MemberRoleCell));
            cell.gameObject.SetActive(false);
            SetField(members, "m_CellSample", cell);
            SetField(members.GetComponent<LobbyPageSettings>(), "m_ActivatedButtons", new[] { members.transform.Find("StepButton").GetComponent<Button>(), (Button)GetField(members, "m_BattleButton") });
            SetField(main, "m_UIObjs", pages.ToArray());

            foreach (string name in new[] { "IsCompleted", "IsFailedEnd", "IsRestoring", "ShowRegisterName", "FirstPvPWon" })
                tree.SetVariable(name, new SharedBool());
            tree.SetVariable("RestoringCheckpoint", new SharedTutorialStep());
            tree.SetVariable("DramaMain", new SharedTinyDrama());
            tree.SetVariable("Main", new SharedLobbyTutorialMain { Value = main });
            var steps = new BehaviorDesigner.Runtime.Tasks.Sequence();
            steps.Children.Add(LobbyTutorialTask(TutorialStep.Lobby_Register_Name, "RegisterNameInLobby"));
            steps.Children.Add(LobbyTutorialTask(TutorialStep.Lobby_DailyLogin, "DailyLogin"));
            steps.Children.Add(LobbyTutorialDialogue(TutorialStep.Lobby_Dialogue_1, 1, "Dialogue", false));
            int dialogue = 1;
            foreach (var step in new[] { Tuple.Create(TutorialStep.Lobby_Mission, "MissionMenu"), Tuple.Create(TutorialStep.Lobby_Mission_Achievement, "Mission"),
                Tuple.Create(TutorialStep.Lobby_Mission_RedirectToMultiPlay, "Achievement"), Tuple.Create(TutorialStep.Lobby_MultiPlay_Members_Intro, "MultiPlay") })
            {
                steps.Children.Add(LobbyTutorialDialogue(step.Item1, ++dialogue, step.Item2, true));
                steps.Children.Add(LobbyTutorialTask(step.Item1, step.Item2));
            }
            steps.Children.Add(new LobbyTutorialStepBegin { CurrentStep = new SharedTutorialStep { Value = TutorialStep.Lobby_MultiPlay_Members } });
            steps.Children.Add(LobbyTutorialTask(TutorialStep.Lobby_MultiPlay_Members_Back, "Members"));
            tree.GetBehaviorSource().RootTask = steps;
        }, typeof(BehaviorTree), typeof(LobbyTutorialMain));
    }

    private static LobbyTutorialScenario LobbyTutorialDialogue(TutorialStep step, int index, string page, bool keepPage)
    {
        return new LobbyTutorialScenario
        {
            CurrentStep = new SharedTutorialStep { Value = step },
            Drama = new SharedTinyDrama { Name = "DramaMain" },
            Target = new SharedGameObject { Name = page },
            DramaIndex = new SharedInt { Value = index },
            DramaTag = new SharedString { Value = "main" },
            IsKeepingUI = new SharedBool { Value = keepPage },
        };
    }

    private static LobbyTutorialStep LobbyTutorialTask(TutorialStep step, string page)
    {
        return new LobbyTutorialStep
        {
            CurrentStep = new SharedTutorialStep { Value = step },
            Targets = new[] { new SharedGameObject { Name = page } },
            IsKeepingUI = new SharedBool(),
        };
    }
}
