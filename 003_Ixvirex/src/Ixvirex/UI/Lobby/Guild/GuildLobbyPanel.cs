/*
 * Shows one guild's detail page. GuildDetailBase holds the shared widgets and fills their fixed
 * titles, and GuildLobbyPanel fills the rest from a GuildUnit passed to Show. Show first hides the
 * leader and messaging controls, then shows the leader controls when the guild master matches the
 * current user name and the messaging controls from level 2. The panel is also the
 * EnhancedScroller delegate: it reports the count from mMessageData, a fixed cell height, and
 * cells recycled from the m_MessageCell prefab.
 */
#region

using System.Collections.Generic;
using EnhancedUI.EnhancedScroller;
using Ixvirex.UI.Lobby.Chat;
using UnityEngine;
using UnityEngine.UI;

#endregion

namespace Ixvirex.UI.Lobby.Guild
{
	public class GuildLobbyPanel : GuildDetailBase, IEnhancedScrollerDelegate
	{
		[SerializeField] private Button                    m_LvUpButton;
		[SerializeField] private Button                    m_EditGuildButton;
		[SerializeField] private Text                      m_BulletinTitle;
		[SerializeField] private Button                    m_BulletinEditButton;
		[SerializeField] private InputField                m_BulletinInputField;
		[SerializeField] private Text                      m_BulletinDefaultText;
		[SerializeField] private Text                      m_MessageBoard;
		[SerializeField] private InputField                m_MessageInputField;
		[SerializeField] private Text                      m_MessageDefaultText;
		[SerializeField] private Text                      m_NotOpenText;
		[SerializeField] private Text                      m_SendText;
		[SerializeField] private Button                    m_SendButton;
		[SerializeField] private Text                      m_ApplyButtonText;
		[SerializeField] private GuildCreatePanel          m_GuildSettingPanel;
		[SerializeField] private EnhancedScroller          m_EnhancedScroller;
		[SerializeField] private MessageCellView           m_MessageCell;
		protected                IconLoader                mIconLoader1;
		protected                IconLoader                mIconLoader2;
		protected                IconLoader                mIconLoader3;
		private                  int                       mPreviousPage;
		private                  string                    mMessage;
		/// <summary>
		/// Show refills this list with two references to the same mMessageCellData object, so both
		/// rows display identical data.
		/// </summary>
		private                  List<ChatCellData>        mMessageData     = new List<ChatCellData>();
		private                  ChatCellData              mMessageCellData = new ChatCellData();

		// test
		private bool isLeader = false; // server資料有喔

		protected override void Awake()
		{
			base.Awake();

			m_BulletinTitle.text = Localization.GetFormat("介面文字/公告");
			m_MessageDefaultText.text = "請輸入訊息";
			m_SendText.text = "發送";

			m_ApplyButtonText.text = "申請加入";

			// The bulletin stays read-only until its edit button is clicked, and becomes read-only
			// again when editing ends.
			m_BulletinInputField.interactable = false;

			m_BulletinEditButton.onClick.AddListener(BulletinEditButton_OnClick);

			m_EditGuildButton.onClick.AddListener(EditButton_OnClick);

			m_SendButton.onClick.AddListener(SendButton_OnClick);

			m_LvUpButton.onClick.AddListener(LvUpButton_OnClick);

			m_BulletinInputField.onEndEdit.AddListener(delegate(string a) { End_Event(m_BulletinInputField); });
			// The scroller must have its delegate before Show calls ReloadData.
			m_EnhancedScroller.Delegate = this;
		}

		protected override void Start()
		{
			base.Start();

			// SetGuildIcon loads through these loaders, so they must exist before Show receives
			// guild data.
			mIconLoader1 = new IconLoader(m_GuildIcon, this, IconLoadPreAction.Default);
			mIconLoader2 = new IconLoader(m_IconFrame, this, IconLoadPreAction.Default);
			mIconLoader3 = new IconLoader(m_IconBackground, this, IconLoadPreAction.Default);
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			m_BulletinEditButton.onClick.RemoveAllListeners();
			m_EditGuildButton.onClick.RemoveAllListeners();
			m_SendButton.onClick.RemoveAllListeners();
			m_LvUpButton.onClick.RemoveAllListeners();
			m_EnhancedScroller.Delegate = null;
		}

		/// <summary>
		/// Every call first hides all restricted controls, then reveals only what the current guild
		/// data allows. Without args, the panel shows only the "not open" text and the list.
		/// </summary>
		public override void Show(params object[] args)
		{
			base.Show(args);

			m_Canvas.enabled = true;

			// 等級判定
			m_NotOpenText.text = "公會達2級後可建設";
			m_NotOpenText.enabled = true;

			// 不開放的功能
			m_MessageInputField.gameObject.SetActive(false);
			m_SendButton.gameObject.SetActive(false);
			m_LvUpButton.gameObject.SetActive(false);
			m_BulletinEditButton.gameObject.SetActive(false);
			m_EditGuildButton.gameObject.SetActive(false);
			if (args != null && args.Length > 0)
			{
				// The first argument must be a GuildUnit, or the cast throws.
				GuildUnit data = (GuildUnit)args[0];
				GuildData guildData = new GuildData(data);

				m_GuildName.text = guildData.Name;
				m_LevelTitle.text = "Lv." + guildData.Level;
				m_LeaderName.text = string.Format("<color=#FFC800>{0}</color>", guildData.Master);
				m_MemberNumber.text = string.Format("<color=#FFC800>{0}/{1}</color>", guildData.MemberNum,
					guildData.MaxMemberNum);

				SetGuildIcon(guildData.Icon);

				// For example, ExpNow 30 and ExpMax 120 give a fill of 0.25. An ExpMax of 0 gives
				// 0 instead of dividing by zero.
				m_ExpSlider.value = guildData.ExpMax > 0 ? (float)guildData.ExpNow / guildData.ExpMax : 0f;
				m_ExpSliderForegroundImage.color = new Color(1f, 200f / 255f, 0f);

				if (guildData.Master == ClientData.Instance.UserName || isLeader)
				{
					m_LvUpButton.gameObject.SetActive(true);
					m_BulletinEditButton.gameObject.SetActive(true);
					m_EditGuildButton.gameObject.SetActive(true);
				}

				// Level greater than 1 means level 2 or higher, which matches the "not open" text.
				if (guildData.Level > 1) // 需要從server 取得 >= 2級
				{
					m_MessageInputField.gameObject.SetActive(true);
					m_SendButton.gameObject.SetActive(true);
					m_NotOpenText.enabled = false;
				}
			}
			else
			{
				Debug.LogWarning("沒有公會資料!");
			}

			// enhanceStroll 控制
			if (m_EnhancedScroller.ScrollRect != null)
			{
				m_EnhancedScroller.ScrollRect.enabled = true;
			}

			// Clearing first keeps repeated Show calls from piling up rows.
			mMessageData.Clear();

			mMessageData.Add(mMessageCellData); 
			mMessageData.Add(mMessageCellData);

			// A value of 1 scrolls to the top before the rows are rebuilt.
			m_EnhancedScroller.ScrollRect.verticalNormalizedPosition = 1;
			m_EnhancedScroller.ReloadData();
		}

		public override void Hide()
		{
			base.Hide();

			m_Canvas.enabled = false;

			if (m_EnhancedScroller.ScrollRect != null)
			{
				m_EnhancedScroller.ScrollRect.enabled = false;
			}
		}

		/// <summary>
		/// Needs at least six entries: indices 0 to 2 are the icon, frame and background paths, and
		/// 3 to 5 are their HTML colour strings. A shorter array throws here.
		/// </summary>
		private void SetGuildIcon(string[] _data)
		{
			Color colorIcon;
			ColorUtility.TryParseHtmlString(_data[3], out colorIcon);
			Color colorFrame;
			ColorUtility.TryParseHtmlString(_data[4], out colorFrame);
			Color colorBackground;
			ColorUtility.TryParseHtmlString(_data[5], out colorBackground);

			mIconLoader1.Load(_data[0], string.Empty);
			mIconLoader2.Load(_data[1], string.Empty);
			mIconLoader3.Load(_data[2], string.Empty);
			m_GuildIcon.color = colorIcon;
			m_IconFrame.color = colorFrame;
			m_IconBackground.color = colorBackground;
		}

		private void EditButton_OnClick()
		{
			LobbyModal.Instance.GuildSettingModal.Show(0);
		}

		private void BulletinEditButton_OnClick()
		{
			m_BulletinInputField.interactable = true;

			m_BulletinInputField.ActivateInputField();
		}

		private void End_Event(InputField input)
		{
			// The input argument is ignored; the bulletin field is always the one locked.
			m_BulletinInputField.interactable = false;
		}

		private void SendButton_OnClick()
		{
			// The text is only stored; nothing here sends it anywhere.
			mMessage = m_MessageInputField.text;
		}

		private void LvUpButton_OnClick()
		{
			Debug.LogWarning("Lv up");
		}

		#region enhancedStroll

		/// <summary>
		///     The model count.
		/// </summary>
		/// <returns>The <see cref="int" />.</returns>
		public int GetNumberOfCells(EnhancedScroller scroller)
		{
			// Returns the row count the scroller asks for, 2 after Show.
			return mMessageData.Count;
		}

		/// <summary>
		///     Cells set by number and cell height.
		/// </summary>
		/// <returns>The view size.</returns>
		/// <param name="scroller">Scroller.</param>
		/// <param name="dataIndex">Data index.</param>
		public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
		{
			// Every row has the same fixed height of 160.
			return 160f;
		}

		/// <summary>
		///     Get the specific cell type
		/// </summary>
		/// <returns>The cell view.</returns>
		/// <param name="scroller">Scroller.</param>
		/// <param name="dataIndex">Data index.</param>
		/// <param name="cellIndex">Cell index.</param>
		public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
		{
			// Reuses a recycled cell of the m_MessageCell type when one exists, then fills it with
			// the row's data.
			MessageCellView messageView = scroller.GetCellView(m_MessageCell) as MessageCellView;

			messageView.UpdateData(mMessageData[dataIndex]);

			return messageView;
		}

		/// <summary>
		///     Instantiate the cell.
		/// </summary>
		/// <returns>The create cell view.</returns>
		/// <param name="scroller">Scroller.</param>
		/// <param name="prefab">Prefab.</param>
		public EnhancedScrollerCellView InstantiateCellView(EnhancedScroller scroller, EnhancedScrollerCellView prefab)
		{
			// Called only when no recycled cell is free; it clones the same prefab that
			// GetCellView asks for.
			MessageCellView cellView = Instantiate(m_MessageCell).GetComponent<MessageCellView>();

			return cellView;
		}

		#endregion
	}

	/// <summary>
	/// Holds the detail widgets shared by guild panels; subclasses fill the values, while Awake
	/// sets only the leader and member-count titles.
	/// </summary>
	public class GuildDetailBase : PanelEx
	{
		/// <summary>
		///     ===== guildDetail =====
		/// </summary>
		[SerializeField] protected Text     m_GuildName;
		[SerializeField] protected Text     m_LevelTitle;
		/// <summary> 經驗值滑桿 </summary>
		[SerializeField] protected Slider   m_ExpSlider;
		/// <summary>
		/// 經驗值前景圖片
		/// </summary>
		[SerializeField] protected Image    m_ExpSliderForegroundImage;
		/// <summary>
		/// 公會Icon
		/// </summary>
		[SerializeField] protected RawImage m_GuildIcon;
		/// <summary> 公會iconframe </summary>
		[SerializeField] protected RawImage m_IconFrame;
		/// <summary>
		/// 公會 InconBackground
		/// </summary>
		[SerializeField] protected RawImage m_IconBackground;

		[SerializeField] protected Text m_LeaderTitle;
		/// <summary>
		/// 公會會長
		/// </summary>
		[SerializeField] protected Text m_LeaderName;

		[SerializeField] protected Text m_MemberNumberTitle;
		/// <summary>
		/// 公會人數上限
		/// </summary>
		[SerializeField] protected Text m_MemberNumber;

		protected override void Awake()
		{
			base.Awake();

			m_LeaderTitle.text = Localization.GetFormat("介面文字/會長");
			m_MemberNumberTitle.text = Localization.GetFormat("介面文字/人數");
		}
	}
}
