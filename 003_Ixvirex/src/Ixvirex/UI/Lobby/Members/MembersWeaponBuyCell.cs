namespace Ixvirex.UI.Lobby.Members
{
#if !LOBBY_DEBUG
#pragma warning disable 0414
#endif
    using System;
    using System.Collections;

    using UnityEngine;
    using UnityEngine.UI;

    public class MembersWeaponBuyCell : MonoBehaviour
    {
        public Action<MembersWeaponBuyCell> OnSelectCallback;

        #region Filed && SubKlass

        [SerializeField]
        private RawImage m_Icon;

        [SerializeField]
        private Text m_DateTxt;

        [SerializeField]
        private Image m_Currency;

        [SerializeField]
        private Text m_Price;

        [SerializeField]
        private Button m_Button;

        [SerializeField]
        private Image m_Border;

        private string mCurrentIcon;

        #endregion

        #region Unity event

        void Awake()
        {
            m_Button.onClick.AddListener(OnClick_Button);
        }

        void OnDestroy()
        {
            m_Button.onClick.RemoveListener(OnClick_Button);
        }

        #endregion

        #region Public API
        /// <summary>
        /// 建立每個武器條目並且設置顯示
        /// </summary>
        public void SetParam(RenewWeaponData.WeaponBuyInfo _data, WeaponItem _weapon)
        {
            if (_data.ExpiryDate <= -1)
            {
                m_DateTxt.text = Localization.Get("介面文字/永久");
            }
            else if (_data.ExpiryDate == 0)
            {
                m_DateTxt.text = string.Empty;
            }
            else
            {
                m_DateTxt.text = string.Format(Localization.Get("介面文字/物品天數"), _data.ExpiryDate);
            }

            m_Currency.sprite = SpriteSheet.GetSprite(Ixvirex.Lobby.GetCurrencySpriteName(_data.Currency));
            m_Price.text = _data.Price.ToString();

            string _icon = string.Format("pic/item/{0}", _weapon.Detail.ICON圖號);

            if (_icon != mCurrentIcon)
            {
                StartCoroutine(LoadIcon(_icon));
            }

            this.m_Button.enabled = true;
        }

        /// <summary>
        /// 取消選擇這個item
        /// </summary>
        public void Unselect()
        {
            this.m_Border.sprite = SpriteSheet.GetSprite("empty");
            this.m_Border.color = Ixvirex.Lobby.BORDER_COLOR;
            this.m_Border.rectTransform.sizeDelta = Ixvirex.Lobby.CELL_UNSELECTED_SIZE;
        }

        /// <summary>
        /// 鎖住
        /// </summary>
        public void Lock()
        {
            m_Button.enabled = false;
        }

        #endregion

        #region Private API
        /// <summary>
        /// icon
        /// </summary>
        private IEnumerator LoadIcon(string _iconPath)
        {
            mCurrentIcon = string.Empty;

            LoadBundleIconUnit loadUnit = AssetManUtility.LoadIconFromBundle(_iconPath);
            yield return loadUnit.Wait();

            if (loadUnit.Texture != null)
            {
                this.m_Icon.texture = loadUnit.Texture;
                this.m_Icon.color = Color.white;
                mCurrentIcon = _iconPath;
            }
            else
            {
                this.m_Icon.texture = AssetMan.DefaultIcon;
                this.m_Icon.color = Ixvirex.Lobby.INVISIBLE_COLOR;
                mCurrentIcon = string.Empty;
            }
        }

        private void OnClick_Button()
        {
            if (OnSelectCallback != null)
            {
                OnSelectCallback(this);
            }
            m_Border.sprite = SpriteSheet.GetSprite("pic_white_on");
            m_Border.color = Color.white;
            m_Border.rectTransform.sizeDelta = Ixvirex.Lobby.CELL_SELECTED_SIZE;
        }

        #endregion
    }
}
