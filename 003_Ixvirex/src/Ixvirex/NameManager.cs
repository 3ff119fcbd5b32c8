/*
 * Keeps an on-screen name plate for every other player and, in Tutorial or Single mode, for every
 * AI monster. Each plate is a pooled prefab instance parented to the UI manager's Canvas2. Static
 * events from CharacterStatus, AttackManager, RoleController, SystemSettings and the monster cores
 * feed registration, HP, shield, buff, alive and team changes into one PlayerTitle per id. Each
 * title is stored in mTitleTable for lookup by id and in mCachedTitles for indexed loops. Update
 * decides visibility every third frame, and LateUpdate moves each visible plate to its canvas
 * position. Players announced before CharacterStatus finishes initialising are queued and
 * registered once it does.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//==========================================
// 名稱:名字管理器(Name Manager)
// 用途:管理並維護隨角色存在的名字招牌，包含名字隱藏、HP血條、怪物血條、戰鬥標記與敵人標記
//==========================================
namespace Ixvirex
{
    public class NameManager : MonoBehaviour
    {
        /// <summary>
        /// Per-character state shared by the update loops: the world anchor points, the pooled
        /// NameUnit and its RectTransform, and the flags UpdateNameVisible reads to decide whether
        /// the plate is shown.
        /// </summary>
        public class PlayerTitle
        {
            /// <summary>
            /// World point the plate follows in LateUpdate. Players use their operator's Title
            /// transform; monsters use the core's title point.
            /// </summary>
            public Transform TracePt
            {
                get;
                set;
            }

            /// <summary>
            /// Target of the camera raycast in IsNameVisible. Players use RoleHeadPt; monsters
            /// reuse their title point here as well.
            /// </summary>
            public Transform CheckObstaclePt
            {
                get;
                set;
            }

            public NameUnit Unit
            {
                get;
                set;
            }

            public RectTransform UnitRectTrans
            {
                get;
                set;
            }

            public int PlayerID
            {
                get;
                set;
            }

            /// <summary>
            /// Result of the last visibility pass. LateUpdate positions only titles that have it
            /// set, and UpdateFindEnemy only scans these.
            /// </summary>
            public bool IsVisible
            {
                get;
                set;
            }

            public bool IsAlive
            {
                get;
                set;
            }

            public bool IsTeammate
            {
                get;
                set;
            }

            /// <summary>
            /// Set while the character has the Fake buff. A fake title gets teammate colours and is
            /// always shown like a teammate.
            /// </summary>
            public bool IsFake
            {
                get;
                set;
            }

            /// <summary>
            /// Monsters skip the network-frame sync check in IsIgnoreName.
            /// </summary>
            public bool IsMonster
            {
                get;
                set;
            }

            /// <summary>
            /// Time.time of the last clear raycast to this character. It lets the plate stay shown
            /// for 0.25 s after line of sight is lost.
            /// </summary>
            public float LastVisibleTime
            {
                get;
                set;
            }

            /// <summary>
            /// Scales X and Y by the same factor and keeps Z at 1.
            /// </summary>
            public void ChangeScale(float _scaleFactor)
            {
                Unit.transform.localScale = new Vector3(_scaleFactor, _scaleFactor, 1f);
            }
        }

        [SerializeField]
        private GameObject m_NamePerfab;

        /// <summary>
        /// Created lazily by the NameTable property, with ResNameFactory as the factory that builds
        /// new units.
        /// </summary>
        protected ResourcePool<NameUnit> mNameTable;

        /// <summary>
        /// Number of entries in mCachedTitles. Every Add to the list is paired with an increment
        /// here, and the loops use it as their bound.
        /// </summary>
        private int mCachedTitlesTotal;

        private GameMode mCurrentMode;

        private CameraControlManager mCameraManager;

        private CharacterStatus mStatusMain;

        private CharacterStatus.PlayerStatus mMyStatusData;

        private float mFindEnemyTimer;

        private int mFrameCount;

        /// <summary>
        /// Time.time of the local player's last alive-state change. All names stay hidden for 4 s
        /// after it.
        /// </summary>
        private float mRebornTime;

        private float mCurrentTime;

        private RectTransform mNameRootTrans;

        /// <summary>
        /// When true, UpdateNameVisible shows every plate and skips all other rules. Start and
        /// OnDestroy reset it to false.
        /// </summary>
        public static bool IsForceShow = false;

        protected Dictionary<int, PlayerTitle> mTitleTable = new Dictionary<int, PlayerTitle>();

        private List<PlayerTitle> mCachedTitles = new List<PlayerTitle>();

        private List<int> mRegisterPlayerQueue = new List<int>();

        /// <summary>
        /// Canvas position used to park a plate that is behind the camera while the local player
        /// has no Radar buff.
        /// </summary>
        private Vector3 mOutScreenPos = new Vector3(10000f, 10000f, 0f);

        /// <summary>
        /// Current title of the visibility pass. IsIgnoreName and IsNameVisible read it, together
        /// with mTempFrame, instead of taking parameters, so both fields must be set before those
        /// helpers are called.
        /// </summary>
        private PlayerTitle mTempTitle;

        private NetworkFrame mTempFrame;

        /// <summary>
        /// Static lookup for other code that returns the title for an id, or null if there is none.
        /// Awake sets it and OnDestroy clears it.
        /// </summary>
        public static Func<int, PlayerTitle> OnPlayerHUD = null;

        protected ResourcePool<NameUnit> NameTable
        {
            get
            {
                if (mNameTable == null)
                {
                    mNameTable = new ResourcePool<NameUnit>(ResNameFactory);
                }
                return mNameTable;
            }
        }

        protected Dictionary<int, PlayerTitle> TitleTable
        {
            get
            {
                return mTitleTable;
            }
        }

        /// <summary>
        /// Subscribes to the static events. Monster events are added only for the game mode read
        /// here: Tutorial or Single. OnDestroy removes every handler regardless of mode, and
        /// removing a handler that was never added does nothing in C#.
        /// </summary>
        private void Awake()
        {
            mCurrentMode = ClientData.Instance.GameRoom.GameMode;
            mCameraManager = MonoSingletonBase<CameraControlManager>.Instance;
            CharacterStatus.Event_CharacterStatusComplete += OnCharacterStatusInitialed;
            CharacterStatus.Event_RoleRegistered += RegisterPlayer;
            CharacterStatus.Event_RoleHpChanged += OnRoleHpChanged;
            CharacterStatus.Event_RoleModelChanged += OnRoleModelChanged;
            CharacterStatus.Event_RoleAliveChanged += OnRoleAliveChanged;
            CharacterStatus.Event_RoleBuffChanged += OnRoleBuffChanged;
            CharacterStatus.Event_RoleShieldChanged += OnRoleShieldChanged;
            AttackManager.Event_SomebodyHit += OnSomebodyAtWar;
            AttackManager.Event_TeamFindEnemy += OnTeamFindEnemy;
            RoleController.Event_MyRoleDataReady += OnMyRoleDataReady;
            SystemSettings.Event_ResolutionChanged += OnResolutionChanged;
            if (mCurrentMode == GameMode.Tutorial)
            {
                TutorialMonsterCore.Event_Registered += RegisterTutorialAI;
                TutorialMonsterCore.Event_Respawn += OnTutorialAIRespawn;
                TutorialMonsterCore.Event_Death += OnTutorialAIDeath;
                TutorialMonsterCore.Event_ChangeHP += OnTutorialAIHPChanged;
            }
            else if (mCurrentMode == GameMode.Single)
            {
                MonsterCore.Event_Registered += RegisterMonsterAI;
                MonsterCore.Event_Respawn += OnMonsterAIRespawn;
                MonsterCore.Event_Death += OnMonsterAIDeath;
                MonsterCore.Event_ChangeHP += OnMonsterAIHPChanged;
            }
            OnPlayerHUD = ((int _i) => {
                return mTitleTable.ContainsKey(_i) ? mTitleTable[_i] : null;
            });
        }

        private void Start()
        {
            // Canvas root against which world positions are converted and plates are clamped in
            // LateUpdate.
            mNameRootTrans = MonoSingletonBase<UIManager>.Instance.Canvas2.GetComponent<RectTransform>();
            IsForceShow = false;
        }

        private void OnDestroy()
        {
            CharacterStatus.Event_CharacterStatusComplete -= OnCharacterStatusInitialed;
            CharacterStatus.Event_RoleRegistered -= RegisterPlayer;
            CharacterStatus.Event_RoleHpChanged -= OnRoleHpChanged;
            CharacterStatus.Event_RoleModelChanged -= OnRoleModelChanged;
            CharacterStatus.Event_RoleAliveChanged -= OnRoleAliveChanged;
            CharacterStatus.Event_RoleBuffChanged -= OnRoleBuffChanged;
            CharacterStatus.Event_RoleShieldChanged -= OnRoleShieldChanged;
            AttackManager.Event_SomebodyHit -= OnSomebodyAtWar;
            AttackManager.Event_TeamFindEnemy -= OnTeamFindEnemy;
            RoleController.Event_MyRoleDataReady -= OnMyRoleDataReady;
            SystemSettings.Event_ResolutionChanged -= OnResolutionChanged;
            TutorialMonsterCore.Event_Registered -= RegisterTutorialAI;
            TutorialMonsterCore.Event_Respawn -= OnTutorialAIRespawn;
            TutorialMonsterCore.Event_Death -= OnTutorialAIDeath;
            TutorialMonsterCore.Event_ChangeHP -= OnTutorialAIHPChanged;
            MonsterCore.Event_Registered -= RegisterMonsterAI;
            MonsterCore.Event_Respawn -= OnMonsterAIRespawn;
            MonsterCore.Event_Death -= OnMonsterAIDeath;
            MonsterCore.Event_ChangeHP -= OnMonsterAIHPChanged;
            OnPlayerHUD = null;
            IsForceShow = false;
        }

        /// <summary>
        /// Nothing runs until the camera, mStatusMain and mMyStatusData all exist. mStatusMain is
        /// set in OnCharacterStatusInitialed; mMyStatusData is set when the local player registers.
        /// </summary>
        private void Update()
        {
            if (MonoSingletonBase<CameraControlManager>.IsExists)
            {
                if (!(mCameraManager.MainCam == null) && !(mStatusMain == null) && mMyStatusData != null)
                {
                    UpdateFindEnemy();
                    mFrameCount++;
                    // The counter resets when it reaches 3, so the visibility pass runs on every
                    // third frame.
                    if (mFrameCount > 2)
                    {
                        mFrameCount = 0;
                        UpdateNameVisible();
                    }
                    return;
                }
            }
        }

        /// <summary>
        /// Once the timer passes 3 seconds, it resets and scans the visible titles. The first
        /// non-teammate whose plate lies within ±1200 by ±576 canvas units and whose war mark is
        /// not showing triggers one RPC_PlayerHUD to all, sent with the local player's id. The scan
        /// then stops until the next interval.
        /// </summary>
        private void UpdateFindEnemy()
        {
            if (mFindEnemyTimer <= 3f)
            {
                mFindEnemyTimer += Time.deltaTime;
                return;
            }
            mFindEnemyTimer = 0f;
            for (int i = 0; i < mCachedTitlesTotal; i++)
            {
                if (mCachedTitles[i].IsVisible)
                {
                    if (!(mCachedTitles[i].UnitRectTrans.anchoredPosition.x > 1200f) && !(mCachedTitles[i].UnitRectTrans.anchoredPosition.x < -1200f) && !(mCachedTitles[i].UnitRectTrans.anchoredPosition.y > 576f) && !(mCachedTitles[i].UnitRectTrans.anchoredPosition.y < -576f) && !mCachedTitles[i].IsTeammate && !mCachedTitles[i].Unit.TeamWarMark.GetIsShowing())
                    {
                        GameNetwork.RPC("RPC_PlayerHUD", GSRPCMode.All, MonoSingletonBase<CharacterStatus>.Instance.MinePlayerID, 1);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Checks run in this order. Force-show wins first. Then the 4 s reborn window and
        /// IsIgnoreName hide the plate. After that, teammates and fakes are shown, and enemies
        /// depend on IsNameVisible. Example: if the local player revives at t=10, every plate stays
        /// hidden at t=13, and normal rules resume after t=14.
        /// </summary>
        private void UpdateNameVisible()
        {
            mCurrentTime = Time.time;
            bool show = mCurrentTime - mRebornTime < 4f;
            for (int i = 0; i < mCachedTitlesTotal; i++)
            {
                mTempTitle = mCachedTitles[i];
                if (!(mTempTitle == null) && !(mTempTitle.Unit == null))
                {
                    if (IsForceShow)
                    {
                        mTempTitle.IsVisible = true;
                        mTempTitle.Unit.Show();
                        continue;
                    }
                    // Fetched before the hide checks, because IsIgnoreName and IsNameVisible both
                    // read mTempFrame.
                    mTempFrame = mStatusMain.GetNetworkFrame(mTempTitle.PlayerID);
                    if (show || IsIgnoreName())
                    {
                        mTempTitle.IsVisible = false;
                        mTempTitle.Unit.Hide();
                        continue;
                    }
                    bool flag = mTempTitle.IsTeammate || mTempTitle.IsFake || IsNameVisible();
                    // Only this last branch calls Show/Hide on a change; the two branches above
                    // call it on every pass.
                    if (mTempTitle.IsVisible != flag)
                    {
                        mTempTitle.IsVisible = flag;
                        if (flag)
                        {
                            mTempTitle.Unit.Show();
                        }
                        else
                        {
                            mTempTitle.Unit.Hide();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when the local player or the target is dead, or when an anchor point is
        /// missing. For non-monsters it also returns true when there is no network frame or the
        /// frame is not synced.
        /// </summary>
        private bool IsIgnoreName()
        {
            bool flag = !mMyStatusData.IsAlive || !mTempTitle.IsAlive || mTempTitle.TracePt == null || mTempTitle.CheckObstaclePt == null;
            if (!flag && !mTempTitle.IsMonster)
            {
                if (mTempFrame == null || !mTempFrame.IsSync)
                {
                    flag = true;
                }
            }
            return flag;
        }

        /// <summary>
        /// Radar on the local player reveals every name. Otherwise, a stealthed or crouching target
        /// stays hidden, and any other target needs a clear raycast from the camera. Example: after
        /// a clear ray at t=5.00, a blocked ray at t=5.10 keeps the name shown (0.10 &lt; 0.25),
        /// but by t=5.30 it hides.
        /// </summary>
        private bool IsNameVisible()
        {
            bool result = false;
            bool hasRadar = mStatusMain.HasBuff(mMyStatusData, BuffStatus.Radar);
            bool isStealthed = mStatusMain.HasBuff(mTempTitle.PlayerID, BuffStatus.Stealth);
            // A missing frame counts as not crouching.
            bool IsCrouch = mTempFrame == null ? false : mTempFrame.IsCrouch;
            if (hasRadar)
            {
                result = true;
            }
            else if (!isStealthed && !IsCrouch && mTempTitle.CheckObstaclePt != null)
            {
                RaycastHit raycastHitTemp = new RaycastHit();
                Vector3 position = mCameraManager.MainCamTrans.position;
                Vector3 dir = mTempTitle.CheckObstaclePt.position - position;
                float magnitude = dir.magnitude;
                // The ray length equals the camera-to-head distance, so only obstacles between the
                // two on the camera obstacle layer block it.
                bool isInSight = !Physics.Raycast(new Ray(position, dir.normalized), out raycastHitTemp, magnitude, LayerManager.CameraObstacleLayer);
                result = isInSight;
                if (isInSight)
                {
                    mTempTitle.LastVisibleTime = mCurrentTime;
                }
                else
                {
                    result = (mCurrentTime - mTempTitle.LastVisibleTime < 0.25f);
                }
            }
            else
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Positions each visible plate at its TracePt projected onto Canvas2. A point less than
        /// 0.15 world units along the camera's forward axis counts as behind the camera, because
        /// the dot product uses the unnormalised offset.
        /// </summary>
        private void LateUpdate()
        {
            if (MonoSingletonBase<CameraControlManager>.IsExists)
            {
                if (!(mCameraManager.MainCam == null))
                {
                    for (int i = 0; i < mCachedTitlesTotal; i++)
                    {
                        PlayerTitle playerTitle = mCachedTitles[i];
                        if (!(playerTitle.TracePt == null) && playerTitle.IsVisible)
                        {
                            Vector2 vector = Tools.WorldToCanvasPos(mNameRootTrans, playerTitle.TracePt.position, null);
                            Transform transform = mCameraManager.MainCam.transform;
                            bool isBehindCamera = Vector3.Dot(transform.forward, playerTitle.TracePt.position - transform.position) < 0.15;
                            if (mStatusMain.HasBuff(mStatusMain.MinePlayerID, BuffStatus.Radar))
                            {
                                // With Radar, plates are kept inside the canvas with margins of
                                // 120 horizontally and 70 vertically. For example, a 1920×1080
                                // canvas limits x to ±840 and y to ±470. A plate behind the camera
                                // keeps its x and is pinned to the bottom edge.
                                float minX = -(mNameRootTrans.sizeDelta.x * 0.5f) + 120f;
                                float maxX = mNameRootTrans.sizeDelta.x * 0.5f - 120f;
                                float minY = -(mNameRootTrans.sizeDelta.y * 0.5f) + 70f;
                                float maxY = mNameRootTrans.sizeDelta.y * 0.5f - 70f;
                                if (isBehindCamera)
                                {
                                    vector.y = minY;
                                }
                                else
                                {
                                    vector.x = Mathf.Clamp(vector.x, minX, maxX);
                                    vector.y = Mathf.Clamp(vector.y, minY, maxY);
                                }
                            }
                            else if (isBehindCamera)
                            {
                                vector = mOutScreenPos;
                            }
                            playerTitle.UnitRectTrans.anchoredPosition3D = new Vector3(vector.x, vector.y, 0f);
                        }
                    }
                    return;
                }
            }
        }

        /// <summary>
        /// Until mStatusMain is set, ids are queued with no duplicates. The local player's id only
        /// stores its status data and never gets a title. Any other id gets one title; a repeat
        /// call only refreshes HP. The anchors stay null if there is no operator yet, and
        /// OnRoleModelChanged fills them later.
        /// </summary>
        private void RegisterPlayer(int _playerID)
        {
            if (mStatusMain == null)
            {
                if (!mRegisterPlayerQueue.Contains(_playerID))
                {
                    mRegisterPlayerQueue.Add(_playerID);
                }
                return;
            }
            if (mStatusMain.MinePlayerID == _playerID)
            {
                mMyStatusData = mStatusMain.Table[mStatusMain.MinePlayerID];
                return;
            }
            PlayerTitle playerTitle;
            if (!TitleTable.TryGetValue(_playerID, out playerTitle))
            {
                int playerTeam = mStatusMain.GetPlayerTeam(_playerID);
                int playerTeam2 = mStatusMain.GetPlayerTeam(mStatusMain.MinePlayerID);
                bool isTeammate = playerTeam == playerTeam2;
                string playerName = ClientData.Instance.GameRoom.GetPlayerName(_playerID);
                Transform transform = null;
                Transform transform2 = null;
                CharacterOperator playerOperator = mStatusMain.GetPlayerOperator(_playerID);
                if (playerOperator != null)
                {
                    transform = playerOperator.Title;
                    transform2 = playerOperator.RoleHeadPt;
                }
                playerTitle = CreateTitle(_playerID, false, isTeammate, transform, transform2, playerName);
                playerTitle.IsAlive = true;
                SetTeamData(playerTitle);
                TitleTable.Add(_playerID, playerTitle);
                mCachedTitles.Add(playerTitle);
                mCachedTitlesTotal++;
            }
            OnSomebodyHpChanged(_playerID);
        }

        /// <summary>
        /// A title that is neither a teammate nor fake gets a red name and bar and a purple shield;
        /// all others get green and blue. The enemy pointer depends only on IsTeammate, so for fake
        /// titles OnRoleBuffChanged overrides it after this call.
        /// </summary>
        private void SetTeamData(PlayerTitle _playerTitle)
        {
            _playerTitle.Unit.NameColor = ((!_playerTitle.IsTeammate && !_playerTitle.IsFake) ? new Color(1f, 0f, 0f) : new Color(0.3f, 1f, 0.4f));
            _playerTitle.Unit.BloodColor = ((!_playerTitle.IsTeammate && !_playerTitle.IsFake) ? new Color(1f, 0f, 0f) : new Color(0.3f, 1f, 0.4f));
            _playerTitle.Unit.EnemyPointer.gameObject.SetActive(!_playerTitle.IsTeammate);
            _playerTitle.Unit.TeamWarMark.gameObject.SetActive(_playerTitle.IsTeammate || _playerTitle.IsFake);
            _playerTitle.Unit.TeamFindEnemy.gameObject.SetActive(_playerTitle.IsTeammate || _playerTitle.IsFake);
            _playerTitle.Unit.ShieldColor = ((!_playerTitle.IsTeammate && !_playerTitle.IsFake) ? new Color(0.784f, 0f, 0.784f) : new Color(0f, 0.62f, 1f));
        }

        /// <summary>
        /// Recomputes the teammate flag and colours of every title against the local player's
        /// current team.
        /// </summary>
        private void OnMyRoleDataReady()
        {
            int playerTeam = mStatusMain.GetPlayerTeam(mStatusMain.MinePlayerID);
            for (int i = 0; i < mCachedTitlesTotal; i++)
            {
                PlayerTitle _playerTitle = mCachedTitles[i];
                int playerTeam2 = mStatusMain.GetPlayerTeam(_playerTitle.PlayerID);
                _playerTitle.IsTeammate = playerTeam2 == playerTeam;
                SetTeamData(_playerTitle);
            }
        }

        /// <summary>
        /// Finds the title by linear search and flashes its find-enemy marker for 3 s. Ids with no
        /// title are ignored.
        /// </summary>
        private void OnTeamFindEnemy(int _playerId)
        {
            if (mCachedTitles != null)
            {
                PlayerTitle playerTitle = null;
                foreach (PlayerTitle item in mCachedTitles)
                {
                    if (item.PlayerID == _playerId)
                    {
                        playerTitle = item;
                        break;
                    }
                }
                if (playerTitle != null)
                {
                    playerTitle.Unit.TeamFindEnemy.gameObject.SetActive(true);
                    playerTitle.Unit.TeamFindEnemy.Show(3f, true);
                }
            }
        }

        /// <summary>
        /// Reacts only to the Fake buff. Turning it on shows the name of a random player from
        /// another team and hides the enemy pointer. Turning it off restores the real name and the
        /// pointer. SetTeamData runs first so that these pointer changes take effect last.
        /// </summary>
        private void OnRoleBuffChanged(int _playerID, BuffStatus _buffType, bool _active)
        {
            if (_buffType == BuffStatus.Fake)
            {
                for (int i = 0; i < mCachedTitlesTotal; i++)
                {
                    var _title = mCachedTitles[i];
                    if (_title.PlayerID == _playerID)
                    {
                        _title.IsFake = _active;
                        SetTeamData(_title);
                        if (_active)
                        {
                            _title.Unit.Name = ClientData.Instance.GameRoom.GetPlayerName(GetRandomEnemyId(_playerID));
                            _title.Unit.EnemyPointer.gameObject.SetActive(false);
                        }
                        else
                        {
                            _title.Unit.Name = ClientData.Instance.GameRoom.GetPlayerName(_playerID);
                            _title.Unit.EnemyPointer.gameObject.SetActive(!_title.IsTeammate);
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Candidates are titled characters on a different team from the given player, plus the
        /// local player when the given player is not its teammate, since the local player has no
        /// title. Random.Range with int arguments excludes its max, so the index always falls
        /// inside the list.
        /// </summary>
        private int GetRandomEnemyId(int _playerID)
        {
            int playerTeam = MonoSingletonBase<CharacterStatus>.Instance.GetPlayerTeam(_playerID);
            List<int> list = new List<int>();
            for (int i = 0; i < mCachedTitlesTotal; i++)
            {
                var _title = mCachedTitles[i];
                int playerTeam2 = MonoSingletonBase<CharacterStatus>.Instance.GetPlayerTeam(_title.PlayerID);
                if (playerTeam != playerTeam2)
                {
                    list.Add(_title.PlayerID);
                }
            }
            if (!MonoSingletonBase<CharacterStatus>.Instance.IsTeammate(_playerID))
            {
                list.Add(MonoSingletonBase<CharacterStatus>.Instance.MinePlayerID);
            }
            int index = UnityEngine.Random.Range(0, list.Count);
            return list[index];
        }

        private void OnRoleHpChanged(int _playerID, float _value)
        {
            OnSomebodyHpChanged(_playerID);
        }

        /// <summary>
        /// Type 2 drives shield energy and type 3 drives shield block. With _isInit set, the shield
        /// part is enabled with _value as its starting amount; otherwise only the value is updated.
        /// Any other type only logs a warning.
        /// </summary>
        private void OnRoleShieldChanged(bool _isInit, int _playerID, int _type, float _value)
        {
            if (!(mStatusMain == null))
            {
                PlayerTitle outTitle;
                if (!TitleTable.TryGetValue(_playerID, out outTitle))
                {
                    return;
                }
                switch (_type)
                {
                    case 2:
                        if (_isInit)
                        {
                            outTitle.Unit.ActiveSEP(_value);
                        }
                        else
                        {
                            outTitle.Unit.ShieldEnergy = _value;
                        }
                        break;
                    case 3:
                        if (_isInit)
                        {
                            outTitle.Unit.ActiveSBP(_value);
                        }
                        else
                        {
                            outTitle.Unit.ShieldBlock = _value;
                        }
                        break;
                    default:
                        DebugHelper.LogWarningFormat("NameManager未處理的shield type: {0}", _type);
                        break;
                }
            }
        }

        /// <summary>
        /// mStatusMain must be assigned before the queue is drained; otherwise RegisterPlayer would
        /// just queue each id again.
        /// </summary>
        private void OnCharacterStatusInitialed()
        {
            mStatusMain = MonoSingletonBase<CharacterStatus>.Instance;
            for (int i = 0; i < mRegisterPlayerQueue.Count; i++)
            {
                int _playerID = mRegisterPlayerQueue[i];
                RegisterPlayer(_playerID);
            }
            mRegisterPlayerQueue.Clear();
        }

        private void OnSomebodyHpChanged(int _playerID)
        {
            if (!(mStatusMain == null))
            {
                PlayerTitle playerTitle;
                if (TitleTable.TryGetValue(_playerID, out playerTitle))
                {
                    // Sets the plate's fill amount directly from GetPlayerBlood for that id.
                    playerTitle.Unit.BloodValue = mStatusMain.GetPlayerBlood(_playerID);
                }
            }
        }

        /// <summary>
        /// The mark goes on the shooter when the shooter is a teammate, and otherwise on the player
        /// who was hit. Any showing find-enemy flash is switched off, and the war mark flashes for
        /// 3 s.
        /// </summary>
        private void OnSomebodyAtWar(int _shooter, int _hitPlayer, string _tableID, emHitType _type)
        {
            int key = MonoSingletonBase<CharacterStatus>.Instance.IsTeammate(_shooter) ? _shooter : _hitPlayer;
            PlayerTitle playerTitle;
            if (TitleTable.TryGetValue(key, out playerTitle))
            {
                if (playerTitle.Unit.TeamFindEnemy.GetIsShowing())
                {
                    playerTitle.Unit.TeamFindEnemy.gameObject.SetActive(false);
                }
                playerTitle.Unit.TeamWarMark.Show(3f, true);
            }
        }

        /// <summary>
        /// Rebinds both anchor points to the transforms of the character's current operator; if
        /// there is no operator, the old anchors are kept.
        /// </summary>
        private void OnRoleModelChanged(int _playerID)
        {
            if (!(mStatusMain == null))
            {
                PlayerTitle playerTitle;
                if (!TitleTable.TryGetValue(_playerID, out playerTitle))
                {
                    return;
                }
                CharacterOperator playerOperator = mStatusMain.GetPlayerOperator(playerTitle.PlayerID);
                if (playerOperator != null)
                {
                    playerTitle.TracePt = playerOperator.Title;
                    playerTitle.CheckObstaclePt = playerOperator.RoleHeadPt;
                }
            }
        }

        /// <summary>
        /// Any alive-state change of the local player restarts the 4 s window in which all names
        /// are hidden. A title counts as alive in every state except DIED, and its war mark is
        /// reset.
        /// </summary>
        private void OnRoleAliveChanged(int _playerID, CharacterStatus.PlayerStatus.AliveState _status)
        {
            PlayerTitle playerTitle = null;
            if (mStatusMain != null && _playerID == mStatusMain.MinePlayerID)
            {
                mRebornTime = Time.time;
            }
            if (TitleTable.TryGetValue(_playerID, out playerTitle))
            {
                playerTitle.IsAlive = (_status != CharacterStatus.PlayerStatus.AliveState.DIED);
                playerTitle.Unit.TeamWarMark.Reset();
            }
        }

        /// <summary>
        /// Rescales every existing plate; new plates read SystemSettings.ScaleFactor in
        /// CreateTitle.
        /// </summary>
        private void OnResolutionChanged(float _scaleFactor)
        {
            foreach (KeyValuePair<int, PlayerTitle> item in mTitleTable)
            {
                PlayerTitle value = item.Value;
                if (value != null)
                {
                    value.ChangeScale(ConvertScaleFactor(_scaleFactor));
                }
            }
        }

        /// <summary>
        /// Tutorial monsters are never teammates, and one title point serves as both anchors. The
        /// HP bar is filled right after registration.
        /// </summary>
        private void RegisterTutorialAI(int _playerID)
        {
            PlayerTitle playerTitle = null;
            if (!TitleTable.TryGetValue(_playerID, out playerTitle))
            {
                string playerName = Localization.Get("怪物名稱/2");
                Transform titlePoint = TutorialMonsterCore.GetTitlePoint(_playerID);
                playerTitle = CreateTitle(_playerID, true, false, titlePoint, titlePoint, playerName);
                SetTeamData(playerTitle);
                TitleTable.Add(_playerID, playerTitle);
                mCachedTitles.Add(playerTitle);
                mCachedTitlesTotal++;
            }
            OnHitTutorialAI(_playerID);
        }

        /// <summary>
        /// Waits 0.5 s before refreshing HP and marking the title alive, so the plate does not
        /// reappear at the instant of respawn.
        /// </summary>
        private void OnTutorialAIRespawn(int _playerID)
        {
            PlayerTitle playerTitle = null;
            if (TitleTable.TryGetValue(_playerID, out playerTitle))
            {
                StartCoroutine(DelayToShowTutorialAI(_playerID, playerTitle));
            }
        }

        private void OnTutorialAIDeath(int _playerID)
        {
            PlayerTitle playerTitle = null;
            if (TitleTable.TryGetValue(_playerID, out playerTitle))
            {
                playerTitle.IsAlive = false;
            }
        }

        private IEnumerator DelayToShowTutorialAI(int _playerID, PlayerTitle _title)
        {
            yield return new WaitForSeconds(0.5f);
            float hp = TutorialMonsterCore.GetCurrentHPRate(_playerID);
            _title.Unit.BloodValue = hp;
            _title.IsAlive = true;
        }

        private void OnTutorialAIHPChanged(int _playerID, float _damage, float _remainHP)
        {
            OnHitTutorialAI(_playerID);
        }

        private void OnHitTutorialAI(int _playerID)
        {
            PlayerTitle playerTitle = null;
            if (TitleTable.TryGetValue(_playerID, out playerTitle))
            {
                float currentHPRate = TutorialMonsterCore.GetCurrentHPRate(_playerID);
                playerTitle.Unit.BloodValue = currentHPRate;
            }
        }

        /// <summary>
        /// Team membership comes from MonsterCore compared with the local player's team, so
        /// mMyStatusData must already be set when a monster registers.
        /// </summary>
        private void RegisterMonsterAI(int _playerID)
        {
            PlayerTitle playerTitle = null;
            if (!TitleTable.TryGetValue(_playerID, out playerTitle))
            {
                string playerName = Localization.Get("怪物名稱/2");
                Transform titlePoint = MonsterCore.GetTitlePoint(_playerID);
                bool isTeammate = MonsterCore.IsTeammate(_playerID, mMyStatusData.Team);
                playerTitle = CreateTitle(_playerID, true, isTeammate, titlePoint, titlePoint, playerName);
                SetTeamData(playerTitle);
                TitleTable.Add(_playerID, playerTitle);
                mCachedTitles.Add(playerTitle);
                mCachedTitlesTotal++;
            }
            OnHitMonsterAI(_playerID);
        }

        private void OnMonsterAIRespawn(int _playerID)
        {
            PlayerTitle playerTitle = null;
            if (TitleTable.TryGetValue(_playerID, out playerTitle))
            {
                StartCoroutine(DelayToShowMonsterAI(_playerID, playerTitle));
            }
        }

        private void OnMonsterAIDeath(int _playerID)
        {
            PlayerTitle playerTitle = null;
            if (TitleTable.TryGetValue(_playerID, out playerTitle))
            {
                playerTitle.IsAlive = false;
            }
        }

        private IEnumerator DelayToShowMonsterAI(int _playerID, PlayerTitle _title)
        {
            yield return new WaitForSeconds(0.5f);
            float hp = MonsterCore.GetCurrentHPRate(_playerID);
            _title.Unit.BloodValue = hp;
            _title.IsAlive = true;
        }

        private void OnMonsterAIHPChanged(int _playerID, float _damage, float _remainHP)
        {
            OnHitMonsterAI(_playerID);
        }

        private void OnHitMonsterAI(int _playerID)
        {
            PlayerTitle playerTitle = null;
            if (TitleTable.TryGetValue(_playerID, out playerTitle))
            {
                float currentHPRate = MonsterCore.GetCurrentHPRate(_playerID);
                playerTitle.Unit.BloodValue = currentHPRate;
            }
        }

        /// <summary>
        /// Takes a unit from the pool, parents it to Canvas2 at the origin, names it, hides it and
        /// applies the current scale. It does not add the title to mTitleTable or mCachedTitles;
        /// callers do that and increment mCachedTitlesTotal.
        /// </summary>
        private PlayerTitle CreateTitle(int _playerID, bool _isMonster, bool _isTeammate, Transform _tracePt, Transform _checkObstaclePt, string _displayName)
        {
            PlayerTitle playerTitle = new PlayerTitle();
            playerTitle.IsMonster = _isMonster;
            playerTitle.IsTeammate = _isTeammate;
            playerTitle.PlayerID = _playerID;
            playerTitle.IsFake = false;
            playerTitle.Unit = NameTable.LoadResource();
            playerTitle.Unit.Name = _displayName;
            playerTitle.UnitRectTrans = playerTitle.Unit.GetComponent<RectTransform>();
            playerTitle.UnitRectTrans.SetParent(MonoSingletonBase<UIManager>.Instance.Canvas2.transform);
            playerTitle.UnitRectTrans.localPosition = Vector3.zero;
            RectTransformExtend.SetDefaultScale(playerTitle.UnitRectTrans);
            playerTitle.UnitRectTrans.name = string.Format("NameTitle_{0}", _playerID);
            playerTitle.Unit.Hide();
            playerTitle.ChangeScale(ConvertScaleFactor(SystemSettings.ScaleFactor));
            playerTitle.TracePt = _tracePt;
            playerTitle.CheckObstaclePt = _checkObstaclePt;
            playerTitle.IsVisible = false;
            return playerTitle;
        }

        /// <summary>
        /// Enlarges the setting by 10% but never goes below 1. For example, 0.8 gives max(0.88, 1)
        /// = 1, and 1.5 gives 1.65.
        /// </summary>
        private float ConvertScaleFactor(float _source)
        {
            return Mathf.Max(_source * 1.1f, 1f);
        }

        /// <summary>
        /// Returns null when no prefab is assigned. A NameUnit component is added if the prefab
        /// lacks one.
        /// </summary>
        private NameUnit ResNameFactory()
        {
            if (m_NamePerfab == null)
            {
                return null;
            }
            GameObject o = UnityEngine.Object.Instantiate(m_NamePerfab);
            NameUnit nameUnit = o.GetComponent<NameUnit>();
            if (nameUnit == null)
            {
                nameUnit = o.AddComponent<NameUnit>();
            }
            return nameUnit;
        }
    }
}
