/*
 * Shows a tutorial page for three lucky bags and lets the player claim the first one through a
 * mall purchase request. On enable it subscribes to store, mall-failure and detail-panel events,
 * fills the texts and icons, and shows the item's detail panel one frame later. SendRequest
 * connects the chest animation and reward dialog callbacks, then sends a mall_buy socket request
 * built from a mall entry. That entry is found in the client's mall data, or built locally when it
 * is missing. Closing the reward dialog ends the tutorial step, while a mall buy failure ends it
 * as failed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Ixvirex.UI.Lobby;
using Ixvirex.UI.Lobby.Store;

namespace Ixvirex.Tutorials.Lobby
{
    public class LuckyBag : MonoBehaviour
    {
        /// <summary>
        /// Used both by SetData to read the item table and by SendRequest to find or build the mall
        /// entry. The localization keys in SetData spell out the bag numbers separately, so
        /// changing this value does not change them.
        /// </summary>
        private const string ITEM_ID = "85001";

        [SerializeField] private LobbyTutorialMain m_TutorialMain;
        [SerializeField] private LobbyPageSettings m_PageSettings;
        [SerializeField] private ItemDetailDialog m_ItemDialog;
        [SerializeField] private StoreLuckyBagDetailPanel m_LuckyBagDetail;
        [SerializeField] private ChestOpeningHandler m_ChestHandler;
        [SerializeField] private RawImage m_LuckyBagIcon1;
        [SerializeField] private RawImage m_LuckyBagIcon2;
        [SerializeField] private RawImage m_LuckyBagIcon3;
        [SerializeField] private Text m_LuckyBagTitle1;
        [SerializeField] private Text m_LuckyBagTitle2;
        [SerializeField] private Text m_LuckyBagTitle3;
        [SerializeField] private Text m_PageTitle;
        [SerializeField] private Text m_ContentTitle;
        [SerializeField] private Text m_ContentDescription;
        [SerializeField] private Text m_BuyButtonTitle;

        /// <summary>
        /// Created in Awake, which Unity runs before the first OnEnable, so SetData can call Load
        /// on them.
        /// </summary>
        private IconLoader mLuckyBagLoader1;
        private IconLoader mLuckyBagLoader2;
        private IconLoader mLuckyBagLoader3;

        /// <summary>
        /// Set by SetData, then read one frame later by the Load coroutine.
        /// </summary>
        private Data_Item mTable;

        #region MONOBEHAVIOUR

        private void Awake()
        {
            mLuckyBagLoader1 = new IconLoader(m_LuckyBagIcon1, this, IconLoadPreAction.Default);
            mLuckyBagLoader2 = new IconLoader(m_LuckyBagIcon2, this, IconLoadPreAction.Default);
            mLuckyBagLoader3 = new IconLoader(m_LuckyBagIcon3, this, IconLoadPreAction.Default);
        }

        /// <summary>
        /// Every subscription here is removed in OnDisable, so disabling and enabling the page
        /// again does not add duplicate handlers. SetData runs before the coroutine starts, so
        /// mTable is set when Load resumes.
        /// </summary>
        private void OnEnable()
        {
            // This event is reached through the type name, so it is shared by all instances. The
            // handler must be removed in OnDisable or it would keep pointing at this component.
            StoreLuckyBagButton.Event_ShowItem += Event_ShowItem;
            ClientData.Instance.Event_OnMallBuyFailed += Event_RefreshMallFailed;

            // Subscribed before Load calls Show, so every cell the detail panel creates is passed
            // to Event_CreateCellView.
            m_LuckyBagDetail.Event_CreateCellView += Event_CreateCellView;

            SetData();
            StartCoroutine(Load());
        }

        private void OnDisable()
        {
            StoreLuckyBagButton.Event_ShowItem -= Event_ShowItem;
            ClientData.Instance.Event_OnMallBuyFailed -= Event_RefreshMallFailed;

            m_LuckyBagDetail.Event_CreateCellView -= Event_CreateCellView;
        }

        #endregion

        #region PUBLIC

        /// <summary>
        /// The callbacks are set before the request is sent so the reward flow reaches this page.
        /// They are assigned with '=' rather than '+=', which replaces any handler the shared chest
        /// handler and reward dialog already held.
        /// </summary>
        public void SendRequest()
        {
            m_ChestHandler.OnItemAnimationEnd = Callback_GetItemAnimationEnd;
            RewardItemsModal itemModal = LobbyModal.Instance.RewardItemsDialog;
            itemModal.Event_Confirm = Callback_CloseRewardDialog;
            itemModal.Event_Cancel = Callback_CloseRewardDialog;

            // GetMallItem never returns null, because it builds a local entry when the client has
            // none.
            MallItemData data = GetMallItem(ITEM_ID);

            // Only the index and item id come from the mall entry. The count, price, money type
            // and live time are fixed values.
            StoreBuyDataJson bundle = new StoreBuyDataJson
            {
                idx = data.Id,
                item_id = data.ItemId,
                item_num = "1",
                price = 0,
                money_type = -1,
                item_livetime = "-1"
            };

            // The request is the command word, one space, then the JSON body.
            string request = string.Format("mall_buy {0}", JsonTools.ToJson(bundle));
            SocketRequestFactory.Create(SocketReqMode.Default, request)
                .SetContent(Localization.Get("系統訊息/處理中"))
                .Send();
        }

        #endregion

        #region PRIVATE

        /// <summary>
        /// Reads the item table and fills every text and icon. It must run after Awake, because the
        /// icon loaders are created there.
        /// </summary>
        private void SetData()
        {
            mTable = Data.Item[ITEM_ID];

            // Texts
            m_PageTitle.text = Localization.Get("標題/購買寶箱");            
            m_LuckyBagTitle1.text = Localization.Get("道具名稱/85001");
            m_LuckyBagTitle2.text = Localization.Get("道具名稱/85002");
            m_LuckyBagTitle3.text = Localization.Get("道具名稱/85003");
            // Copies the first bag's title, so it must follow the assignment of m_LuckyBagTitle1.
            m_ContentTitle.text = m_LuckyBagTitle1.text;
            m_ContentDescription.text = Localization.Get("tip/85001");
            m_BuyButtonTitle.text = Localization.Get("介面文字/免費寶箱");

            // Icons
            mLuckyBagLoader1.Load("pic/item/item_098", string.Empty);
            mLuckyBagLoader2.Load("pic/item/item_099", string.Empty);
            mLuckyBagLoader3.Load("pic/item/item_100", string.Empty);
        }

        /// <summary>
        /// Yields once, so the detail panel is shown on the frame after OnEnable rather than during
        /// it.
        /// </summary>
        private IEnumerator Load()
        {
            yield return null;
            m_LuckyBagDetail.Show(mTable);
        }

        /// <summary>
        /// Scans the list stored under key 7 in ClientData.MallItems and returns the first entry
        /// whose ItemId matches, so the earliest duplicate wins. If the key is absent or nothing
        /// matches, it logs a warning and builds an entry from a dictionary. That dictionary holds
        /// an empty tag, the item id and one sell record: amount 1, day -1, and a price list of an
        /// empty string and 0. It then assigns Currency.Gold to the SellInfo read from
        /// mock.Sells[0].
        /// </summary>
        private MallItemData GetMallItem(string _itemID)
        {
            List<MallItemData> packs = null;
            // When key 7 is absent, TryGetValue leaves packs null, which skips the scan and goes
            // straight to the fallback.
            ClientData.Instance.MallItems.TryGetValue(7, out packs);

            if (packs != null)
            {
                for (int i = 0; i < packs.Count; i++)
                {
                    MallItemData pack = packs[i];
                    if (pack.ItemId == _itemID)
                        return pack;
                }
            }

            DebugHelper.LogWarningFormat("背包無寶箱{0},自行組合資料", _itemID);

            List<object> price = new List<object>();
            price.Add(string.Empty);
            price.Add(0);

            Dictionary<string, object> sell = new Dictionary<string, object>();
            sell.Add("percent_show", string.Empty);
            sell.Add("amount", 1);
            sell.Add("day", -1);
            sell.Add("price", price);

            List<object> sells = new List<object>();
            sells.Add(sell);

            Dictionary<string, object> mockItem = new Dictionary<string, object>();
            mockItem.Add("tag", string.Empty);
            mockItem.Add("item_id", _itemID);
            mockItem.Add("sell", sells);

            MallItemData mock = new MallItemData(7, _itemID, mockItem);
            MallItemData.SellInfo sellInfo = mock.Sells[0];
            sellInfo.Currency = Currency.Gold;

            return mock;
        }

        #endregion

        #region CALLBACK - 

        private void Callback_GetItemAnimationEnd()
        {
        }

        /// <summary>
        /// Both Confirm and Cancel on the reward dialog are routed here, so closing the dialog
        /// either way ends the step.
        /// </summary>
        private void Callback_CloseRewardDialog()
        {
            m_TutorialMain.StepEnd();
        }

        #endregion

        #region EVENT

        private void Event_ShowItem(string _itemID)
        {
            m_ItemDialog.Show(_itemID);
        }

        /// <summary>
        /// Raised by ClientData when a mall purchase fails, so the tutorial step ends through its
        /// failure path instead of StepEnd.
        /// </summary>
        private void Event_RefreshMallFailed()
        {
            m_TutorialMain.StepFailedEnd();
        }

        /// <summary>
        /// GetComponentsInChildren with true includes inactive children and the cell's own
        /// transform, so every object in the cell hierarchy is added to the allowed list.
        /// </summary>
        private void Event_CreateCellView(GameObject _cell)
        {
            Transform[] cells = _cell.GetComponentsInChildren<Transform>(true);
            for (int i = 0; i < cells.Length; i++)
                m_PageSettings.AddAllowedList(cells[i].gameObject);
        }

        #endregion
    }
}
