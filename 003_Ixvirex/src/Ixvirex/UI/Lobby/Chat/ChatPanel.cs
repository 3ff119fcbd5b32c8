/*
 * Drives a lobby chat window that slides between a collapsed strip and a full panel and lists
 * ChatModel messages in an EnhancedScroller. Opening and closing run two paused, reusable DOTween
 * tweeners, one resizing the background and one sliding the menu, played forward or backward from
 * OnMainButton_Click. Their callbacks lock or unlock the notification panel, show or hide the
 * content and flip mIsMinimized, while Minimize and Maximize jump straight to either end without
 * animating. RebuildData pads short lists so they sit at the bottom and keeps the view on the
 * newest message. When the user has scrolled up, new messages only reveal the refresh button.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;

using EnhancedUI.EnhancedScroller;

namespace Ixvirex.UI.Lobby.Chat
{
	public class ChatPanel : PanelEx, IEnhancedScrollerDelegate
	{
		#region Constant
		// Canvas height is scale with CANVAS_SCREEN_HEIGHT
		private const float CANVAS_SCREEN_HEIGHT 		= 1152f;
		/// <summary>
		/// Reference ratio for GetCollapseSizeDeltaX; at exactly this ratio the collapse offset
		/// equals the full 1152.
		/// </summary>
		private const float CANVAS_ASPECT_RATIO 		= 1.778f;
		private const float BACKGROUND_SIZE_DELTA_X 	= 1680f;
		/// <summary>
		/// A Y sizeDelta of 0 is the open background; the collapsed value is the negative of
		/// GetCollapseSizeDeltaX.
		/// </summary>
		private const float BACKGROUND_MAX_SIZE_DELTA_Y = 0f;
		private const float MENU_MAX_POS_X 				= 1680f;
		private const float MENU_MIN_POS_X 				= 0f;

		private const float TWEEN_MENU_DELAY 			= 0.1f;
		private const float TWEEN_DURATION 				= 0.4f;

		// Enhanced scroller constant
		private const float CELL_SIZE 					= 160f;
		private const float CELL_SPACING 				= 20f;
		/// <summary>
		/// Summed absolute pointer Y movement that must be exceeded before OnDrag raises
		/// MessageListDragged.
		/// </summary>
		private const float DRAGGED_DISTANCE 			= 10f;
		/// <summary>
		/// Step from one cell to the next (160 + 20 = 180); n cells span n*180 - 20, since the last
		/// cell has no trailing spacing.
		/// </summary>
		private const float PADDER_CELL_OFFSET 			= CELL_SIZE + CELL_SPACING;
		#endregion

		#region Serialize
		[SerializeField] private CanvasGroup 			m_CanvasGroup;
		[SerializeField] private ChatNotificationPanel 	m_NotifyPanel;
		[SerializeField] private ChatFriendsPanel 		m_FriendPanel;

		[SerializeField] private EnhancedScroller 		m_EnhancedScroller;
		[SerializeField] private EnhancedScrollerCellView 	m_CellPrefab;

		// UI
		[SerializeField] private RectTransform 	m_ScrollerRectTrans;
		[SerializeField] private Button 		m_RefreshButton;
		[SerializeField] Button[] m_MainButtons = new Button[0];

		// RectTransforms
		[SerializeField] private RectTransform 	m_BackgroundRectTrans;
		[SerializeField] private RectTransform 	m_MainMenuRectTrans;

		[SerializeField] private CanvasGroup	m_ContentRoot;

		[SerializeField] private Text m_RefreshButtonTitle;
		[SerializeField] private Text m_FriendTitle;
		#endregion

		#region Private

		private ChatModel 				mModel;
		private Tweener 				mBackgroundTween;
		private Tweener 				mMainMenuTween;

		/// <summary>
		/// Ensures CheckMissingMessage runs only on the first Show.
		/// </summary>
		private bool mIsFirstLaunch 	= true;
		/// <summary>
		/// Starts true to match Start hiding the content; the tween completion toggles it, and
		/// Minimize and Maximize set it directly.
		/// </summary>
		private bool mIsMinimized 		= true;

		/// <summary>
		/// Blocks OnMainButton_Click while a tween runs; cleared on completion or by Interrupt.
		/// </summary>
		private bool mIsPlaying;
		/// <summary>
		/// True while the last message cell is off screen, so new messages don't yank the view
		/// down.
		/// </summary>
		private bool mIsFreezeMsg;
		private float mDraggedDeltaY;

		private VerticalLayoutGroup mScrollerLayoutGroup;
		/// <summary>
		/// Channel from the last switch, compared against incoming message types in
		/// Event_NewMessage.
		/// </summary>
		private MessageType 	mChannelMessageType;

		private VerticalLayoutGroup ScrollerLayoutGroup
		{
			get
			{
				// Looked up once on first use and cached.
				if (mScrollerLayoutGroup == null)
				{
					var content = m_EnhancedScroller.ScrollRect.content;
					mScrollerLayoutGroup = content.GetComponent<VerticalLayoutGroup>();
				}
				return mScrollerLayoutGroup;
			}
		}

		#endregion

		// ========== //

		protected override void Awake()
		{
			this.mModel = ChatModel.Instance;

			// Event
			ClientData.Instance.Socket_KickFromTeam += this.Event_KickFromTeam;
			// These two subscriptions last from Awake to OnDestroy, unlike the ones Show adds and
			// Hide removes.
			ChatEventDispatcher.Event_SwitchChannel += Event_SwitchChannel;

			for (int i = 0; i < m_MainButtons.Length; ++i) {
				m_MainButtons[i].onClick.AddListener(this.OnMainButton_Click);
			}

			this.m_RefreshButton.onClick.AddListener(this.OnRefreshButton_Click);
			// Stays hidden until a message arrives while the list is frozen.
			this.m_RefreshButton.gameObject.SetActive(false);
			
			// Initialized tweener
			mBackgroundTween = m_BackgroundRectTrans.DOSizeDelta(new Vector2(BACKGROUND_SIZE_DELTA_X, BACKGROUND_MAX_SIZE_DELTA_Y), TWEEN_DURATION)
				.SetAutoKill(false)
				.OnPlay(BackgroundTween_OnStart)
				.OnComplete(BackgroundTween_OnComplete)
				.Pause();
			// The callbacks read isBackwards to tell closing from opening; PlayForward and
			// PlayBackwards set it on each click.
			mBackgroundTween.isBackwards = true;

			// Slides the menu x from 0 to 1680 after a 0.1 s delay; SetAutoKill(false) keeps both
			// tweeners alive for reuse.
			mMainMenuTween = m_MainMenuRectTrans.DOAnchorPosX(MENU_MAX_POS_X, TWEEN_DURATION)
				.ChangeStartValue(Vector2.zero)
				.SetAutoKill(false)
				.SetDelay(TWEEN_MENU_DELAY)
				.Pause();
			mMainMenuTween.isBackwards = true;
			
			// EnhancedScroller
			m_EnhancedScroller.Delegate 		= this;
			m_EnhancedScroller.scrollerScrolled = ScrolledCallback;
		}

		protected override void Start()
		{
			base.Start();

			// Content starts hidden, matching mIsMinimized being true.
			this.HideContent();
			this.m_RefreshButtonTitle.text = Localization.Get("聊天/新訊息");
			this.m_FriendTitle.text = Localization.Get("介面文字/線上同盟");
		}
		
		protected override void OnDestroy()
		{
			this.mModel.Destroy();

			// Socket
			ClientData.Instance.Socket_KickFromTeam 	-= this.Event_KickFromTeam;
			ChatEventDispatcher.Event_SwitchChannel 	-= Event_SwitchChannel;

			GlobalBack.RemoveListener(this.OnMainButton_Click);

			for (int i = 0; i < m_MainButtons.Length; ++i)
			{
				m_MainButtons[i].onClick.RemoveListener(this.OnMainButton_Click);
			}
			this.m_RefreshButton.onClick.RemoveListener(this.OnRefreshButton_Click);

			RemoveAllListener();

			this.mBackgroundTween.Kill();
			this.mBackgroundTween = null;

			this.mMainMenuTween.Kill();
			this.mMainMenuTween = null;
		}

		#region Public
		public void Minimize()
		{
			Minimize(GetCurrentAspectRatio());
		}

		public void Minimize(float _aspectRatio)
		{
			GlobalBack.RemoveListener(this.OnMainButton_Click);
			
			Interrupt();
			mIsMinimized = true;
			HideContent();

			m_NotifyPanel.Unlock();
			// Snaps to the collapsed size with no animation, using the given aspect ratio.
			m_BackgroundRectTrans.sizeDelta = new Vector2(BACKGROUND_SIZE_DELTA_X, -GetCollapseSizeDeltaX(_aspectRatio));
			m_BackgroundRectTrans.gameObject.SetActive(false);

			Vector2 pos = m_MainMenuRectTrans.anchoredPosition;
			pos.x = MENU_MIN_POS_X;
			m_MainMenuRectTrans.anchoredPosition = pos;
		}

		public void Maximize()
		{
			// Stops any running tween first so its completion callback can't toggle mIsMinimized
			// afterwards.
			Interrupt();
			mIsMinimized = false;

			// Enable scroller
			if (m_EnhancedScroller.ScrollRect != null)
			{
				m_EnhancedScroller.ScrollRect.enabled = true;
			}

			ShowContent();
			m_BackgroundRectTrans.gameObject.SetActive(true);

			m_BackgroundRectTrans.sizeDelta = new Vector2(BACKGROUND_SIZE_DELTA_X, BACKGROUND_MAX_SIZE_DELTA_Y);

			Vector2 pos = m_MainMenuRectTrans.anchoredPosition;
			pos.x = MENU_MAX_POS_X;
			m_MainMenuRectTrans.anchoredPosition = pos;
		}

		public void Interrupt()
		{
			if (mBackgroundTween != null && mBackgroundTween.IsPlaying())
			{
				mBackgroundTween.Pause();
			}

			if (mMainMenuTween != null && mMainMenuTween.IsPlaying())
			{
				mMainMenuTween.Pause();
			}

			// Interrupt leaves mIsMinimized alone; callers must set it to match the state they
			// snap to.
			mIsPlaying = false;
		}

		private void RemoveAllListener()
		{
			// Event
			LobbyEventDispatcher.Event_OnWebViewPage 	-= Event_OnWebViewPage;
			LobbyEventDispatcher.Event_CloseChatRoom 	-= this.Event_CloseChatRoom;
			LobbyEventDispatcher.Event_OnCreateRoom 	-= Event_OnCreateRoom;

			mModel.Event_NewMessage -= Event_NewMessage;
			mModel.Event_ChangeName -= Event_ChangeName;
		}
		#endregion

		#region Override
		public override void Show(params object[] args)
		{
			if (ClientData.ReviewFlag)
			{
				Hide();
				return;
			}

			// Subscriptions added here are removed by RemoveAllListener when the panel hides.
			m_Canvas.enabled = true;
			m_CanvasGroup.SetActiveWithAlpha(true);

			// Event
			LobbyEventDispatcher.Event_OnWebViewPage 	+= Event_OnWebViewPage;
			LobbyEventDispatcher.Event_CloseChatRoom 	+= this.Event_CloseChatRoom;
			LobbyEventDispatcher.Event_OnCreateRoom 	+= Event_OnCreateRoom;

			mModel.Event_NewMessage += Event_NewMessage;
			mModel.Event_ChangeName += Event_ChangeName;

			// Only the first Show asks the model for missed messages.
			if (mIsFirstLaunch)
			{
				mIsFirstLaunch = false;
				mModel.CheckMissingMessage();
			}
		}

		public override void Hide()
		{
			m_Canvas.enabled = false;
			m_CanvasGroup.SetActiveWithAlpha(false);

			this.RemoveAllListener();
			GlobalBack.RemoveListener(OnMainButton_Click);

			// Hiding also collapses the window, so the next Show starts minimized.
			this.Minimize();
		}

		#endregion
		
		public void OnDrag(BaseEventData _eventData)
		{
			// Assumes a pointer event; each time the summed movement passes 10, the counter resets
			// and the event fires again.
			var pEventData = _eventData as PointerEventData;
			mDraggedDeltaY += Mathf.Abs(pEventData.delta.y);
			if (mDraggedDeltaY > DRAGGED_DISTANCE)
			{
				mDraggedDeltaY = 0f;
				ChatEventDispatcher.MessageListDragged();
			}
		}

		#region Enhanced scroller
		private void RebuildData(bool _keepBottom = false)
		{
			// Keeping the bottom means clearing the freeze and the refresh button, then refreshing
			// the model cache before measuring.
			if (_keepBottom)
			{
				this.m_RefreshButton.gameObject.SetActive(false);
				this.mIsFreezeMsg = false;

				// Rebuild data
				mModel.UpdateCachedData();
			}

			int count = mModel.CachedDataCount;
			if (count <= 0)
			{
				m_EnhancedScroller.ReloadData();
				m_EnhancedScroller.ScrollPosition = 0;
				return;
			}

			float viewAreaLength = m_ScrollerRectTrans.GetSize().y;
			// Example: 3 cells give 3*180 - 20 = 520; in a 900 tall view that doesn't extend it,
			// so top padding is 380 and the list sits at the bottom. With 10 cells (1780) and
			// keepBottom, the position becomes 880.
			float contentLength = count * PADDER_CELL_OFFSET - CELL_SPACING;
			bool extendsViewArea = contentLength > viewAreaLength;
			float currentPosition = m_EnhancedScroller.ScrollPosition;

			if (extendsViewArea && _keepBottom)
			{
				currentPosition = contentLength - viewAreaLength;
			}
			else if (!extendsViewArea)
			{
				currentPosition = 0;
			}

			RectOffset p = ScrollerLayoutGroup.padding;

			// Padding is written to both the layout group and the scroller so their layouts agree.
			p.top = extendsViewArea 
				? 0
			    : Mathf.RoundToInt(viewAreaLength - contentLength);

			ScrollerLayoutGroup.padding = p;
			m_EnhancedScroller.padding = p;
			
			m_EnhancedScroller.ReloadData();

			if (extendsViewArea)
			{
				m_EnhancedScroller.ScrollPosition = currentPosition;
			}
			else
			{
				// A short list can't scroll, so it is pinned to the top, where the padding fills
				// the rest.
				m_EnhancedScroller.ScrollRect.verticalNormalizedPosition = 1f;
			}
		}
		#endregion

		#region Private

		private void ShowContent()
		{
			// The friend panel is shown only in play mode.
			if (Application.isPlaying)
			{
				m_FriendPanel.Show();
			}

			// Enable scroller
			if (m_EnhancedScroller.ScrollRect != null)
			{
				m_EnhancedScroller.ScrollRect.enabled = true;
			}

			m_ContentRoot.SetActiveWithAlpha(true);

			MonoSingletonBase<ChatProgressor>.Instance.SpeakerChannelBtnInit();
		}

		private void HideContent()
		{
			m_FriendPanel.Hide();

			// Disable scroller
			if (m_EnhancedScroller.ScrollRect != null)
			{
				m_EnhancedScroller.ScrollRect.enabled = false;
			}

			m_ContentRoot.SetActiveWithAlpha(false);
		}

		private void OnMainButton_Click()
		{
			if (mIsPlaying || mBackgroundTween == null || mMainMenuTween == null)
			{
				return;
			}
			mIsPlaying = true;

			// Recomputed on every click so the collapsed size follows the current screen aspect.
			Vector2 endValue = new Vector2(BACKGROUND_SIZE_DELTA_X, -GetCollapseSizeDeltaX(GetCurrentAspectRatio()));

			mBackgroundTween.ChangeStartValue(endValue);
			if (mIsMinimized)
			{
				GlobalBack.AddListener(OnMainButton_Click);
				m_BackgroundRectTrans.gameObject.SetActive(true);
				// Rewinding to 0 before PlayForward makes opening always start from the collapsed
				// size, even if a tween was paused midway.
				mBackgroundTween.Goto(0);
				mBackgroundTween.PlayForward();
				
				mMainMenuTween.Goto(0);
				mMainMenuTween.PlayForward();
			}
			else
			{
				GlobalBack.RemoveListener(OnMainButton_Click);
				// Closing jumps to the end first and then plays back to the collapsed start value.
				mBackgroundTween.Goto(1);
				mBackgroundTween.PlayBackwards();
				
				mMainMenuTween.Goto(1);
				mMainMenuTween.PlayBackwards();
			}
		}

		private void OnRefreshButton_Click()
		{
			RebuildData(_keepBottom:true);
		}

		private void BackgroundTween_OnStart()
		{
			// On closing, content hides at the start of the animation; on opening, the
			// notification panel locks and content waits for completion.
			if (mBackgroundTween.isBackwards)
			{
				m_NotifyPanel.Unlock();
				HideContent();
				ChatEventDispatcher.StartClosingWindow();
			}
			else
			{
				m_NotifyPanel.Lock();
			}
		}
		
		private void BackgroundTween_OnComplete()
		{
			if (mBackgroundTween != null)
			{
				// Branches on direction: closing deactivates the background, opening shows content
				// and scrolls to the newest message.
				if (mBackgroundTween.isBackwards)
				{
					m_BackgroundRectTrans.gameObject.SetActive(false);
					ChatEventDispatcher.WindowClosed();
				}
				else
				{
					ShowContent();
					RebuildData(_keepBottom:true);
				}
			}

			this.mIsPlaying 	= false;
			// Flipped here rather than on click, so the state changes only after the animation
			// finishes.
			this.mIsMinimized 	= !this.mIsMinimized;
		}

		private void Event_SwitchChannel(MessageType _channel)
		{
			mChannelMessageType = _channel;
			mModel.SwitchChannel(_channel);
			RebuildData(_keepBottom:true);
		}

		private void Event_NewMessage(MessageType _type)
		{
			// Nothing is rebuilt while collapsed; ShowContent after opening triggers a full
			// rebuild anyway.
			if (mIsMinimized) 
				return;

			if (mIsFreezeMsg)
			{
				// While frozen, team requests, any message in the Public channel, or a message of
				// the current channel reveal the refresh button instead of moving the view.
				if (_type == MessageType.TeamRequest
					|| _type == MessageType.LobbyTeamRequest 
					|| mChannelMessageType == MessageType.Public
					|| _type == mChannelMessageType)
				{
					m_RefreshButton.gameObject.SetActive(true);
				}
			}
			else
			{
				RebuildData(_keepBottom:true);
			}
		}
		
		private void Event_ChangeName()
		{
			// Names changed in place, so cells are reloaded without forcing the scroll to the
			// bottom.
			RebuildData(_keepBottom:false);
		}

		private void Event_OnWebViewPage(bool _isOpen)
		{
			for (int i = 0; i < m_MainButtons.Length; ++i)
			{
				m_MainButtons[i].interactable = !_isOpen;
			}
		}

		private void Event_CloseChatRoom()
		{
			// Goes through the animated toggle, so it does nothing while a tween is already
			// playing.
			if (!mIsMinimized)
			{
				OnMainButton_Click();
			}
		}

		private void Event_OnCreateRoom()
		{
			// Creating a room hides the whole panel rather than just collapsing it.
			this.Hide();
		}

		private void Event_KickFromTeam()
		{
			Event_CloseChatRoom();
			MonoSingletonBase<ChatProgressor>.Instance.SpeakerChannelBtnInit();
		}

		// EnhancedScroller
		private void ScrolledCallback(EnhancedScroller _scroller, Vector2 _scroll2dPos, float _scrollPosition)
		{
			// With no messages there is no last index to compare against.
			if (mModel.CachedDataCount == 0) 
				return;

			bool preStatus = this.mIsFreezeMsg;
			// Example: with 20 messages, the last visible cell at index 15 freezes; reaching 19
			// unfreezes.
			this.mIsFreezeMsg = m_EnhancedScroller.EndCellViewIndex < mModel.CachedDataCount - 1;

			// Scrolling back to the bottom catches up on messages held back while frozen.
			if (preStatus && !this.mIsFreezeMsg)
			{
				RebuildData(true);
			}
		}
		#endregion
		
		#region IEnhancedScrollerDelegate
		public int GetNumberOfCells(EnhancedScroller scroller)
		{
			return mModel.CachedDataCount;
		}

		public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
		{
			return CELL_SIZE;
		}

		public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
		{
			// Reuses a recycled view when one is available, then fills it from the cached entry at
			// this index.
			var cellView = scroller.GetCellView(m_CellPrefab) as ChatCellView;
			var cellData = mModel.CachedData[dataIndex];
			
			cellView.UpdateData(cellData);
			return cellView;
		}

		public EnhancedScrollerCellView InstantiateCellView(EnhancedScroller scroller, EnhancedScrollerCellView prefab)
		{
			// Creates from m_CellPrefab, the same prefab GetCellView asks for.
			return GameObject.Instantiate(m_CellPrefab).GetComponent<ChatCellView>();
		}
		#endregion

		#region Utilize
		private float GetCollapseSizeDeltaX(float _aspectRatio)
		{
			// Example: at 1.778 the offset is 1152; at 2.0 it is 1152 * 0.889 ≈ 1024; at 1.5 it is
			// about 1365.
			return CANVAS_SCREEN_HEIGHT * (CANVAS_ASPECT_RATIO / _aspectRatio);
		}

		private float GetCurrentAspectRatio()
		{
			// Cast to float so the division isn't integer division.
			return (float)Screen.width / Screen.height;
		}
		#endregion
	}
}
