/*
 * Sets up the invisible fences that send players back. During Init_co, each assigned box collider
 * is made a trigger and given a `Transporter` component. That component's trigger moves the local
 * player's frame to a spawn point. Null entries are skipped, and Inited becomes true once every
 * sensor has been set up.
 */
using UnityEngine;
using System.Collections;

namespace Ixvirex
{
    /// <summary>
    /// 用在3V3飛嘌地圖檔
    /// 
    /// the mgr of lobby portal, for role to go back to lobby by bumping into invisble fence
    /// </summary>
    public class TransporterManager : SettingManagerBase
    {
        [SerializeField]
        BoxCollider[] m_TransporterSensors;

        bool mInited;

        #region 由 WorldCollector 反射使用
        public override void CollectSetting(GameObject _worldRoot)
        {
        }
        #endregion

        #region ISettingManagerBase 實作
        override public IEnumerator Init_co()
        {
            // With no array assigned, the coroutine ends before `mInited` is touched, so Inited
            // keeps its earlier value.
            if (m_TransporterSensors == null)
            {
                DebugHelper.LogErrorFormat("{0}沒有設定TransporterSensors", this.gameObject.name);
                yield break;
            }

            // restore
            mInited = false;

            // member local
            for (int i = 0; i < m_TransporterSensors.Length; i++)
            {
                var sensor = m_TransporterSensors[i];
                if (sensor == null)
                {
                    continue;
                }

                // The collider must be a trigger for the `Transporter`'s OnTriggerEnter to fire.
                sensor.isTrigger = true;

                var transporter = sensor.GetComponent<Transporter>();
                if (transporter == null)
                {
                    // Adding the component only when it is missing keeps repeated Init_co runs
                    // from stacking duplicates.
                    transporter = sensor.gameObject.AddComponent<Transporter>();
                }

            }

            mInited = true;
        }

        override public bool Inited
        {
            get { return mInited; }
        }
        #endregion
    }
}
