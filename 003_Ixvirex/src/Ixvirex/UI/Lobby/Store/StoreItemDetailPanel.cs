/*
 * Fills and shows the store's detail panel for a general item. Show takes the table item from
 * args[0] and the store cell data from args[1]. The background rank and rank badge come from the
 * cell data, while the name, description and icon come from the item's id and icon number. Tags
 * are set up and hidden through a StoreDetailTagSetter. The canvas is enabled only after every
 * step succeeds; an exception is logged and skips that step.
 */
using EnhancedUI.EnhancedScroller;
using Ixvirex.UI.Lobby.Parameter;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.UI.Lobby.Store
{
    [AddComponentMenu("GunsRush/UI/Lobby/Store/StoreItemDetailPanel")]
    public class StoreItemDetailPanel : PanelEx
    {
        #region SerializeFields
        [SerializeField]
        private RawImage            m_ItemIconImage;
        [SerializeField]
        private Image               m_ItemRankImage;
        [SerializeField]
        private Image               m_ItemBG;
        [SerializeField]
        private Text                m_ItemNameText;
        [SerializeField]
        private Text                m_ItemDescriptionText;
        [SerializeField]
        private Text                m_ItemAmountText;
        [SerializeField]
        private TagInfo             m_TagInfo;
        #endregion SerializeFields

        #region Fields

        /// <summary>
        /// Kept from the last Show and read for the rank sprites and the tags.
        /// </summary>
        private StoreItemCellViewData mStoreItemData;
        private IconLoader mIconLoader;

        private StoreDetailTagSetter mTagSetter = new StoreDetailTagSetter();
        #endregion Fields

        #region Methods
        protected override void Awake()
        {
            base.Awake();
            mIconLoader = new IconLoader(m_ItemIconImage, this, IconLoadPreAction.Default);
        }

        public override void Show(params object[] args)
        {
            try
            {
                Data_Item itemData = (Data_Item)args[0];
                mStoreItemData = (StoreItemCellViewData)args[1];

                // Background Image Setup
                m_ItemBG.sprite = Ixvirex.Lobby.GetBGRankSprite(mStoreItemData.Rank);

                // Rank Image Setup
                if(mStoreItemData.Detail.品級 > 0)
                {
                    m_ItemRankImage.enabled = true;
                    m_ItemRankImage.sprite = Ixvirex.Lobby.GetWeaponRankSprite(mStoreItemData.Detail.品級);
                }
                else
                {
                    m_ItemRankImage.enabled = false;
                }

                // Text Setup
                m_ItemNameText.text = Localization.Get(string.Format("道具名稱/{0}", itemData.Id));
                m_ItemDescriptionText.text = Localization.Get(string.Format("tip/{0}", itemData.Id));
                m_ItemAmountText.text = string.Empty;

                // Icon Image Setup
                string iconUrl = string.Format("pic/item/{0}", itemData.ICON圖號);
                mIconLoader.Load(iconUrl, string.Empty);

                // Tag Setup
                mTagSetter.SetupTagInfo(m_TagInfo, mStoreItemData);

                m_Canvas.enabled = true;
            }
            catch(Exception e)
            {
                DebugHelper.LogException(e);
            }
        }

        /// <summary>
        /// Hides the panel by disabling the canvas and the tag display.
        /// </summary>
        public override void Hide()
        {
            m_Canvas.enabled = false;
            mTagSetter.HideTagInfo(m_TagInfo);
        }
        #endregion Methods
    }
}
