/*
 * Loads every asset bundle a match needs before the game scene opens, then hands over to that
 * scene. StartLoading_co picks bundles by game mode, and each AddLoadMission raises a total count
 * while each OnLoadDone callback raises a done count. SetUIProgress compares the two counts: it
 * reports progress, writes it into the player's LoadingRoleTable entry for the panel to draw, and
 * on first full completion calls SendLoadingComplete. Online games then resend loading_complete
 * until the server's scene_transition arrives; offline games switch scenes at once. The static
 * LoadList and both counters are shared by the coroutines and load callbacks.
 */
using DG.Tweening;
using Ixvirex.Networking;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex
{
    /// <summary>
    /// 負責遊戲loading工作.
    /// </summary>
    internal sealed class GameLoading : MonoBehaviour
    {
        /// <summary>
        /// Static so other code can reach the running bundle list; Awake resets it to null and
        /// StartLoading_co creates it, so it is null until loading begins.
        /// </summary>
        public static AssetMan.csBundleList LoadList;

        /// <summary>
        /// Minimum seconds between periodic progress reports; ResetSendProgressTime adds it to
        /// Time.time after each sent report.
        /// </summary>
        private const float SEND_PROGRESS_TIME_GAP = 3.0f;
        private bool mIsDone = false;
        /// <summary>
        /// Floats so LoadingProgress divides without integer truncation; raised only when
        /// LoadList.Add accepts a path.
        /// </summary>
        private float mTotalMissionCount = 0;
        private float mDoneMissionCount = 0;
        /// <summary>
        /// Last progress and reason sent to the server; SendLoadingProgress skips a report equal to
        /// both.
        /// </summary>
        private float mLastLoadingProgress = 0;
        private string mLastReason = string.Empty;
        private float mNextSendProgressTime = -1f;
        /// <summary>
        /// Set once a scene transition starts, so a second socket event or local call cannot start
        /// another.
        /// </summary>
        private bool mIsTransiting = false;
        /// <summary>
        /// Handle of the periodic report coroutine, kept so SendLoadingComplete can stop it.
        /// </summary>
        private Coroutine mSendProgressCo = null;

        [SerializeField]
        private Text m_LoadingMessage;

        [SerializeField]
        private GameObject m_Root;

        [SerializeField]
        private FrameAnim m_RunnerFrameAni;

        /// <summary>
        /// Either the PVE or the PVP panel prefab, chosen by InitPanel; null if the prefab failed
        /// to load.
        /// </summary>
        private IGameLoadingPanel mLoadingPanel;

        /// <summary>
        /// Becomes true only inside SetUIProgress, once the done count equals the total count.
        /// </summary>
        public bool IsDone
        {
            get { return mIsDone; }
            private set { mIsDone = value; }
        }

        /// <summary>
        /// Done over total, e.g. 3 finished of 12 added gives 0.25; returns 0 while either count is
        /// zero, avoiding a division by zero before any mission exists.
        /// </summary>
        public float LoadingProgress
        {
            get
            {
                if (mDoneMissionCount == 0 || mTotalMissionCount == 0)
                {
                    return 0;
                }

                return mDoneMissionCount / mTotalMissionCount;
            }
        }

        void Awake()
        {
            // The object must survive SceneSwitch.SwitchTo, because SceneTransition_co keeps
            // running on it after the scene changes and destroys it itself.
            DontDestroyOnLoad(gameObject);
            LoadList = null;

            // runInBackground
            // 讓遊戲在background也照常呼叫update，這樣就不會因為背景執行遊戲Lagged
            if (ClientData.Instance.GameRoom.NetworkType == ClientType.OnlineGame)
            {
                // Stays on when the app loses focus, so an online load keeps progressing.
                Application.runInBackground = true;
            }
        }

        void Start()
        {
            if (TutorialSwitch.IsTutorialCompleted())
            {
                GoogleAnalyticsHelper.LogScreen("配桌畫面", string.Empty);
            }

            // The panel must exist before SetUIProgress, which writes progress into the table the
            // panel reads; at this point both counts are zero, so a "done" report is attempted
            // before LoadList exists.
            InitPanel();
            SetUIProgress();
            StartCoroutine(StartLoading_co());
            // The server's scene_transition command drives SceneTransition in online games; it is
            // unsubscribed in OnDestroy.
            ClientData.Instance.Socket_SceneTransition += SceneTransition;
        }

        void OnDestroy()
        {
            ClientData.Instance.Socket_SceneTransition -= SceneTransition;
        }

        void FixedUpdate()
        {
            // Polls the panel at the fixed physics rate so it can ease its bar toward the latest
            // progress value.
            UpdateLoadProgress();
        }

        /// <summary>
        /// 把遊戲LOG出去的Host Record下來
        /// </summary>
        /// <returns></returns>
        private IEnumerator RecordHostIPs_co()
        {
            // Collects the distinct hosts of every AssetMan folder, resolves each to its IP
            // addresses, and sends the host-to-address table as one client_log report.
            var ht = MiniJSON.CreateTable();
            var hostSet = new HashSet<string>();

            try
            {
                for (int ii = 0; ii < AssetMan.FolderCount; ++ii)
                {
                    var host = new System.Uri(AssetMan.GetFolder(ii)).Host;

                    if (!string.IsNullOrEmpty(host))
                    {
                        hostSet.Add(host);
                    }
                }
            }
            catch (System.Exception ex)
            {
                // If a folder is not a valid URI, only the error message is reported and no
                // lookups are made.
                try
                {
                    ht["err"] = ex.Message;
                    var socketReq = SocketRequestFactory.Create(SocketReqMode.Background, "client_log " + MiniJSON.Encode(ht));
                    socketReq.Send();                            
                }
                catch
                {

                }

                yield break;
            }

            // Each yield splits the blocking DNS lookups across frames, one host per frame.
            yield return null;

            foreach (var host in hostSet)
            {
                var ipInfo = string.Empty;

                try
                {
                    var addrs = System.Net.Dns.GetHostAddresses(host);

                    foreach (var addr in addrs)
                    {
                        // Builds ",a,b" from addresses a and b; the leading comma is then removed,
                        // leaving "a,b".
                        ipInfo = string.Format("{0},{1}", ipInfo, addr.ToString());
                    }

                    if (ipInfo.Length > 0 && ipInfo[0] == ',')
                    {
                        ipInfo = ipInfo.Substring(1);
                    }
                }
                catch (System.Exception ex)
                {
                    // On a failed lookup the host's value becomes the error message instead of
                    // addresses.
                    ipInfo = string.Format(ex.Message);
                }

                ht[host] = ipInfo;
                yield return null;
            }

            try
            {
                var socketReq = SocketRequestFactory.Create(SocketReqMode.Background, "client_log " + MiniJSON.Encode(ht));
                socketReq.Send();
            }
            catch
            {
                
            }
        }

        /// <summary>
        /// 開始Loading.
        /// </summary>
        /// <returns></returns>
        private IEnumerator StartLoading_co()
        {
            var needTracing = ClientData.Instance.IsToggle("tracing_download", false);

            if (needTracing)
            {
                // Host tracing runs to completion before the bundle list is created, and only when
                // the tracing_download toggle is set.
                yield return StartCoroutine(RecordHostIPs_co());
            }

            LoadList = new AssetMan.csBundleList("game loading");
            // Any failed download stops the whole list, logs its URL to the server and shows an
            // error; closing the error destroys this loader.
            LoadList.Event_OnDownloadFailed += (c) =>
            {
                LoadList.Stop();

                // Uses the request URL if a WWW exists, otherwise the unit name.
                var url = c.WWW != null ? c.WWW.url : c.Name;

                // log url
                var arrayList = MiniJSON.CreateArray();
                arrayList.Add("game loading donwload failed");
                arrayList.Add(url);
                var jsonText = string.Format("log {0}", MiniJSON.Encode(arrayList));
                var socketReq = SocketRequestFactory.Create(SocketReqMode.Background, jsonText);
                socketReq.Send();

                // show error message
                var handler = ErrorHandler.ShowError("C9999", url, c.Error);
                handler.Event_OnDone += (h) =>
                {
                    Destroy(gameObject);
                };
            };
            // Tries a "start" report before each unit downloads; nothing is sent in modes that do
            // not report progress, or when neither progress nor reason has changed.
            LoadList.Event_BeforeDownloadUnit += (n) => { SendLoadingProgress("start"); };

            // 依模式讀取資源
            switch (ClientData.Instance.GameRoom.GameMode)
            {
                case GameMode.Single:
                    {
                        var mapId = ClientData.Instance.GameRoom.SinglePlayInfo.關卡地圖;
                        // Copies the single-play map into GameRoom.Map, because SceneTransition_co
                        // later switches to GameRoom.Map.
                        ClientData.Instance.GameRoom.Map = mapId;
                        // Each mode waits for the map's reference list to load before adding the
                        // map and its path-finding bundle.
                        yield return StartCoroutine(AddMapMission_co(mapId));
                        AddLoadMission(AStarPathFindingMain.GetBundleFullName(mapId));
                    }

                    var preloadList = SinglePlayHelper.PreloadBundleList;
                    for (int ii = 0; ii < preloadList.Count; ++ii)
                    {
                        AddLoadMission(preloadList[ii]);
                    }

                    break;
                case GameMode.Tutorial:
                    {
                        var mapId = ClientData.Instance.GameRoom.Map;
                        yield return StartCoroutine(AddMapMission_co(mapId));
                        AddLoadMission(AStarPathFindingMain.GetBundleFullName(mapId));
                    }

                    var preloadTutorialList = TutorialStageMain.PreloadBundleList;

                    for (int ii = 0; ii < preloadTutorialList.Length; ++ii)
                    {
                        AddLoadMission(preloadTutorialList[ii]);
                    }

                    break;

                case GameMode.Assault:
                case GameMode.DoA:
                    {
                        var mapId = ClientData.Instance.GameRoom.Map;
                        yield return StartCoroutine(AddMapMission_co(mapId));
                        AddLoadMission(AStarPathFindingMain.GetBundleFullName(mapId));
                        var stageSenceBundlePath = string.Format("pic/pve/pic_stage_sence_{0}", mapId);
                        AddLoadMission(stageSenceBundlePath);
                    }
                    break;                
                case GameMode.Occupy:
                case GameMode.DeathMatch:
                    {
                        var mapId = ClientData.Instance.GameRoom.Map;
                        yield return StartCoroutine(AddMapMission_co(mapId));
                        AddLoadMission(AStarPathFindingMain.GetBundleFullName(mapId));
                        var stageSenceBundlePath = string.Format("pic/pve/pic_stage_sence_{0}", mapId);
                        AddLoadMission(stageSenceBundlePath);
                        AddLoadMission("objects");
                    }
                    break;      
                default:
                    // Other modes load only the map and its referenced assets here, with no
                    // path-finding or stage scene bundle.
                    yield return StartCoroutine(AddMapMission_co(ClientData.Instance.GameRoom.Map));
                    break;
            }

            // Effect, sound, music and buff icon bundles are added in every mode.
            AddLoadMission("effect/buff_effect");
            AddLoadMission("effect/gun_effect");
            AddLoadMission("effect/hit_effect");
            AddLoadMission("effect/skill_effect");
            AddLoadMission("effect/other_effect");
            AddLoadMission("sound/game_sound");
            AddLoadMission("sound/gun_sound");
            AddLoadMission("sound/skill_sound");
            AddLoadMission("music/game_music");
            AddLoadMission("bufficon");

            // 讀取角色模型
            LoadRoleAssetNumdle();

            // 讀取武器模型
            LoadWeaponAssetBundle();

            // The periodic reporter starts before StartLoad, so a slow first bundle still gets
            // reported.
            if (NeedSendLoadingProgress)
            {
                StartSendProgressPeriodically();
            }

            // 開始載入Bundle
            if (LoadList.FileCount != 0)
            {
                LoadList.StartLoad();

                // Waits until SetUIProgress marks completion or the failure handler stops the
                // list; leaves at once if the static list is cleared meanwhile.
                while (!IsDone && !LoadList.IsStopped)
                {
                    yield return null;

                    if (LoadList == null)
                    {
                        yield break;
                    }
                }
            }
            else
            {
                // With nothing to load, setting both counts to 1 makes LoadingProgress 1, so
                // SetUIProgress sees everything loaded and starts the completion step.
                mTotalMissionCount = mDoneMissionCount = 1f;
                SetUIProgress();
            }

            yield break;
        }

        #region Role Asset Bundle

        /// <summary>
        /// Adds one role bundle per character plus, via AddRoleTex_co, the textures that character
        /// references.
        /// </summary>
        private void LoadRoleAssetNumdle()
        {
            switch (ClientData.Instance.GameRoom.GameMode)
            {
                case GameMode.Single:
                case GameMode.Tutorial:
                    // Single and Tutorial read RoleInfo, and only when it holds key 1; each
                    // entry's first role and first skin form a "role_skin" id, deduplicated before
                    // use.
                    if (ClientData.Instance.GameRoom.RoleInfo != null &&
                        ClientData.Instance.GameRoom.RoleInfo.ContainsKey(1))
                    {
                        var roleIDList = new List<string>();
                        var roleInfo = ClientData.Instance.GameRoom.RoleInfo;

                        foreach (var info in roleInfo)
                        {
                            var role = info.Value;
                            var roleID = string.Format("{0}_{1}", role.RoleList[0], role.SkinList[0]);

                            if (!roleIDList.Contains(roleID))
                            {
                                roleIDList.Add(roleID);
                            }
                        }

                        for (int ii= 0; ii < roleIDList.Count; ++ii)
                        {
                            AddLoadMission(string.Format("role/{0}", roleIDList[ii]));
                            // Not awaited: the textures are added after the reference bundle
                            // loads, so the total count can grow while loading runs.
                            StartCoroutine(AddRoleTex_co(roleIDList[ii]));
                        }
                    }

                    break;
                default:
                    // Other modes use LoadingRoleTable, one entry per player, without
                    // deduplicating here.
                    foreach (var pair in ClientData.Instance.GameRoom.LoadingRoleTable)
                    {
                        var role = pair.Value;
                        var roleID = string.Format("{0}_{1}", role.Role, role.Skin);

                        AddLoadMission(string.Format("role/{0}", roleID));
                        StartCoroutine(AddRoleTex_co(roleID));
                    }

                    break;
            }
        }

        private IEnumerator AddRoleTex_co(string _roleId)
        {
            // Loads a text asset listing this role's textures, one name per line.
            AssetMan.csBundleUnit _refUnit = AssetMan.Load(string.Format("role/{0}_ref", _roleId), true);
            yield return _refUnit.Wait();

            try
            {
                var _refInfoAsset = _refUnit.Target.LoadAsset<TextAsset>(string.Format("{0}_ref", _roleId));
                // Blank lines are skipped and each name is lower-cased before it becomes a
                // role/tex path.
                var _refAssets = _refInfoAsset.text.Split('\n');

                if (_refAssets.Length <= 0)
                {
                    yield break;
                }

                foreach (var _asset in _refAssets)
                {
                    if (string.IsNullOrEmpty(_asset))
                    {
                        continue;
                    }

                    AddLoadMission(string.Format("role/tex/{0}", _asset.ToLower()));
                }
            }
            catch
            {
                // Any failure while reading the list is reported, with the request URL when one
                // exists, and no textures are added.
                FabricReport.RecordCustomException("GameLoading error", "AddRoleTex_co exception", string.Empty);

                if (_refUnit.WWW != null)
                {
                    FabricReport.SetKeyValue("url", _refUnit.WWW.url);
                }

                yield break;
            }

            yield return null;
        }

        /// <summary>
        /// Maps each weapon item ID through Data.Item to its 模型3D外觀 value and adds that as a weapon
        /// bundle; IDs missing from the item data are logged and skipped.
        /// </summary>
        private void LoadWeaponAssetBundle()
        {
            switch (ClientData.Instance.GameRoom.GameMode)
            {
                case GameMode.Single:
                case GameMode.Tutorial:
                    // Single and Tutorial gather every weapon of every role, deduplicated; other
                    // modes use the one Weapon per LoadingRoleTable entry.
                    if (ClientData.Instance.GameRoom.RoleInfo != null &&
                        ClientData.Instance.GameRoom.RoleInfo.ContainsKey(1))
                    {
                        var weaponList = new List<string>();
                        foreach (var info in ClientData.Instance.GameRoom.RoleInfo)
                        {
                            if (info.Value != null)
                            {
                                foreach (var weaponInfo in info.Value.WeaponList)
                                {
                                    Data_Item itemData;

                                    if (Data.Item.TryGet(weaponInfo.ItemID, out itemData))
                                    {
                                        string weaponID = itemData.模型3D外觀;

                                        if (!weaponList.Contains(weaponID))
                                        {
                                            weaponList.Add(weaponID);
                                        }
                                    }
                                    else
                                    {
                                        DebugHelper.LogErrorFormat("無法取得{0}的weaponData", weaponInfo.ItemID);
                                    }
                                }
                            }
                        }

                        for (int ii = 0; ii < weaponList.Count; ++ii)
                        {
                            AddLoadMission(string.Format("weapon/{0}", weaponList[ii]));
                        }
                    }

                    break;
                default:
                    foreach (var pair in ClientData.Instance.GameRoom.LoadingRoleTable)
                    {
                        var weapon = pair.Value;
                        Data_Item itemData;

                        if (Data.Item.TryGet(weapon.Weapon, out itemData))
                        {
                            string weaponID = itemData.模型3D外觀;

                            AddLoadMission(string.Format("weapon/{0}", weaponID));
                        }
                        else
                        {
                            DebugHelper.LogErrorFormat("無法取得{0}的weaponData", weapon.Weapon);
                        }
                    }
                    break;
            }
        }

        #endregion // Role Asset Bundle

        #region Scene Transition

        /// <summary>
        /// Called from the server's scene_transition event online, or from SendLoadingComplete
        /// offline.
        /// </summary>
        private void SceneTransition()
        {
            if (mIsTransiting)
            {
                return;
            }

            mIsTransiting = true;
            StartCoroutine(SceneTransition_co());
        }

        private IEnumerator SceneTransition_co()
        {
            // The panel fade is not awaited; the runner's 0.5-second fade-in is what delays the
            // scene switch.
            mLoadingPanel.FadeOut();
            yield return RunnerFadeIn(); //等待過場動畫完成
            SetUIMessage("switch to " + ClientData.Instance.GameRoom.Map);

            // 切場景
            yield return SceneSwitch.SwitchTo(ClientData.Instance.GameRoom.Map, null);

            SetUIMessage("initial game environment...");

            // The game scene must be loaded before GameLogic.Init_co runs.
            yield return StartCoroutine(GameLogic.Init_co());

            if (TutorialSwitch.IsTutorialCompleted())
            {
                if (ClientData.Instance.GameRoom.NetworkType == ClientType.SinglePlayer)
                {
                    GoogleAnalyticsHelper.LogScreen("單人遊戲場景", "Game_Single");
                }
            }
            else
            {
                // Before the tutorial is finished, the screen name depends on the user's tutorial
                // stage, 0 or 1; other stages log nothing.
                switch (ClientData.Instance.UserData.tutorial)
                {
                    case 0:
                        GoogleAnalyticsHelper.LogScreen("[新手]遊戲場景", "Game_Newbie");
                        break;
                    case 1:
                        GoogleAnalyticsHelper.LogScreen("[新手]單人遊戲場景", string.Empty);
                        break;
                }
            }

            // Destroy takes effect at the end of the frame, and the following call is static, so
            // the scene_transition reply is still sent.
            Destroy(gameObject);
            SendTransitionComplete();
        }

        #endregion // Scene Transition

        #region Load Bundle Mission

        /// <summary>
        /// 加入地圖資源路徑（包含依賴關係資源路徑）
        /// </summary>
        /// <param name="_mapId"></param>
        /// <returns></returns>
        private IEnumerator AddMapMission_co(string _mapId)
        {
            // Loads the map's reference list first so that every dependency is queued along with
            // the map bundle itself; empty entries are skipped.
            var refLoader = new MapHelper.RefResLoader();

            yield return StartCoroutine(refLoader.Load_co(_mapId));

            if (refLoader.AssetList != null && refLoader.AssetList.Count > 0)
            {
                for (int ii = 0; ii < refLoader.AssetList.Count; ++ii)
                {
                    string refAsset = refLoader.AssetList[ii];

                    if (string.IsNullOrEmpty(refAsset))
                    {
                        continue;
                    }

                    AddLoadMission(refAsset);
                }
            }

            AddLoadMission(MapHelper.GetMapPath(_mapId));

            yield break;
        }

        /// <summary>
        /// Counts a mission only when LoadList.Add accepts the path, so the total matches the
        /// callbacks OnLoadDone will receive, and logs the path to the on-screen message.
        /// </summary>
        private void AddLoadMission(string _assetPath)
        {
            if (LoadList.Add(_assetPath, OnLoadDone, true))
            {
                mTotalMissionCount++;
                SetUIMessage(string.Format("開始讀取{0}資源包", _assetPath));
            }
        }

        /// <summary>
        /// 檔案讀取完成.
        /// </summary>
        /// <param name="_unit"></param>
        private void OnLoadDone(AssetMan.csLoadUnit _unit)
        {
            // Counts the unit as done even if it failed, but refreshes progress only on success;
            // failures are handled by the list's Event_OnDownloadFailed.
            mDoneMissionCount++;
            var bundleUnit = _unit as AssetMan.csBundleUnit;

            if (bundleUnit.IsSucceed)
            {
                SetUIProgress();
            }
        }

        #endregion // Load Bundle Mission

        #region SendProgress

        /// <summary>
        /// Only the listed multiplayer modes report progress to the server; SendLoadingProgress
        /// checks this too, so callers need not.
        /// </summary>
        private bool NeedSendLoadingProgress
        {
            get
            {
                switch (ClientData.Instance.GameRoom.GameMode)
                {
                    case GameMode.Assault:
                    case GameMode.MixingFighting:
                    case GameMode.DoA:
                    case GameMode.Alliance:
                    case GameMode.Occupy:
		            case GameMode.DeathMatch:
                        return true;
                    default:
                        return false;
                }
            }
        }

        private void ResetSendProgressTime()
        {
            mNextSendProgressTime = Time.time + SEND_PROGRESS_TIME_GAP;
        }

        private void StartSendProgressPeriodically()
        {
            StopSendProgressPeriodically();
            mSendProgressCo = StartCoroutine(SendProgressPeriodically_co());
        }

        private void StopSendProgressPeriodically()
        {
            if (mSendProgressCo != null)
            {
                StopCoroutine(mSendProgressCo);
                mSendProgressCo = null;
            }
        }

        /// <summary>
        /// Checks once a second; a report goes out when three seconds have passed since the last
        /// sent one and progress or reason has changed, since an identical repeat is dropped
        /// without resetting the timer.
        /// </summary>
        private IEnumerator SendProgressPeriodically_co()
        {
            while (true)
            {
                if (Time.time >= mNextSendProgressTime)
                {
                    SendLoadingProgress("periodical");
                }

                yield return new WaitForSeconds(1f);
            }
        }

        private void SendLoadingProgress(string _reason)
        {
            if (!NeedSendLoadingProgress)
            {
                return;
            }

            float curProgress = LoadingProgress;

            // Drops a report equal to the previous one in both progress and reason.
            if (curProgress == mLastLoadingProgress &&
                _reason.Equals(mLastReason))
            {
                return;
            }

            Hashtable ht = new Hashtable();
            ht.Add("progress", curProgress);
            ht.Add("reason", _reason);

            if (LoadList != null)
            {
                // Names the unit currently loading, when the list exists.
                ht.Add("file", LoadList.CurrentUnitName);
            }

            string text = MiniJSON.Encode(ht);
            NetworkManager.Instance.WriteSocket("loading_progress " + text);

            mLastLoadingProgress = curProgress;
            mLastReason = _reason;
            ResetSendProgressTime();
        }

        #endregion // SendProgress

        #region SendLoadingComplete

        private void SendLoadingComplete()
        {
            // Periodic reports end once loading completes.
            StopSendProgressPeriodically();

            if (ClientData.Instance.GameRoom.NetworkType == ClientType.OnlineGame)
            {
                StartCoroutine(MakeSure_loading_complete_receive_co());
            }
            else
            {
                SceneTransition();
            }
        }

        private IEnumerator MakeSure_loading_complete_receive_co()
        {
            // Resends loading_complete until the server's scene_transition command arrives: count
            // 0, 4, 8... at 0.5-second waits means one send every 2 seconds.
            var waitUnit = ClientData.Instance.WaitCommand("scene_transition");
            var count    = 0;

            while (! waitUnit.IsDone)
            {
                if (count % 4 == 0)
                {
                    NetworkManager.Instance.WriteSocket("loading_complete");
                }

                yield return new WaitForSeconds(0.5f);
                count++;

                //  等待10秒伺服器沒任何回應的話，跳出顯示遊戲結算畫面
                if (count > 20)
                {
                    var handler = ErrorHandler.ShowError("C0020");
                    Destroy(gameObject);
                }
            }
        }

        /// <summary>
        /// Static, so it can be called once the loader is gone; offline games send nothing.
        /// </summary>
        public static void SendTransitionComplete()
        {
            if (ClientData.Instance.GameRoom.NetworkType == ClientType.OnlineGame)
            {
                NetworkManager.Instance.WriteSocket("scene_transition");
            }
        }

        #endregion // SendLoadingComplete

        #region UI

        /// <summary>
        /// 初始化Panel
        /// </summary>
        private void InitPanel()
        {
            var path = string.Empty;
            var panelGO = (GameObject)null;
            mLoadingPanel = null;

            switch (ClientData.Instance.GameRoom.GameMode)
            {
                case GameMode.Single:
                case GameMode.Tutorial:
                    path = "Prefabs/GameLoadingPanelPVE";
                    break;
                default:
                    path = "Prefabs/GameLoadingPanelPVP";
                    break;
            }

            // The prefab is parented under m_Root keeping its own layout, because SetParent is
            // given false; if it is missing, mLoadingPanel stays null and progress polling does
            // nothing.
            panelGO = Res.Instantiate<GameObject>(path);

            if (panelGO != null)
            {
                var rectTrans = panelGO.GetComponent<RectTransform>();
                rectTrans.SetParent(m_Root.transform, false);
                mLoadingPanel = panelGO.GetComponent<IGameLoadingPanel>();
            }

            if (mLoadingPanel != null)
            {
                mLoadingPanel.Initial();
            }
        }

        /// <summary>
        /// 持續更新Loading進度
        /// </summary>
        private void UpdateLoadProgress()
        {
            if (mLoadingPanel != null)
            {
                mLoadingPanel.UpdateLoadProgress();
            }
        }

        /// <summary>
        /// 設定更新進度至UI.
        /// </summary>
        private void SetUIProgress()
        {
            // Requires nonzero progress so the starting state, where both counts are zero and
            // therefore equal, does not count as finished.
            var isAllLoaded = LoadingProgress != 0 && mDoneMissionCount == mTotalMissionCount;

            if (isAllLoaded)
            {
                // Checked before IsDone is assigned, so the completion step runs only on the first
                // call that finds everything loaded.
                if (!IsDone)
                {
                    // 只進行一次
                    SendLoadingComplete();
                }
            }
            else
            {
                SendLoadingProgress("done");
            }
            
            IsDone = isAllLoaded;

            // 更新進度
            var rid = ClientData.Instance.GameRoom.Rid;
            // The panel reads this entry, so progress is shown only if the local player's rid is
            // in LoadingRoleTable.
            if (ClientData.Instance.GameRoom.LoadingRoleTable.ContainsKey(rid))
            {
                var progress = IsDone ? 1.0f : LoadingProgress;
                ClientData.Instance.GameRoom.LoadingRoleTable[rid].Progress = progress;
            }
        }

        /// <summary>
        /// 設定更新訊息
        /// </summary>
        /// <param name="_message"></param>
        private void SetUIMessage(string _message)
        {
            if (m_LoadingMessage != null)
            {
                // Prepends, so the newest message is at the top and older ones push down.
                m_LoadingMessage.text = _message + "\n" + m_LoadingMessage.text;
            }
        }

        // Runner fade in
        private YieldInstruction RunnerFadeIn()
        {
            // Starts the runner animation and fades it in over 0.5 seconds; the returned
            // instruction lets SceneTransition_co wait for the fade.
            m_RunnerFrameAni.PlaySection("play", -1);

            return m_RunnerFrameAni
                        .DOFade(1f, 0.5f)
                        .WaitForCompletion();
        }

        #endregion // UI
    }
}
