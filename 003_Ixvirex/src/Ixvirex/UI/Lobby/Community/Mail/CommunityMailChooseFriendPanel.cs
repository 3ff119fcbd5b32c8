/*
 * Shows a scrollable list of the player's friends so another panel can pick one as the mail
 * receiver. Show stores the caller's callback, hides both the list and the tip, and requests the
 * friend list. The friend-list socket event is subscribed for the panel's whole life. Its handler
 * fills mData with only Friend-relationship entries and reloads the scroller, or shows a tip when
 * there are none. Tapping a cell or using the global back action passes the chosen friend, or null
 * for back, to the callback once, clears it and hides the panel.
 */
using EnhancedUI.EnhancedScroller;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.UI.Lobby.Community.Mail {
    public class CommunityMailChooseFriendPanel : PanelEx, IEnhancedScrollerDelegate {
        [SerializeField]
        private CanvasGroup m_CanvasGroup = null;
        [SerializeField]
        private EnhancedScroller m_Scroller = null;
        [SerializeField]
        private CommunityMailChooseFriendCellView m_CellPrefab = null;
        [SerializeField]
        private Text m_Tip = null;

        /// <summary>
        /// Set in Show from args[0] and cleared after its first call, so one Show yields at most
        /// one pick; if args[0] is not an Action&lt;FriendData&gt;, the 'as' cast leaves it null
        /// and a pick only hides the panel.
        /// </summary>
        private Action<FriendData> mCallback = null;
        /// <summary>
        /// Backing list for the scroller delegate methods, replaced whole on each friend-list
        /// reply; it starts empty, so GetNumberOfCells returns 0 before any reply.
        /// </summary>
        private List<FriendData> mData = new List<FriendData>();

        /// <summary>
        /// before Enable
        /// UnityMessage called by Unity. Avoid direct usage.
        /// </summary>
        protected override void Awake() {
            m_Scroller.Delegate = this;
            // The subscription lasts from Awake to OnDestroy, so replies also arrive while the
            // panel is hidden; Socket_FriendGetList drops them when the canvas is disabled.
            ClientData.Instance.Socket_GetFriendList += Socket_FriendGetList;
        }

        protected override void OnDestroy() {
            mCallback = null;

            ClientData.Instance.Socket_GetFriendList -= Socket_FriendGetList;
        }

        public override void Show(params object[] args) {
            // With no arguments the panel stays hidden and nothing is requested.
            if (args.Length == 0) {
                return;
            }

            m_Canvas.enabled = true;
            m_CanvasGroup.SetActiveWithAlpha(true);

            mCallback = args[0] as Action<FriendData>;

            // The list and the tip both stay hidden until the friend-list reply decides which one
            // to show.
            m_Scroller.gameObject.SetActive(false);
            m_Tip.gameObject.SetActive(false);

            GlobalBack.AddListener(OnCloseClick);

            // The reply comes back through Socket_FriendGetList.
            FriendUtility.GetFriendList(false);
        }

        public override void Hide() {
            m_Canvas.enabled = false;
            m_CanvasGroup.SetActiveWithAlpha(false);
            m_Scroller.gameObject.SetActive(false);
            GlobalBack.RemoveListener(OnCloseClick);
        }

        private void OnClickCellView(FriendData _data) {
            if (mCallback != null) {
                mCallback(_data);
                // Cleared before Hide, so a later tap or back press cannot fire the same callback
                // again.
                mCallback = null;
            }

            Hide();
        }

        private void OnCloseClick() {
            // A back press reports null, which the send panel treats as no choice and only
            // restores its own canvas.
            OnClickCellView(null);
        }

        private void Socket_FriendGetList(int _result, string _msg) {
            if (m_Canvas.enabled == false) {
                return;
            }

            if (LobbyModal.IsExists) {
                LobbyModal.Instance.LoadingModal.Hide();
            }

            // Keeps only entries whose Relationship is Friend; for example, if two of four entries
            // are Friend, dic holds two entries and the list shows two rows.
            var dic = ClientData.Instance.Friends.Where(c => c.Value.Relationship == FriendData.RelationType.Friend).ToDictionary(c => c.Key, c => c.Value);

            if (dic.Count > 0) {
                m_Tip.gameObject.SetActive(false);
                m_Scroller.gameObject.SetActive(true);
                mData = dic.Values.ToList();
                m_Scroller.ReloadData();
                // A normalized vertical position of 1 is the top of a ScrollRect, so each reply
                // starts the list at its first friend.
                m_Scroller.ScrollRect.verticalNormalizedPosition = 1f;
            } else {
                // 無任何同盟
                m_Tip.text = Localization.Get("介面文字/無同盟提示");
                m_Scroller.gameObject.SetActive(false);
                m_Tip.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Delegate interface implementation
        /// </summary>
        public int GetNumberOfCells(EnhancedScroller scroller) {
            return mData.Count;
        }

        /// <summary>
        /// Delegate interface implementation
        /// </summary>
        public float GetCellViewSize(EnhancedScroller scroller, int dataIndex) {
            // Every row is a fixed 160 units tall.
            return 160;
        }

        /// <summary>
        /// Delegate interface implementation
        /// </summary>
        public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex) {
            var cell = scroller.GetCellView(m_CellPrefab) as CommunityMailChooseFriendCellView;
            // Reassigned on every call because scroller.GetCellView can return a view that was
            // recycled from another row.
            cell.ClickCallback = OnClickCellView;
            cell.UpdateData(mData[dataIndex]);
            return cell;
        }

        /// <summary>
        /// Delegate interface implementation
        /// </summary>
        public EnhancedScrollerCellView InstantiateCellView(EnhancedScroller scroller, EnhancedScrollerCellView prefab) {
            // Instantiates m_CellPrefab instead of the passed prefab; GetCellView passes
            // m_CellPrefab, so both are the same object.
            return UnityEngine.Object.Instantiate(m_CellPrefab).GetComponent<CommunityMailChooseFriendCellView>();
        }
    }
}
