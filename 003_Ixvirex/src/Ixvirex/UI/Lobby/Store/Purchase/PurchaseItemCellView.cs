/*
 * Displays one purchase option in a list (icon, duration, quantity, price, currency, tag and rank
 * background) and reports clicks by index. The owner must call InitIconLoader before the first
 * Show, because UpdateInfo uses the loader without a null check. Show records the index that
 * Event_SelectCell later reports. SetSelected swaps the border and disables the button on the
 * selected cell.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.UI.Lobby.Store.Purchase
{
    public class PurchaseItemCellView : MonoBehaviour
    {
        [SerializeField]
        private Button m_Button;
        
        [SerializeField]
        private Image m_Border;

        [SerializeField]
        private RawImage m_Icon;

        [SerializeField]
        private Image m_Bg;

        [SerializeField]
        private Image m_Currency;

        [SerializeField]
        private Text m_ValidDays;

        [SerializeField]
        private Text m_ItemNum;

        [SerializeField]
        private Text m_Price;

        [SerializeField]
        private Image m_TagImage;

        [SerializeField]
        private Text m_TagTxt;

        private int mIndex;
        private IconLoader mIconLoader;

        /// <summary>
        /// 被選擇時
        /// </summary>
        public event Action<int> Event_SelectCell;

        private static Dictionary<string, int>aww;

        /// <summary>
        /// 訂閱事件
        /// </summary>
        private void Awake()
        {
            m_Button.onClick.AddListener(OnButton_Click);
        }


        /// <summary>
        /// 註銷事件
        /// </summary>
        private void OnDestroy()
        {
            m_Button.onClick.RemoveListener(OnButton_Click);
        }

        public void InitIconLoader(MonoBehaviour _mono)
        {
            // Only the first call creates the loader; later calls are ignored, so the first
            // MonoBehaviour passed in stays bound to it.
            if (mIconLoader == null)
            {
                mIconLoader = new IconLoader(m_Icon, _mono, IconLoadPreAction.Default);
            }
        }

        public void Show(PurchaseItemCellData _data, int _index)
        {
            gameObject.SetActive(true);
            mIndex = _index;
            UpdateInfo(_data);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public void SetSelected(bool _isSelected)
        {
            // A selected cell's button is non-interactable, so clicking it again raises no event.
            m_Button.interactable = !_isSelected;
            if (_isSelected)
            {
                m_Border.sprite = SpriteSheet.GetSprite("pic_white_on");
                m_Border.color = Color.white;
                // Selected and unselected cells differ in sprite, color and size, and all three
                // come from shared Lobby constants.
                m_Border.rectTransform.sizeDelta = Ixvirex.Lobby.CELL_SELECTED_SIZE;
            }
            else
            {
                m_Border.sprite = SpriteSheet.GetSprite("empty");
                m_Border.color = Ixvirex.Lobby.BORDER_COLOR;
                m_Border.rectTransform.sizeDelta = Ixvirex.Lobby.CELL_UNSELECTED_SIZE;
            }
        }

        private void UpdateInfo(PurchaseItemCellData _data)
        {
            mIconLoader.Load(_data.IconPath, string.Empty);

            // "-1" shows the localized permanent label, an empty string shows nothing, and any
            // other value, for example "7", is formatted into the day-count text.
            if (_data.ValidDays.Equals("-1"))
            {
                m_ValidDays.text = Localization.Get("介面文字/永久");
            }
            else if (_data.ValidDays.Equals(string.Empty))
            {
                m_ValidDays.text = string.Empty;
            }
            else
            {
                m_ValidDays.text = string.Format(Localization.Get("介面文字/物品天數"), _data.ValidDays);
            }

            // An amount of 3 is shown as x3.
            m_ItemNum.text = string.Format("x{0}", _data.Amount);

            m_TagImage.sprite = Ixvirex.Lobby.GetTagSprite(_data.TagSpriteName);
            // The tag image is hidden whenever GetTagSprite returns null for the tag name.
            m_TagImage.enabled = (m_TagImage.sprite != null) ? true : false;
            m_TagTxt.text = _data.TagText;

            m_Price.text = _data.TotalPrice.ToString();

            string spriteName = _data.TagSpriteName;

            // Only a tag name of exactly "off" turns the price yellow (1, 1, 0). Every other
            // value, including empty, sets it to white, so a cell shown again does not keep an
            // earlier color.
            switch (spriteName)
            {
                case "off":
                    m_Price.color = new Color(1f, 1f, 0f);
                    break;
                default:
                    m_Price.color = Color.white;
                    break;
            }


            m_Currency.sprite = SpriteSheet.GetSprite(_data.CurrencySpriteName);
            // The currency icon is hidden when no sprite is found for the name, for example the
            // empty name used for unpriced options.
            m_Currency.enabled = (m_Currency.sprite != null) ? true : false;

            m_Bg.sprite = Ixvirex.Lobby.GetBGRankSprite(_data.Rank);
        }

        private void OnButton_Click()
        {
            // Reports the index passed to the last Show, not a position computed from the
            // hierarchy.
            if (Event_SelectCell != null) Event_SelectCell(mIndex);
        }
    }
}
