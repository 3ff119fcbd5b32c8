/*
 * Draws one scroller row of the weapon-material request list, with up to three items side by side.
 * The panel passes a three-element array to UpdateData. UpdateData keeps the array and the host
 * MonoBehaviour, then pushes elements 0, 1 and 2 to the left, middle and right
 * WeaponMaterialAskCell. Each cell shows an item's icon, localized name, rank sprite and backpack
 * count. Clicking a cell opens the item detail dialog, whose confirm sends the ask request for
 * that item.
 */
using EnhancedUI.EnhancedScroller;
using UnityEngine;
using UnityEngine.UI;

using System;

namespace Ixvirex.UI.Lobby.Community.Friends.WeaponMaterial
{
    public class WeaponMaterialAskCellView : EnhancedScrollerCellView
    {
        [SerializeField]
        private WeaponMaterialAskCell m_LeftContentView;
        [SerializeField]
        private WeaponMaterialAskCell m_MiddleContentView;
        [SerializeField]
        private WeaponMaterialAskCell m_RightContentView;

        private Data_Item[] mData;
        private MonoBehaviour mMonoBehaviour;

        private void Start()
        {
            // WeaponMaterialAskCell is a plain serializable class, not a component, so Unity does
            // not call its Start; the row calls it for all three cells so their button listeners
            // get attached.
            m_LeftContentView.Start();
            m_MiddleContentView.Start();
            m_RightContentView.Start();
        }

        public void UpdateData(Data_Item[] data, MonoBehaviour monoBehaviour)
        {
            this.mData = data;
            this.mMonoBehaviour = monoBehaviour;
            this.RefreshCellView();
        }

        /// <summary>
        /// Reads indexes 0 to 2, so mData must hold at least three elements; the panel builds every
        /// row as a three-element array.
        /// </summary>
        public override void RefreshCellView()
        {
            this.m_LeftContentView.UpdateData(this.mData[0], this.mMonoBehaviour);
            this.m_MiddleContentView.UpdateData(this.mData[1], this.mMonoBehaviour);
            this.m_RightContentView.UpdateData(this.mData[2], this.mMonoBehaviour);
        }
    }

    [Serializable]
    public class WeaponMaterialAskCell
    {
        [SerializeField]
        private CanvasGroup m_CanvasGroup;
        [SerializeField]
        private RawImage m_Icon;
        [SerializeField]
        private Image m_RankImage;
        [SerializeField]
        private Text m_NameText;
        [SerializeField]
        private Text m_Amount;
        [SerializeField]
        private Button m_Button;

        private IconLoader mIconLoader;

        public event Action<string> OnButtonClicked;

        private Data_Item mData;

        public void Start()
        {
            this.m_Button.onClick.AddListener(() =>
            {
                if (this.OnButtonClicked != null && this.mData != null)
                    this.OnButtonClicked(this.mData.Id);

                LobbyModal.Instance.ItemDetailDialog.Event_Confirm += () =>
                {
                    FriendUtility.AskWeaponMaterial(this.mData.Id);
                };

                LobbyModal.Instance.ItemDetailDialog.Show(
                    this.mData.Id // 道具編號
                );
            });
        }

        public void UpdateData(Data_Item data, MonoBehaviour monoBehaviour)
        {
            this.mData = data;

            // The loader is created on the first UpdateData and reused each time the scroller
            // recycles this row.
            if (mIconLoader == null)
                mIconLoader = new IconLoader(m_Icon, monoBehaviour, IconLoadPreAction.Default);

            this.RefreshCellView();
        }

        public void RefreshCellView()
        {
            // Null slots, which pad the last row, are hidden rather than removed, and the return
            // skips every lookup for them.
            this.m_CanvasGroup.SetActiveWithAlpha(this.mData != null);

            if (this.mData == null)
                return;

            mIconLoader.Load(string.Format("pic/item/{0}", mData.ICON圖號));
            m_NameText.text = Ixvirex.Localization.Get(string.Format("道具名稱/{0}", mData.Id));
            m_RankImage.sprite = Ixvirex.Lobby.GetWeaponRankSprite(mData.品級);
            int amount = ClientData.Instance.GetItemCountInBackpack(mData.Id);
            this.m_Amount.text = "x" + amount;
            this.m_Button.interactable = amount > 0 || HasGunByMaterial(this.mData);
        }

        /// <summary>
        /// Scans every item and returns true on the first one with 道具類別 11 whose 兌換道具編號 equals the
        /// material's Id. Because of this, a backpack count of zero can still leave the button
        /// enabled.
        /// </summary>
        private bool HasGunByMaterial(Data_Item material)
        {
            foreach (Data_Item item in Data.Item.rawData.Values)
            {
                if (item.道具類別 != 11)
                    continue;
                if (item.兌換道具編號 == material.Id)
                    return true;
            }

            return false;
        }
    }
}
