/*
 * Runs the naming page. The player types a name or draws one from a server-supplied list. The
 * first confirm after Show switches to a double-check view, and the second confirm sends a rename
 * request. When the cached list runs out, OnRandomName locks the buttons and requests random_name,
 * and the owner passes the reply back through LoadRandomNameList. Cancel in the double-check view
 * calls Show, which returns to the input view. The invite-code button only raises
 * OnChangeInviteCodePageCallback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using Localization = Ixvirex.Localization;
using Tools = Ixvirex.Tools;


namespace Ixvirex.UI.Lobby.Rename
{
	/// <summary>
	///   連線命名取名功能
	/// </summary>
	[Serializable]
	internal class NamedOperation
	{
		[SerializeField]
		private InputField			m_Input;
		[SerializeField]
		private Text				m_InviteCode;
		[SerializeField]
		private Text				m_DoubleCheck;
		[SerializeField]
		private Button				m_RandomButton;
		[SerializeField]
		private Button				m_ConfirmButton;
		[SerializeField]
		private Button				m_CancelButton;
		[SerializeField]
		private Button				m_InviteCodeButton;

		[SerializeField]
		private Text				m_Title;
		[SerializeField]
		private Text				m_PlaceHolder;
		[SerializeField]
		private Text				m_ConfirmButtonTitle;
		[SerializeField]
		private Text				m_CancelButtonTitle;
		[SerializeField]
		private Text				m_InviteCodeButtonTitle;

		public Action				OnChangeInviteCodePageCallback;

		// ---

		private bool				mIsVisible;					// 輸入框是否顯示中
		private int					mCurrentIndex;				// 預產生名字的目前 Index
		private List<string>		mCachedList = new List<string>();		// 快取名字列表
		private string				mInputtedName = string.Empty;			// 玩家輸入的名稱
		/// <summary>
		/// Counts confirms since the last Show. A value of 1 opens the double check and 2 sends the
		/// rename.
		/// </summary>
		private int					mCheckCount;				// 計數是否有取名到 2 次

		bool						mInviteCodeActivated;


		// ---


		public void Init()
		{
			m_Input.onValueChange.AddListener(OnInputFieldChange);
			m_RandomButton.onClick.AddListener(OnRandomName);
			m_ConfirmButton.onClick.AddListener(OnConfirm);
			m_CancelButton.onClick.AddListener(OnCancel);
			m_InviteCodeButton.onClick.AddListener(OnChangeInviteCodePage);
		}

		public void Destroy()
		{
			GlobalBack.RemoveListener(OnCancel);

			m_Input.onValueChange.RemoveListener(OnInputFieldChange);
			m_RandomButton.onClick.RemoveListener(OnRandomName);
			m_ConfirmButton.onClick.RemoveListener(OnConfirm);
			m_CancelButton.onClick.RemoveListener(OnCancel);
			m_InviteCodeButton.onClick.RemoveListener(OnChangeInviteCodePage);
		}


		/// <summary>
		///   開啟面板
		/// </summary>
		public void Show(bool _isInviteCodeActivated)
		{
			// Back is listened to only in the double-check view. OnDoubleCheck adds the listener
			// and returning through Show removes it.
			GlobalBack.RemoveListener(OnCancel);

			mInviteCodeActivated	= _isInviteCodeActivated;

			mIsVisible				= true;
			m_Input.gameObject.SetActive(true);
			m_PlaceHolder.gameObject.SetActive(true);
			m_RandomButton.gameObject.SetActive(true);
			// The invite-code button is hidden when ReviewFlag is set or a code is already
			// activated.
			m_InviteCodeButton.gameObject.SetActive(!ClientData.ReviewFlag && !_isInviteCodeActivated);
			m_InviteCode.gameObject.SetActive(true);
			m_DoubleCheck.gameObject.SetActive(false);
			m_CancelButton.gameObject.SetActive(false);
			m_Title.text				= Localization.Get("介面文字/命名標題");
			m_PlaceHolder.text			= Localization.Get("介面文字/命名字元提示");
			m_ConfirmButtonTitle.text	= Localization.Get("介面文字/下一步");
			m_CancelButtonTitle.text	= Localization.Get("介面文字/上一步");
			m_InviteCodeButtonTitle.text = Localization.Get("介面文字/輸入邀請碼");
			// Restores the last chosen name and locks confirm when that name is empty.
			m_Input.text				= mInputtedName;
			CheckButtonStatus(string.IsNullOrEmpty(mInputtedName));

			// Resetting the count means the next confirm shows the double check again.
			mCheckCount = 0;
		}

		/// <summary>
		///   關閉畫面
		/// </summary>
		public void Hide()
		{
			mIsVisible = false;
			m_Input.gameObject.SetActive(true);
			m_PlaceHolder.gameObject.SetActive(false);
			m_InviteCodeButton.gameObject.SetActive(false);
			m_RandomButton.gameObject.SetActive(false);
			m_InviteCode.gameObject.SetActive(false);
			m_DoubleCheck.gameObject.SetActive(false);
			m_CancelButton.gameObject.SetActive(false);
			m_Input.text				= string.Empty;
		}

		public void UnlockAll()
		{
			m_ConfirmButton.interactable		= true;
			m_RandomButton.interactable			= true;
			m_Input.interactable				= true;
		}

		public void ShowInviteCode(string _inviteCode)
		{
			// The code is shown with its label only when it is non-empty and the activation flag
			// from the last Show is set. Otherwise the label is cleared.
			m_InviteCode.text			= string.IsNullOrEmpty(_inviteCode) || !mInviteCodeActivated ? string.Empty :
												string.Format("{0} {1}", Localization.Get("設定選單/7"), _inviteCode);
		}


		private void CheckButtonStatus(bool _isLock)
		{
			if (_isLock)
			{
				// With an empty name, random stays usable so a name can still be drawn, but
				// confirm is locked.
				m_RandomButton.interactable			= true;
				LockConfirmButton();
			}
			else
			{
				UnlockAll();
			}
		}


		// --- 事件處理：UI ---


		private void OnInputFieldChange(string _value)
		{
			if (!mIsVisible)
			{
				return;
			}

			string t0	= Tools._String.UserNameFormat(_value);
			mInputtedName = t0;
			m_Input.text = t0;
			CheckButtonStatus(string.IsNullOrEmpty(t0));
		}

		public void LoadRandomNameList(List<string> _list)
		{
			mCachedList			= _list;
			mCurrentIndex		= 0;
			// Draws the first name of the new list right away.
			OnRandomName();
		}

		public void OnRandomName()
		{
			int count = mCachedList.Count;
			// A new list is requested when the list is empty or used up. For example, with 5 names
			// the index is 5 after five draws, and 6 > 5 triggers the request.
			if (0 == count || (mCurrentIndex + 1) > count)
			{
				LockAll();
				SocketRequestFactory.
					Create(SocketReqMode.Default, "random_name").
					SetContent(Localization.Get("系統訊息/處理中")).
					SetCallBack(OnCancelReconnect).
					Send();
			}
			else
			{
				mInputtedName	= mCachedList[mCurrentIndex];
				mCurrentIndex++;
				// While hidden, the name is only stored, and Show puts it in the field later.
				if (mIsVisible)
				{
					m_Input.text	= mInputtedName;
				}
			}
		}

		private void OnDoubleCheck()
		{
			GlobalBack.AddListener(OnCancel);

			m_Title.text				= Localization.Get("介面文字/命名標題2");
			m_ConfirmButtonTitle.text	= Localization.Get("介面文字/確認");
			m_DoubleCheck.gameObject.SetActive(true);
			// The double check shows the text currently in the field, which is what the second
			// confirm sends.
			m_DoubleCheck.text			= m_Input.text;
			m_Input.gameObject.SetActive(false);
			m_RandomButton.gameObject.SetActive(false);
			m_InviteCodeButton.gameObject.SetActive(false);
			m_CancelButton.gameObject.SetActive(true);
		}

		private void LockAll()
		{
			m_ConfirmButton.interactable		= false;
			m_RandomButton.interactable			= false;
		}

		private void LockConfirmButton()
		{
			m_ConfirmButton.interactable		= false;
		}


		private void OnConfirm()
		{
			if (!mIsVisible)
			{
				return;
			}

			// The first confirm after Show gives a count of 1 and opens the double check. The
			// second gives 2 and sends the rename.
			mCheckCount++;
			if (mCheckCount >= 2)
			{
				// 取名確認過後直接發給後端
				LockAll();

				// The name inserted is the field text, which OnInputFieldChange has already
				// formatted.
				var json = string.Format("rename {{\"name\":\"{0}\"}}",
					m_Input.text);
				SocketRequestFactory.
					Create(SocketReqMode.Default, json).
					SetContent(Localization.Get("系統訊息/處理中")).
					SetCallBack(OnCancelReconnect).
					Send();	
			}
			else
			{
				// 轉頁確認一次
				OnDoubleCheck();
			}
		}

		private void OnCancelReconnect()
		{
			// Restores the buttons after a cancelled request, with confirm locked only when no
			// name is held.
			CheckButtonStatus(string.IsNullOrEmpty(mInputtedName));
		}

		private void OnCancel()
		{
			// Show returns to the input view, resets the confirm count and removes the back
			// listener.
			Show(mInviteCodeActivated);
		}

		private void OnChangeInviteCodePage()
		{
			if (null != OnChangeInviteCodePageCallback)
			{
				OnChangeInviteCodePageCallback();
			}
		}

	}
}
