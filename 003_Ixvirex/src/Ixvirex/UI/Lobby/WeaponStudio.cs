/*
 * Shows one weapon model in the lobby preview. It loads the model from the bundle
 * "weapon/<model>", instantiates it under m_LocalPoint, caches it by item id, places it with its
 * WeaponPose for the chosen WeaponDemoPos, and then runs the caller's callback. Show records its
 * arguments, hides the current model, resets the points and starts ShowModelAction. Hide stops any
 * pending load and parks the model inactive under m_RecyclePoint. Effects are cached separately by
 * name under m_PointRoot.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Ixvirex.UI.Lobby.FXMaker;

namespace Ixvirex.UI.Lobby
{
    public class WeaponStudio : MonoBehaviour
    {
        /// <summary>
        /// Filled with the model appearance name, so "X" becomes the bundle path "weapon/X".
        /// </summary>
        const string mBundleFolderPath = "weapon/{0}";
        const string EFFECT_PATH = "Prefabs/Effect/Lobby/";

        [SerializeField]
        Transform m_AttachPoint;
        [SerializeField]
        Camera m_WeaponCamera;
        [SerializeField]
        GameObject m_LocalPoint;
        [SerializeField]
        GameObject m_RecyclePoint;
        [SerializeField]
        AutoSpin m_AutoSpin;
        [SerializeField]
        GameObject m_DetectPoint;

        GameObject mNowDemoObject = null;
        string mNowDemoID = string.Empty;
        Coroutine mShowCoroutine;
        /// <summary>
        /// Keyed by item id. Models are parked and reused here, never destroyed.
        /// </summary>
        Dictionary<string, GameObject> mObjectPool = new Dictionary<string, GameObject>();
        readonly float mAspectRatio = 16.0f / 9.0f;
        Vector3 mCamPos = Vector3.zero;
        Vector3 mDetectPointPos = Vector3.zero;
        WeaponDemoPos mPosType;
        /// <summary>
        /// Defaults to a no-op so the callback can be invoked without a null check.
        /// </summary>
        System.Action mShowCallBack = () => { };

        [SerializeField]
        GameObject m_PointRoot;
        Dictionary<string, GameObject> mEffectPool = new Dictionary<string, GameObject>();
        void Awake()
        {
            // These originals are captured once, so later placements start from them instead of
            // compounding.
            mCamPos = m_WeaponCamera.transform.position;
            mDetectPointPos = m_DetectPoint.transform.localPosition;
        }

        void CalculateCameraPostion()
        {
            // Only z is scaled, by 16/9 divided by the camera aspect. With z = -10 on a 4:3
            // screen, z becomes -10 × 1.778 / 1.333 ≈ -13.3.
            m_WeaponCamera.transform.position = new Vector3(mCamPos.x, mCamPos.y, mCamPos.z * mAspectRatio / m_WeaponCamera.aspect);
        }

        #region Public
        /// <summary>
        /// args: itemID,pos, callback
        /// </summary>
        public void Show(params object[] args)
        {
            // args[0] must be a string. args[1], if given, must be a boxed int before the enum
            // cast.
            mNowDemoID = (string)args[0];
            if (args.Length >= 2)
            {
                mPosType = (WeaponDemoPos)(int)args[1];
            }
            else
            {
                mPosType = WeaponDemoPos.Store;
            }
            if (args.Length >= 3)
            {
                mShowCallBack = (System.Action)args[2];
            }
            else
            {
                mShowCallBack = () => { };
            }
            CalculateCameraPostion();
            // Both branches call Hide. It stops a pending load, or parks the shown model, before
            // the new one starts.
            if (mShowCoroutine != null)
            {
                // 強制主動執行
                Hide();
            }
            else if (mNowDemoObject != null)
            {
                Hide();
            }
            // The points are reset before loading so SetupWeaponPose works from the original
            // transforms.
            Initial();
            mShowCoroutine = StartCoroutine(ShowModelAction(mNowDemoID));
        }

        public void Hide()
        {
            StopLoadCoroutine();
            // Hide returns here, after stopping the coroutine, when nothing is shown.
            if (mNowDemoObject == null) return;

            // The object stays in mObjectPool, so it is moved and deactivated rather than
            // destroyed.
            mNowDemoObject.MoveTo(m_RecyclePoint);
            mNowDemoObject.SetActive(false);
            mNowDemoObject = null;
            m_AutoSpin.enabled = false;
        }

        public void ToggleVisible()
        {
            if (mNowDemoObject == null) return;
            mNowDemoObject.SetActive(!mNowDemoObject.activeSelf);
        }

        public void ToggleVisible(bool _isShow)
        {
            if (mNowDemoObject == null) return;
            mNowDemoObject.SetActive(_isShow);
        }
        #endregion

        #region Private
        void Initial()
        {
            // Reset
            m_LocalPoint.ResetTransform(Tools.emMoveToOption.PosRotScale);
            // 重置偏移位置
            m_DetectPoint.transform.localPosition = mDetectPointPos;

            m_AutoSpin.enabled = true;
        }

        void StopLoadCoroutine()
        {
            if (mShowCoroutine == null) return;
            StopCoroutine(mShowCoroutine);
            mShowCoroutine = null;
        }

        IEnumerator ShowModelAction(string _itemID)
        {
            // Loading starts one frame after Show.
            yield return null;
            // A cached model skips the bundle load, the component setup and DisableLod.
            if (mObjectPool.ContainsKey(_itemID))
            {
                mNowDemoObject = mObjectPool[_itemID];
                mNowDemoObject.SetActive(true);
            }
            else
            {
                Data_Item weaponData;
                if (Data.Item.TryGet(_itemID, out weaponData))
                {
                    // Both the bundle path and the asset name inside it come from the model
                    // appearance field.
                    var loadUnit = GetWeaponBundle (weaponData.模型3D外觀);
                    if (loadUnit == null) {
                        DebugHelper.LogErrorFormat ("找不到武器Bundle: {0}", weaponData.Id);
                        yield break;
                    }
                    yield return loadUnit.Wait ();
                    var asset = loadUnit.Target;
                    if (asset == null) {
                        DebugHelper.LogError ("讀取武器bundle失敗");
                        yield break;
                    }

                    var showObjRequest = asset.LoadAssetAsync<GameObject> (weaponData.模型3D外觀);
                    yield return showObjRequest;

                    if (showObjRequest.asset == null) {
                        DebugHelper.LogErrorFormat ("{0} 找不到武器模型: {1}", asset.name, weaponData.模型3D外觀);
                        yield break;
                    }

                    // The loaded prefab is replaced by its instance under m_LocalPoint.
                    mNowDemoObject = showObjRequest.asset as GameObject;
                    // Instantiate
                    mNowDemoObject = mNowDemoObject.InstantiateTo (m_LocalPoint);

                    // The spin component rotates m_LocalPoint, not the weapon itself, when a touch
                    // on m_WeaponCamera's view moves.
                    var Spin = mNowDemoObject.AddComponent<global::WeaponSpin> ();
                    Spin.WeaponCam = m_WeaponCamera;
                    Spin.RotateTrans = m_LocalPoint.transform;


                    mObjectPool.Add (_itemID, mNowDemoObject);
                    // ResetShader
                    Tools.ResetShaders (mNowDemoObject);
                }
                else
                {
                    DebugHelper.LogErrorFormat("無法取得{0}的weaponData", _itemID);
                    yield break;
                }

                DisableLod();
            }

            // Move back to script
            mNowDemoObject.MoveTo(m_LocalPoint);
            // 上拿武器的SRT = pos, euler, scale
            SetupWeaponPose();

            mShowCallBack();
            // Clearing this tells the next Show that no load is pending.
            mShowCoroutine = null;
        }


        #region 拿著武器的姿勢設定
        void SetupWeaponPose()
        {
            WeaponPose weaponPose = mNowDemoObject.GetComponent<WeaponPose>();
            if (weaponPose == null)
            {
                DebugHelper.LogErrorFormat("{0} 無法調整模型展示位置", mNowDemoID);
                return;
            }

            int idx = (int)mPosType;
            Vector3 newPos = Vector3.zero;
            Vector3 newOffset = Vector3.zero;

            // There are three cases: no offsets or an index past the array use AttachOffset with
            // no detect shift; otherwise the indexed offset is used.
            if (weaponPose.AttachOffsets.Length == 0)
            {
                DebugHelper.LogWarningFormat("{0} 沒有設定偏移量資料", mNowDemoID);
                newPos = weaponPose.AttachOffset;
            }
            else if (idx >= weaponPose.AttachOffsets.Length)
            {
                DebugHelper.LogWarningFormat("{0} 偏移點資料組合{1}未設定", mNowDemoID, idx);
                newPos = weaponPose.AttachOffset;
            }
            else
            {
                newPos = weaponPose.AttachOffsets[idx];
                // 最後需要對齊, 因為武器姿勢會影響原點位置
                newOffset = newPos - weaponPose.AttachOffsets[0];
            }

            m_AttachPoint.localPosition = newPos;
            // The offset is added to the original detect position, so it never accumulates across
            // Shows.
            m_DetectPoint.transform.localPosition = mDetectPointPos + newOffset;

            // The pose is applied only after the attach point is placed.
            weaponPose.Init();
        }
        #endregion

        #region 模型與特效
        AssetMan.csBundleUnit GetWeaponBundle(string _itemID)
        {
            string path = string.Format(mBundleFolderPath, _itemID);
            var loadUnit = AssetMan.Load(path, true);
            return loadUnit;
        }

        void DisableLod()
        {
            var lods = mNowDemoObject.GetComponentsInChildren<LODGroup>();
            for (int i = 0; i < lods.Length; ++i)
            {
                // Each group's LOD levels are cleared, its bounds recalculated and the group
                // disabled. This runs once per newly loaded model.
                lods[i].SetLODs(null);
                lods[i].RecalculateBounds();
                lods[i].enabled = false;
            }
        }

        public void PlayEffect(string _name)
        {
            GameObject effect = null;
            // Each effect is instantiated once under m_PointRoot, and replays reuse the same
            // instance.
            if (mEffectPool.ContainsKey(_name))
            {
                effect = mEffectPool[_name];
            }
            else
            {
                effect = Res.InstantiatePrefab(EFFECT_PATH + _name, m_PointRoot);
                if (effect == null)
                {
                    Debug.LogError("無法撥放武器特效 path: " + EFFECT_PATH + _name);
                    return;
                }
                mEffectPool.Add(_name, effect);
            }
            // A cached effect without an FXEffect logs this error on every call.
            var fx = effect.GetComponent<FXEffect>();
            if (fx == null)
            {
                Debug.LogError("武器特效沒有掛FXEffect設定");
                return;
            }
            fx.Play();
        }
        #endregion
        #endregion
	}
}
