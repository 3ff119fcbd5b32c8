/*
 * Supplies the animator controller with lookup data about Animator states. This covers a table
 * from full-path hash to state name, messages to send when named states start or end, and a table
 * of allowed transitions. Awake builds the hash, start and end tables through virtual Init methods
 * that subclasses can extend. The transition table is built on the first IsValidTransition call,
 * and the base version is empty. Lookups return an empty string, null or false for anything not in
 * the tables.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Ixvirex.Role
{
    /// <summary>
    /// 角色动作行为状态机基础实现类
    /// </summary>
    public abstract class BaseCharacterAnimatorStateMgr : MonoBehaviour, IAnimatorStateMgr
    {
        #region 状态名字符串

        /// <summary>
        /// 静止
        /// </summary>
        public const string PRIMARY_STAND_IDLE = @"Primary.Stand.Idle_Tree";

        /// <summary>
        /// 站立奔跑
        /// </summary>
        public const string PRIMARY_STAND_MOVE = @"Primary.Stand.Move_Tree";

        /// <summary>
        /// 右墙静止
        /// </summary>
        public const string PRIMARY_WALLRIGHT_IDLE = @"Primary.WallRight.Idle";

        /// <summary>
        /// 右墙静止攻击
        /// </summary>
        public const string PRIMARY_WALLRIGHT_ATTACKIDLE = @"Primary.WallRight.AttackIdle";

        /// <summary>
        /// 左墙静止
        /// </summary>
        public const string PRIMARY_WALLLEFT_IDLE = @"Primary.WallLeft.Idle";

        /// <summary>
        /// 左墙静止攻击
        /// </summary>
        public const string PRIMARY_WALLLEFT_ATTACKIDLE = @"Primary.WallLeft.AttackIdle";

        /// <summary>
        /// 右下蹲静止
        /// </summary>
        public const string PRIMARY_CROUCHRIGHT_IDLE = @"Primary.CrouchRight.Idle";

        /// <summary>
        /// 右下蹲攻击
        /// </summary>
        public const string PRIMARY_CROUCHRIGHT_ATTACKIDLE = @"Primary.CrouchRight.AttackIdle";

        /// <summary>
        /// 右下蹲奔跑
        /// </summary>
        public const string PRIMARY_CROUCHRIGHT_MOVE = @"Primary.CrouchRight.Move_Tree";

        /// <summary>
        /// 左下蹲静止
        /// </summary>
        public const string PRIMARY_CROUCHLEFT_IDLE = @"Primary.CrouchLeft.Idle";

        /// <summary>
        /// 左下蹲攻击
        /// </summary>
        public const string PRIMARY_CROUCHLEFT_ATTACKIDLE = @"Primary.CrouchLeft.AttackIdle";

        /// <summary>
        /// 左下蹲奔跑
        /// </summary>
        public const string PRIMARY_CROUCHLEFT_MOVE = @"Primary.CrouchLeft.Move_Tree";

        /// <summary>
        /// 上半身默认状态
        /// </summary>
        public const string UPPERBODY_DEFAULT = @"UpperBody.Default";

        /// <summary>
        /// 下半身默认状态
        /// </summary>
        public const string LOWER_DEFAULT = @"LowerBody.Default";

        /// <summary>
        /// 可开枪抗击状态
        /// </summary>
        public const string LOWER_REPULSE = @"LowerBody.Repulse";

        /// <summary>
        /// 副动作默认状态
        /// </summary>
        public const string SECONDARY_DEFAULT = @"Secondary.Default";

        /// <summary>
        /// 闪避
        /// </summary>
        public const string SECONDARY_DODGE = @"Secondary.Dodge";

        /// <summary>
        /// 跨越/越人
        /// </summary>
        public const string SECONDARY_CROSS = @"Secondary.Cross";

        /// <summary>
        /// 抗击
        /// </summary>
        public const string SECONDARY_REPULSE = @"Secondary.Repulse";

        #endregion 状态名字符串

        #region 动作回调字符串

        /// <summary>
        /// Message names sent on state start or end. BaseCharacterAnimatorCtrl registers its
        /// handlers under these same strings.
        /// </summary>
        public const string A_PRIMARY_CROUCH_START = @"A_PrimaryCrouchStart";

        public const string A_PRIMARY_WALL_START = @"A_PrimaryWallStart";

        public const string A_SECONDARY_DODGE_END = @"A_Dodge_End";

        public const string A_SECONDARY_CROSS_END = @"A_Cross_End";

        #endregion 动作回调字符串

        #region 状态数据

        /// <summary>
        /// 状态哈希映射
        /// </summary>
        private Dictionary<int, string> stateHashData;

        /// <summary>
        /// 状态转移的映射
        /// </summary>
        private Dictionary<string, HashSet<string>> validTransitionMap;

        #region Msg

        /// <summary>
        /// 动作开始回调映射
        /// </summary>
        private Dictionary<string, AnimatorStateMsg> startMsgMap;

        /// <summary>
        /// 动作结束回调映射
        /// </summary>
        private Dictionary<string, AnimatorStateMsg> endMsgMAP;

        #endregion Msg

        #endregion 状态数据

        #region monobehaviours

        /// <summary>
        /// Fills three of the lookup tables. The transition table is left for IsValidTransition to
        /// build when first needed.
        /// </summary>
        protected virtual void Awake()
        {
            stateHashData = InitStateHashData();
            startMsgMap = InitStartMsgMap();
            endMsgMAP = InitEndMsgMap();
        }

        #endregion monobehaviours

        #region public functions

        /// <summary>
        /// 获取状态
        /// </summary>
        /// <param name="_fHash"></param>
        /// <returns></returns>
        public virtual string GetStateFullPathFromHash(int _fHash)
        {
            // Returns string.Empty for unknown hashes. States that InitStateHashData leaves out,
            // such as LOWER_REPULSE or the attack idles, resolve this way.
            return stateHashData != null && stateHashData.ContainsKey(_fHash) ? stateHashData[_fHash] : string.Empty;
        }

        /// <summary>
        /// 状态是否可以转换
        /// </summary>
        /// <param name="_fromState"></param>
        /// <param name="_toState"></param>
        /// <returns></returns>
        public virtual bool IsValidTransition(string _fromState, string _toState)
        {
            // A null origin is never valid. With the base InitStateWay the table stays empty, so
            // every call returns false and only forced PlayState calls go through.
            if (_fromState == null)
            {
                return false;
            }
            if (validTransitionMap == null)
            {
                InitStateWay();
            }
            if (!validTransitionMap.ContainsKey(_fromState))
            {
                return false;
            }

            if (validTransitionMap[_fromState].Contains(_toState))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 获取动作开始回调的对象
        /// </summary>
        /// <param name="_fHash"></param>
        /// <returns></returns>
        public virtual AnimatorStateMsg GetStateStartMsg(int _fHash)
        {
            // Resolves the hash to a path first. On a miss, TryGetValue leaves _fPath null and the
            // method returns null.
            string _fPath = null;
            stateHashData.TryGetValue(_fHash, out _fPath);
            return _fPath == null || startMsgMap == null || !startMsgMap.ContainsKey(_fPath) ? null : startMsgMap[_fPath];
        }

        /// <summary>
        /// 获取动作开始回调的对象
        /// </summary>
        /// <param name="_fPath"></param>
        /// <returns></returns>
        public virtual AnimatorStateMsg GetStateStartMsg(string _fPath)
        {
            // Takes the full path directly, as PlayState passes its requested name. A null path
            // would make ContainsKey throw ArgumentNullException.
            return startMsgMap == null || !startMsgMap.ContainsKey(_fPath) ? null : startMsgMap[_fPath];
        }

        /// <summary>
        /// 获取动作结束回调的对象
        /// </summary>
        /// <param name="_fHash"></param>
        /// <returns></returns>
        public virtual AnimatorStateMsg GetStateEndMsg(int _fHash)
        {
            // On a miss, TryGetValue replaces the empty-string start value with null, so an
            // unknown hash returns null.
            string _fPath = string.Empty;
            stateHashData.TryGetValue(_fHash, out _fPath);
            return _fPath == null || endMsgMAP == null || !endMsgMAP.ContainsKey(_fPath) ? null : endMsgMAP[_fPath];
        }

        #endregion public functions

        #region 初始化映射

        /// <summary>
        /// 初始化状态可转换映射
        /// </summary>
        public virtual void InitStateWay()
        {
            // The base table has no entries. An override adds the allowed target states for each
            // origin state, which matters only for non-forced transitions.
            validTransitionMap = new Dictionary<string, HashSet<string>>();
        }

        /// <summary>
        /// 初始化状态哈希映射
        /// </summary>
        public virtual Dictionary<int, string> InitStateHashData()
        {
            // Keys are Animator.StringToHash of each full path, compared against
            // AnimatorStateInfo.fullPathHash in the controller. A state missing here shows up
            // there as an empty name. Adding the same path twice throws in Awake, because
            // collection initializers call Add.
            var _tmpDict = new Dictionary<int, string>()
            {
                {Animator.StringToHash(PRIMARY_STAND_IDLE), PRIMARY_STAND_IDLE},
                {Animator.StringToHash(PRIMARY_STAND_MOVE), PRIMARY_STAND_MOVE},
                {Animator.StringToHash(PRIMARY_WALLRIGHT_IDLE), PRIMARY_WALLRIGHT_IDLE},
                {Animator.StringToHash(PRIMARY_WALLLEFT_IDLE), PRIMARY_WALLLEFT_IDLE},
                {Animator.StringToHash(PRIMARY_CROUCHRIGHT_IDLE), PRIMARY_CROUCHRIGHT_IDLE},
                {Animator.StringToHash(PRIMARY_CROUCHRIGHT_MOVE), PRIMARY_CROUCHRIGHT_MOVE},
                {Animator.StringToHash(PRIMARY_CROUCHLEFT_IDLE), PRIMARY_CROUCHLEFT_IDLE},
                {Animator.StringToHash(PRIMARY_CROUCHLEFT_MOVE), PRIMARY_CROUCHLEFT_MOVE},
                {Animator.StringToHash(UPPERBODY_DEFAULT), UPPERBODY_DEFAULT},
                {Animator.StringToHash(SECONDARY_DEFAULT), SECONDARY_DEFAULT},
                {Animator.StringToHash(SECONDARY_DODGE), SECONDARY_DODGE},
                {Animator.StringToHash(SECONDARY_CROSS), SECONDARY_CROSS},
                {Animator.StringToHash(SECONDARY_REPULSE), SECONDARY_REPULSE},
            };
            return _tmpDict;
        }

        /// <summary>
        /// 初始化动作开始执行的回调
        /// </summary>
        public virtual Dictionary<string, AnimatorStateMsg> InitStartMsgMap()
        {
            // Both crouch idles send one message and both wall idles send another. Param is left
            // null.
            var _tmpDict = new Dictionary<string, AnimatorStateMsg>()
            {
                {PRIMARY_CROUCHLEFT_IDLE, new AnimatorStateMsg(){ Msg = A_PRIMARY_CROUCH_START} },
                {PRIMARY_CROUCHRIGHT_IDLE, new AnimatorStateMsg(){ Msg = A_PRIMARY_CROUCH_START} },
                {PRIMARY_WALLLEFT_IDLE, new AnimatorStateMsg(){ Msg = A_PRIMARY_WALL_START} },
                {PRIMARY_WALLRIGHT_IDLE, new AnimatorStateMsg(){ Msg = A_PRIMARY_WALL_START} },
            };
            return _tmpDict;
        }

        /// <summary>
        /// 初始化动作结束执行的回调
        /// </summary>
        public virtual Dictionary<string, AnimatorStateMsg> InitEndMsgMap()
        {
            // Only dodge and cross have end messages; the controller answers both by resetting
            // layer 3.
            var _tmpDict = new Dictionary<string, AnimatorStateMsg>()
            {
                {SECONDARY_DODGE, new AnimatorStateMsg(){ Msg = A_SECONDARY_DODGE_END} },
                {SECONDARY_CROSS, new AnimatorStateMsg(){ Msg = A_SECONDARY_CROSS_END} },
            };
            return _tmpDict;
        }

        #endregion 初始化映射
    }
}
