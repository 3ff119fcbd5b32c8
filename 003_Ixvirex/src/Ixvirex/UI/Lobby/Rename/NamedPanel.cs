/*
 * Hosts the naming and invite-code pages and switches between them, and reacts to socket replies
 * and URI messages. Init opens the naming page, requests the first random name and, if the URI
 * carries an invite-code action, opens the invite page and auto-verifies the code. An accepted
 * code marks invites as activated, stores the rewards and returns to naming. A successful rename
 * closes the panel directly or after a reward dialog. Close raises OnCompletedCallback and
 * deactivates the object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Localization = Ixvirex.Localization;


namespace Ixvirex.UI.Lobby.Rename
{
	/// <summary>
	///   連線命名、與驗證邀請碼的動畫面板
	/// </summary>
	public class NamedPanel : MonoBehaviour
	{
		public const string		PREFAB_NAME = "Prefabs/NamedPanel";

		public Action			OnCompletedCallback;

		[SerializeField]
		private NamedOperation	m_NamedHandler;
		[SerializeField]
		private InviteCodeOperation	m_InviteCodeHandler;

		private LoadingModal	mLoading;								// 用來查邀請碼的 Loading 轉圈


		bool					mInLobby;								// 是否開啟時是在大廳中，應用在引響稍後領取獎勵的 UI
		bool					mInviteCodeActivated;					// 是否已輸入過受邀碼

		private List<IRewardItem>	mCachedRewards = new List<IRewardItem>();		// 輸入邀請碼獎勵的暫存區


		// ---


		private void Awake()
		{
			mLoading		= FindObjectOfType<LoadingModal>();

			ClientData.Instance.Socket_RandomName		+= Event_RandomName;
			ClientData.Instance.Socket_Named			+= Event_Named;
			ClientData.Instance.Socket_InputInviteCode	+= Event_InputInviteCode;
			Undead.Event_OnReceiveURIMessage			+= Event_OnReceiveURIMessage;

			m_NamedHandler.OnChangeInviteCodePageCallback	= OnInviteCodePage;
			m_NamedHandler.Init();

			m_InviteCodeHandler.OnHideCallback				= OnNamedPage;
			m_InviteCodeHandler.Init();
		}

		private void OnDestroy()
		{
			// 解除註冊
			ClientData.Instance.Socket_RandomName		-= Event_RandomName;
			ClientData.Instance.Socket_Named			-= Event_Named;
			ClientData.Instance.Socket_InputInviteCode	-= Event_InputInviteCode;
			Undead.Event_OnReceiveURIMessage			-= Event_OnReceiveURIMessage;

			m_NamedHandler.Destroy();
			m_InviteCodeHandler.Destroy();
		}


		/// <summary>
		///   開啟取名畫面
		/// </summary>
		/// <param name="_inLobby">在大廳中開啟的標記</param>
		public void Init(bool _inLobby)
		{
			mInLobby		= _inLobby;

			OnNamedPage();
			// With an empty cache this sends a random_name request, and the reply arrives in
			// Event_RandomName.
			m_NamedHandler.OnRandomName();

			// 檢查有沒有設置受邀碼
			CheckInviteCode();
		}


		/// <summary>
		///   關閉畫面
		/// </summary>
		private void Close()
		{
			if (null != OnCompletedCallback)
			{
				OnCompletedCallback();
			}
			gameObject.SetActive(false);
		}


		// --- 私有函式 ---


		/// <summary>
		///   若 URI 有提到邀請碼推薦者則開始驗證
		/// </summary>
		private void CheckInviteCode()
		{
			// Skips auto verification once a code is activated or while ReviewFlag is set.
			if (mInviteCodeActivated || ClientData.ReviewFlag)
			{
				return;
			}

			string uri		= Undead.Instance.URI;
			if (string.IsNullOrEmpty(uri))
			{
				return;
			}

			// 先打開進入受邀碼的頁面
			var uriData		= URIHelper.GetDecodedURIData(uri);
			switch(uriData.ActionType)
			{
			case URIActionType.InputActivationCode:
				// The invite page is shown before AutoVerify because the handler ignores input
				// while hidden.
				OnInviteCodePage();
				m_InviteCodeHandler.AutoVerify(uriData.Value);
				break;
			default:
				break;
			}
		}

		private void OnNamedPage()
		{
			m_InviteCodeHandler.Hide();
			m_NamedHandler.Show(mInviteCodeActivated);
			m_NamedHandler.ShowInviteCode(m_InviteCodeHandler.InviteCode);
		}

		private void OnInviteCodePage()
		{
			m_NamedHandler.Hide();
			m_InviteCodeHandler.Show();
		}

		
		// 顯示受邀碼獎勵
		private void ShowReward()
		{
			// The panel hides first. Both the confirm and cancel buttons of the reward dialog run
			// Close.
			gameObject.SetActive(false);

			// The reward dialog comes from the lobby or from UIManager, depending on where the
			// panel was opened.
			RewardItemsModal rewardDialog	= mInLobby ? LobbyModal.Instance.RewardItemsDialog :
				MonoSingletonBase<UIManager>.Instance.RewardItemsUI;

			rewardDialog.Event_Confirm	= Close;
			rewardDialog.Event_Cancel	= Close;
			rewardDialog.Show(mCachedRewards);
		}


		// --- 事件處理 ---


		private void Event_RandomName(List<string> _list)
		{
			RequestBase.HideUI();
			m_NamedHandler.LoadRandomNameList(_list);
		}

		private void Event_Named(bool _result)
		{
			RequestBase.HideUI();

			if (_result)
			{
				AppsFlyerHelper.LogEvent("name", null);

				// 當有拿到獎勵才顯示，否則直接關閉
				if (mCachedRewards.Count > 0)
				{
					ShowReward();
				}
				else
				{
					Close();
				}
			}
			else
			{
				// A failed rename goes back to the input view with all controls unlocked.
				m_NamedHandler.Show(mInviteCodeActivated);
				m_NamedHandler.UnlockAll();
			}
		}


		private void Event_InputInviteCode(SInputInviteCode _data)
		{
			if (null != mLoading)
			{
				mLoading.Hide();
			}

			if (_data.IsSucceed)
			{
				// 成功則打開名稱頁面
				mInviteCodeActivated = true;
				OnNamedPage();

				// 處理獎勵
				if (_data.HasCurrency || _data.HasItem)
				{
					// The reply's reward list replaces the cache. Without rewards the cache is
					// cleared, so a later rename closes directly.
					mCachedRewards = _data.Rewards;
				}
				else
				{
					mCachedRewards.Clear();
				}
			}
			else
			{
				// Other error codes change nothing on the page.
				if ("E0254" == _data.err)
				{
					mInviteCodeActivated = true;

					// 邀請碼已輸入過（所以同樣打開名稱頁面）
					m_InviteCodeHandler.ClearInviteCode();
					OnNamedPage();
				}
			}
		}

		// 命名面板一旦開啟，換成 URI 驗證時轉跳到此
		private void Event_OnReceiveURIMessage(string _data)
		{
			CheckInviteCode();
		}
	}
}
