/*
 * Runs one networked role's per-frame behaviour: ground movement with gravity, cover and crouch
 * zones, forced moves such as knock-back, pulls and following a target, skill-driven strikes, and
 * stamina (SP) recovery. Input events are passed to the current BaseAbility, which supplies the
 * move direction. Animation events arrive as strings in OnAnimationTiming and set or clear bits in
 * mAniFlag. That bitmask then decides what Update, CanControl, CanRotate, zone entry and
 * DoDodgeOrClimb may do. Setup runs in the InitRoleController_co coroutine, and Update does
 * nothing until RegisterPlayerCompleted sets mIsInitialed. Zone state is refreshed by
 * OnTriggerStay and runs down in UpdateZoneStayTime.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Ixvirex.Role;

namespace Ixvirex
{
    /// <summary>
    /// Public methods such as CanControl, CanRotate, SetRotation, AddForce and PlaySkillAnimation
    /// are called by other systems. Private handlers react to static events that are subscribed in
    /// InitialCommonEvent and released in OnDestroy.
    /// </summary>
    public class RoleController : NetworkFrame, IRoleInput
    {
        #region 不用改的參數

        /// <summary>
        /// Bit values kept in mScreenCtrl. SCREEN_L is set while a role-control touch is active and
        /// SCREEN_R while a camera-control touch is active. Because they are separate bits (1 and
        /// 2), both can be held at once, giving the value 3.
        /// </summary>
        private class ScreenCtrl
        {
            public const int NONE = 0;
            public const int SCREEN_L = 1;
            public const int SCREEN_R = 2;
        }

        /// <summary>
        /// Single-bit flags combined in mAniFlag, plus composite masks built from them. HasFlag
        /// tests whether any bit of the mask is set, so a composite mask matches when even one of
        /// its members is present.
        /// </summary>
        public class AnimationFlag
        {
            public const int NONE = 0; //  none
            public const int DODGE = 1; //  dodge
            public const int IN_MID_AIR = 2; //  in mid air
            public const int FORCED_TO_MOVE = 4; //  repulse & pulling
            public const int DIED = 8; //  died
            public const int BEWITCH = 16; //  be bewitched
            public const int CHARGE = 32; //  valid for charge skill
            public const int ENTERZONE = 64; //  entering in zone
            public const int ASSAULT = 128; //  tensing for entering
            public const int FIRE = 256; //  firing
            public const int CLIMB = 512; //  climb
            public const int SKILL = 1024; //  casting skill
            public const int STRIKE = 2048; //  strike somewhere
            public const int STAY_STRATEGY = 4096; //  dodge out from against zone with empty sp

            /// <summary>
            /// Evaluates to 1|4|8|16|64|128|512 = 733, so CLIMB alone is enough to make CanControl
            /// return false.
            /// </summary>
            public const int PROHIBIT_CTRL = DODGE | FORCED_TO_MOVE | DIED | BEWITCH | ENTERZONE | ASSAULT | CLIMB; // prohibit role control
            public const int PROHIBIT_ROTATE = DODGE | DIED | BEWITCH | ENTERZONE | SKILL; // prohibit role rotate
            /// <summary>
            /// Checked by EntranceStayZone and OnTriggerStay, so a role that is charging, casting,
            /// climbing, bewitched or being pushed never picks up a new zone.
            /// </summary>
            public const int PROHIBIT_ENTRACE_ZONE = FORCED_TO_MOVE | BEWITCH | CHARGE | CLIMB | SKILL; // prohibit role stay in zone
            public const int PROHIBIT_CLIMB = DODGE | IN_MID_AIR | FORCED_TO_MOVE | DIED | BEWITCH | CHARGE | ENTERZONE | ASSAULT | CLIMB | SKILL; // prohibit climb off zone
            /// <summary>
            /// Same value as PROHIBIT_CLIMB, so OR-ing the two in DoDodgeOrClimb adds no extra
            /// bits.
            /// </summary>
            public const int PROHIBIT_DODGE = PROHIBIT_CLIMB; // prohibit dodge
            /// <summary>
            /// While any of these bits is set, CalcMovement ignores the joystick direction and
            /// takes the strike, bewitch, climb or zone branch instead.
            /// </summary>
            public const int LOCK_MOVEMENT = FORCED_TO_MOVE | BEWITCH | ASSAULT | CLIMB | STRIKE; // role movement will be locked
            /// <summary>
            /// Has the same bits as ENTERZONE | ASSAULT. While either is set, LeaveStayZone returns
            /// early and UpdateZoneStayTime stops counting down, which keeps the role held in its
            /// zone.
            /// </summary>
            public const int STAY_IN_ZONE = 64 | 128; // role stay in zone
            /// <summary>
            /// OnChangeWeapon clears these bits so that dodge, charge, zone entry, climb and skill
            /// states do not carry over to the new weapon.
            /// </summary>
            public const int CHANGE_WEAPON_RESET = DODGE | CHARGE | ENTERZONE | ASSAULT | CLIMB | SKILL; // flag will be reset while changing weapon
            public const int START_FIRE = FIRE; // start fire animation
        }

        /// <summary>
        /// Values stored in mStayZoneType. NONE is -1, so IsStayAnyZone only has to compare against
        /// it.
        /// </summary>
        private class StayZoneType
        {
            public const int NONE = -1;
            public const int CROUCH = 0;
            public const int AGAINST = 1;
            public const int TOTAL = 2;
        }

        private const float _THRESHOLD_ROTATE_DISTANCE = 15f;
        
        /// <summary>
        /// Base distance scaled by SystemSettings.ScaleFactor. For example, a factor of 2 gives 30.
        /// A factor of exactly 1 returns the constant unchanged.
        /// </summary>
        public static float THRESHOLD_ROTATE_DISTANCE
        {
            get
            {
                if (SystemSettings.ScaleFactor == 1f)
                {
                    return RoleController._THRESHOLD_ROTATE_DISTANCE;
                }
                return RoleController._THRESHOLD_ROTATE_DISTANCE * SystemSettings.ScaleFactor;
            }
        }
        
        private const float MOUSE_SENSITIVITY = 0.1692f;
        /// <summary>
        /// Grace period in seconds. Each OnTriggerStay inside a zone resets mStayZoneTime to this
        /// value, so the role leaves the zone about 0.25 s after the trigger stops reporting.
        /// UpdateForcedToMove reuses it as the time a pull may stay stuck before it ends.
        /// </summary>
        private const float ZONE_STAY_TIME = 0.25f;

        #endregion
        
        /// <summary>
        /// Static, so it is shared by every RoleController. Set by the "BowStart" animation event
        /// and cleared by "BowEnd_2".
        /// </summary>
        public static bool bowUsing;

        /// <summary>
        /// Holds ScreenCtrl bits. Set and cleared by the touch Begin/End handlers, and read where a
        /// held left touch must stop zone entry or force the role out of a zone.
        /// </summary>
        private int mScreenCtrl;
        private Data_Character mCharacterTable;
        /// <summary>
        /// Rebuilt by OnChangeWeapon from the weapon type. While it is null, every touch handler
        /// returns at once and mScreenCtrl is not updated.
        /// </summary>
        private BaseAbility mAbility;
        /// <summary>
        /// Becomes true only in RegisterPlayerCompleted, so Update skips all work while
        /// registration is still in progress.
        /// </summary>
        private bool mIsInitialed;
        /// <summary>
        /// Ground contact from the last CharacterController.Move. A change flips IN_MID_AIR, and
        /// leaving the ground records mStartFallTime.
        /// </summary>
        private bool IsGround;
        /// <summary>
        /// Set from CameraControlManager lock events. It is null when the target is released.
        /// </summary>
        private Transform mLockTarget;
        /// <summary>
        /// Created in the constructor so it exists before any collision callback, and fed BlockBody
        /// collisions from OnControllerColliderHit.
        /// </summary>
        private Role.InvisibleWallCollision mInvisibleWallLogic;

        /// <summary>
        /// Each event starts with an empty delegate, so it can be raised without a null check even
        /// when nobody subscribes.
        /// </summary>
        public static event Action<bool> Event_HorrorStateChanged = delegate { };
        public static event Action Event_MyRoleDataReady = delegate { };
        public static event Action<AgainstZone> Event_RoleEntranceAgainstZone = delegate { };
        public static event Action<string> Event_RolePlayItemAction = delegate { };

        #region 角色能力數值

        /// <summary>
        /// SP recovery rates per second and the dodge cost. InitialActionData loads them from
        /// CharacterStatus. Until then the walk, dodge and crouch speeds keep the defaults 5, 7 and
        /// 1.25.
        /// </summary>
        protected float mIdleRecoverSpeedSP;
        protected float mMoveRecoverSpeedSP;
        protected float mZoneRecoverSpeedSP;
        protected float mDodgeConsumeSP;
        protected float mWalkSpeed = 5f;
        protected float mDodgeSpeed = 7f;
        protected float mCrouchSpeed = 1.25f;

        #endregion

        /// <summary>
        /// 運行中會出現狀態的 flag
        /// </summary>
        private int mAniFlag;

        #region 強制移動相關
        
        /// <summary>
        /// Direction used by the STRIKE branch of CalcMovement. Set by SetRoleStrike and
        /// SetRoleCantMove.
        /// </summary>
        private Vector3 mStrikeDirection;
        private Vector3 mRepulseDirection;
        private Vector3 mPullDestination;
        /// <summary>
        /// Launch speed computed in AddForce. UpdateForcedToMove adds growing gravity to it on each
        /// frame of the knock-back arc.
        /// </summary>
        private float mOriginalRepulseSpeed;
        private float mStartRepulseTime;
        private float mRepulseForceScale = 20f;
        /// <summary>
        /// Gravity acceleration in units per second squared, used for falling and for the
        /// knock-back arc.
        /// </summary>
        private float mGravityForce = 9.81f;
        /// <summary>
        /// Time.time when the role last left the ground. Fall speed grows with the time since this
        /// moment.
        /// </summary>
        private float mStartFallTime;
        /// <summary>
        /// Remaining pull time in seconds. UpdateForcedToMove decrements it every frame, and the
        /// pull ends at zero or below.
        /// </summary>
        private float mPullDuration;
        /// <summary>
        /// Seconds the CharacterController has reported zero velocity during a pull. Reset whenever
        /// it moves.
        /// </summary>
        private float mPullStuckTime;
        /// <summary>
        /// Chooses between the pull and knock-back branches of UpdateForcedToMove. AddForce clears
        /// it and BePulledToDestination sets it.
        /// </summary>
        private bool mPull;
        /// <summary>
        /// Transform a bewitched role walks toward. ForceSeekSomeone sets or clears it.
        /// </summary>
        private Transform mHeader;
        
        #endregion

        #region 掩體and蹲伏狀態相關

        private int mStayZoneType = -1;
        /// <summary>
        /// Countdown in seconds before the current zone is dropped. Refilled by trigger contact.
        /// </summary>
        private float mStayZoneTime;
        /// <summary>
        /// Transform of the zone trigger. It can be set while mStayZoneType is still NONE, which
        /// marks a crouch zone as a candidate for climbing without the role being in it.
        /// </summary>
        private Transform mZonePt;

        #endregion
        
        /// <summary>
        /// 使用的方向
        /// </summary>
        private Vector3 mMovDir = Vector3.up;
        /// <summary>
        /// Current planar speed. Zero marks the role as idle, which UpdateSP uses to pick the idle
        /// recovery rate and DoDodgeOrClimb uses to choose its stationary branch.
        /// </summary>
        private float mMovSpeed;

        /// <summary>
        /// Skill and callback waiting for their "SkillRun"/"BowEnd" animation event. A newer
        /// PlaySkillAnimation call cancels them by invoking the callback with false.
        /// </summary>
        private SkillData mLastSkill;
        private Action<bool, SkillData> mUseSkillCallback;
        private string mLastUseItem = string.Empty;

        private float mStrikeSpeed;
        /// <summary>
        /// Strike countdown in seconds. UpdateStrike calls OnStrikeEnd once it reaches zero.
        /// </summary>
        private float mStrikeTime;
        /// <summary>
        /// Set with cantMoveTime by OnStrikeEnd so that UpdateCantMove clears ASSAULT once the
        /// delay has passed.
        /// </summary>
        private bool cantMoveTrigger;
        private float cantMoveTime;

        /// <summary>
        /// A missing player status counts as frozen, so Update, CanRotate and CanControl all refuse
        /// to act before InitRoleController_co has assigned mPlayerStatus.
        /// </summary>
        private bool IsFreeze
        {
            get
            {
                return mPlayerStatus == null ? true : mPlayerStatus.IsFreeze;
            }
        }

        /// <summary>
        /// Same rule as IsFreeze: a missing status counts as stunned, which makes CanControl and
        /// DoDodgeOrClimb refuse input.
        /// </summary>
        private bool IsStan
        {
            get
            {
                return mPlayerStatus == null ? true : mPlayerStatus.IsStan;
            }
        }

        /// <summary>
        /// True when any bit of _flag is set in mAniFlag, not only when all of them are. For
        /// example, HasFlag(DODGE | CLIMB) is true when only CLIMB is set.
        /// </summary>
        public bool HasFlag(int _flag)
        {
            return ((mAniFlag & _flag) != AnimationFlag.NONE);
        }

        #region Public Method

        public RoleController()
        {
            // Built in the constructor so that OnControllerColliderHit can use it even if a
            // collision arrives before Awake.
            mInvisibleWallLogic = new Role.InvisibleWallCollision();
        }

        #region MonoBehaviour

        private void Awake()
        {
            mScreenCtrl = ScreenCtrl.NONE;
        }

        /// <summary>
        /// The events are static and would keep this destroyed instance subscribed, so they are
        /// released here.
        /// </summary>
        private void OnDestroy()
        {
            ReleaseCommonEvent();
        }

        private void Update()
        {
            // All per-frame work needs finished registration, an existing camera manager and
            // character controller, a living role, and a status that is not frozen. A dead role
            // therefore stops moving and regaining SP.
            if (mIsInitialed && MonoSingletonBase<CameraControlManager>.IsExists && mCharacterCtrl != null && !HasFlag(AnimationFlag.DIED) && !IsFreeze)
            {
                // Movement runs first, so the later zone, strike and SP steps see this frame's
                // ground and flag changes.
                UpdateMovement();
                SetLook(mLockTarget);
                SetAngle(MonoSingletonBase<CameraControlManager>.Instance.CachedTrans.eulerAngles.x);
                UpdateZoneStay();
                UpdateStrike();
                UpdateCantMove();
                
                // Run after movement so that mMovSpeed already reflects any idle or move change
                // made earlier in this frame.
                UpdateSP();

                if (mPlayerStatus != null)
                    UpdateCollider(mCharacterCtrl, mPlayerStatus.CharacterID);
            }
        }

        #endregion
        
        #endregion

        #region NetworkFrame implementation

        /// <summary>
        /// Coroutine that copies identity into the shared PlayerStatus, waits one frame, and does
        /// one-time setup unless it already ran. It then waits for the CharacterStatus singleton
        /// and registers the player. A null status ends it without any setup.
        /// </summary>
        public IEnumerator InitRoleController_co(CharacterStatus.PlayerStatus _PlayerStatus)
        {
            if (_PlayerStatus == null)
                yield break;

            mPlayerStatus = _PlayerStatus;
            mPlayerID = mPlayerStatus.PlayerID;
            mCharacterTable = Data.Character[mPlayerStatus.CharacterID];
            mPlayerStatus.IsMine = IsMine;
            mPlayerStatus.Owner = gameObject;
            mPlayerStatus.CharacterCtrl = GetComponent<CharacterController>();
            mPlayerStatus.Frame = this;
            
            // Wait one frame before the one-time setup.
            yield return null;
            
            // Guards physics, skill and event setup so that a second call does not subscribe the
            // handlers twice.
            if (!mIsInitialed)
            {
                SetNetworkMonitor();
                InitialRoleCtrlPhysical();
                InitialRoleCtrlSkill();
                InitialCommonEvent();
                yield return null;
            }
            
            InitialSync();
            SystemSettings.ChangeMouseSensitivity();

            // Polls once per frame until the CharacterStatus singleton exists, because
            // registration needs it.
            while (MonoSingletonBase<CharacterStatus>.Instance == null)
            {
                yield return null;
            }
            // RegisterPlayerCompleted is passed as the completion callback. That callback is what
            // finally lets Update run.
            yield return StartCoroutine(MonoSingletonBase<CharacterStatus>.Instance.RegisterPlayer_co(mPlayerStatus, RegisterPlayerCompleted));
        }

        /// <summary>
        /// Raises Event_MyRoleDataReady before mIsInitialed becomes true, so listeners run while
        /// Update is still disabled. The base class is notified last.
        /// </summary>
        protected override void RegisterPlayerCompleted()
        {
            Event_MyRoleDataReady();
            mIsInitialed = true;
            
            base.RegisterPlayerCompleted();
        }

        #endregion

        #region 事件

        /// <summary>
        /// Subscribes every input, status, camera, attack, UI, item and timer handler once.
        /// mIsEventInitialed makes repeated calls harmless. The tutorial ability switch is only
        /// hooked when the room is in tutorial mode.
        /// </summary>
        protected override void InitialCommonEvent()
        {
            if (!mIsEventInitialed)
            {
                InputManager.Event_RoleControlBegin += OnRoleControlBegin;
                InputManager.Event_RoleControlHandle += OnRoleControlHandle;
                InputManager.Event_RoleControlEnd += OnRoleControlEnd;
                InputManager.Event_CameraControlBegin += OnCameraControlBegin;
                InputManager.Event_CameraControlHandle += OnCameraControlHandle;
                InputManager.Event_CameraControlEnd += OnCameraControlEnd;
                CharacterStatus.Event_RoleAliveChanged += OnRoleAliveChanged;
                CharacterStatus.Event_RoleTeamChanged += OnRoleTeamChanged;
                CharacterStatus.Event_RoleBuffChanged += OnRoleBuffChanged;
                CharacterStatus.Event_RoleModelChanged += OnRoleModelChanged;
                CameraControlManager.Event_LockTarget += OnLockTarget;
                AttackManager.Event_PlayerReadyAttackPose += OnPlayerFire;
                AttackManager.Event_ScopeOn += OnScopeOn;
                AttackManager.Event_PlayerStopAttackPose += OnPlayerStopFire;
                AttackManager.Event_WeaponReload += OnPlayerReload;
                AttackManager.Event_WeaponChanged += OnChangeWeapon;
                AttackManager.Event_SomebodyShoot += OnPlayerShoot;
                UIManager.Event_ActionButtonDown += DoDodgeOrClimb;
                ItemManager.Event_PlayerUseItem += OnPlayerUseItem;
                StageTimer.Event_StageTimeUp += OnStageTimeUp;

                // ======== Tutorial Event ========
                if (ClientData.Instance.GameRoom.GameMode == GameMode.Tutorial)
                {
                    TutorialEventDispatcher.Event_SwitchAbility += OnChangeAbility;
                }
                // ======== Tutorial Event ========

                mIsEventInitialed = true;
            }
        }

        /// <summary>
        /// Unsubscribes the same set. The tutorial handler is removed without checking the mode,
        /// because removing a handler that was never added is a no-op for C# events.
        /// </summary>
        protected override void ReleaseCommonEvent()
        {
            if (mIsEventInitialed)
            {
                InputManager.Event_RoleControlBegin -= OnRoleControlBegin;
                InputManager.Event_RoleControlHandle -= OnRoleControlHandle;
                InputManager.Event_RoleControlEnd -= OnRoleControlEnd;
                InputManager.Event_CameraControlBegin -= OnCameraControlBegin;
                InputManager.Event_CameraControlHandle -= OnCameraControlHandle;
                InputManager.Event_CameraControlEnd -= OnCameraControlEnd;
                CharacterStatus.Event_RoleAliveChanged -= OnRoleAliveChanged;
                CharacterStatus.Event_RoleTeamChanged -= OnRoleTeamChanged;
                CharacterStatus.Event_RoleBuffChanged -= OnRoleBuffChanged;
                CharacterStatus.Event_RoleModelChanged -= OnRoleModelChanged;
                CameraControlManager.Event_LockTarget -= OnLockTarget;
                AttackManager.Event_PlayerReadyAttackPose -= OnPlayerFire;
                AttackManager.Event_ScopeOn -= OnScopeOn;
                AttackManager.Event_PlayerStopAttackPose -= OnPlayerStopFire;
                AttackManager.Event_WeaponReload -= OnPlayerReload;
                AttackManager.Event_WeaponChanged -= OnChangeWeapon;
                AttackManager.Event_SomebodyShoot -= OnPlayerShoot;
                UIManager.Event_ActionButtonDown -= DoDodgeOrClimb;
                ItemManager.Event_PlayerUseItem -= OnPlayerUseItem;
                StageTimer.Event_StageTimeUp -= OnStageTimeUp;

                // ======== Tutorial Event ========
                TutorialEventDispatcher.Event_SwitchAbility -= OnChangeAbility;
                // ======== Tutorial Event ========

                mIsEventInitialed = false;
            }
        }

        /// <summary>
        /// Replaces the ability to match the new weapon. For a null weapon, or a weapon type other
        /// than Gun or Meele, the ability stays null, so touch input is ignored until another
        /// weapon arrives.
        /// </summary>
        private void OnChangeWeapon(IWeapon _weapon)
        {
            mAbility = null;
            if (_weapon == null)
            {
                return;
            }

            switch (_weapon.WeaponType)
            {
                case global::Ixvirex.WeaponType.Gun:
                    IGun gun = _weapon as IGun;
                    mAbility = AbilityFactory.GetAbility(gun.GunType, this);
                    break;
                case global::Ixvirex.WeaponType.Meele:
                    IMelee meele = _weapon as IMelee;
                    mAbility = AbilityFactory.GetAbility(meele.MeeleType, this);
                    break;
            }

            // Clears transient states tied to the old weapon, which also lets the following
            // LeaveStayZone go through, because ENTERZONE and ASSAULT would otherwise block it.
            mAniFlag &= ~AnimationFlag.CHANGE_WEAPON_RESET;
            LeaveStayZone();
        }

        /// <summary>
        /// Tutorial-only switch. A request for the current type is logged and ignored. Otherwise
        /// the control data of the old ability is transferred into a new one before the swap, so
        /// held input carries over.
        /// </summary>
        private void OnChangeAbility(AbilityFactory.AbilityType _type)
        {
            if (mAbility.CurrentType == _type)
            {
                DebugHelper.LogFormat("相同AbilityType:{0}, 不進行切換", _type);
                return;
            }

            BaseAbility t_newAbility = AbilityFactory.GetAbility(_type, this);
            t_newAbility.TransferData(mAbility.GetControlData());
            mAbility = t_newAbility;
        }

        #endregion

        #region 角色能力

        /// <summary>
        /// Turns the role body toward the camera. In a zone, ASSAULT snaps the yaw to the camera,
        /// and FIRE passes SetHorizontal the flat angle between the camera forward and the role's
        /// right, from 0 to 180. Outside a zone, the yaw follows the camera only when the right
        /// screen controls the role. The model child then turns toward the aim point or eases back.
        /// </summary>
        private void SetLook(Transform _target)
        {
            if (IsStayAnyZone())
            {
                if (HasFlag(AnimationFlag.ASSAULT))
                {
                    transform.eulerAngles = new Vector3(0f, MonoSingletonBase<CameraControlManager>.Instance.CachedTrans.eulerAngles.y, 0f);
                }
                else if (HasFlag(AnimationFlag.FIRE))
                {
                    SetHorizontal(Vector2.Angle(new Vector2(Camera.main.transform.forward.x, Camera.main.transform.forward.z), new Vector2(transform.right.x, transform.right.z)));
                }
            }
            else if (MonoSingletonBase<CameraControlManager>.Instance.RightControl() == RightScreenControl.CamControlRole)
            {
                transform.eulerAngles = new Vector3(0f, MonoSingletonBase<CameraControlManager>.Instance.CachedTrans.eulerAngles.y, 0f);
            }

            if (MonoSingletonBase<AttackManager>.IsExists && mCharacterOper != null)
            {
                // Aim-follow turning applies only when this character's table entry has value 1
                // and the pose is Stand.
                if (Data.Character[mPlayerStatus.CharacterID].模型隨瞄準點旋轉 == 1 && CurRolePose == RolePose.Stand)
                {
                    // Vector from the role to the aim hit point, flattened so the model only turns
                    // around the vertical axis.
                    Vector3 t_dir = MonoSingletonBase<AttackManager>.Instance.AimHitPoint - transform.position;
                    t_dir.y = 0f;
                    float t_angle = Vector3.Angle(MonoSingletonBase<CameraControlManager>.Instance.CachedTrans.forward, t_dir);
                    // Aim points more than 30 degrees from the camera forward are ignored, so the
                    // model does not twist toward wide-off hits.
                    if (t_angle < 30f)
                    {
                        // Eases the model's forward toward the aim direction at a rate of 4 per
                        // second of frame time, rather than snapping.
                        mCharacterOper.transform.forward = Vector3.Lerp(mCharacterOper.transform.forward, t_dir, Time.deltaTime * 4f);
                    }
                }
                else if (mCharacterOper.transform.localEulerAngles != Vector3.zero)
                {
                    // When aim-follow does not apply, the model's local rotation is eased back to
                    // zero, so it lines up with the role body again.
                    mCharacterOper.transform.localEulerAngles = Vector3.Lerp(mCharacterOper.transform.localEulerAngles, Vector3.zero, Time.deltaTime * 4f);
                }
            }
        }

        private void OnLockTarget(ILockableTarget _lockTarget)
        {
            mLockTarget = _lockTarget == null ? null : _lockTarget.TargetGameObj().transform;
        }

        /// <summary>
        /// Returns false when no CharacterStatus exists, so buffs never block anything before it is
        /// ready.
        /// </summary>
        private bool HasBuff(BuffStatus _flag)
        {
            if (MonoSingletonBase<CharacterStatus>.Instance == null)
            {
                return false;
            }
            return MonoSingletonBase<CharacterStatus>.Instance.HasBuff(PlayerID, _flag);
        }

        private bool HasScreenCtrl(int _flag)
        {
            return ((mScreenCtrl & _flag) != ScreenCtrl.NONE);
        }

        /// <summary>
        /// The this == null test uses Unity's overloaded equality, which is true once the component
        /// has been destroyed. Rotation is refused by the PROHIBIT_ROTATE flags, by any zone stay,
        /// and by freezing.
        /// </summary>
        public bool CanRotate()
        {
            if (this == null)
            {
                return false;
            }

            if (HasFlag(AnimationFlag.PROHIBIT_ROTATE))
            {
                return false;
            }

            if (IsStayAnyZone())
            {
                return false;
            }

            if (IsFreeze)
            {
                return false;
            }
            
            return true;
        }

        /// <summary>
        /// Like CanRotate, but it checks the PROHIBIT_CTRL mask and stun instead of zone stay, so a
        /// role sitting in a zone can still be controlled.
        /// </summary>
        public bool CanControl()
        {
            if (this == null)
            {
                return false;
            }

            if (HasFlag(AnimationFlag.PROHIBIT_CTRL))
            {
                return false;
            }

            if (IsFreeze)
            {
                return false;
            }

            if (IsStan)
            {
                return false;
            }

            return true;
        }

        public float GetRotateSensitivity()
        {
            return SystemSettings.MouseSensitivity;
        }

        /// <summary>
        /// Right-multiplying applies _rot in the role's local space, on top of its current
        /// orientation.
        /// </summary>
        public void SetRotation(Quaternion _rot)
        {
            transform.rotation = transform.rotation * _rot;
        }

        public void StartRoleMove()
        {
            SetRoleMove();
        }

        public void StopRoleMove()
        {
            SetRoleIdle();
        }

        #endregion

        #region 更新行動數值

        /// <summary>
        /// Copies per-player rates and speeds from CharacterStatus. OnRoleModelChanged calls it, so
        /// the values follow the current model. Without CharacterStatus the previous values stay.
        /// </summary>
        private void InitialActionData()
        {
            if (MonoSingletonBase<CharacterStatus>.Instance == null)
            {
                return;
            }

            mIdleRecoverSpeedSP = MonoSingletonBase<CharacterStatus>.Instance.GetIdleRecoverSpeedSP(PlayerID);
            mMoveRecoverSpeedSP = MonoSingletonBase<CharacterStatus>.Instance.GetMoveRecoverSpeedSP(PlayerID);
            mZoneRecoverSpeedSP = MonoSingletonBase<CharacterStatus>.Instance.GetZoneRecoverSpeedSP(PlayerID);
            mDodgeConsumeSP = MonoSingletonBase<CharacterStatus>.Instance.GetDodgeConsumeSP(PlayerID);

            mWalkSpeed = MonoSingletonBase<CharacterStatus>.Instance.GetWalkSpeed(PlayerID);
            mDodgeSpeed = MonoSingletonBase<CharacterStatus>.Instance.GetDodgeSpeed(PlayerID);
            mCrouchSpeed = MonoSingletonBase<CharacterStatus>.Instance.GetCrouchSpeed(PlayerID);
        }

        /// <summary>
        /// Adds one frame of SP recovery. Inside a zone the zone rate applies. Otherwise the idle
        /// rate applies when mMovSpeed is 0 and the move rate when it is not. For example, an idle
        /// rate of 10 at dt 0.02 adds 0.2.
        /// </summary>
        private void UpdateSP()
        {
            float t_mineSP = GetMineSP();

            if (IsStayAnyZone())
            {
                t_mineSP += mZoneRecoverSpeedSP * Time.deltaTime;
            }
            else
            {
                t_mineSP += (mMovSpeed == 0f ? mIdleRecoverSpeedSP : mMoveRecoverSpeedSP) * Time.deltaTime;
            }

            SetMineSP(t_mineSP);
        }

        /// <summary>
        /// Reads the player's SP from CharacterStatus and returns 0 when that singleton is missing.
        /// </summary>
        private float GetMineSP()
        {
            if (MonoSingletonBase<CharacterStatus>.Instance == null)
            {
                return 0;
            }
            return MonoSingletonBase<CharacterStatus>.Instance.GetPlayerEnergy(PlayerID, 1, false);
        }

        /// <summary>
        /// Writes the SP back. Nothing is stored when CharacterStatus is missing.
        /// </summary>
        private void SetMineSP(float _mineSP)
        {
            if (MonoSingletonBase<CharacterStatus>.Instance == null)
            {
                return;
            }
            MonoSingletonBase<CharacterStatus>.Instance.SetPlayerSP(PlayerID, _mineSP);
        }

        /// <summary>
        /// Speed multiplier applied to every movement step. Defaults to 1, meaning no change, when
        /// CharacterStatus is missing.
        /// </summary>
        private float GetMagSpeed()
        {
            if (MonoSingletonBase<CharacterStatus>.Instance == null)
            {
                return 1f;
            }
            
            return MonoSingletonBase<CharacterStatus>.Instance.GetSpeedAdjusting(PlayerID);
        }
        

        #endregion

        #region 更新角色模式
        
        /// <summary>
        /// Movement, sprint, jump and all four climb states are blocked by the ProhibitMove buff,
        /// and dodge by ProhibitDodge. Every other state is never blocked, and nothing is blocked
        /// while CharacterStatus is missing.
        /// </summary>
        private bool IsProhibitActionByBuff(Role.ActionState _act)
        {
            bool t_isProhibit = false;
            if (MonoSingletonBase<CharacterStatus>.Instance == null)
            {
                return t_isProhibit;
            }
            switch (_act)
            {
                case Role.ActionState.Idle:
                    break;
                case Role.ActionState.Move:
                case Role.ActionState.Sprint:
                case Role.ActionState.Jump:
                case Role.ActionState.ClimbL:
                case Role.ActionState.ClimbF:
                case Role.ActionState.ClimbB:
                case Role.ActionState.ClimbR:
                    t_isProhibit = MonoSingletonBase<CharacterStatus>.Instance.HasBuff(PlayerID, BuffStatus.ProhibitMove);
                    break;
                case Role.ActionState.Throw:
                    break;
                case Role.ActionState.Dodge:
                    t_isProhibit = MonoSingletonBase<CharacterStatus>.Instance.HasBuff(PlayerID, BuffStatus.ProhibitDodge);
                    break;
                case Role.ActionState.Reload:
                    break;
                case Role.ActionState.Repulse:
                    break;
                default:
                    break;
            }
            return t_isProhibit;
        }
        
        /// <summary>
        /// Zeroing mMovSpeed here is what UpdateSP and DoDodgeOrClimb read as idle.
        /// </summary>
        private void SetRoleIdle()
        {
            mMovSpeed = 0f;
            SetActionState(Role.ActionState.Idle);
        }
        
        /// <summary>
        /// A ProhibitMove buff turns a move request into idle. Otherwise the speed comes from
        /// GetActSpeed, so crouching and firing lower it.
        /// </summary>
        private void SetRoleMove()
        {
            if (IsProhibitActionByBuff(Role.ActionState.Move))
            {
                SetRoleIdle();
                return;
            }

            mMovSpeed = GetActSpeed(Role.ActionState.Move);
            SetActionState(Role.ActionState.Move);
        }

        /// <summary>
        /// Dodges along mMovDir. With _willConsumeSP, the cost is 0 under UnlimitSP and
        /// mDodgeConsumeSP otherwise. If SP is below the cost, the role goes idle and keeps its SP.
        /// For example, SP 20 with cost 25 leaves SP at 20, while SP 30 becomes 5 and the dodge
        /// starts.
        /// </summary>
        private void SetRoleDodge(bool _willConsumeSP = true)
        {
            if (IsProhibitActionByBuff(Role.ActionState.Dodge))
            {
                SetRoleIdle();
                return;
            }
            
            // 處理SP

            if (_willConsumeSP)
            {
                float t_cost = MonoSingletonBase<CharacterStatus>.Instance.HasBuff(PlayerID, BuffStatus.UnlimitSP) ? 0f : mDodgeConsumeSP;
                float t_mineSP = GetMineSP();
                if (t_mineSP < t_cost)
                {
                    SetRoleIdle();
                    return;
                }

                SetMineSP(t_mineSP - t_cost);
            }

            mMovSpeed = GetActSpeed(Role.ActionState.Dodge);
            // DODGE stays set until the "Dodge" animation event clears it and returns the role to
            // idle.
            mAniFlag |= AnimationFlag.DODGE;

            SetDirection(new Vector2(mMovDir.x, mMovDir.z));
            SetActionState(Role.ActionState.Dodge);
        }

        /// <summary>
        /// Only acts in a crouch zone that has a zone point. A role already in CrouchL or CrouchR
        /// keeps that pose. Otherwise it takes CrouchL when the zone point lies to its right and
        /// CrouchR when it does not.
        /// </summary>
        private void SetRoleCrouch()
        {
            if (!IsStayZone(StayZoneType.CROUCH) || mZonePt == null)
            {
                return;
            }
            switch (CurRolePose)
            {
                case RolePose.CrouchL:
                case RolePose.CrouchR:
                    break;
                default:
                    if (IsRightSide(transform, mZonePt.position))
                    {
                        SetRolePose(RolePose.CrouchL);
                    }
                    else
                    {
                        SetRolePose(RolePose.CrouchR);
                    }
                    break;
            }
        }

        /// <summary>
        /// Climbing stops planar speed and sets CLIMB. In CalcMovement, CLIMB moves the role along
        /// mMovDir at GetAssaultSpeed and skips gravity. The "Climb" animation event ends it. The
        /// ClimbB, ClimbL and ClimbR variants below follow the same pattern.
        /// </summary>
        private void SetRoleClimbF()
        {
            if (IsProhibitActionByBuff(Role.ActionState.ClimbF))
            {
                SetRoleIdle();
                return;
            }
            mMovSpeed = 0f;
            mAniFlag |= AnimationFlag.CLIMB;
            SetActionState(Role.ActionState.ClimbF);
        }

        private void SetRoleClimbB()
        {
            if (IsProhibitActionByBuff(Role.ActionState.ClimbB))
            {
                SetRoleIdle();
                return;
            }
            mMovSpeed = 0f;
            mAniFlag |= AnimationFlag.CLIMB;
            SetActionState(Role.ActionState.ClimbB);
        }

        private void SetRoleClimbL()
        {
            if (IsProhibitActionByBuff(Role.ActionState.ClimbL))
            {
                SetRoleIdle();
                return;
            }
            mMovSpeed = 0f;
            mAniFlag |= AnimationFlag.CLIMB;
            SetActionState(Role.ActionState.ClimbL);
        }

        private void SetRoleClimbR()
        {
            if (IsProhibitActionByBuff(Role.ActionState.ClimbR))
            {
                SetRoleIdle();
                return;
            }
            mMovSpeed = 0f;
            mAniFlag |= AnimationFlag.CLIMB;
            SetActionState(Role.ActionState.ClimbR);
        }

        /// <summary>
        /// A throw from inside a zone also sets ASSAULT, which blocks control and stops
        /// LeaveStayZone, so the role keeps its cover for the whole throw.
        /// </summary>
        private void SetRoleThrow()
        {
            if (IsStayAnyZone())
            {
                mAniFlag |= (AnimationFlag.SKILL | AnimationFlag.ASSAULT);
            }
            else
            {
                mAniFlag |= AnimationFlag.SKILL;
            }

            SetActionState(Role.ActionState.Throw);
        }

        private void SetRoleAttack()
        {
            SetActionState(Role.ActionState.Fire);
        }

        private void SetRoleCeaseAttack()
        {
            SetActionState(Role.ActionState.CeaseFire);
        }

        /// <summary>
        /// With _prohibitControl, ASSAULT is added to SKILL, which locks both control and movement.
        /// SkillOut, ZoneSkillOut, BowEnd_2 or OnStrikeEnd clear both bits.
        /// </summary>
        private void SetRoleSkill(bool _prohibitControl = true)
        {
            if (_prohibitControl)
            {
                mAniFlag |= (AnimationFlag.SKILL | AnimationFlag.ASSAULT);
            }
            else
            {
                mAniFlag |= AnimationFlag.SKILL;
            }
            SetActionState(Role.ActionState.Skill);
        }

        /// <summary>
        /// Starting sets FORCED_TO_MOVE and passes SetVertical the sign of the push against the
        /// facing: 1 when pushed forward, -1 when pushed backward, 0 when pushed exactly sideways.
        /// Stopping clears the flag and sends RepulseOver. A RepulseType other than the two listed
        /// sets no action state.
        /// </summary>
        private void SetRoleRepulse(bool _active, Vector3 _direction, RepulseType _repulseType)
        {
            //  trigger over or trigger start
            if (_active)
            {
                mMovSpeed = 0f;
                mAniFlag |= AnimationFlag.FORCED_TO_MOVE;
                float dot = Vector3.Dot(transform.forward, _direction);
                if (dot > 0f)
                {
                    SetVertical(1f);
                }
                else if (dot < 0f)
                {
                    SetVertical(-1f);
                }
                else
                {
                    SetVertical(0f);
                }

                switch (_repulseType)
                {
                    case RepulseType.NormalRepulse:
                        SetActionState(Role.ActionState.Repulse);
                        break;
                    case RepulseType.CanFireRepulse:
                        SetActionState(Role.ActionState.CanFireRepulse);
                        break;
                }
            }
            else
            {
                mAniFlag &= ~AnimationFlag.FORCED_TO_MOVE;
                SetActionState(Role.ActionState.RepulseOver);
            }
        }

        /// <summary>
        /// Move speed priority: crouch zone first, then the current weapon's FireMoveSpeed while
        /// firing, then walk speed. Dodge uses the dodge speed. Every other state gives 0.
        /// </summary>
        private float GetActSpeed(Role.ActionState _act)
        {
            switch (_act)
            {
                case Role.ActionState.Move:
                {
                    if (IsStayZone(StayZoneType.CROUCH))
                    {
                        return mCrouchSpeed;
                    }
                    if (HasFlag(AnimationFlag.FIRE))
                    {
                        return MonoSingletonBase<AttackManager>.Instance.Weapon.WData.FireMoveSpeed;
                    }
                    return mWalkSpeed;
                }
                case Role.ActionState.Dodge:
                    return mDodgeSpeed;
            }
            return 0f;
        }

        /// <summary>
        /// Receives animation event names as strings. Each known name sets or clears mAniFlag bits
        /// and may change state. Unknown names do nothing beyond the log line.
        /// </summary>
        private void OnAnimationTiming(string _act)
        {
            DebugHelper.Log("OnAnimationTiming " + _act);
            switch (_act)
            {
                case "Dodge":
                    mAniFlag &= ~AnimationFlag.DODGE;
                    SetRoleIdle();
                    break;
                case "Died":
                    SetRolePose(RolePose.Stand);
                    LeaveStayZone();
                    break;
                case "AssaultIn":
                    // Entering an assault freezes planar speed and sets ASSAULT, which also keeps
                    // the current zone from being dropped.
                    mAniFlag |= AnimationFlag.ASSAULT;
                    mMovSpeed = 0f;
                    break;
                case "AssaultOut":
                    mAniFlag &= ~AnimationFlag.ASSAULT;
                    FixedRoleDirectionOnStayZone();
                    break;
                case "Climb":
                    SetRoleIdle();
                    // Flags are cleared before LeaveStayZone, because that call returns early
                    // while ASSAULT is set.
                    mAniFlag &= ~(AnimationFlag.CLIMB | AnimationFlag.ASSAULT);
                    LeaveStayZone();
                    mZonePt = null;
                    break;
                case "SkillRun":
                    // The same release point serves items and skills. Thrown items run the item
                    // action, and all other attack types complete the pending skill callback.
                    if (CurrentAttackType == AttackType.UseItem)
                    {
                        OnPlayerRunItem();
                    }
                    else
                    {
                        OnPlayerRunSkill();
                    }
                    break;
                case "SkillOut":
                    // A dodge that started during the skill keeps its state instead of being
                    // overridden by idle.
                    if (!HasFlag(AnimationFlag.DODGE))
                    {
                        SetRoleIdle();
                    }
                    mAniFlag &= ~(AnimationFlag.SKILL | AnimationFlag.ASSAULT);
                    break;
                case "ZoneSkillOut":
                    SetRoleIdle();
                    mAniFlag &= ~(AnimationFlag.SKILL | AnimationFlag.ASSAULT);
                    FixedRoleDirectionOnStayZone();
                    break;
                case "EnterZone":
                    mAniFlag &= ~AnimationFlag.ENTERZONE;
                    FixedRoleDirectionOnStayZone();
                    break;
                case "ChargeIn":
                    mAniFlag |= AnimationFlag.CHARGE;
                    // Charge raises Event_HorrorStateChanged with false on entry and with true on
                    // exit.
                    Event_HorrorStateChanged(false);
                    break;
                case "ChargeOut":
                    mAniFlag &= ~AnimationFlag.CHARGE;
                    Event_HorrorStateChanged(true);
                    break;
                case "ChargeInZone":
                    mAniFlag |= AnimationFlag.CHARGE;
                    // ASSAULT is cleared first so that LeaveStayZone is not blocked by it.
                    mAniFlag &= ~AnimationFlag.ASSAULT;
                    LeaveStayZone();
                    break;
                case "StayStrategyIn":
                    mAniFlag |= AnimationFlag.STAY_STRATEGY;
                    break;
                case "StayStrategyOut":
                    mAniFlag &= ~AnimationFlag.STAY_STRATEGY;
                    break;
                case "BowStart":
                    bowUsing = true;
                    break;
                case "BowEnd":
                    // Release point for bow attacks, handled exactly like "SkillRun".
                    if (CurrentAttackType == AttackType.UseItem)
                    {
                        OnPlayerRunItem();
                    }
                    else
                    {
                        OnPlayerRunSkill();
                    }
                    break;
                case "BowEnd_2":
                    // Final bow event. It clears bowUsing and ends the skill state the same way
                    // "SkillOut" does.
                    bowUsing = false;
                    if (!HasFlag(AnimationFlag.DODGE))
                    {
                        SetRoleIdle();
                    }
                    mAniFlag &= ~(AnimationFlag.SKILL | AnimationFlag.ASSAULT);
                    break;
            }
        }
        

        #endregion

        #region 與actor/weapon讀取資料同步

        /// <summary>
        /// Rebinds the animation callbacks after the character model changes, and ignores other
        /// players' changes. Only the owning role (IsMine) connects OnAnimationTiming, fire-pose
        /// and shooting-hand callbacks. Other copies set them to null, so their animations cannot
        /// drive this logic. The move and SP data are reloaded at the end.
        /// </summary>
        private void OnRoleModelChanged(int _playerID)
        {
            if (_playerID != PlayerID || mCharacterOper == null)
            {
                return;
            }
            
            SetModel(mCharacterOper);
            SetAnimationLength(mCharacterOper.ActData.AttackTime, mCharacterOper.ActData.ReloadTime);

            SetWeaponEffect(mWeaponOper, mCharacterOper);

            if (mCharacterOper != null && IsMine)
            {
                mCharacterOper.AnimationEventFunc = new CharacterOperator.AnimationEventTiming(OnAnimationTiming);
            }
            
            if (FireWeapon != null)
            {
                for (int i = 0; i < FireWeapon.Length; i++)
                {
                    if (FireWeapon[i] != null)
                    {
                        if (IsMine && MonoSingletonBase<AttackManager>.Instance != null)
                        {
                            FireWeapon[i].AnimationStateChangeFunc = new FireState.AnimationStateChange(MonoSingletonBase<AttackManager>.Instance.FirePoseReady);
                        }
                        else
                        {
                            FireWeapon[i].AnimationStateChangeFunc = null;
                        }
                    }
                }
            }

            if (ActionMonitor != null)
            {
                for (int i = 0; i < ActionMonitor.Length; i++)
                {
                    if (ActionMonitor[i] != null)
                    {
                        if (IsMine)
                        {
                            ActionMonitor[i].AnimationEventFunc = new MonitorState.AnimationEventTiming(OnAnimationTiming);
                        }
                        else
                        {
                            ActionMonitor[i].AnimationEventFunc = null;
                        }
                    }
                }
            }

            if (ShootStyle != null)
            {
                for (int i = 0; i < ShootStyle.Length; i++)
                {
                    if (ShootStyle[i] != null)
                    {
                        if (IsMine)
                        {
                            ShootStyle[i].ShootStateChangeFunc = new ShootState.ShootStateChange(mWeaponOper.SetUsingHand);
                        }
                        else
                        {
                            ShootStyle[i].ShootStateChangeFunc = null;
                        }
                    }
                }
            }

            InitialActionData();
        }

        #endregion

        #region 角色狀態

        /// <summary>
        /// Overwrites the whole mask. Revival clears every flag, and death leaves only DIED. Either
        /// way the role goes idle and its pitch and roll are reset so it stands upright.
        /// </summary>
        private void OnRoleAliveChanged(int _playerID, CharacterStatus.PlayerStatus.AliveState _aliveState)
        {
            if (_playerID == PlayerID)
            {
                switch (_aliveState)
                {
                    case CharacterStatus.PlayerStatus.AliveState.ALIVE:
                        mAniFlag = AnimationFlag.NONE;
                        break;
                    case CharacterStatus.PlayerStatus.AliveState.DIED:
                        mAniFlag = AnimationFlag.DIED;
                        break;
                }
                mMovSpeed = 0f;
                SetActionState(Role.ActionState.Idle);
                transform.eulerAngles = new Vector3(0f, transform.eulerAngles.y, 0f);
            }
        }

        /// <summary>
        /// Chooses the player or enemy layer depending on whether the role is a teammate.
        /// </summary>
        private void OnRoleTeamChanged(int _playerID, int _team, bool _isTeammate)
        {
            if (_playerID == PlayerID)
            {
                int t_layer = _isTeammate ? LayerManager.PlayerLayerValue : LayerManager.EnemyLayerValue;

                SetLayer(t_layer);
            }
        }

        /// <summary>
        /// Only newly applied buffs matter. ProhibitMove stops movement and ProhibitShoot stops
        /// firing. Removed buffs are ignored.
        /// </summary>
        private void OnRoleBuffChanged(int _playerID, BuffStatus _buffType, bool _isApply)
        {
            if (!_isApply || _playerID != PlayerID)
            {
                return;
            }
            switch (_buffType)
            {
                case BuffStatus.ProhibitMove:
                    SetRoleIdle();
                    break;
                case BuffStatus.ProhibitShoot:
                    SetRoleCeaseAttack();
                    break;
            }
        }

        private void OnStageTimeUp()
        {
            SetRoleCeaseAttack();
            SetRoleIdle();
        }

        #endregion

        #region 物理系統

        /// <summary>
        /// Forced movement takes priority over zone entry, and zone entry over normal movement.
        /// Only the normal branch adds gravity and tracks ground contact.
        /// </summary>
        private void UpdateMovement()
        {
            if (HasFlag(AnimationFlag.FORCED_TO_MOVE))
            {
                UpdateForcedToMove();
            }
            else if (HasFlag(AnimationFlag.ENTERZONE))
            {
                UpdateEnterZone();
            }
            else
            {
                Vector3 t_movement = CalcMovement();

                if (!HasFlag(AnimationFlag.CLIMB))
                {
                    if (IsGround)
                    {
                        // On the ground, a tiny push of g times dt squared keeps the controller
                        // touching the floor. At dt 0.02 that is about 0.0039 units.
                        t_movement += Vector3.down * mGravityForce * Time.deltaTime * Time.deltaTime;
                    }
                    else
                    {
                        // In the air, the fall speed is g times the time since leaving the ground.
                        // For example, 0.5 s in gives 4.905 units per second, or about 0.098 units
                        // at dt 0.02.
                        t_movement += Vector3.down * (mGravityForce * (Time.time - mStartFallTime)) * Time.deltaTime;
                    }
                }

                CollisionFlags t_flag = mCharacterCtrl.Move(t_movement);

                // Landing clears IN_MID_AIR. Leaving the ground sets it and starts the fall timer,
                // but only on the transition, so the timer is not reset on every airborne frame.
                if ((t_flag & CollisionFlags.CollidedBelow) == CollisionFlags.CollidedBelow)
                {
                    if (!IsGround)
                    {
                        mAniFlag &= ~AnimationFlag.IN_MID_AIR;
                        IsGround = true;
                    }
                }
                else
                {
                    if (IsGround)
                    {
                        IsGround = false;
                        mAniFlag |= AnimationFlag.IN_MID_AIR;
                        mStartFallTime = Time.time;
                    }
                }

                // While STAY_STRATEGY is active, a held left touch pulls the role out of its zone.
                // ASSAULT is cleared first so that LeaveStayZone is not blocked.
                if (HasFlag(AnimationFlag.STAY_STRATEGY) && HasScreenCtrl(ScreenCtrl.SCREEN_L))
                {
                    mAniFlag &= ~AnimationFlag.ASSAULT;
                    LeaveStayZone();
                }
            }
        }

        /// <summary>
        /// Returns this frame's planar displacement. Free movement follows mMovDir. Locked movement
        /// instead uses the strike direction, the direction to the bewitching target, the climb
        /// direction, or sideways motion along the zone.
        /// </summary>
        private Vector3 CalcMovement()
        {
            if (!HasFlag(AnimationFlag.LOCK_MOVEMENT))
            {
                Ray t_ray = new Ray(transform.position, Vector3.down);
                RaycastHit t_hitInfo;
                // A short 0.2-unit ground ray. When the move direction is between 45 and 90
                // degrees from the ground normal, its normal part is removed so it runs along the
                // slope. For a 30 degree downhill with normal (0.5, 0.866, 0) and direction (1, 0,
                // 0), the angle is 60 and the result is (0.75, -0.433, 0). This shorter vector is
                // stored back into mMovDir.
                if (Physics.Raycast(t_ray, out t_hitInfo, 0.2f, LayerManager.DefaultLayer))
                {
                    float t_angle = Vector3.Angle(mMovDir, t_hitInfo.normal);
                    if (t_angle < 90f && t_angle > 45f)
                    {
                        Vector3 t_projectDir = Vector3.Project(mMovDir, t_hitInfo.normal);
                        mMovDir = mMovDir - t_projectDir;
                    }
                }
                return mMovDir * mMovSpeed * Time.deltaTime * GetMagSpeed();
            }
            // A strike gets the same slope correction with a 0.5-unit ray, but on a copy, so
            // mStrikeDirection itself is never changed.
            if (HasFlag(AnimationFlag.STRIKE))
            {
                Vector3 t_dir = mStrikeDirection;

                Ray t_ray = new Ray(transform.position, Vector3.down);
                RaycastHit t_hitInfo;
                if (Physics.Raycast(t_ray, out t_hitInfo, 0.5f, LayerManager.DefaultLayer))
                {
                    float t_angle = Vector3.Angle(mStrikeDirection, t_hitInfo.normal);
                    if (t_angle < 90f && t_angle > 45f)
                    {
                        Vector3 t_projectDir = Vector3.Project(mStrikeDirection, t_hitInfo.normal);
                        t_dir = mStrikeDirection - t_projectDir;
                    }
                }
                return t_dir * mStrikeSpeed * Time.deltaTime * GetMagSpeed();
            }
            // A bewitched role walks toward mHeader and turns to face it while it is more than 1
            // unit away, then goes idle. The code reads mHeader here without a null check.
            if (HasFlag(AnimationFlag.BEWITCH))
            {
                Vector3 t_velocity = mHeader.transform.position - transform.position;
                if (t_velocity.magnitude > 1f)
                {
                    SetRoleMove();
                    SetDirection(new Vector2(transform.forward.x, transform.forward.z));
                    transform.forward = Vector3.Lerp(transform.forward, t_velocity.normalized, Time.deltaTime * 5f);
                    return t_velocity.normalized * mMovSpeed * Time.deltaTime * GetMagSpeed();
                }
                SetRoleIdle();
                return Vector3.zero;
            }
            // A climbing role moves along mMovDir. A role in a zone slides along the zone's right
            // axis, signed by GetAssaultDir. Both move at GetAssaultSpeed.
            Vector3 t_movement = Vector3.zero;
            if (HasFlag(AnimationFlag.CLIMB))
            {
                t_movement = mMovDir;
            }
            else if (mZonePt != null)
            {
                t_movement = mZonePt.right * GetAssaultDir();
            }
            return t_movement * GetAssaultSpeed() * Time.deltaTime * GetMagSpeed();
        }

        /// <summary>
        /// Decides whether a crouch-zone climb has room. If a skill item lies within 1 unit ahead
        /// at half crouch height, rays are cast from the wall hit point back toward the role, from
        /// the centre and from one capsule radius to each side. The centre ray also checks for the
        /// role's own collider. Without a skill item, the three rays run only when the wall is
        /// within 1 plus three radii horizontally. With no wall ahead, the result is true.
        /// </summary>
        private bool HasEnoughSpaceToJumpOver()
        {
            Vector3 myPosCenter = this.transform.position + new Vector3(0f, mCharacterTable.蹲下時膠囊高度 * 0.5f, 0f);
            Vector3 myforward = this.transform.forward;
            // Clearance length of three capsule radii. For example, a radius of 0.5 gives 1.5
            // units.
            float needToJumpOverTheWallDistance = mCharacterTable.膠囊半徑 * 3f;
            RaycastHit hitInfo;
            if (Physics.Raycast(myPosCenter, myforward, out hitInfo, 1f, LayerManager.SkillItemLayer))
            {
                float skillItemDistance = hitInfo.distance;
                if (Physics.Raycast(myPosCenter, myforward, out hitInfo, 5f, LayerManager.DefaultLayer | LayerManager.BlockBodyLayer))
                {
                    Vector3 hitCenterPos = hitInfo.point;
                    Vector3 direction = myPosCenter - hitInfo.point;

                    // The centre ray is lengthened by the distance to the skill item, so the
                    // clearance is measured past it.
                    if (HasEnoughSpaceToJumpOver(hitCenterPos, direction, needToJumpOverTheWallDistance + skillItemDistance, true) == false)
                    {
                        return false;
                    }

                    Vector3 rightOffset = this.transform.right * mCharacterTable.膠囊半徑;
                    if (HasEnoughSpaceToJumpOver(hitCenterPos - rightOffset, direction, needToJumpOverTheWallDistance) == false)
                    {
                        return false;
                    }

                    if (HasEnoughSpaceToJumpOver(hitCenterPos + rightOffset, direction, needToJumpOverTheWallDistance) == false)
                    {
                        return false;
                    }
                }
            }
            else if (Physics.Raycast(myPosCenter, myforward, out hitInfo, 5f, LayerManager.DefaultLayer | LayerManager.BlockBodyLayer))
            {
                myPosCenter = this.transform.position + new Vector3(0f, mCharacterTable.蹲下時膠囊高度, 0f);
                
                Vector3 hitCenterPos = hitInfo.point;
                hitCenterPos = new Vector3(hitCenterPos.x, mCharacterTable.蹲下時膠囊高度 * 0.5f, hitCenterPos.z);
                Vector3 direction = myPosCenter - hitInfo.point;

                if (Vector3.Distance(hitCenterPos, new Vector3(myPosCenter.x, hitCenterPos.y, myPosCenter.z)) < 1f + needToJumpOverTheWallDistance)
                {
                    if (HasEnoughSpaceToJumpOver(hitCenterPos, direction, needToJumpOverTheWallDistance) == false)
                    {
                        return false;
                    }

                    Vector3 rightOffset = this.transform.right * mCharacterTable.膠囊半徑;
                    if (HasEnoughSpaceToJumpOver(hitCenterPos - rightOffset, direction, needToJumpOverTheWallDistance) == false)
                    {
                        return false;
                    }

                    if (HasEnoughSpaceToJumpOver(hitCenterPos + rightOffset, direction, needToJumpOverTheWallDistance) == false)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// False when the ray hits default, skill-item or block-body geometry within _distance.
        /// With _detectMyself, it is also false when the ray reaches this role's own collider on
        /// the player layer.
        /// </summary>
        private bool HasEnoughSpaceToJumpOver(Vector3 _startPos, Vector3 _dir, float _distance, bool _detectMyself = false)
        {
            RaycastHit hitInfo;
            if (Physics.Raycast(_startPos, _dir, out hitInfo, _distance, LayerManager.DefaultLayer | LayerManager.SkillItemLayer | LayerManager.BlockBodyLayer))
            {
                return false;
            }

            if (_detectMyself)
            {
                if (Physics.Raycast(_startPos, _dir, out hitInfo, _distance, LayerManager.PlayerLayer))
                {
                    if (hitInfo.collider.transform == this.transform)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// If the zone was lost, entry ends and the role faces the zone and goes idle. Otherwise
        /// the role moves toward the zone point by one frame of move speed, clamped to the
        /// remaining distance. For example, speed 5 at dt 0.02 gives 0.1, cut to 0.05 when only
        /// 0.05 remains. It rotates toward the zone, and ENTERZONE is cleared at the end of this
        /// step.
        /// </summary>
        private void UpdateEnterZone()
        {
            if (mZonePt == null || !IsStayZone(StayZoneType.AGAINST))
            {
                mAniFlag &= ~AnimationFlag.ENTERZONE;
                FixedRoleDirectionOnStayZone();
                SetRoleIdle();
                return;
            }
            Vector3 t_dir = (mZonePt.position - transform.position).normalized;
            float t_dis = Vector3.Distance(transform.position, mZonePt.position);
            float t_distance = GetActSpeed(Role.ActionState.Move) * Time.deltaTime * GetMagSpeed();
            t_distance = Mathf.Clamp(t_distance, 0f, t_dis);
            mCharacterCtrl.Move(t_distance * t_dir);
            transform.rotation = Quaternion.Lerp(transform.rotation, mZonePt.rotation, Time.deltaTime * 5f);
            t_dis -= t_distance;
            mAniFlag &= ~AnimationFlag.ENTERZONE;
        }

        /// <summary>
        /// A pull covers dt divided by the remaining duration of the remaining offset on each
        /// frame. For example, 2 units left with 0.5 s left at dt 0.02 moves 0.08. It ends when the
        /// time runs out or the controller has not moved for ZONE_STAY_TIME. A knock-back follows a
        /// launch-plus-gravity arc and ends on the first contact below.
        /// </summary>
        private void UpdateForcedToMove()
        {
            if (mPull)
            {
                Vector3 t_targetDir = mPullDestination - transform.position;
                Vector3 t_displacement = t_targetDir * Time.deltaTime / mPullDuration;

                mCharacterCtrl.Move(t_displacement);
                
                if (mCharacterCtrl.velocity == Vector3.zero)
                {
                    mPullStuckTime += Time.deltaTime;
                }
                else
                {
                    mPullStuckTime = 0f;
                }

                mPullDuration -= Time.deltaTime;
                if (mPullDuration <= 0f || mPullStuckTime >= RoleController.ZONE_STAY_TIME)
                {
                    SetRoleRepulse(false, Vector3.zero, RepulseType.NormalRepulse);
                }
            }
            else
            {
                // Velocity is the launch speed along mRepulseDirection plus gravity that grows
                // with the time since mStartRepulseTime, scaled by dt into a displacement.
                Vector3 t_movement = (mOriginalRepulseSpeed * mRepulseDirection + Vector3.down * (mGravityForce * (Time.time - mStartRepulseTime))) * Time.deltaTime;
                CollisionFlags collisionFlags = mCharacterCtrl.Move(t_movement);
                bool t_bool = !((collisionFlags & CollisionFlags.CollidedBelow) == CollisionFlags.None);
                if (t_bool)
                {
                    SetRoleRepulse(false, Vector3.zero, RepulseType.NormalRepulse);
                }
            }
        }
        
        /// <summary>
        /// Starts a knock-back. Mass is taken as 20 times the squared standing capsule height, and
        /// the speed is magnitude divided by mass times mRepulseForceScale. For example, height 2
        /// gives mass 80, and a magnitude of 400 gives 400 / 80 * 20 = 100. _direction is used as
        /// given, so its length scales the speed too.
        /// </summary>
        public void AddForce(Vector3 _direction, float _magnitude, RepulseType _repulseType)
        {
            this.mPull = false;
            float t_charScale = this.mCharacterTable.站立時膠囊高度;
            float t_characterMass = 20 * t_charScale * t_charScale;
            this.mOriginalRepulseSpeed = _magnitude / t_characterMass * mRepulseForceScale;
            this.mRepulseDirection = _direction;
            this.mStartRepulseTime = Time.time;
            
            this.LeaveStayZone();
            this.SetRoleRepulse(true, _direction, _repulseType);
        }

        /// <summary>
        /// A non-null transform sets BEWITCH so that CalcMovement follows it. Null clears the flag
        /// and stops the role. Both cases first drop any zone.
        /// </summary>
        public void ForceSeekSomeone(Transform _header)
        {
            this.LeaveStayZone();
            this.mHeader = _header;
            if (_header == null)
            {
                this.mAniFlag &= ~AnimationFlag.BEWITCH;
                this.SetRoleIdle();
            }
            else
            {
                this.mAniFlag |= AnimationFlag.BEWITCH;
            }
        }

        /// <summary>
        /// Starts a pull toward _destination over _pullDuration seconds. The repulse direction is
        /// the offset to the destination, which sets the facing sign in SetRoleRepulse.
        /// </summary>
        public void BePulledToDestination(Vector3 _destination, float _pullDuration)
        {
            this.mPullDestination = _destination;
            this.mPullDuration = _pullDuration;
            this.mPullStuckTime = 0f;
            
            this.LeaveStayZone();
            this.mPull = true;
            this.SetRoleRepulse(true, _destination - transform.position, RepulseType.NormalRepulse);
        }
        #endregion

        #region 壓制區和蹲伏區相關

        /// <summary>
        /// Looks up the AgainstZone component on each access. Returns null when no zone point is
        /// set.
        /// </summary>
        private AgainstZone AgainstPt
        {
            get
            {
                return mZonePt == null ? (AgainstZone)null : mZonePt.GetComponent<AgainstZone>();
            }
        }

        private void InitialRoleCtrlPhysical()
        {
            mStayZoneType = StayZoneType.NONE;
            mStayZoneTime = 0f;
        }

        /// <summary>
        /// The countdown runs first and may drop the zone. The crouch, against and stand pose
        /// checks then work on the updated state.
        /// </summary>
        private void UpdateZoneStay()
        {
            UpdateZoneStayTime();
            CheckPlayerCrouchState();
            CheckPlayerAgainstState();
            CheckPlayerStandState();
        }

        /// <summary>
        /// The timer counts down only while neither ENTERZONE nor ASSAULT is set. Once it reaches
        /// zero, LeaveStayZone is called on every frame until trigger contact refills the timer.
        /// </summary>
        private void UpdateZoneStayTime()
        {
            if (0f < mStayZoneTime)
            {
                if (!HasFlag(AnimationFlag.STAY_IN_ZONE))
                {
                    mStayZoneTime -= Time.deltaTime;
                }
            }
            else
            {
                LeaveStayZone();
            }
        }
        
        /// <summary>
        /// In a crouch zone, firing keeps the crouch only while the camera still passes
        /// JudgeAngleWithInCrouchZone, and otherwise leaves the zone. When not firing, the crouch
        /// pose is simply refreshed.
        /// </summary>
        private void CheckPlayerCrouchState()
        {
            if (!IsStayZone(StayZoneType.CROUCH))
            {
                return;
            }
            if (MonoSingletonBase<CharacterStatus>.Instance != null)
            {
                if (HasFlag(AnimationFlag.FIRE))
                {
                    if (!JudgeAngleWithInCrouchZone(mZonePt))
                    {
                        LeaveStayZone();
                    }
                    else
                    {
                        SetRoleCrouch();
                    }
                }
                else
                {
                    SetRoleCrouch();
                }
            }
        }
        
        /// <summary>
        /// Matches the AgainstL or AgainstR pose to the zone's ShootSide, and only calls
        /// SetRolePose when the pose actually differs.
        /// </summary>
        private void CheckPlayerAgainstState()
        {
            if (!IsStayZone(StayZoneType.AGAINST))
            {
                return;
            }
            if (AgainstPt.ShootSide == AgainstZone.eShootSide.Left && CurRolePose != RolePose.AgainstL)
            {
                SetRolePose(RolePose.AgainstL);
            }
            else if (AgainstPt.ShootSide == AgainstZone.eShootSide.Right && CurRolePose != RolePose.AgainstR)
            {
                SetRolePose(RolePose.AgainstR);
            }
        }

        private void CheckPlayerStandState()
        {
            if (IsStayAnyZone())
            {
                return;
            }
            SetRolePose(RolePose.Stand);
        }

        private bool IsStayAnyZone()
        {
            return (mStayZoneType != StayZoneType.NONE);
        }

        private bool IsStayZone(int _zoneType)
        {
            return (mStayZoneType == _zoneType);
        }

        /// <summary>
        /// Refused while PROHIBIT_ENTRACE_ZONE bits are set. A change of zone type raises the
        /// against-zone event for AGAINST, stores the type, sets ENTERZONE so UpdateMovement steers
        /// into place, and stops the role. Every accepted call refills the stay timer, including a
        /// repeat of the same type.
        /// </summary>
        private void EntranceStayZone(int _zonType)
        {
            if (HasFlag(AnimationFlag.PROHIBIT_ENTRACE_ZONE))
            {
                return;
            }
            
            if (mStayZoneType != _zonType)
            {
                switch (_zonType)
                {
                    case StayZoneType.CROUCH:
                        break;
                    case StayZoneType.AGAINST:
                        Event_RoleEntranceAgainstZone(AgainstPt);
                        break;
                }
                mStayZoneType = _zonType;
                mAniFlag |= AnimationFlag.ENTERZONE;
                SetRoleIdle();
            }
            mStayZoneTime = RoleController.ZONE_STAY_TIME;
        }

        /// <summary>
        /// Refused while ENTERZONE or ASSAULT is set. Leaving a crouch zone turns the role to the
        /// camera yaw, and leaving an against zone raises the event with null. All zone fields are
        /// then reset.
        /// </summary>
        private void LeaveStayZone()
        {
            if (HasFlag(AnimationFlag.STAY_IN_ZONE))
            {
                return;
            }
            switch (mStayZoneType)
            {
                case StayZoneType.CROUCH:
                    transform.eulerAngles = new Vector3(0f, (MonoSingletonBase<CameraControlManager>.Instance.CachedTrans.eulerAngles).y, 0f);
                    break;
                case StayZoneType.AGAINST:
                    Event_RoleEntranceAgainstZone(null);
                    break;
            }
            mStayZoneType = StayZoneType.NONE;
            mStayZoneTime = 0f;
            mZonePt = null;
            mAniFlag &= ~AnimationFlag.ENTERZONE;
        }

        /// <summary>
        /// Not applied while ASSAULT or DIED is set. In a crouch zone the role takes the zone's
        /// rotation, turned 180 degrees when it stands on the zone's forward side, so it faces back
        /// toward the zone. In an against zone it snaps to the zone point's x and z and takes its
        /// rotation.
        /// </summary>
        private void FixedRoleDirectionOnStayZone()
        {
            if (HasFlag(AnimationFlag.ASSAULT) || HasFlag(AnimationFlag.DIED))
            {
                return;
            }
            switch (mStayZoneType)
            {
                case StayZoneType.CROUCH:
                    if (mZonePt != null)
                    {
                        transform.rotation = mZonePt.rotation;
                        if (IsAhead(mZonePt, transform.position))
                        {
                            transform.rotation *= Quaternion.Euler(0f, 180f, 0f);
                        }
                    }
                    break;
                case StayZoneType.AGAINST:
                    if (mZonePt != null)
                    {
                        transform.position = new Vector3(mZonePt.position.x, transform.position.y, mZonePt.position.z);
                        transform.rotation = mZonePt.rotation;
                    }
                    break;
            }
        }

        /// <summary>
        /// Only the owning copy reacts to zone triggers, and not while zone entry is prohibited.
        /// Staying in the same zone refreshes it. With no current zone, a crouch zone is either
        /// entered or only remembered as mZonePt for later climbing. An against zone needs the role
        /// facing within 85 degrees of the zone's forward.
        /// </summary>
        private void OnTriggerStay(Collider other)
        {
            if (!IsMine)
                return;
            
            if (HasFlag(AnimationFlag.PROHIBIT_ENTRACE_ZONE))
            {
                return;
            }

            switch (other.tag)
            {
                case CrouchZone.ZONE_TAG:
                    // Continued contact with the zone the role is already in only refills the stay
                    // timer.
                    if (IsStayZone(StayZoneType.CROUCH) && mZonePt == other.gameObject.transform)
                    {
                        EntranceStayZone(StayZoneType.CROUCH);
                    }
                    else if (!IsStayAnyZone())
                    {
                        // A crouch zone is entered only when not climbing, the angle test passes,
                        // and no left touch is held. Otherwise the point is still recorded with a
                        // full timer, so DoDodgeOrClimb can climb over it.
                        if (!HasFlag(AnimationFlag.CLIMB) && JudgeAngleWithInCrouchZone(other.gameObject.transform))
                        {
                            mZonePt = other.gameObject.transform;
                            mStayZoneTime = ZONE_STAY_TIME;
                            
                            if (!HasScreenCtrl(ScreenCtrl.SCREEN_L))
                            {
                                EntranceStayZone(StayZoneType.CROUCH);
                            }
                        }
                        else
                        {
                            mZonePt = other.gameObject.transform;
                            mStayZoneTime = ZONE_STAY_TIME;
                        }
                    }
                    break;
                case AgainstZone.ZONE_TAG:
                    if (IsStayZone(StayZoneType.AGAINST) && mZonePt == other.gameObject.transform)
                    {
                        EntranceStayZone(StayZoneType.AGAINST);
                    }
                    else if (!IsStayAnyZone())
                    {
                        if (Vector2.Angle(new Vector2(transform.forward.x, transform.forward.z), 
                            new Vector2(other.transform.forward.x, other.transform.forward.z)) < 85f &&
                            !HasScreenCtrl(ScreenCtrl.SCREEN_L))
                        {
                            AgainstZone t_zone = other.gameObject.GetComponent<AgainstZone>();
                            if (t_zone == null)
                            {
                                return;
                            }
                            // mZonePt must be set before EntranceStayZone, because that method
                            // raises the event with AgainstPt, which is read from mZonePt.
                            mZonePt = other.gameObject.transform;
                            EntranceStayZone(StayZoneType.AGAINST);
                        }
                    }
                    break;
            }
        }

        private void OnControllerColliderHit(ControllerColliderHit collision)
        {
            if (!IsMine)
                return;
            
            if (collision.gameObject.layer == LayerManager.BlockBodyLayerValue)
            {
                // Only collisions with the block-body layer are passed to the invisible-wall
                // helper.
                mInvisibleWallLogic.Update(collision);
            }
        }

        /// <summary>
        /// Outside a crouch zone, or while assaulting, the zone must lie ahead of the role, and the
        /// flat camera forward must be 45 to 135 degrees from the zone's right axis. Looking along
        /// the zone's right fails with 0. While crouched and firing, the camera must be within 45
        /// degrees of the role's forward. In every other case the test passes. A null target fails.
        /// </summary>
        private bool JudgeAngleWithInCrouchZone(Transform _targetPt)
        {
            if (_targetPt == null)
            {
                return false;
            }
            if (!IsStayZone(StayZoneType.CROUCH) || HasFlag(AnimationFlag.ASSAULT))
            {
                if (!IsAhead(transform, _targetPt.transform.position))
                {
                    return false;
                }
                float t_testingAngle = Vector2.Angle(new Vector2(Camera.main.transform.forward.x, Camera.main.transform.forward.z), 
                                                     new Vector2(_targetPt.right.x, _targetPt.right.z));
                if (t_testingAngle < 45f || 135f < t_testingAngle)
                {
                    return false;
                }
            }
            else if (HasFlag(AnimationFlag.FIRE))
            {
                float t_angle = Vector2.Angle(new Vector2(Camera.main.transform.forward.x, Camera.main.transform.forward.z), 
                                              new Vector2(transform.forward.x, transform.forward.z));
                if (45f < t_angle)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Positive dot product with the forward axis. A point exactly to the side gives 0 and
        /// counts as not ahead.
        /// </summary>
        private bool IsAhead(Transform _centerTrans, Vector3 _targetPt)
        {
            if (_centerTrans == null)
            {
                return false;
            }
            return (0f < Vector3.Dot(_centerTrans.forward, _targetPt - _centerTrans.position));
        }

        /// <summary>
        /// Uses the y of the cross product of forward and the offset. With forward (0, 0, 1) and
        /// offset (1, 0, 0), y is 1, so a point to the right gives true in Unity's coordinates.
        /// </summary>
        private bool IsRightSide(Transform _centerTrans, Vector3 _targetPt)
        {
            if (_centerTrans == null)
            {
                return false;
            }
            return (0f < Vector3.Cross(_centerTrans.forward, _targetPt - _centerTrans.position).y);
        }

        /// <summary>
        /// Snaps a crouch move to the role's dominant axis. When the forward part outweighs the
        /// sideways part, the result is plus or minus forward. Otherwise it becomes the role's left
        /// or right, and the pose turns to CrouchL or CrouchR to match.
        /// </summary>
        private void TransformCrouchDirection(ref Vector3 _dir)
        {
            float t_dot = Vector3.Dot(transform.forward, _dir);
            float t_crossY = Vector3.Cross(transform.forward, _dir).y;
            if (Mathf.Abs(t_crossY) < Mathf.Abs(t_dot))
            {
                _dir = (t_dot < 0f) ? -transform.forward : transform.forward;
            }
            else if (t_crossY < 0f)
            {
                _dir = -transform.right;
                SetRolePose(RolePose.CrouchL);
            }
            else
            {
                _dir = transform.right;
                SetRolePose(RolePose.CrouchR);
            }
        }
        #endregion

        #region hand control

        /// <summary>
        /// Left-screen touch start. Leaves an against zone and marks SCREEN_L. Without an ability
        /// nothing happens, including the screen flag.
        /// </summary>
        private void OnRoleControlBegin(int _fingerID, Vector2 _pos)
        {
            if (mAbility == null)
            {
                return;
            }
            mAbility.OnRoleControlBegin(_pos);

            if (IsStayZone(StayZoneType.AGAINST))
            {
                LeaveStayZone();
            }
            mScreenCtrl |= ScreenCtrl.SCREEN_L;
        }

        private void OnRoleControlHandle(int _fingerID, Vector2 _pos)
        {
            if (mAbility == null)
            {
                return;
            }
            // The move direction changes only when the ability reports an update. It is flattened
            // and renormalized, and a vertical-only vector becomes zero because Unity normalizes
            // tiny vectors to zero. Confuse inverts it, and in a crouch zone it is snapped to an
            // axis before being sent to SetDirection.
            if (mAbility.OnRoleControlHandle(_pos))
            {
                mMovDir = mAbility.MovDir.normalized;
                mMovDir.y = 0f;
                mMovDir = mMovDir.normalized;

                if (HasBuff(BuffStatus.Confuse))
                {
                    mMovDir = mMovDir * -1;
                }

                if (IsStayZone(StayZoneType.CROUCH))
                {
                    TransformCrouchDirection(ref mMovDir);
                }
                SetDirection(new Vector2(mMovDir.x, mMovDir.z));
                
            }
            // Any drag while in an against zone drops the cover, even when the ability reports no
            // direction change.
            if (IsStayZone(StayZoneType.AGAINST))
            {
                LeaveStayZone();
            }
        }

        private void OnRoleControlEnd(int _fingerID, Vector2 _pos)
        {
            if (mAbility == null)
            {
                return;
            }
            mAbility.OnRoleControlEnd(_pos);
            // Releasing the left touch re-enables zone entry that a held SCREEN_L was blocking.
            mScreenCtrl &= ~ScreenCtrl.SCREEN_L;
        }

        private void OnCameraControlBegin(int _fingerID, Vector2 _pos)
        {
            if (mAbility == null)
            {
                return;
            }
            mAbility.OnCameraControlBegin(_pos);
            mScreenCtrl |= ScreenCtrl.SCREEN_R;
        }

        private void OnCameraControlHandle(int _fingerID, Vector2 _pos)
        {
            if (mAbility == null)
            {
                return;
            }
            mAbility.OnCameraControlHandle(_pos);
        }

        private void OnCameraControlEnd(int _fingerID, Vector2 _pos)
        {
            if (mAbility == null)
            {
                return;
            }
            mAbility.OnCameraControlEnd(_pos);
            mScreenCtrl &= ~ScreenCtrl.SCREEN_R;
        }
        #endregion

        #region Skill

        /// <summary>
        /// Sets the attack type and animation state for each supported skill. Many skills leave the
        /// zone first, and dash-like skills also start a strike. For a supported skill, a pending
        /// callback is told false for the old skill and the new skill and callback become pending.
        /// An unsupported type changes nothing and its callback is never invoked.
        /// </summary>
        public void PlaySkillAnimation(SkillData _skillData, Action<bool, SkillData> _callback)
        {
            bool t_isSupport = true;
            switch (_skillData.SType)
            {
                case SkillType.CrouchWall:
                case SkillType.StickyBomb:
                case SkillType.BlackHole:
                case SkillType.Haki:
                    LeaveStayZone();
                    SetAttackType(AttackType.NormalShoot);
                    SetRoleSkill();
                    break;
                case SkillType.Whip:
                case SkillType.Blessing:
                    LeaveStayZone();
                    SetAttackType(AttackType.NormalShoot);
                    SetRoleSkill(false);
                    break;
                case SkillType.PoisonGrenade:
                case SkillType.ForceGrenade:
                    SetAttackType(AttackType.NormalShoot);
                    SetRoleThrow();
                    break;
                case SkillType.TimeRevert:
                    // TimeRevert wipes every animation flag. It then ends an active knock-back or
                    // stops the role, depending on the current action state.
                    mAniFlag = AnimationFlag.NONE;
                    if (CurrentActionState == Role.ActionState.Repulse || CurrentActionState == Role.ActionState.CanFireRepulse)
                    {
                        SetRoleRepulse(false, Vector3.zero, RepulseType.NormalRepulse);
                    }
                    else
                    {
                        SetRoleIdle();
                    }
                    break;
                case SkillType.ArrowRain:
                    SetAttackType(AttackType.AreaEffect);
                    break;
                case SkillType.MultiLock:
                case SkillType.HoldAttack:
                    SetAttackType(AttackType.NormalShoot);
                    break;
                case SkillType.SwordWind:
                    LeaveStayZone();
                    SetAttackType(AttackType.Melee);
                    SetRoleSkill();
                    break;
                case SkillType.DashAttack:
                    LeaveStayZone();
                    // The strike runs forward at _skillData.Speed. SetRoleStrike treats Length as
                    // distance, so the strike lasts Length divided by Speed seconds.
                    SetRoleStrike(transform.forward, _skillData.Speed, _skillData.Length);
                    SetAttackType(AttackType.Charge);
                    SetRoleSkill();
                    break;
                case SkillType.JumpBackShoot:
                    LeaveStayZone();
                    // Strikes backward, opposite to the role's facing.
                    SetRoleStrike(-transform.forward, _skillData.Speed, _skillData.Length);
                    SetAttackType(AttackType.Charge);
                    SetRoleSkill();
                    break;
                case SkillType.BlastHunter:
                    LeaveStayZone();
                    SetAttackType(AttackType.Charge);
                    SetRoleSkill(false);
                    break;
                case SkillType.DashRepulse:
                    LeaveStayZone();
                    SetRoleStrike(transform.forward, _skillData.Speed, _skillData.Length);
                    SetAttackType(AttackType.Charge);
                    SetRoleSkill();
                    break;
                case SkillType.JumpThenStunDmg:
                    LeaveStayZone();
                    SetRoleStrike(transform.forward, _skillData.Speed, _skillData.Length);
                    SetAttackType(AttackType.Charge2);
                    SetRoleSkill();
                    break;
                case SkillType.HumanTorch:
                    LeaveStayZone();
                    SetRoleStrike(transform.forward, _skillData.Speed, _skillData.Length);
                    SetAttackType(AttackType.Charge);
                    SetRoleSkill();
                    // The special layer applies only during the strike. OnStrikeEnd restores the
                    // team layer for this skill.
                    SetLayer(LayerManager.UchihaObitoLayerValue);
                    break;
                case SkillType.InvinciblePunch:
                    LeaveStayZone();
                    // A strike with zero speed. LOCK_MOVEMENT holds the role in place for 1 s
                    // while the punch plays.
                    SetRoleCantMove(transform.forward);
                    SetAttackType(AttackType.CantMove);
                    SetRoleSkill();
                    break;
                case SkillType.BloodDrain:
                case SkillType.BulletHell:
                    SetAttackType(AttackType.AreaEffect);
                    SetRoleSkill();
                    break;
                case SkillType.HatredBlood:
                    SetAttackType(AttackType.AreaEffect);
                    SetRoleSkill(false);
                    break;
                default:
                    t_isSupport = false;
                    break;
            }
            if (t_isSupport)
            {
                if (mUseSkillCallback != null)
                {
                    mUseSkillCallback(false, mLastSkill);
                }
                mLastSkill = _skillData;
                mUseSkillCallback = _callback;
            }
        }

        private void InitialRoleCtrlSkill()
        {
            mLastSkill = null;
            mLastUseItem = string.Empty;
        }
        
        /// <summary>
        /// Hides the role model and weapon while the scope is on and shows them again when it is
        /// off. Turning the scope on also enters the fire state. Turning it off does not stop
        /// firing.
        /// </summary>
        private void OnScopeOn(bool _isOn)
        {
            if (_isOn)
            {
                OnPlayerFire();
            }
            if (mCharacterOper != null)
            {
                mCharacterOper.DisplayRole(!_isOn);
            }
            if (mWeaponOper != null)
            {
                mWeaponOper.DisplayWeapon(!_isOn);
            }
        }

        /// <summary>
        /// Counts down the strike time and ends the strike at zero. A zero-speed strike from
        /// SetRoleStrike therefore ends on the next Update.
        /// </summary>
        private void UpdateStrike()
        {
            if (HasFlag(AnimationFlag.STRIKE))
            {
                mStrikeTime -= Time.deltaTime;
                if (mStrikeTime <= 0f)
                {
                    OnStrikeEnd();
                }
            }
        }
        
        /// <summary>
        /// While cantMoveTime is at least 0 and ASSAULT is set, the delay counts down. When the
        /// delay is over, a pending cantMoveTrigger clears ASSAULT once. For example, 0.5 s at dt
        /// 0.02 lasts about 26 frames.
        /// </summary>
        private void UpdateCantMove()
        {
            if (cantMoveTime >= 0f && HasFlag(AnimationFlag.ASSAULT))
            {
                cantMoveTime -= Time.deltaTime;
                return;
            }
            if (cantMoveTrigger)
            {
                cantMoveTrigger = false;
                mAniFlag &= ~AnimationFlag.ASSAULT;
            }
        }

        /// <summary>
        /// FIRE changes the move speed, zone angle checks and look behaviour until OnPlayerStopFire
        /// clears it.
        /// </summary>
        private void OnPlayerFire()
        {
            mAniFlag |= AnimationFlag.FIRE;
            SetRoleAttack();
        }

        private void OnPlayerStopFire()
        {
            mAniFlag &= ~AnimationFlag.FIRE;
            SetRoleCeaseAttack();
        }

        /// <summary>
        /// true starts a reload and false marks it complete.
        /// </summary>
        private void OnPlayerReload(bool _isReload)
        {
            SetActionState(_isReload ? Role.ActionState.Reload : Role.ActionState.CompleteReload);
        }

        /// <summary>
        /// Only this role's own shots pull the trigger animation.
        /// </summary>
        private void OnPlayerShoot(int _shooter)
        {
            if (mPlayerID != _shooter)
            {
                return;
            }
            SetAttackType(AttackType.NormalShoot);
            PullingTrigger();
        }

        /// <summary>
        /// Clears STRIKE, SKILL and ASSAULT, stops the role, and resets the attack type. HumanTorch
        /// then returns to its team layer. DashRepulse holds ASSAULT for 0.5 s more, and
        /// InvinciblePunch and JumpThenStunDmg for 1 s, released later by UpdateCantMove.
        /// </summary>
        private void OnStrikeEnd()
        {
            mAniFlag &= ~(AnimationFlag.STRIKE | AnimationFlag.SKILL | AnimationFlag.ASSAULT);
            SetRoleIdle();
            SetAttackType(AttackType.NormalShoot);
            
            switch (mLastSkill.SType)
            {
                case SkillType.HumanTorch:
                    int t_layer = MonoSingletonBase<CharacterStatus>.Instance.IsTeammate(PlayerID) ? LayerManager.PlayerLayerValue : LayerManager.EnemyLayerValue;
                    SetLayer(t_layer);
                    break;
                case SkillType.DashRepulse:
                    this.cantMoveTrigger = true;
                    this.mAniFlag |= AnimationFlag.ASSAULT;
                    this.cantMoveTime = 0.5f;
                    break;
                case SkillType.InvinciblePunch:
                case SkillType.JumpThenStunDmg:
                    this.cantMoveTrigger = true;
                    this.mAniFlag |= AnimationFlag.ASSAULT;
                    this.cantMoveTime = 1f;
                    break;
            }
        }

        /// <summary>
        /// Remembers the item for the later "SkillRun" or "BowEnd" event. Only a Throw action
        /// starts an animation.
        /// </summary>
        private void OnPlayerUseItem(int _playerID, string _item, ItemAction _act)
        {
            if (PlayerID != _playerID)
            {
                return;
            }
            mLastUseItem = _item;
            switch (_act)
            {
                case ItemAction.Throw:
                    SetAttackType(AttackType.UseItem);
                    SetRoleThrow();
                    break;
            }
        }

        /// <summary>
        /// Raises the item action with the remembered item name and resets the attack type.
        /// </summary>
        private void OnPlayerRunItem()
        {
            SetAttackType(AttackType.NormalShoot);
            Event_RolePlayItemAction(mLastUseItem);
        }

        /// <summary>
        /// Reports success once and clears the callback, so a later cancel in PlaySkillAnimation
        /// cannot call it again.
        /// </summary>
        private void OnPlayerRunSkill()
        {
            if (mUseSkillCallback != null)
            {
                mUseSkillCallback(true, mLastSkill);
                mUseSkillCallback = null;
            }
        }

        /// <summary>
        /// Action button. Refused, with a warning logged for each cause, when a
        /// dodge/climb-blocking flag is set, or when the role is frozen or stunned.
        /// </summary>
        private void DoDodgeOrClimb()
        {
            if (HasFlag(AnimationFlag.PROHIBIT_CLIMB | AnimationFlag.PROHIBIT_DODGE)
                || IsFreeze
                || IsStan)
            {
                if (HasFlag(AnimationFlag.PROHIBIT_CLIMB | AnimationFlag.PROHIBIT_DODGE))
                {
                    DebugHelper.LogWarning("HasFlag(AnimationFlag.PROHIBIT_CLIMB | AnimationFlag.PROHIBIT_DODGE)");
                }

                if (IsFreeze)
                {
                    DebugHelper.LogWarning("IsFreeze");
                }

                if (IsStan)
                {
                    DebugHelper.LogWarning("IsStan");
                }

                return;
            }
            bool t_isCrouchZone = IsStayZone(StayZoneType.CROUCH);
            bool t_isAgainstZone = IsStayZone(StayZoneType.AGAINST);
            // A standing role uses its facing. In a crouch zone it climbs forward if there is room
            // and cancels otherwise. In an against zone it dodges sideways, to the left when the
            // shoot side is Left. Everywhere else it dodges forward.
            if (mMovSpeed == 0f)
            {
                mMovDir = transform.forward;
                if (t_isCrouchZone)
                {
                    if (HasEnoughSpaceToJumpOver())
                    {
                        // The climb direction is the zone's forward axis, flipped when the role
                        // stands on the forward side, so it always points from the role across the
                        // zone.
                        mMovDir = mZonePt.forward;
                        if (IsAhead(mZonePt, transform.position))
                        {
                            mMovDir *= -1f;
                        }
                        SetRoleClimbF();
                    }
                    else
                    {
                        mMovDir = Vector3.zero;
                        DebugHelper.LogWarning("no space to jump over");
                        return;
                    }
                }
                else if (t_isAgainstZone)
                {
                    mMovDir = transform.right;
                    if (AgainstPt.ShootSide == AgainstZone.eShootSide.Left)
                    {
                        mMovDir *= -1f;
                    }
                    SetRoleDodge();
                }
                else
                {
                    SetRoleDodge();
                }
            }
            else if (t_isCrouchZone)
            {
                // While moving in a crouch zone, only a direction exactly equal to the role's
                // forward triggers the climb. Any other direction dodges.
                if (mMovDir == transform.forward)
                {
                    if (HasEnoughSpaceToJumpOver())
                    {
                        mMovDir = mZonePt.forward;
                        if (IsAhead(mZonePt, transform.position))
                        {
                            mMovDir *= -1f;
                        }
                        SetRoleClimbF();
                    }
                    else
                    {
                        mMovDir = Vector3.zero;
                        DebugHelper.LogWarning("no space to jump over");
                        return;
                    }
                }
                else
                {
                    SetRoleDodge();
                }
            }
            else if (!t_isAgainstZone && mZonePt != null && mZonePt.tag.Equals(CrouchZone.ZONE_TAG))
            {
                // Near a remembered crouch zone, a move within 45 degrees of the zone's forward
                // axis, in either direction, may climb. For example, 0 or 180 degrees qualifies,
                // while 90 dodges.
                float t_angle = Vector2.Angle(new Vector2(this.mMovDir.x, this.mMovDir.z), new Vector2(mZonePt.forward.x, mZonePt.forward.z));
                if (135f < t_angle || t_angle < 45f)
                {
                    Vector3 t_inverseDir = transform.InverseTransformDirection(mMovDir.x, 0f, mMovDir.z);
                    // The dominant axis of the move in role space decides the case. Forward or
                    // back climbs F or B only when the zone lies on that side. Sideways climbs R
                    // or L only when the zone lies on that side. Otherwise the role dodges.
                    if (Mathf.Abs(t_inverseDir.x) < Mathf.Abs(t_inverseDir.z))
                    {
                        bool t_toForwardDir = IsAhead(transform, mZonePt.position);
                        if (!t_toForwardDir && t_inverseDir.z < 0f)
                        {
                            mMovDir = mZonePt.forward;
                            if (IsAhead(mZonePt, transform.position))
                            {
                                mMovDir *= -1f;
                            }
                            SetRoleClimbB();
                        }
                        else if (t_toForwardDir && 0f < t_inverseDir.z)
                        {
                            mMovDir = mZonePt.forward;
                            if (IsAhead(mZonePt, transform.position))
                            {
                                mMovDir *= -1f;
                            }
                            SetRoleClimbF();
                        }
                        else
                        {
                            SetRoleDodge();
                        }
                    }
                    else
                    {
                        bool t_toRightSide = IsRightSide(transform, mZonePt.position);
                        if (t_toRightSide && 0f < t_inverseDir.x)
                        {
                            mMovDir = mZonePt.forward;
                            if (IsAhead(mZonePt, transform.position))
                            {
                                mMovDir *= -1f;
                            }
                            SetRoleClimbR();
                        }
                        else if (!t_toRightSide && t_inverseDir.x < 0f)
                        {
                            mMovDir = mZonePt.forward;
                            if (IsAhead(mZonePt, transform.position))
                            {
                                mMovDir *= -1f;
                            }
                            SetRoleClimbL();
                        }
                        else
                        {
                            SetRoleDodge();
                        }
                    }
                }
                else
                {
                    SetRoleDodge();
                }
            }
            else
            {
                SetRoleDodge();
            }
        }
        
        /// <summary>
        /// A zero-speed strike held for 1 s. STRIKE keeps movement locked while the speed keeps
        /// displacement at zero.
        /// </summary>
        private void SetRoleCantMove(Vector3 _direction)
        {
            this.mStrikeDirection = _direction;
            this.mAniFlag |= AnimationFlag.STRIKE;
            this.mStrikeSpeed = 0f;
            this.mStrikeTime = 1f;
        }

        /// <summary>
        /// _duration is used as a distance. For example, 10 units at speed 20 gives 0.5 s. A speed
        /// of 0 or less gives 0, so the strike ends on the next UpdateStrike.
        /// </summary>
        private void SetRoleStrike(Vector3 _direction, float _speed, float _duration)
        {
            this.mStrikeDirection = _direction;
            this.mAniFlag |= AnimationFlag.STRIKE;
            this.mStrikeSpeed = _speed;
            this.mStrikeTime = ((this.mStrikeSpeed <= 0f) ? 0f : (_duration / this.mStrikeSpeed));
        }
        
        /// <summary>
        /// Returns 0.35 unless the role is in an against pose and the character's action data has a
        /// positive ThrowOffset, which then replaces it.
        /// </summary>
        public float GetThrowOffset()
        {
            float t_offset = 0.35f;
            switch (CurRolePose)
            {
                case RolePose.AgainstL:
                case RolePose.AgainstR:
                    if (mCharacterOper.ActData.ThrowOffset > 0f)
                    {
                        t_offset = mCharacterOper.ActData.ThrowOffset;
                    }
                    break;
            }
            return t_offset;
        }
        #endregion
    }
}
