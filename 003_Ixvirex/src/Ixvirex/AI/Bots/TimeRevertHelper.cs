/*
 * Records a bot character's position, rotation, HP and SP at a fixed interval and can later replay
 * that history backwards. Init links the helper to a CharacterAIData and subscribes to alive-state
 * changes. Launch starts the Record coroutine. Revert stops recording, trims the history and runs
 * Reversing, which freezes the player, eases the transform back through the stored poses, restores
 * the oldest stored HP and SP, unfreezes the player and fires TimeRevertCallback. Death stops both
 * coroutines and clears the history, and coming back alive restarts recording.
 */
using Ixvirex.AI.Bots;
using static Ixvirex.Skill_TimeRevert;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Ixvirex.AI.Bots
{
    public class TimeRevertHelper : MonoBehaviour
    {
        /// <summary>
        /// Invoked at the end of Reversing, but not reached when the position walk exits because
        /// the player died.
        /// </summary>
        public Action TimeRevertCallback;
        [SerializeField]
        private int m_MaxCount = 50;
        [SerializeField]
        private int m_RevertTotal = 40;
        [SerializeField]
        private float m_UpdateRate = 0.5f;
        [SerializeField]
        private float m_RevertDuration = 1.5f;

        /// <summary>
        /// Parallel to mTransInfoList: entry i of both lists comes from the same Record tick,
        /// oldest first, and both lists are always added to and trimmed together.
        /// </summary>
        private List<csEnergyRecord> mEnergyList = new List<csEnergyRecord>();
        private List<csTransRecord> mTransInfoList = new List<csTransRecord>();
        private CharacterAIData mPlayerData;
        private bool mIsInit = false;
        private Coroutine mRecordRoutine;
        private Coroutine mRevertRoutine;

        void OnDestroy()
        {
            // The event is static, so the handler must be removed here or it would keep being
            // called on this destroyed helper.
            CharacterStatus.Event_RoleAliveChanged -= Event_RoleAliveChanged;
        }

        public void Init(IBotData _playerData)
        {
            // The cast needs a CharacterAIData; any other IBotData leaves mPlayerData null.
            mPlayerData = _playerData as CharacterAIData;
            mIsInit = true;
            CharacterStatus.Event_RoleAliveChanged += Event_RoleAliveChanged;
        }

        public void Launch()
        {
            if(mIsInit)
            {
                mRecordRoutine = StartCoroutine(Record());
            }
        }

        public void Pause()
        {
            if(mRecordRoutine != null)
                StopCoroutine(mRecordRoutine);
        }

        public void ShutdownAndReset()
        {
            if(mRevertRoutine != null)
            {
                StopCoroutine(mRevertRoutine);
            }
            Pause();
            Reset();
        }

        public void Revert()
        {
            if(!mIsInit)
                return;

            // Recording stops first so the lists don't grow while Reversing walks them;
            // CheckDataSize then trims them to the kept size.
            Pause();
            CheckDataSize();
            mRevertRoutine = StartCoroutine(Reversing());
        }

        public void Reset()
        {
            mEnergyList.Clear();
            mTransInfoList.Clear();
        }

        private IEnumerator Record()
        {
            while(true)
            {
                // CharacterAIData scales Blood and Stamina by 100, so multiplying by 0.01 stores
                // them in their original scale. For example, Blood 0.8 reads as HP 80 and is
                // stored as 0.8, which Reversing passes straight to SetPlayerHP.
                float hp = mPlayerData.HP * 0.01f;
                float sp = mPlayerData.SP * 0.01f;
                csEnergyRecord energyInfo = new csEnergyRecord(hp, sp);
                csTransRecord transInfo = new csTransRecord(transform.position, transform.rotation);
                mEnergyList.Add(energyInfo);
                mTransInfoList.Add(transInfo);
                CheckDataSize();
                yield return new WaitForSeconds(m_UpdateRate);
            }
        }

        private IEnumerator Reversing()
        {
            CharacterStatus.Instance.SetPlayerFreeze(mPlayerData.RID, true);
            float duration = 0;
            // Walks the records from newest to oldest, easing toward each one in turn.
            for(int i=mTransInfoList.Count-1; i>=0; --i)
            {
                csTransRecord transData = mTransInfoList[i];
                Vector3 revertPos = transData.Pos;
                Quaternion revertRot = transData.Rot;
                while(true)
                {
                    if(!mPlayerData.IsAlive)
                        yield break;

                    // Once the budget is spent, this loop and the loop of every later record exit
                    // at once, so the walk ends wherever the transform is.
                    if(duration >= m_RevertDuration)
                    {
                        break;
                    }

                    // Each frame covers 15% of the remaining gap, so 10 units away becomes 8.5. A
                    // record counts as reached once the transform is within 0.5 units (squared
                    // distance under 0.25).
                    transform.position = Vector3.Lerp(transform.position, revertPos, 0.15f);
                    transform.rotation = Quaternion.Lerp(transform.rotation, revertRot, 0.15f);
                    if((transform.position - revertPos).sqrMagnitude < 0.25f)
                    {
                        break;
                    }
                    duration += Time.deltaTime;
                    yield return null;
                }
            }

            if(mPlayerData.IsAlive)
            {
                // HP and SP come from the oldest kept record, not from the record where the walk
                // stopped.
                csEnergyRecord energyData = mEnergyList[0];
                CharacterStatus statusMain = CharacterStatus.Instance;
                statusMain.SetPlayerHP(mPlayerData.RID, energyData.HP);
                statusMain.SetPlayerSP(mPlayerData.RID, energyData.SP);
            }

            CharacterStatus.Instance.SetPlayerFreeze(mPlayerData.RID, false);
            if(TimeRevertCallback != null)
                TimeRevertCallback();
        }

        private void CheckDataSize()
        {
            int count = mEnergyList.Count;
            if(count >= m_MaxCount)
            {
                // Removing count − m_RevertTotal from the front keeps the newest m_RevertTotal
                // entries; for example, 50 − 40 drops the oldest 10.
                int tempCount = count - m_RevertTotal;
                mEnergyList.RemoveRange(0, tempCount);
                mTransInfoList.RemoveRange(0, tempCount);
            }
        }

        /// <summary>
        /// Ignores events before Init and events for other players. DIED stops recording and
        /// reverting and clears the history; ALIVE starts a fresh Record routine.
        /// </summary>
        private void Event_RoleAliveChanged(int _playerID, CharacterStatus.PlayerStatus.AliveState _aliveStatus)
        {
            if(mPlayerData == null)
                return;

            if(mPlayerData.RID != _playerID)
                return;

            if(_aliveStatus == CharacterStatus.PlayerStatus.AliveState.DIED)
            {
                ShutdownAndReset();
            }
            else if(_aliveStatus == CharacterStatus.PlayerStatus.AliveState.ALIVE)
            {
                Launch();
            }
        }
    }
}
