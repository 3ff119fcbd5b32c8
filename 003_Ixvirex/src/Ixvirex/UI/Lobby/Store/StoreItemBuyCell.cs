/*
 * Displays one purchase option inside StoreBuyPanel. SetParam fills validity, count, tag, price,
 * currency and background from StoreItemBuyData and starts a coroutine that loads the icon. A
 * click raises Event_OnSelectCell with the stored data; the panel clears every highlight, then
 * this cell shows its own.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.UI.Lobby.Store
{
    public class StoreItemBuyCell : MonoBehaviour
    {
        [SerializeField]
        private RawImage m_ItemImg = null;

		[SerializeField]
		private Image m_BgImage = null;

        [SerializeField]
        private Text m_ItemValidDays = null;

        [SerializeField]
        private Text m_ItemNum = null;

        [SerializeField]
		private Image m_ItemTagImg = null;

        [SerializeField]
        private Text m_ItemTagText = null;

        [SerializeField]
        private Text m_PriceText = null;

        [SerializeField]
        private Image m_CurrencyImg = null;

        public StoreItemSelect SelectButton;

        private StoreItemBuyData mMyBuyData;

        public Action<StoreItemBuyData> Event_OnSelectCell;

        void Start()
        {
            SelectButton.onClick.AddListener(OnSelected);
        }

        public void SetParam(StoreItemBuyData _data)
        {
            mMyBuyData = _data;
            StartCoroutine(LoadIcon(_data.Image));
            // "-1" shows the permanent text and an empty string shows nothing; any other value,
            // such as "30", fills the day-count format.
            if (_data.ValidDays.Equals("-1")) m_ItemValidDays.text = Localization.Get("介面文字/永久");
            else if (_data.ValidDays.Equals(string.Empty)) m_ItemValidDays.text = string.Empty;
            else
            {
                var _txt = Localization.Get("介面文字/物品天數");
                m_ItemValidDays.text = string.Format(_txt, _data.ValidDays);
            }
            m_ItemNum.text = "x" + _data.Count;
            m_ItemTagImg.sprite = Ixvirex.Lobby.GetTagSprite(_data.TagImg);
            // The tag image is hidden when no sprite is found for the name, as with an empty
            // TagImg.
            m_ItemTagImg.enabled = m_ItemTagImg.sprite == null ? false : true;
            m_ItemTagText.text = _data.TagText;
            m_PriceText.text = _data.Price.ToString();
            switch (_data.TagImg)
            {
                // Only the tag name "off" colours the price yellow; any other name, including
                // "off2", keeps it white.
                case "off":
                    m_PriceText.color = new Color(1f, 1f, 0f);
                    break;
                default:
                    m_PriceText.color = Color.white;
                    break;
            }
            m_CurrencyImg.sprite = SpriteSheet.GetSprite(_data.CurrencyImg);
            m_CurrencyImg.enabled = m_CurrencyImg.sprite == null ? false : true;
			// The background sprite is chosen by the item's rank.
			m_BgImage.sprite = Ixvirex.Lobby.GetBGRankSprite(_data.Rank);
        }

        private IEnumerator LoadIcon(string _iconPath)
        {
            var loadUnit = AssetManUtility.LoadIconFromBundle(_iconPath);
            // Waits for the bundle load; if no texture arrives, the image falls back to the
            // default icon in an invisible colour.
            yield return loadUnit.Wait();
            if (loadUnit.Texture != null)
            {
                m_ItemImg.texture = loadUnit.Texture;
                m_ItemImg.color = Color.white;
            }
            else
            {
                m_ItemImg.texture = AssetMan.DefaultIcon;
                m_ItemImg.color = Ixvirex.Lobby.INVISIBLE_COLOR;
            }
        }

        private void OnSelected()
        {
            if (Event_OnSelectCell != null)
            {
                Event_OnSelectCell(mMyBuyData);
            }
            SelectButton.ShowSelectImg();
        }

    }
}
