/*
 * Scene singleton that hands out team spawn transforms and sets up the team safe areas. Instance
 * falls back to a scene search if Awake has not registered an instance yet, and logs an exception
 * when none exists. IsExists checks without searching. Both spawn lookups read the team 1 list for
 * team 1 and the team 2 list for every other team. They then call SetTeamInfo on all safe areas
 * when the player is maintained locally. SafeArea calls SetAllWallPass back to close its team's
 * walls. The SettingManagerBase hooks do nothing, and Inited always reports true.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Ixvirex
{
    public class SpawnPointManager : SettingManagerBase
    {
        private static SpawnPointManager mInstance = null;

        public static SpawnPointManager Instance
        {
            get
            {
                if (mInstance == null)
                {
                    // A missing manager is logged, but null is still returned to the caller.
                    mInstance = (SpawnPointManager)UnityEngine.Object.FindObjectOfType(typeof(SpawnPointManager));
                    if (mInstance == null)
                    {
                        string errMsg = string.Format("找不到 {0} 實體: {1}", typeof(SpawnPointManager), StackTraceUtility.ExtractStackTrace());
                        DebugHelper.LogException(new System.Exception(errMsg));
                    }
                }
                return mInstance;
            }
        }

        [SerializeField]
        List<Transform> m_Team1List = null;

        [SerializeField]
        List<Transform> m_Team2List = null;

        [Tooltip("亂鬥重生點")]
        [SerializeField]
        List<Transform> m_RiotList = null;

        [SerializeField]
        List<SafeArea> m_Team1SafeArea = null;

        [SerializeField]
        List<SafeArea> m_Team2SafeArea = null;

        public static bool IsExists
        {
            get
            {
                return mInstance != null;
            }
        }

        void Awake()
        {
            mInstance = this;
        }

        void Start()
        {
            // The riot spawn list is only checked in the mixing fight mode, and nothing else in
            // this class reads it.
            if (ClientData.Instance.GameRoom.GameMode == GameMode.MixingFighting)
            {
                if (m_RiotList == null || m_RiotList.Count == 0)
                {
                    DebugHelper.LogErrorFormat("地圖[{0}]沒有設定亂鬥模式重生點", ClientData.Instance.GameRoom.Map);
                }
            }
        }

        void OnDestroy()
        {
            mInstance = null;
        }

        /// <summary>
        /// 回傳隨機虛擬群組出生點
        /// </summary>
        public Transform GetSpawnPoint_Cube(int _playerID, bool _isRandomPoint = true)
        {
            GameRoleData playerData = null;
            ClientData.Instance.GameRoom.RoleInfo.TryGetValue(_playerID, out playerData);
            // An unknown player ID returns null instead of throwing.
            if (playerData == null)
            {
                return null;
            }
            return GetSpawnPoint_Cube(_playerID, playerData.Team, _isRandomPoint);
        }

        /// <summary>
        /// 回傳隨機虛擬群組出生點
        /// </summary>
        public Transform GetSpawnPoint_Cube(int _playerID, int _playerTeam, bool _isRandomPoint = true)
        {
            Transform resultPoint = null;
            // The player ID modulo 4 gives a stable slot that is clamped to the last index when
            // the list is shorter. For example, ID 7 gives slot 3, and with 2 points that becomes
            // index 1.
            int uniqueID = _playerID % 4;
            if (_playerTeam == 1)
            {
                int index = 0;
                if (_isRandomPoint)
                {
                    // The integer Random.Range excludes the maximum, so the index stays within 0
                    // to Count-1. An empty list still leaves index 0, and reading it throws.
                    index = UnityEngine.Random.Range(0, m_Team1List.Count);
                }
                else
                {
                    int roopMaxIndex = m_Team1List.Count - 1;
                    index = uniqueID > roopMaxIndex ? roopMaxIndex : uniqueID;
                }
                resultPoint = m_Team1List[index];
            }
            else
            {
                int index = 0;
                if (_isRandomPoint)
                {
                    index = UnityEngine.Random.Range(0, m_Team2List.Count);
                }
                else
                {
                    int roopMaxIndex = m_Team2List.Count - 1;
                    index = uniqueID > roopMaxIndex ? roopMaxIndex : uniqueID;
                }
                resultPoint = m_Team2List[index];
            }

            // Every call reapplies the team info to all safe areas of both teams, skipping null
            // entries.
            if(GameLogic.IsMaintainByMine(_playerID))
            {
                foreach (var area in m_Team1SafeArea)
                {
                    if (area != null)
                        area.SetTeamInfo(1);
                }
                foreach (var area in m_Team2SafeArea)
                {
                    if (area != null)
                        area.SetTeamInfo(2);
                }
            }

            return resultPoint;
        }

        /// <summary>
        /// 回傳不會發生重複的虛擬群組的出生點
        /// </summary>
        public Transform GetUnrepeatableSpawnPoint_Cube(int _playerID, int _index)
        {
            // Uses the indexer, so an unknown player ID throws KeyNotFoundException instead of
            // returning null.
            int playerTeam = ClientData.Instance.GameRoom.RoleInfo[_playerID].Team;
            return GetUnrepeatableSpawnPoint_Cube(_playerID, playerTeam, _index);
        }

        public Transform GetUnrepeatableSpawnPoint_Cube(int _playerID, int _playerTeam, int _index)
        {
            Transform resultPoint = null;
            if (_playerTeam == 1)
            {
                int index = _index;
                // An index past the end is logged and clamped to the last point; for example,
                // index 5 with 4 points uses index 3. The caller must pass an index of 0 or more.
                if (_index + 1 > m_Team1List.Count)
                {
                    index = m_Team1List.Count - 1;
                    DebugHelper.LogErrorFormat("重生點不足,數量:{0}, 序號:{1}", m_Team1List.Count, _index);
                }
                resultPoint = m_Team1List[index];
            }
            else
            {
                int index = _index;
                if (_index + 1 > m_Team2List.Count)
                {
                    index = m_Team2List.Count - 1;
                    DebugHelper.LogErrorFormat("重生點不足,數量:{0}, 序號:{1}", m_Team2List.Count, _index);
                }
                resultPoint = m_Team2List[index];
            }

            if (GameLogic.IsMaintainByMine(_playerID))
            {
                foreach (var area in m_Team1SafeArea)
                {
                    if (area != null)
                        area.SetTeamInfo(1);
                }
                foreach (var area in m_Team2SafeArea)
                {
                    if (area != null)
                        area.SetTeamInfo(2);
                }
            }

            return resultPoint;
        }

        public void SetAllWallPass(int _team, bool _canPass)
        {
            // Team numbers other than 1 or 2 keep this empty list, so the loop changes nothing.
            var areaList = new List<SafeArea>();
            switch (_team)
            {
                case 1:
                    areaList = m_Team1SafeArea;
                    break;
                case 2:
                    areaList = m_Team2SafeArea;
                    break;
            }
            foreach (var area in areaList)
            {
                area.SetWallPass(_canPass);
            }
        }

        #region SettingManagerBase
        /// <summary>
        /// No settings need to be collected and there is no asynchronous setup, so the manager
        /// counts as initialized at once.
        /// </summary>
        public override void CollectSetting(GameObject _worldRoot)
        {
            return;
        }

        public override IEnumerator Init_co()
        {
            yield break;
        }

        public override bool Inited
        {
            get
            {
                return true;
            }
        }
        #endregion

    }
}
