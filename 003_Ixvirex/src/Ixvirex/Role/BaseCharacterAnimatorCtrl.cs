/*
 * Drives a Unity Animator for a character. Callers set an action state or a pose through
 * IAnimatorController, and lookup tables route each value to a handler. The handler picks an
 * Animator state name for the current pose and plays it on a fixed layer through PlayState. Awake
 * builds those tables, attaches a state manager component and a message controller, and registers
 * handlers so messages dispatched on this transform reach the A_ methods. Each Update polls every
 * layer's current state, resolves its name through the state manager, samples per-state speed
 * curves and dispatches a finished state's end message once. Owners register callbacks through
 * ICallbackAdaptor to hear about attacks, dodges, wall, crouch and cross moves.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

namespace Ixvirex.Role
{
    /// <summary>
    /// 角色动作的基础控件类
    /// 参照Unity官方人型角色动作结构
    /// </summary>
    public abstract class BaseCharacterAnimatorCtrl : MonoBehaviour, ICallbackAdaptor, IAnimatorController
    {
        /// <summary>
        /// 状态类
        /// </summary>
        public class State
        {
            /// <summary>
            /// Full-path name of the state last played by PlayState or seen by ObserveState on this
            /// layer. It is an empty string when the manager has no name for the current hash.
            /// </summary>
            public string Name;

            public bool IsLoop;

            /// <summary>
            /// Becomes true once normalized time reaches 1. For a looping state, normalizedTime
            /// keeps counting loops past 1, so this stays true after the first loop.
            /// </summary>
            public bool IsEnd;

            /// <summary>
            /// Lets ObserveState send the end message once per completion. It is cleared whenever
            /// normalized time is below 1 or PlayState starts a new state.
            /// </summary>
            public bool EndMsgDone;
        }

        /// <summary>
        /// Found on the same GameObject in Awake; every Animator call in this class relies on it.
        /// </summary>
        private Animator animator;

        /// <summary>
        /// 当前动画层级状态字典
        /// </summary>
        protected Dictionary<int, State> curStateDict = new Dictionary<int, State>();

        #region 状态量

        /// <summary>
        /// 动作状态机
        /// </summary>
        protected IAnimatorStateMgr stateMgr;

        #region 回调

        /// <summary>
        /// 技能释放回调
        /// </summary>
        protected Action<int> skillCallBack;

        /// <summary>
        /// 攻击回调
        /// </summary>
        protected Action<bool> attackCallBack;

        /// <summary>
        /// 投掷回调
        /// </summary>
        protected Action<bool> throwCallBack;

        /// <summary>
        /// 闪避是否完成回调
        /// </summary>
        protected Action<bool> dodgeCallback;

        /// <summary>
        /// 弯腰是否完成回调
        /// </summary>
        protected Action<bool> crouchCallback;

        /// <summary>
        /// 贴墙是否完成回调
        /// </summary>
        protected Action<bool> wallCallback;

        /// <summary>
        /// 闪身是否完成回调
        /// </summary>
        protected Action<bool> crossCallback;

        #endregion 回调

        #region 消息接收状态量

        /// <summary>
        /// Added to the GameObject in Awake and filled with the handler table from
        /// GetMsgRegistDict.
        /// </summary>
        private SendMsgCtrl msgCtrl;

        #endregion 消息接收状态量

        #region 内部状态

        /// <summary>
        /// 角色姿态
        /// </summary>
        protected RolePose rolePose;

        /// <summary>
        /// 角色行为状态
        /// </summary>
        protected ActionState actionState;

        /// <summary>
        /// 是否在释放攻击
        /// </summary>
        [SerializeField]
        protected bool Attacking;

        /// <summary>
        /// 是否禁止攻击
        /// </summary>
        [SerializeField]
        protected bool canAttack = true;

        /// <summary>
        /// 是否在换弹中
        /// </summary>
        [SerializeField]
        protected bool IsReload;

        #endregion 内部状态

        #region 曲线数据

        /// <summary>
        /// Forward speed sampled during the last Update. UpdateAnimationCurve zeroes both speeds on
        /// each call, and it runs once per layer, so only the highest-numbered layer's state
        /// decides the final values.
        /// </summary>
        [SerializeField]
        private float curveForwardSpeed;

        /// <summary>
        /// Upward speed sampled the same way as the forward value, and reset to 0 when the state
        /// has no Upward curve.
        /// </summary>
        [SerializeField]
        private float curveUpwardSpeed;

        #endregion 曲线数据

        #endregion 状态量

        #region 动作switch

        /// <summary>
        /// Maps each ActionState to its handler. A state missing from the table makes
        /// SetActionState throw KeyNotFoundException.
        /// </summary>
        private Dictionary<ActionState, Action<int[]>> setActionState;

        /// <summary>
        /// Maps each pose to its handler. Only the six poses added in InitSetRolePose are present;
        /// any other pose throws on lookup.
        /// </summary>
        private Dictionary<RolePose, Action<int[]>> setRolePose;

        #endregion 动作switch

        #region 曲线

        /// <summary>
        /// Asset assigned in the inspector. Its PresetMap is filled on first use by
        /// UpdateAnimationCurve.
        /// </summary>
        [SerializeField]
        private CharacterCurvePresets curvePresets;

        #endregion 曲线

        #region public functions

        #region implement for IAnimatorController

        /// <summary>
        /// Stores the state before calling its handler, so handlers that read actionState see the
        /// new value. Some handlers then overwrite it. Example: SetActionState(Sprint) runs Move,
        /// which leaves actionState equal to Move.
        /// </summary>
        void IAnimatorController.SetActionState(ActionState _state, params int[] _params)
        {
            actionState = _state;
            setActionState[_state](_params);
        }

        /// <summary>
        /// Does not store the pose itself. Each pose handler sets rolePose and then reruns the
        /// current action's handler, so the animation matches the new pose.
        /// </summary>
        void IAnimatorController.SetRolePose(RolePose _pose, params int[] _params)
        {
            setRolePose[_pose](_params);
        }

        ActionState IAnimatorController.GetActionState()
        {
            return actionState;
        }

        RolePose IAnimatorController.GetRolePose()
        {
            return rolePose;
        }

        /// <summary>
        /// Writes x to the Animator's Horizontal float parameter and y to its Vertical parameter.
        /// </summary>
        void IAnimatorController.SetInputAxis(Vector2 _value)
        {
            float _horizonAxis = _value.x;
            float _verticalAxis = _value.y;

            animator.SetFloat("Horizontal", _horizonAxis);
            animator.SetFloat("Vertical", _verticalAxis);
        }

        void IAnimatorController.SetInputAngle(float _value)
        {
            animator.SetFloat("Angle", _value);
        }

        /// <summary>
        /// Returns the value sampled in the last Update; it does not evaluate the curve again.
        /// </summary>
        float IAnimatorController.GetCurveValueForward()
        {
            return curveForwardSpeed;
        }

        float IAnimatorController.GetCurveValueUpward()
        {
            return curveUpwardSpeed;
        }

        #endregion implement for IAnimatorController

        /// <summary>
        /// Each setter replaces the previous callback. Passing null silences it, because every
        /// invocation in this class checks for null first.
        /// </summary>
        void ICallbackAdaptor.SetAttackCallback(Action<bool> _callback)
        {
            attackCallBack = _callback;
        }

        void ICallbackAdaptor.SetSkillCallback(Action<int> _callback)
        {
            skillCallBack = _callback;
        }

        void ICallbackAdaptor.SetThrowCallback(Action<bool> _callback)
        {
            throwCallBack = _callback;
        }

        void ICallbackAdaptor.SetCrouchCallback(Action<bool> _callback)
        {
            crouchCallback = _callback;
        }

        void ICallbackAdaptor.SetWallCallback(Action<bool> _callback)
        {
            wallCallback = _callback;
        }

        void ICallbackAdaptor.SetDodgeCallback(Action<bool> _callback)
        {
            dodgeCallback = _callback;
        }

        void ICallbackAdaptor.SetCrossCallback(Action<bool> _callback)
        {
            crossCallback = _callback;
        }

        /// <summary>
        /// 获取动画机
        /// </summary>
        public Animator GetAnimator()
        {
            return animator;
        }

        #endregion public functions

        #region monobehaviors

        /// <summary>
        /// Order matters. The handler tables must exist before SetActionState or SetRolePose is
        /// used, and stateMgr must exist before the first Update polls it. GetComponent runs only
        /// when no Animator is already set.
        /// </summary>
        protected virtual void Awake()
        {
            animator = animator ?? GetComponent<Animator>();

            InitSetActionState();
            InitSetRolePose();
            SetsStateMgr();

            RegistSendMsgCtrl();
        }

        protected virtual void Update()
        {
            ObserveState();
        }

        #endregion monobehaviors

        #region init 状态集合

        /// <summary>
        /// Leaves an existing table untouched, so a repeated call keeps the same dictionary.
        /// </summary>
        protected virtual void InitSetRolePose()
        {
            var _tmpSwitch = setRolePose;
            if (setRolePose == null)
            {
                _tmpSwitch = new Dictionary<RolePose, Action<int[]>>()
                {
                    {RolePose.Stand, Stand},
                    {RolePose.Hold, Hold},

                    {RolePose.AgainstL, AgainstL},
                    {RolePose.AgainstR, AgainstR},
                    {RolePose.CrouchL, CrouchL},
                    {RolePose.CrouchR, CrouchR}
                };
            }

            setRolePose = _tmpSwitch;
        }

        /// <summary>
        /// Jump and Rescue map to empty handlers. Skill is empty unless a subclass overrides it.
        /// </summary>
        protected virtual void InitSetActionState()
        {
            var _tmpSwitch = setActionState;
            if (setActionState == null)
            {
                _tmpSwitch = new Dictionary<ActionState, Action<int[]>>()
                {
                    {ActionState.Idle, Idle},   // 待机
                    {ActionState.Move, Move},   // 移动
                    {ActionState.Sprint, Sprint},   // 冲刺
                    {ActionState.Jump, Jump},   // 跳跃
                    {ActionState.Dodge, Dodge},   // 闪避
                    {ActionState.Throw, Throw},   // 投掷
                    {ActionState.Rescue, Rescue},   // 营救
                    {ActionState.Skill, Skill},   // 技能

                    {ActionState.ClimbL, ClimbL},   // 攀爬
                    {ActionState.ClimbF, ClimbF},   // 攀爬
                    {ActionState.ClimbB, ClimbB},   // 攀爬
                    {ActionState.ClimbR, ClimbR},   // 攀爬
                    {ActionState.Fire, Fire},   // 开枪
                    {ActionState.CeaseFire, CeaseFire},   // 停火
                    {ActionState.Reload, Reload},   // 换弹
                    {ActionState.CompleteReload, CompleteReload},   // 完成换弹
                    {ActionState.Repulse, Repulse}, // 受击
                    {ActionState.RepulseOver, RepulseOver}, // 受击过后动作
                    {ActionState.CanFireRepulse, CanFireRepulse}, // 可开枪受击
                };
            }

            setActionState = _tmpSwitch;
        }

        /// <summary>
        /// 控制角色状态
        /// </summary>
        private void RegistSendMsgCtrl()
        {
            // Fills the message controller from the overridable GetMsgRegistDict. It is registered
            // under this GameObject's transform, the same key that SendStartMsg and SendEndMsg
            // dispatch to. Finally the Mecanim event emitter component is added.
            msgCtrl = gameObject.AddComponent<SendMsgCtrl>();
            msgCtrl.RegisterFunction(GetMsgRegistDict());

            SendMsgMgr.Register(msgCtrl.transform, msgCtrl);

            gameObject.AddComponent<MecanimEventEmitterWithSendMsgMgr>();
        }

        protected virtual void SetsStateMgr()
        {
            // Subclasses override this to attach their own manager. PlayThrowInState and
            // PlayThrowOutState also need that manager to implement IThrowableAnimatorStateMgr.
            stateMgr = gameObject.AddComponent<BaseCharacterAnimatorStateMgr>();
        }

        #endregion init 状态集合

        #region private functions

        /// <summary>
        /// Zeroes both speeds, then looks up the state path in the presets, building the map on
        /// first call if it is empty. When a preset matches, each Forward or Upward curve is
        /// evaluated at the normalized time, and the last curve of a type wins. Returns false with
        /// both speeds at 0 when no preset matches. Example: a preset with one Forward curve,
        /// sampled at time 0.5, sets the forward speed to that curve's value at 0.5 and leaves
        /// upward at 0.
        /// </summary>
        private bool UpdateAnimationCurve(string _fullPath, float _normalizeTime)
        {
            curveForwardSpeed = curveUpwardSpeed = 0;

            if (curvePresets.PresetMap.Count == 0)
            {
                curvePresets.InitCurveMap();
            }

            if (!curvePresets.PresetMap.ContainsKey(_fullPath))
            {
                return false;
            }

            CharacterCurvePresets.CurvePreset presetData = curvePresets.PresetMap[_fullPath];

            foreach (var item in presetData.Datas)
            {
                switch (item.Type)
                {
                    case CharacterCurvePresets.CurveDataType.None:
                        break;

                    case CharacterCurvePresets.CurveDataType.Forward:
                        curveForwardSpeed = item.Curve.Evaluate(_normalizeTime);
                        break;

                    case CharacterCurvePresets.CurveDataType.Upward:
                        curveUpwardSpeed = item.Curve.Evaluate(_normalizeTime);
                        break;
                }
            }
            return true;
        }

        /// <summary>
        /// Runs every frame for each Animator layer. It creates a State record when missing,
        /// refreshes it from the current state info, samples curves, and sends the end message at
        /// most once per completion. Example: a non-looping dodge at time 0.98 has IsEnd false and
        /// EndMsgDone cleared. Next frame, at 1.02 and with no transition, the end message is sent
        /// and EndMsgDone is set. Later frames at 1 or above send nothing more.
        /// </summary>
        private void ObserveState()
        {
            for (int i = 0; i < animator.layerCount; i++)
            {
                curStateDict[i] = curStateDict.ContainsKey(i) ? curStateDict[i] : new State();
                AnimatorStateInfo _stateInfo = animator.GetCurrentAnimatorStateInfo(i);
                float _curStateNormalizedTime = _stateInfo.normalizedTime;

                int _curStateFullPathHash = _stateInfo.fullPathHash;

                // Overwrites the name that PlayState stored. A state missing from the manager's
                // hash table becomes an empty string, and PlayState later uses that as the "from"
                // state.
                curStateDict[i].Name = stateMgr.GetStateFullPathFromHash(_curStateFullPathHash);
                curStateDict[i].IsEnd = _curStateNormalizedTime >= 1;
                curStateDict[i].IsLoop = _stateInfo.loop;
                // The guard resets only while the state is before its end, so a replayed or new
                // state can send its end message again.
                curStateDict[i].EndMsgDone = _curStateNormalizedTime < 1 ? false : curStateDict[i].EndMsgDone;

                UpdateAnimationCurve(curStateDict[i].Name, _curStateNormalizedTime);

                // The end message also waits until the layer has left any transition.
                if (curStateDict[i].IsEnd && !IsInTransition(i) && !curStateDict[i].EndMsgDone)
                {
                    curStateDict[i].EndMsgDone = true;
                    SendEndMsg(_stateInfo);
                }
            }
        }

        #endregion private functions

        #region 状态消息

        /// <summary>
        /// Looks up the start message for a full path; a state without one sends nothing. Param is
        /// cast to object so the array travels as a single value.
        /// </summary>
        protected void SendStartMsg(string _fPath)
        {
            AnimatorStateMsg _stateMsg = stateMgr.GetStateStartMsg(_fPath);
            if (_stateMsg == null)
            {
                return;
            }

            SendMsgMgr.DispatchMessage(transform, _stateMsg.Msg, (object)_stateMsg.Param);
        }

        /// <summary>
        /// Same as the string overload, but resolves the state from its full-path hash.
        /// </summary>
        protected void SendStartMsg(AnimatorStateInfo _stateInfo)
        {
            AnimatorStateMsg _stateMsg = stateMgr.GetStateStartMsg(_stateInfo.fullPathHash);
            if (_stateMsg == null)
            {
                return;
            }

            SendMsgMgr.DispatchMessage(transform, _stateMsg.Msg, (object)_stateMsg.Param);
        }

        /// <summary>
        /// Called from ObserveState once per completed state. In the base manager, only the dodge
        /// and cross states have end messages.
        /// </summary>
        protected void SendEndMsg(AnimatorStateInfo _stateInfo)
        {
            AnimatorStateMsg _stateMsg = stateMgr.GetStateEndMsg(_stateInfo.fullPathHash);
            if (_stateMsg == null)
            {
                return;
            }

            SendMsgMgr.DispatchMessage(transform, _stateMsg.Msg, (object)_stateMsg.Param);
        }

        #endregion 状态消息

        #region 动作行为

        #region 过渡

        public bool IsInTransition(int _layerIndex)
        {
            return animator.IsInTransition(_layerIndex);
        }

        #endregion 过渡

        #region 状态姿态

        /// <summary>
        /// Each pose handler sets the pose, then replays the current action under it.
        /// </summary>
        private void Stand(int[] _obj)
        {
            rolePose = RolePose.Stand;
            setActionState[actionState](_obj);
        }

        private void Hold(int[] _obj)
        {
            rolePose = RolePose.Hold;
            setActionState[actionState](_obj);
        }

        /// <summary>
        /// The wall and crouch handlers then also play that pose's idle on layer 0, replacing
        /// whatever the action handler played there. Example: while Move, AgainstL plays nothing
        /// from Move, since Move has no wall case, then plays the left wall idle. Its start message
        /// reaches A_WallStart and the wall callback.
        /// </summary>
        private void AgainstL(int[] _obj)
        {
            rolePose = RolePose.AgainstL;
            setActionState[actionState](_obj);

            PlayState(BaseCharacterAnimatorStateMgr.PRIMARY_WALLLEFT_IDLE, 0);
        }

        private void AgainstR(int[] _obj)
        {
            rolePose = RolePose.AgainstR;
            setActionState[actionState](_obj);

            PlayState(BaseCharacterAnimatorStateMgr.PRIMARY_WALLRIGHT_IDLE, 0);
        }

        private void CrouchL(int[] _obj)
        {
            rolePose = RolePose.CrouchL;
            setActionState[actionState](_obj);

            PlayState(BaseCharacterAnimatorStateMgr.PRIMARY_CROUCHLEFT_IDLE, 0);
        }

        private void CrouchR(int[] _obj)
        {
            rolePose = RolePose.CrouchR;
            setActionState[actionState](_obj);

            PlayState(BaseCharacterAnimatorStateMgr.PRIMARY_CROUCHRIGHT_IDLE, 0);
        }
        #endregion 状态姿态

        /// <summary>
        /// Chooses the layer-0 idle for the pose. For Hold no case matches, so the name stays null
        /// and PlayState returns false without playing anything.
        /// </summary>
        protected void Idle(int[] _obj)
        {
            actionState = ActionState.Idle;

            string _idleStateName = null;
            switch (rolePose)
            {
                case RolePose.Stand:
                    _idleStateName = BaseCharacterAnimatorStateMgr.PRIMARY_STAND_IDLE;
                    break;

                case RolePose.AgainstR:
                    _idleStateName = BaseCharacterAnimatorStateMgr.PRIMARY_WALLRIGHT_IDLE;
                    break;

                case RolePose.AgainstL:
                    _idleStateName = BaseCharacterAnimatorStateMgr.PRIMARY_WALLLEFT_IDLE;
                    break;

                case RolePose.CrouchR:
                    _idleStateName = BaseCharacterAnimatorStateMgr.PRIMARY_CROUCHRIGHT_IDLE;
                    break;

                case RolePose.CrouchL:
                    _idleStateName = BaseCharacterAnimatorStateMgr.PRIMARY_CROUCHLEFT_IDLE;
                    break;
            }

            PlayState(_idleStateName, 0);
        }

        /// <summary>
        /// Only the Stand and crouch poses have move states. For wall or Hold poses nothing plays,
        /// but actionState still becomes Move.
        /// </summary>
        private void Move(int[] _obj)
        {
            actionState = ActionState.Move;

            string _moveStateName = null;
            switch (rolePose)
            {
                case RolePose.Stand:
                    _moveStateName = BaseCharacterAnimatorStateMgr.PRIMARY_STAND_MOVE;
                    break;

                case RolePose.CrouchR:
                    _moveStateName = BaseCharacterAnimatorStateMgr.PRIMARY_CROUCHRIGHT_MOVE;
                    break;

                case RolePose.CrouchL:
                    _moveStateName = BaseCharacterAnimatorStateMgr.PRIMARY_CROUCHLEFT_MOVE;
                    break;
            }

            if (_moveStateName != null)
            {
                PlayState(_moveStateName, 0);
            }
        }

        /// <summary>
        /// Reuses Move, so actionState ends up as Move rather than Sprint.
        /// </summary>
        private void Sprint(int[] _obj)
        {
            Move(_obj);
        }

        private void Jump(int[] _obj)
        {
        }

        /// <summary>
        /// Plays on layer 3, the layer used for all Secondary states here. The dodge's end message
        /// later runs A_DodgeEnd, which restores that layer.
        /// </summary>
        private void Dodge(int[] _obj)
        {
            PlayState(BaseCharacterAnimatorStateMgr.SECONDARY_DODGE, 3);
        }

        /// <summary>
        /// Forced and without crossfade, so it switches immediately through Animator.Play.
        /// </summary>
        protected virtual void Throw(int[] _obj)
        {
            PlayState("UpperBody.Throw.Stand", 1, true, false);
        }

        private void Rescue(int[] _obj)
        {
        }

        protected virtual void Skill(int[] _obj)
        {
        }

        #region 攀爬

        /// <summary>
        /// All four climb directions play the same cross state on layer 3.
        /// </summary>
        private void ClimbL(int[] _obj)
        {
            ClimbF(_obj);
        }

        private void ClimbF(int[] _obj)
        {
            PlayState(BaseCharacterAnimatorStateMgr.SECONDARY_CROSS, 3);
        }

        private void ClimbR(int[] _obj)
        {
            ClimbF(_obj);
        }

        private void ClimbB(int[] _obj)
        {
            ClimbF(_obj);
        }

        #endregion 攀爬

        /// <summary>
        /// Clears the reload flag, sets the action to Idle and returns layer 1 to its upper-body
        /// default.
        /// </summary>
        protected virtual void CompleteReload(int[] _obj)
        {
            IsReload = false;
            actionState = ActionState.Idle;
            PlayState(BaseCharacterAnimatorStateMgr.UPPERBODY_DEFAULT, 1);
        }

        /// <summary>
        /// The upper-body reload starts only on the first call, until CompleteReload clears
        /// IsReload. The layer-0 idle for the pose plays on every call; for Hold nothing plays.
        /// </summary>
        protected virtual void Reload(int[] _obj)
        {
            if (!IsReload)
            {
                IsReload = true;
                PlayState("UpperBody.Reload", 1);
            }

            string _idleStateName = null;
            switch (rolePose)
            {
                case RolePose.Stand:
                    _idleStateName = BaseCharacterAnimatorStateMgr.PRIMARY_STAND_IDLE;
                    break;

                case RolePose.AgainstR:
                    _idleStateName = BaseCharacterAnimatorStateMgr.PRIMARY_WALLRIGHT_IDLE;
                    break;

                case RolePose.AgainstL:
                    _idleStateName = BaseCharacterAnimatorStateMgr.PRIMARY_WALLLEFT_IDLE;
                    break;

                case RolePose.CrouchR:
                    _idleStateName = BaseCharacterAnimatorStateMgr.PRIMARY_CROUCHRIGHT_IDLE;
                    break;

                case RolePose.CrouchL:
                    _idleStateName = BaseCharacterAnimatorStateMgr.PRIMARY_CROUCHLEFT_IDLE;
                    break;
            }

            PlayState(_idleStateName, 0);
        }

        /// <summary>
        /// Attacking is set even when attacks are disabled, so a later CeaseFire still calls the
        /// callback with false. The true notification is sent only while canAttack is true. No
        /// animation is played here.
        /// </summary>
        protected virtual void Fire(int[] _obj)
        {
            Attacking = true;
            if (!canAttack)
            {
                return;
            }

            if (attackCallBack != null)
            {
                attackCallBack(Attacking);
            }
        }

        /// <summary>
        /// Does nothing unless Fire set Attacking. Otherwise it reports false, clears the flag and
        /// sets actionState to Idle without playing an idle animation.
        /// </summary>
        private void CeaseFire(int[] _obj)
        {
            if (!Attacking)
            {
                return;
            }

            if (attackCallBack != null)
            {
                attackCallBack(false);
            }
            Attacking = false;

            actionState = ActionState.Idle;
        }

        /// <summary>
        /// Plays the repulse state on layer 3.
        /// </summary>
        private void Repulse(int[] _obj)
        {
            PlayState(BaseCharacterAnimatorStateMgr.SECONDARY_REPULSE, 3);
        }

        /// <summary>
        /// Plays the lower-body repulse on layer 2, leaving the upper-body layer as it is.
        /// </summary>
        private void CanFireRepulse(int[] _obj)
        {
            PlayState(BaseCharacterAnimatorStateMgr.LOWER_REPULSE, 2);
        }

        private void RepulseOver(int[] _obj)
        {
            setActionState[actionState](_obj);
        }

        /// <summary>
        /// The base version returns the character's own transform; subclasses can override it to
        /// return another point.
        /// </summary>
        public virtual Transform GetFirePostion()
        {
            return transform;
        }

        #endregion 动作行为

        #region SendMsg

        /// <summary>
        /// Maps message names to handlers. The names equal the Msg values in the manager's start
        /// and end maps, which is how a crouch or wall idle start, or a dodge or cross end, reaches
        /// these methods. An override that builds a new dictionary drops these four entries.
        /// </summary>
        protected virtual Dictionary<string, Action<object>> GetMsgRegistDict()
        {
            Dictionary<string, Action<System.Object>> _tmpDict = new Dictionary<string, Action<System.Object>>();
            _tmpDict.Add(BaseCharacterAnimatorStateMgr.A_PRIMARY_CROUCH_START, A_CrouchStart);
            _tmpDict.Add(BaseCharacterAnimatorStateMgr.A_PRIMARY_WALL_START, A_WallStart);
            _tmpDict.Add(BaseCharacterAnimatorStateMgr.A_SECONDARY_DODGE_END, A_DodgeEnd);
            _tmpDict.Add(BaseCharacterAnimatorStateMgr.A_SECONDARY_CROSS_END, A_CrossEnd);
            return _tmpDict;
        }

        #region callback

        private void A_WallStart(object _obj)
        {
            if (wallCallback != null)
            {
                wallCallback(true);
            }
        }

        /// <summary>
        /// Resets layer 3 to its default before reporting false to the cross callback.
        /// </summary>
        private void A_CrossEnd(object _obj)
        {
            PlayState(BaseCharacterAnimatorStateMgr.SECONDARY_DEFAULT, 3);
            if (crossCallback != null)
            {
                crossCallback(false);
            }
        }

        private void A_CrouchStart(object _obj)
        {
            if (crouchCallback != null)
            {
                crouchCallback(true);
            }
        }

        /// <summary>
        /// Reports the dodge as finished and resets layer 3. Unless the action is Move, it also
        /// returns layer 0 to the standing idle, whatever the pose.
        /// </summary>
        private void A_DodgeEnd(object _obj)
        {
            if (dodgeCallback != null)
            {
                dodgeCallback(false);
            }

            PlayState(BaseCharacterAnimatorStateMgr.SECONDARY_DEFAULT, 3);

            if (actionState != ActionState.Move)
            {
                PlayState(BaseCharacterAnimatorStateMgr.PRIMARY_STAND_IDLE, 0);
            }
        }

        #endregion callback

        #endregion SendMsg

        /// <summary>
        /// Plays a state by full path on a layer, creating an empty State record for a layer not
        /// yet seen. The transition table is consulted only when _force is false; with the default
        /// true, the state always plays. Crossfade uses a 0.25 normalized transition and starts the
        /// target at time 0. Afterwards it records the name, clears the end flags and sends the
        /// start message. Example: PlayState(PRIMARY_WALLLEFT_IDLE, 0) crossfades layer 0 and
        /// dispatches A_PrimaryWallStart.
        /// </summary>
        public bool PlayState(string _newState, int _layer, bool _force = true, bool _crossFade = true)
        {
            if (string.IsNullOrEmpty(_newState))
            {
                return false;
            }

            if (!curStateDict.ContainsKey(_layer))
            {
                curStateDict[_layer] = new State { Name = string.Empty };
            }
            State _curState = curStateDict[_layer];
            bool _valid = stateMgr.IsValidTransition(_curState.Name, _newState);
            if (!_valid && !_force)
            {
                Debug.Log("Animation cannot transition from " + _curState.Name + " to " + _newState);
                return false;
            }

            if (!_crossFade)
            {
                animator.Play(_newState);
            }
            else
            {
                animator.CrossFade(_newState, 0.25f, _layer, 0f);
            }

            _curState.Name = _newState;
            _curState.IsEnd = false;
            _curState.EndMsgDone = false;
            SendStartMsg(_newState);
            return true;
        }

        /// <summary>
        /// Needs an existing State entry for _layer, or the dictionary indexer throws. The manager
        /// must implement IThrowableAnimatorStateMgr, or the cast throws. An empty result means
        /// there is no throw-in state from the current one. Otherwise the result plays on layer 0
        /// with PlayState's defaults.
        /// </summary>
        public bool PlayThrowInState(int _layer, bool _crossFade = false)
        {
            State _curState = curStateDict[_layer];
            string _inState = ((IThrowableAnimatorStateMgr)stateMgr).GetProceedThrowInState(_curState.Name);
            if (_inState == string.Empty)
            {
                return false;
            }
            PlayState(_inState, 0);
            return true;
        }

        /// <summary>
        /// Mirrors PlayThrowInState, asking the manager for the throw-out state that follows the
        /// layer's current state.
        /// </summary>
        public bool PlayThrowOutState(int _layer, bool _crossFade = false)
        {
            State _curState = curStateDict[_layer];
            string _outState = ((IThrowableAnimatorStateMgr)stateMgr).GetProceedThrowOutState(_curState.Name);
            if (_outState == string.Empty)
            {
                return false;
            }

            PlayState(_outState, 0);
            return true;
        }
    }
}
