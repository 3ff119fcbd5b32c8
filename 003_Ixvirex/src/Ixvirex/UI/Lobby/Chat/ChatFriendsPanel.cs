/*
 * Lists online friends in an EnhancedScroller for the chat screen, acting as the scroller's
 * delegate and feeding it a filtered copy of ClientData.Instance.Friends. Show enables the
 * scroller and rebuilds with a position reset, and Hide disables it. Friend-list updates rebuild
 * only while the panel is shown. When no friend is online, a hint text replaces the list.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using EnhancedUI;
using EnhancedUI.EnhancedScroller;

namespace Ixvirex.UI.Lobby.Chat
{
    /// <summary>   Chat friend panel. </summary>
    public class ChatFriendsPanel : MonoBehaviour, IEnhancedScrollerDelegate
    {
        /// <summary>
        /// Every cell has this fixed height; GetCellViewSize returns it for every index.
        /// </summary>
        private const float CELL_SIZE = 100f;
        private const float CELL_SPACING = 20f;

        [SerializeField]
        private EnhancedScroller m_EnhancedScroller;
        [SerializeField]
        private EnhancedScrollerCellView m_CellPrefab;
        [SerializeField]
        private RectTransform m_ScrollRectTrans;
        [SerializeField]
        private Text m_NoDataHint;

        /// <summary>
        /// Set by Show and Hide. Friend-list updates that arrive while the panel is hidden are
        /// skipped, and the next Show rebuilds anyway.
        /// </summary>
        private bool mIsVisible;
        private List<FriendData> mData = new List<FriendData>();
        

        private void Awake()
        {
            m_NoDataHint.gameObject.SetActive(false);

            m_EnhancedScroller.Delegate = this;
            // Paired with the removal in OnDestroy.
            ClientData.Instance.OnFriendListUpdated += Event_FriendListUpdate;
        }

        private void Start()
        {
            m_NoDataHint.text = Localization.Get("介面文字/沒人在線");
        }

        void OnDestroy()
        {
            ClientData.Instance.OnFriendListUpdated -= Event_FriendListUpdate;
        }

        /// <summary>   顯示好友列表. </summary>
        public void Show()
        {
            mIsVisible = true;
            if (m_EnhancedScroller.ScrollRect != null)
            {
                m_EnhancedScroller.ScrollRect.enabled = true;
            }
            m_EnhancedScroller.enabled = true;
            RebuildData(true);
        }

        /// <summary>   隱藏好友列表 </summary>
        public void Hide()
        {
            mIsVisible = false;
            if (m_EnhancedScroller.ScrollRect != null)
            {
                m_EnhancedScroller.ScrollRect.enabled = false;
            }
            m_EnhancedScroller.enabled = false;
        }

        /// <summary>   Rebuild data. </summary>
        private void RebuildData(bool _isResetPosition = false)
        {
            // Keeps only friends that are online and whose relation is Friend, rebuilding mData
            // from scratch each time.
            Dictionary<string, FriendData> friends = ClientData.Instance.Friends;
            mData.Clear();
            foreach (var iter in friends.Values)
            {
                if (iter.IsOnline && iter.Relationship == FriendData.RelationType.Friend)
                {
                    mData.Add(iter);
                }
            }

            // With no entries the scroller is still reloaded so old cells go away. The hint then
            // shows, and no size calculation runs.
            float dataCount = mData.Count;
            if (dataCount == 0f)
            {
                m_EnhancedScroller.ReloadData();
                m_EnhancedScroller.ScrollPosition = 0f;
                m_NoDataHint.gameObject.SetActive(true);
                return;
            }

            m_NoDataHint.gameObject.SetActive(false);
            float panelHeight = m_ScrollRectTrans.GetSize().y;
            // For example, 5 friends give 5 × 100 − 20 = 480. The list counts as overflowing only
            // when this exceeds the scroll rect's height.
            float totalCellHeight = dataCount * CELL_SIZE - CELL_SPACING;
            bool checkBoundary = totalCellHeight > panelHeight;
            // Read before ReloadData so the earlier position can be put back afterwards.
            float currentScrollPos = m_EnhancedScroller.ScrollPosition;
            m_EnhancedScroller.ReloadData();
            // A requested reset, or content that fits, sets the ScrollRect's normalized vertical
            // position to 0. Otherwise the saved position is restored.
            if (_isResetPosition || !checkBoundary)
            {
                m_EnhancedScroller.ScrollRect.verticalNormalizedPosition = 0.0f;
            }
            else
            {
                m_EnhancedScroller.ScrollPosition = currentScrollPos;
            }
        }
        
        #region Event
        private void Event_FriendListUpdate()
        {
            if (mIsVisible)
            {
                RebuildData();
            }
        }
        #endregion

        #region IEnhancedScrollerDelegate implementation
        public int GetNumberOfCells(EnhancedScroller scroller)
        {
            return mData.Count;
        }

        public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
        {
            return CELL_SIZE;
        }

        /// <summary>   Gets cell view at the given data index. </summary>
        /// <param name="scroller"> The scroller. </param>
        /// <param name="dataIndex">  Zero-based index of the cell. </param>
        /// <param name="cellIndex">  Zero-based index of the cell. </param>
        public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
        {
            // Gets a view of m_CellPrefab from the scroller and fills it with the friend at
            // dataIndex.
            ChatFriendCellView cellView = scroller.GetCellView(m_CellPrefab) as ChatFriendCellView;
            cellView.UpdateData(mData[dataIndex]);
            return cellView;
        }

        /// <summary>
        /// Creates views from m_CellPrefab; the prefab argument is not read.
        /// </summary>
        public EnhancedScrollerCellView InstantiateCellView(EnhancedScroller scroller, EnhancedScrollerCellView prefab)
        {
            return Instantiate(m_CellPrefab).GetComponent<ChatFriendCellView>();
        }
        #endregion
    }
}
