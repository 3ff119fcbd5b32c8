/*
 * Runs the escort variant of MultiPlay. It loads its UI after the base startup and, on each
 * game-begin message, starts a coroutine that spawns the escort target. The spawn first waits for
 * an asset bundle to load, then instantiates a container prefab from Resources. It then places the
 * bundle's model inside that container and links the container's EscortTargetController to the
 * model's effect component.
 */
namespace Ixvirex
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    internal sealed class EscortMode : MultiPlay
    {
        private Dictionary<string, EscortModeObstacleUnit> ObstacleDict;

        private const string ESCORT_UI_PATH = "";

        private const string ESCORT_TARGET_PREFAB_PATH = "";

        public EscortMode()
        {
        }

        protected override void Awake()
        {
            base.Awake();
            // This handler runs alongside MultiPlay's own game-begin handler, which is subscribed
            // in Init_co; the removal in OnDestroy mirrors this subscription.
            ClientData.Instance.Socket_GameBegin += new Action<SGameBegin>(this.OnGameBegin);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            ClientData.Instance.Socket_GameBegin -= new Action<SGameBegin>(this.OnGameBegin);
        }

        private void OnGameBegin(SGameBegin _data)
        {
            // Each game-begin message starts a new coroutine, and each run instantiates its own
            // target.
            base.StartCoroutine(CreateEscortTarget_co());
        }

        public override IEnumerator Start_co()
        {
            yield return base.StartCoroutine(base.Start_co());
            this.LoadModeUI();
            yield break;
        }

        public static IEnumerator CreateEscortTarget_co()
        {
            bool isLoadPreloadSuc = false;
            AssetMan.csBundleList loadList = new AssetMan.csBundleList("specfic_mode_object");
            // The callback only flips the flag; the loaded unit it receives is not read.
            loadList.Add("specfic_mode_object/escort_target_01", delegate (AssetMan.csLoadUnit _unit) {
                isLoadPreloadSuc = true;
            }, true);
            loadList.StartLoad();
            // Polls once per frame with no timeout: the coroutine waits as long as the load
            // callback has not fired.
            while (!isLoadPreloadSuc)
            {
                yield return null;
            }
            ResourceRequest req = Res.LoadAsyc<GameObject>("Prefabs/EscortTargetPrefab");
            yield return req;
            GameObject target = Instantiate(req.asset) as GameObject;
            // The container is placed at (0, -200, 0) with identity rotation.
            target.transform.position = new Vector3(0f, -200f, 0f);
            target.transform.rotation = Quaternion.identity;
            // Waits one frame before looking up the bundle loaded above.
            yield return null;
            string assetName = "specfic_mode_object/escort_target_01";
            AssetBundle bundle;
            // If the bundle lookup fails, the container stays without a model and nothing is
            // logged.
            if (AssetMan.TryGetAsset(assetName, out bundle) && (bundle != null))
            {
                GameObject gameObj = bundle.LoadAsset("escort_target_01", typeof(GameObject)) as GameObject;
                if (gameObj == null)
                {
                    DebugHelper.LogErrorFormat("護送模式_沒有對應的護送目標物", new object[0]);
                }
                else
                {
                    GameObject target2 = Instantiate(gameObj);
                    target2.name = "EscortTarget";
                    target2.transform.position = Vector3.zero;
                    // Parenting comes first, and the local values are reset afterwards. This puts
                    // the model exactly at the container's origin with no rotation and unit scale.
                    target2.transform.parent = target.transform;
                    target2.transform.localPosition = Vector3.zero;
                    target2.transform.localRotation = Quaternion.identity;
                    target2.transform.localScale = Vector3.one;
                    EscortTargetController ctrl = target.GetComponent<EscortTargetController>();
                    // GetComponentInChildren searches the container and all its children,
                    // including the model just attached, and takes the first EscortTargetEff it
                    // finds.
                    ctrl.effCtrl = ctrl.GetComponentInChildren<EscortTargetEff>();
                }
            }
            yield break;
        }

        /// <summary>
        /// Fits the UI to the whole canvas in the same way as the other modes. Its sibling index is
        /// set to one past the StageInfoUICOORD object, which places it just after that object in
        /// draw order.
        /// </summary>
        private void LoadModeUI()
        {
            EscortModeUI component = Res.InstantiateComponent<EscortModeUI>(string.Empty, null);
            if (component != null)
            {
                RectTransform transform = component.GetComponent<RectTransform>();
                transform.SetParent(UIManager.Instance.Canvas3.transform, false);
                GD_Extension.ResetAnchorAll(transform);
                transform.offsetMin = Vector2.zero;
                transform.offsetMax = Vector2.zero;
                transform.SetSiblingIndex(UIManager.Instance.StageInfoUICOORD.transform.GetSiblingIndex() + 1);
            }
            else
            {
                DebugHelper.LogErrorFormat("護送模式UI讀取失敗: {0}", new object[] { string.Empty });
            }
        }

        private void InitEscortTarget(EscortTargetData _targetData)
        {
        }
    }
}
