/*
 * Renders one scroller row of up to three lucky-bag rewards, one reward in each nested
 * LuckyBagContentView. UpdateData expects an array of at least three entries, where the later ones
 * may be null; a null entry hides that slot's button and clears its amount. Only content Type 3
 * fills a slot from the item table, while types 1 and 2 only show the button. Each slot's
 * StoreLuckyBagButton gets the reward's Value as its ItemID. Awake sets the localized day and
 * forever texts once for all three slots.
 */
using EnhancedUI.EnhancedScroller;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.UI.Lobby.Store.ItemBox.LuckyBag
{
    public class LuckyBagCellView : EnhancedScrollerCellView
    {
        #region Fields
        [SerializeField]
        private LuckyBagContentView m_LeftContentView;
        [SerializeField]
        private LuckyBagContentView m_MiddleContentView;
        [SerializeField]
        private LuckyBagContentView m_RightContentView;

        #endregion Fields

        #region Methods

        #region MonoBehaviour Callback
        void Awake()
        {
            string dayText = Localization.Get("介面文字/日數", "{0}日");
            string foreverText = Localization.Get("介面文字/永久");

            m_LeftContentView.DayText = m_MiddleContentView.DayText = m_RightContentView.DayText = dayText;
            m_LeftContentView.ForeverText = m_MiddleContentView.ForeverText = m_RightContentView.ForeverText = foreverText;
        }

        #endregion MonoBehaviour Callback

        /// <summary>
        /// _mono is the MonoBehaviour that the icon loaders are created on; the owning panel passes
        /// itself.
        /// </summary>
        public void UpdateData(Data_LuckyBag.Content[] _data, MonoBehaviour _mono)
        {
            UpdateView(m_LeftContentView, _data[0], _mono);
            UpdateView(m_MiddleContentView, _data[1], _mono);
            UpdateView(m_RightContentView, _data[2], _mono);

            UpdateButtonID(m_LeftContentView.Button, _data[0]);
            UpdateButtonID(m_MiddleContentView.Button, _data[1]);
            UpdateButtonID(m_RightContentView.Button, _data[2]);
        }

        /// <summary>
        /// For a null slot the method returns early, so the button keeps its previous ItemID.
        /// </summary>
        private void UpdateButtonID(StoreLuckyBagButton _button, Data_LuckyBag.Content _data)
        {
            if(_button == null || _data == null)
            {
                return;
            }

            _button.ItemID = _data.Value;
        }

        private void UpdateView(LuckyBagContentView view, Data_LuckyBag.Content data, MonoBehaviour _mono)
        {
            if(data == null)
            {
                view.Button.gameObject.SetActive(false);
                view.amountText.text = string.Empty;
                return;
            }
            view.Button.gameObject.SetActive(true);
            switch (data.Type)
            {
                case 1:
                    break;
                case 2:
                    break;
                case 3:
                    // The loader is created on the slot's first Type 3 content and reused after
                    // that.
                    view.SetIconLoadMono(_mono);
                    view.UpdateData(data);
                    break;
            }
        }

        #endregion Methods

        #region Nested Classes
        /// <summary>
        /// Serializable so each slot's references can be set in the Inspector; DayText and
        /// ForeverText are hidden there because Awake assigns them.
        /// </summary>
        [Serializable]
        class LuckyBagContentView
        {
            public Image backgroundImage;
            public RawImage iconImage;
            public Text amountText;
            public StoreLuckyBagButton Button;

            public GameObject TagRoot;
            public Text TagText;

            public Image RankImage;
            public Text NameText;

            /// <summary>
            /// Stays null until SetIconLoadMono runs; until then UpdateData skips loading the icon.
            /// </summary>
            private IconLoader mIconLoader;
            private Data_Item mItemData;

            public GameObject RatioTagRoot;
            public Text RatioText;

            /// <summary>
            /// Day
            /// </summary>
            [HideInInspector]
            public string DayText = string.Empty;
            [HideInInspector]
            public string ForeverText = string.Empty;

            /// <summary>
            /// True when the reward's TagIcon is 1; it controls whether the ratio tag is shown.
            /// </summary>
            public bool IsPickUp { get; set; }

            public void SetIconLoadMono(MonoBehaviour _mono)
            {
                if(mIconLoader == null)
                {
                    mIconLoader = new IconLoader(iconImage, _mono, IconLoadPreAction.Default);
                }
            }

            public void UpdateData(Data_LuckyBag.Content _data)
            {
                // Returns without changes when the content is null or its Value is not in the item
                // table, so the slot keeps its earlier visuals.
                if(_data == null || !Data.Item.TryGet(_data.Value, out mItemData))
                {
                    return;
                }
                bool isWeapon = mItemData.道具類別 == 11;
                int bgRank = isWeapon ? mItemData.品級 : mItemData.品階類別;
                backgroundImage.sprite = Ixvirex.Lobby.GetBGRankSprite(bgRank);
                NameText.text = Localization.Utility.GetItemName(mItemData);

                // Icon
                string iconUrl = string.Format("pic/item/{0}", mItemData.ICON圖號);
                if(mIconLoader != null)
                {
                    mIconLoader.Load(iconUrl, string.Empty);
                }

                // Tag 必有顯示：為必定有的獎項
                bool isMustHave = _data.Tag == "必有";
                // TagText is always written, but TagRoot is visible only when the tag equals that
                // exact value.
                TagRoot.SetActive(isMustHave);
                TagText.text = _data.Tag;


                if (isWeapon)
                {
                    // 武器獎項為 Rank
                    RankImage.gameObject.SetActive(true);
                    RankImage.sprite = Ixvirex.Lobby.GetWeaponRankSprite(bgRank);

                    // 武器獎項為 Day
                    amountText.text = _data.ValidDays != -1 ? string.Format(DayText, _data.ValidDays) : ForeverText;
                }
                else
                {
                    if (mItemData.品級 > 0)
                    {
                        RankImage.gameObject.SetActive(true);
                        RankImage.sprite = Ixvirex.Lobby.GetWeaponRankSprite(mItemData.品級);
                    }
                    else
                    {
                        RankImage.gameObject.SetActive(false);
                    }

                    // Non-weapon rewards show their count instead, e.g. Amount 5 gives "x5".
                    amountText.text = string.Format("x{0}", _data.Amount);
                }

                IsPickUp = _data.TagIcon == 1;
                if(IsPickUp)
                {
                    RatioText.text = Localization.Get("寶箱/碎片加倍", "碎片加倍");
                }
                // RatioText is only rewritten when the tag is shown, but the root is toggled in
                // both cases.
                RatioTagRoot.SetActive(IsPickUp);
            }
        }

        #endregion Nested Classes
    }
}
