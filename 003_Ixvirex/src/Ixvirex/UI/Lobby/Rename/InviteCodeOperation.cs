/*
 * Handles the invite-code page inside the naming panel. Init wires the input and buttons, and Show
 * and Hide switch the page and the global back listener. Typed input is normalised into
 * InviteCode, and confirming or AutoVerify sends an input_invite_code request whose reply is
 * handled by the owner. Back only raises OnHideCallback. Call Init before use and Destroy to
 * unwire.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

using Localization = Ixvirex.Localization;
using Tools = Ixvirex.Tools;


namespace Ixvirex.UI.Lobby.Rename
{
	/// <summary>
	///   處理受邀碼的功能
	/// </summary>
	[Serializable]
	internal class InviteCodeOperation
	{
		public string			InviteCode { get; private set; }			// 當前邀請碼
		[SerializeField]
		private InputField		m_Input;
		[SerializeField]
		private Button			m_ConfirmButton;
		[SerializeField]
		private Button			m_BackButton;

		[SerializeField]
		private Text			m_Title;
		[SerializeField]
		private Text			m_ConfirmButtonTitle;

		public Action			OnHideCallback;

		private bool			mIsVisible;					// 輸入框是否顯示中


		// ---


		public void Init()
		{
			m_Input.onValueChange.AddListener(OnInputFieldChange);
			m_ConfirmButton.onClick.AddListener(OnComfirm);
			m_BackButton.onClick.AddListener(OnBack);

			ClearInviteCode();
		}

		public void Destroy()
		{
			GlobalBack.RemoveListener(OnBack);

			m_Input.onValueChange.RemoveListener(OnInputFieldChange);
			m_ConfirmButton.onClick.RemoveListener(OnComfirm);
			m_BackButton.onClick.RemoveListener(OnBack);
		}

		public void Show()
		{
			// The back listener is registered only while the page is visible, and Hide and Destroy
			// remove it.
			GlobalBack.AddListener(OnBack);

			mIsVisible			= true;
			m_BackButton.gameObject.SetActive(true);
			m_Title.text		= Localization.Get("介面文字/輸入邀請碼");
			m_ConfirmButtonTitle.text	= Localization.Get("介面文字/確認");
			// Shows the last entered code again, and confirm is enabled only when that code is
			// non-empty.
			m_Input.text		= InviteCode;
			m_ConfirmButton.interactable	= !string.IsNullOrEmpty(InviteCode);
		}

		/// <summary>
		///   關閉畫面
		/// </summary>
		public void Hide()
		{
			GlobalBack.RemoveListener(OnBack);

			mIsVisible = false;
			m_BackButton.gameObject.SetActive(false);
		}

		/// <summary>
		///   自動開打驗證（透過送邀請碼給後端檢查）
		/// </summary>
		/// <param name="_inviteCode">略過 UI 自動檢查邀請碼是否正確</param>
		public void AutoVerify(string _inviteCode)
		{
			// Reuses the input handler to normalise the code. That handler ignores input while the
			// page is hidden, so Show must be called first or InviteCode stays unchanged.
			OnInputFieldChange(_inviteCode);
			if (!string.IsNullOrEmpty(InviteCode))
			{
				SendInviteCode(true);
			}
		}

		public void UnlockAll()
		{
			m_ConfirmButton.interactable		= true;
			m_Input.interactable				= true;
		}

		public void ClearInviteCode()
		{
			InviteCode		= string.Empty;
			m_Input.text	= InviteCode;
		}


		// --- 私有函式 ---


		private void SendInviteCode(bool _isAutoVerify = false)
		{
			string json = string.Format("input_invite_code {{\"invite_code\":\"{0}\"}}", InviteCode);

			// Auto verification sends silently in the background. A manual confirm shows the
			// processing message and restores the buttons through OnCancelReconnect.
			if (_isAutoVerify)
			{
				SocketRequestFactory.Create(SocketReqMode.Background, json).Send();
			}
			else
			{
				SocketRequestFactory.
					Create(SocketReqMode.Default, json).
					SetContent(Localization.Get("系統訊息/處理中")).
					SetCallBack(OnCancelReconnect).
					Send();
			}
		}

		private void CheckButtonStatus(bool _isLock)
		{
			if (_isLock)
			{
				LockConfirmButton();
			}
			else
			{
				UnlockAll();
			}
		}

		private void LockConfirmButton()
		{
			m_ConfirmButton.interactable = false;
		}


		// --- 事件處理：UI


		private void OnCancelReconnect()
		{
			// Confirm becomes usable again only when a code is present.
			CheckButtonStatus(string.IsNullOrEmpty(InviteCode));
		}

		private void OnInputFieldChange(string _value)
		{
			// Changes made while hidden, such as ClearInviteCode writing the field, are ignored
			// here.
			if (!mIsVisible)
			{
				return;
			}

			// The value passes through UserNameFormat and is written back, so the field and
			// InviteCode always hold the formatted text.
			string t0	= Tools._String.UserNameFormat(_value);
			m_Input.text = t0;
			InviteCode	= t0;
			CheckButtonStatus(string.IsNullOrEmpty(t0));
		}


		private void OnComfirm()
		{
			if (!mIsVisible)
			{
				return;
			}

			SendInviteCode();
		}

		private void OnBack()
		{
			if (null != OnHideCallback)
			{
				OnHideCallback();
			}
		}
	}
}
