/*
 * Shows the detail of one skin: a name image and a localized name, a large role-head background,
 * and the material it needs with an owned/required bar. Show takes the skin record and an owned
 * flag. SetMaterialInfo works out whether enough material is held and stores the answer in
 * mMaterialEnough. ShowGetRankupItem then acts only for an owned skin: it moves the material block
 * to its exchange position and shows an exchange button enabled by that flag. The exchange button
 * sends a skin_exchange socket request, and tapping the material icon opens the lobby item detail
 * dialog.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.UI.Lobby.Warehouse.Exchange
{
    public class SkinDetailPanel : PanelEx
    {
        #region 配置的物件
        [SerializeField] private Image m_SkinNameImg;
        [SerializeField] private Text m_SkinNameText;
        [SerializeField] private RawImage m_SkinBGImage;
        [SerializeField] private MaterialInfo m_MaterialInfo;
        /// <summary>
        /// Inspector-bound widgets of the material block; MaterialRoot is placed by Show and may be
        /// moved again by ShowGetRankupItem.
        /// </summary>
        [System.Serializable] private class MaterialInfo
        {
            public RectTransform MaterialRoot;
            public RawImage MaterialIcon;
            public Button MaterialIconBtn;
            public Text MaterialName;
            public Image MaterialBar;
            public Text MaterialProgress;
        }
        [SerializeField] private ExchangeButton m_ExchangeBtn;
        /// <summary>
        /// Widgets of the exchange block; Show hides ButtonRoot and only ShowGetRankupItem shows it
        /// again, for an owned skin.
        /// </summary>
        [System.Serializable] private class ExchangeButton
        {
            public GameObject ButtonRoot;
            public Button Button;
            public Text ButtonText;
            public Text ExchangeInfoText;
            public RawImage RankupImage;
        }
        #endregion 配置的物件

        #region 自定义数据
        /// <summary>
        /// Set from Show's second argument; while false the exchange block stays hidden.
        /// </summary>
        private bool mSkinOwned = false;
        /// <summary>
        /// Written by SetMaterialInfo and read by ShowGetRankupItem, so it is only current after
        /// SetMaterialInfo has run for the present skin.
        /// </summary>
        private bool mMaterialEnough = false;
        /// <summary>
        /// Item ID looked up in Start only to load the icon shown on the exchange button.
        /// </summary>
        private string mUpgradeItemID = "80036";

        /// <summary>
        /// Layout used while the exchange block is hidden; Show restores it every time because the
        /// same panel is reused for different skins.
        /// </summary>
        private readonly Vector2 mMaterialInfoOriginPos = new Vector2(-275f, 140f);
        private readonly Vector2 mMaterialInfoOriginAnchor = new Vector2(0.5f, 1f);

        /// <summary>
        /// Layout used while the exchange block is visible, applied by ShowGetRankupItem.
        /// </summary>
        private readonly Vector2 mMaterialInfoExchangePos = new Vector2(-745f, 275f);
        private readonly Vector2 mMaterialInfoExchangeAnchor = new Vector2(0.5f, 0f);

        /// <summary>
        /// Skin record from the last Show; SetMaterialInfo and both button callbacks read it, so
        /// they assume Show has already run.
        /// </summary>
        private Data_Character_Skin mSkinData = null;

        private IconLoader mRankUpIconLoader = null;
        private IconLoader mSkinBGLoader = null;
        private IconLoader mMaterialnBGLoader = null;
        #endregion 自定义数据

        #region Unity Function
        /// <summary>
        /// The loaders are created here, so Show relies on Start having run first. The rank-up icon
        /// is requested only when the item lookup succeeds.
        /// </summary>
        protected override void Start()
        {
            base.Start();

            mMaterialnBGLoader = new IconLoader(m_MaterialInfo.MaterialIcon, this, IconLoadPreAction.Default);

            mSkinBGLoader = new IconLoader(m_SkinBGImage, this, IconLoadPreAction.ToBlack);

            Data_Item itemData = null;
            mRankUpIconLoader = new IconLoader(this.m_ExchangeBtn.RankupImage, this, IconLoadPreAction.Default);
            if (Data.Item.TryGet(mUpgradeItemID, out itemData))
            {
                string rankUpIconPath = string.Format("pic/item/{0}", itemData.ICON圖號);
                this.mRankUpIconLoader.Load(rankUpIconPath, string.Empty);
            }
            this.m_ExchangeBtn.Button.onClick.AddListener(this.Exchange_RankupItem);
            this.m_ExchangeBtn.ButtonText.text = Localization.Get("介面文字/兌換");
            this.m_ExchangeBtn.ExchangeInfoText.text = Localization.Get("商店/兌換升星提示");

            this.m_MaterialInfo.MaterialIconBtn.onClick.AddListener(this.ShowMaterialItemDetail);
        }
        protected override void OnDestroy()
        {
            base.OnDestroy();
            this.m_MaterialInfo.MaterialIconBtn.onClick.RemoveAllListeners();
        }
        #endregion Unity Function

        /// <summary>
        /// args[0] must be a Data_Character_Skin and args[1] a bool. A wrong type or too few
        /// arguments throws before the canvas is enabled, and the exception is only logged.
        /// </summary>
        public override void Show(params object[] args)
        {
            try
            {
                this.mSkinData = (Data_Character_Skin)args[0];
                this.mSkinOwned = (bool)args[1];

                this.m_Canvas.enabled = true;

                string fileName = string.Format("word_{0}", this.mSkinData.RoleName);
                this.m_SkinNameImg.sprite = SpriteSheet.GetSprite(fileName);
                // The image shows only when the sprite sheet has a word sprite for this role; the
                // text name below is set either way.
                this.m_SkinNameImg.enabled = (this.m_SkinNameImg.sprite != null) ? true : false;

                this.m_SkinNameText.text = Localization.Get(string.Format("造型名稱/{0}_{1}", this.mSkinData.RoleName, this.mSkinData.SkinModel));

                string iconPath = AssetManUtility.GetRoleHeadIconBigPath(this.mSkinData.RoleName, this.mSkinData.SkinModel);
                this.mSkinBGLoader.Load(iconPath, string.Empty);

                // Resets to the hidden-exchange layout first; ShowGetRankupItem moves it again
                // only for an owned skin.
                this.m_MaterialInfo.MaterialRoot.anchoredPosition = this.mMaterialInfoOriginPos;
                this.m_MaterialInfo.MaterialRoot.SetAnchors(this.mMaterialInfoOriginAnchor);
                this.m_ExchangeBtn.ButtonRoot.SetActive(false);

                // Order matters: SetMaterialInfo sets mMaterialEnough, which ShowGetRankupItem
                // uses for the button's interactable state.
                this.SetMaterialInfo();
                this.ShowGetRankupItem();
            }
            catch (System.Exception ex)
            {
                // Only the stack trace is logged, not the exception message.
                string message = string.Format("Show skin detail error , ex: {0}", ex.StackTrace);
                DebugHelper.LogError(message);
            }
        }
        public override void Hide()
        {
            this.m_Canvas.enabled = false;
        }

        /// <summary>
        /// When the material ID is not in Data.Item, the raw ID is shown as the name and no icon is
        /// loaded. Example: with 3 held and RequireCount "5", the text reads "3/5", the bar fills
        /// by 3 divided by 5, it turns red and mMaterialEnough is cleared. With 5 or more held the
        /// bar turns yellow and the flag is set.
        /// </summary>
        private void SetMaterialInfo()
        {
            Data_Item exchangeItemData = null;
            if (Data.Item.TryGet(this.mSkinData.RequireMaterial, out exchangeItemData))
            {
                this.m_MaterialInfo.MaterialName.text = Localization.Get(string.Format("道具名稱/{0}", this.mSkinData.RequireMaterial));
                string iconPath = string.Format("pic/item/{0}", exchangeItemData.ICON圖號);
                this.mMaterialnBGLoader.Load(iconPath, string.Empty);
            }
            else
            {
                this.m_MaterialInfo.MaterialName.text = this.mSkinData.RequireMaterial;
            }

            var currentExchamgePartsOwnsCount = ClientData.Instance.GetItemCountInBackpack(this.mSkinData.RequireMaterial);
            var maxCount = Tools.ToSingle(this.mSkinData.RequireCount);
            this.m_MaterialInfo.MaterialProgress.text = currentExchamgePartsOwnsCount.ToString() + "/" + this.mSkinData.RequireCount;
            this.m_MaterialInfo.MaterialBar.fillAmount = currentExchamgePartsOwnsCount / maxCount;
            if (currentExchamgePartsOwnsCount >= maxCount)
            {
                this.mMaterialEnough = true;
                this.m_MaterialInfo.MaterialBar.color = Ixvirex.Lobby.YELLOW_COLOR;
            }
            else
            {
                this.mMaterialEnough = false;
                this.m_MaterialInfo.MaterialBar.color = Color.red;
            }
        }
        /// <summary>
        /// A skin that is not owned changes nothing here, so the layout and hidden button set by
        /// Show remain.
        /// </summary>
        private void ShowGetRankupItem()
        {
            if (this.mSkinOwned == false)
            {
                return;
            }

            this.m_MaterialInfo.MaterialRoot.anchoredPosition = this.mMaterialInfoExchangePos;
            this.m_MaterialInfo.MaterialRoot.SetAnchors(this.mMaterialInfoExchangeAnchor);
            this.m_ExchangeBtn.ButtonRoot.SetActive(true);
            this.m_ExchangeBtn.Button.interactable = this.mMaterialEnough;
        }

        #region Button Callback
        /// <summary>
        /// Sends the same skin_exchange request as SkinExchangePanel's buy button, built from the
        /// role and skin of the shown record. The material count is not checked again here; only
        /// the button's interactable state gates it.
        /// </summary>
        private void Exchange_RankupItem()
        {
            var data = new SkinBuyData();
            data.role = this.mSkinData.RoleName;
            data.skin = this.mSkinData.SkinModel;
            
            var jsonContent = JsonTools.ToJson(data);
            var reqMessage = "skin_exchange " + jsonContent;
            var req = SocketRequestFactory.Create(SocketReqMode.Default, reqMessage);
            req.SetContent(string.Empty);
            req.Send();
        }

        /// <summary>
        /// Does nothing when no LobbyModal instance exists.
        /// </summary>
        private void ShowMaterialItemDetail()
        {
            if (LobbyModal.Instance != null)
            {
                LobbyModal.Instance.ItemDetailDialog.Show("skin", this.mSkinData.RequireMaterial);
            }
        }
        #endregion Button Callback
    }
}
