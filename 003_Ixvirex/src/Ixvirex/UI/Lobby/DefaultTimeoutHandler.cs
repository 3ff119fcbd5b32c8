/*
 * Retries a socket command. On timeout it swaps the loading modal for the connection-retry dialog,
 * and on confirm it shows loading again with a new 15-second timeout and resends the stored
 * command.
 */
using Ixvirex.UI.Lobby;
using UnityEngine.Events;

namespace Ixvirex.UI.Lobby
{
	public class DefaultTimeoutHandler : ConnectionRetry.EventHandler
	{
		private string mCmd;

		public string LoadingTitle = string.Empty;

		public DefaultTimeoutHandler(string cmd)
		{
			mCmd = cmd;
		}

		public void TimeoutHandler()
		{
			LobbyModal.Instance.LoadingModal.Hide();
			LobbyModal.Instance.ConnectionRetry.Show(this);
		}

		public void ConfirmHandler()
		{
			LobbyModal.Instance.LoadingModal.Show(LoadingTitle, 15f, new UnityAction(TimeoutHandler));
			ClientData.Instance.WriteSocket(mCmd);
		}
	}
}
