namespace Ixvirex.UI.Lobby.Members
{
#if !LOBBY_DEBUG
#pragma warning disable 0414
#endif
    using UnityEngine;
    using UnityEngine.UI;

    public class MembersSkinDetailPanel : PanelEx
    {
        #region user variable(s)

        // ----- custom definitions -------------------------
        [System.Serializable]
        private class MaterialInfo
        {
            public RectTransform MaterialRoot;
            public RawImage MaterialIcon;
            public Button MaterialIconBtn;
            public Text MaterialName;
            public Image MaterialBar;
            public Text MaterialProgress;
        }

        // ----- public variable definitions ----------------

        // ----- private variable definitions ---------------

        [SerializeField]
        private Image m_SkinNameImg;

        [SerializeField]
        private Text m_SkinNameText;

        [SerializeField]
        private MaterialInfo m_MaterialInfo;

        [SerializeField]
        private LobbyButton m_ApplyButton;

        [SerializeField]
        private LobbyButton m_DirectBuyButton;

        [SerializeField]
        private LobbyButton m_ChestBuyButton;

        [SerializeField]
        private LobbyButton m_ExchangeBtn;

        //-----------------------------------

        private MemberItemState mSkinState;

        private RoleData mRoleData;

        private Data_Character_Skin mSkinData;

        private IconLoader mMaterialnBGLoader;  //材料的圖片

        private Data_Item mMaterialItem;

        private SkinCellData mSelectedData;

        private int mNowCount;  //時有材料數量

        private int mRequireCount;  //需要數量

        #endregion

        #region public Variable definitions (see description)

        #endregion

        #region unity evnet


        protected override void Awake()
        {
            base.Awake();

            // 材料詳細資訊
            m_MaterialInfo.MaterialIconBtn.onClick.AddListener(() => LobbyModal.Instance.ItemDetailDialog.Show("skin", mSkinData.RequireMaterial));

            // 更換造型
            m_ApplyButton.Button.onClick.AddListener(ApplyButton_OnClick);

            //直購碎片
            m_DirectBuyButton.Button.onClick.AddListener(DirectBuyButton_OnClick);

            //寶箱碎片
            m_ChestBuyButton.Button.onClick.AddListener(ChestBuyButton_OnClick);

            // 兌換
            m_ExchangeBtn.Button.onClick.AddListener(ExchangeButto_OnClick);

            //-----------------------------------

            m_ApplyButton.ButtonText.text = Localization.Get("介面文字/更換");
            m_DirectBuyButton.ButtonText.text = Localization.Get("介面文字/直購碎片", "直購碎片");
            m_ChestBuyButton.ButtonText.text = Localization.Get("介面文字/寶箱抽碎片", "寶箱抽碎片");
            m_ExchangeBtn.ButtonText.text = Localization.Get("介面文字/兌換");
        }

        protected override void Start()
        {
            base.Start();

            mMaterialnBGLoader = new IconLoader(m_MaterialInfo.MaterialIcon, this, IconLoadPreAction.Default);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            m_MaterialInfo.MaterialIconBtn.onClick.RemoveAllListeners();

            m_ApplyButton.Button.onClick.RemoveAllListeners();

            m_DirectBuyButton.Button.onClick.RemoveAllListeners();

            m_ChestBuyButton.Button.onClick.RemoveAllListeners();

            m_ExchangeBtn.Button.onClick.RemoveAllListeners();
        }

        #endregion

        #region custom event listener(s)

        /// <summary>
        /// 換到這個Skin
        /// </summary>
        private void ApplyButton_OnClick()
        {
            string content = string.Format("change_skin {{\"role\":\"{0}\",\"skin\":\"{1}\"}}", mSkinData.RoleName.ToLower(), mSelectedData.id);
            ISocketRequest req = SocketRequestFactory.Create(SocketReqMode.Default, content);
            req.SetContent(string.Empty);
            req.Send();
        }

        /// <summary>
        /// 直購
        /// </summary>
        private void DirectBuyButton_OnClick()
        {
            switch (mMaterialItem.IGrocery.BuyPath)
            {
                //商城購買
                case 1:
                    Ixvirex.Lobby.Instance.SwitchPage(LobbyPage.Iap);
                    break;

                //寶箱購買
                case 2:
                    Ixvirex.Lobby.Instance.SwitchPage(LobbyPage.Store, StoreCategory.Chests);
                    break;

                //活動購買
                case 3:
                    break;

                //直購
                default:
                    int num = mRequireCount - mNowCount;
                    LobbyModal.Instance.PurchaseItemModal.Show(PurchaseItemType.Fragments, mMaterialItem, num);
                    break;
            }
        }

        /// <summary>
        /// 寶箱碎片
        /// </summary>
        private void ChestBuyButton_OnClick()
        {
            Ixvirex.Lobby.Instance.SwitchPage(LobbyPage.StoreMallItem, StoreCategory.Chests);
            System.Action _backAction = () => Ixvirex.Lobby.Instance.SwitchPage(LobbyPage.MembersSkinSelect, mRoleData, true);
            Ixvirex.Lobby.Instance.ReplacePageBackAction(LobbyPage.StoreMallItem, _backAction);
        }

        /// <summary>
        /// 兌換造型
        /// </summary>
        private void ExchangeButto_OnClick()
        {
            SkinBuyJsonData json = new SkinBuyJsonData();
            json.role = mSkinData.RoleName;
            json.skin = mSkinData.SkinModel;
            string content = JsonTools.ToJson(json);
            string body = string.Format("skin_exchange {0}", content);
            ISocketRequest req = SocketRequestFactory.Create(SocketReqMode.Default, body);
            req.SetContent(string.Empty);
            req.Send();
        }

        #endregion

        #region public method(s) (see description for their documentations)

        public override void Show(params object[] args)
        {
            try
            {
                // 取出角色模型資料
                mSelectedData = (SkinCellData)args[0];
                mRoleData = (RoleData)args[1];
                mSkinData = mSelectedData.Detail;

                m_Canvas.enabled = true;
                string wordImgName = string.Format("word_{0}", mSkinData.RoleName);
                m_SkinNameImg.sprite = SpriteSheet.GetSprite(wordImgName);
                if (m_SkinNameImg.sprite != null)
                {
                    m_SkinNameImg.enabled = true;
                    float currentHeight = m_SkinNameImg.sprite.texture.height;
                    float currentWidth = m_SkinNameImg.sprite.texture.width;

                    float _changeHeihgt = 120F;
                    float per = _changeHeihgt / currentHeight;
                    m_SkinNameImg.rectTransform.SetHeight(120);
                    m_SkinNameImg.rectTransform.SetWidth(currentWidth * per);
                }

                string _nameKey = string.Format("造型名稱/{0}_{1}", mSkinData.RoleName, mSkinData.SkinModel);

                m_SkinNameText.text = Localization.Get(_nameKey, string.Empty);

                UpdateStateAndInfo();
                SetButtons();
            }
            catch (System.Exception _ex)
            {
                string _errorMsg = string.Format("Show skin detail error , ex: {0}", _ex.StackTrace);
                DebugHelper.LogError(_errorMsg);
            }
        }

        public override void Hide()
        {
            m_Canvas.enabled = false;
        }

        /// <summary>
        /// 設置每狀態的按鈕顯示
        /// </summary>
        private void SetButtons()
        {

            // 按鈕都隱藏在這集合起來管理
            switch (mSkinState)
            {
                //顯示更換按鈕
                case MemberItemState.Owned:
                    m_ApplyButton.ButtonRoot.SetActive(true);
                    m_ExchangeBtn.ButtonRoot.SetActive(false);
                    m_DirectBuyButton.ButtonRoot.SetActive(false);
                    m_ChestBuyButton.ButtonRoot.SetActive(false);
                    break;

                //顯示目前使用中
                case MemberItemState.Equiped:
                    m_ApplyButton.ButtonRoot.SetActive(false);
                    m_ExchangeBtn.ButtonRoot.SetActive(false);
                    m_DirectBuyButton.ButtonRoot.SetActive(false);
                    m_ChestBuyButton.ButtonRoot.SetActive(false);
                    break;

                //都顯示購買
                case MemberItemState.NotOwned:
                    m_ApplyButton.ButtonRoot.SetActive(false);
                    m_ExchangeBtn.ButtonRoot.SetActive(false);

                    bool cheatHideChest = mSkinData.HideChestBuy == 1 ? false : true;
                    m_ChestBuyButton.ButtonRoot.SetActive(cheatHideChest && !SingletonBase<TeamInfo>.Instance.IsTeamCreated);
                    m_DirectBuyButton.ButtonRoot.SetActive(mMaterialItem.IsBuyAvailable());
                    CheckBuyPath();
                    break;

                //顯示兌換
                case MemberItemState.EnoughToExchange:
                    m_ApplyButton.ButtonRoot.SetActive(false);
                    m_ExchangeBtn.ButtonRoot.SetActive(true);
                    m_DirectBuyButton.ButtonRoot.SetActive(false);
                    m_ChestBuyButton.ButtonRoot.SetActive(false);
                    break;
            }
            m_ChestBuyButton.ButtonRoot.SetActive(false);

        }

        /// <summary>
        /// 更新顯示
        /// </summary>
        private void UpdateStateAndInfo()
        {
            m_MaterialInfo.MaterialRoot.gameObject.SetActive(true);
            if (Data.Item.TryGet(mSkinData.RequireMaterial, out mMaterialItem))
            {
                // 取圖
                string iconPath = string.Format("pic/item/{0}", mMaterialItem.ICON圖號);
                mMaterialnBGLoader.Load(iconPath);

            }
            mNowCount = ClientData.Instance.GetItemCountInBackpack(mSkinData.RequireMaterial);
            if (mSelectedData.owned)
            {
                m_MaterialInfo.MaterialBar.fillAmount = 1;
                m_MaterialInfo.MaterialBar.color = Ixvirex.Lobby.YELLOW_COLOR;

                mSkinState = mSelectedData.equiped == 1 ? MemberItemState.Equiped : MemberItemState.Owned;

                //數字
                m_MaterialInfo.MaterialProgress.text = string.Format("{0}", mNowCount.ToString());

            }
            else
            {
                mRequireCount = Tools.ToInt32(mSkinData.RequireCount);

                m_MaterialInfo.MaterialBar.fillAmount = (float)mNowCount / mRequireCount;
                if (mNowCount >= mRequireCount)
                {
                    m_MaterialInfo.MaterialBar.color = Ixvirex.Lobby.YELLOW_COLOR;
                    mSkinState = MemberItemState.EnoughToExchange;
                    //數字
                    m_MaterialInfo.MaterialProgress.text = string.Format("{0}/{1}", mNowCount.ToString(), mSkinData.RequireCount);

                }
                else
                {
                    m_MaterialInfo.MaterialBar.color = Color.red;
                    mSkinState = MemberItemState.NotOwned;
                    //數字
                    m_MaterialInfo.MaterialProgress.text = string.Format("<color=red>{0}</color>/{1}", mNowCount.ToString(), mSkinData.RequireCount);

                }
            }

        }

        private void CheckBuyPath()
        {
            m_DirectBuyButton.Button.interactable = true;
            m_DirectBuyButton.ButtonText.text = Localization.Get("介面文字/直購碎片", "直購碎片");

            if (mMaterialItem.IGrocery.BuyPath > 0)
            {
                m_DirectBuyButton.ButtonRoot.SetActive(true);
                m_DirectBuyButton.Button.interactable = !mMaterialItem.IsBuyFromActivity();
                switch (mMaterialItem.IGrocery.BuyPath)
                {
                    // 1商城 2寶箱 3活動 9直購
                    case 1:
                        m_DirectBuyButton.ButtonText.text = Localization.Get("介面文字/儲值限定", "儲值限定");
                        break;

                    case 2:
                        m_DirectBuyButton.ButtonText.text = Localization.Get("介面文字/寶箱抽碎片", "寶箱限定");
                        break;

                    case 3:
                        m_DirectBuyButton.ButtonText.text = Localization.Get("介面文字/活動限定", "活動限定");
                        break;

                    default:
                        m_DirectBuyButton.ButtonText.text = Localization.Get("介面文字/直購碎片", "直購碎片");
                        break;
                }

            }
        }
        #endregion
    }
}
