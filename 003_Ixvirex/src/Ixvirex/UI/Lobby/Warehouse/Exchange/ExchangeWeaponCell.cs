/*
 * Draws one weapon in the exchange list from a WeaponCellData row and forwards clicks with that
 * row. UpdateData stores the row, creates the IconLoader on first use and calls RefreshCellView.
 * That method runs WeaponCellView.Update for background, rank badge, frame, name and part
 * progress, then loads the icon from the item's icon number. The frame is redrawn on every
 * refresh, with no cached selection state.
 */
using System;
using EnhancedUI.EnhancedScroller;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.UI.Lobby.Warehouse.Exchange
{
    public class ExchangeWeaponCell : EnhancedScrollerCellView
    {
        [Serializable]
        private class WeaponCellView
        {
            // UI Components
            public Button button;
            public Image backgroundImage;
            public RawImage iconImage;
            public Image rankIconImage;
            public Image readyImage;
            public Image notReadyImage;
            public Image selectedImage;
            public Text nameText;
            public Text progressText;

            [System.NonSerialized]
            public WeaponCellData data;

            /// <summary>
            /// Requires data and data.data to be non-null; both the background and the rank badge
            /// are chosen from 品級.
            /// </summary>
            public void Update()
            {
                backgroundImage.sprite = Ixvirex.Lobby.GetBGRankSprite(data.data.品級);

                rankIconImage.sprite = Ixvirex.Lobby.GetWeaponRankSprite(data.data.品級);

                if (data.selected)
                {
                    selectedImage.color = Color.white;
                    selectedImage.sprite = SpriteSheet.GetSprite("pic_white_on");
                    selectedImage.rectTransform.sizeDelta = Ixvirex.Lobby.CELL_SELECTED_SIZE;
                }
                else
                {
                    selectedImage.color = Ixvirex.Lobby.BORDER_COLOR;
                    selectedImage.sprite = SpriteSheet.GetSprite("empty");
                    selectedImage.rectTransform.sizeDelta = Ixvirex.Lobby.CELL_UNSELECTED_SIZE;
                }

                // Name key is 道具名稱/ followed by the item Id.
                nameText.text = Localization.Get(string.Format("道具名稱/{0}", data.data.Id));

                // Owning 2 of 5 parts shows the not-ready image and a red 2/5; owning 5 or more
                // shows the ready image and hides the text.
                if (data.exchange_parts_owns < data.data.所需數量)
                {
                    readyImage.enabled = false;
                    notReadyImage.enabled = true;
                    progressText.text = string.Format("<color=red>{0}</color>/{1}", data.exchange_parts_owns, data.data.所需數量);
                    progressText.enabled = true;
                }
                else
                {
                    readyImage.enabled = true;
                    notReadyImage.enabled = false;
                    progressText.enabled = false;
                }
            }
        }

        [SerializeField]
        private WeaponCellView m_CellView;

        private IconLoader mIconLoader;

        public event UnityEngine.Events.UnityAction<WeaponCellData> CellClicked;

        void Awake()
        {
            m_CellView.button.onClick.AddListener(Cell_OnClick);
        }

        void OnDestroy()
        {
            m_CellView.button.onClick.RemoveListener(Cell_OnClick);
            // Drops every handler together with the button listener.
            this.CellClicked = null;
        }

        private void Cell_OnClick()
        {
            if (this.CellClicked != null)
                this.CellClicked(m_CellView.data);
        }

        /// <summary>
        /// _mono is used only on the first call; later calls reuse the loader bound to iconImage.
        /// </summary>
        public void UpdateData(WeaponCellData _date, MonoBehaviour _mono)
        {
            m_CellView.data = _date;
            if (mIconLoader == null)
            {
                mIconLoader = new IconLoader(m_CellView.iconImage, _mono, IconLoadPreAction.Default);
            }
            RefreshCellView();
        }

        public override void RefreshCellView()
        {
            m_CellView.Update();

            //讀取Icon
            string iconAsset = string.Format("pic/item/{0}", m_CellView.data.data.ICON圖號);
            // Same path scheme as the store item cell: icon number 105 loads pic/item/105.
            mIconLoader.Load(iconAsset, string.Empty);
        }
    }
}
