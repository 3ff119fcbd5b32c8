/*
 * Runs the warehouse landing page, whose three buttons lead to weapon exchange, skin exchange and
 * item selling. Two badges count how many weapons and skins the player can exchange right now. The
 * counts are computed in Awake and again on every backpack update from ClientData, and together
 * they set the warehouse page notice in the lobby. Showing and hiding go through a tweener that
 * moves the three buttons vertically and also covers the panel's canvas.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.UI.Lobby.Warehouse
{
    public class WarehouseMain : PanelEx
    {
        [SerializeField] private CanvasGroup m_CanvasGroup;

        [SerializeField] private Text[] m_Texts;

        [SerializeField] private Button m_WeaponExchangeButton;
        [SerializeField] private Button m_SkinExchangeButton;
        [SerializeField] private Button m_ItemSellButton;

        [SerializeField] private GameObject m_ExchangeWeaponCountRoot;
        [SerializeField] private Text m_ExchangeWeaponCount;
        [SerializeField] private GameObject m_ExchangeSkinCountRoot;
        [SerializeField] private Text m_ExchangeSkinCount;

        private RectTransform mWeaponExchangeButtonTrans;
        private RectTransform mSkinExchangeButtonTrans;
        private RectTransform mItemSellButtonTrans;

        private LobbyPageTweener mShowTweener;

        protected override void Awake()
        {
            base.Awake();

            // m_Texts must hold at least six entries. Each index gets a fixed localization key.
            m_Texts[0].text = Localization.Get("軍械庫/介面訊息01");
            m_Texts[1].text = Localization.Get("軍械庫/介面訊息02");
            m_Texts[2].text = Localization.Get("軍械庫/介面訊息03");
            m_Texts[3].text = Localization.Get("軍械庫/介面訊息04");
            m_Texts[4].text = Localization.Get("軍械庫/介面訊息05");
            m_Texts[5].text = Localization.Get("軍械庫/介面訊息06");

            m_WeaponExchangeButton.onClick.AddListener(WeaponExchangeButton_OnClick);
            m_SkinExchangeButton.onClick.AddListener(SkinExchangeButton_OnClick);
            m_ItemSellButton.onClick.AddListener(ItemSellButton_OnClick);

            mWeaponExchangeButtonTrans = m_WeaponExchangeButton.GetComponent<RectTransform>();
            mSkinExchangeButtonTrans = m_SkinExchangeButton.GetComponent<RectTransform>();
            mItemSellButtonTrans = m_ItemSellButton.GetComponent<RectTransform>();

            mShowTweener = new LobbyPageTweener(0.4f);
            // Each button's two Y values differ by the same 624 units (-1241 to -617, -1262 to
            // -638, -724 to -100), so all three buttons travel the same distance.
            mShowTweener.AddTweenPosY(mWeaponExchangeButtonTrans, -1241f, -617f, 0f);
            mShowTweener.AddTweenPosY(mSkinExchangeButtonTrans, -1262f, -638f, 0.1f);
            mShowTweener.AddTweenPosY(mItemSellButtonTrans, -724f, -100f, 0.12f);
            mShowTweener.AppendTweenPanel(m_Canvas, m_CanvasGroup);
            mShowTweener.Init();

            // Counted once now so the badges are correct before any backpack update arrives. After
            // that, the subscription keeps them in sync until OnDestroy removes it.
            CountExchangeCount();
            global::ClientData.Instance.OnBackpackUpdate += CountExchangeCount;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            m_WeaponExchangeButton.onClick.RemoveListener(WeaponExchangeButton_OnClick);
            m_SkinExchangeButton.onClick.RemoveListener(SkinExchangeButton_OnClick);
            m_ItemSellButton.onClick.RemoveListener(ItemSellButton_OnClick);

            global::ClientData.Instance.OnBackpackUpdate -= CountExchangeCount;
        }

        private void CountExchangeCount()
        {
            int count = 0;

            // A weapon counts when its item category equals 11, it is flagged open for exchange
            // with value 1, it names a material, and the backpack holds at least the required
            // amount. For example, owning 5 of 5 required counts.
            foreach (var pair in Data.Item.rawData)
            {
                if (pair.Value.道具類別 == 11
                    && pair.Value.是否開放兌換 == 1
                    && !string.IsNullOrEmpty(pair.Value.兌換道具編號))
                {
                    var parts = global::ClientData.Instance.GetItemCountInBackpack(pair.Value.兌換道具編號);
                    if (parts >= pair.Value.所需數量)
                    {
                        count += 1;
                    }
                }
            }

            m_ExchangeWeaponCountRoot.SetActive(count > 0);
            m_ExchangeWeaponCount.text = count.ToString();


            // A skin counts only when it has a detail and a material, its role does not already
            // have the skin model, and the owned material reaches RequireCount after
            // Tools.ToSingle converts it. A skin whose role is missing is still counted.
            var skinDatas = global::ClientData.Instance.MallSkins;
            var skinExchangeCount = 0;
            if (skinDatas != null && skinDatas.Count > 0)
            {
                for (int i = 0; i < skinDatas.Count; i++)
                {
                    if (skinDatas[i].SkinDetail == null)
                        continue;

                    if (string.IsNullOrEmpty(skinDatas[i].RequireMaterial))
                        continue;

                    RoleData role = null;
                    
                    if (global::ClientData.Instance.Roles.TryGetValue(skinDatas[i].SkinDetail.RoleName, out role)
                        && role != null
                        && role.HasSkin(skinDatas[i].SkinDetail.SkinModel))
                        continue;

                    float hasCount = global::ClientData.Instance.GetItemCountInBackpack(skinDatas[i].RequireMaterial);
                    float requireCount = Tools.ToSingle(skinDatas[i].RequireCount);

                    if (hasCount >= requireCount)
                        skinExchangeCount += 1;
                }

            }

            m_ExchangeSkinCountRoot.SetActive(skinExchangeCount > 0);
            m_ExchangeSkinCount.text = skinExchangeCount.ToString();


            // The page notice is on when either count is positive.
            LobbyEventDispatcher.SetPageNotice(LobbyPage.Warehouse, (count > 0 || skinExchangeCount > 0));
        }

        /// <summary>
        /// The arguments are ignored, so the page always shows the same way.
        /// </summary>
        public override void Show(params object[] args)
        {
            mShowTweener.Show();
        }

        public override void Hide()
        {
            mShowTweener.Hide();
        }

        public void WeaponExchangeButton_OnClick()
        {
            Ixvirex.Lobby.Instance.SwitchPage(LobbyPage.WarehouseExchangeWeapon);
        }
        public void SkinExchangeButton_OnClick()
        {
            Ixvirex.Lobby.Instance.SwitchPage(LobbyPage.WarehouseExchangeSkin);
        }

        public void ItemSellButton_OnClick()
        {
            Ixvirex.Lobby.Instance.SwitchPage(LobbyPage.StoreItemSell);
        }
    }
}
