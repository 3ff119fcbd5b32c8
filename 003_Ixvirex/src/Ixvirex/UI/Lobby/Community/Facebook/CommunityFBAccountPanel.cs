/*
 * Shows a full-screen dialog whose message text comes from the first Show argument, and logs any
 * exception instead of rethrowing it.
 */
using UnityEngine.UI;

namespace Ixvirex.UI.Lobby.Community.Facebook
{
	/// <summary>無法發送邀請面板</summary>
	public class CommunityFBAccountPanel : FullScreenDialog
	{
		[UnityEngine.SerializeField] private Text m_MessageText;

		public override void Show(params object[] args)
		{
			try
			{
				if (args.Length > 0)
				{
					// A first argument that is not a string sets the text to null.
					m_MessageText.text = args[0] as string;
				}

				base.Show(args);
			}
			catch (System.Exception e)
			{
				DebugHelper.LogException(e);
			}
		}
	}
}
