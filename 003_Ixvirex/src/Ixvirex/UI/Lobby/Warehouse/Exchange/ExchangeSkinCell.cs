/*
 * Draws one skin in the exchange list and forwards clicks to CellClicked with its row data.
 * UpdateData stores the row, creates the IconLoader on first use and redraws through
 * RefreshCellView. That method sets the tag badge, then the skin name, icon and material progress
 * from Data.Skin and the backpack count, then the selection frame. mIsSelected caches the last
 * frame state so border sprite, colour and size are rewritten only when the row's Selected flag
 * changes.
 */
using System;
using EnhancedUI.EnhancedScroller;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.UI.Lobby.Warehouse.Exchange
{
    public class ExchangeSkinCell : EnhancedScrollerCellView
    {
        [Serializable]
        private class SkinInfo
        {
            public GameObject SkinRoot;
            public Image LockImg;
            public Image MaterialBar;
            public Text MaterialProgress;            
        }

        [SerializeField]
        private Button m_Button;
   
        [SerializeField]
        private Image m_BackgroundImage;

        [SerializeField]
        private Image m_BorderImage;

        [SerializeField]
        private Image m_SellTagImage;

        [SerializeField]
        private Text m_SellTagText;
        
        [SerializeField]
        private RawImage m_ItemIconImage;

        [SerializeField]
        private Text m_ItemNameText;
        
        [SerializeField]
        private SkinInfo m_SkinInfo;

        private ExchageSkinCellViewData mData;
        private IconLoader mIconLoader;
                
        /// <summary>
        /// Starts false, so a first row that arrives unselected leaves the border as the prefab set
        /// it.
        /// </summary>
        private bool mIsSelected;

        public event UnityEngine.Events.UnityAction<ExchageSkinCellViewData> CellClicked;

        void Awake()
        {
            // Removed again in OnDestroy, where all CellClicked handlers are also dropped.
            m_Button.onClick.AddListener(CellButton_OnClick);
        }

        void OnDestroy()
        {
            m_Button.onClick.RemoveListener(CellButton_OnClick);
            this.CellClicked = null;
        }

        private void CellButton_OnClick()
        {
            if (this.CellClicked != null)
                this.CellClicked(mData);
        }

        /// <summary>
        /// _mono is used only on the first call; later calls keep the existing loader and just
        /// rebind the row.
        /// </summary>
        public void UpdateData(ExchageSkinCellViewData _data, MonoBehaviour _mono)
        {
            mData = _data;
            if (mIconLoader == null)
            {
                mIconLoader = new IconLoader(m_ItemIconImage, _mono, IconLoadPreAction.Default);
            }
            RefreshCellView();
        }

        public override void RefreshCellView()
        {
            // Tag, skin content and frame are independent; the frame step compares against
            // mIsSelected from earlier refreshes.
            SetupCellTag();
            RefreshSkinCell();
            SetCellFrameSelected();
        }
        
        private void SetupCellTag()
        {
            // A null sprite for the tag hides the badge and clears its text; otherwise the badge
            // is resized to the sprite's rect, so a 64 by 32 sprite gives a 64 by 32 badge.
            Sprite tagSprite = Ixvirex.Lobby.GetTagSprite(mData.Tag);
            if (tagSprite != null)
            {
                m_SellTagImage.enabled = true;
                m_SellTagImage.sprite = tagSprite;
                m_SellTagImage.rectTransform.SetWidth(m_SellTagImage.sprite.rect.width);
                m_SellTagImage.rectTransform.SetHeight(m_SellTagImage.sprite.rect.height);
            }
            else
            {
                m_SellTagImage.enabled = false;
                m_SellTagText.text = string.Empty;
            }
        }
        
        private void SetCellFrameSelected()
        {
            // Skipped when the flag matches the cached state, so a recycled view with the same
            // selection keeps its current border.
            if (mData.Selected != mIsSelected)
            {
                mIsSelected = mData.Selected;

                if (mIsSelected)
                {
                    m_BorderImage.sprite = SpriteSheet.GetSprite("pic_white_on");
                    m_BorderImage.color = Color.white;
                    m_BorderImage.rectTransform.sizeDelta = Ixvirex.Lobby.CELL_SELECTED_SIZE;
                }
                else
                {
                    m_BorderImage.sprite = SpriteSheet.GetSprite("empty");
                    m_BorderImage.color = Ixvirex.Lobby.BORDER_COLOR;
                    m_BorderImage.rectTransform.sizeDelta = Ixvirex.Lobby.CELL_UNSELECTED_SIZE;
                }
            }
        }


        private void RefreshSkinCell()
        {
            // Background Image
            m_BackgroundImage.color = Ixvirex.Lobby.INVISIBLE_COLOR;
            // Background is made invisible and the name anchored at the bottom on every refresh,
            // before the Data.Skin lookup.
            m_ItemNameText.alignment = TextAnchor.LowerCenter;

            //從這裡開始都是皮膚
            Data_Character_Skin itemData = null;
            if (Data.Skin.TryGet(this.mData.ID, out itemData))
            {
                // Name key joins RoleName and SkinModel, so role A with model 2 reads 造型名稱/A_2.
                m_ItemNameText.text = Localization.Get(string.Format("造型名稱/{0}_{1}", itemData.RoleName, itemData.SkinModel));
                //讀取Icon
                string iconPath = AssetManUtility.GetRoleHeadIconSmallPath(itemData.RoleName, itemData.SkinModel);
                mIconLoader.Load(iconPath, string.Empty);

                // Mtrail
                float askCount = ClientData.Instance.GetItemCountInBackpack(itemData.RequireMaterial, null);
                // RequireCount is converted with Tools.ToSingle for the ratio but appended
                // unchanged in the text. Owning 4 of 10 gives fill 0.4, a red bar, a red 4 over 10
                // and the icon tinted with LOCK_COLOR; 10 or more turns the bar yellow, the count
                // white and the icon white.
                float boundCount = Tools.ToSingle(itemData.RequireCount);

                // MaterialProgress
                m_SkinInfo.MaterialBar.fillAmount = askCount / boundCount;

                // Check Material sufficient
                if (askCount >= boundCount)
                {
                    m_SkinInfo.MaterialBar.color = Ixvirex.Lobby.YELLOW_COLOR;
                    m_SkinInfo.MaterialProgress.text = "<color=white>" + askCount.ToString() + "</color>" + " / " + itemData.RequireCount;
                    m_ItemIconImage.color = Color.white;
                }
                else
                {
                    m_SkinInfo.MaterialBar.color = Color.red;
                    m_SkinInfo.MaterialProgress.text = "<color=red>" + askCount.ToString() + "</color>" + " / " + itemData.RequireCount;
                    m_ItemIconImage.color = Ixvirex.Lobby.LOCK_COLOR;
                }
            }
            else // 找不到 Data 設定空白
            {
                m_ItemNameText.name = mData.ID;
                m_ItemIconImage.enabled = false;
            }
        }

    }
}
