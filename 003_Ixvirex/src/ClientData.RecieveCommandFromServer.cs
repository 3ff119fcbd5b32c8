/*
 * Handles server replies for ClientData and sends a few requests of its own. Most com_ methods
 * parse a JSON string and pass the result on, either to game managers (CharacterStatus,
 * AttackManager, ItemManager, ItemPointManager) or to the Socket_ members that the lobby UI
 * listens on. Most team and game-flow handlers start a coroutine through Undead.StartCo, which
 * shows the result's error dialog and waits on it before changing any state. Weapon hits and item
 * hits both go through DealWithSingleHit, which tries the player, zone, skill-item and point
 * handlers in turn until one reports success. Buying uses IsGameWaitBuy as a gate: CBuySceneItem
 * sets it when it sends a request, and com_buy_scene_item clears it when the reply arrives.
 */
#define ENABLE_DEBUG_LOG

using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using JsonFx.Json;
using Ixvirex;
using Ixvirex.Networking;

/// <summary>
/// 處理 Server 回傳的資訊
/// </summary>
public partial class ClientData
{
	#region 

	/// <summary>
	/// Returns before parsing anything when CharacterStatus is absent, so shield and effect updates
	/// that arrive before it exists are dropped.
	/// </summary>
	private void com_effect_status(string _data)
	{
		if (!CharacterStatus.IsExists) return;

		var msg = JsonTools.FromJson<SBuffExtra>(_data);

		// The shield array is read positionally: index 0 goes to the SEP energy slot and index 1
		// to SBP. A null array or one with fewer than two values leaves both shields unchanged.
		if (msg.shield != null && msg.shield.Length >= 2)
		{
			CharacterStatus.Instance.SetPlayerShieldPoint(msg.rid, (int)CharacterStatus.PlayerStatus.EnergyType.SEP, msg.shield[0]);
			CharacterStatus.Instance.SetPlayerShieldPoint(msg.rid, (int)CharacterStatus.PlayerStatus.EnergyType.SBP, msg.shield[1]);
		}

		// The named effect spawns at the target's chest point with identity rotation, and the
		// trailing 30 is passed to SpawnUnit as given. Nothing spawns when the rid has no
		// operator.
		if (!string.IsNullOrEmpty(msg.effect) && SpawnManager.IsExists && CharacterStatus.IsExists)
		{
			var target = CharacterStatus.Instance.GetPlayerOperator(msg.rid);

			if (target != null)
				SpawnManager.Instance.SpawnUnit("effect/buff_effect", msg.effect, target.EffectPt.Chest.position, Quaternion.identity, null, 30);
		}
	}

	#endregion

	#region Chat

	/// <summary>
	/// Only ClientData itself can change this, through the private setter of GameChatDisable.
	/// </summary>
	private bool mGameChatDisable = false;
	/// <summary>
	/// 禁言狀態
	/// </summary>
	public bool GameChatDisable { get { return mGameChatDisable; } private set { mGameChatDisable = value; } }

	/// <summary>
	/// Sends the enum's integer value after the "voiceChannel" command word, separated from the
	/// JSON body by a space.
	/// </summary>
	public void CVoiceChannel(GameChatUI.emChatChannel _channel)
	{
		var cVoiceChannel = new CVoiceChannel();
		cVoiceChannel.channel = (int)_channel;
		NetworkManager.Instance.WriteSocket("voiceChannel " + JsonTools.ToJson(cVoiceChannel));
	}

	/// <summary>
	/// The message is parsed before the UIManager check, and the server's integer is cast back to
	/// emChatChannel for ChatUI.
	/// </summary>
	private void com_voiceChannel(string _data)
	{
		var msg = JsonTools.FromJson<SVoiceChannel>(_data);

		if (UIManager.Instance == null) return;

		var channelType = (GameChatUI.emChatChannel)msg.channel;

		UIManager.Instance.ChatUI.GetNowChannel(channelType);
	}

	#endregion

	#region ServerHit

	private void com_hit(string _data)
	{
		if (!AttackManager.IsExists) return;

		var msg = JsonTools.FromJson<SHit>(_data);

		// When an origin is present, three fallbacks apply. A direction that is missing or shorter
		// than three values becomes Vector3.one. A missing hit position falls back to the fire
		// position, so firePos equals hitPos and DrawTestShootLine has nothing to draw. The item
		// field wins over skillID unless it is empty.
		if (msg.origin == null) return; //沒有origin代表 client沒有打 不處理

		//開槍位置
		Vector3 firePos = new Vector3(msg.origin[0], msg.origin[1], msg.origin[2]);

		//開槍方向
		Vector3 fireDir = (msg.direction == null || msg.direction.Length < 3) ? Vector3.one : new Vector3(msg.direction[0], msg.direction[1], msg.direction[2]);

		//擊中位置
		Vector3 hitPos = (msg.hitPosition == null || msg.hitPosition.Length < 3) ? firePos : new Vector3(msg.hitPosition[0], msg.hitPosition[1], msg.hitPosition[2]);

		//技能數值
		string itemID = string.IsNullOrEmpty(msg.item) ? msg.skillID : msg.item;

		//除錯用
		DrawTestShootLine(msg.who, firePos, hitPos);

		//擊中結果
		Transform trans = null;

		// Every hit in one message shares the same trans reference, so a Transform assigned while
		// handling one hit is still there for the next one. A null hits array applies no damage at
		// all.
		if (msg.hits != null)
		{
			for (int i = 0; i < msg.hits.Length; i++)
			{
				var hits = msg.hits[i];

				DealWithSingleHit(firePos, fireDir, hitPos, itemID, msg.who, hits.target, hits.patch, hits.result, Tools.ToBoolean(hits.headshot), Tools.ToBoolean(hits.critical), ref trans);
			}
		}
	}

	/// <summary>
	/// Tries the handlers in a fixed order: player, zone, skill item, then point. The first handler
	/// that returns true stops the chain. The zone and point handlers never receive the item ID or
	/// the positions.
	/// </summary>
	private void DealWithSingleHit(Vector3 _firePos, Vector3 _fireDir, Vector3 _hitPos, string _itemID, int _shooterID, int _hitTargetID, float _hpPatch, float _hpLeft, bool _isHeadShot, bool _isCriticalHit, ref Transform _trans)
	{
		bool isSucceed = false;

		emHitType hitType = emHitType.Normal;

		if (_isCriticalHit) hitType = emHitType.Critical;

		// This check runs after the critical one, so it takes priority. A hit that is both a
		// headshot and critical is reported as HeadShot, not Critical.
		if (_isHeadShot) hitType = emHitType.HeadShot;

		//玩家
		if (!isSucceed)
		{
			isSucceed = AttackManager.Instance.DealWithPlayerHit(_shooterID, _hitTargetID, _itemID, _hpPatch, _hpLeft, _firePos, _fireDir, _hitPos, hitType, ref _trans, true);
		}

		//1.不吃碰撞範圍設定
		if (!isSucceed)
		{
			isSucceed = AttackManager.Instance.DealWithZoneHit(_shooterID, _hitTargetID, _hpPatch, _hpLeft, hitType, ref _trans, true);
		}

		//2.技能器械
		if (!isSucceed)
		{
			isSucceed = AttackManager.Instance.DealWithSkillItemHit(_shooterID, _hitTargetID, _itemID, _hpPatch, _hpLeft, _firePos, _fireDir, _hitPos, hitType, ref _trans, true);
		}

		//3.子彈類
		if (!isSucceed)
		{
			isSucceed = AttackManager.Instance.DealWithPointHit(_shooterID, _hitTargetID, _hpPatch, _hpLeft, hitType, ref _trans);
		}

		//沒被處理到
		if (!isSucceed)
		{
			// Reached only when no handler claimed the target rid; the hit is logged and otherwise
			// ignored.
			DebugHelper.LogWarningFormat("未處理的hit rid: {0}", _hitTargetID);
		}
	}

	/// <summary>
	/// Draws only when IsDrawShootingLIne is on, the shooter is maintained locally according to
	/// GameLogic.IsMaintainByMine, and the two positions differ.
	/// </summary>
	private void DrawTestShootLine(int _shooter, Vector3 _firePos, Vector3 _hitPos)
	{
		if (!IsDrawShootingLIne) return;

		//除錯用 射線
		if (GameLogic.IsMaintainByMine(_shooter) && _firePos != _hitPos)
		{
			var linePrefab = SpawnManager.Instance.SpawnUnit("effect/other_effect", "EF_Line001", _firePos, Quaternion.identity, null, 30);

			// Relies on the spawned EF_Line001 object carrying a RayLine component, which receives
			// both endpoints.
			var lineScript = linePrefab.GetComponent<RayLine>();

			lineScript.SetLine(_firePos, _hitPos);
		}
	}

	#endregion

	#region item

	/// <summary>
	/// 等待server回傳 否則client無法購買
	/// </summary>
	private bool mIsGameWaitBuy = false;
	/// <summary>
	/// While this is true, CBuySceneItem sends nothing, so only one purchase request is in flight
	/// at a time.
	/// </summary>
	public bool IsGameWaitBuy { get { return mIsGameWaitBuy; } private set { mIsGameWaitBuy = value; } }

	/// <summary>
	/// 遊戲內 額外購買地圖上的商品
	/// </summary>
	public void CBuySceneItem(string _itemID)
	{
		//檢查是否正在等待server回傳購買資訊
		if (IsGameWaitBuy) return;

		// The flag is set before the packet is written, so repeated taps before the reply are
		// dropped instead of sending duplicates.
		IsGameWaitBuy = true;

		CBuySceneItem packet = new CBuySceneItem();
		packet.item_id = _itemID;
		// The current GameRoom.GameMode goes with the request as its integer value.
		packet.mode = (int)GameRoom.GameMode;

		NetworkManager.Instance.WriteSocket("buy_scene_item " + JsonTools.ToJson(packet));
	}

	/// <summary>
	/// 道具使用
	/// </summary>
	public void CUseItem(Vector3 _pos, Quaternion _rot, string _itemID)
	{
		var packet = new CUseItem();
		packet.position = new float[] { _pos.x, _pos.y, _pos.z };
		// Orientation is packed as x, y, z, w, the same order in which com_useItem rebuilds the
		// Quaternion.
		packet.orientation = new float[] { _rot.x, _rot.y, _rot.z, _rot.w };
		packet.itemID = _itemID;

		// This packet is serialized with JsonWriter.Serialize directly, unlike the other requests
		// here, which use JsonTools.ToJson.
		NetworkManager.Instance.WriteSocket("useItem " + JsonWriter.Serialize(packet));
	}

	/// <summary>
	/// On success, only the first get_item entry is read, and the user's money list replaces the
	/// stored amounts.
	/// </summary>
	private void com_buy_scene_item(string _data)
	{
		var msg = JsonTools.FromJson<SBuySceneItem>(_data);

		if (msg.IsSucceed)
		{
			string itemID = msg.get_item[0].item_id;
			int itemNum = msg.get_item[0].item_num;

			var moneyList = JsonTools.ToListObject(msg.user.money);

			if (ItemManager.IsExists)
				ItemManager.Instance.AddUsableItem(itemID, itemNum, true);

			//更新金額資料
			mUserData.UpdateMoney(moneyList);
		}

		// The callback runs on both outcomes with the error code, and the wait flag is cleared
		// only after it returns.
		Socket_BuySceneItem(msg.err);//失敗show失敗訊息 成功不show

		IsGameWaitBuy = false;
	}

	private void com_itemPoint(string _data)
	{
		ParseItemPoint(JsonTools.FromJson<SItemPoint>(_data));
	}

	private void com_itemChange(string _data)
	{
		var msg = JsonTools.FromJson<SItemChange>(_data);

		// The cooldown is multiplied by 0.001 before it is passed on, so a value of 1500 arrives
		// as 1.5.
		if (ItemManager.IsExists)
			ItemManager.Instance.SetUsableItem(msg.itemID, msg.amount, msg.acquired, msg.patch, msg.cooldown * 0.001f);
	}

	private void com_useItem(string _data)
	{
		var msg = JsonTools.FromJson<SUseItem>(_data);

		// A failed parse is logged and ignored. When IsValid is false or ItemManager is missing,
		// the message is dropped silently.
		if (msg == null)
		{
			DebugHelper.LogWarning("com_useItem data deserialize failed!");
			return;
		}

		if (msg.IsValid && ItemManager.IsExists)
		{
			Vector3 position = new Vector3(msg.position[0], msg.position[1], msg.position[2]);
			Quaternion orientation = new Quaternion(msg.orientation[0], msg.orientation[1], msg.orientation[2], msg.orientation[3]);
			ItemManager.Instance.UseItem(msg.rid, position, orientation, msg.itemID, msg.itemRID);
		}
	}

	/// <summary>
	/// The server's item position is applied to the matching local bullet before ServerDynamite
	/// runs, so the detonation happens where the server says. An unknown itemRID skips this step
	/// but still applies any hits.
	/// </summary>
	private void com_itemHit(string _data)
	{
		if (!AttackManager.IsExists) return;

		var msg = JsonTools.FromJson<SItemHit>(_data);
		Vector3 itemPos = new Vector3(msg.position[0], msg.position[1], msg.position[2]);

		//讓 server 回傳正確的 hitPos
		EntityBulletUnit bullet;
		if (EntityBulletCollect.TryGetValue(msg.itemRID, out bullet))
		{
			bullet.transform.position = itemPos;
			bullet.ServerDynamite();
		}

		if (msg.hits == null) return;

		Transform trans = null;
		for (int i = 0; i < msg.hits.Length; i++)
		{
			var hits = msg.hits[i];

			// Item hits reuse the weapon-hit path, with the item position as both fire and hit
			// position and Vector3.one as direction.
			DealWithSingleHit(itemPos, Vector3.one, itemPos, msg.itemID, msg.who, hits.target, hits.patch, hits.result, Tools.ToBoolean(hits.headshot), Tools.ToBoolean(hits.critical), ref trans);
		}
	}

	/// <summary>
	/// Each entry is opened only when its open value equals emItemPointOpen.Open; any other value
	/// closes it. com_itemPoint never passes the test-box flag, so test cubes appear only for
	/// callers that set it.
	/// </summary>
	private void ParseItemPoint(SItemPoint _data, bool _isShowTestBox = false)
	{
		if (_data == null || _data.data == null) return;

		if (ItemPointManager.Instance == null)
		{
			DebugHelper.LogWarning("ItemPointManager is NULL!! [ParseItemPoint]");
			return;
		}

		for (int i = 0; i < _data.data.Length; ++i)
		{
			SItemPoint.Data data = _data.data[i];

			if (data.open == (int)Common.emItemPointOpen.Open)
			{
				ItemPointManager.Instance.SetItemOpen(data.id);
			}
			else
			{
				ItemPointManager.Instance.SetItemClose(data.id);
			}

			if (_isShowTestBox)
			{
				//ic_scene_ptMap 用來測試 server檔位
				CreateTestMapCube("Server場物" + data.id, data.position, data.orientation, data.dimensions);
			}
		}
	}

	#endregion

	#region 組隊

	/// <summary>
	/// 回傳組隊建立結果
	/// </summary>
	/// <param name="_data"></param>
	private void com_team_create(string _data)
	{
		if (LobbyModal.IsExists)
			LobbyModal.Instance.LoadingModal.Hide();

		// The loading modal is hidden right away, before the reply is parsed, so it closes
		// whatever the result.
		Undead.StartCo(TeamCreateHandle_co(_data));
	}

	IEnumerator TeamCreateHandle_co(string _data)
	{
		var data = JsonTools.FromJson<STeamCreate>(_data);

		// The error dialog, if any, must be dismissed before team state changes or callbacks run.
		ErrorHandler.Handler errUnit = ErrorHandler.ShowError(data);
		yield return errUnit.Wait();

		if (data.IsSucceed)
		{
			TargetEffectActive = false;

			// The team flag and room ID are set before Socket_TeamCreate, so listeners can read
			// them.
			TeamInfo.Instance.IsTeamCreated = true;
			TeamInfo.Instance.TeamRoomID = data.team_id;//重要！

			// Only the listed modes reach Socket_TeamCreate; any other mode is logged.
			// Socket_SendGameMode still runs for every successful reply.
			switch ((GameMode)data.mode)
			{
				case (GameMode.Assault):
				case (GameMode.DoA):
				case (GameMode.Single):
				case (GameMode.Tutorial):
				case (GameMode.Occupy):
				case (GameMode.DeathMatch):
					Socket_TeamCreate(data);
					break;
				default:
					DebugHelper.LogWarningFormat("team_create回傳未處理的模式 {0}", (GameMode)data.mode);
					break;
			}
			// Socket_SendGameMode gets true only when the raw mode value is 3, regardless of which
			// branch the switch above took.
			if (data.mode == 3)
				Socket_SendGameMode(true);
			else
				Socket_SendGameMode(false);
		}
		else
		{
			// Every failure except E0066 is logged and triggers GlobalBack.OnBack.
			switch (data.err)
			{
				case "E0066"://此角色正在配對遊戲中
							 //這裡不應該有文字＝ 訊息來自組隊介面 會自行顯示
					break;
				default:
					LoggerBase<Solrenia>.Error("team_create 失敗 : ", data.err);
					GlobalBack.OnBack();
					break;
			}
		}

	}

	/// <summary>
	/// 取得好友名單
	/// </summary>
	/// <param name="_data"></param>
	private void com_invite_list(string _data)
	{
		if (LobbyModal.IsExists)
			LobbyModal.Instance.LoadingModal.Hide();

		// A null parse result does nothing, not even an empty callback. Friend entries that are
		// not dictionaries are skipped, and a failed result is only logged.
		var dict = JsonReader.Deserialize(_data) as Dictionary<string, object>;
		string errString = string.Empty;

		if (dict != null)
		{
			if (dict.GetIntValue("result") == 1)
			{
				var friendList = dict.GetListValue("friend");
				List<FriendData> friend = new List<FriendData>();

				if (friendList != null)
				{
					Dictionary<string, object> friendDict = null;
					for (int i = 0; i < friendList.Count; ++i)
					{
						friendDict = friendList.GetDictionaryValue(i);

						if (friendDict != null)
						{
							friend.Add(new FriendData(friendDict));
						}
					}
				}

				SInviteList data = new SInviteList();
				data.friend = friend.ToArray();

				Socket_InviteList(data);
			}
			else
			{
				errString = dict.GetStringValue("err");
				LoggerBase<Evbetec>.Error("invite_list 失敗 : ", errString);
			}
		}
	}

	/// <summary>
	/// 取得附近好友
	/// </summary>
	/// <param name="_data"></param>
	private void com_nearby_friends(string _data)
	{
		if (LobbyModal.IsExists)
			LobbyModal.Instance.LoadingModal.Hide();

		var dict = JsonReader.Deserialize(_data) as Dictionary<string, object>;
		string errString = string.Empty;

		// An empty list is sent both for an unparsable payload and for a failed result, so the UI
		// gets an answer either way. Failures also show the error.
		if (dict == null)
		{
			var emptyData = new SNearbyFriends();
			emptyData.friend = new FriendData[0];
			Socket_NearbyFriends(emptyData);

			return;
		}

		if (dict.GetIntValue("result") == 1)
		{
			var friendList = dict.GetListValue("friend");
			List<FriendData> friend = new List<FriendData>();

			if (friendList != null)
			{
				Dictionary<string, object> friendDict = null;
				for (int i = 0; i < friendList.Count; ++i)
				{
					friendDict = friendList.GetDictionaryValue(i);

					if (friendDict != null)
					{
						friend.Add(new FriendData(friendDict));
					}
				}
			}

			SNearbyFriends data = new SNearbyFriends();
			data.friend = friend.ToArray();

			Socket_NearbyFriends(data);
		}
		else
		{
			errString = dict.GetStringValue("err");

			LoggerBase<Evbetec>.Error("nearby_friend 失敗 : ", errString);

			ErrorHandler.ShowError(errString);

			var emptyData = new SNearbyFriends();
			emptyData.friend = new FriendData[0];
			Socket_NearbyFriends(emptyData);
		}
	}

	/// <summary>
	/// 邀請好友
	/// </summary>
	/// <param name="_data"></param>
	private void com_member_invite(string _data)
	{
		if (LobbyModal.IsExists)
			LobbyModal.Instance.LoadingModal.Hide();

		// Both invite variants share MemberInviteHandle_co, so they show the same errors and give
		// the same success notice.
		Undead.StartCo(MemberInviteHandle_co(_data));
	}

	/// <summary>
	/// 透過邀請碼邀請玩家
	/// </summary>
	/// <param name="_data"></param>
	private void com_member_invite_by_name(string _data)
	{
		if (LobbyModal.IsExists)
			LobbyModal.Instance.LoadingModal.Hide();

		Undead.StartCo(MemberInviteHandle_co(_data));
	}

	IEnumerator MemberInviteHandle_co(string _data)
	{
		var data = JsonTools.FromJson<SCommonResult>(_data);

		ErrorHandler.Handler errUnit = ErrorHandler.ShowError(data);
		yield return errUnit.Wait();

		if (data.IsSucceed)
		{
			Socket_InviteSuccess();
		}
		else
		{
			LoggerBase<Solrenia>.Error("member_invite 失敗 : ", data.err);
		}
	}

	/// <summary>
	/// 收到邀請
	/// </summary>
	/// <param name="_data"></param>
	private void com_team_invite(string _data)
	{
		Undead.StartCo(TeamInviteHandle_co(_data));
	}

	IEnumerator TeamInviteHandle_co(string _data)
	{
		var data = JsonTools.FromJson<STeamInvite>(_data);

		ErrorHandler.Handler errUnit = ErrorHandler.ShowError(data);
		yield return errUnit.Wait();

		if (data.IsSucceed)
		{
			Socket_TeamInvite(data);
		}
		else
		{
			LoggerBase<Solrenia>.Error("team_invite 失敗 : ", data.err);
		}
	}

	/// <summary>
	/// 受邀加入房間
	/// </summary>
	/// <param name="_data"></param>
	private void com_lobby_invite(string _data)
	{
		Undead.StartCo(LobbyInviteHandle_co(_data));
	}

	IEnumerator LobbyInviteHandle_co(string _data)
	{
		var data = JsonTools.FromJson<SCommonResult>(_data);

		ErrorHandler.Handler errUnit = ErrorHandler.ShowError(data);
		yield return errUnit.Wait();

		// On failure, TeamInfo is cleared before listeners hear the outcome, so they see the
		// cleared state.
		if (!data.IsSucceed)
		{
			TeamInfo.Instance.Clear();
		}

		if (Socket_LobbyInvite != null)
			Socket_LobbyInvite(data.IsSucceed);
	}

	/// <summary>
	/// 放棄邀請
	/// </summary>
	/// <param name="_data"></param>
	private void com_team_refuse(string _data)
	{
		if (LobbyModal.IsExists)
			LobbyModal.Instance.LoadingModal.Hide();

		Undead.StartCo(TeamRefuseHandle_co(_data));
	}

	IEnumerator TeamRefuseHandle_co(string _data)
	{
		var data = JsonTools.FromJson<SCommonResult>(_data);

		ErrorHandler.Handler errUnit = ErrorHandler.ShowError(data);
		yield return errUnit.Wait();

		if (!data.IsSucceed)
		{
			LoggerBase<Solrenia>.Error("team_refuse 失敗 : ", data.err);
		}

		if (Socket_TeamRefuse != null)
			Socket_TeamRefuse(data.IsSucceed);
	}

	/// <summary>
	/// 加入組隊
	/// </summary>
	/// <param name="_data"></param>
	private void com_team_join(string _data)
	{
		if (LobbyModal.IsExists)
			LobbyModal.Instance.LoadingModal.Hide();

		Undead.StartCo(TeamJoinHandle_co(_data));
	}

	IEnumerator TeamJoinHandle_co(string _data)
	{
		var data = JsonTools.FromJson<STeamJoin>(_data);

		ErrorHandler.Handler errUnit = ErrorHandler.ShowError(data);
		yield return errUnit.Wait();

		if (data.IsSucceed)
		{
			//一律先切換到組隊畫面
			Lobby.Instance.SwitchPage(LobbyPage.GameSelectRole, new BattleMemberPanelSetting()
			{
				Mode = (GameMode)data.mode,
				NeedCreateTeam = false,
				IsCustomGame = data.region == 0
			});

			TeamInfo.Instance.IsTeamCreated = true;
		}
		else
		{
			LoggerBase<Solrenia>.Error("team_join 失敗 : ", data.err);
		}

		// Listeners get the full reply on both success and failure.
		if (Socket_TeamJoin != null)
			Socket_TeamJoin(data);

	}

	/// <summary>
	/// 組隊使用者資訊
	/// </summary>
	/// <param name="_data"></param>
	private void com_team_info(string _data)
	{
		Undead.StartCo(TeamInfoHandle_co(_data));
	}

	IEnumerator TeamInfoHandle_co(string _data)
	{
		// The payload is parsed twice: once into the typed fields, then FromDict fills in values
		// from the raw dictionary.
		var dict = JsonReader.Deserialize(_data) as Dictionary<string, object>;
		var data = JsonTools.FromJson<STeamInfo>(_data);
		data.FromDict(dict);

		ErrorHandler.Handler errUnit = ErrorHandler.ShowError(data);
		yield return errUnit.Wait();

		if (data.IsSucceed) //目標 修改顯示
		{
			if (data.members != null)
			{
				for (int i = 0; i < data.members.Length; ++i)
				{
					//把 free_ 換掉
					data.members[i].role = data.members[i].role.Replace("free_", string.Empty);
				}
			}

			Socket_TeamInfo(data);
		}
		else
		{
			LoggerBase<Solrenia>.Error("team_join 失敗 : ", data.err);
		}
	}

	/// <summary>
	/// 组队玩家資訊表
	/// </summary>
	/// <param name="_data"></param>
	private void com_player_set(string _data)
	{
	}

	/// <summary>
	/// 離開組隊
	/// </summary>
	/// <param name="_data"></param>
	private void com_team_leave(string _data)
	{
		if (LobbyModal.IsExists)
			LobbyModal.Instance.LoadingModal.Hide();

		// The team flag is cleared immediately, without waiting for the server's result.
		TeamInfo.Instance.IsTeamCreated = false;

		Undead.StartCo(TeamLeaveHandle_co(_data));
	}

	IEnumerator TeamLeaveHandle_co(string _data)
	{
		var data = JsonTools.FromJson<SCommonResult>(_data);
		
		// The game mode and team info UI are reset before the error dialog, so they reset even
		// when leaving fails.
		Socket_SendGameMode(false);
		Socket_TeamInfo(null);

		ErrorHandler.Handler errUnit = ErrorHandler.ShowError(data);
		yield return errUnit.Wait();

		if (!data.IsSucceed)
		{
			LoggerBase<Solrenia>.Error("team_leave 失敗 : ", data.err);
		}
	}

	private void com_team_shutdown(string _data)
	{
		// The message is shown without waiting; TeamInfo is cleared and listeners are notified
		// right away.
		ErrorHandler.ShowError("C0025");//你已離開組隊
		TeamInfo.Instance.Clear();

		if (Socket_TeamShutdown != null)
			Socket_TeamShutdown();
	}

	private void com_get_team_invite_code(string _json)
	{
		Undead.StartCo(GetTeamInviteCodeHandle_co(_json));
	}

	/// <summary>
	/// Hides the pending request UI first. An error dialog is shown and waited on only on failure,
	/// and the callback runs either way.
	/// </summary>
	IEnumerator GetTeamInviteCodeHandle_co(string _json)
	{
		Ixvirex.UI.RequestBase.HideUI();

		var data = new SGetTeamInviteCode();
		data.FromDict(_json.ToStrObjDictionary());

		if (!data.IsSucceed)
		{
			ErrorHandler.Handler errUnit = ErrorHandler.ShowError(data);
			yield return errUnit.Wait();
		}

		//UI需要顯示成待加入畫面
		Socket_GetTeamInviteCode(data);
	}

	/// <summary>
	/// Notifies listeners and hides the request UI, then handles the reply exactly like a normal
	/// team join.
	/// </summary>
	private void com_join_team_by_invite_code(string _json)
	{
		if (Socket_JoinTeamByCode != null)
			Socket_JoinTeamByCode();

		Ixvirex.UI.RequestBase.HideUI();

		Undead.StartCo(TeamJoinHandle_co(_json));
	}

	/// <summary>
	/// isSucceed stays false when parsing fails. In that case the callback gets false with no error
	/// shown.
	/// </summary>
	private void com_team_change(string _data)
	{
		var dict = JsonReader.Deserialize(_data) as Dictionary<string, object>;
		string errString = string.Empty;
		bool isSucceed = false;

		if (dict != null)
		{
			isSucceed = (dict.GetIntValue("result") == 1);

			if (!isSucceed)
			{
				errString = dict.GetStringValue("err");
				ErrorHandler.ShowError(errString);
			}
		}

		if (Socket_TeamChange != null)
			Socket_TeamChange(isSucceed);
	}

	/// <summary>
	/// Only a result of 1 clears the team and notifies listeners; anything else is ignored.
	/// </summary>
	private void com_kicked_from_team(string _data)
	{
		var dict = JsonReader.Deserialize(_data) as Dictionary<string, object>;

		if (dict != null && dict.GetIntValue("result") == 1)
		{
			TeamInfo.Instance.Clear();

			if (Socket_KickFromTeam != null)
				Socket_KickFromTeam();
		}
	}
	/// <summary>
	/// An error is shown only for a result of exactly 0. Other values, and unparsable data, are
	/// silent.
	/// </summary>
	private void com_team_set(string _data)
	{
		var dict = JsonReader.Deserialize(_data) as Dictionary<string, object>;
		string errString = string.Empty;

		if (dict != null && dict.GetIntValue("result") == 0)
		{
			errString = dict.GetStringValue("err");
			ErrorHandler.ShowError(errString);
		}
	}

	#endregion

	#region 遊戲流程
	// WaitingStart -> Ready -> Start

	private void com_waiting_start(string _data)
	{
		if (LobbyModal.IsExists)
			LobbyModal.Instance.LoadingModal.Hide();

		SWaitingStart data = JsonTools.FromJson<SWaitingStart>(_data);

		if (data.IsSucceed)
		{
			// On success only the countdown is passed on; a failure is just logged.
			Socket_WaitingStart(data.countdown);
		}
		else
		{
			DebugHelper.LogErrorFormat("waiting_start 失敗 : {0}", data.err);
		}
	}

	private void com_ready_start(string _data)
	{
		if (LobbyModal.IsExists)
			LobbyModal.Instance.LoadingModal.Hide();

		Undead.StartCo(ReadyStartHandle_co(_data));
	}

	IEnumerator ReadyStartHandle_co(string _data)
	{
		if (LobbyModal.IsExists)
			LobbyModal.Instance.LoadingModal.Hide();

		var data = JsonTools.FromJson<SReadyStart>(_data);
		// E0283 skips the error dialog, and Socket_ReadyStart still receives the data in every
		// case.
		if (data.err != "E0283")
		{//5秒鐘後自動開始，不顯示錯誤訊息
			ErrorHandler.Handler errUnit = ErrorHandler.ShowError(data);
			yield return errUnit.Wait();
		}
		Socket_ReadyStart(data);
	}

	private void com_ready_cancel(string _data)
	{
		Undead.StartCo(ReadyCancelHandle_co(_data));
	}

	IEnumerator ReadyCancelHandle_co(string _data)
	{
		var data = JsonTools.FromJson<SCommonResult>(_data);

		ErrorHandler.Handler errUnit = ErrorHandler.ShowError(data);
		yield return errUnit.Wait();

		if (!data.IsSucceed)
		{
			LoggerBase<Solrenia>.Error("ready_cancel 失敗 : ", data.err);
		}

		// Listeners get the success flag after any error dialog has closed.
		if (Socket_ReadyCancel != null)
			Socket_ReadyCancel(data.IsSucceed);

	}

	private void com_team_kick(string _data)
	{
		Undead.StartCo(TeamKickHandle_co(_data));
	}

	IEnumerator TeamKickHandle_co(string _data)
	{
		var data = JsonTools.FromJson<SCommonResult>(_data);

		ErrorHandler.Handler errUnit = ErrorHandler.ShowError(data);
		yield return errUnit.Wait();

		if (!data.IsSucceed)
		{
			LoggerBase<Solrenia>.Error("team_kick 失敗 : ", data.err);
		}

		if (Socket_TeamKick != null)
			Socket_TeamKick(data.IsSucceed);
	}

	/// <summary>
	/// 遊戲開始
	/// </summary>
	/// <param name="_data"></param>
	void com_team_start(string _data)
	{
		Undead.StartCo(TeamStartHandle_co(_data));
	}

	IEnumerator TeamStartHandle_co(string _data)
	{
		var data = JsonTools.FromJson<STeamStart>(_data);

		ErrorHandler.Handler errUnit = ErrorHandler.ShowError(data);
		yield return errUnit.Wait();

		// Listeners are notified before any preloading starts, whatever the result.
		if (Socket_TeamStart != null)
			Socket_TeamStart(data);

		//迴避點是否需要執行預讀
		bool needPreloding = false;

		// Preloading runs only when the "preload_map" toggle exists and is true.
		if (Instance.Toggle.TryGetValue("preload_map", out needPreloding) && needPreloding)
		{
			//載入地圖
			switch ((GameMode)data.mode)
			{
				case (GameMode.Assault):
				case (GameMode.DoA):
				case (GameMode.Occupy):
				case (GameMode.DeathMatch):
					// A new map resets mLoadedCount to 0. The same map keeps its count while
					// LoadCommonAssetBundles_co starts again. Escort and unlisted modes load
					// nothing.
					if (!mPreloadingMap.Equals(data.map))
					{
						mPreloadingMap = data.map;
						mLoadedCount = 0;
					}

					Undead.StartCo(LoadCommonAssetBundles_co(data));
					break;
				case (GameMode.Escort):
					break;
			}
		}
	}

	#endregion
}
