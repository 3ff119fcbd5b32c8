/*
 * Sets up the A* pathfinding object for a map when none is active. Create is a coroutine: it loads
 * the prefab asynchronously through Res, instantiates it at the origin, stores its transform in
 * RootTransform, and loads the graph from a TextAsset found in the map's asset bundle through
 * AssetMan. The bundle and asset names both come from the map ID, so they must match how the
 * bundles were built.
 */
using UnityEngine;
using System.Collections;

namespace Ixvirex
{
    public class AStarPathFindingMain
    {
        private const string PREFAB_PATH = "Prefabs/AI/AStarPathFinder";

        public static Transform RootTransform { get; private set; }

        public AStarPathFindingMain()
        {
        }

        public static string GetBundleFullName(string _mapID)
        {
            // Map ID 12 gives bundle pathfinding/astar_12, with asset astar_12 inside.
            return string.Format("pathfinding/{0}", GetBundleFileName(_mapID));
        }

        private static string GetBundleFileName(string _mapID)
        {
            return string.Format("astar_{0}", _mapID);
        }

        public static IEnumerator Create(string _mapID)
        {            
            //如果已創建
            if (AstarPath.active != null)
            {
                // An already active AstarPath makes the call do nothing.
                yield break;
            }

            var loadReq = Res.LoadAsyc<GameObject>(PREFAB_PATH);
            yield return loadReq;

            if (loadReq.isDone && loadReq.asset != null)
            {
                var tempPrefab = loadReq.asset as GameObject;
                var tempObj = Object.Instantiate(tempPrefab, Vector3.zero, Quaternion.identity) as GameObject;
                tempObj.name = "A* Path Finder";
                tempObj.transform.localScale = Vector3.one;
                tempObj.transform.localPosition = Vector3.zero;
                tempObj.transform.localRotation = Quaternion.identity;
                RootTransform = tempObj.transform;

                AstarPath main = tempObj.GetComponent<AstarPath>();
                //讀取角色尋路點
                main.astarData.file_cachedStartup = GetResource(_mapID);
                main.astarData.LoadFromCache();
            }
            else
            {
                // On failure RootTransform keeps its previous value.
                DebugHelper.LogErrorFormat("讀取尋路Prefab失敗: {0}", PREFAB_PATH);
            }
        }

        private static TextAsset GetResource(string _mapID)
        {
            AssetBundle loadBundle;
            var fileName = GetBundleFileName(_mapID);
            if (AssetMan.TryGetAsset(GetBundleFullName(_mapID), out loadBundle) &&
                loadBundle != null)
            {
                // The asset inside the bundle is looked up by the file name without the
                // pathfinding/ prefix.
                var tempTxt = loadBundle.LoadAsset(fileName, typeof(TextAsset)) as TextAsset;
                if (tempTxt != null) return tempTxt;
            }
            DebugHelper.LogErrorFormat("尋路資訊讀取失敗 {0}", fileName);
            return null;
        }
    }
}
