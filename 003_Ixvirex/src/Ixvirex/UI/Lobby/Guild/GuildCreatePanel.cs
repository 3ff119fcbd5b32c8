/*
 * Drives the guild creation form. Awake sets the labels, binds three icon loaders to the badge
 * images and wires the edit-icon button and both option toggles. Start loads the default badge,
 * hooks the confirm button, the icon editor's save event and the server's create response. Show
 * resets both options to on and picks the confirm label from the page argument. Confirm packs the
 * form into fields and asks the player to confirm, checks gold through CanCreate, then calls
 * GuildUtility.GuildCreate. A successful server reply switches the lobby to the guild page.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Ixvirex.UI.Lobby.Guild
{
	public class GuildCreatePanel : PanelEx
	{
		/// <summary>
		/// Grey applied by CustomOption.SetValue to the title of whichever side is not selected.
		/// </summary>
		private static readonly Color DisabledColor = new Color(0.63f, 0.63f, 0.63f);

		[SerializeField] protected CanvasGroup m_CanvasGroup;
		[SerializeField] protected Text        m_GuildNameText;
		[SerializeField] protected Text        m_GuildIconText;
		[SerializeField] protected Text        m_IntroductionText;
		[SerializeField] protected Text        m_GuildNameDefaultText;
		[SerializeField] protected InputField  m_GuildNameInputField;
		[SerializeField] protected Text        m_IntroductionDefaultText;
		[SerializeField] protected InputField  m_IntroductionInputField;
		[SerializeField] protected RawImage    m_Icon;
		[SerializeField] protected RawImage    m_IconFrame;
		[SerializeField] protected RawImage    m_IconBackground;
		[SerializeField] protected Button      m_EditIconButton;
		[SerializeField] protected Text        m_OpenJoinText;
		[SerializeField] protected CustomOption       m_OpenJoinToggle;
		[SerializeField] protected Text        m_OpenInviteText;
		[SerializeField] protected CustomOption       m_OpenInviteToggle;
		[SerializeField] protected Button      m_ConfirmButton;
		[SerializeField] protected Text        m_ConfirmButtonText;
		/// <summary>
		/// Called with mPreviousPage when the panel is closed through the back action; it starts as
		/// an empty delegate, so invoking it never hits a null.
		/// </summary>
		public System.Action<int> HideCallback = delegate(int page) { };

		protected string mGuildName = string.Empty;
		protected string mIntroduction = string.Empty;
		protected string mBulletin = string.Empty;
		protected string[] mIcon = null;
		/// <summary>
		/// The two option flags are ints, 1 for on and 0 for off, and are passed unchanged to
		/// GuildUtility.GuildCreate.
		/// </summary>
		protected int mApplyFor = 1;
		protected int mMemberInvite = 1;
		/// <summary>
		/// Page number last passed to Show, handed back through HideCallback on close.
		/// </summary>
		protected int mPreviousPage = 0;

		protected IconLoader mIconLoader1 = null;
		protected IconLoader mIconLoader2 = null;
		protected IconLoader mIconLoader3 = null;

		//icon

		private string mIconPath = string.Empty;
		/// <summary>
		/// Together with mIconPath, these form the badge state. ConfirmButton_OnClick packs them
		/// into mIcon in the order icon, frame, background, then the three colour strings. Only
		/// RebuildImage sets the colour strings, so they stay empty until the icon editor saves.
		/// </summary>
		private string mIconFramePath = string.Empty;
		private string mIconBackgroundPath = string.Empty;
		private string mIconColor = string.Empty;
		private string mIconFrameColor = string.Empty;
		private string mIconBackgroundColor = string.Empty;

		/// <summary>
		/// -1 marks the price as not yet read; CanCreate treats any value that is not positive as
		/// unable to create.
		/// </summary>
		private int CreatePrice = -1; // 公會創建價錢

		protected override void Awake()
		{
			base.Awake();

			// text
			m_GuildNameText.text = Localization.GetFormat("介面文字/名稱");
			m_GuildIconText.text = Localization.GetFormat("介面文字/徽章");
			m_IntroductionText.text = Localization.GetFormat("介面文字/介紹");
			m_GuildNameDefaultText.text = string.Empty; // 預設文字
			m_IntroductionDefaultText.text = string.Empty;
			m_OpenInviteText.text = Localization.GetFormat("介面文字/對外開放");
			m_OpenJoinText.text = Localization.GetFormat("介面文字/需會長審核");

			//icon

			mIconLoader1 = new IconLoader(m_Icon, this, IconLoadPreAction.Default);
			// Start and RebuildImage load images through these three loaders, so Awake must run
			// before either of them.
			mIconLoader2 = new IconLoader(m_IconFrame, this, IconLoadPreAction.Default);
			mIconLoader3 = new IconLoader(m_IconBackground, this, IconLoadPreAction.Default);

			// Listener
			m_EditIconButton.onClick.AddListener(EditButton_OnClick);

			m_OpenInviteToggle.Init(OnValueChanged_OpenJoin);

			m_OpenJoinToggle.Init(OnValueChanged_OpenInvite);
		}

		/// <summary>
		/// Show registers this handler with GlobalBack and Hide removes it. Any exception from Hide
		/// or from the callback is swallowed here.
		/// </summary>
		private void OnCloseClick()
		{
			try
			{
				Hide();

				HideCallback(mPreviousPage);
			}
			catch
			{
			}
		}

		/// <summary>
		/// The images get fixed default colours here, but the colour strings are left empty. If the
		/// player confirms without editing the icon, mIcon carries three empty colour entries.
		/// </summary>
		protected override void Start()
		{
			base.Start();

			//icon
			mIconPath = "pic/item/item_001";
			mIconFramePath = "pic/item/item_001";
			mIconBackgroundPath = "pic/item/item_001";

			mIconLoader1.Load(mIconPath, string.Empty);
			mIconLoader2.Load(mIconFramePath, string.Empty);
			mIconLoader3.Load(mIconBackgroundPath, string.Empty);
			m_Icon.color = new Color(1f, 0.38f, 0.53f);
			m_IconFrame.color = new Color(0f, 0.59f, 0.78f);
			m_IconBackground.color = new Color(1f, 0.43f, 0.75f);

			// Listener

			m_ConfirmButton.onClick.AddListener(ConfirmButton_OnClick);

			// The icon editor's saved array arrives in RebuildImage, which updates both the
			// preview and the values sent on confirm.
			LobbyModal.Instance.EditGuildIconPanel.Event_SaveGuildIcon += RebuildImage;

			// OnDestroy removes this subscription.
			ClientData.Instance.Socket_GuildCreate += Socket_GuildCreate;
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			m_OpenInviteToggle.Destroy();

			m_OpenJoinToggle.Destroy();

			m_ConfirmButton.onClick.RemoveAllListeners();

			ClientData.Instance.Socket_GuildCreate -= Socket_GuildCreate;
		}

		/// <summary>
		/// args[0] must be a boxed int, or the cast throws. For example, page 1 or 2 shows the
		/// localized create label, and page 0 or any other value shows the fixed save label.
		/// </summary>
		public override void Show(params object[] args)
		{
			m_Canvas.enabled = true;

			m_CanvasGroup.SetActiveWithAlpha(true);

			// Both toggles reset to on at each opening without calling their callbacks, so
			// mApplyFor and mMemberInvite are reset here to match.
			m_OpenInviteToggle.SetValue(true);
			m_OpenJoinToggle.SetValue(true);
			mApplyFor = 1;
			mMemberInvite = 1;
			int page = (int)args[0];
			mPreviousPage = page;
			switch (page)
			{
				case 1:
				case 2:
					m_ConfirmButtonText.text = Localization.GetFormat("介面文字/建立");
					break;
				default:
					m_ConfirmButtonText.text = ("保存");
					break;
			}
			GlobalBack.AddListener(OnCloseClick);
		}

		public override void Hide()
		{
			m_Canvas.enabled = false;

			m_CanvasGroup.SetActiveWithAlpha(false);

			GlobalBack.RemoveListener(OnCloseClick);
		}

		/// <summary>
		/// The name, icon and introduction are captured at click time. The create request goes out
		/// only after the player picks the confirm button in the hint.
		/// </summary>
		public void ConfirmButton_OnClick()
		{
			mGuildName = m_GuildNameInputField.text;
			mIcon = new string[]{mIconPath, mIconFramePath, mIconBackgroundPath, mIconColor, mIconFrameColor, mIconBackgroundColor};
			mIntroduction = m_IntroductionInputField.text;

			string title = "訊息";
			string content = "建立公會需花費XXXXX金幣";
			HintPanel.Show(title, content, HintPanel.ButtonType.確認_取消, 40);
			// The handler reads the panel's fields when the hint closes, so it sends whatever they
			// hold at that moment.
			HintPanel.Event_OnClosed += delegate(HintPanel.ButtonType button)
			{
				if (button == HintPanel.ButtonType.確認)
				{
					// 確認消耗的金幣是否足夠
					if (CanCreate())
					{
						// 可以,執行創建公會socket
						GuildUtility.GuildCreate(mGuildName, mIcon, mIntroduction, mBulletin, mApplyFor,
							mMemberInvite);
					}
					else
					{
						// The first hint is hidden before the insufficient-gold hint is shown in
						// its place.
						HintPanel.Hide();
						string title1 = "訊息";
						string content1 = "金幣不足無法建立公會";
						HintPanel.Show(title1, content1, HintPanel.ButtonType.確認, 40);
					}
				}
			};

			// This log runs straight after the hint opens, before the player has chosen anything.
			Debug.LogWarningFormat(
				"Name={0} , Introduction={1} , Bulletin={2} , Icon ={3}, {4} ,{5}, color ={6}, {7}, {8}", mGuildName,
				mIntroduction, mBulletin,
				mIcon.GetString(0), mIcon.GetString(1), mIcon.GetString(2), mIcon.GetString(3), mIcon.GetString(4),
				mIcon.GetString(5));
		}

		//獲取結果&介面轉換
		private void Socket_GuildCreate(SGuildCreate data)
		{
			// Only a successful response is handled here; a failed one leaves the panel as it is.
			if (data.IsSucceed)
			{
				string title = Localization.GetFormat("介面文字/公會建立標題");
				string content = Localization.GetFormat("介面文字/公會建立說明");

				HintPanel.Show(title, content, HintPanel.ButtonType.確認);
				HintPanel.Event_OnClosed += delegate(HintPanel.ButtonType button)
				{
					if (button == HintPanel.ButtonType.確認)
					{
						// The guild record from the response is passed as the page argument to the
						// lobby's guild page.
						Ixvirex.Lobby.Instance.SwitchPage(LobbyPage.Guild, data.guild);
					}
				};
			}
		}

		/// <summary>
		/// Expects the editor's six-entry layout: indices 0 to 2 are resource paths and indices 3
		/// to 5 are HTML colour strings parsed by ColorUtility. The stored strings are what
		/// ConfirmButton_OnClick later packs into mIcon.
		/// </summary>
		public void RebuildImage(string[] _iconPath)
		{
			mIconPath = _iconPath.GetString(0);
			mIconFramePath = _iconPath.GetString(1);
			mIconBackgroundPath = _iconPath.GetString(2);
			mIconColor = _iconPath.GetString(3);
			mIconFrameColor = _iconPath.GetString(4);
			mIconBackgroundColor = _iconPath.GetString(5);

			Color colorIcon;
			ColorUtility.TryParseHtmlString(mIconColor, out colorIcon);
			Color colorFrame;
			ColorUtility.TryParseHtmlString(mIconFrameColor, out colorFrame);
			Color colorBackground;
			ColorUtility.TryParseHtmlString(mIconBackgroundColor, out colorBackground);

			mIconLoader1.Load(mIconPath, string.Empty);
			mIconLoader2.Load(mIconFramePath, string.Empty);
			mIconLoader3.Load(mIconBackgroundPath, string.Empty);
			m_Icon.color = colorIcon;
			m_IconFrame.color = colorFrame;
			m_IconBackground.color = colorBackground;
		}

		private void EditButton_OnClick()
		{
			LobbyModal.Instance.EditGuildIconPanel.Show();
		}

		private void OnValueChanged_OpenJoin(bool _isOn)
		{
			mApplyFor = _isOn ? 1 : 0;
			Debug.LogWarning(_isOn + "mApplyFor = " + mApplyFor);
		}

		private void OnValueChanged_OpenInvite(bool _isOn)
		{
			mMemberInvite = _isOn ? 1 : 0;
			Debug.LogWarning(_isOn + "mMemberInvite = " + mMemberInvite);
		}

		/// <summary>
		/// 判斷金幣是否足夠購買此次公會
		/// </summary>
		private bool CanCreate()
		{
			// If the priced entry is missing, CreatePrice keeps its earlier value, which is -1 on
			// the first call.
			if (Data.Pay_Ui[("創立公會")] != null)
				CreatePrice = Data.Pay_Ui[("創立公會")].總價;
				
			// For example, with a price of 500, gold of 499 returns false and gold of 500 returns
			// true. With the price still at -1, the result is always false.
			if (CreatePrice > 0 && ClientData.Instance.Gold >= CreatePrice)
			{
				return true; // user可以購買
			}
			return false;
		}

		/// <summary>
		/// A two-state switch drawn as paired on and off objects. Init attaches the click handler
		/// and Destroy detaches it. SetValue changes only the visuals and IsOn, while a click also
		/// reports the new state through the callback.
		/// </summary>
		[Serializable]
		protected class CustomOption
		{
			[SerializeField] private GameObject m_On;
			[SerializeField] private GameObject m_Off;
			[SerializeField] private Text m_OnTitle;
			[SerializeField] private Text m_OffTitle;
			[SerializeField] private Button m_Button;

			public bool IsOn
			{
				get;private set;
			}

			private Action<bool> mCallback;

			public void Init(Action<bool> _callback = null)
			{
				mCallback = _callback;
				m_Button.onClick.AddListener(OnButton_Click);
			}

			public void Destroy()
			{
				m_Button.onClick.RemoveListener(OnButton_Click);
			}

			/// <summary>
			/// Activates exactly one of the two state objects and turns the other side's title
			/// grey.
			/// </summary>
			public void SetValue(bool _isOn)
			{
				IsOn = _isOn;
				m_On.SetActive(_isOn);
				m_Off.SetActive(!_isOn);
				m_OnTitle.color = _isOn ? Color.white : DisabledColor;
				m_OffTitle.color = _isOn ? DisabledColor : Color.white;
			}

			/// <summary>
			/// Flips IsOn, redraws through SetValue, then calls the callback if Init was given one.
			/// </summary>
			private void OnButton_Click()
			{
				IsOn = !IsOn;
				SetValue(IsOn);
				if (mCallback != null)
					mCallback(IsOn);
			}
		}
	}
}
