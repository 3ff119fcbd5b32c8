/*
 * Routes gacha results to the lobby's dialogs. Start caches the single-draw, ten-draw and
 * animation dialogs from LobbyModal. Each Play method shows the animation dialog with the item ids
 * and a box sprite name, plus a callback that later opens the matching result dialog. If a needed
 * dialog was not cached, it logs an error and shows nothing.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Ixvirex.UI.Lobby.Store.Gatcha
{
    public class GatchaResultPlayer : MonoBehaviour
    {
        private GatchaResultPanel mGashaOneDrawModal;
        private GatchaResultPanel mGashaTenDrawModal;
        private GachaAnimModal mGachaAnimModal;

        void Start()
        {
            if (LobbyModal.Instance != null)
            {
                mGashaOneDrawModal = LobbyModal.Instance.GashaOneDrawModal;
                mGashaTenDrawModal = LobbyModal.Instance.GashaTenDrawModal;
                mGachaAnimModal = LobbyModal.Instance.GachaAnimModal;
            }
        }

        public void PlayOneResult(List<string> _itemIDList, GachaData.GatchaSlot _slot, Action _buyMore)
        {
            if (mGashaOneDrawModal == null)
            {
                DebugHelper.LogError("單抽轉蛋結果Modal未設定!");
                return;
            }
            if (mGachaAnimModal == null)
            {
                DebugHelper.LogError("轉蛋動畫未設定!");
                return;
            }
            // The result dialog opens only when the animation dialog invokes this callback.
            Action _showImgCallback = () =>
            {
                mGashaOneDrawModal.Show(_itemIDList, _slot, _buyMore);
            };
            mGachaAnimModal.Show(_itemIDList, _showImgCallback, GetAnimBox(_slot));
        }

        public void PlayTenResult(List<string> _itemIDList, GachaData.GatchaSlot _slot, Action _buyMore)
        {
            if (mGashaTenDrawModal == null)
            {
                DebugHelper.LogError("十抽轉蛋結果Modal未設定!");
                return;
            }
            if (mGachaAnimModal == null)
            {
                DebugHelper.LogError("轉蛋動畫未設定!");
                return;
            }
            Action _showImgCallback = () =>
            {
                mGashaTenDrawModal.Show(_itemIDList, _slot, _buyMore);
            };
            mGachaAnimModal.Show(_itemIDList, _showImgCallback, GetAnimBox(_slot));
        }

        private string GetAnimBox(GachaData.GatchaSlot _slot)
        {
            // A VIP level above zero wins over currency; otherwise Diamond gives the gold box, and
            // Gold or any other currency gives silver. For example, VIP 0 with Diamond returns
            // "pic_box_gold".
            if (_slot.VIPLevel > 0) return "pic_box_red";
            switch (_slot.Currency)
            {
                case Currency.Gold:
                    return "pic_box_silver";
                case Currency.Diamond:
                    return "pic_box_gold";
                default:
                    return "pic_box_silver";
            }
        }

        /// <summary>
        /// Each cached dialog is closed; any that were not found in Start are skipped.
        /// </summary>
        public void Hide()
        {
            if (mGashaOneDrawModal != null)
            {
                mGashaOneDrawModal.Hide();
            }
            if (mGashaTenDrawModal != null)
            {
                mGashaTenDrawModal.Hide();
            }
            if (mGachaAnimModal != null)
            {
                mGachaAnimModal.Hide();
            }
        }
    }
}
