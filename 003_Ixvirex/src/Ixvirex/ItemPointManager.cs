/*
 * Spawns one `MapItem` per Inspector-assigned `ItemPoint` when its Init_co runs. For each point it
 * takes the `SceneObject001` prefab from the already-loaded `effect/other_effect` bundle. It
 * instantiates the prefab at the point's position and rotation, tags it with the point ID, closes
 * it at once and registers it in ItemDict. SyncMapItem, SetItemOpen and SetItemClose then open or
 * close items by that ID, logging unknown IDs. Inited becomes true only after every point has been
 * handled.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Ixvirex
{
    public class ItemPointManager : SettingManagerBase
    {
        public const string ITEM_EFFECT_NAME = "SceneObject001";

        #region 託管實體
        static ItemPointManager mInstance = null;
        /// <summary>
        /// Never searches the scene. Before Awake or after OnDestroy it logs and returns null.
        /// </summary>
        public static ItemPointManager Instance
        {
            get
            {
                if (mInstance == null)
                {
                    DebugHelper.Log("找不到ItemPointManager實體");
                }

                return mInstance;
            }
        }
        #endregion

        #region 非公開成員
        bool mInited;
        [SerializeField]
        List<ItemPoint> m_ItemPointList = new List<ItemPoint>();
        #endregion

        #region 共用成員
        /// <summary>
        /// Keyed by `ItemPoint.ID`, and filled only by Init_co.
        /// </summary>
        public Dictionary<int, MapItem> ItemDict = new Dictionary<int, MapItem>();
        #endregion

        #region MonoBehaviour 實作
        void Awake()
        {
            mInstance = this;
        }

        void OnDestroy()
        {
            mInstance = null;
        }
        #endregion

        #region 由 WorldCollector 反射使用
        public override void CollectSetting(GameObject _worldRoot)
        {
        }
        #endregion

        #region ISettingManagerBase 實作
        public override IEnumerator Init_co()
        {
            // Cleared first, so Inited reads false while the loop is still spawning.
            mInited = false;

            foreach (var p in m_ItemPointList)
            {
                AssetBundle itemBundle;
                // The bundle is looked up again for each point. If it is missing, that point is
                // skipped with an error and the loop goes on.
                if (AssetMan.TryGetAsset("effect/other_effect", out itemBundle) && itemBundle != null)
                {
                    GameObject itemObj = itemBundle.LoadAsset(ITEM_EFFECT_NAME, typeof(GameObject)) as GameObject;

                    if (itemObj == null)
                    {
                        DebugHelper.LogErrorFormat("沒有對應的Asset物件：{0}", ITEM_EFFECT_NAME);
                        // A missing prefab ends the whole coroutine. Any remaining points get no
                        // item, and `mInited` stays false.
                        yield break;
                    }

                    Tools.ResetShaders(itemObj);

                    MapItem mapItem = itemObj.GetComponent<MapItem>();
                    // Instantiating the component clones the prefab's whole GameObject and returns
                    // the clone's `MapItem`.
                    mapItem = GameObject.Instantiate(mapItem, p.transform.position, p.transform.rotation) as MapItem;
                    mapItem.SetId(p.ID);
                    // Items start closed until a sync or open call arrives.
                    mapItem.CloseImmediate();

                    // When two points share an ID, the second item is still spawned but is not
                    // registered, so none of the methods below can reach it.
                    if (!ItemDict.ContainsKey(p.ID))
                    {
                        ItemDict.Add(p.ID, mapItem);
                    }
                }
                else
                {
                    DebugHelper.LogErrorFormat("沒有對應的AssetBundle：{0}", "effect/other_effect");
                }
            }

            mInited = true;
        }

        public override bool Inited
        {
            get { return mInited; }
        }

        /// <summary>
        /// Opening uses Open, but closing uses CloseImmediate, unlike SetItemClose, which calls
        /// Close with a time.
        /// </summary>
        public void SyncMapItem(int _id, bool _isOpen)
        {
            if (this.ItemDict.ContainsKey(_id))
            {
                if (_isOpen)
                {
                    this.ItemDict[_id].Open();
                }
                else
                {
                    this.ItemDict[_id].CloseImmediate();
                }
            }
            else
            {
                LoggerBase<Dean>.LogFormat("設定到不存在的Item : {0}", _id);
            }
        }

        public void SetItemOpen(int _id)
        {
            if (this.ItemDict.ContainsKey(_id))
            {
                this.ItemDict[_id].Open();
            }
            else
            {
                LoggerBase<Dean>.LogFormat("設定到不存在的Item : {0}", _id);
            }
        }

        /// <summary>
        /// `_sec` is passed to `MapItem.Close` unchanged, including its default of -1.
        /// </summary>
        public void SetItemClose(int _id, float _sec = -1)
        {
            if (this.ItemDict.ContainsKey(_id))
            {
                this.ItemDict[_id].Close(_sec);
            }
            else
            {
                LoggerBase<Dean>.LogFormat("設定到不存在的Item : {0}", _id);
            }
        }
        #endregion
    }
}
