/*
 * Plays the reward pop-up after a successful support. A pool of reward views grows to match the
 * reward count; each view is placed over the supported row's cell, shows its icon and amount, then
 * flies along a curved path and deactivates for reuse. Positions come from converting the cell's
 * position into the root canvas's local space.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Ixvirex.UI.Lobby.Community.Friends.WeaponMaterial
{
    public class WeaponMaterialRequestReward : MonoBehaviour
    {
        [SerializeField]
        private WeaponMaterialRequestRewardItem m_Prefab;

        /// <summary>
        /// Reuse pool; this class only deactivates items when their flight ends, and entries whose
        /// objects were destroyed are dropped before use.
        /// </summary>
        private List<WeaponMaterialRequestRewardItem> mItems;


        private void Awake()
        {
            this.mItems = new List<WeaponMaterialRequestRewardItem>();
        }


        public void ShowRewards(WeaponMaterialRequestCell supportTarget, List<object> rewards)
        {
            // A null or empty reward list plays nothing and leaves the backpack untouched.
            if (rewards == null || rewards.Count == 0) { return; }

            StartCoroutine(ShowRewards_co(supportTarget, rewards));
        }

        private IEnumerator ShowRewards_co(WeaponMaterialRequestCell supportTarget, List<object> rewards)
        {
            // The backpack is updated before anything animates.
            ClientData.Instance.BackpackChange();

            /* 應該要先有道具入包，帥氣的介面飛行才有道理 */
            // 飛行道具的秀圖
            var disableItems = mItems.FindAll(i => !i.gameObject.activeInHierarchy);

            // Base step; item i waits and flies for 0.125 * (i + 1) seconds, so items 0, 1
            // and 2 wait 0.125, 0.25 and 0.375.
            float tweenTime = 0.1f;
            // 幫獎勵道具補足數量
            while (mItems.Count < rewards.Count)
            {
                Debug.Log("create a reward item");
                // One new item per frame (the yield below) until the pool has one per reward;
                // pooled items beyond the reward count are left as they are.
                GameObject tmpGameObject = GameObject.Instantiate(m_Prefab.gameObject);
                tmpGameObject.SetActive(false);
                WeaponMaterialRequestRewardItem tmpItem = tmpGameObject.GetComponent<WeaponMaterialRequestRewardItem>();
                tmpGameObject.transform.SetParent(this.transform);
                tmpGameObject.transform.localPosition = GetRootCanvasLocalPosition(supportTarget.transform);
                tmpGameObject.transform.localScale = Vector3.one * 0.8f;
                tmpGameObject.transform.localRotation = Quaternion.identity;

                tmpGameObject.SetActive(true);
                disableItems.Add(tmpItem);
                this.mItems.Add(tmpItem);
                yield return null;
            }
            // Drops entries whose objects were destroyed, so the indexing below only meets live
            // items.
            this.mItems = this.mItems.FindAll(i => i != null);


            // 設定道具物件，移到正確位置
            for (int i = 0; i < rewards.Count; i++)
            {
                WeaponMaterialRequestRewardItem thisItem = mItems[i];
                // DOKill(true) completes running tweens, so an item still flying from an earlier
                // call jumps to its end state before it is reused.
                mItems[i].transform.DOKill(true);

                mItems[i].gameObject.SetActive(true);
                mItems[i].transform.SetParent(this.transform);
                mItems[i].transform.localPosition = GetRootCanvasLocalPosition(supportTarget.transform);

                // Each reward entry is expected to be a list, which ShowReward reads by index.
                List<object> tmpReward = rewards[i] as List<object>;

                mItems[i].ShowReward(tmpReward);

                mItems[i].transform.DOKill(true);
                float thisTime = tweenTime * (1.25f * (i + 1));
                // The first reward scales to 1.35 and the rest to 0.9 over 0.1 s, so the first one
                // stands out.
                mItems[i].transform.DOScale((i == 0) ? 1.35f : 0.9f, tweenTime);
                // Waypoints are offsets from the cell's position (up 1, then right 5.5 and up
                // 0.35, then down 3.5), joined as a Catmull-Rom curve.
                mItems[i].transform.DOLocalPath(new Vector3[] {
                    mItems[i].transform.localPosition + Vector3.up * 1f,
                    mItems[i].transform.localPosition + new Vector3(5.5f, 0.35f, 0),
                    mItems[i].transform.localPosition + new Vector3(0, -3.5f, 0)
                }, thisTime, PathType.CatmullRom).SetDelay(thisTime)
                .OnStart(() =>
                {
                    thisItem.gameObject.SetActive(true);
                })
                .OnComplete(() => {
                    // Deactivating returns the item to the pool for the next call.
                    thisItem.gameObject.SetActive(false);
                });
            }
        }

        private Vector3 GetRootCanvasLocalPosition(Transform trans)
        {
            Canvas canvas = trans.GetComponentInParent<Canvas>();
            // Climbs from the nearest canvas through parent canvases until it reaches the root
            // one.
            while (!canvas.isRootCanvas)
            {
                canvas = canvas.transform.parent.GetComponentInParent<Canvas>();
            }

            // The world position is converted into that root canvas's local space.
            return canvas.transform.InverseTransformPoint(trans.position);
        }
    }
}
