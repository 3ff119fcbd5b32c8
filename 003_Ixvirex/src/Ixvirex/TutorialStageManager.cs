/*
 * Holds the tutorial stage's inspector-assigned sensors, AI respawn points, restricted walls and
 * tip anchors. The sensor, wall and AI point methods take 1-based indexes and subtract one before
 * reading the arrays. Opening a sensor activates it and moves a single reused tip effect to it.
 * OpenAgainstTip spawns one tip effect per anchor. Sensors call DetectedSensorNotify, which passes
 * the sensor on to Event_Detected subscribers. Instance caches a scene search, and OnDestroy
 * clears the cache so that a later stage finds its own object.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Ixvirex
{
    public class TutorialStageManager : MonoBehaviour
    {
        private static TutorialStageManager mInstance;

        public static TutorialStageManager Instance
        {
            get
            {
                mInstance = mInstance ?? FindObjectOfType<TutorialStageManager>();
                return mInstance;
            }
        }

        /// <summary>
        /// Fires once per notification, which means on every physics step that a player stays in an
        /// open sensor.
        /// </summary>
        public event System.Action<TutorialSensor> Event_Detected;
        [SerializeField]
        TutorialSensor[] m_Sensors = new TutorialSensor[0];

        [SerializeField]
        Transform[] m_AIRespawnPoints = new Transform[0];

        [SerializeField]
        Transform m_MyRespwanPoint;

        [SerializeField]
        Transform m_MovedPoint;
        /// <summary>
        /// One tip effect is shared by all sensors, so only one sensor tip shows at a time.
        /// </summary>
        SpawnUnit mCurrentSensorTip;

        [SerializeField]
        GameObject[] m_RestrictedArea = new GameObject[0];

        [SerializeField]
        Transform[] m_AgainstPoints = new Transform[0];
        /// <summary>
        /// Holds the tips spawned by OpenAgainstTip so that CloseAgainstTip can despawn them.
        /// </summary>
        List<SpawnUnit> mAgainstTips = new List<SpawnUnit>();

        public Transform MyRespawnPoint
        {
            get { return m_MyRespwanPoint; }
        }

        void OnDestroy()
        {
            mInstance = null;
        }

        /// <summary>
        /// index必須從 1開始
        /// </summary>
        public void OpenSensor(int _index)
        {
            // Index 1 reads m_Sensors[0]; an index of 0 or past the end throws here.
            var sensor = m_Sensors[_index - 1];
            sensor.gameObject.SetActive(true);

            var tipPosition = sensor.transform.position;
            // Puts the tip at ground height y = 0, whatever the sensor's height.
            tipPosition.y = 0;
            var tipRotation = sensor.transform.rotation;
            // The first opening spawns the tip. Later openings move and respawn the same unit
            // instead of spawning another one.
            if (mCurrentSensorTip == null)
            {
                mCurrentSensorTip = SpawnManager.Instance.SpawnUnit("effect/other_effect", "EF_UI_Object002", tipPosition, tipRotation, null, 30);
            }
            else
            {
                mCurrentSensorTip.transform.position = tipPosition;
                mCurrentSensorTip.transform.rotation = tipRotation;
                mCurrentSensorTip.Respawn();
            }


        }

        /// <summary>
        /// index必須從 1開始
        /// </summary>
        public void CloseSensor(int _index)
        {
            // Despawns the shared tip whichever sensor it was last placed on.
            m_Sensors[_index - 1].gameObject.SetActive(false);
            if (mCurrentSensorTip != null)
            {
                mCurrentSensorTip.Despawn();
            }
        }

        public void CloseAllSensors()
        {
            for (int i = 0; i < m_Sensors.Length; i++)
            {
                m_Sensors[i].gameObject.SetActive(false);
            }
            if (mCurrentSensorTip != null)
            {
                mCurrentSensorTip.Despawn();
            }
        }

        /// <summary>
        /// An index beyond the array is logged and returns null; for example, index 5 with 4
        /// sensors gives null.
        /// </summary>
        public TutorialSensor GetSensor(int _index)
        {
            if (IsSensorIndexOutOfRange(_index))
            {
                return null;
            }
            return m_Sensors[_index - 1];
        }

        public void OpenAgainstTip()
        {
            // Each call spawns a new tip at every anchor and appends it to mAgainstTips.
            for (int i = 0; i < m_AgainstPoints.Length; i++)
            {
                var targetPoint = m_AgainstPoints[i];
                var tip = SpawnManager.Instance.SpawnUnit("effect/other_effect", "EF_UI_Object002", targetPoint.position, targetPoint.rotation, null, 30);
                mAgainstTips.Add(tip);
            }
        }

        public void CloseAgainstTip()
        {
            // The tips are despawned but stay in the list, so a later OpenAgainstTip adds further
            // entries.
            for (int i = 0; i < mAgainstTips.Count; i++)
            {
                mAgainstTips[i].Despawn();
            }
        }

        public Vector3 GetMovedTargetPoint()
        {
            return m_MovedPoint.position;
        }

        public void OpenRestrictedArea(int _index)
        {
            // Rejects zero, negative values and anything past the length, so indexes 1 to Length
            // map to array slots 0 to Length-1.
            if (_index <= 0 || _index > m_RestrictedArea.Length || m_RestrictedArea.Length == 0)
            {
                DebugHelper.LogErrorFormat("透明擋牆不存在: {0}", _index);
                return;
            }
            m_RestrictedArea[_index - 1].SetActive(true);
        }

        public void CloseRestrictedArea(int _index)
        {
            if (_index <= 0 || _index > m_RestrictedArea.Length || m_RestrictedArea.Length == 0)
            {
                DebugHelper.LogErrorFormat("透明擋牆不存在: {0}", _index);
                return;
            }
            m_RestrictedArea[_index - 1].SetActive(false);
        }

        public void DetectedSensorNotify(TutorialSensor _sensor)
        {
            if (Event_Detected != null)
            {
                Event_Detected(_sensor);
            }
        }

        #region private
        bool IsSensorIndexOutOfRange(int _index)
        {
            if (_index > m_Sensors.Length)
            {
                DebugHelper.LogErrorFormat("教學專用碰撞區編號不符:{0}, 總數:{1}", _index, m_Sensors.Length);
                return true;
            }
            return false;
        }
        #endregion

        /// <summary>
        /// Only the upper bound is checked; index 1 returns the first point.
        /// </summary>
        public Transform GetAIRespawnPoint(int _index)
        {
            if (_index > m_AIRespawnPoints.Length)
            {
                DebugHelper.LogErrorFormat("教學專用AI重生點編號不符:{0}, 總數:{1}", _index, m_AIRespawnPoints.Length);
                return null;
            }
            return m_AIRespawnPoints[_index - 1];
        }
    }
}
