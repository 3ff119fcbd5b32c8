/*
 * Plays a chest-opening animation whenever ClientData raises Event_ShowChestRewards, then shows
 * the rewards dialog and raises OnItemAnimationEnd. The subscription lives from Start to
 * OnDestroy, and the reward list reaches the dialog through the callback passed to
 * ChestAnimModal.Show.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Ixvirex.UI.Lobby
{
    public class ChestOpeningHandler : MonoBehaviour
    {
        public Action OnItemAnimationEnd;

        void Start()
        {
            ClientData.Instance.Event_ShowChestRewards += ShowRewardItemAnim;
        }

        void OnDestroy()
        {
            ClientData.Instance.Event_ShowChestRewards -= ShowRewardItemAnim;
        }

        /// <summary>
        /// Uses the item's 使用時動畫 value when the item exists and that value is non-empty; a missing
        /// item and an empty value both fall back to "pic_box_silver".
        /// </summary>
        string GetAnimBox(string _chestItemID)
        {
            Data_Item data = null;
            if (Data.Item.TryGet(_chestItemID, out data))
            {

                if (!string.IsNullOrEmpty(data.使用時動畫))
                    return data.使用時動畫;

                return "pic_box_silver";
            }

            return "pic_box_silver";

        }

        void ShowRewardItemAnim(string _chestItemID, List<IRewardItem> _items)
        {

            Action func = () =>
            {
                AniCallback(_items);
            };

            LobbyModal.Instance.ChestAnimModal.Show(func, GetAnimBox(_chestItemID));
        }

        void AniCallback(List<IRewardItem> _items)
        {
            LobbyModal.Instance.RewardItemsDialog.Show(_items);
            if (OnItemAnimationEnd != null)
                OnItemAnimationEnd();
        }
    }
}
