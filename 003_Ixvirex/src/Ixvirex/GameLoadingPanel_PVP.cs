/*
 * Fills the PVP loading screen from the room's loading-role table and then tracks each player's
 * progress. LoadData puts each player into a free slot of their team and stores the slot number in
 * PanelIndx, hides the unused slots, and starts two coroutines: one downloads player photos, the
 * other watches the bundle list. Initial must run first and does nothing unless the local player's
 * Rid is in the table. UpdateLoadProgress then uses PanelIndx to find each player's panel again.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Ixvirex.UI;
using DG.Tweening;

namespace Ixvirex
{
	public class GameLoadingPanel_PVP : MonoBehaviour, IGameLoadingPanel
	{
		[SerializeField] CanvasGroup m_CanvasGroup = null;
		[SerializeField] Text m_GameModeText = null;
		[SerializeField] RawImage m_Team1Title = null;
		[SerializeField] RawImage m_Team2Title = null;
		[SerializeField] PlayerDataPanel[] m_Team1List = null;
		[SerializeField] PlayerDataPanel[] m_Team2List = null;
		[SerializeField] Texture2D m_MyTeamTexture = null;
		[SerializeField] Texture2D m_EnemyTeamTexture = null;
		Texture2D mDefaultIcon = null;
		Coroutine mHeadIconDownloader = null;
		Coroutine mBundleDownloader = null;
		AssetMan.csBundleList mBundle = null;
		/// <summary>
		/// Holds bundle paths in the order they were added, so a count of completed bundles maps
		/// back to a path; index 0 is always the default head icon.
		/// </summary>
		List<string> mBundleSortList = new List<string>();
		
		public void Initial()
		{
			var lobbyMgr = ClientData.Instance;
			if(!lobbyMgr.GameRoom.LoadingRoleTable.ContainsKey(lobbyMgr.GameRoom.Rid))
			{
				// This room is not acceptable for LoadingPanel
				return;
			}
			
			LoadData();
		}
		
		private void LoadData()
		{
			mBundleSortList.Clear();
			
			mBundle = new AssetMan.csBundleList("role background");
			
			// 下載預設 icon
			AddQueue(AssetManUtility.GetRoleHeadIconSmallPath("role", "loading"));
			
			// 遊戲資訊
			int region = ClientData.Instance.GameRoom.Region;
			int gamemode = (int)ClientData.Instance.GameRoom.GameMode;
			int mainRid = ClientData.Instance.GameRoom.Rid;
			
			// Region 0 picks the practice label and any other value picks the battle label; the
			// game mode number fills the format slot.
			m_GameModeText.text = Localization.GetFormat(region == 0 ?"練習模式/{0}" : "戰鬥模式/{0}", gamemode);
			
			int team1_indx = 0;
			int team2_indx = 0;
			Dictionary<LoadingRoleData, PlayerDataPanel> headIconQueue = new Dictionary<LoadingRoleData, PlayerDataPanel>();
			Dictionary<LoadingRoleData, PlayerDataPanel> bundleQueue = new Dictionary<LoadingRoleData, PlayerDataPanel>();
			
			// 玩家資訊
			foreach(var info in ClientData.Instance.GameRoom.LoadingRoleTable.Values)
			{
				PlayerDataPanel panel = null;
				// Slots fill in table order. A player whose team already has every slot taken, or
				// whose team is neither 1 nor 2, gets no panel; for example, the third team-1
				// player with two slots is skipped.
				if (info.Team == 1 && team1_indx < m_Team1List.Length)
				{
					info.PanelIndx = team1_indx;
					panel = m_Team1List[team1_indx];
					panel.Show();
					team1_indx++;
				}
				else if (info.Team == 2 && team2_indx < m_Team2List.Length)
				{
					info.PanelIndx = team2_indx;
					panel = m_Team2List[team2_indx];
					panel.Show();
					team2_indx++;
				}
				if (panel == null)
					continue;
				
				// HeadIcon
				if (info.HasPhoto)
				{
					headIconQueue.Add(info, panel);
				}
				else
				{
					// Players without a photo get the default loading icon right away instead of
					// waiting for a download.
					string path = AssetManUtility.GetRoleHeadIconSmallPath("role", "loading");
					AssetManUtility.SetIconFromBundle(panel.RoleImage, path);
				}
				
				// Background
				if (!string.IsNullOrEmpty(info.Role) &&
				    !string.IsNullOrEmpty(info.Skin))
				{
					string path = AssetManUtility.GetRoleBattleBackgroundIconPath(info.Role, info.Skin);
					AssetManUtility.SetIconFromBundle(panel.RoleBackground, path);
				}
				
				// Others
				SetRoleInfo(panel, info);
				
				// swarp team
				if (info.Rid == mainRid)
				{
					// Once the local player's entry is reached, the two title textures are set so
					// the local team's column shows the my-team texture.
					SwarpTeamTitle(info.Team);
				}
			}
			
			// 關閉沒有使用到的
			for(int i = team1_indx; i < m_Team1List.Length ; i++)
			{
				m_Team1List[i].Root.SetActive(false);
			}
			for(int i = team2_indx; i < m_Team2List.Length ; i++)
			{
				m_Team2List[i].Root.SetActive(false);
			}
			
			// 開始等待 Bundle
			if (mBundle.FileCount > 0)
			{
				mBundle.StartLoad();
			}
			
			// 開始下載 Icon
			if (mHeadIconDownloader != null)
			{
				StopCoroutine(mHeadIconDownloader);
			}
			mHeadIconDownloader = StartCoroutine(DownloadIcons(headIconQueue));
			
			// 開始 Bundle 輸出
			if (mBundleDownloader != null)
			{
				StopCoroutine(mBundleDownloader);
			}
			mBundleDownloader = StartCoroutine(BundleHandler(bundleQueue));
		}
		
		public void UpdateLoadProgress()
		{
			var loadingTable = ClientData.Instance.GameRoom.LoadingRoleTable;
			
			// 沒有進入入口
			if (!loadingTable.ContainsKey(ClientData.Instance.GameRoom.Rid))
			{
				return;
			}
			
			foreach(LoadingRoleData info in loadingTable.Values)
			{
				PlayerDataPanel panel = null;
				// A negative PanelIndx means no slot was assigned to this player.
				if (info.PanelIndx < 0)
				{
					continue;
				}
				else if (info.Team == 1)
				{
					// PanelIndx was only ever taken from counters below the list length, so this
					// index stays in range while the lists are unchanged.
					panel = m_Team1List[info.PanelIndx];
				}
				else if (info.Team == 2)
				{
					panel = m_Team2List[info.PanelIndx];
				}
				
				if (panel == null)
				{
					// 找不到層位
					continue;
				}
				
				SetLoadProgress(panel, info.Progress);
			}
		}
		
		private void SwarpTeamTitle(int _myTeam)
		{
			// Team 1 shows the my-team texture only when the local player is on team 1; any other
			// team value puts it on the team-2 title.
			Texture2D tex1 = _myTeam == 1 ? m_MyTeamTexture : m_EnemyTeamTexture;
			Texture2D tex2 = _myTeam == 1 ? m_EnemyTeamTexture : m_MyTeamTexture;
			m_Team1Title.texture = tex1;
			m_Team2Title.texture = tex2;
		}
		
		private void AddQueue(string _path)
		{
			// Skipping duplicates keeps mBundleSortList in step with the bundle list's entries, so
			// completed counts still map to the right path.
			if (mBundleSortList.Contains(_path))
			{
				return;
			}
			
			mBundle.Add(_path, null, true);
			mBundleSortList.Add(_path);
		}
		
		IEnumerator DownloadIcons(Dictionary<LoadingRoleData, PlayerDataPanel> _queue)
		{
			foreach(KeyValuePair<LoadingRoleData, PlayerDataPanel> item in _queue)
			{
				LoadingRoleData    data  = item.Key;
				PlayerDataPanel    panel = item.Value;
				
				// Photos load one after another, and the coroutine waits only when a request is
				// not already finished.
				AssetMan.csIconBase requester = AssetMan.LoadIconDirectly(data.PicURL);
				
				if (!requester.IsDone)
				{
					yield return requester.Wait();
				}
				
				if (requester.IsSucceed)
				{
					panel.RoleImage.texture = requester.Target;
				}
				else
				{
					// If the photo fails, the head icon for the player's role and skin is used
					// instead.
					string fallbackIcon = AssetManUtility.GetRoleHeadIconSmallPath(data.Role, data.Skin);
					AssetManUtility.SetIconFromBundle(panel.RoleImage, fallbackIcon);
				}
			}
		}
		
		IEnumerator BundleHandler(Dictionary<LoadingRoleData, PlayerDataPanel> _queue)
		{
			// 已經 Load 快取好的內容
			int completedCount = mBundle.CompletedCount;
			// Handles bundles that were already finished when the coroutine started; only index 0,
			// the default icon, needs work here.
			for(int i = 0; i < completedCount; i++)
			{
				string path = mBundleSortList[i];
				if (i == 0)
				{
					// 第一隻 Bundle 會是 default head icon
					LoadDefaultHeadIcon(_queue);
				}
			}
			
			if (mBundle.FileCount > 0)
			{
				var hash = new Hashtable();
				// Polls once per frame. Whenever the completed count changes, the newest path is
				// logged through a background socket request as client_log, with a JSON object
				// holding the reason and the file.
				while(!mBundle.IsDone)
				{
					yield return null;
					
					if (completedCount != mBundle.CompletedCount)
					{
						// Loaded 新的 Bundle
						completedCount = mBundle.CompletedCount;
						string path = mBundleSortList[completedCount - 1];
						// A count of 1 means the first bundle, the default head icon, has just
						// finished.
						if (completedCount == 1)
						{
							// Default Head Icon
							LoadDefaultHeadIcon(_queue);
						}
						
						hash.Clear();
						hash.Add("reason", "downloaded");
						hash.Add("file", path);
						var req = SocketRequestFactory.Create(SocketReqMode.Background, "client_log " + MiniJSON.Encode(hash));
						req.Send();
					}
				}
			}
		}
		
		private void LoadDefaultHeadIcon(Dictionary<LoadingRoleData, PlayerDataPanel> _queue)
		{
			string path = AssetManUtility.GetRoleHeadIconSmallPath("role", "loading");
			
			// 載入 Bundle 後，要替換所有連續值，對應的 Icon。
			foreach(KeyValuePair<LoadingRoleData, PlayerDataPanel> item in _queue)
			{
				LoadingRoleData    data  = item.Key;
				PlayerDataPanel    panel = item.Value;
				
				// Replaces the icon for players without a photo, and for players whose photo has
				// not arrived yet (the texture is still null).
				if (!data.HasPhoto || panel.RoleImage.mainTexture == null)
				{
					// 沒有照片的玩家、沒來得及到的 Icon，先置換成預設 Icon
					AssetManUtility.SetIconFromBundle(panel.RoleImage, path);
				}
			}
		}
		
		private void SetRoleInfo(PlayerDataPanel _player, LoadingRoleData _data)
		{
			bool isMe = ClientData.Instance.GameRoom.Rid == _data.Rid;
			
			_player.MyTip.SetActive(isMe);
			_player.RoleName.text = _data.Name;
			_player.RoleForce.text = Localization.GetMappingFormat("個人資訊/火力", CalRoleFirePower(_data).ToString());
		}
		
		private int CalRoleFirePower(LoadingRoleData _data)
		{
			// 戰力=（火箭筒/戰鬥氣勢 + 玩家心力）x （1 + （火箭炮等級-1）/ 100）。
			float record = Tools.ToSingle(_data.Record);
			float force = (float)_data.Force;
			// Example: Record 100, Force 50, WeaponLevel 11 gives a factor of 1 + 10 × 0.01 = 1.1,
			// so the total is 150 × 1.1 = 165.
			float weaponLevel = 1.0f + (_data.WeaponLevel-1) * 0.01f;
			float total = (force + record) * weaponLevel;
			
			// Mathf.RoundToInt rounds halves to the even number, so 164.5 becomes 164.
			return Mathf.RoundToInt(total);
		}
		
		private void SetLoadProgress(PlayerDataPanel _panel, float _progress)
		{
			if (_panel.LoadProgress.fillAmount != _progress)
			{
				Image p = _panel.LoadProgress;
				if (Mathf.Abs(p.fillAmount - _progress) < 0.1f)
				{
					p.fillAmount = _progress;
					
				}
				else
				{
					p.fillAmount = Mathf.Lerp(p.fillAmount, _progress, 0.2f);
				}
				p.fillAmount = _progress;
			}
			
			// Counts as finished only when progress is exactly 1.0.
			bool finished = _progress == 1.0f;
			
			// 讀取完成
			if (_panel.LoadRoot.activeSelf == finished)
			{
				_panel.LoadRoot.SetActive(!finished);
			}
			
			// 讀取動畫
			if (_panel.ReadyRoot.activeSelf != finished)
			{
				_panel.ReadyRoot.SetActive(finished);
				if (finished)
				{
					_panel.Ready();
				}
			}
		}
		
		public YieldInstruction FadeOut()
		{
			// Returns a yield instruction so a calling coroutine can wait for the half-second fade
			// to end.
			return m_CanvasGroup.DOFade(0.0f, 0.5f).WaitForCompletion();
		}
	}
}
