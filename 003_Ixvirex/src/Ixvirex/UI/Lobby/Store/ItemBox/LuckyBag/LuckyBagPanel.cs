/*
 * Shows a lucky bag's title, description and contents, and asks the server to open the bag. The
 * contents appear in a scroller that lays out three items per row. UpdateData stores the backpack
 * id and content array, then reloads the scroller. The reload calls GetNumberOfCells and
 * GetCellView, which build each row from that array. The open button later sends the stored id as
 * a use_item request, so nothing is sent until UpdateData has supplied a non-empty id.
 */
using EnhancedUI.EnhancedScroller;
using UnityEngine;
using UnityEngine.UI;
namespace Ixvirex.UI.Lobby.Store.ItemBox.LuckyBag
{
    public class LuckyBagPanel : MonoBehaviour, IEnhancedScrollerDelegate
    {
        [SerializeField] Text m_ItemTitle;
        [SerializeField] Text m_Description;
        [SerializeField] Button m_OpenBagButton;
        [SerializeField] Text m_OpenBagButtonText;
        [SerializeField] EnhancedScroller m_Scroller;
        [SerializeField] EnhancedScrollerCellView m_CellPrefab;

        /// <summary>
        /// Full content list; each scroller row shows a slice of three consecutive entries.
        /// </summary>
        Data_LuckyBag.Content[] mContent;
        string mBackpackId;
        LuckyBagData mLuckyBagData = new LuckyBagData();
        /// <summary>
        /// Three-slot buffer refilled by every GetCellView call and passed to that row's view, so
        /// it holds the row built most recently.
        /// </summary>
        Data_LuckyBag.Content[] mViewData = new Data_LuckyBag.Content[3];

        void Awake()
        {
            m_OpenBagButtonText.text = Localization.Get("軍械庫/介面訊息16", "開啟");
            m_Scroller.Delegate = this;
            m_OpenBagButton.onClick.AddListener(OpenBagButton_OnClick);
        }

        void OnDestroy()
        {
            m_OpenBagButton.onClick.RemoveListener(OpenBagButton_OnClick);
        }

        void OpenBagButton_OnClick()
        {
            // With no backpack id from UpdateData, the click sends nothing.
            if (string.IsNullOrEmpty(mBackpackId))
                return;

            mLuckyBagData.id = mBackpackId;
            string jsonPacket = JsonTools.ToJson(mLuckyBagData);
            // The request text is the verb use_item, a space, then the serialized LuckyBagData
            // carrying the backpack id.
            string content = string.Format("use_item {0}", jsonPacket);

            SocketRequestFactory.Create(SocketReqMode.Default, content)
                .Send();
        }

        public void Open()
        {
            gameObject.SetActive(true);
        }

        public void Close()
        {
            gameObject.SetActive(false);
        }

        public void UpdateData(string backpackId, ChestItem luckybagitem, Data_LuckyBag luckybagdata)
        {
            mBackpackId = backpackId;

            // If either the item or its bag data is missing, both texts show the raw backpack id
            // and the empty content array yields zero rows.
            if (luckybagitem != null && luckybagdata != null)
            {
                m_ItemTitle.text = Localization.Get(string.Format("道具名稱/{0}", luckybagitem.Id));
                m_Description.text = Localization.Get(string.Format("tip/{0}", luckybagitem.Id));
                mContent = luckybagdata.content;
            }
            else
            {
                m_ItemTitle.text = backpackId;
                m_Description.text = backpackId;
                mContent = new Data_LuckyBag.Content[0];
            }

            // Reload first so the row count reflects the new mContent, then jump to the top, where
            // normalized position 1 is the top edge.
            m_Scroller.ReloadData();
            m_Scroller.ScrollRect.verticalNormalizedPosition = 1.0f;
        }

        // IEnhancedScrollerDelegate Implementation

        public int GetNumberOfCells(EnhancedScroller scroller)
        {
            // Ceiling of Length / 3: 7 entries give 2 full rows plus 1 partial row, so 3 rows; 0
            // entries give 0 rows.
            return mContent.Length / 3 + (mContent.Length % 3 > 0 ? 1 : 0);
        }

        public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
        {
            return 288.0f;
        }

        public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
        {
            LuckyBagCellView view = scroller.GetCellView(m_CellPrefab) as LuckyBagCellView;
            // Converts the row index to the row's first entry; row 2 starts at entry 6.
            dataIndex *= 3;
            mViewData[0] = mContent[dataIndex];

            for (int i = 1; i < 3; ++i)
            {
                dataIndex++;
                // Slots past the end are null; with 7 entries, row 2 gets entry 6, null, null.
                mViewData[i] = dataIndex < mContent.Length ? mContent[dataIndex] : null;
            }
            view.UpdateData(mViewData, this);

            return view;
        }

        public EnhancedScrollerCellView InstantiateCellView(EnhancedScroller scroller, EnhancedScrollerCellView prefab)
        {
            // Clones m_CellPrefab rather than the prefab argument and returns its LuckyBagCellView
            // component.
            LuckyBagCellView view = Object.Instantiate(m_CellPrefab).GetComponent<LuckyBagCellView>();

            return view;
        }
    }

    /// <summary>
    /// Json data
    /// </summary>
    [System.Serializable]
    public class LuckyBagData
    {
        public string id;
    }
}
