/*
 * Lists Facebook friends to invite in an EnhancedScroller, with the panel acting as the scroller's
 * delegate and every row 160 units tall. Show subscribes to FacebookUtility and ClientData events,
 * fills the invite-count text and calls RandomFriends. The friend-data event refills
 * mFriendsListData and reloads the scroller. A send-complete event marks toggled friends as sent
 * and clears FacebookInteract's invite list, and the permission event swaps which buttons are
 * visible. Hide and OnDestroy both unsubscribe through ClearEvent; a second Show without a Hide in
 * between would add every handler twice.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Ixvirex.UI.Lobby.SocialUtility;
using EnhancedUI.EnhancedScroller;

namespace Ixvirex.UI.Lobby.Community.Facebook
{
	public class CommunityFacebookPanel : PanelEx, IEnhancedScrollerDelegate
	{
		[UnityEngine.SerializeField] private EnhancedScroller m_EnhancedScroller;
		[UnityEngine.SerializeField] private CommunityFacebookCell m_CellPrefab;

		[UnityEngine.SerializeField] private Button m_FunctionButton;
		[UnityEngine.SerializeField] private Button m_FunctionButton2;
		[UnityEngine.SerializeField] private Button m_FunctionButton3;
		[UnityEngine.SerializeField] private Text m_NoDataText;
		[UnityEngine.SerializeField] private Text m_ExplanationText;
		[UnityEngine.SerializeField] private Text m_SendButtonText;
		[UnityEngine.SerializeField] private Text m_LogInButtonText;
		[UnityEngine.SerializeField] private Text m_LogOutButtonText;

		[UnityEngine.SerializeField] private GameObject m_CanInviteInfo;
		[UnityEngine.SerializeField] private Text m_CanInviteText;

		[UnityEngine.SerializeField] private FacebookInteract m_Facebook;

		/// <summary>
		/// Money, the used-invite count and the two colored rich-text strings are rebuilt by
		/// FbCanInviteUpdate for the explanation text.
		/// </summary>
		private int mMoney;
		private int mTotalInvite;
		private string mIsInvite;
		private string mMaxInvite;

		public List<string> m_InviteList = new List<string>();
		private List<FbFriendData> mFriendsListData = new List<FbFriendData>();

		protected override void Awake()
		{
			base.Awake();

			// With no invites left, the panel starts with the 說明3 message and the second and third
			// buttons disabled.
			if (ClientData.Instance.FbData.InviteCount <= 0)
			{
				m_NoDataText.text = Localization.Get("FB邀請/說明3");
				m_FunctionButton2.interactable = false;
				m_FunctionButton3.interactable = false;
			}
			else
			{
				m_NoDataText.text = Localization.Get("FB邀請/說明1");
			}

			m_SendButtonText.text = Localization.Get("FB邀請/說明4");
			m_LogInButtonText.text = Localization.Get("FB邀請/說明6");
			m_LogOutButtonText.text = Localization.Get("FB邀請/說明7");

			m_EnhancedScroller.Delegate = this;
		}

        void OnGetFBInviteRewards(List<IRewardItem> moneyData)
		{
			LobbyModal.Instance.RewardItemsDialog.Show(moneyData);
		}

		protected override void Start()
		{
			base.Start();
			// Scrolling stays off until Show turns it on, and Hide turns it off again.
			m_EnhancedScroller.ScrollRect.enabled = false;
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			ClearEvent();

			m_EnhancedScroller.Delegate = null;
		}

		private void ClearEvent()
		{
			FacebookUtility.Event_FBFriendData -= Socket_FBFriendInvite;
			FacebookUtility.Event_FBSendComplete -= CompleteSend;
			FacebookUtility.Event_FBGetPermission -= GetPermission;

			// Of the event sources, only ClientData.Instance is null-checked before unsubscribing,
			// since this also runs from OnDestroy.
			if (ClientData.Instance != null)
			{
				ClientData.Instance.Event_UpdateFbCanInvite -= FbCanInviteUpdate;
				ClientData.Instance.Event_ShowFBInviteRewards -= OnGetFBInviteRewards;
			}
		}

		public void SetDisplayData()
		{
			// With an empty list, the no-data text is kept as set while invites remain and
			// switches to 說明3 otherwise, and the first button is disabled.
			if (this.GetNumberOfCells(m_EnhancedScroller) == 0)
			{
				m_NoDataText.enabled = true;
				m_NoDataText.text = ClientData.Instance.FbData.InviteCount > 0 ? m_NoDataText.text : Localization.Get("FB邀請/說明3");
				m_FunctionButton.interactable = false;
			}
			else
			{
				m_NoDataText.enabled = false;
				this.mMoney = ClientData.Instance.FbData.CoinCount;
				// Used invites are the maximum minus the invites remaining; for example,
				// MaxInviteCount 10 and InviteCount 3 give 7.
				this.mTotalInvite = ClientData.Instance.FbData.MaxInviteCount - ClientData.Instance.FbData.InviteCount;
				m_FunctionButton.interactable = true;
			}

			if (m_EnhancedScroller != null)
			{
				// The scroll position is reset to the top before reloading, so a new list is shown
				// from its first friend.
				m_EnhancedScroller.ScrollRect.verticalNormalizedPosition = 1;
				m_EnhancedScroller.ReloadData();
			}
		}

		private void Socket_FBFriendInvite(List<FbFriendData> _data)
		{
			// The list is cleared even when _data is null or no invites remain, so those cases
			// show the empty state.
			mFriendsListData.Clear();
			if (_data != null && ClientData.Instance.FbData.InviteCount > 0)
			{
				for (int index = 0; index < _data.Count; index++)
				{
					mFriendsListData.Add(_data[index]);
				}
			}

			SetDisplayData();
			// Redraws cells already on screen in addition to the reload.
			m_EnhancedScroller.RefreshActiveCellViews();
		}

		public int GetNumberOfCells(EnhancedScroller scroller)
		{
			if (this.mFriendsListData != null)
			{
				return this.mFriendsListData.Count;
			}
			else
			{
				return 0;
			}
		}

		public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
		{
			// Every row has the same height.
			return 160;
		}

		public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
		{
			// Gets a pooled or new cell, points it at this panel for picture downloads, and binds
			// the friend at dataIndex.
			CommunityFacebookCell cellView = scroller.GetCellView(m_CellPrefab) as CommunityFacebookCell;
			(cellView).dataIndex = dataIndex;
			cellView.InitLoadMono(this);
			cellView.UpdateCell(this.mFriendsListData[dataIndex]);

			return cellView;
        }

		public EnhancedScrollerCellView InstantiateCellView(EnhancedScroller scroller, EnhancedScrollerCellView prefab)
		{
			CommunityFacebookCell cellView = Instantiate(prefab).GetComponent<CommunityFacebookCell>();

			return cellView;
		}

        public override void Show(params object[] args)
		{
			try
			{
				// Event handlers are registered before RandomFriends is called, and
				// FbCanInviteUpdate fills the invite text right away instead of waiting for an
				// event.
				m_EnhancedScroller.ScrollRect.enabled = true;

				// 註冊網路接收事件
				FacebookUtility.Event_FBFriendData += Socket_FBFriendInvite;
				FacebookUtility.Event_FBSendComplete += CompleteSend;
				FacebookUtility.Event_FBGetPermission += GetPermission;
				ClientData.Instance.Event_UpdateFbCanInvite += FbCanInviteUpdate;
				ClientData.Instance.Event_ShowFBInviteRewards += OnGetFBInviteRewards;
				FbCanInviteUpdate();

				m_Facebook.RandomFriends();
			}
			catch (System.Exception e)
			{
				DebugHelper.LogException(e);
			}
        }

		public override void Hide()
		{
			// Resets the scroll to the top and disables it, then drops all event subscriptions.
			if (m_EnhancedScroller.ScrollRect != null)
			{
				m_EnhancedScroller.ScrollRect.verticalNormalizedPosition = 1;
				m_EnhancedScroller.ScrollRect.enabled = false;
			}

			ClearEvent();
		}

		private void CompleteSend()
		{
			// Friends whose toggle is set are marked sent before the redraw, which then locks
			// their toggles; the shared invite list is cleared afterwards.
			for (int i = 0; i < mFriendsListData.Count; i++)
			{
				if (mFriendsListData[i].Toggle)
				{
					mFriendsListData[i].mSend = true;
				}
			}

			m_EnhancedScroller.RefreshActiveCellViews();
			m_Facebook.mInviteList.Clear();
		}

		void FbCanInviteUpdate()
		{
			// Recomputes money and used invites from ClientData. Counts are shown in green when no
			// invites remain and in red otherwise, and the remaining-invite badge is shown only in
			// the red case.
			mMoney = ClientData.Instance.FbData.CoinCount;
			mTotalInvite = ClientData.Instance.FbData.MaxInviteCount - ClientData.Instance.FbData.InviteCount;

			// With no invites left, all three buttons are disabled.
			if (ClientData.Instance.FbData.InviteCount <= 0)
			{
				mIsInvite = string.Format("<color=#00BB00>{0}</color>", mTotalInvite);
				mMaxInvite = string.Format("<color=#00BB00>{0}</color>", ClientData.Instance.FbData.MaxInviteCount); 

				m_CanInviteInfo.SetActive(false);
				m_CanInviteText.text = null;
				m_FunctionButton.interactable = false;
				m_FunctionButton2.interactable = false;
				m_FunctionButton3.interactable = false;
			}
			else
			{
				mIsInvite = string.Format("<color=#ff0000>{0}</color>", mTotalInvite);
				mMaxInvite = string.Format("<color=#ff0000>{0}</color>", ClientData.Instance.FbData.MaxInviteCount);

				m_CanInviteInfo.SetActive(true);
				m_CanInviteText.text = ClientData.Instance.FbData.InviteCount.ToString();
			}

			// 說明2 is formatted with money as {0}, the colored used count as {1} and the colored
			// maximum as {2}.
			m_ExplanationText.text = string.Format(Localization.Get("FB邀請/說明2"), mMoney, mIsInvite, mMaxInvite);
		}

		void GetPermission(bool flag)
		{
			try
			{
				// A granted permission shows buttons 1 and 3 and hides button 2, and a refusal
				// does the reverse; either way pending invites are discarded and any exception is
				// ignored.
				m_FunctionButton.gameObject.SetActive(flag);
				m_FunctionButton2.gameObject.SetActive(!flag);
				m_FunctionButton3.gameObject.SetActive(flag);

				m_Facebook.mInviteList.Clear();
				m_NoDataText.text = flag ? Localization.Get("FB邀請/說明5") : Localization.Get("FB邀請/說明1");
			}
			catch { }
		}
	}
}
