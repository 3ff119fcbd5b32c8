/*
 * Drives the main camera for the local player by making one of several preallocated
 * camera-behaviour objects the active controller. It forwards touch input and each late update to
 * that controller, and sets the player-relative offset (a direction and a distance) from
 * per-character camera data and the player's current pose or action. Each frame, Update puts
 * weapon recoil on the camera rotation, runs down the timers for lock suppression and ignored
 * targets, and raises the move and rotation lerp factors; LateUpdate pulls the camera forward
 * during attack moves. It also runs aim-assist: candidates are gathered by game mode, filtered by
 * viewport, facing, occlusion and wall zone, and the one nearest screen centre becomes LockTarget.
 * Handlers are attached in Start and removed in OnDestroy, which also clears this class's static
 * events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityStandardAssets.ImageEffects;

using LayerMask = UnityEngine.LayerMask;
using Ixvirex;
using Ixvirex.Game;

namespace Ixvirex
{
    /// <summary>
    /// Scene singleton; Awake stores the instance so other components can reach it through the base
    /// class before their own Start runs.
    /// </summary>
    public sealed class CameraControlManager : MonoSingletonBase<CameraControlManager>
    {
        #region Trans & Component
        /// <summary>
        /// Needs a camera tagged MainCamera in the scene, since Awake reads its transform straight
        /// after Camera.main.
        /// </summary>
        private Camera mMainCamera;
        private BlurOptimized mBlur;
        /// <summary>
        /// The active behaviour; null means CameraType.None, and every per-frame or input forward
        /// checks for null first.
        /// </summary>
        private CameraControl_Base mCameraControl;
        /// <summary>
        /// Each behaviour is created once and reused, so switching back to a type enters the same
        /// instance again rather than a new one.
        /// </summary>
        private FreeRotateCamera mFreeRotateCamera = new FreeRotateCamera();
        private LockEnemyCamera mLockEnemyCamera = new LockEnemyCamera();
        private DeathCamera mDeathCamera = new DeathCamera();
        private SniperCamera mSniperCamera = new SniperCamera();
        private WaitBattleCamera mWaitCamera = new WaitBattleCamera();
        private ThirdPersonFreezeCamera mFreezeCamera = new ThirdPersonFreezeCamera();

        /// <summary>
        /// Transform of the main camera itself, separate from CachedTrans (this object's
        /// transform): Update copies CachedTrans's rotation plus recoil onto it, and its local
        /// position carries the attack-move and shake offsets.
        /// </summary>
        public Transform MainCamTrans { get; private set; }
        public Camera MainCam
        {
            get { return mMainCamera; }
        }
        public Transform CachedTrans { get; private set; }

        /// <summary>
        /// Reports None while no controller is active, so callers need no null check of their own.
        /// </summary>
        public CameraType CameraType
        {
            get
            {
                if (mCameraControl == null)
                    return CameraType.None;

                return mCameraControl.CameraType;
            }
        }

        /// <summary>
        /// Per-frame rotation step for the sniper camera, taken from the stored sensitivity; for
        /// example, a sensitivity of 120 at 60 fps gives 120 × 1/60 = 2 per frame.
        /// </summary>
        public float RotSpeed_Sniper
        {
            get { return mSniperSensitivity * Time.deltaTime; }
        }
        private float mSniperSensitivity;

        #endregion

        /// <summary>
        /// Sets the instance, the camera references, a fixed 40° field of view and the game mode
        /// for the whole session (later mode changes are not picked up). It subscribes to the
        /// local-role registration so the follow target is set as soon as that role exists.
        /// </summary>
        private void Awake()
        {
            mInstance = this;

            CachedTrans = transform;
            mMainCamera = Camera.main;
            MainCamTrans = mMainCamera.transform;
            mMainCamera.fieldOfView = 40;

            mCurrentMode = ClientData.Instance.GameRoom.GameMode;

            InitBlurComponent();

            CharacterStatus.Event_MyRoleRegistered += SetFollowPlayer;
        }

        /// <summary>
        /// The pose reset does nothing until character camera data is assigned. SetOptionSetting
        /// runs after IsLockModeOn = true, so the saved aim-assist preference overrides that
        /// default. The camera starts in the waiting-for-battle view.
        /// </summary>
        private void Start()
        {
            RolePoseChange(Role.RolePose.Stand);
            IsLockModeOn = true;
            IsTempCloseLock = false;

            InitEvents();
            SetOptionSetting();

            SwitchCamera(CameraType.WaitBattle);
        }

        private void Update()
        {
            // Recoil is applied on top of the rig rotation each frame and never written back to
            // CachedTrans, so it does not build up from frame to frame.
            MainCamTrans.rotation = FixRotByRecoil(CachedTrans.rotation);
            UpdateIgnoreList();
            ReverseLockTimer();
            ReverseBackSearchTimer();
            UpdateCameraPlayerDis();
            UpdateSpecialCam();


            // Both factors rise by 0.5 per second and are capped at 0.65. After RolePoseChange
            // resets them to 0 they reach the cap in 1.3 s; from SpecialSkillCam's default 0.15
            // they take 1 s. Only the move factor also has a lower bound.
            CameraMoveLerp += Time.deltaTime * 0.5f;
            CameraMoveLerp = Mathf.Clamp(CameraMoveLerp, 0, 0.65f);
            CameraRotLerp += Time.deltaTime * 0.5f;
            CameraRotLerp = Mathf.Min(CameraRotLerp, 0.65f);
        }

        /// <summary>
        /// The blur is added to the camera object at runtime and stays off until
        /// SetCameraBlur(true) is called.
        /// </summary>
        private void InitBlurComponent()
        {
            mBlur = mMainCamera.gameObject.AddComponent<BlurOptimized>();
            mBlur.blurShader = Shader.Find("Hidden/FastBlur");
            mBlur.enabled = false;
            mBlur.blurSize = 4.5f;
        }

        /// <summary>
        /// An ID of 0 is taken to mean no player. The operator, frame and ID are stored so
        /// SwitchCamera can give the same target to each newly entered controller. An unknown ID
        /// logs an error and keeps the previous target.
        /// </summary>
        public void SetFollowPlayer(int _playerID)
        {
            if (!CharacterStatus.IsExists || _playerID == 0)
                return;

            CharacterStatus.PlayerStatus target = null;
            CharacterStatus.Instance.Table.TryGetValue(_playerID, out target);
            if (target != null)
            {
                mFollowPlayer = target.CharacterOper;
                mFollowFrame = target.Frame;
                mFollowPlayerID = _playerID;
                if (mCameraControl != null)
                    mCameraControl.SetFollowPlayer(target);
            }
            else
            {
                LoggerBase<Willy>.ErrorFormat("無法設定攝影機跟隨目標, ID: {0}", _playerID);
            }
        }

        /// <summary>
        /// The attack-move offset on local z is written before the controller's own late update
        /// runs in the same frame.
        /// </summary>
        private void LateUpdate()
        {
            UpdateAttackMove();
            if (mCameraControl != null)
                mCameraControl.CamLateUpdate();
        }

        /// <summary>
        /// Events are cleared first, so switching to None calls CamLeave on the active controller
        /// without notifying any listener of the switch.
        /// </summary>
        private void OnDestroy()
        {
            CancelEvents();
            SwitchCamera(CameraType.None);
            mInstance = null;

            CharacterStatus.Event_MyRoleRegistered -= SetFollowPlayer;
        }

        /// <summary>
        /// A gun whose GunType is Sniper gets the sniper camera; every other gun, and any non-gun
        /// weapon, gets free rotation.
        /// </summary>
        public void SwitchAliveCamera()
        {
            IWeapon currentWeapon = AttackManager.Instance.Weapon;

            switch (currentWeapon.WeaponType)
            {
                case Ixvirex.WeaponType.Gun:
                    IGun gun = (IGun)currentWeapon;
                    switch (gun.GunType)
                    {
                        case GunType.Sniper:
                            SwitchCamera(CameraType.Sniper);
                            break;
                        default:
                            SwitchCamera(CameraType.FreeRotate);
                            break;
                    }
                    break;
                default:
                    SwitchCamera(CameraType.FreeRotate);
                    break;
            }
        }

        /// <summary>
        /// Order: CamLeave on the old controller, assign the new one, CamEnter, then hand the
        /// stored follow target to it (a stored ID of 0 does nothing). Asking for the current type
        /// still runs leave and enter on the same instance, which resets it.
        /// </summary>
        public void SwitchCamera(CameraType _type)
        {
            if (mCameraControl != null)
                mCameraControl.CamLeave();

            switch (_type)
            {
                case CameraType.None:
                    mCameraControl = null;
                    break;
                case CameraType.FreeRotate:
                    mCameraControl = mFreeRotateCamera;
                    break;
                case CameraType.LockEnemy:
                    mCameraControl = mLockEnemyCamera;
                    break;
                case CameraType.Death:
                    mCameraControl = mDeathCamera;
                    break;
                case CameraType.Sniper:
                    mCameraControl = mSniperCamera;
                    break;
                case CameraType.WaitBattle:
                    mCameraControl = mWaitCamera;
                    break;
                case CameraType.ThirdPersonFreeze:
                    mCameraControl = mFreezeCamera;
                    break;
            }

            if (mCameraControl != null)
            {
                mCameraControl.CamEnter();
                SetFollowPlayer(mFollowPlayerID);
            }

            if (Event_SwitchCameraType != null)
                Event_SwitchCameraType(mCameraControl.CameraType);

            LoggerBase<Dean>.LogFormat("攝影機切換為:{0}模式", _type);
        }

        /// <summary>
        /// Decides which of camera and role drives the other for right-screen input. Checks run in
        /// priority order: any non-idle attack gives CamControlRole, then fixing the role's face
        /// gives RoleControlCam, then camera type and pose, and RoleControlCam is the fallback. For
        /// example, a standing player with the sniper camera gets CamControlRole only while the
        /// scope is locked; otherwise the case falls through to RoleControlCam.
        /// </summary>
        public RightScreenControl RightControl()
        {
            if (AttackManager.Instance.AttackState != AttackManager.AttackStatus.Idle)
                return RightScreenControl.CamControlRole;
            if (IsFixingRoleFace)
                return RightScreenControl.RoleControlCam;

            Role.RolePose rolePose = CharacterStatus.Instance.GetLocalPlayerRolePose();

            switch (CameraType)
            {
                case CameraType.FreeRotate:
                    switch (rolePose)
                    {
                        case Role.RolePose.AgainstL:
                        case Role.RolePose.AgainstR:
                            return RightScreenControl.CamRotOnly;
                        case Role.RolePose.CrouchL:
                        case Role.RolePose.CrouchR:
                            return RightScreenControl.CamRotOnly;
                        default:
                            break;
                    }
                    break;
                case CameraType.LockEnemy:

                    switch (rolePose)
                    {
                        case Role.RolePose.CrouchL:
                        case Role.RolePose.CrouchR:
                            return RightScreenControl.CamRotOnly;
                        default:
                            return RightScreenControl.CamControlRole;
                    }
                case CameraType.Sniper:
                    SniperCamera sniper = mCameraControl as SniperCamera;

                    switch (rolePose)
                    {
                        case Role.RolePose.Stand:
                            if (sniper.IsScopeLock)
                                return RightScreenControl.CamControlRole;
                            break;
                        case Role.RolePose.AgainstL:
                        case Role.RolePose.AgainstR:
                        case Role.RolePose.CrouchL:
                        case Role.RolePose.CrouchR:
                            return RightScreenControl.CamRotOnly;
                        default:
                            break;
                    }
                    break;
                case CameraType.ThirdPersonFreeze:
                    return RightScreenControl.None;
                default:
                    break;
            }
            return RightScreenControl.RoleControlCam;
        }

        private void SetOptionSetting()
        {
            // Sensitivity is stored here and scaled by the current frame's deltaTime whenever the
            // speed is read.
            mSniperSensitivity = PlayerPrefsManager.SniperSensitivity;
            // The aim-assist option becomes the lock mode. Both option-change handlers call this
            // method again, so the sensitivity and lock mode always come from the current
            // preferences.
            IsLockModeOn = PlayerPrefsManager.AimAssistActivated;
        }

        /// <summary>
        /// For guns, the rotation is multiplied on the right by −RecoilNow degrees about X, a local
        /// pitch that tips the view upward. With no weapon, or a weapon that is not a gun, the
        /// rotation is returned unchanged.
        /// </summary>
        private Quaternion FixRotByRecoil(Quaternion _rot)
        {
            IWeapon currentWeapon = AttackManager.Instance.Weapon;
            if (currentWeapon == null)
                return _rot;

            switch (currentWeapon.WeaponType)
            {
                case Ixvirex.WeaponType.Gun:
                    IGun gun = (IGun)currentWeapon;
                    _rot = _rot * Quaternion.Euler(new Vector3(-gun.RecoilNow, 0, 0));
                    break;
                default:
                    break;
            }
            return _rot;
        }

        /// <summary>
        /// Hides the player when the camera is within 0.25 units of the player's look point; the
        /// IsHidePlayer setter raises its event only when the value changes. Nothing happens until
        /// the role data-ready event has set mIsRoleReady.
        /// </summary>
        private void UpdateCameraPlayerDis()
        {
            if (!mIsRoleReady)
                return;
            if (mFollowPlayer == null)
                return;

            if (Vector3.Distance(MainCamTrans.position, mFollowPlayer.RoleLookPt.position) < 0.25f)
                IsHidePlayer = true;
            else
                IsHidePlayer = false;
        }

        /// <summary>
        /// Only toggles the blur component made in Awake; settings such as blur size stay as
        /// InitBlurComponent left them.
        /// </summary>
        public void SetCameraBlur(bool _enable)
        {
            if (mBlur == null)
            {
                DebugHelper.LogError("Camera沒有設定Blur");
                return;
            }

            mBlur.enabled = _enable;
        }

        /// <summary>
        /// Loads a prefab from an asset bundle and adds to the main camera object a component of
        /// each type the prefab carries. It copies their public fields with reflection, which
        /// leaves properties and non-public serialized fields out. The temporary instance is
        /// destroyed, and the camera object is switched off and on again.
        /// </summary>
        private void TestCameraFilter()
        {
            AssetBundle ab = null;
            string abName = "effect/other_effect";
            string assetName = "FilterCamera";

            if (AssetMan.TryGetAsset(abName, out ab))
            {
                GameObject prefabs = ab.LoadAsset(assetName, typeof(GameObject)) as GameObject;
                if (prefabs == null)
                {
                    LoggerBase<Dean>.Error("沒有對應的Asset物件：", assetName);
                    return;
                }
                GameObject obj = Instantiate(prefabs);
                Component[] comps = obj.GetComponents(typeof(Component));
                foreach (var item in comps)
                {
                    Type type = item.GetType();
                    Component c = MainCam.gameObject.AddComponent(type);
                    var fields = type.GetFields();
                    foreach (var field in fields)
                    {
                        field.SetValue(c, field.GetValue(item));
                    }
                }
                Destroy(obj);
                MainCam.gameObject.SetActive(false);
                MainCam.gameObject.SetActive(true);
            }
            else
            {
                DebugHelper.LogErrorFormat("沒有對應的AssetBundle：{0}", abName);
                return;
            }
        }

        #region 攝影機針對觸碰的反應

        /// <summary>
        /// Touch state of the camera finger, written by the input handlers. The difference InputPos
        /// − LastInputPos is the drag step of the latest event, and it stays zero while the rotate
        /// buffer is active.
        /// </summary>
        public Vector2 BeginInputPos { get; private set; }

        public Vector2 InputPos { get; private set; }

        public Vector2 LastInputPos { get; private set; }

        public Vector2 EndInputPos { get; private set; }

        public float BeginInputTime { get; private set; }

        #endregion

        #region 攝影機跟隨的角色的狀態
        /// <summary>
        /// False while there is no follow frame, so wall filtering in TestTarget is skipped before
        /// a player is followed.
        /// </summary>
        public bool IsAgainstWall
        {
            get
            {
                if (mFollowFrame == null)
                    return false;

                return mFollowFrame.IsAgainst;
            }
        }

        /// <summary>
        /// Set by the role's zone enter and leave event, and null after leaving; TestTarget needs
        /// it whenever the role is against a wall.
        /// </summary>
        public AgainstZone AgainstZoneNow { get; private set; }
        #endregion

        #region 事件

        /// <summary>
        /// Static events that outlive this instance; CancelEvents sets all three to null, which
        /// drops every subscriber, including those of other objects.
        /// </summary>
        public static event Action<ILockableTarget> Event_LockTarget;
        public static event Action<CameraType> Event_SwitchCameraType;
        public static event Action<bool> Event_HidePlayer;

        /// <summary>
        /// NetworkFrame.Event_RoleActionChange gets two handlers: one reacts to other roles
        /// dodging, the other to the local role's actions. The tutorial camera switch is attached
        /// only in tutorial mode, but CancelEvents detaches it unconditionally, which is harmless
        /// when it was never attached.
        /// </summary>
        private void InitEvents()
        {
            CharacterStatus.Event_RoleAliveChanged += OnRoleAliveChange;
            CharacterStatus.Event_RoleModelChanged += OnRoleModelChange;

            InputManager.Event_CameraControlBegin += OnInputBegin;
            InputManager.Event_CameraControlHandle += OnInputHandle;
            InputManager.Event_CameraControlEnd += OnInputEnd;

            NetworkFrame.Event_RoleActionChange += OnRoleActionChange;
            RoleController.Event_RoleEntranceAgainstZone += OnRoleEnterAgainstZone;

            NetworkFrame.Event_RolePoseChange += OnRolePoseChange;
            RoleController.Event_MyRoleDataReady += OnRoleDataReady;
            NetworkFrame.Event_RoleActionChange += OnMyRoleActionChange;
            GameEventDispatcher.Event_OnAimAssistChanged += OnChangeOptionAim;
            GameEventDispatcher.Event_OnSensitivityChanged += OnChangeOptionSniperSense;

            if(ClientData.Instance.GameRoom.GameMode == GameMode.Tutorial)
            {
                TutorialEventDispatcher.Event_SwitchCamera += OnSwitchCamera;
            }
        }

        private void CancelEvents()
        {
            Event_LockTarget = null;
            Event_SwitchCameraType = null;
            Event_HidePlayer = null;

            CharacterStatus.Event_RoleAliveChanged -= OnRoleAliveChange;
            CharacterStatus.Event_RoleModelChanged -= OnRoleModelChange;

            InputManager.Event_CameraControlBegin -= OnInputBegin;
            InputManager.Event_CameraControlHandle -= OnInputHandle;
            InputManager.Event_CameraControlEnd -= OnInputEnd;

            NetworkFrame.Event_RoleActionChange -= OnRoleActionChange;
            RoleController.Event_RoleEntranceAgainstZone -= OnRoleEnterAgainstZone;

            NetworkFrame.Event_RolePoseChange -= OnRolePoseChange;
            RoleController.Event_MyRoleDataReady -= OnRoleDataReady;
            NetworkFrame.Event_RoleActionChange -= OnMyRoleActionChange;
            GameEventDispatcher.Event_OnAimAssistChanged -= OnChangeOptionAim;
            GameEventDispatcher.Event_OnSensitivityChanged -= OnChangeOptionSniperSense;

            TutorialEventDispatcher.Event_SwitchCamera -= OnSwitchCamera;
        }

        /// <summary>
        /// Only the local player's state changes switch the camera; any state other than ALIVE or
        /// DIED leaves the current camera as it is.
        /// </summary>
        private void OnRoleAliveChange(int _playerID, CharacterStatus.PlayerStatus.AliveState _aliveState)
        {
            if (_playerID == CharacterStatus.Instance.MinePlayerID)
            {
                switch (_aliveState)
                {
                    case CharacterStatus.PlayerStatus.AliveState.ALIVE:
                        SwitchAliveCamera();
                        break;
                    case CharacterStatus.PlayerStatus.AliveState.DIED:
                        SwitchCamera(CameraType.Death);
                        break;
                }
            }
        }

        private void OnChangeOptionAim(bool _isOn)
        {
            SetOptionSetting();
        }

        private void OnChangeOptionSniperSense()
        {
            SetOptionSetting();
        }

        /// <summary>
        /// Ignores a request for the type already active, so the tutorial cannot reset the current
        /// controller through leave and enter.
        /// </summary>
        private void OnSwitchCamera(CameraType _type)
        {
            if (mCameraControl.CameraType == _type)
                return;

            SwitchCamera(_type);
        }

        /// <summary>
        /// Starts the rotate buffer: until the finger moves past the threshold, drag steps read as
        /// zero.
        /// </summary>
        private void OnInputBegin(int _fingerID, Vector2 _pos)
        {
            BeginInputPos = _pos;
            BeginInputTime = Time.time;

            InputPos = BeginInputPos;
            LastInputPos = BeginInputPos;

            mIsRotateBuffer = true;

            if (mCameraControl != null)
                mCameraControl.OnInputBegin(_fingerID, _pos);
        }

        /// <summary>
        /// While buffered, InputPos and LastInputPos are set equal, so small jitter gives no
        /// rotation. The event that first passes the threshold still gives a zero step; from the
        /// next event on, LastInputPos trails InputPos by one event. The finger ID is forced to 0,
        /// so controllers see a single pointer.
        /// </summary>
        private void OnInputHandle(int _fingerID, Vector2 _pos)
        {
            _fingerID = 0;

            if (mIsRotateBuffer)
            {
                if (Vector2.Distance(_pos, BeginInputPos) > RoleController.THRESHOLD_ROTATE_DISTANCE)
                {
                    mIsRotateBuffer = false;
                }
                InputPos = _pos;
                LastInputPos = _pos;
            }
            else
            {
                LastInputPos = InputPos;
                InputPos = _pos;
            }

            if (mCameraControl != null)
                mCameraControl.OnInputHandle(_fingerID, _pos);
        }

        /// <summary>
        /// Setting all three positions equal ends the gesture with a zero drag step, which
        /// ReverseLockTimer reads as the finger being still.
        /// </summary>
        private void OnInputEnd(int _fingerID, Vector2 _pos)
        {
            _fingerID = 0;

            InputPos = _pos;
            LastInputPos = _pos;
            EndInputPos = _pos;

            if (mCameraControl != null)
                mCameraControl.OnInputEnd(_fingerID, _pos);
        }

        /// <summary>
        /// When another role dodges and the local weapon is not melee, that role is kept out of
        /// lock-on for 0.75 s; a further dodge resets the expiry from the current time.
        /// </summary>
        private void OnRoleActionChange(int _rid, Role.ActionState _action)
        {
            if (CharacterStatus.Instance.MinePlayerID == _rid)
                return;
            if (_action != Role.ActionState.Dodge)
                return;

            if (AttackManager.Instance.Weapon.WeaponType == WeaponType.Meele)
                return;

            AddIgnoreTarget(_rid, 0.75f);
        }

        /// <summary>
        /// A null zone means the role left its zone; the string is only for the debug log.
        /// </summary>
        private void OnRoleEnterAgainstZone(AgainstZone _zone)
        {
            var status = _zone == null ? "離開Zone" : "進入Zone";
            DebugHelper.Log(status);
            AgainstZoneNow = _zone;
        }

        /// <summary>
        /// Only the local player's model changes are handled. The character ID string picks the
        /// serialized camera data; "16" keeps the current data, and any unlisted ID falls back to
        /// the first set. The current pose is then applied again so the new offsets take effect at
        /// once.
        /// </summary>
        private void OnRoleModelChange(int _playerID)
        {
            if (!CharacterStatus.IsExists)
                return;
            if (_playerID != CharacterStatus.Instance.MinePlayerID)
                return;

            string characterID = CharacterStatus.Instance.GetPlayerCharacterID(_playerID);
            if (string.IsNullOrEmpty(characterID))
                return;

            switch (characterID)
            {
                //艾斯
                case "1":
                    mRoleCamData = Ace;
                    break;

                //杜客
                case "2":
                    mRoleCamData = Duc;
                    break;

                //妮絲
                case "3":
                    mRoleCamData = Noise;
                    break;

                //何局
                case "4":
                    mRoleCamData = Horror;
                    break;

                //吾師
                case "5":
                    mRoleCamData = Musashi;
                    break;

                //狐列
                case "6":
                    mRoleCamData = Fox;
                    break;

                //史默克
                case "7":
                    mRoleCamData = Smoke;
                    break;

                //菲絲達
                case "8":
                    mRoleCamData = Fury;
                    break;

                //傑克
                case "9":
                    mRoleCamData = Joker;
                    break;

                //小醜
                case "10":
                    mRoleCamData = Beauty;
                    break;

                //邦妮
                case "11":
                    mRoleCamData = Bang;
                    break;

                //艾索
                case "12":
                    mRoleCamData = Azel;
                    break;

                //巴士特
                case "13":
                    mRoleCamData = Beast;
                    break;

                //蕭特
                case "14":
                    mRoleCamData = Shot;
                    break;

                //卡巴
                case "15":
                    mRoleCamData = Gamba;
                    break;

                //吾師懶人包
                case "16":
                    break;

                default:
                    mRoleCamData = Ace;
                    break;
            }

            RolePoseChange(CharacterStatus.Instance.GetLocalPlayerRolePose());
        }

        /// <summary>
        /// Pose events for other roles are ignored; only the local player's pose changes the camera
        /// offset.
        /// </summary>
        private void OnRolePoseChange(int _rid, Role.RolePose _rolePose)
        {
            if (!CharacterStatus.IsExists)
                return;

            if (_rid == CharacterStatus.Instance.MinePlayerID)
                RolePoseChange(_rolePose);
        }

        /// <summary>
        /// Only the local player's actions reach RoleActionChange, and this handler runs alongside
        /// OnRoleActionChange on the same event.
        /// </summary>
        private void OnMyRoleActionChange(int _rid, Role.ActionState _actionState)
        {
            if (!CharacterStatus.IsExists)
                return;

            if (_rid == CharacterStatus.Instance.MinePlayerID)
                RoleActionChange(_actionState);
        }

        /// <summary>
        /// Opens the gate in UpdateCameraPlayerDis.
        /// </summary>
        private void OnRoleDataReady()
        {
            mIsRoleReady = true;
        }


        #endregion


        #region 特殊攝影機處理

        /// <summary>
        /// True while the special-skill timer has time left; RolePoseChange then uses the special
        /// offset whatever the pose.
        /// </summary>
        public bool IsSpecialSkillCam { get { return mSpecialCamTime > 0; } }

        public float CamPlayerDis { get; private set; }

        public float CameraMoveLerp { get; private set; }

        public float CameraRotLerp { get; private set; }

        private float mSpecialCamTime;
        /// <summary>
        /// The timer is set before the pose is applied again, so RolePoseChange sees
        /// IsSpecialSkillCam (when _time &gt; 0) and uses the special offset. The lerp factors are
        /// set after it because RolePoseChange resets them to 0. For example, SpecialSkillCam(2)
        /// keeps the special offset for 2 s, with both lerps starting at 0.15.
        /// </summary>
        public void SpecialSkillCam(float _time, float _movelerp = 0.15f, float _rotLerp = 0.15f)
        {
            mSpecialCamTime = _time;

            if (mFollowFrame != null)
                RolePoseChange(mFollowFrame.CurRolePose);

            CameraMoveLerp = _movelerp;
            CameraRotLerp = _rotLerp;
        }

        /// <summary>
        /// Counts the timer down, never below 0, and applies the pose again only on the frame it
        /// reaches 0 from a positive value. For example, 0.01 left with a 0.016 s frame gives
        /// lastTime 0 and oriSC true, so the normal offset comes back.
        /// </summary>
        private void UpdateSpecialCam()
        {
            float lastTime = Mathf.Max(0, mSpecialCamTime - Time.deltaTime);
            bool oriSC = mSpecialCamTime > 0 && lastTime == 0;
            mSpecialCamTime = lastTime;

            if (oriSC)
                RolePoseChange(mFollowFrame.CurRolePose);
        }

        /// <summary>
        /// Set true by pose and action changes when nothing is locked; RightControl then returns
        /// RoleControlCam.
        /// </summary>
        public bool IsFixingRoleFace;

        /// <summary>
        /// Chooses the offset point: the normal idle point by default, the wall left or right
        /// point, or the crouch point, and the special-skill point overrides all of these. Zeroing
        /// the lerp factors restarts the eased transition, which Update then ramps up. The
        /// direction is normalized and the distance is kept separately.
        /// </summary>
        private void RolePoseChange(Role.RolePose _rolePose)
        {
            if (mRoleCamData == null)
                return;

            var movementPt = mRoleCamData.m_NormalIdle;

            switch (_rolePose)
            {
                case Role.RolePose.AgainstL:
                    movementPt = mRoleCamData.m_WallLeftIdle;
                    break;
                case Role.RolePose.AgainstR:
                    movementPt = mRoleCamData.m_WallRightIdle;
                    break;
                case Role.RolePose.CrouchL:
                case Role.RolePose.CrouchR:
                    movementPt = mRoleCamData.m_CrouchIdle;
                    break;
                default:
                    break;
            }
            if (IsSpecialSkillCam)
            {
                movementPt = mRoleCamData.m_SpecialSkill;
            }

            CameraMoveLerp = 0;
            CameraRotLerp = 0;

            if (LockTarget == null)
                IsFixingRoleFace = true;

            CamPlayerDir = movementPt.Direction.normalized;
            CamPlayerDis = movementPt.Distance;
        }

        /// <summary>
        /// Works only when the character data enables special action cameras. Dodge and the four
        /// climb states use their own offsets. Any other action restores the Stand offset (whatever
        /// the actual pose) once; mLastActionRecycle stops it from repeating on every later
        /// ordinary action until a dodge or climb happens again.
        /// </summary>
        private void RoleActionChange(Role.ActionState _actionState)
        {
            if (mRoleCamData == null)
                return;

            if (!mRoleCamData.m_SpecialActionCam)
                return;

            var movementPt = mRoleCamData.m_NormalIdle;

            switch (_actionState)
            {
                case Role.ActionState.Dodge:
                    movementPt = mRoleCamData.m_DodgeAction;
                    break;
                case Role.ActionState.ClimbL:
                case Role.ActionState.ClimbF:
                case Role.ActionState.ClimbB:
                case Role.ActionState.ClimbR:
                    movementPt = mRoleCamData.m_ClimbAction;
                    break;
                default:
                    if (!mLastActionRecycle)
                    {
                        RolePoseChange(Role.RolePose.Stand);
                        mLastActionRecycle = true;
                    }
                    return;
            }
            mLastActionRecycle = false;

            CameraMoveLerp = 0;
            CameraRotLerp = 0;

            if (LockTarget == null)
                IsFixingRoleFace = true;

            CamPlayerDir = movementPt.Direction.normalized;
            CamPlayerDis = movementPt.Distance;
        }

        /// <summary>
        /// Previous frame's attack-move flag, used to detect when sniper attack moves start or
        /// stop.
        /// </summary>
        private bool mLastAttackMove;
        private bool mLastActionRecycle;
        /// <summary>
        /// The default offset points behind and a little above the player, normalized from (0, 0.8,
        /// −5).
        /// </summary>
        public Vector3 CamPlayerDir = new Vector3(0, 0.8f, -5).normalized;

        /// <summary>
        /// During an attack move, the target local z is the fire distance for the pose. It is
        /// clamped between 0 and the smaller of the aim hit distance and the distance from the rig
        /// to the look point, so the camera goes neither past the player nor into the aimed
        /// surface. For example, fire distance 2, hit 1.5 and rig-to-look 3 give 1.5. A pose with
        /// no case keeps the previous target. Without an attack move the target is 0.
        /// </summary>
        private void UpdateAttackMove()
        {
            if (mRoleCamData == null ||
                mFollowFrame == null ||
                mFollowPlayer == null)
                return;

            if (!AttackManager.IsExists || AttackManager.Instance.WeaponControl == null)
                return;

            var atk = AttackManager.Instance;
            var cur = atk.WeaponControl.IsAttackMove;

            if (cur)
            {
                switch (mFollowFrame.CurRolePose)
                {
                    case Role.RolePose.Stand:
                        CameraPosZ = mRoleCamData.m_StandFireDistance;
                        break;
                    case Role.RolePose.CrouchL:
                    case Role.RolePose.CrouchR:
                        CameraPosZ = mRoleCamData.m_CrouchFireDistance;
                        break;
                    case Role.RolePose.AgainstL:
                    case Role.RolePose.AgainstR:
                        CameraPosZ = mRoleCamData.m_WallFireDistance;
                        break;
                    default:
                        break;
                }

                float hitDis = atk.CamAimHitInfo.distance;
                float camPlayerDis = Vector3.Distance(CachedTrans.position, mFollowPlayer.RoleLookPt.position);
                float distance = hitDis > camPlayerDis ? camPlayerDis : hitDis;
                CameraPosZ = Mathf.Clamp(CameraPosZ, 0, distance);
            }
            else
                CameraPosZ = 0;

            var pos = MainCamTrans.localPosition;
            // Local z eases 20% of the remaining gap per frame; x and y are kept, so a running
            // shake is not disturbed.
            MainCamTrans.localPosition = new Vector3(pos.x, pos.y, Mathf.Lerp(pos.z, CameraPosZ, 0.2f));

            // With a sniper, the start of an attack move swaps to a close offset (0.15 away,
            // slightly right and up), and the end applies the pose offset again; frames with no
            // change do nothing.
            if (atk.IsUseSniper)
            {
                if (cur != mLastAttackMove)
                {
                    if (cur)
                    {
                        CamPlayerDir = new Vector3(0.1f, 0.15f, 0);
                        CamPlayerDis = 0.15f;
                    }
                    else
                        RolePoseChange(mFollowFrame.CurRolePose);
                }
            }
            mLastAttackMove = cur;
        }

        private Coroutine mShake_co = null;
        /// <summary>
        /// Starting a new shake stops any running one, so shakes restart rather than stack; nothing
        /// happens without a camera.
        /// </summary>
        public void ShakeCamera(float _totalTime = 0.4f, float _shakeGapTime = 0.05f, float _valueX = 1.2f, float _valueY = 1.2f)
        {
            if (MainCam == null)
                return;

            if (mShake_co != null)
            {
                StopCoroutine(mShake_co);
                mShake_co = null;
            }
            mShake_co = StartCoroutine(ShakeCamera_co(_totalTime, _shakeGapTime, _valueX, _valueY));
        }

        /// <summary>
        /// Local x and y are first reset to 0 with z kept. They then move at _valueX and _valueY
        /// units per second in one direction, which flips each time the gap elapses; each gap is
        /// 80% of the one before (0.05, 0.04, 0.032 s…), so the flips speed up. After _totalTime
        /// the offset moves back to 0 at the same speeds and the handle is cleared. With the
        /// defaults, the first half-swing travels 1.2 × 0.05 = 0.06 units.
        /// </summary>
        private IEnumerator ShakeCamera_co(float _totalTime, float _shakeGapTime, float _valueX, float _valueY)
        {
            MainCamTrans.localPosition = new Vector3(0, 0, MainCamTrans.localPosition.z);

            float endTime = Time.time + _totalTime;
            float nextShakeGap = Time.time + _shakeGapTime;
            bool shakeUp = true;

            while (Time.time < endTime)
            {
                var pos = MainCamTrans.localPosition;
                if (Time.time > nextShakeGap)
                {
                    shakeUp = !shakeUp;
                    _shakeGapTime *= 0.8f;
                    nextShakeGap = Time.time + _shakeGapTime;
                }

                float targetX = pos.x + _valueX * Time.deltaTime * (shakeUp ? 1 : -1);
                float targetY = pos.y + _valueY * Time.deltaTime * (shakeUp ? 1 : -1);

                MainCamTrans.localPosition = new Vector3(targetX, targetY, pos.z);
                yield return null;
            }

            while (true)
            {
                var pos = MainCamTrans.localPosition;

                float moveX = Mathf.MoveTowards(pos.x, 0, _valueX * Time.deltaTime);
                float moveY = Mathf.MoveTowards(pos.y, 0, _valueY * Time.deltaTime);

                MainCamTrans.localPosition = new Vector3(moveX, moveY, MainCamTrans.localPosition.z);

                if (moveX == 0 && moveY == 0)
                {
                    mShake_co = null;
                    yield break;
                }
                yield return null;
            }
        }

        /// <summary>
        /// Target local z offset for the attack move, eased toward in UpdateAttackMove.
        /// </summary>
        public float CameraPosZ { get; private set; }
        #endregion








        #region 鎖定
        /// <summary>
        /// Mirrors the saved aim-assist option; when it is off, CanTriggerLock refuses every
        /// search.
        /// </summary>
        public bool IsLockModeOn { get; private set; }

        public bool IsTempCloseLock { get; private set; }

        /// <summary>
        /// While true, TestTarget skips the viewport and facing filters and still checks occlusion
        /// and the wall zone.
        /// </summary>
        public bool IsBackSearch { get; private set; }

        public csLockInfo LockTarget { get; private set; }

        /// <summary>
        /// Half-width of the screen-centre window in viewport units: 0.25 for the sniper camera,
        /// 0.5 with a melee weapon, otherwise 0.1. For example, 0.1 accepts x from 0.4 to 0.6. The
        /// sniper check comes before any weapon lookup.
        /// </summary>
        public float ViewPortRange
        {
            get
            {
                if (CameraType == CameraType.Sniper)
                    return 0.25f;

                if (AttackManager.Instance == null)
                    return 0.1f;

                if (AttackManager.Instance.Weapon.WeaponType == WeaponType.Meele)
                    return 0.5f;

                return 0.1f;
            }
        }

        /// <summary>
        /// Extra range given only to re-testing the current lock, so a target near the edge of the
        /// search distance does not flicker between locked and unlocked.
        /// </summary>
        private float mSearchDisBuffer
        {
            get
            {
                return 1.5f;
            }
        }

        /// <summary>
        /// Drops the lock at once. The timer is only extended, never shortened: with 2 s left, a
        /// call with 1 keeps 2.
        /// </summary>
        public void TempCloseLock(float _closeTime)
        {
            IsTempCloseLock = true;
            SetLockTarget(null);

            if (mLockRevertTime < _closeTime)
                mLockRevertTime = _closeTime;
        }

        /// <summary>
        /// Same extend-only rule as TempCloseLock, applied to the back-search window.
        /// </summary>
        public void TempOpenBackSearch(float _openTime)
        {
            IsBackSearch = true;

            if (mBackLockTime < _openTime)
                mBackLockTime = _openTime;
        }

        private List<csLockInfo> mTargetInfoList = new List<csLockInfo>();
        /// <summary>
        /// Clears the candidate list, then tries to keep the current lock. Because the operator is
        /// a non-short-circuit &amp;, TryLockTarget also runs when _isKeepLock is false, so an
        /// invalid current lock is still cleared. Otherwise it gathers candidates: tutorial
        /// monsters, the opposing bots in single mode, or else the opposing team's players, and
        /// skill lock items in every mode. The candidate nearest screen centre is locked.
        /// </summary>
        public bool TrySearchTarget(float _searchDistance, float _decayDistance, float _viewPort, bool _isKeepLock = true)
        {
            if (!CanTriggerLock())
            {
                SetLockTarget(null);
                return false;
            }
            mTargetInfoList.Clear();

            if (_isKeepLock & TryLockTarget(_searchDistance, _decayDistance, _viewPort))
                return true;


            if(mCurrentMode == GameMode.Tutorial)
            {
                foreach (var item in TutorialMonsterCore.DataMapping.Values)
                {
                    TestTarget(item,_searchDistance,_decayDistance,_viewPort);
                }
            }
            else if (mCurrentMode == GameMode.Single)
            {
                // A team number of 1 targets team 2; any other number targets team 1.
                var lockTarget = CharacterStatus.MyTeam == 1 ? BotManager.Team2Datas : BotManager.Team1Datas;
                for (int i = 0; i < lockTarget.Count; i++)
                {
                    var target = lockTarget[i].LockableTarget;
                    TestTarget(target, _searchDistance, _decayDistance, _viewPort);
                }
            }
            else
            {
                var charStatus = CharacterStatus.Instance;
                var lockTarget = CharacterStatus.MyTeam == 1 ? charStatus.Team2Tables : charStatus.Team1Tables;
                for (int i = 0; i < lockTarget.Count; i++)
                {
                    CharacterStatus.PlayerStatus status = lockTarget[i];
                    TestTarget(status, _searchDistance, _decayDistance, _viewPort);
                }
            }
            

            for (int i = 0; i < SkillManager.Instance.LockItemList.Count; i++)
            {
                var target = SkillManager.Instance.LockItemList[i];
                TestTarget(target, _searchDistance, _decayDistance, _viewPort);
            }

            var closetTarget = GetClosetLockInfo();
            if (closetTarget != null)
            {
                SetLockTarget(closetTarget);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Lock comes back only when the timer has reached 0 and the latest drag step is below the
        /// rotate threshold, so lock does not jump onto a target while the player is still swiping.
        /// </summary>
        private void ReverseLockTimer()
        {
            if (!IsTempCloseLock)
                return;

            mLockRevertTime = Mathf.Max(0, mLockRevertTime - Time.deltaTime);

            if (mLockRevertTime == 0 && Vector2.Distance(InputPos, LastInputPos) < RoleController.THRESHOLD_ROTATE_DISTANCE)
                IsTempCloseLock = false;
        }

        private void ReverseBackSearchTimer()
        {
            if (!IsBackSearch)
                return;

            mBackLockTime = Mathf.Max(0, mBackLockTime - Time.deltaTime);
            if (mBackLockTime == 0)
                IsBackSearch = false;
        }

        /// <summary>
        /// The lock event fires when the locked object changes or is cleared. Clearing an empty
        /// lock does nothing. A new csLockInfo for the same target object (for example body changed
        /// to head) is stored without an event.
        /// </summary>
        public void SetLockTarget(csLockInfo _target)
        {
            if (_target == null && LockTarget == null)
                return;

            var oriTarget = LockTarget;
            LockTarget = _target;

            if (LockTarget == null)
            {
                if (Event_LockTarget != null)
                    Event_LockTarget(null);
            }
            else
            {
                if (oriTarget != null && oriTarget.ITarget == LockTarget.ITarget)
                {
                }
                else
                {
                    if (Event_LockTarget != null)
                        Event_LockTarget(LockTarget.ITarget);
                }
            }
        }

        /// <summary>
        /// Re-tests the current target with 1.5 extra range. Since the list was just cleared, the
        /// new choice is the nearest to centre among that target's own passing body and head
        /// points.
        /// </summary>
        private bool TryLockTarget(float _dis, float _decayDis, float _viewPort)
        {
            if (LockTarget == null)
                return false;

            if (!TestTarget(LockTarget.ITarget, _dis + mSearchDisBuffer, _decayDis, _viewPort))
            {
                SetLockTarget(null);
                return false;
            }

            var closetTarget = GetClosetLockInfo();
            SetLockTarget(closetTarget);
            return true;
        }

        List<Transform> mCheckList = new List<Transform>();
        /// <summary>
        /// Adds a csLockInfo for each of body and head that passes every check, and returns true if
        /// at least one does. Players with the Stealth or Fake buff, entries on the ignore list,
        /// and inactive or dead targets are rejected first. Distance is measured from the local
        /// player's look point, not from the camera.
        /// </summary>
        private bool TestTarget(ILockableTarget _target, float _distance, float _decayDistance, float _viewPort)
        {
            if (!CharacterStatus.IsExists || !GameNetwork.Inited)
                return false;

            if (_target == null)
                return false;

            if (MainCamTrans == null)
                return false;

            int targetID = _target.TargetID();

            for (int i = 0; i < mIgnoreLockList.Count; i++)
            {
                if (mIgnoreLockList[i].RID == targetID)
                    return false;
            }

            if (_target.GetTargetType() == LockTargetType.Player)
            {
                CharacterStatus.PlayerStatus status = null;
                if (CharacterStatus.Instance.Table.TryGetValue(targetID,out status))
                {
                    if (status != null)
                    {
                        if (CharacterStatus.Instance.HasBuff(status, BuffStatus.Stealth) ||
                            CharacterStatus.Instance.HasBuff(status, BuffStatus.Fake))
                        {
                            return false;
                        }

                    }
                }
            }

            if (_target.TargetGameObj() == null || !_target.TargetGameObj().activeInHierarchy)
                return false;
            if (!_target.IsTargetAlive())
                return false;

            bool isNotInViewPort = false;
            float realDis = Vector3.Distance(_target.TargetGameObj().transform.position, CharacterStatus.Instance.GetLocalPlayerLookPoint()) - _distance;
            // Beyond the search distance the window shrinks in proportion and never falls below
            // 0.01, and the vertical bound is applied too. For example, distance 20, decay 10,
            // viewport 0.1 and a target at 25 give realDis 5 and a window of 0.1 − 0.05 = 0.05.
            if (realDis > 0)
            {
                isNotInViewPort = true;
                _viewPort = Mathf.Max(0.01f, _viewPort - (realDis / _decayDistance * _viewPort));
            }

            mCheckList.Clear();
            if (_target.TargetBody() != null)
                mCheckList.Add(_target.TargetBody());
            if (_target.TargetHead() != null)
                mCheckList.Add(_target.TargetHead());

            int checkTargetCount = 0;
            for (int i = 0; i < mCheckList.Count; i++)
            {
                var targetTrans = mCheckList[i];
                if (targetTrans == null)
                    continue;
                var targetPos = targetTrans.position;

                RaycastHit hitInfo;
                Vector3 viewVec;

                if (!IsBackSearch)
                {
                    viewVec = mMainCamera.WorldToViewportPoint(targetPos);
                    if (viewVec.x > 0.5f + _viewPort || viewVec.x < 0.5f - _viewPort)
                        continue;

                    if (isNotInViewPort && (viewVec.y > 0.5f + _viewPort || viewVec.y < 0.5f - _viewPort))
                        continue;

                    Vector3 camForward = MainCamTrans.forward;
                    Vector3 plToTagetDir = (targetPos - CharacterStatus.Instance.GetLocalPlayerLookPoint());
                    // A dot product below 0.1 (about 84°) rejects points behind, or nearly side-on
                    // to, the camera's forward when seen from the player's look point.
                    if (Vector3.Dot(camForward, plToTagetDir.normalized) < 0.1f)
                        continue;
                }

                // Any obstacle between the camera and the point rejects it, except for skill items
                // whose hit collider is their own object.
                if (Physics.Linecast(MainCamTrans.position, targetPos, out hitInfo, LayerManager.CameraObstacleLayer))
                {
                    switch (_target.GetTargetType())
                    {
                        case LockTargetType.SkillItem:
                            if (hitInfo.collider.gameObject != _target.TargetGameObj())
                                continue;
                            break;
                        default:
                            continue;
                    }
                }

                if (IsAgainstWall)
                {
                    if (AgainstZoneNow == null)
                        continue;

                    var zoneRange = AgainstZoneNow.transform;

                    var rangeToTargetDir = (targetPos - CharacterStatus.Instance.GetLocalPlayerLookPoint()).normalized;
                    // While against a wall, the point must lie within about 53° (dot 0.6) of the
                    // zone's forward, and nothing passes when there is no zone.
                    if (Vector3.Dot(zoneRange.forward, rangeToTargetDir) < 0.6f)
                        continue;
                }

                mTargetInfoList.Add(new csLockInfo(_target, targetTrans));
                ++checkTargetCount;
            }

            if (checkTargetCount > 0)
                return true;
            return false;
        }

        /// <summary>
        /// Any one of these blocks lock-on: aim-assist off, a temporary close, a touch over a
        /// button that blocks the ray, the ProhibitAutoAim buff, or a held ArrowRain skill.
        /// </summary>
        private bool CanTriggerLock()
        {
            if (!IsLockModeOn)
                return false;

            if (IsTempCloseLock)
                return false;

            if (BlockRaycastButton.TouchRayBlockButton)
                return false;

            if (CharacterStatus.Instance.HasBuff(CharacterStatus.Instance.MinePlayerID, BuffStatus.ProhibitAutoAim))
                return false;

            if (SkillItem_HoldAttack.HoldingSkill == SkillType.ArrowRain)
                return false;
            return true;
        }

        /// <summary>
        /// Returns the entry whose viewport x,y lies nearest (0.5, 0.5); on a tie the earlier entry
        /// is kept, and an empty list gives null.
        /// </summary>
        private csLockInfo GetClosetLockInfo()
        {
            csLockInfo closetTarget = null;

            float closetDis = float.MaxValue;
            for (int i = 0; i < mTargetInfoList.Count; i++)
            {
                var target = mTargetInfoList[i];
                Vector3 viewVec = MainCam.WorldToViewportPoint(target.LockTrans.position);
                float viewPosDis = Vector2.Distance(new Vector2(viewVec.x, viewVec.y), new Vector2(0.5f, 0.5f));

                if (viewPosDis < closetDis)
                {
                    closetTarget = target;
                    closetDis = viewPosDis;
                }
            }
            return closetTarget;
        }

        /// <summary>
        /// RID is the target ID; IgnoreTime is an absolute expiry on Time.time, not a duration.
        /// </summary>
        private class IgnoreLockInfo
        {
            public int RID;
            public float IgnoreTime;
        }
        List<IgnoreLockInfo> mIgnoreLockList = new List<IgnoreLockInfo>();

        /// <summary>
        /// For example, at Time.time 10 with _time 0.75 the expiry is 10.75. An existing entry's
        /// expiry is replaced, which can also shorten it.
        /// </summary>
        public void AddIgnoreTarget(int _rid, float _time)
        {
            float ignoreTime = Time.time + _time;

            for (int i = 0; i < mIgnoreLockList.Count; i++)
            {
                if (mIgnoreLockList[i].RID == _rid)
                {
                    mIgnoreLockList[i].IgnoreTime = ignoreTime;
                    return;
                }
            }
            mIgnoreLockList.Add(new IgnoreLockInfo() { RID = _rid, IgnoreTime = ignoreTime });
        }

        /// <summary>
        /// Called from Update each frame; it removes entries whose expiry lies before the current
        /// time as it walks the list.
        /// </summary>
        private void UpdateIgnoreList()
        {
            if (mIgnoreLockList.Count == 0)
                return;

            for (int i = 0; i < mIgnoreLockList.Count; i++)
            {
                if (mIgnoreLockList[i].IgnoreTime < Time.time)
                    mIgnoreLockList.RemoveAt(i);
            }
        }
        #endregion


        /// <summary>
        /// Cleared once a drag passes the rotate threshold; set again at each touch begin.
        /// </summary>
        bool mIsRotateBuffer;
        bool mIsRoleReady;
        /// <summary>
        /// Captured once in Awake; picks the candidate source in TrySearchTarget.
        /// </summary>
        GameMode mCurrentMode;
        CharacterOperator mFollowPlayer;
        NetworkFrame mFollowFrame;
        int mFollowPlayerID;


        /// <summary>
        /// Camera data for the current character, set by model changes; the pose, action and
        /// attack-move updates all do nothing while it is null.
        /// </summary>
        private csRoleCameraData mRoleCamData;
        #region 攝影機設定
        /// <summary>
        /// Per-character camera presets assigned in the inspector and picked by character ID in
        /// OnRoleModelChange.
        /// </summary>
        [SerializeField]
        private csRoleCameraData Ace;
        [SerializeField]
        private csRoleCameraData Duc;
        [SerializeField]
        private csRoleCameraData Noise;
        [SerializeField]
        private csRoleCameraData Horror;
        [SerializeField]
        private csRoleCameraData Musashi;
        [SerializeField]
        private csRoleCameraData Fox;
        [SerializeField]
        private csRoleCameraData Smoke;
        [SerializeField]
        private csRoleCameraData Fury;
        [SerializeField]
        private csRoleCameraData Joker;
        [SerializeField]
        private csRoleCameraData Beauty;
        [SerializeField]
        private csRoleCameraData Bang;
        [SerializeField]
        private csRoleCameraData Azel;
        [SerializeField]
        private csRoleCameraData Beast;
        [SerializeField]
        private csRoleCameraData Shot;
        [SerializeField]
        private csRoleCameraData Gamba;

        #endregion


        /// <summary>
        /// The event is raised before the field is stored, and only on a real change.
        /// </summary>
        public bool IsHidePlayer
        {
            get { return mIsHidePlayer; }
            set
            {
                if (IsHidePlayer != value)
                    if (Event_HidePlayer != null)
                        Event_HidePlayer(value);
                mIsHidePlayer = value;
            }
        }
        bool mIsHidePlayer;

        /// <summary>
        /// Seconds left before a temporary lock close may end; counted down only while
        /// IsTempCloseLock is set.
        /// </summary>
        float mLockRevertTime;
        /// <summary>
        /// Seconds left in the back-search window; IsBackSearch turns off when it reaches 0.
        /// </summary>
        float mBackLockTime;
    }
}
