/*
 * Queues kill broadcasts and warnings and shows them as a stacked feed of at most DisplayCount
 * entries. Kill events and PlayWarning take an entry from the nested pool and enqueue it, and
 * PlayNextMessage starts one entry at a time. After a pause, RefreshList_co trims the oldest
 * entries, slides every visible entry to its row and waits for the newest to finish scaling before
 * starting the next. Entries leave through Hide, and their Event_OnDone removes them from the
 * visible list and returns them to the pool. A timer hides all visible entries after AutoClearTime
 * seconds.
 */
using System.Collections;
using System.Collections.Generic;
using EnhancedUI;
using System;
using UnityEngine;

namespace Ixvirex
{
    public class BattleMessageManager : MonoBehaviour
    {
        private const int DisplayCount = 5;
        private const float ScaleStayDuration = 1f;
        private const float AutoClearTime = 5;

        [SerializeField]
        private PoolMan m_PoolMan;

        private bool mIsPlaying = false;
        private SmallList<IBattleMessage> mPlayingList = new SmallList<IBattleMessage>();
        private Queue<IBattleMessage> mWaitMsgQueue = new Queue<IBattleMessage>();
        private SimpleTimer mClearTimer = new SimpleTimer();
        
        #region UI
        [SerializeField]
        private float m_LineHeight = 60;
        #endregion

        private void Awake()
        {
            CharacterStatus.Event_BroadCastKill += OnReceiveKillBoardcast;
            mClearTimer.SetIntervalTime(AutoClearTime);
            mClearTimer.SetIntervalEvent(ClearAllMsg);
            GameLogic.Instance.Event_OnStep += Instance_Event_OnStep;
        }
        void Instance_Event_OnStep(GameLogic _logic)
        {
            if (_logic.CurrentStep == GameLogic.Step.GameBegin)
            {
                // Removing and then re-adding leaves the handler subscribed after GameBegin, so
                // the GameOver branch can still run.
                GameLogic.Instance.Event_OnStep -= Instance_Event_OnStep;
                GameLogic.Instance.Event_OnStep += Instance_Event_OnStep;
            }
            else if (_logic.CurrentStep == GameLogic.Step.GameOver)
            {
                GameLogic.Instance.Event_OnStep -= Instance_Event_OnStep;
                CharacterStatus.Event_BroadCastKill -= OnReceiveKillBoardcast;
                // Stops any running RefreshList_co, so no further queued entries are shown after
                // the game ends.
                StopAllCoroutines();
            }
        }
        private void Start()
        {
            var objs = new List<object>();
            // Prewarms the pool with DisplayCount + 1 (6) entries of each kind. Each one is hidden
            // at once, so that when its fade ends, Event_OnDone hands it back to the pool through
            // Msg_Event_OnDone.
            for (int i = 0, cnt = DisplayCount + 1; i < cnt; i++)
            {
                objs.Add(m_PoolMan.Get<BattleMessage>());
                objs.Add(m_PoolMan.Get<BattleMessage_Warning>());
            }

            for (int i = 0; i < objs.Count; i++)
            {
                var m = objs[i] as IBattleMessage;
                m.Event_OnDone += Msg_Event_OnDone;
                m.Hide();
            }
        }

        private void OnDestroy()
        {
            CharacterStatus.Event_BroadCastKill -= OnReceiveKillBoardcast;
            if (GameLogic.Instance != null)
            {
                GameLogic.Instance.Event_OnStep -= Instance_Event_OnStep;
            }
        }
        private void FixedUpdate()
        {
            if (mClearTimer.IsActive)
            {
                mClearTimer.AddTime(Time.fixedDeltaTime);
            }
        }

        private void OnReceiveKillBoardcast(int _victim, int _murderer, KillType[] killTypes)
        {
            // The event passes the victim first and the murderer second. One entry is queued per
            // kill type, so a single kill can produce several lines.
            for (int index = 0; index < killTypes.Length; ++index)
            {
                PlayStandard(_murderer, _victim, killTypes[index]);
            }
        }

        private void PlayStandard(int _murderer, int _victim, KillType _killType)
        {
            var msg = m_PoolMan.Get<BattleMessage>();
            msg.Set(_murderer, _victim, _killType);
            Play(msg);
        }
        public void PlayWarning(string _msg)
        {
            var warmTipMsg = m_PoolMan.Get<BattleMessage_Warning>();
            warmTipMsg.Set(_msg);
            Play(warmTipMsg);
        }

        private void Play(IBattleMessage _msg)
        {
            // The handler is subscribed on each play and removed in Msg_Event_OnDone, so an entry
            // holds one subscription while it is in use.
            _msg.Event_OnDone += Msg_Event_OnDone;
            mWaitMsgQueue.Enqueue(_msg);

            // mIsPlaying stays true while a RefreshList_co chain runs. That chain dequeues the
            // remaining messages itself, so only one chain exists at a time.
            if (mIsPlaying)
                return;

            PlayNextMessage();
        }

        private void PlayNextMessage()
        {
            mIsPlaying = true;
            mClearTimer.Initial();
            var msg = mWaitMsgQueue.Dequeue();
            // New entries start one row below the bottom visible row; with the default 60 line
            // height that is y = -300.
            msg.SetStartPos(m_LineHeight * DisplayCount  * -1);
            msg.Play();
            mPlayingList.Add(msg);
            StartCoroutine(RefreshList_co());
        }

        private IEnumerator RefreshList_co()
        {
            yield return new WaitForSeconds(ScaleStayDuration);
            // The new entry is already in the list, so with five visible entries plus the new one,
            // the oldest is removed and faded out.
            while (mPlayingList.Count > DisplayCount)
            {
                HideFirstMsg();
            }

            for (int i = 0; i < mPlayingList.Count; i++)
            {
                // The row for index i sits at y = -(DisplayCount - Count + i) * m_LineHeight. With
                // 5 entries at 60 per line, the oldest goes to 0 and the newest to -240. With 3
                // entries they take -120, -180 and -240, so the newest always lands on the bottom
                // row.
                float targetPos = (DisplayCount - mPlayingList.Count + i)  * m_LineHeight * -1;
                mPlayingList[i].PlayMoveUpAnim(targetPos);
                if (i == mPlayingList.Count -1)
                {
                    // Only the newest entry is waited on, so the next message starts after its 0.5
                    // s shrink to normal scale.
                    yield return mPlayingList[i].PlayScaleAnim();
                }
            }
            if (mWaitMsgQueue.Count > 0)
            {
                PlayNextMessage();
            }
            else
            {
                mIsPlaying = false;
            }
        }

        private void HideFirstMsg()
        {
            var firstMsg = mPlayingList.RemoveStart(); 
            // The removed entry slides to one line above the top row while it fades.
            firstMsg.PlayMoveUpAnim(m_LineHeight);
            firstMsg.Hide();
        }

        private void ClearAllMsg()
        {
            // Hide only starts a fade; removal from mPlayingList happens later in
            // Msg_Event_OnDone, so the list is not changed during this loop.
            for (int i = 0; i < mPlayingList.Count; i++)
            {
                mPlayingList[i].PlayMoveUpAnim(m_LineHeight);
                mPlayingList[i].Hide();
            }
        }

        private void Msg_Event_OnDone(IBattleMessage _msg)
        {
            _msg.Event_OnDone -= Msg_Event_OnDone;
            mPlayingList.Remove(_msg);
            m_PoolMan.Recycle(_msg);
        }




        [Serializable]
        class PoolMan
        {
            /// <summary>
            /// Holds idle instances per concrete type. Only the two message types are registered,
            /// so Get for any other T throws from the dictionary indexer.
            /// </summary>
            public Dictionary<Type, Queue<object>> mIdle = new Dictionary<Type, Queue<object>>();
            private Type mType_Standard = typeof(BattleMessage);
            private Type mType_Warning = typeof(BattleMessage_Warning);

            
            [SerializeField]
            private BattleMessage m_StandardSample;
            [SerializeField]
            private BattleMessage_Warning m_WarningSample;
           
            [SerializeField]
            private GameObject m_MsgRoot;



            public PoolMan()
            {
                mIdle[mType_Standard] = new Queue<object>();
                mIdle[mType_Warning] = new Queue<object>();
            }

            public T Get<T>() where T : MonoBehaviour, IBattleMessage
            {
                var type = typeof(T);

                var queue = mIdle[type];
                object obj = null;

                // Reuses an idle instance when one exists; otherwise it clones the matching sample
                // under m_MsgRoot.
                if (queue.Count > 0)
                {
                    obj = queue.Dequeue();
                }
                else if (type.Equals(mType_Standard))
                {
                    obj = m_StandardSample.CloneTo(m_MsgRoot);
                }
                else if (type.Equals(mType_Warning))
                {
                    obj = m_WarningSample.CloneTo(m_MsgRoot);
                }
                return obj as T;
            }

            public void Recycle(IBattleMessage _obj)
            {
                _obj.gameObject.name = "re";
                
                var type = _obj.GetType();
                Queue<object> queue;
                if (mIdle.TryGetValue(type, out queue))
                {
                    queue.Enqueue(_obj);
                }
            }
        }
    }
}
