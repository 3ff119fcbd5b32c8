/*
 * Base class for point managers. Subclasses supply GetPoint, and the shared code loads, shows and
 * hides points through it. On the first call for a point, LoadPointAsset makes it current and
 * loads the named prefab from the `objects` bundle. It instantiates the prefab onto the point and
 * calls the point's Init with the same arguments. Later calls for that point only make it visible
 * again. Init_co does nothing and Inited is always true, so WorldRoot never waits on a plain point
 * manager.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

namespace Ixvirex
{
    public class PointManager : SettingManagerBase
    {
        #region 非公開成員
        protected string mAssetType = "objects";
        /// <summary>
        /// Starts at 1, and LoadPointAsset overwrites it on every call.
        /// </summary>
        protected int mNowPoint = 1;
        #endregion

        #region 由 WorldCollector 反射使用
        public override void CollectSetting(GameObject _worldRoot)
        {
        }
        #endregion

        #region ISettingManagerBase 實作
        public override IEnumerator Init_co()
        {
            yield break;
        }

        public override bool Inited
        {
            get { return true; }
        }
        #endregion

        #region 共用函式
        /// <summary>
        /// `args[0]` must be the int point ID and `args[1]` the string asset name, or the casts
        /// throw. The whole array goes on to Init, where BasePoint reads `args[2]`.
        /// </summary>
        public IEnumerator LoadPointAsset(params object[] args)
        {
            int _pointID = (int)args[0];
            string _pointAssetName = (string)args[1];

            // The current point changes even if the lookup below fails.
            mNowPoint = _pointID;

            ModePoint point = GetPoint(mNowPoint);

            if (point == null)
            {
                yield break;
            }

            if (point.Inited)
            {
                point.SetVisible(true);
                yield break;
            }

            // Marked before the asynchronous load, so a second call arriving mid-load only shows
            // the point. The flag stays set if the load fails, and later calls then only show the
            // point.
            point.Inited = true;

            AssetBundle bundle = null;
            if (AssetMan.TryGetAsset(mAssetType, out bundle) && bundle != null)
            {
                AssetBundleRequest loadReq = bundle.LoadAssetAsync(_pointAssetName, typeof(GameObject));
                yield return loadReq;
                if (loadReq.asset == null)
                {
                    DebugHelper.LogErrorFormat("{0} 沒有對應的Asset物件：{1}", mAssetType, _pointAssetName);
                    yield break;
                }

                GameObject pointObj = Tools._GameObject.InstantiateTo(loadReq.asset as GameObject, point.gameObject);
                // The point ID is appended with two digits. Example: ID 3 adds `_03`.
                pointObj.name += "_" + point.ID.ToString("00");
                Tools.ResetShaders(pointObj);

                point.Init(args);
            }
            else
            {
                DebugHelper.LogErrorFormat("沒有對應的AssetBundle：{0}", mAssetType);
            }
        }

        public void HidePoint(int _pointID)
        {
            ModePoint point = GetPoint(_pointID);

            if (point != null)
            {
                point.SetVisible(false);
            }
        }

        #region public
        /// <summary>
        /// Returning null makes LoadPointAsset and HidePoint do nothing unless a subclass overrides
        /// this.
        /// </summary>
        public virtual ModePoint GetPoint(int _pointID)
        {
            return null;
        }
        #endregion
        #endregion
    }
}
