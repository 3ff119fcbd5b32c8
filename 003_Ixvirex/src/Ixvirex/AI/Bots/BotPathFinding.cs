/*
 * Steers a bot by moving a hidden target object that its AIPath agent follows. GoTo places that
 * target, enables the agent and starts a polling coroutine. The coroutine ends the move when the
 * agent reports the target reached, or when the bot has barely moved over a time window. Either
 * way it calls Reached, which runs Callback if one is set and otherwise shuts the agent down. A
 * second GoTo overload only asks the Seeker for a path between two points and hands the result to
 * a delegate, without moving the bot.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Ixvirex.AI.Bots
{
    public class BotPathFinding : MonoBehaviour
    {
        [SerializeField]
        private AIPath m_Agent;

        /// <summary>
        /// When set, arriving runs this and leaves the agent enabled. When null, arriving shuts the
        /// agent down.
        /// </summary>
        public System.Action Callback = null;

        private Seeker mSeeker;
        private GameObject mLockedObj;
        private Coroutine mDetectRoutine;

        [SerializeField]
        private int m_SkippedFrame = 1;

        [SerializeField]
        private float m_PokaYokeTime = 0.7f;

        [SerializeField]
        private float m_PokaYokeDistance = 0.5f;

        private void Awake()
        {
            // The target object lives under the path-finding root, not under the bot. It starts at
            // the agent's position, so the agent initially has no distance to cover.
            mLockedObj = new GameObject("LockedObj_");
            mLockedObj.transform.parent = AStarPathFindingMain.RootTransform;
            mLockedObj.transform.localScale = Vector3.one;
            mLockedObj.transform.localRotation = Quaternion.identity;
            mLockedObj.transform.position = m_Agent.transform.position;

            m_Agent.target = mLockedObj.transform;
            mSeeker = m_Agent.GetComponent<Seeker>();
        }

        private void OnDestroy()
        {
            // Destroyed explicitly because, as a separate object, it is not removed along with the
            // bot.
            if (mLockedObj != null)
            {
                Destroy(mLockedObj);
            }
        }

        public void Init(int _playerID)
        {
            mLockedObj.name = string.Format("LockedObj_{0}", _playerID);
        }

        public void SetParameter(float _speed, float _stoppingDistance)
        {
            m_Agent.speed = _speed;
            // The given stopping distance is applied as the agent's slowdown distance.
            m_Agent.slowdownDistance = _stoppingDistance;
        }

        public void Launch()
        {
            m_Agent.canSearch = true;
            m_Agent.canMove = true;
            m_Agent.enabled = true;
        }

        public void ShutDown()
        {
            // The coroutine is stopped only while the object is active. mDetectRoutine keeps its
            // old reference afterwards.
            if (gameObject.activeSelf && mDetectRoutine != null)
            {
                StopCoroutine(mDetectRoutine);
            }                

            if (m_Agent.enabled)
            {
                m_Agent.canSearch = false;
                m_Agent.canMove = false;
                m_Agent.enabled = false;
            }
        }

        public void GoTo(Vector3 _position)
        {
            // Stops any earlier polling so only one Detecting loop runs per bot.
            if(mDetectRoutine != null)
            {
                StopCoroutine(mDetectRoutine);
            }

            mLockedObj.transform.position = _position;

            Launch();
            mDetectRoutine = StartCoroutine(Detecting());
        }

        public void GoTo(Vector3 _startPosition, Vector3 _endPosition, OnPathDelegate _callback)
        {
            if (mSeeker == null)
            {
                DebugHelper.LogFormat("找不到Seeker, {0} to {1}", _startPosition, _endPosition);
                return;
            }

            mSeeker.StartPath(_startPosition, _endPosition, _callback);
        }

        public void MoveSpeedUpdate(float _speed)
        {
            // The speed is assigned only when it differs from the current value.
            if(m_Agent.speed != _speed)
            {
                m_Agent.speed = _speed;
            }
        }

        private void Reached()
        {
            if (Callback == null)
            {
                ShutDown();
            }
            else if (Callback != null)
            {
                Callback();
            }
        }

        private IEnumerator Detecting()
        {
            var lastPos = m_Agent.transform.position;
            var lastTime = Time.time;

            while (true)
            {
                // m_SkippedFrame 1 checks every frame and 2 every other frame. It must be at least
                // 1, or the while loop never yields.
                for (int i = 0; i < m_SkippedFrame; i++)
                {
                    yield return null;
                }

                if (m_Agent.TargetReached)
                {
                    Reached();
                    yield break;
                }

                // Once more than m_PokaYokeTime seconds have passed, the squared distance moved is
                // compared with the squared threshold. With the defaults 0.7 s and 0.5, moving 0.3
                // units (0.09 <= 0.25) counts as arrival. Moving farther resets the baseline
                // position and time.
                if (Time.time - lastTime > m_PokaYokeTime)
                {
                    if ((lastPos - m_Agent.transform.position).sqrMagnitude <= m_PokaYokeDistance * m_PokaYokeDistance)
                    {   //本來可通過判斷距離已經小於一定範圍來停止
                        //但還是會有誤判情形, 導致不停真實性
                        Reached();
                        yield break;
                    }
                    else
                    {
                        lastPos = m_Agent.transform.position;
                        lastTime = Time.time;
                    }
                }
            }
        }
    }
}
