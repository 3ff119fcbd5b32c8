/*
 * Shows one chest model in front of a dedicated camera for a set time, then puts it away. Show
 * ends any earlier showing, stores an optional end callback and starts ShowModelAction.
 * ShowModelAction takes the model from mObjectPool or loads it from an asset bundle, moves it to
 * m_LocalPoint, waits, then calls Despawn. Despawn fires the callback and then Hide, which moves
 * the model under m_RecyclePool and deactivates it while keeping it pooled for reuse.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Ixvirex.UI.Lobby
{
    public class ChestStudio : MonoBehaviour
    {

        private const string mBundleFolderPath = "chest/{0}";

        [SerializeField]
        Camera m_Camera;

        [SerializeField]
        GameObject m_LocalPoint;

        [SerializeField]
        GameObject m_RecyclePool;

        [SerializeField]
        GameObject[] m_Treasure;

        Dictionary<string, GameObject> mObjectPool = new Dictionary<string, GameObject>();
        GameObject mNowDemoObject;
        System.Action mShowEndCallback = delegate { };
        Coroutine mShowCoroutine;

        /// <summary>
        /// The three built-in models are keyed by name from m_Treasure indexes 0 to 2, so the array
        /// needs at least three entries. "pic_box_silver" is also the model used whenever loading
        /// fails.
        /// </summary>
        void Awake()
        {
            mObjectPool.Add("pic_box_silver", m_Treasure[0]);
            mObjectPool.Add("pic_box_gold", m_Treasure[1]);
            mObjectPool.Add("pic_box_red", m_Treasure[2]);
        }

        /// <summary>
        /// args are positional: the item id as a string, the show time as a float, and optionally
        /// an Action run when the showing ends by timeout. With fewer than two entries or a wrong
        /// type, the index or cast throws. Hide runs before the callback is stored because Hide
        /// resets it to an empty delegate.
        /// </summary>
        public void Show(params object[] args)
        {
            string itemId = (string)args[0];
            float showTime = (float)args[1];

            if (mShowCoroutine != null) Hide();
            else if (mNowDemoObject != null) Hide();

            if (args.Length >= 3) mShowEndCallback = (System.Action)args[2];
            else mShowEndCallback = delegate { };

            m_Camera.enabled = true;
            mShowCoroutine = StartCoroutine(ShowModelAction(itemId, showTime));
        }

        public void Hide()
        {
            mShowEndCallback = delegate { };

            if (mShowCoroutine != null)
            {
                StopCoroutine(mShowCoroutine);
                mShowCoroutine = null;
            }

            if (mNowDemoObject == null) return;
            mNowDemoObject.MoveTo(m_RecyclePool);
            mNowDemoObject.SetActive(false);

            mNowDemoObject = null;
        }

        IEnumerator ShowModelAction(string _itemID, float _showTime)
        {
            yield return null;

            // 如果已經讀過, 就取出來使用
            if (mObjectPool.ContainsKey(_itemID))
            {
                mNowDemoObject = mObjectPool[_itemID];
                mNowDemoObject.SetActive(true);
            }
            else
            {
                AssetMan.csBundleUnit loadUnit = GetChestBundle(_itemID);
                if (loadUnit == null)
                {
                    DebugHelper.LogErrorFormat("找不到寶箱Bundle");
                    mNowDemoObject = mObjectPool["pic_box_silver"];
                    yield return new WaitForSeconds(_showTime);
                    Despawn();
                    yield break;
                }
                yield return loadUnit.Wait();

                AssetBundle asset = loadUnit.Target;
                if (asset == null)
                {
                    DebugHelper.LogError("讀取寶箱bundle失敗");
                    mNowDemoObject = mObjectPool["pic_box_silver"];
                    yield return new WaitForSeconds(_showTime);
                    Despawn();
                    yield break;
                }

                AssetBundleRequest showObjRequest = asset.LoadAssetAsync<GameObject>(_itemID);
                yield return showObjRequest;
                if (showObjRequest.asset == null)
                {
                    DebugHelper.LogErrorFormat("找不到寶箱模型");
                    mNowDemoObject = mObjectPool["pic_box_silver"];
                    yield return new WaitForSeconds(_showTime);
                    Despawn();
                    yield break;
                }

                mNowDemoObject = showObjRequest.asset as GameObject;
                // The loaded asset is only a prefab. The instance created under m_LocalPoint is
                // what gets pooled under the item id, so a later Show of the same id skips the
                // bundle entirely.
                mNowDemoObject = mNowDemoObject.InstantiateTo(m_LocalPoint);
                mObjectPool.Add(_itemID, mNowDemoObject);
                Tools.ResetShaders(mNowDemoObject);
            }
            mNowDemoObject.MoveTo(m_LocalPoint);

            // -1 表示無限時間
            if (_showTime == -1) yield break;

            yield return new WaitForSeconds(_showTime);
            Despawn();
        }


        private AssetMan.csBundleUnit GetChestBundle(string _itemID)
        {
            // An item id X maps to the bundle path "chest/X".
            AssetMan.csBundleUnit retBundle = AssetMan.Load(string.Format(mBundleFolderPath, _itemID), true);

            return retBundle;
        }

        void Despawn()
        {
            // Clearing the handle first keeps Hide from calling StopCoroutine on the coroutine
            // that is running Despawn. The callback runs before Hide because Hide replaces it with
            // an empty delegate.
            mShowCoroutine = null;
            mShowEndCallback();
            Hide();
        }
    }
}
