// The start: the engine's part and no more. Runs the game's [RuntimeInitializeOnLoadMethod] methods, fills the scene
// table with the root objects of each scene the code loads, loads "Launcher" and drives frames in real time.
// Usage: host [--frames N] [--seconds S]   (no limit: until stopped or Application.Quit)
using System;
using Stopwatch = System.Diagnostics.Stopwatch;
using System.Threading;
using Ixvirex;
using Ixvirex.Tutorials;
using UnityEngine;

public static class Host
{
    public const float FrameTime = 1f / 30f;
    /// <summary>The map scenes the code and the stand-in server's data name.</summary>
    public static readonly string[] Maps = { "mp_1002", "mp_2001" };

    /// <summary>Runs the start-up methods and fills the scene table.</summary>
    public static void Setup()
    {
        PlayerLoopDriver.RunInitializeOnLoadMethods(typeof(ManifestScriptable).Assembly, typeof(Ixvirex.Networking.NetworkManager).Assembly, typeof(ClientData).Assembly);
        SceneTable.Register("Launcher", () => { Scene("Launcher", typeof(Launcher)); Scene("Jingle", typeof(Jingle)); });
        SceneTable.Register("VersionVerify", () => Scene("VersionVerify", go => PlaceholderFill.FillArray(go.GetComponent<VersionVerify>(), "m_Buttons", 1), typeof(VersionVerify)));
        SceneTable.Register("DataUpdate", () => Scene("DataUpdate", go => PlaceholderFill.FillArray(go.GetComponent<ServerSelect>(), "m_ServerLists", 5),
            typeof(LoginFlowCore), typeof(ServerSelect), typeof(DataUpdateMain), typeof(Login2)));
        SceneTable.Register("Switching", () => { });
        SceneTable.Register("Lobby2", Lobby2);
        SceneTable.Register("LobbyTutorial", () => Scene("LobbyTutorial", typeof(Lobby), typeof(LobbyTutorialMain)));
        SceneTable.Register("GameLoading", () => Scene("GameLoading", typeof(GameLoading)));
        SceneTable.RegisterPrefab("LauncherUIManager", () => new GameObject("LauncherUIManager", typeof(LauncherUIManager)));
        // a map scene holds the world; GameLoading builds the GameLogic itself once the scene is in
        foreach (string map in Maps)
            SceneTable.Register(map, MapScene);
        BattlePrefabs();
    }

    /// <summary>The battle's prefabs the code loads from Resources: each a root with the scripts its users find on it.</summary>
    private static void BattlePrefabs()
    {
        Prefab("Prefabs/GameLoadingPanelPVE", typeof(RectTransform), typeof(GameLoadingPanel_PVE));
        Prefab("Prefabs/GameLoadingPanelPVP", typeof(RectTransform), typeof(GameLoadingPanel_PVP));
        Prefab("Prefabs/Managers", typeof(AttackManager), typeof(CharacterStatus), typeof(SkillManager), typeof(BuffManager), typeof(ItemManager), typeof(InteractionManager));
        Prefab("Prefabs/CameraControlManager", typeof(CameraControlManager));
        Prefab("Prefabs/Status");
        Prefab("Prefabs/PlayerPrefab", typeof(CharacterController), typeof(RoleController));
        // bots of a single-player stage and the tutorial's monsters: the body with its controller, the behaviour tree's holder
        SceneTable.RegisterPrefab("Prefabs/PvE_BotPrefab", () =>
        {
            // the bot's motion drives the body it stands on
            GameObject bot = new GameObject("PvE_BotPrefab", typeof(CapsuleCollider), typeof(PartnerController), typeof(Ixvirex.AI.Bots.MotionAdapter), typeof(Ixvirex.AI.Bots.BotMain));
            SetField(bot.GetComponent<Ixvirex.AI.Bots.BotMain>(), "m_Motion", bot.GetComponent<Ixvirex.AI.Bots.MotionAdapter>());
            return bot;
        });
        SceneTable.RegisterPrefab("Prefabs/AI/BotBehaviorMain", () =>
        {
            GameObject main = BehaviorMain(typeof(Ixvirex.AI.Bots.ParamAdapter), new Ixvirex.AI.Bots.Behavior.RoleStatusUpdater());
            // the skill trees by role (their tasks are assets too): one that runs nothing
            SetField(main.GetComponent<Ixvirex.AI.Bots.ParamAdapter>(), "m_SkillMapping", new[] { ScriptableObject.CreateInstance<BehaviorDesigner.Runtime.ExternalBehaviorTree>() });
            return main;
        });
        Prefab("Prefabs/AI/Monsters/monster002_Tutorial", typeof(CapsuleCollider), typeof(Ixvirex.AI.Tutorial.TutorialAIMain));
        Prefab("Prefabs/AI/TutorialAIBehaviorMain", typeof(Ixvirex.AI.Tutorial.TutorialParamAdapter));
        // the models the role and monster bundles hold (art is not here: the scripts that find their parts)
        Prefab("ace_001", typeof(CharacterOperator));
        SceneTable.RegisterPrefab("ar_01", () =>
        {
            GameObject gun = new GameObject("ar_01", typeof(WeaponOperator));
            new GameObject("RagDoll", typeof(Rigidbody)).transform.SetParent(gun.transform, false);
            return gun;
        });
        Prefab("monster_002_01", typeof(MonsterReferencePoints));
        Prefab("Ragdoll_monster_002_01", typeof(MonsterRagdoll));
        Prefab("Prefabs/Tutorials/GameTutorial", typeof(RectTransform), typeof(Canvas), typeof(GameTutorialMain));
        SceneTable.RegisterPrefab("Prefabs/UI", () =>
        {
            GameObject ui = new GameObject("UI", typeof(UIManager), typeof(StageTimer));
            foreach (Type t in new[] { typeof(GameSkillUI), typeof(GameMarksUI), typeof(GameScoreUI), typeof(GameItemUI), typeof(GameBattleWarningUI), typeof(GameWeaponUI),
                typeof(GameMessageUI), typeof(GameChatUI), typeof(GameEmoUI), typeof(BattleMessageManager), typeof(SinglePlayUI), typeof(TinyDrama), typeof(WaitReborn) })
                new GameObject(t.Name, typeof(RectTransform), t).transform.SetParent(ui.transform, false);
            // what the HUD's art sets: the score's two backgrounds, a stage result's stars and drop buttons
            Component score = ui.GetComponentInChildren<GameScoreUI>(true), single = ui.GetComponentInChildren<SinglePlayUI>(true);
            PlaceholderFill.Fill(score);
            PlaceholderFill.Fill(single);
            PlaceholderFill.FillArray(score, "m_BGs", 2);
            PlaceholderFill.FillArray(single, "m_Result.m_FrameAnis.Stars", 3);
            PlaceholderFill.FillArray(single, "m_Result.m_ItemBtns.Drops", 4);
            // the skill buttons' places, and the med pack button is a button
            Component skills = ui.GetComponentInChildren<GameSkillUI>(true);
            PlaceholderFill.Fill(skills);
            var places = (System.Collections.Generic.List<RectTransform>)Field(skills, "m_SkillButtonPos");
            for (int i = 0; i < 4; i++)
            {
                places.Add(new GameObject("m_SkillButtonPos" + i, typeof(RectTransform)).GetComponent<RectTransform>());
                places[i].SetParent(skills.transform, false);
            }
            Component items = ui.GetComponentInChildren<GameItemUI>(true);
            PlaceholderFill.Fill(items);
            ((Component)Field(items, "m_MedPackButton")).gameObject.AddComponent<UnityEngine.UI.Button>();
            // the buy box's buttons hold their labels
            object buyBox = Field(items, "m_BuyCheck");
            foreach (string button in new[] { "m_BuyButton", "m_CancelButton" })
                new GameObject("Text", typeof(RectTransform), typeof(UnityEngine.UI.Text)).transform.SetParent(((Component)Field(buyBox, button)).transform, false);
            return ui;
        });
    }

    /// <summary>A behaviour tree's holder: its adapter's tree (m_Target) runs the root task over and over (the tree assets
    /// are not here: the root is one of the project's tasks).</summary>
    private static GameObject BehaviorMain(Type adapter, BehaviorDesigner.Runtime.Tasks.Task root)
    {
        GameObject main = new GameObject("BehaviorMain", adapter, typeof(BehaviorDesigner.Runtime.BehaviorTree));
        var tree = main.GetComponent<BehaviorDesigner.Runtime.BehaviorTree>();
        tree.GetBehaviorSource().RootTask = root;
        tree.startWhenEnabled = false;
        tree.restartWhenComplete = true;
        SetField(main.GetComponent(adapter), "m_Target", tree);
        return main;
    }

    /// <summary>A script's serialized field, as the scene or prefab file would have set it.</summary>
    private static object Field(object o, string name)
    {
        return o.GetType().GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(o);
    }

    private static void SetField(object o, string name, object value)
    {
        o.GetType().GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(o, value);
    }

    /// <summary>A map scene: the world root, its spawn points (four a team) and the managers it starts.</summary>
    private static void MapScene()
    {
        GameObject world = Scene("WorldRoot", typeof(WorldRoot), typeof(SpawnPointManager));
        SpawnPointManager spawns = world.GetComponent<SpawnPointManager>();
        foreach (string team in new[] { "m_Team1List", "m_Team2List" })
        {
            var points = new System.Collections.Generic.List<Transform>();
            for (int i = 0; i < 4; i++)
            {
                Transform point = new GameObject(team + i).transform;
                point.SetParent(world.transform, false);
                point.position = new Vector3(i * 2, 0, team == "m_Team1List" ? -20 : 20);
                points.Add(point);
            }
            typeof(SpawnPointManager).GetField(team, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(spawns, points);
        }
        typeof(WorldRoot).GetField("m_Managers", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(world.GetComponent<WorldRoot>(), new SettingManagerBase[] { spawns });
    }

    private static void Prefab(string path, params Type[] components)
    {
        SceneTable.RegisterPrefab(path, () => new GameObject(path.Substring(path.LastIndexOf('/') + 1), components));
    }

    /// <summary>The lobby with the panels its start reaches; the arrays its art fills (chests, menu notices, rank groups).</summary>
    private static void Lobby2()
    {
        Scene("TeamInvitePanel", typeof(Ixvirex.UI.Lobby.TeamInvitePanel));
        Scene("ChatPanel", typeof(Ixvirex.UI.Lobby.Chat.ChatPanel));
        Scene("Lobby", lobby =>
        {
            PlaceholderFill.FillArray(lobby.GetComponentInChildren<Ixvirex.UI.Lobby.ChestStudio>(true), "m_Treasure", 3);
            PlaceholderFill.FillArray(lobby.GetComponentInChildren<MainMenuPanel>(true), "m_MenuNotice.NoticeIcons", 7);
            PlaceholderFill.FillArray(lobby.GetComponentInChildren<Ixvirex.UI.Lobby.Information.InformationManager>(true), "m_RankGroupTextures", 6);
        }, typeof(Lobby));
    }

    private static GameObject Scene(string root, params Type[] components) { return Scene(root, null, components); }

    /// <summary>A scene root (and a camera, as every scene has), built as SceneTable.Spawn does; content sets what the
    /// scene file would have set beyond placeholders, before Awake.</summary>
    private static GameObject Scene(string root, Action<GameObject> content, params Type[] components)
    {
        Debug.Log("[host] scene " + Application.loadedLevelName + ": " + root);
        if (Camera.main == null) SceneTable.Spawn("Main Camera", typeof(Camera)).tag = "MainCamera";
        GameObject go = new GameObject(root);
        go.SetActive(false);
        foreach (Type t in components) go.AddComponent(t);
        foreach (Component c in go.GetComponents<Component>()) PlaceholderFill.Fill(c);
        if (content != null) content(go);
        go.SetActive(true);
        return go;
    }

    /// <summary>Loads "Launcher" and runs frames of FrameTime in real time until the limits (0: none), a quit or done().</summary>
    public static void Run(int frames, double seconds, Func<bool> done = null)
    {
        Application.LoadLevel("Launcher");
        Stopwatch clock = Stopwatch.StartNew();
        for (int n = 0; (frames <= 0 || n < frames) && (seconds <= 0 || clock.Elapsed.TotalSeconds < seconds) && !PlayerLoopDriver.QuitRequested && (done == null || !done()); n++)
        {
            PlayerLoopDriver.Frame(FrameTime);
            int wait = (int)((n + 1) * FrameTime * 1000 - clock.ElapsedMilliseconds);
            if (wait > 0) Thread.Sleep(wait);
        }
    }

    public static void Main(string[] args)
    {
        int frames = 0;
        double seconds = 0;
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            if (args[i] == "--frames") frames = int.Parse(args[i + 1]);
            else if (args[i] == "--seconds") seconds = double.Parse(args[i + 1], System.Globalization.CultureInfo.InvariantCulture);
        }
        Setup();
        Run(frames, seconds);
        Environment.Exit(0); // the game's network threads do not hold the process, as the player's quit does not wait on them
    }
}
