/*
 * Shows one mail in a modal panel and runs its single action button: a mail with rewards sends a
 * reward request, and any other mail opens a delete confirmation. Show fills the panel and
 * subscribes to the reward reply and the global back action. Hide reverses both and raises OnHide,
 * so the two calls go in pairs. Delete results arrive through a socket event that stays subscribed
 * for the panel's lifetime, and a successful result closes the panel.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Ixvirex.UI.Lobby.Community.Mail
{
	public sealed class CommunityMailViewPanel : PanelEx
	{
		/// <summary>
		/// Holds the last mail shown, so Show with no arguments can display it again and the action
		/// button knows which mail to act on.
		/// </summary>
		MailData mMailData;

		[SerializeField] CommunityMailRewardCellView[] m_RewardCells;
		[SerializeField] CanvasGroup m_CanvasGroup;
		[SerializeField] Text m_SenderHeaderText;
		[SerializeField] Text m_SenderText;
		[SerializeField] Text m_TitleHeaderText;
		[SerializeField] Text m_TitleText;
		[SerializeField] Text m_ContentHeaderText;
		[SerializeField] Text m_ContentText;
		[SerializeField] Button m_ActionButton;
		[SerializeField] Text m_ActionButtonText;
		[SerializeField] Text m_AutoDeleteTipText;
		[SerializeField] Button m_CloseButton;
		[SerializeField] Text m_CloseButtonText;

		/// <summary>
		/// Starts with an empty handler so Invoke never meets a null delegate.
		/// </summary>
		public event UnityAction OnHide = () => { };

		protected override void Awake()
		{
			base.Awake();

			m_CloseButton.onClick.AddListener(OnCloseClick);
			m_ActionButton.onClick.AddListener(OnActionClick);

			ClientData.Instance.Socket_DeleteMail += OnSocketDeleteMail;
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			m_CloseButton.onClick.RemoveListener(OnCloseClick);
			m_ActionButton.onClick.RemoveListener(OnActionClick);

			ClientData.Instance.Socket_DeleteMail -= OnSocketDeleteMail;
		}

		void OnCloseClick()
		{
			Hide();
		}

		void OnActionClick()
		{
			if (mMailData != null)
			{
				if (mMailData.HasReawrd)
				{
					StartWaitGetMailReward();
				}
				else
				{
					LobbyModal.Instance.CommunityDeleteMailAlertModal.Show(mMailData.Id);
				}
			}
		}

		void StartWaitGetMailReward()
		{
			// Builds the request text inline. For example, Id 42 gives the command get_mail_reward
			// {"mail_id":42}.
			string rwc_key = "{\"mail_id\":" + mMailData.Id + "}";
			var cmd = "get_mail_reward " + rwc_key;
			SocketRequestFactory.Create(SocketReqMode.Default, cmd).SetContent(string.Empty).Send();
		}

		void StopWaitGetMailReward()
		{
			RequestBase.HideUI();
		}

		/// <summary>
		/// Handles the reply to the reward request: it closes the panel, hides the waiting UI, and
		/// opens the reward dialog only if at least one item came back.
		/// </summary>
		void OnGetMailReward(List<IRewardItem> _rewardList)
		{
			Hide();
			StopWaitGetMailReward();

			if (_rewardList.Count > 0)
			{
				LobbyModal.Instance.RewardItemsDialog.Show(_rewardList);
			}
		}

		void OnSocketDeleteMail(int ret)
		{
			// Delete results that arrive while the panel is hidden are ignored, and only a result
			// of 1 closes the panel.
			if (!m_Canvas.enabled)
				return;

			if (ret == 1)
			{
				Hide();
			}
		}

		protected override void OnEnable()
		{
			base.OnEnable();

			m_TitleHeaderText.text = Localization.Get("介面文字/標題");
			m_SenderHeaderText.text = Localization.Get("介面文字/寄件者");
			m_ContentHeaderText.text = Localization.Get("介面文字/內文");
			m_CloseButtonText.text = Localization.Get("介面文字/關閉");
		}

		public override void Show(params object[] args)
		{
			m_Canvas.enabled = true;
			m_CanvasGroup.blocksRaycasts = true;
			m_CanvasGroup.alpha = 1;

            // With no argument the previous mail is reused. If there is no previous mail either,
            // an error is only logged and the old contents stay on screen.
            if(args.Length == 0 && mMailData == null){
                DebugHelper.LogError("空的MailData");
            }else{
                SetMailData(args.Length > 0 ? args[0] as MailData : mMailData);
            }

			ClientData.Instance.Socket_GetMailReward += OnGetMailReward;

			GlobalBack.AddListener(OnCloseClick);
		}

		public override void Hide()
		{
			m_Canvas.enabled = false;
			m_CanvasGroup.blocksRaycasts = false;
			m_CanvasGroup.alpha = 0;

			ClientData.Instance.Socket_GetMailReward -= OnGetMailReward;

			GlobalBack.RemoveListener(OnCloseClick);

			OnHide.Invoke();
		}

		void SetMailData(MailData mailData)
		{
			mMailData = mailData;
			m_SenderText.text = mailData.Sender;
			m_ContentText.text = mailData.Content;
			m_TitleText.text = mailData.Subject;

			if (mMailData.HasReawrd)
			{
				m_ActionButtonText.text = Localization.Get("介面文字/領取");
				m_AutoDeleteTipText.text = Localization.Get("介面文字/領信提示");
				m_AutoDeleteTipText.enabled = true;
			}
			else
			{
				m_ActionButtonText.text = Localization.Get("介面文字/刪除信件");
				m_AutoDeleteTipText.enabled = false;
			}

			// Assumes Rewards.Count does not exceed m_RewardCells.Length. For example, 5 cells and
			// 2 rewards fill cells 0 and 1 and hide cells 2 to 4.
			for (int i = 0; i < mMailData.Rewards.Count; i++)
			{
				m_RewardCells[i].gameObject.SetActive(true);
				m_RewardCells[i].SetReward(mMailData.Rewards[i]);
			}

			for (int i = mMailData.Rewards.Count; i < m_RewardCells.Length; i++)
			{
				m_RewardCells[i].gameObject.SetActive(false);
			}
		}
	}
}
