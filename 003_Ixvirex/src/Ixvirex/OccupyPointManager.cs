/*
 * Scene singleton that holds the Inspector-assigned capture points and finds them by ID. The
 * current point is the inherited `mNowPoint`, which LoadPointAsset sets. GetNowPoint and
 * ActivePoint both work on that point, and ActivePoint passes a team to the point's Active.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

namespace Ixvirex
{
    public class OccupyPointManager : PointManager
    {
        #region 託管實體
        static OccupyPointManager mInstance = null;
        /// <summary>
        /// If Awake has not run yet, Instance searches the scene. When nothing is found, it logs an
        /// exception with the stack trace and returns null.
        /// </summary>
        public static OccupyPointManager Instance
        {
            get
            {
                if (mInstance == null)
                {
                    mInstance = FindObjectOfType(typeof(OccupyPointManager)) as OccupyPointManager;

                    if (mInstance == null)
                    {
                        string msg;
                        msg = string.Format("找不到 {0} 實體: {1}", typeof(OccupyPointManager), UnityEngine.StackTraceUtility.ExtractStackTrace());
                        DebugHelper.LogException(new Exception(msg));
                    }
                }

                return mInstance;
            }
        }

        public static bool IsExists
        {
            get
            {
                return mInstance != null;
            }
        }
        #endregion

        #region MonoBehaviour
        void Awake()
        {
            mInstance = this;
        }

        void OnDestroy()
        {
            mInstance = null;
        }
        #endregion

        #region 非公開成員
        [SerializeField]
        List<OccupyPoint> m_OccupyPointList = new List<OccupyPoint>();
        #endregion

        #region 公開函式
        public override ModePoint GetPoint(int _pointID)
        {
            for (int i = 0; i < m_OccupyPointList.Count; i++)
            {
                if (_pointID == m_OccupyPointList[i].ID)
                {
                    return m_OccupyPointList[i];
                }
            }

            DebugHelper.LogErrorFormat("找不到佔領點 ID: {0}", _pointID);

            return null;
        }

        /// <summary>
        /// `mNowPoint` stays 1 until LoadPointAsset changes it. A missing point is logged by
        /// GetPoint and returned as null.
        /// </summary>
        public OccupyPoint GetNowPoint()
        {
            return GetPoint(mNowPoint) as OccupyPoint;
        }

        /// <summary>
        /// If the current point is not found, the error is logged and nothing else happens.
        /// </summary>
        public void ActivePoint(int _teamID)
        {
            OccupyPoint op = GetPoint(mNowPoint) as OccupyPoint;
            if (op != null)
            {
                op.Active(_teamID);
            }
        }
        #endregion
    }
}
