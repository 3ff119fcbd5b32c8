// The start: the engine's part and no more. Runs the game's [RuntimeInitializeOnLoadMethod] methods, fills the scene
// table with the root objects of each scene the code loads, loads "Launcher" and drives frames in real time.
// Usage: host [--frames N] [--seconds S]   (no limit: until stopped or Application.Quit)
using System;
using System.Linq;
using Stopwatch = System.Diagnostics.Stopwatch;
using System.Threading;
using Ixvirex;
using Ixvirex.Tutorials;
using UnityEngine;

public static partial class Host
{
    public const float FrameTime = 1f / 30f;
    /// <summary>The map scenes the code and the stand-in server's data name.</summary>
    public static readonly string[] Maps = { "mp_1002", "mp_2001" };
    /// <summary>The role models (role and skin) and weapon models the stand-in server's data names.</summary>
    public static readonly string[] Models = { "ace_001", "kite_001" }, Weapons = { "ar_01" };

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
        SceneTable.Register("LobbyTutorial", LobbyTutorial);
        SceneTable.Register("GameLoading", () => Scene("GameLoading", typeof(GameLoading)));
        SceneTable.RegisterPrefab("LauncherUIManager", () => new GameObject("LauncherUIManager", typeof(LauncherUIManager)));
        Prefab("Prefabs/HintPanel", typeof(RectTransform), typeof(HintPanel)); // the pop-up the error handler and the pages show
        // a map scene holds the world; GameLoading builds the GameLogic itself once the scene is in
        foreach (string map in Maps)
            SceneTable.Register(map, MapScene);
        BattlePrefabs();
        SettingsPrefabs();
    }

    /// <summary>The battle's prefabs the code loads from Resources: each a root with the scripts its users find on it.</summary>
    private static void BattlePrefabs()
    {
        Prefab("Prefabs/GameLoadingPanelPVE", typeof(RectTransform), typeof(GameLoadingPanel_PVE));
        Prefab("Prefabs/GameLoadingPanelPVP", typeof(RectTransform), typeof(GameLoadingPanel_PVP));
        Prefab("Prefabs/Managers", typeof(AttackManager), typeof(CharacterStatus), typeof(SkillManager), typeof(BuffManager), typeof(ItemManager), typeof(InteractionManager), typeof(SpawnManager));
        // the camera rig holds the battle's main camera (the map scene has none of its own)
        SceneTable.RegisterPrefab("Prefabs/CameraControlManager", () =>
        {
            GameObject rig = new GameObject("CameraControlManager", typeof(CameraControlManager));
            new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" }.transform.SetParent(rig.transform, false);
            return rig;
        });
        Prefab("Prefabs/Status");
        // the role's and the rival's capsules stand on their feet
        SceneTable.RegisterPrefab("Prefabs/PlayerPrefab", () => { GameObject role = new GameObject("PlayerPrefab", typeof(CharacterController), typeof(RoleController)); role.GetComponent<CharacterController>().center = Vector3.up; return role; });
        SceneTable.RegisterPrefab("Prefabs/RivalPrefab", () => { GameObject rival = new GameObject("RivalPrefab", typeof(CharacterController), typeof(RivalController)); rival.GetComponent<CharacterController>().center = Vector3.up; return rival; });
        // bots of a single-player stage and the tutorial's monsters: the body with its controller, the behaviour tree's holder
        SceneTable.RegisterPrefab("Prefabs/PvE_BotPrefab", () =>
        {
            // the bot's motion drives the body it stands on
            GameObject bot = new GameObject("PvE_BotPrefab", typeof(CapsuleCollider), typeof(PartnerController), typeof(Ixvirex.AI.Bots.MotionAdapter), typeof(Ixvirex.AI.Bots.BotMain));
            SetField(bot.GetComponent<Ixvirex.AI.Bots.BotMain>(), "m_Motion", bot.GetComponent<Ixvirex.AI.Bots.MotionAdapter>());
            bot.GetComponent<CapsuleCollider>().center = Vector3.up;
            return bot;
        });
        SceneTable.RegisterPrefab("Prefabs/AI/BotBehaviorMain", () =>
        {
            // the bot's brain (its tree is an asset): its health kept, a foe in sight found, turned to, aimed at and shot after
            // its reaction time
            var brain = new BehaviorDesigner.Runtime.Tasks.Sequence();
            brain.Children.AddRange(new BehaviorDesigner.Runtime.Tasks.Task[] { new Ixvirex.AI.Bots.Behavior.Initial(), new Ixvirex.AI.Bots.Behavior.RoleStatusUpdater(), new Ixvirex.AI.Bots.Behavior.ScanFoe(),
                new Ixvirex.AI.Bots.Behavior.AimTarget { AimSpeed = 5f, Precision = new BehaviorDesigner.Runtime.SharedFloat { Name = "精準度" }, MinAngle = 1f, MaxAngle = 5f },
                new Ixvirex.AI.Bots.Behavior.AttackTarget { RoleMotion = new BehaviorDesigner.Runtime.SharedMotionAdapter { Name = "MotionControl" }, TimeOutDuration = new BehaviorDesigner.Runtime.SharedFloat { Name = "搜索反應時間" } } });
            GameObject main = BehaviorMain(typeof(Ixvirex.AI.Bots.ParamAdapter), brain);
            var tree = main.GetComponent<BehaviorDesigner.Runtime.BehaviorTree>();
            foreach (string point in new[] { "MyMainTrans", "MyHeadTrans", "MyBodyTrans" })
                tree.SetVariable(point, new BehaviorDesigner.Runtime.SharedTransform());
            tree.SetVariable("DetectedID", new BehaviorDesigner.Runtime.SharedInt());
            tree.SetVariable("TargetDistance", new BehaviorDesigner.Runtime.SharedFloat());
            tree.SetVariable("CurrentAimPoint", new BehaviorDesigner.Runtime.SharedVector3());
            // the skill trees by role (their tasks are assets too): one that runs nothing
            SetField(main.GetComponent<Ixvirex.AI.Bots.ParamAdapter>(), "m_SkillMapping", new[] { ScriptableObject.CreateInstance<BehaviorDesigner.Runtime.ExternalBehaviorTree>() });
            return main;
        });
        SceneTable.RegisterPrefab("Prefabs/AI/Monsters/monster002_Tutorial", () => { GameObject monster = new GameObject("monster002_Tutorial", typeof(CapsuleCollider), typeof(Ixvirex.AI.Tutorial.TutorialAIMain)); monster.GetComponent<CapsuleCollider>().center = Vector3.up; return monster; });
        Prefab("Prefabs/AI/TutorialAIBehaviorMain", typeof(Ixvirex.AI.Tutorial.TutorialParamAdapter));
        // the monster bundle's models (art is not here: the scripts that find their parts)
        Prefab("monster_002_01", typeof(MonsterReferencePoints));
        Prefab("Ragdoll_monster_002_01", typeof(MonsterRagdoll));
        Prefab("SoundPlayUnit", typeof(AudioSource), typeof(SoundPlayUnit)); // the sound bundle's pooled player
        Prefab("EF_Buff", typeof(FollowBuff)); // the buff effect bundle's default effect, a buff's commands on it
        SceneTable.RegisterPrefab("Prefabs/Tutorials/GameTutorial", GameTutorial);
        Prefab(Ixvirex.UI.Lobby.Rename.NamedPanel.PREFAB_NAME, typeof(RectTransform), typeof(Ixvirex.UI.Lobby.Rename.NamedPanel));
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
            PlaceholderFill.FillArray(single, "m_Result.m_FrameAnis.Stars", 3);
            PlaceholderFill.FillArray(single, "m_Result.m_ItemBtns.Drops", 4);
            // the skill buttons' places, and the med pack button is a button
            Component skills = ui.GetComponentInChildren<GameSkillUI>(true);
            PlaceholderFill.Fill(skills);
            var places = (System.Collections.Generic.List<RectTransform>)GetField(skills, "m_SkillButtonPos");
            for (int i = 0; i < 4; i++)
            {
                places.Add(new GameObject("m_SkillButtonPos" + i, typeof(RectTransform)).GetComponent<RectTransform>());
                places[i].SetParent(skills.transform, false);
            }
            Component items = ui.GetComponentInChildren<GameItemUI>(true);
            PlaceholderFill.Fill(items);
            ((Component)GetField(items, "m_MedPackButton")).gameObject.AddComponent<UnityEngine.UI.Button>();
            // the buy box's buttons hold their labels
            object buyBox = GetField(items, "m_BuyCheck");
            foreach (string button in new[] { "m_BuyButton", "m_CancelButton" })
                new GameObject("Text", typeof(RectTransform), typeof(UnityEngine.UI.Text)).transform.SetParent(((Component)GetField(buyBox, button)).transform, false);
            BattleUIParts(ui);
            HudControls(ui);
            return ui;
        });
        BattleUIPrefabs();
        foreach (string model in Models)
        {
            SceneTable.RegisterPrefab(model, () => RoleModel(model));
            // its ragdoll in the same bundle: the same points, the body's rigidbody the one a hit pushes
            SceneTable.RegisterPrefab(model + "_RagDoll", () =>
            {
                GameObject ragDoll = RoleModel(model);
                SetField(ragDoll.GetComponent<CharacterOperator>().RagDollPt, "mRigidbodyList", new[] { ragDoll.transform.Find("RoleBodyPt").gameObject.AddComponent<Rigidbody>() });
                return ragDoll;
            });
        }
        foreach (string model in Weapons)
            SceneTable.RegisterPrefab(model, () =>
            {
                GameObject weapon = new GameObject(model, typeof(WeaponOperator));
                // the gun held in the right hand, its muzzle at its front, its physics copy beside it
                Transform gun = new GameObject("Model").transform, muzzle = new GameObject("ShootPt").transform, ragDoll = new GameObject("RagDoll", typeof(Rigidbody)).transform;
                gun.SetParent(weapon.transform, false);
                muzzle.SetParent(gun, false);
                muzzle.localPosition = new Vector3(0f, 0f, 0.6f);
                ragDoll.SetParent(weapon.transform, false);
                SetField(weapon.GetComponent<WeaponOperator>(), "mRightHand", new WeaponOperator.WeaponStruct { WeaponModel = gun, ShootPt = muzzle, RagDoll = ragDoll });
                return weapon;
            });
    }

    /// <summary>The battle tutorial's panel: its tree (an asset, not here) as a sequence of the project's step tasks (the
    /// dialogues 1 to 3 of the scenarios, the move tip, the naming), each step's function (the detector that ends it)
    /// under the panel, named in the tree's variables as the asset names them.</summary>
    private static GameObject GameTutorial()
    {
        GameObject panel = new GameObject("GameTutorial", typeof(RectTransform), typeof(Canvas), typeof(BehaviorDesigner.Runtime.BehaviorTree), typeof(GameTutorialMain));
        GameTutorialMain main = panel.GetComponent<GameTutorialMain>();
        var tree = panel.GetComponent<BehaviorDesigner.Runtime.BehaviorTree>();
        tree.startWhenEnabled = false;
        SetField(main, "m_Behavior", tree);
        SetField(main, "m_Message", Child(panel, "GameMessage", typeof(GameMessage)));
        var functions = new System.Collections.Generic.List<GameObject>();
        foreach (Type t in new[] { typeof(Ixvirex.Tutorials.Game.MovingDetect), typeof(Ixvirex.Tutorials.Game.RegisterNameInGame) })
        {
            GameObject function = new GameObject(t.Name, typeof(RectTransform));
            function.SetActive(false);
            function.transform.SetParent(panel.transform, false);
            SetField(function.AddComponent(t), "m_Main", main);
            tree.SetVariable(t.Name, new BehaviorDesigner.Runtime.SharedGameObject { Value = function });
            functions.Add(function);
        }
        SetField(main, "m_AllFunctions", functions.ToArray());
        tree.SetVariable("Main", new SharedGameTutorialMain { Value = main });
        tree.SetVariable("IsCompleted", new BehaviorDesigner.Runtime.SharedBool());
        var steps = new BehaviorDesigner.Runtime.Tasks.Sequence();
        steps.Children.Add(TutorialDialogue(TutorialStep.Game_Dialogue_1, 1));
        steps.Children.Add(TutorialTask(TutorialStep.Game_Move_Tip, "MovingDetect"));
        steps.Children.Add(TutorialDialogue(TutorialStep.Game_Dialogue_2, 2));
        steps.Children.Add(TutorialTask(TutorialStep.Game_Register_Name, "RegisterNameInGame"));
        steps.Children.Add(TutorialDialogue(TutorialStep.Game_Dialogue_3, 3));
        tree.GetBehaviorSource().RootTask = steps;
        return panel;
    }

    private static GameTutorialScenario TutorialDialogue(TutorialStep step, int index)
    {
        return new GameTutorialScenario
        {
            CurrentStep = new BehaviorDesigner.Runtime.SharedTutorialStep { Value = step },
            Main = new SharedGameTutorialMain { Name = "Main" },
            Drama = new BehaviorDesigner.Runtime.SharedTinyDrama { Name = "DramaMain" },
            DramaIndex = index,
            DramaTag = "main",
        };
    }

    private static GameTutorialStep TutorialTask(TutorialStep step, string function)
    {
        return new GameTutorialStep
        {
            CurrentStep = new BehaviorDesigner.Runtime.SharedTutorialStep { Value = step },
            Main = new SharedGameTutorialMain { Name = "Main" },
            Targets = new[] { new BehaviorDesigner.Runtime.SharedGameObject { Name = function } },
        };
    }

    /// <summary>A role model: its operator and an animator whose controller holds the fire pose (FireState) while "isFire" is set.</summary>
    private static GameObject RoleModel(string name)
    {
        GameObject go = new GameObject(name, typeof(CharacterOperator), typeof(Animator));
        RuntimeAnimatorController controller = new RuntimeAnimatorController { name = name };
        controller.states.Add(new RuntimeAnimatorController.State { name = "Idle" });
        controller.states.Add(new RuntimeAnimatorController.State { name = "Fire", parameter = "isFire", value = true, behaviours = new StateMachineBehaviour[] { ScriptableObject.CreateInstance<FireState>() } });
        go.GetComponent<Animator>().runtimeAnimatorController = controller;
        // the points its art places up the body: the camera's look point, the head, chest and body, the hands that hold the weapon
        PlaceholderFill.Fill(go.GetComponent<CharacterOperator>());
        foreach (var point in new[] { ("RoleLookPt", 1.6f), ("RoleHeadPt", 1.7f), ("StandHead", 1.7f), ("RoleChestPt", 1.3f), ("RoleBodyPt", 1f), ("RightHandPt", 1.2f), ("LeftHandPt", 1.2f) })
            go.transform.Find(point.Item1).localPosition = Vector3.up * point.Item2;
        return go;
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

    /// <summary>A map scene: the world root, its spawn points (four a team), its mode points and the managers it starts.</summary>
    private static void MapScene()
    {
        GameObject world = Scene("WorldRoot", typeof(WorldRoot), typeof(SpawnPointManager), typeof(WaitBattleEnd));
        // the ground the map's art gives: a floor whose top is the points' level
        GameObject ground = new GameObject("Ground", typeof(BoxCollider));
        ground.transform.SetParent(world.transform, false);
        ground.GetComponent<BoxCollider>().center = Vector3.down;
        ground.GetComponent<BoxCollider>().size = new Vector3(200, 2, 200);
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
        // the point to hold (Occupy) and each side's base point (Death Match), numbered as the server names them
        OccupyPointManager occupy = world.AddComponent<OccupyPointManager>();
        BasePointManager bases = world.AddComponent<BasePointManager>();
        typeof(OccupyPointManager).GetField("m_OccupyPointList", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(occupy, new System.Collections.Generic.List<OccupyPoint> { Point<OccupyPoint>(world, 1) });
        typeof(BasePointManager).GetField("m_BasePointList", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(bases, new System.Collections.Generic.List<BasePoint> { Point<BasePoint>(world, 1), Point<BasePoint>(world, 2) });
        typeof(WorldRoot).GetField("m_Managers", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(world.GetComponent<WorldRoot>(), new SettingManagerBase[] { spawns, ItemPoints(world), occupy, bases });
    }

    /// <summary>The map's opening (its timeline, not here) hands the camera over to this player's role once the role is in.</summary>
    private sealed class WaitBattleEnd : MonoBehaviour
    {
        private void OnEnable() { CharacterStatus.Event_MyRoleRegistered += Follow; }
        private void OnDisable() { CharacterStatus.Event_MyRoleRegistered -= Follow; }
        private static void Follow(int _rid) { CameraControlManager.Instance.SwitchAliveCamera(); }
    }

    private static T Point<T>(GameObject world, int id) where T : ModePoint
    {
        GameObject go = new GameObject(typeof(T).Name + id);
        go.transform.SetParent(world.transform, false);
        // a base's model (its first child) with the animator its broken state plays on
        if (typeof(T) == typeof(BasePoint)) new GameObject("Model", typeof(Animator)).transform.SetParent(go.transform, false);
        T point = go.AddComponent<T>();
        PlaceholderFill.Fill(point);
        typeof(ModePoint).GetField("m_ID", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(point, id);
        return point;
    }

    /// <summary>The map's item points (four, between the teams) and their manager, which puts a pickup on each.</summary>
    private static ItemPointManager ItemPoints(GameObject world)
    {
        GameObject root = new GameObject("ItemPointManager");
        root.SetActive(false);
        root.transform.SetParent(world.transform, false);
        var points = new System.Collections.Generic.List<ItemPoint>();
        for (int i = 0; i < 4; i++)
        {
            ItemPoint point = new GameObject("ItemPoint" + i, typeof(ItemPoint)).GetComponent<ItemPoint>();
            point.transform.SetParent(root.transform, false);
            point.transform.position = new Vector3(i * 2, 0, 0);
            SetField(point, "m_ID", i + 1);
            points.Add(point);
        }
        ItemPointManager items = root.AddComponent<ItemPointManager>();
        SetField(items, "m_ItemPointList", points);
        root.SetActive(true);
        return items;
    }

    /// <summary>The battle UI's parts its scripts reach beyond the placeholders: score backgrounds and digits, sights,
    /// the shield's block, the emote button sample, the result's two sides, its reward page's animation and retry button.</summary>
    private static void BattleUIParts(GameObject ui)
    {
        UIManager manager = ui.GetComponent<UIManager>();
        Texture2D blank = new Texture2D(2, 2);
        Sprite[] digits = new Sprite[10];
        for (int i = 0; i < digits.Length; i++)
            digits[i] = Sprite.Create(blank, new Rect(0, 0, 2, 2), Vector2.zero);
        SetField(manager, "m_NumberSpriteSet", digits);
        GameObject shield = new GameObject("PlayerShield", typeof(RectTransform), typeof(UI_PlayerShield));
        shield.transform.SetParent(ui.transform, false);
        GameObject block = new GameObject("ShieldBlockUnit", typeof(RectTransform), typeof(UnityEngine.UI.LayoutElement), typeof(Ixvirex.UI.Game.ShieldBlockUnit));
        block.transform.SetParent(shield.transform, false);
        SetField(shield.GetComponent<UI_PlayerShield>(), "m_ShieldBlockUnit", block);
        SetField(manager, "m_PlayerShield", shield.GetComponent<UI_PlayerShield>());

        GameScoreUI score = ui.GetComponentInChildren<GameScoreUI>(true);
        PlaceholderFill.FillArray(score, "m_BGs", 2);
        foreach (string side in new[] { "m_StageScoreAlly", "m_StageScoreEnemy" })
        {
            var places = new System.Collections.Generic.List<UnityEngine.UI.Image>();
            for (int i = 0; i < 3; i++)
            {
                places.Add(new GameObject(side + i, typeof(RectTransform), typeof(UnityEngine.UI.Image)).GetComponent<UnityEngine.UI.Image>());
                places[i].transform.SetParent(score.transform, false);
            }
            SetField(score, side, places);
        }

        GameWeaponUI weapon = ui.GetComponentInChildren<GameWeaponUI>(true);
        var sights = new System.Collections.Generic.List<UISightBase>();
        foreach (Type t in new[] { typeof(UISight_Common), typeof(UISight_Duc), typeof(UISight_Fox) })
        {
            UISightBase sight = (UISightBase)new GameObject(t.Name, typeof(RectTransform), t).GetComponent(t);
            sight.transform.SetParent(weapon.transform, false);
            foreach (string circle in new[] { "m_InnerCircle", "m_OuterCircle" })
            {
                GameObject image = new GameObject(circle, typeof(RectTransform), typeof(UnityEngine.UI.Image));
                image.transform.SetParent(sight.transform, false);
                SetField(sight, circle, image.GetComponent<UnityEngine.UI.Image>());
            }
            sights.Add(sight);
        }
        SetField(weapon, "m_Sight", sights);

        GameEmoUI emo = ui.GetComponentInChildren<GameEmoUI>(true);
        GameObject sample = new GameObject("EmoButtonSample", typeof(RectTransform), typeof(CustomButton), typeof(SlideButton));
        sample.transform.SetParent(emo.transform, false);
        SetField(emo, "m_EmoButtonSample", sample.GetComponent<SlideButton>());
        // the emote menu's faces (their art is not here) and their places around its button
        PlaceholderFill.FillArray(emo, "m_AllEmoSprites", 4);
        var faces = new System.Collections.Generic.List<RectTransform>();
        for (int i = 0; i < 4; i++)
            faces.Add((RectTransform)new GameObject("EmoButtonPos" + i, typeof(RectTransform)).transform);
        SetField(emo, "m_EmoButtonPos", faces);

        // the result panel's reward page and its retry button lie deeper than placeholders reach
        PlaceholderFill.Fill(manager);
        // the final board's two sides, four rows each
        PlaceholderFill.FillArray(manager.ResultPanel, "m_TeamResultPanels", 2);
        foreach (TeamResultPanel side in (TeamResultPanel[])GetField(manager.ResultPanel, "m_TeamResultPanels"))
            PlaceholderFill.FillArray(side, "m_PlayerResultCells", 4);
        // the reward page's animation (its art is not here): a short "play" the page waits on, then its "repeat"
        UltraAnimFile clip = ScriptableObject.CreateInstance<UltraAnimFile>();
        clip.FrameRate = 30;
        clip.EndFrame = 2;
        clip.Images = new[] { new UltraAnimImage { Sprite = digits[0] } };
        clip.Sections = new[] { new UltraAnimSection { Name = "play", EndFrame = 2 }, new UltraAnimSection { Name = "repeat", EndFrame = 2 } };
        clip.Frames = new[] { new UltraAnimFrame(), new UltraAnimFrame(), new UltraAnimFrame() };
        SetField(GetField(GetField(manager.ResultPanel, "m_RewardUI"), "m_Animation"), "m_UltraAnimFile", clip);
        // the dodge button holds the custom button whose hint root the tutorial's hint goes under
        ((Component)GetField(manager, "m_ActionButton")).gameObject.AddComponent<CustomButton>();
        foreach (Ixvirex.UI.Game.AgainButtonTimer again in ui.GetComponentsInChildren<Ixvirex.UI.Game.AgainButtonTimer>(true))
            PlaceholderFill.Fill(again);
    }

    /// <summary>The prefabs the battle's UI and map load beside the UI root: modals, the level-up notice, the skill hint, the
    /// path finder, the item point's pickup, the escorted target and its model, the modes' UIs.</summary>
    private static void BattleUIPrefabs()
    {
        Prefab("Prefabs/UI/Lobby/Store/Modal/ChestAnimModal", typeof(RectTransform), typeof(Ixvirex.UI.Lobby.ChestAnimModal));
        Prefab("Prefabs/UI/Lobby/Item/RewardItemsModal", typeof(RectTransform), typeof(Ixvirex.UI.Lobby.RewardItemsModal));
        Prefab("Prefabs/UI/Lobby/Modal/LoadingModal", typeof(RectTransform), typeof(Ixvirex.UI.Lobby.LoadingModal));
        Prefab("Prefabs/UI/Lobby/Modal/ConnectionRetry", typeof(RectTransform), typeof(Ixvirex.UI.Lobby.ConnectionRetry));
        Prefab("Prefabs/UI/Lobby/LevelUpPanel", typeof(RectTransform), typeof(Ixvirex.UI.LevelUp.LevelUpMain));
        Prefab("Prefabs/Tutorials/TutorialButtonHint", typeof(RectTransform));
        SceneTable.RegisterPrefab("Prefabs/Tutorials/TutorialSkillHint", () =>
        {
            GameObject hint = new GameObject("TutorialSkillHint", typeof(RectTransform), typeof(Ixvirex.Tutorials.Game.SkillHint));
            PlaceholderFill.FillArray(hint.GetComponent<Ixvirex.Tutorials.Game.SkillHint>(), "m_SkillTitles", 3);
            PlaceholderFill.FillArray(hint.GetComponent<Ixvirex.Tutorials.Game.SkillHint>(), "m_SkillDescriptions", 3);
            return hint;
        });
        Prefab("Prefabs/AI/AStarPathFinder", typeof(AstarPath));
        Prefab(ItemPointManager.ITEM_EFFECT_NAME, typeof(SphereCollider), typeof(MapItem));
        Prefab("Prefabs/EscortTargetPrefab", typeof(EscortTargetController));
        Prefab("escort_target_01", typeof(EscortTargetEff));
        Prefab("Prefabs/UI/Game/GameMode/OccupyMode/OccupyModeUI", typeof(RectTransform), typeof(OccupyModeUI));
        Prefab("Prefabs/UI/Game/GameMode/DeathMatchMode/DeathMatchUI", typeof(RectTransform), typeof(DeathMatchUI));
    }

    private static void SetField(object o, string name, object value)
    {
        System.Reflection.FieldInfo f = null;
        for (Type t = o.GetType(); f == null; t = t.BaseType)
            f = t.GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);
        f.SetValue(o, value);
    }

    private static void Prefab(string path, params Type[] components)
    {
        SceneTable.RegisterPrefab(path, () => new GameObject(path.Substring(path.LastIndexOf('/') + 1), components));
    }

    /// <summary>A list's cell prefab (an asset, as a scene's reference to it is): the cell's script on a UI root.</summary>
    private static Component CellPrefab(Type cell)
    {
        Prefab("Cells/" + cell.Name, typeof(RectTransform), cell);
        return (Component)Resources.Load("Cells/" + cell.Name, cell);
    }

    /// <summary>The lobby with the panels its start reaches, its modals and pages; the arrays its art fills (chests, menu notices, rank groups).</summary>
    private static void Lobby2()
    {
        var parts = new LobbyParts();
        MembersPages(parts);
        CommunityPages(parts);
        SettingsPages(parts);
        GuildPages(parts);
        BattlePages(parts);
        SinglePlayPages(parts);
        Scene("TeamInvitePanel", typeof(Ixvirex.UI.Lobby.TeamInvitePanel));
        Scene("ChatPanel", ListSizes, typeof(Ixvirex.UI.Lobby.Chat.ChatPanel));
        LobbyModals(parts);
        Scene("Lobby", lobby =>
        {
            PlaceholderFill.FillArray(lobby.GetComponentInChildren<Ixvirex.UI.Lobby.ChestStudio>(true), "m_Treasure", 3);
            PlaceholderFill.FillArray(lobby.GetComponentInChildren<MainMenuPanel>(true), "m_MenuNotice.NoticeIcons", 7);
            MainMenuToggles(lobby.GetComponentInChildren<MainMenuPanel>(true));
            PlaceholderFill.FillArray(lobby.GetComponentInChildren<Ixvirex.UI.Lobby.Information.InformationManager>(true), "m_RankGroupTextures", 6);
            LobbyPages(lobby, parts);
        }, typeof(Lobby));
    }

    /// <summary>The tutorial lobby: the lobby's parts as Lobby2 has them, the event system whose input module the tutorial
    /// limits, and the tutorial's root (host/Tutorial.Lobby.cs).</summary>
    private static void LobbyTutorial()
    {
        Lobby2();
        if (UnityEngine.EventSystems.EventSystem.current == null)
            Scene("EventSystem", typeof(UnityEngine.EventSystems.EventSystem), typeof(UnityEngine.EventSystems.StandaloneInputModuleEx));
        LobbyTutorialRoot();
    }

    /// <summary>The lobby's pages by LobbyPage (its m_Pages): the main menu, the mission hub, list and attendance pages, the
    /// store's categories and item list (rows of six), and a blank panel for each page whose panel is not built here (their
    /// art and assets are not here), so a page switch finds a page.</summary>
    private static void LobbyPages(GameObject lobby, LobbyParts parts)
    {
        var panels = new System.Collections.Generic.Dictionary<LobbyPage, Type>(parts.Pages)
        {
            { LobbyPage.MissionList, typeof(Ixvirex.UI.Lobby.Mission.DailyMission.MissionListPanel) },
            { LobbyPage.Mission, typeof(Ixvirex.UI.Lobby.Mission.MissionPanel) },
            { LobbyPage.Attendance, typeof(Ixvirex.UI.Lobby.Mission.AttendancePanel) },
            { LobbyPage.Store, typeof(Ixvirex.UI.Lobby.Store.StoreCategoryPanel) },
            { LobbyPage.StoreMallItem, typeof(Ixvirex.UI.Lobby.Store.StoreItemListPanel) },
        };
        var pages = new UnityEngine.UI.PanelEx[(int)LobbyPage.ChooseGuild + 1];
        pages[(int)LobbyPage.Main] = lobby.GetComponentInChildren<MainMenuPanel>(true);
        for (int i = 0; i < pages.Length; i++)
        {
            if (pages[i] != null) continue;
            Type panel;
            if (!panels.TryGetValue((LobbyPage)i, out panel)) panel = typeof(UnityEngine.UI.PanelEx);
            pages[i] = (UnityEngine.UI.PanelEx)Child(lobby, ((LobbyPage)i).ToString(), panel);
        }
        SetField(pages[(int)LobbyPage.Attendance], "m_GotAnimController", GotAnimController());
        PlaceholderFill.FillArray(pages[(int)LobbyPage.Store], "m_CategoryTexts", 6);
        PlaceholderFill.FillArray((Component)GetField(pages[(int)LobbyPage.StoreMallItem], "m_ItemCellPrefab"), "m_StoreItems", 6);
        ListSizes(lobby);
        foreach (Action<UnityEngine.UI.PanelEx[]> fill in parts.Fills) fill(pages);
        typeof(Lobby).GetField("m_Pages", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(lobby.GetComponent<Lobby>(), pages);
    }

    /// <summary>The lobby's modals (LobbyModal) with the dialogs a request opens (loading, messages, retry), the reward dialogs
    /// (daily login, reward items in rows of five), the store's purchase dialog (a cell a buying plan, nine weapon
    /// parameters) and the scene's team-invite panel.</summary>
    private static void LobbyModals(LobbyParts parts)
    {
        Debug.Log("[host] scene " + Application.loadedLevelName + ": LobbyModal");
        GameObject modals = new GameObject("LobbyModal");
        modals.SetActive(false);
        modals.AddComponent<LobbyModal>();
        foreach (string dialog in new[] { "m_LoadingModal", "m_SystemMessageDialog", "m_ConnectionRetry", "m_TeamInvitePanel", "m_DailyLoginRewardModal", "m_RewardItems", "m_PurchaseItemModal" }.Concat(parts.Modals))
        {
            var field = typeof(LobbyModal).GetField(dialog, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            Component inScene = UnityEngine.Object.FindObjectOfType(field.FieldType) as Component;
            field.SetValue(modals.GetComponent<LobbyModal>(), inScene != null ? inScene : Child(modals, dialog, field.FieldType));
        }
        PlaceholderFill.FillArray((Component)GetField(modals.GetComponent<LobbyModal>().RewardItemsDialog, "m_ItemCellPrefab"), "m_CellView", 5);
        PlaceholderFill.FillArray(modals.GetComponent<LobbyModal>().PurchaseItemModal, "m_Cells", 3);
        PlaceholderFill.FillArray((Component)GetField(modals.GetComponent<LobbyModal>().PurchaseItemModal, "m_WeaponDetail"), "m_Param", 9);
        ListSizes(modals);
        foreach (Action<LobbyModal> fill in parts.ModalFills) fill(modals.GetComponent<LobbyModal>());
        modals.SetActive(true);
    }

    /// <summary>What each group of the lobby's pages adds to the lobby scene (host/Pages.*.cs): page scripts by page, the
    /// LobbyModal fields it fills, and what its scene sets once the modals or pages stand.</summary>
    private sealed class LobbyParts
    {
        public readonly System.Collections.Generic.Dictionary<LobbyPage, Type> Pages = new System.Collections.Generic.Dictionary<LobbyPage, Type>();
        public readonly System.Collections.Generic.List<string> Modals = new System.Collections.Generic.List<string>();
        public readonly System.Collections.Generic.List<Action<LobbyModal>> ModalFills = new System.Collections.Generic.List<Action<LobbyModal>>();
        public readonly System.Collections.Generic.List<Action<UnityEngine.UI.PanelEx[]>> Fills = new System.Collections.Generic.List<Action<UnityEngine.UI.PanelEx[]>>();
    }

    static partial void MembersPages(LobbyParts parts);
    static partial void CommunityPages(LobbyParts parts);
    static partial void SettingsPages(LobbyParts parts);
    static partial void GuildPages(LobbyParts parts);
    static partial void BattlePages(LobbyParts parts);
    static partial void SinglePlayPages(LobbyParts parts);

    /// <summary>The main menu's page toggles as its scene sets them: named as its dispatch reads them, in its group, calling it.</summary>
    private static void MainMenuToggles(MainMenuPanel menu)
    {
        object group = typeof(MainMenuPanel).GetField("m_ToggleGroup", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(menu);
        foreach (var field in typeof(MainMenuPanel).GetFields(System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance))
        {
            if (field.FieldType != typeof(UnityEngine.UI.ToggleEx)) continue;
            var toggle = (UnityEngine.UI.ToggleEx)field.GetValue(menu);
            toggle.name = field.Name == "m_CommunityToggle" ? "CompanyToggle" : field.Name.Substring(2);
            SetField(toggle, "m_Group", group);
            toggle.onValueChanged.AddListener(menu.MenuToggles_OnValueChanged);
        }
    }

    /// <summary>The check-in cell's got animation: the trigger "Play" plays its clip (the cell puts its end event on the clip).</summary>
    private static RuntimeAnimatorController GotAnimController()
    {
        AnimationClip clip = new AnimationClip { name = "Got", length = 0.5f };
        RuntimeAnimatorController controller = new RuntimeAnimatorController { name = "GotAnim", animationClips = new[] { clip } };
        controller.states.Add(new RuntimeAnimatorController.State { name = "Idle" });
        controller.states.Add(new RuntimeAnimatorController.State { name = "Got", parameter = "Play", clip = clip });
        return controller;
    }

    /// <summary>A script's serialized field (a prefab whose arrays its scene would have set).</summary>
    private static object GetField(object script, string field)
    {
        return script.GetType().GetField(field, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(script);
    }

    /// <summary>A UI child holding a script, its serialized fields given placeholders (Awake runs when the scene root is
    /// switched on).</summary>
    private static Component Child(GameObject parent, string name, Type script)
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent.transform, false);
        go.AddComponent(script);
        foreach (Component c in go.GetComponents<Component>()) PlaceholderFill.Fill(c);
        return go.GetComponent(script);
    }

    private static GameObject Scene(string root, params Type[] components) { return Scene(root, null, components); }

    /// <summary>A scene root (and a camera, as every scene but a map has: the camera rig brings that one), built as
    /// SceneTable.Spawn does; content sets what the scene file would have set beyond placeholders, before Awake.</summary>
    private static GameObject Scene(string root, Action<GameObject> content, params Type[] components)
    {
        Debug.Log("[host] scene " + Application.loadedLevelName + ": " + root);
        if (Camera.main == null && !Maps.Contains(Application.loadedLevelName)) SceneTable.Spawn("Main Camera", typeof(Camera)).tag = "MainCamera";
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
