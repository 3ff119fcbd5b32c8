/*
 * Takes a friend ID and accepts it only when it is exactly ten characters long; it then calls
 * FriendUtility.AddFriendByUID and closes, while any other length shows an error dialog and leaves
 * the panel open.
 */
namespace Ixvirex.UI.Lobby.Community.Friends
{
	/// <summary>
	/// 新增好友者面板
	/// </summary>
	public class CommunityFriendAddPanel : FullScreenDialog
	{
		[UnityEngine.SerializeField] private UnityEngine.UI.Text m_TitleText;
		[UnityEngine.SerializeField] private UnityEngine.UI.Text m_PlaceholderText;
		[UnityEngine.SerializeField] private UnityEngine.UI.InputField m_InputField;

		private bool mInit = false;

		private void Init()
		{
			// The labels are localized only on the first Show; the input is cleared on every Show.
			if (mInit) { return; }

			m_TitleText.text = Localization.Get("介面文字/新增同盟");
			m_PlaceholderText.text = Localization.Get("介面文字/新增同盟提示", "輸入好友ID (10位數字)");

			mInit = true;
		}

		public override void Show(params object[] args)
		{
			try
			{
				Init();
				m_InputField.text = string.Empty;
				base.Show(args);
			}
			catch (System.Exception e)
			{
				DebugHelper.LogException(e);
			}
		}

		protected override void ConfirmButton_OnClick()
		{
			string uid = m_InputField.text;
			const int UID_LENGTH = 10;

			// Only the length is checked, so "12345" is rejected but any ten characters pass,
			// digits or not.
			if (uid.Length != UID_LENGTH)
			{
				LobbyModal.Instance.SystemMessageDialog.Show(
					Localization.Get("錯誤代碼/標題/C0003"),
					Localization.Get("介面文字/輸入錯誤"));
			}
			else
			{
				FriendUtility.AddFriendByUID(uid);
				Hide();
			}
		}
	}
}
