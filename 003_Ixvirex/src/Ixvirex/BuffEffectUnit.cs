/*
 * Runs one buff instance on a spawned effect object. It builds its command list either from the
 * Buff table or from an SBuff message, then forwards Begin, periodic Exec, End, parameter updates
 * and destruction to each command. Init is shared by both Initial overloads and resets the tick
 * state from the table's interval. UpdateBuff must be called each decision frame to count down
 * Duration and the interval; commands only Exec on ticks in single mode. Begin also sets
 * visibility from m_Visible relative to the owner, and End restores activity before handing the
 * unit to the recycle callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Ixvirex
{
    /// <summary>
    /// Buff特效單元
    /// </summary>
    public class BuffEffectUnit : SpawnUnit
    {
        #region 委派
        /// <summary>
        /// 回收心跳(BuffEffectUnit _unit)
        /// </summary>
        public delegate void RecycleCallBack(BuffEffectUnit _unit);
        #endregion

		/// <summary>
		/// Every Transform under this object, inactive ones included, is gathered once on the first
		/// Init and used by SetLayer.
		/// </summary>
		private Transform[] mTranforms;

        /// <summary>
        /// 持續時間(UpdateBuff計時條件)
        /// </summary>
        public float Duration { get; set; }

        /// <summary>
        /// 玩家
        /// </summary>
        public int Owner { get; set; }

        /// <summary>
        /// 發送者
        /// </summary>
        public int Sender { get; set; }

        /// <summary>
        /// Buff編號
        /// </summary>
        public string BuffID { set; get; }

        /// <summary>
        /// 特效視覺顯示設定
        /// </summary>
        protected enum VisibleState
        {
            All = 0,
            Team = 1,
            Mine = 2,
            Enemy = 3
        }

        /// <summary>
        /// 特效視覺顯示表
        /// </summary>
        [SerializeField]
        protected VisibleState m_Visible;

        /// <summary>
        /// 指令單元清單
        /// </summary>
        private List<Ixvirex.Buff.BuffCommand> mCommandList = new List<Ixvirex.Buff.BuffCommand>();

        /// <summary>
        /// BUFF效果資料
        /// </summary>
        protected Data_Buff mBuffData;

        /// <summary>
        /// Buff特效顯示群組
        /// </summary>
        public int Group { get; set; }

        /// <summary>
        /// 可視性總開關
        /// </summary>
        public bool IsVisibled { get; set; }

        /// <summary>
        /// 執行進入時間戳
        /// </summary>
        public float Stamp { get; set; }

        /// <summary>
        /// 作用頻率
        /// </summary>
        private float Freq { get; set; }

        /// <summary>
        /// 用來做Update計數
        /// </summary>
        private float Elapsed { get; set; }

        protected override void OnDestroy()
        {
            // Lets commands release what they hold, such as event handlers, when this object is
            // destroyed.
            for (int i = 0; i < mCommandList.Count; i++)
            {
                if (mCommandList[i] != null)
                    mCommandList[i].OnDestroy();
            }
        }

        #region Initial
        /// <summary>
        /// Server端初始化用
        /// </summary>
        public void Initial(string _buffID)
        {
            // Stays null if the id is not in the table, which leaves the command list empty after
            // Init.
            Ixvirex.Buff.BuffCommand[] _buffCommands = null;

            var _data = Data.Buff[_buffID];

            if (_data != null)
            {
                // The table row holds four command slots of six parameters each; every loop over
                // the command list skips null entries.
                _buffCommands = new Ixvirex.Buff.BuffCommand[4];
                int[] _param = new int[]
                {
                    _data.指令1變數1, _data.指令1變數2, _data.指令1變數3,
                    _data.指令1變數4, _data.指令1變數5, _data.指令1變數6
                };

                _buffCommands[0] = Ixvirex.Buff.BuffCommandFactory.Factory_Client(this, _data.指令1編號, _param);

                _param = new int[]
                {
                    _data.指令2變數1, _data.指令2變數2, _data.指令2變數3,
                    _data.指令2變數4, _data.指令2變數5, _data.指令2變數6
                };
                _buffCommands[1] = Ixvirex.Buff.BuffCommandFactory.Factory_Client(this, _data.指令2編號, _param);

                _param = new int[]
                {
                    _data.指令3變數1, _data.指令3變數2, _data.指令3變數3,
                    _data.指令3變數4, _data.指令3變數5, _data.指令3變數6
                };
                _buffCommands[2] = Ixvirex.Buff.BuffCommandFactory.Factory_Client(this, _data.指令3編號, _param);

                _param = new int[]
                {
                    _data.指令4變數1, _data.指令4變數2, _data.指令4變數3,
                    _data.指令4變數4, _data.指令4變數5, _data.指令4變數6
                };
                _buffCommands[3] = Ixvirex.Buff.BuffCommandFactory.Factory_Client(this, _data.指令4編號, _param);
            }

            Init(_buffID, _buffCommands);
        }

        /// <summary>
        /// Client端初始化用
        /// </summary>
        public void Initial(SBuff _data)
        {
            Ixvirex.Buff.BuffCommand[] _buffCommands = null;

            if (_data.effects != null)
            {
                // Creates one command per effect entry, in message order; a null effects array
                // leaves the list empty.
                _buffCommands = new Ixvirex.Buff.BuffCommand[_data.effects.Length];

                for (int i = 0; i < _data.effects.Length; i++)
                {
                    _buffCommands[i] = Ixvirex.Buff.BuffCommandFactory.Factory_Server(this, _data.effects[i].cmd, _data.effects[i].args);
                }
            }

            Init(_data.id, _buffCommands);
        }

        /// <summary>
        /// 初始化
        /// </summary>
        private void Init(string _buffID, Ixvirex.Buff.BuffCommand[] _buffCommands)
        {
            // Cleared first so that calling Initial again replaces the previous commands instead
            // of adding to them.
            mCommandList.Clear();

            BuffID = _buffID;

            Freq = 0;
            Elapsed = 0;

            mBuffData = Data.Buff[_buffID];//讀取Buff效果表

            if (mBuffData != null)
            {
                if (mBuffData.作用間隔 != float.NaN)
                    Freq = Tools.TableTimeToSecend(mBuffData.作用間隔);

                // Elapsed starts at the full interval, so the first periodic Exec comes one
                // interval after the start rather than immediately.
                Elapsed = Freq;
                Group = mBuffData.特效顯示群組;

                // Negative groups from the table are clamped to 0.
                if (Group < 0)
                    Group = 0;
            }

            if (_buffCommands != null)
                mCommandList.AddRange(_buffCommands);

            if (mTranforms == null)
            {
                mTranforms = gameObject.GetComponentsInChildren<Transform>(true);
            }
        }
        #endregion

        #region DeltaTime
        /// <summary>
        /// 每個決策幀呼叫Buff作用(Server And Client)<private>
        /// </summary>
        public virtual void UpdateBuff(float _deltaTime, bool _isSingleMode)
        {
            // Duration counts down on every call, whether or not a tick fires, and can go below
            // zero.
            Duration -= _deltaTime;//作用結束時間一定要在此計算(client Gamelogic behavior 驅動依賴idle狀態)

            // A negative interval disables periodic Exec; an interval of 0 fires on every call,
            // because Elapsed drops below zero each time.
            if (0 <= Freq)//僅正數和為0需作作用
            {
                Elapsed -= _deltaTime;

                if (Elapsed <= 0)
                {
                    // Resets to the full interval rather than carrying the overshoot: with an
                    // interval of 1 and steps of 0.4, Elapsed goes 1, 0.6, 0.2, -0.2, fires, then
                    // returns to 1.
                    Elapsed = Freq;//循環作用間隔
                    
                    // Outside single mode the timers still run, but no command executes.
                    if (_isSingleMode)
                    {
                        for (int i = 0; i < mCommandList.Count; i++)
                        {
                            if (mCommandList[i] != null)
                                mCommandList[i].Exec();
                        }
                    }
                }
            }
        }
        #endregion

        #region Buff Status Control
        /// <summary>
        /// 開始
        /// </summary>
        public virtual void Begin()
        {
            // An exception in one command's Begin skips the remaining commands and CheckVisible,
            // and is only logged as a warning.
            try
            {
                for (int i = 0; i < mCommandList.Count; i++)
                {
                    if (mCommandList[i] != null)
                        mCommandList[i].Begin();
                }

                CheckVisible();
            }
            catch (Exception _exception)
            {
                DebugHelper.LogWarningFormat("BuffEffectUnit {0} Begin error: {1}", BuffID, _exception.StackTrace);
            }
        }

        /// <summary>
        /// Shows or hides the whole object based on how the owner relates to the local player: All
        /// always shows, Team shows for teammates, Mine only for the local player, and Enemy for
        /// non-teammates.
        /// </summary>
        protected void CheckVisible()
        {
            bool _IsVis = true;

            switch (m_Visible)
            {
                case VisibleState.All:
                    gameObject.SetActive(true);
                    break;
                case VisibleState.Team:
                    _IsVis = CharacterStatus.Instance.IsTeammate(Owner);
                    this.gameObject.SetActive(_IsVis);
                    break;
                case VisibleState.Mine:
                    _IsVis = CharacterStatus.IsMe(Owner);
                    this.gameObject.SetActive(_IsVis);
                    break;
                case VisibleState.Enemy:
                    _IsVis = !CharacterStatus.Instance.IsTeammate(Owner);
                    this.gameObject.SetActive(_IsVis);
					break;
                default:
                    break;
            }
        }
        /// <summary>
        /// 結束
        /// </summary>
        public virtual void End(RecycleCallBack _callback)
        {
            try
            {
                for (int i = 0; i < mCommandList.Count; i++)
                {
                    if (mCommandList[i] != null)
                        mCommandList[i].End();
                }
                // Reactivates an object hidden by CheckVisible before it is handed to the
                // callback.
                if (!gameObject.activeSelf)
                {
                    gameObject.SetActive(true);
                }
                // A null callback is allowed; FollowBuff passes null here and runs its own delayed
                // callback.
                if (_callback != null)
                    _callback(this);
            }
            catch (Exception _exception)
            {
                DebugHelper.LogWarningFormat("BuffEffectUnit {0} End error: {1}", BuffID, _exception.StackTrace);
            }
        }
        #endregion

        /// <summary>
        /// 搜尋指令
        /// </summary>
        private Ixvirex.Buff.BuffCommand FindCommand(int _cmdID)
        {
            for (int i = 0; i < mCommandList.Count; i++)
            {
                // Returns the first command with the id, so with duplicate ids only the first one
                // receives updates.
                if (mCommandList[i] != null && mCommandList[i].CommandID == _cmdID)
                    return mCommandList[i];
            }

            return null;
        }

        /// <summary>
        /// 更新指令資料
        /// </summary>
        public virtual void UpdateCmdData(SBuff _buffData)
        {
            if (_buffData.effects != null)
            {
                for (int i = 0; i < _buffData.effects.Length; i++)
                {
                    // Effects whose command id has no match are ignored; no command is created
                    // here.
                    Ixvirex.Buff.BuffCommand _cmd = FindCommand(_buffData.effects[i].cmd);

                    if (_cmd != null)
                        _cmd.UpdateParam(_buffData.effects[i].args);
                }
            }
        }

        /// <summary>
        /// 設定遊戲物件(含子物件)的當前Layer
        /// </summary>
        public void SetLayer(int _layer)
        {
            // Does nothing until Init has cached the transforms.
            if (mTranforms == null)
                return;

            for (int i = 0; i < mTranforms.Length; ++i)
            {
                mTranforms[i].gameObject.layer = _layer;
            }
        }
    }
}
