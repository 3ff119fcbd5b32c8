/*
 * Confirms removing a friend. Show takes the FriendData and fills the title, name, level and best
 * role, and Confirm calls FriendUtility.DeleteFriend with its UId and then hides the panel.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.UI.Lobby.Community.Friends
{
	/// <summary>
	/// 刪除好友者面板
	/// </summary>
	public class CommunityFriendDeletePanel : FullScreenDialog
	{
		[UnityEngine.SerializeField] private Text m_TitleText;
		[UnityEngine.SerializeField] private Text m_FriendNameText;
		[UnityEngine.SerializeField] private Text m_FriendLevelText;
		[UnityEngine.SerializeField] private Text m_FriendBestRoleText;

		private FriendData mData;

		public override void Show(params object[] args)
		{
			try
			{
				if (args.Length > 0)
				{
					mData = args[0] as FriendData;
					// A first argument that is not FriendData returns without showing. With no
					// arguments, the previous mData is reused.
					if (mData == null) { return; }
				}

				m_TitleText.text = Localization.Get("系統訊息/解除同盟");
				m_FriendNameText.text = mData.Name;
				m_FriendLevelText.text = string.Format("LV {0}", mData.Level);
				m_FriendBestRoleText.text = string.Format("{0}: {1}", Localization.Get("介面文字/最強角色"), Localization.Get(string.Format("角色名稱/{0}", mData.Role)));

				base.Show(args);
			}
			catch (System.Exception e)
			{
				DebugHelper.LogException(e);
			}
		}

		protected override void ConfirmButton_OnClick()
		{
			FriendUtility.DeleteFriend(mData.UId);
			Hide();
		}
	}
}
