/*
 * Draws one FriendData as a scroller cell in a mode set by UpdateCell: friend list, search result
 * or pending request. RefreshCellView fills the online icon, name, level and best role, then picks
 * the info line and the buttons for the mode. Each button forwards the stored FriendData to its
 * public event for the owner to handle. OnDestroy removes the button listeners and clears all
 * subscribers.
 */
using UnityEngine;
using UnityEngine.UI;
using EnhancedUI.EnhancedScroller;
using UnityEngine.Events;

namespace Ixvirex.UI.Lobby.Community.Friends
{
	/// <summary>
    ///  好友顯示的Cell
    /// </summary>
	public class CommunityFriendCell : EnhancedScrollerCellView 
	{
		/// <summary> Cell的事件宣告 </summary>
		public event UnityAction<FriendData> FunctionButtonClicked;
		public event UnityAction<FriendData> AgreeButtonClicked;
		public event UnityAction<FriendData> DisagreeButtonClicked;
		public event UnityAction<FriendData> DetailButtonClicked;

		[UnityEngine.SerializeField] private Image m_OnlineStatus;
		[UnityEngine.SerializeField] private Text m_NameText;
		[UnityEngine.SerializeField] private Text m_LevelText;
		[UnityEngine.SerializeField] private Text m_BestRoleText;
		[UnityEngine.SerializeField] private Text m_OtherInfoText;

		[UnityEngine.SerializeField] private Button m_FunctionButton;
		[UnityEngine.SerializeField] private Image m_FunctionButtonImage;		
		[UnityEngine.SerializeField] private Button m_DisagreeButton;
		[UnityEngine.SerializeField] private Button m_AgreeButton;
		[UnityEngine.SerializeField] private Text m_AgreeButtonText;
		[UnityEngine.SerializeField] private Button m_DetailButton;

		/// <summary>
		/// Mode 0, or any value other than 1 to 3, blanks the info line and hides the function,
		/// agree and disagree buttons.
		/// </summary>
		private int mShowType = 0;
		private FriendData mData;

		private void Awake()
		{
			m_FunctionButton.onClick.AddListener(FunctionButton_OnClick);
			m_AgreeButton.onClick.AddListener(AgreeButton_OnClick);
			m_DisagreeButton.onClick.AddListener(DisagreeButton_OnClick);
			m_DetailButton.onClick.AddListener(DetailButton_OnClick);

			m_AgreeButtonText.text = Localization.Get("介面文字/同意");
		}

		private void OnDestroy()
		{
			m_FunctionButton.onClick.RemoveListener(FunctionButton_OnClick);
			m_AgreeButton.onClick.RemoveListener(AgreeButton_OnClick);
			m_DisagreeButton.onClick.RemoveListener(DisagreeButton_OnClick);
			m_DetailButton.onClick.RemoveListener(DetailButton_OnClick);

			this.FunctionButtonClicked = null;
			this.AgreeButtonClicked = null;
			this.DisagreeButtonClicked = null;
			this.DetailButtonClicked = null;
		}

		void FunctionButton_OnClick()
		{
			if (FunctionButtonClicked != null)
			{
				FunctionButtonClicked(this.mData);
			}
		}

		void AgreeButton_OnClick()
		{
			if (AgreeButtonClicked != null)
			{
				AgreeButtonClicked(this.mData);
			}
		}

		void DisagreeButton_OnClick()
		{
			if (DisagreeButtonClicked != null)
			{
				DisagreeButtonClicked(this.mData);
			}
		}

		void DetailButton_OnClick()
		{
			if (DetailButtonClicked != null)
			{
				DetailButtonClicked(this.mData);
			}
		}

		/// <summary>
		/// 更新Cell顯示
		/// </summary>
		/// <param name="type">0:無顯示, 1:好友, 2:搜尋, 3:請求</param>
		public void UpdateCell(int type, FriendData data)
		{
			this.mShowType = type;
			this.mData = data;
			RefreshCellView();
		}

		/// <summary>更新Cell內容</summary>
		public override void RefreshCellView()
		{
			// mData must be set through UpdateCell before a refresh, because it is read here
			// without a null check.
			m_OnlineStatus.sprite = Ixvirex.Lobby.GetOnlineStatusIcon(mData.IsOnline);
			m_NameText.text = mData.Name;
			m_LevelText.text = string.Format("Lv.{0}", mData.Level);
			m_BestRoleText.text = string.Format("{0}:{1}", Localization.Get("介面文字/最佳角色"), Localization.GetFormat("角色名稱/{0}", mData.Role));
			
			switch (this.mShowType)
			{
				case 1:	// 好友
				case 3:	// 請求
					// A LastLoginDays of -1 or less shows "-". Otherwise the day count selects a
					// localization key, for example "組織同盟/同盟登入/3", and is also passed as the
					// second argument.
					if (mData.LastLoginDays > -1)
					{
						m_OtherInfoText.text = Localization.Get(string.Format("組織同盟/同盟登入/{0}", mData.LastLoginDays), mData.LastLoginDays.ToString());
					}
					else
					{
						m_OtherInfoText.text = "-";
					}
					break;
				case 2:	// 搜尋
					string tempStr = Localization.Get("介面文字/位置距離");
					string tempStr2 = string.Empty;

					// The distance is formatted by size: 50 gives "<100m", 450 gives "450m", 2345
					// gives 2.345 km formatted with "{0:.0}" as "2.3km", and 0 or less gives the
					// no-location text.
					if (mData.Distance > 0)
					{
						if (mData.Distance < 100)					{ tempStr2 = "<100m"; }
						else if (mData.Distance < 1000)				{ tempStr2 = string.Format("{0}m", mData.Distance); }
						else										{ tempStr2 = string.Format("{0:.0}km", mData.Distance / 1000f); }
					}
					else
					{
						tempStr2 = Localization.Get("介面文字/沒有位置資訊");
					}
	

					// The label and the value are joined with no separator, so any spacing has to
					// come from the localized label.
					m_OtherInfoText.text = tempStr + tempStr2;

					break;
				default :
					m_OtherInfoText.text = string.Empty;
					break;
			}

			switch (mShowType)
			{
				case 1:	// 好友
					m_FunctionButton.gameObject.SetActive(true);
					m_FunctionButton.interactable = true;
					m_FunctionButtonImage.sprite = SpriteSheet.GetSprite("btn_x");
					m_AgreeButton.gameObject.SetActive(false);
					m_DisagreeButton.gameObject.SetActive(false);
					break;
				case 2:	// 搜尋
					m_FunctionButton.gameObject.SetActive(true);
					m_FunctionButtonImage.sprite = SpriteSheet.GetSprite("btn_+");
					// In search mode the add button stays visible but is disabled once the
					// relationship is already Invite.
					m_FunctionButton.interactable = (mData.Relationship != FriendData.RelationType.Invite);
					m_AgreeButton.gameObject.SetActive(false);
					m_DisagreeButton.gameObject.SetActive(false);
					break;
				case 3:	// 請求 
					// In request mode the function button is hidden and the agree and disagree
					// buttons take its place; the detail button is never hidden by this method.
					m_FunctionButton.gameObject.SetActive(false);
					m_AgreeButton.gameObject.SetActive(true);
					m_DisagreeButton.gameObject.SetActive(true);
					break;
				default:
					m_FunctionButton.gameObject.SetActive(false);
					m_AgreeButton.gameObject.SetActive(false);
					m_DisagreeButton.gameObject.SetActive(false);
					break;
			}
			
		}
	}
}
