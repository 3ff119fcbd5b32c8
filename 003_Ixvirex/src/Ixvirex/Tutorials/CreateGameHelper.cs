/*
 * Builds and sends the socket commands that run the tutorial match: creating a team with the fixed
 * role "ace", changing role, readying up and leaving. Battle takes the team_create path when the
 * connection status is not Connected and the ready_start path otherwise, where it uses the last
 * used role and falls back to "ace". Both request builders attach the same two backpack items.
 */
namespace Ixvirex.Tutorials
{
	public class CreateGameHelper
	{
		public static void TeamCreate()
		{
			string role = "ace";
			if (!ClientData.Instance.Roles.ContainsKey(role))
			{
				DebugHelper.LogWarningFormat("找不到角色資料 {0} 無法開戰", role);
				return;
			}

			var data = ClientData.Instance.Roles[role];
			ClientData.Instance.battleRole = data;

			CTeamCreate request = new CTeamCreate();
			request.mode = 1;
			request.weapon = data.Gun;
			request.role = data.Name;
			request.skin = data.Skin;
			request.friend = string.Empty;
			request.nteam = 2;
			request.team_size = 4;
			request.region = 1;
			request.map = "mp_1002";

			// 道具
			JfxItem[] items = new JfxItem[2]; 
			int heal = ClientData.Instance.GetItemCountInBackpack("80025", null);
			int bullet = ClientData.Instance.GetItemCountInBackpack("80027", null);
			items[0] = new JfxItem { item_id = "80025", item_num = heal };
			if (bullet > 0)
				items[1] = new JfxItem { item_id = "80027", item_num = bullet };
			request.item = items;

			CheckReconnectRequest("team_create " + JsonTools.ToJson(request));
		}

		public static void ChangeRole(string _role)
		{
			// The role is remembered even when no team exists yet, so Battle later picks it up
			// through LatestUsedRole.
			PlayerPrefsManager.LatestUsedRole = _role;

			if (!SingletonBase<TeamInfo>.Instance.IsTeamCreated)
				return;

			string cmd = string.Format("player_set {{\"role\":\"{0}\",\"skin\":\"001\"}}",
				_role);
			SocketRequestFactory.Create(SocketReqMode.Background, cmd).SetContent(string.Empty).Send();
		}

		public static void Battle()
		{
			if (Ixvirex.Networking.NetworkManager.Instance.ConnectionStatus != Ixvirex.Networking.ConnectionState.Connected)
			{
				// 照理講如果此時連線中斷，會跳轉為沒有連線的狀態才對
				TeamCreate();
			}
			else
			{
				RoleData role = null;
				ClientData.Instance.Roles.TryGetValue(PlayerPrefsManager.LatestUsedRole, out role);
				if (role == null)
				{
					DebugHelper.LogErrorFormat("教學模式沒有角色資料,預設用{0}", "ace");
					ClientData.Instance.Roles.TryGetValue("ace", out role);
					PlayerPrefsManager.LatestUsedRole = "ace";
				}

				// Reached only when neither the remembered role nor "ace" has role data.
				if (role == null)
				{
					DebugHelper.LogErrorFormat("沒有預設角色{0}資料, 無法開戰", "ace");
					return;
				}

				CReadyStart request = new CReadyStart();
				request.weapon = role.Gun;
				request.role = role.Name;
				request.skin = role.Skin;

				// 道具
				JfxItem[] items = new JfxItem[2]; 
				int heal = ClientData.Instance.GetItemCountInBackpack("80025", null);
				int bullet = ClientData.Instance.GetItemCountInBackpack("80027", null);
				items[0] = new JfxItem { item_id = "80025", item_num = heal };
				if (bullet > 0)
					items[1] = new JfxItem { item_id = "80027", item_num = bullet };
				request.item = items;

				Ixvirex.Networking.NetworkManager.Instance.WriteSocket(
					string.Format("ready_start {0}", JsonTools.ToJson(request)));
			}
		}

		public static void LeaveBattle()
		{
			// 確保自己在team裡才送,
			if (SingletonBase<TeamInfo>.Instance.IsTeamCreated)
				CheckReconnectRequest("team_leave");
		}

		static void CheckReconnectRequest(string _cmd)
		{
			// Default mode with a processing message, unlike ChangeRole's Background request with
			// empty content.
			SocketRequestFactory.Create(SocketReqMode.Default, _cmd)
				.SetContent(Localization.Get("系統訊息/處理中"))
				.Send();
		}
	}
}
