/*
 * Scene singleton that holds the Inspector-assigned base points and finds them by point ID or by
 * record ID. `PointManager.LoadPointAsset` and `HidePoint` use the overridden GetPoint to load,
 * show or hide a point. ResetPoint returns every point to full HP and its unbroken state.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

namespace Ixvirex
{
    public class BasePointManager : PointManager
    {
        #region 託管實體
        static BasePointManager mInstance = null;
        /// <summary>
        /// If Awake has not run yet, Instance searches the scene. When nothing is found, it logs an
        /// exception with the current stack trace and returns null.
        /// </summary>
        public static BasePointManager Instance
        {
            get
            {
                if (mInstance == null)
                {
                    mInstance = FindObjectOfType(typeof(BasePointManager)) as BasePointManager;

                    if (mInstance == null)
                    {
                        string msg;
                        msg = string.Format("找不到 {0} 實體: {1}", typeof(BasePointManager), UnityEngine.StackTraceUtility.ExtractStackTrace());
                        DebugHelper.LogException(new Exception(msg));
                    }
                }

                return mInstance;
            }
        }

        /// <summary>
        /// Never searches the scene. It is true only after Awake, or after a successful search
        /// through Instance.
        /// </summary>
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
        [Tooltip("死鬥模式基地點")]
        [SerializeField]
        List<BasePoint> m_BasePointList = new List<BasePoint>();
        #endregion

        #region 公開函式
        public void ResetPoint()
        {
            for (int i = 0; i < m_BasePointList.Count; i++)
            {
                m_BasePointList[i].Reset();
            }
        }

        /// <summary>
        /// A linear search that returns the first match, and null without logging on a miss. A
        /// point not yet initialized with data has an RID of 0 and can match a request for 0.
        /// </summary>
        public BasePoint GetPointByRID(int _rid)
        {
            for (int i = 0; i < m_BasePointList.Count; i++)
            {
                if (_rid == m_BasePointList[i].RID)
                {
                    return m_BasePointList[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Unlike GetPointByRID, a miss here is logged as an error before returning null.
        /// </summary>
        public override ModePoint GetPoint(int _pointID)
        {
            for (int i = 0; i < m_BasePointList.Count; i++)
            {
                if (_pointID == m_BasePointList[i].ID)
                {
                    return m_BasePointList[i];
                }
            }

            DebugHelper.LogErrorFormat("找不到基地點 ID: {0}", _pointID);

            return null;
        }
        #endregion
    }
}
