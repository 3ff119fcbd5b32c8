/*
 * Scene singleton that registers crouch zones by ID and lets other code look them up through
 * Table. Awake keeps the first instance and destroys duplicate components. Init_co registers each
 * non-null zone in mCrouchZoneList and then calls its Init, and Inited reports true only after
 * that loop. SetServerZoneID moves a zone to a new key, and CrouchZone.Init calls it during this
 * loop in single mode.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Ixvirex
{
    public class ZoneManager : SettingManagerBase
    {
        private static ZoneManager mInstance = null;

        public static ZoneManager Instance
        {
            get
            {
                return mInstance;
            }
        }

        [SerializeField]
        ZoneBase[] mCrouchZoneList;

        [SerializeField]
        AgainstZone[] mAgainstZoneList;

        bool mIsInit; // 外部檢測是否初始化完成

        //外部檢測 Damageable 直接查表
        Dictionary<int, ZoneBase> mTable;

        /// <summary>
        /// Created lazily, so lookups made before Init_co still get an empty table.
        /// </summary>
        public Dictionary<int, ZoneBase> Table
        {
            get
            {
                if (null == mTable)
                {
                    mTable = new Dictionary<int, ZoneBase>();
                }
                return mTable;
            }
        }

        public AgainstZone[] AgainstList
        {
            get
            {
                return mAgainstZoneList;
            }
        }

        public ZoneBase[] CrouchList
        {
            get
            {
                return mCrouchZoneList;
            }
        }

        private void Awake()
        {
            if (mInstance != null)
            {
                // Destroys only this duplicate component, not its GameObject.
                Object.DestroyImmediate(this);
            }
            else
            {
                mInstance = this;
            }
        }

        void OnDestroy()
        {
            if (mInstance == this)
            {
                mInstance = null;
            }
        }

        private void Update()
        {
        }

        //註冊到ZoneList中
        private void RegisterZone(int _ID, ZoneBase _zone)
        {
            // A duplicate ID is logged and the first zone keeps the key, but Init_co still
            // initializes the later zone.
            if (Table.ContainsKey(_ID))
            {
                DebugHelper.LogErrorFormat("Existed Zone ID : {0}", _ID);
                return;
            }
            Table.Add(_ID, _zone);
        }


        #region SettingManagerBase
        public override void CollectSetting(GameObject _worldRoot)
        {
            return;
        }

        public override IEnumerator Init_co()
        {
            if (null != mCrouchZoneList)
            {
                int Indx = 0;
                while (Indx < mCrouchZoneList.Length)
                {
                    if (mCrouchZoneList[Indx] != null)
                    {
                        // Registering before Init matters because CrouchZone.Init may call
                        // SetServerZoneID, which only moves IDs already in the table.
                        RegisterZone( mCrouchZoneList[Indx].ZoneID, mCrouchZoneList[Indx]);
                        mCrouchZoneList[Indx].Init();
                    }
                    Indx++;
                }
            }

            mIsInit = true; // 初始化完成

            yield break;
        }

        public void SetServerZoneID(int _newID, int _oldID)
        {
            // Unknown old IDs are ignored. For example, zone 12 re-keyed to 5003 is removed under
            // 12, added under 5003 and keeps RawID 12.
            if (Table.ContainsKey(_oldID))
            {
                ZoneBase zoneBase = Table[_oldID];
                                
                zoneBase.SetNewID(_newID, _oldID);

                Table.Remove(_oldID);
                Table.Add(_newID, zoneBase);
            }
        }

        public override bool Inited
        {
            get
            {
                return mIsInit; // 回傳是否初始化完成
            }
        }
        #endregion

    }
}
