/*
 * Turns chosen tutorial steps into numeric checkpoints and saves them, over the socket when
 * connected or in PlayerPrefs plus local user data otherwise, and picks the lobby step to resume
 * from.
 */
namespace Ixvirex.Tutorials
{
	public class CheckpointModel
	{
		public static void Record(TutorialStep _step)
		{
			int checkpoint = 0;
			// Any step not listed returns without saving; Game_Dialogue_3 yields 2 and the four
			// end steps yield 4.
			switch(_step)
			{
				// 遊戲內教學
				case TutorialStep.Game_Dialogue_3:
					checkpoint = 2;
					break;
				// 大廳劇情教學
				case TutorialStep.Lobby_Dialogue_1:
					checkpoint = 2;
					break;
				// 審核、未連線、大廳、多人教學結束
				case TutorialStep.Review_Final_Step:
				case TutorialStep.Aborted_From_Server_Final_Step:
				case TutorialStep.Lobby_Final_Step:
				case TutorialStep.Lobby_MultiPlay_Members:
					checkpoint = 4;
					break;
				default:
					return;
			}

			if (ClientData.Instance.UserData.tutorial == checkpoint)
				return;
			
			if (Ixvirex.Networking.NetworkManager.Instance.ConnectionStatus != Ixvirex.Networking.ConnectionState.Connected)
			{
				CachedForServer(checkpoint);
				ClientData.Instance.UserData.tutorial = checkpoint;
			}
			else
			{
				// When connected only the command is sent, e.g. set_tutorial {"step":"4"}; the
				// doubled braces in the format string produce literal braces.
				Ixvirex.Networking.NetworkManager.Instance.WriteSocket(
					string.Format("set_tutorial {{\"step\":\"{0}\"}}", checkpoint));
			}
		}
		public static void CachedForServer(int _data)
		{
			string tutStep = PrefsKey.GetKeyWithAccount("playerpref_temp_step_for_server");
			UnityEngine.PlayerPrefs.SetInt(tutStep, _data);
		}

		public static TutorialStep GetRestoredStep(TutorialStep _lastStep)
		{
			TutorialStep checkpoint = _lastStep;
			// Checks run in order: no user name, then review flag, then check-in availability, so
			// an unnamed player always restarts at name registration.
			if (string.IsNullOrEmpty(ClientData.Instance.UserName))
				return TutorialStep.Lobby_Register_Name;

			if (ClientData.ReviewFlag)
				return TutorialStep.Review_Final_Step;
			
			if (ClientData.Instance.ChekInAvailable)
				return TutorialStep.Lobby_DailyLogin;
			else
				return TutorialStep.Lobby_Dialogue_1;
		}
	}
}
