/*
 * Handles match-related server messages, from match start through loading, player setup, in-game
 * skills, kills and scores, to game over. Each com_ handler gets a raw JSON string and parses it
 * either into a typed object with JsonTools or into MiniJSON Hashtables. It then updates shared
 * state such as GameRoom, GameStatus and the preload fields, and raises a Socket_ callback or
 * calls into SkillManager and CharacterStatus. mPreloadCancleFlag is shared between the preload
 * coroutine and the match_cancel and start_loading handlers, which set it so that the coroutine
 * stops after its current bundle. Outgoing commands are written as a command word, optionally
 * followed by a space and a JSON payload.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using JsonFx.Json;
using Ixvirex;

public partial class ClientData {

    /// <summary>
    /// Preloads the bundles a map needs, one bundle at a time. It first asks MapHelper.RefResLoader
    /// for the map's reference asset list and queues every non-empty path, then queues the map
    /// bundle itself last. For example, a list of three paths with mLoadedCount at 0 gives a queue
    /// of four bundles, and mLoadedCount ends at 4 if nothing cancels the loop.
    /// </summary>
    IEnumerator LoadCommonAssetBundles_co(STeamStart _data) {
        // Clears any earlier cancel request so that the loop below runs. com_match_cancel or
        // com_start_loading can set the flag again while the loop is waiting.
        mPreloadCancleFlag = false;
        Queue<string> tempBundleNames = new Queue<string>();
        // 處理 proto 裡面需要的材質, 這些材質放在 map_xxxx_ref 底下
        MapHelper.RefResLoader mapRefLoader = new MapHelper.RefResLoader();
        yield return StartCoroutine(mapRefLoader.Load_co(_data.map));
        List<string> list = mapRefLoader.AssetList;
        if (list != null && list.Count > 0) {
            // The scan begins at index mLoadedCount, which the dequeue loop below raises once per
            // bundle it starts. On a later call, the entries below that count are not queued
            // again.
            for (int i = mLoadedCount; i < list.Count; i++) {
                var path = list[i];
                if (!String.IsNullOrEmpty(path)) {
                    tempBundleNames.Enqueue(path);
                }
            }
        }
        // The ref bundle is only needed to read the asset list, so it is unloaded once the list
        // has been copied into the queue.
        var relPath = String.Format("map/{0}_ref", _data.map);
        AssetMan.Unload(relPath);

        // 把自己還沒 Load 到的 bundle 加到自己的 Queue 裏
        tempBundleNames.Enqueue(MapHelper.GetMapPath(_data.map));
        while (tempBundleNames.Count > 0) {
            // Each bundle load is started through Undead.StartCo and awaited before the next one
            // is dequeued, so at most one bundle loads at a time.
            Coroutine co = Undead.StartCo(LoadBundle_co(tempBundleNames.Dequeue()));
            mLoadedCount++;
            yield return co;
            // The flag is checked after each bundle has finished, so a cancel takes effect between
            // bundles and never partway through a load.
            if (mPreloadCancleFlag)
                break;
            yield return null;
        }

        yield return null;
    }

    /// <summary>
    /// Loads one bundle with AssetMan.Load and waits for it if it is still pending. Otherwise it
    /// yields a single frame, so a caller that yields on this coroutine always waits at least one
    /// frame.
    /// </summary>
    IEnumerator LoadBundle_co(string _path) {
        var bundle = AssetMan.Load(_path, false);
        if (!bundle.IsDone) {
            yield return bundle.Wait();
        } else {
            yield return null;
        }
    }

    /// <summary>
    /// Hides the lobby loading modal first, so that the error dialog shown by RetryGame is not
    /// covered.
    /// </summary>
    private void com_retry_game(string _data) {
        if (LobbyModal.IsExists) {
            LobbyModal.Instance.LoadingModal.Hide();
        }
        Undead.StartCo(RetryGame(_data));
    }


    /// <summary>
    /// Shows the server result through ErrorHandler and waits until the dialog is done. Only a
    /// failed result then navigates back.
    /// </summary>
    IEnumerator RetryGame(string _data) {
        var data = JsonTools.FromJson<SCommonResult>(_data);
        var errUnit = ErrorHandler.ShowError(data);
        yield return errUnit.Wait();
        if (!data.IsSucceed) {
            GlobalBack.OnBack();
        }
    }

    void com_match_start(string _data) {
        Undead.StartCo(MatchStartHandle_co(_data));
    }

    /// <summary>
    /// The room, game status, bullet collection and level-up state are replaced before the error
    /// dialog is awaited. Because of this, even a failed match start leaves fresh, empty state
    /// behind.
    /// </summary>
    IEnumerator MatchStartHandle_co(string _data) {
        var data = JsonTools.FromJson<SMatchStart>(_data);
        //重置房間
        GameRoom = new RoomData();
        //重置遊戲狀態
        GameStatus = new GameStatus();
        //重置遊戲子彈管理
        EntityBulletCollect = new Dictionary<int, EntityBulletUnit>();
        //重置升等狀態
        LevelUP = null;
        var errUnit = ErrorHandler.ShowError(data);
        yield return errUnit.Wait();

        if (data.IsSucceed) {
            GameRoom.GameMode = (GameMode) data.mode;
            GameRoom.Region = data.region;
            GoogleAnalyticsHelper.LogMatchStart(data.mode);

            if (data.item != null) {
                for (int i = 0; i < data.item.Length; i++) {
                    // Dictionary.Add throws if the server sends the same item_id twice in one
                    // message.
                    GameRoom.ItemDict.Add(data.item[i].item_id, data.item[i].item_num);
                }
            }

            // Single and tutorial modes fill in the room data locally, using rid 1 and a fixed
            // time limit: 180 seconds for single play and 9999 for the tutorial. Any other mode
            // leaves Rid, Map and Time for com_OLEH and com_start_loading to set.
            if (GameRoom.GameMode == GameMode.Single) {
                GameRoom.Rid = 1;
                GameRoom.SinglePlayInfo = SinglePlayHelper.CurrentData;
                GameRoom.Map = SinglePlayHelper.CurrentData.關卡地圖;
                GameRoom.Time = 180f;
                TeamInfo.Instance.Clear();
                SinglePlayHelper.ReadyToLoading();
            } else if (GameRoom.GameMode == GameMode.Tutorial) {
                GameRoom.Rid = 1;
                GameRoom.Map = "mp_2001";
                GameRoom.Time = 9999f;
                TeamInfo.Instance.Clear();
                SinglePlayHelper.ReadyToLoadingTutorialStage("ace");
            }
            ResetKD();

            #region GA紀錄多人遊戲狀態

            // The analytics screen name follows multi_play_times. A value from 1 to 5 gets its own
            // numbered name, and any other value, including 0, falls back to the unnumbered name.
            if (GameRoom.NetworkType == ClientType.OnlineGame) {
                switch (data.multi_play_times) {
                    case 1:
                        GoogleAnalyticsHelper.LogScreen("多人配桌成功1", string.Empty);
                        break;
                    case 2:
                        GoogleAnalyticsHelper.LogScreen("多人配桌成功2", string.Empty);
                        break;
                    case 3:
                        GoogleAnalyticsHelper.LogScreen("多人配桌成功3", string.Empty);
                        break;
                    case 4:
                        GoogleAnalyticsHelper.LogScreen("多人配桌成功4", string.Empty);
                        break;
                    case 5:
                        GoogleAnalyticsHelper.LogScreen("多人配桌成功5", string.Empty);
                        break;
                    default:
                        GoogleAnalyticsHelper.LogScreen("多人配桌成功", string.Empty);
                        break;
                }
            }

            #endregion
        } else {
            TeamInfo.Instance.Clear();
            LoggerBase<Dean>.Error("match_start 失敗 : ", data.err);
        }

        // Listeners are notified on both success and failure, so they must check data.IsSucceed
        // themselves.
        Socket_MatchStart(data);
    }

    void com_match_cancel(string _json) {
        SCommonResult data = JsonTools.FromJson<SCommonResult>(_json);
        ErrorHandler.ShowError(data);
        if (Socket_MatchCancel != null) {
            Socket_MatchCancel();
        }
        // Stops LoadCommonAssetBundles_co after the bundle it is currently loading.
        mPreloadCancleFlag = true;
    }

    void com_member_cancel(string _json) {
        SMemberCancel data = JsonTools.FromJson<SMemberCancel>(_json);
        ErrorHandler.ShowError(data);

        // For this error code the dialog is still shown, but the member-cancel listeners are not
        // notified.
        if (data.err == "E0129") {
            return;
        }

        if (Socket_MemberCancel != null) {
            Socket_MemberCancel(data);
        }
    }

    void com_waiting_cancel(string _json) {
        SCommonResult data = JsonTools.FromJson<SCommonResult>(_json);
        ErrorHandler.ShowError(data);
        if (Socket_WaitingCancel != null) {
            Socket_WaitingCancel(data.IsSucceed);
        }
    }

    /// <summary>
    /// Stores the rid the server assigns to this client, then replies with start_loading. If
    /// GameLogic is already initialised, the reply carries {"skip":1}; otherwise it is the bare
    /// command.
    /// </summary>
    void com_OLEH(string _data) {
        Hashtable response = MiniJSON.Decode(_data) as Hashtable;
        int rid = response["rid"].ToInt32();
        GameRoom.Rid = rid;
        LoggerBase<Dean>.WarningFormat("拿到自己的RID {0}", GameRoom.Rid);

        if (GameLogic.Inited) {
            var resp = new Hashtable();
            resp.Add("skip", 1);
            Ixvirex.Networking.NetworkManager.Instance.WriteSocket("start_loading " + MiniJSON.Encode(resp));
        } else {
            //告訴Server我要讀取了
            Ixvirex.Networking.NetworkManager.Instance.WriteSocket("start_loading");
        }
        InGameReLogin = false;
    }


    void com_start_loading(string _data) {
        // The server has started the real loading, so the map preload coroutine is told to stop
        // and the preloading map name is cleared.
        mPreloadCancleFlag = true;
        mPreloadingMap = string.Empty;
        Hashtable response = MiniJSON.Decode(_data) as Hashtable;
        float gameTime = response["gameTime"].ToSingle();
        string map = Tools.ToString(response["map"]);
        int mode = response["mode"].ToInt32();
        string gid = Tools.ToString(response["gid"]);
        Hashtable playersTable = response["players"].ToHashtable();
        ArrayList teamList = response["team"].ToArrayList();

        GameRoom.Time = gameTime;
        GameRoom.Gid = gid;
        GameRoom.Map = map;
        GameRoom.GameMode = (GameMode) mode;
        GoogleAnalyticsHelper.LogEvent("遊戲讀取", ((GameMode) mode).ToString(), map);
        // Role data must be parsed before team data, because ParseLoadingRoleTeamData only updates
        // rids that are already in LoadingRoleTable.
        ParseLoadingRoleData(playersTable);
        ParseLoadingRoleTeamData(teamList);

        // The scene switch comes last, so the loading scene finds GameRoom and LoadingRoleTable
        // already filled in.
        SceneSwitch.SwitchTo("GameLoading", null);
    }


    /// <summary>
    /// The payload maps rid strings to progress values. The keys are converted to ints to look up
    /// LoadingRoleTable, and the original string key is rebuilt to read each value.
    /// </summary>
    private void com_loading_progress(string _data) {
        Hashtable response = MiniJSON.Decode(_data) as Hashtable;
        int[] rid = response.Keys.OfType<string>().ToArray().ToInt32Array();
        for (int i = 0; i < rid.Length; i++) {
            // This client's own entry is skipped here. Rids that are not in the loading table are
            // ignored rather than added.
            if (GameRoom.Rid == rid[i]) {
                continue;
            }
            if (!GameRoom.LoadingRoleTable.ContainsKey(rid[i])) {
                continue;
            }
            var key = rid[i].ToString();
            GameRoom.LoadingRoleTable[rid[i]].Progress = response[key].ToSingle();
        }
    }

    /// <summary>
    /// The payload is not read; this handler only raises the transition callback.
    /// </summary>
    private void com_scene_transition(string _data) {
        Socket_SceneTransition();
    }


    private void com_player_info(string _data) {
        Hashtable response = MiniJSON.Decode(_data) as Hashtable;

        mIsServerNeedHitResult = response.GetBool("ccs");
        IsCheckEcho = response.GetBool("poke");
        // Starts the echo timer from the moment player info arrives.
        LastEchoTime = Time.time;

        GameChatDisable = response.GetBool("muteVoiceChat");
        TargetEffectActive = response.GetBool("target");

        ConnectionTrackingName = response.GetString("rq");

        //準備開打
        Countdown = response.GetSingle("countdown");

        if (UIManager.IsExists) {
            UIManager.Instance.BattleWarningUI.StartCountdownToGameBegin();
        }
        Hashtable roleInfo = response.GetHashtable("players");
        // RoleInfo is rebuilt before the team loop below, because that loop indexes RoleInfo by
        // rid.
        AnalysisRoleData(roleInfo);

        ArrayList team = response.GetArrayList("team");
        // The index of each inner list is used as the team number. For example, team [[3,5],[7]]
        // puts rids 3 and 5 in team 0 and rid 7 in team 1.
        for (int teamIndex = 0; teamIndex < team.Count; teamIndex++) {
            ArrayList teamList = team.GetArrayList(teamIndex);
            if (teamList == null) {
                continue;
            }

            foreach (object member in teamList) {
                if (member == null) {
                    continue;
                }
                int rid = member.ToInt32();
                // Every rid listed here must already be in RoleInfo, because the Dictionary
                // indexer throws for a missing key.
                GameRoom.RoleInfo[rid].Team = teamIndex;
            }
        }

        Hashtable friend = response.GetHashtable("friend");
        if (friend != null) {
            foreach (object rid in friend.Keys) {
                // Keys that cannot be read as an int turn into -1 and are skipped. So are empty
                // friend ids and rids with no RoleInfo entry.
                int id = rid.ToInt32Default(-1);
                if (id < 0) {
                    continue;
                }
                string fuid = Tools.ToString(friend[rid]);
                if (String.IsNullOrEmpty(fuid)) {
                    continue;
                }
                GameRoleData roleData = null;
                if (GameRoom.RoleInfo.TryGetValue(id, out roleData)) {
                    roleData.Fuid = fuid;
                }
            }
        }

        Socket_PlayerInfo();
    }

    private void com_game_begin(string _data) {
        SGameBegin data = JsonTools.FromJson<SGameBegin>(_data);
        // Uses the same 1 to 5 bucketing as the match-start analytics. Only the first game
        // additionally sends an AppsFlyer event.
        switch (data.multi_play_times) {
            case 1:
                GoogleAnalyticsHelper.LogScreen("多人遊戲場景1", "Game_Multi");
                AppsFlyerHelper.LogEvent("G1S", null);
                break;
            case 2:
                GoogleAnalyticsHelper.LogScreen("多人遊戲場景2", "Game_Multi");
                break;
            case 3:
                GoogleAnalyticsHelper.LogScreen("多人遊戲場景3", "Game_Multi");
                break;
            case 4:
                GoogleAnalyticsHelper.LogScreen("多人遊戲場景4", "Game_Multi");
                break;
            case 5:
                GoogleAnalyticsHelper.LogScreen("多人遊戲場景5", "Game_Multi");
                break;
            default:
                GoogleAnalyticsHelper.LogScreen("多人遊戲場景", "Game_Multi");
                break;
        }
        // The begin callback fires before the timer check, so listeners still run when TimeModel
        // is missing.
        Socket_GameBegin(data);
        if (StageTimer.TimeModel == null) {
            DebugHelper.LogException(new Exception("TimeModel is NULL!! [game_begin]"));
            return;
        }
        // Death match only unfreezes this client's own player and leaves the stage timer alone.
        // Every other mode resets the timer to the server's remainingTime and resumes it.
        switch (GameRoom.GameMode) {
            case GameMode.DeathMatch:
                if (CharacterStatus.IsExists) {
                    CharacterStatus.Instance.SetPlayerFreeze(GameRoom.Rid, false);
                }
                break;
            default:
                StageTimer.TimeModel.Reset(data.remainingTime);
                StageTimer.TimeModel.Resume();
                break;
        }
    }

    private void com_game_over(string _data) {
        if (!CharacterStatus.IsExists) {
            return;
        }

        // The remaining energy is truncated to int when it is stored as hp_keeping. If
        // CharacterStatus is absent, the early return above also skips Socket_GameEnd.
        Instance.GameStatus.hp_keeping = (int) CharacterStatus.Instance.GetPlayerEnergy(GameRoom.Rid, 0);

        Socket_GameEnd();
    }

    #region Role Data use

    /// <summary>
    /// Replaces GameRoom.RoleInfo with a new dictionary built from the players table. Every field
    /// list gets exactly one entry per role, except the two skill lists, which stay empty when the
    /// role has no skill key. If two entries share a rid, the later one overwrites the earlier.
    /// </summary>
    private void AnalysisRoleData(Hashtable _playersData) {
        GameRoom.RoleInfo = new Dictionary<int, GameRoleData>();
        foreach (System.Object data in _playersData.Values) {
            Hashtable roleData = data as Hashtable;

            GameRoleData roleInfo = new GameRoleData();
            int rid = roleData.GetInt("rid");

            roleInfo.NickName = roleData.GetString("name");
            roleInfo.Level = roleData.GetInt("level");


            // A missing stat value is stored as 0, so every stat list keeps one entry per role.
            roleInfo.HpNowList.Add(roleData["hp"] == null ? 0 : roleData["hp"].ToSingle());
            roleInfo.HpMaxList.Add(roleData["maxHP"] == null ? 0 : roleData["maxHP"].ToSingle());

            roleInfo.SpNowList.Add(roleData["sp"] == null ? 0 : roleData["sp"].ToSingle());
            roleInfo.SpMaxList.Add(roleData["maxSP"] == null ? 0 : roleData["maxSP"].ToSingle());

            roleInfo.GpNowList.Add(roleData["gp"] == null ? 0 : roleData["gp"].ToSingle());
            roleInfo.GpMaxList.Add(roleData["maxGP"] == null ? 0 : roleData["maxGP"].ToSingle());

            // The free_ prefix is removed, so a free role and the owned role share the same role
            // id.
            roleInfo.RoleList.Add(Tools.ToString(roleData["role"]).Replace("free_", string.Empty));
            roleInfo.SkinList.Add(Tools.ToString(roleData["skin"]));
            if (roleData["skill"] != null) {
                // 技能
                List<Hashtable> skill = roleData["skill"].ToList<Hashtable>();
                List<string> battleSkill = new List<string>();
                List<string> passiveSkill = new List<string>();
                // An entry with an active_id counts as a battle skill, and its skill_id is
                // ignored. An entry without one counts as passive only if it has a skill_id;
                // entries with neither id are dropped.
                for (int skillIndex = 0; skillIndex < skill.Count; skillIndex++) {
                    string activeSkillID = Tools.ToString(skill[skillIndex]["active_id"]);
                    if (!string.IsNullOrEmpty(activeSkillID)) {
                        battleSkill.Add(activeSkillID);
                    } else {
                        string passiveSkillID = Tools.ToString(skill[skillIndex]["skill_id"]);
                        if (!string.IsNullOrEmpty(passiveSkillID)) {
                            passiveSkill.Add(passiveSkillID);
                        }
                    }
                }
                roleInfo.BattleSkillList.Add(battleSkill);
                roleInfo.PassiveSkillList.Add(passiveSkill);
            }

            Hashtable weapon = roleData["weapon"].ToHashtable();
            Hashtable weaponExtra = weapon["extra"].ToHashtable();
            WeaponExtra extra = new WeaponExtra();
            extra.ItemID = Tools.ToString(weapon["itemID"]);
            // Each missing weapon extra falls back to a default: level 1, and 0 for every bonus.
            extra.Level = weaponExtra["level"] != null ? weaponExtra["level"].ToInt32() : 1;
            extra.ExDamage = weaponExtra["damage"] != null ? weaponExtra["damage"].ToSingle() : 0;
            extra.ExPenetrate = weaponExtra["penetrate"] != null ? weaponExtra["penetrate"].ToSingle() : 0;
            extra.ExCritical = weaponExtra["critical"] != null ? weaponExtra["critical"].ToSingle() : 0;
            extra.ExFireRate = weaponExtra["rate"] != null ? weaponExtra["rate"].ToSingle() : 0;
            extra.ExClip = weaponExtra["clip"] != null ? weaponExtra["clip"].ToInt32() : 0;
            extra.ExReloadSpeed = weaponExtra["reload"] != null ? weaponExtra["reload"].ToSingle() : 0;
            extra.ExPreheatTime = weaponExtra["preheat"] != null ? weaponExtra["preheat"].ToSingle() : 0;
            extra.ExBlastRange = weaponExtra["blast"] != null ? weaponExtra["blast"].ToSingle() : 0;

            roleInfo.WeaponList.Add(extra);

            roleInfo.Arm = roleData["arm"].ToInt32();
            roleInfo.FirePower = weapon["firePower"].ToSingle();

            if (GameRoom.RoleInfo.ContainsKey(rid)) {
                GameRoom.RoleInfo[rid] = roleInfo;
            } else {
                GameRoom.RoleInfo.Add(rid, roleInfo);
            }
        }
    }

    #region Parse Loading Data

    /// <summary>
    /// Rebuilds LoadingRoleTable from the start_loading players table. The table is cleared even
    /// when the payload is null, and null entries are skipped. Unlike AnalysisRoleData, the first
    /// entry for a duplicated rid is kept.
    /// </summary>
    private void ParseLoadingRoleData(Hashtable _playersData) {
        GameRoom.LoadingRoleTable.Clear();
        if (_playersData == null) {
            return;
        }

        foreach (System.Object data in _playersData.Values) {
            Hashtable dataParam = data.ToHashtable();
            if (dataParam == null) {
                continue;
            }

            LoadingRoleData playerData = new LoadingRoleData();

            playerData.Rid = dataParam["rid"].ToInt32();
            playerData.Name = Tools.ToString(dataParam["name"]);
            playerData.Role = Tools.ToString(dataParam["role"]).Replace("free_", string.Empty);
            playerData.Skin = Tools.ToString(dataParam["skin"]);
            playerData.PicURL = Tools.ToString(dataParam["picUrl"]);
            playerData.Record = dataParam["arm"].ToInt32();
            playerData.Level = dataParam["level"].ToInt32();

            var weaponTable = dataParam["weapon"].ToHashtable();
            playerData.Force = weaponTable["firePower"].ToSingle();
            playerData.Weapon = Tools.ToString(weaponTable["itemID"]);

            var extraTable = weaponTable["extra"].ToHashtable();
            playerData.WeaponLevel = extraTable["level"].ToInt32();

            // Every player starts at zero progress. PanelIndx -1 marks that no panel has been
            // assigned yet.
            playerData.Progress = 0;
            playerData.PanelIndx = -1;

            // Only a non-empty URL that contains http counts as a photo.
            playerData.HasPhoto = !String.IsNullOrEmpty(playerData.PicURL) && playerData.PicURL.Contains("http");

            if (!GameRoom.LoadingRoleTable.ContainsKey(playerData.Rid)) {
                GameRoom.LoadingRoleTable.Add(playerData.Rid, playerData);
            }
        }
    }

    /// <summary>
    /// Assigns team numbers by the index of each inner list, in the same way as com_player_info.
    /// Null teams and rids that are not in the loading table are skipped.
    /// </summary>
    private void ParseLoadingRoleTeamData(ArrayList _playersData) {
        if (_playersData == null) {
            return;
        }

        for (int team = 0; team < _playersData.Count; team++) {
            if (_playersData[team] == null) {
                continue;
            }

            ArrayList playersList = _playersData[team].ToArrayList();

            for (int playerIndex = 0; playerIndex < playersList.Count; playerIndex++) {
                int rid = playersList[playerIndex].ToInt32();

                if (GameRoom.LoadingRoleTable.ContainsKey(rid)) {
                    GameRoom.LoadingRoleTable[rid].Team = team;
                }
            }
        }
    }

    private void com_remainingTime(string _json) {
        var data = JsonTools.FromJson<SRemainingTime>(_json);
        ParseRemainingTime(data);
    }

    #endregion

    /// <summary>
    /// A failure is only logged; the lobby callback fires in either case.
    /// </summary>
    void com_backToLobby(string _json) {
        SCommonResult data = JsonTools.FromJson<SCommonResult>(_json);
        if (!data.IsSucceed) {
            DebugHelper.LogErrorFormat("backToLobby failed : {0}", _json);
        }
        Socket_BackToLobby();
    }

    #endregion

    #region OnSKill

    #region 收到Server指令

    /// <summary>
    /// Sends a skill use to the server. The position is packed as x, y, z and the rotation as x, y,
    /// z, w, the same order com_useSkill reads back.
    /// </summary>
    public void CUseSkill(Vector3 _pos, Quaternion _rot, string _skillID, int[] _targetRID) {
        var cUseSkill = new CUseSkill();
        cUseSkill.position = new float[3] {_pos.x, _pos.y, _pos.z};
        cUseSkill.orientation = new float[4] {_rot.x, _rot.y, _rot.z, _rot.w};
        cUseSkill.skillID = _skillID;
        cUseSkill.targetRID = _targetRID;
        Ixvirex.Networking.NetworkManager.Instance.WriteSocket("useSkill " + JsonWriter.Serialize(cUseSkill));
    }

    /// <summary>
    /// Handles the server's answer to a skill use. Nothing happens unless both SkillManager and
    /// CharacterStatus exist.
    /// </summary>
    void com_useSkill(string _data) {
        if (!SkillManager.IsExists || !CharacterStatus.IsExists) {
            return;
        }
        var useSkill = JsonTools.FromJson<SUseSkill>(_data);
        if (!string.IsNullOrEmpty(useSkill.err)) {
            // For the two listed codes the local cooldown is reset to 0, so the skill can be tried
            // again. Any other error is only reported as an exception.
            switch (useSkill.err) {
                case "E0151":
                    //無此技能
                    SkillManager.Instance.SetSkillCD(useSkill.skillID, 0);
                    DebugHelper.LogWarningFormat("com_useSkill Error [{0}] Skill [{1}]", useSkill.err, useSkill.skillID);
                    break;
                case "E0150":
                    //技能CD中
                    SkillManager.Instance.SetSkillCD(useSkill.skillID, 0);
                    DebugHelper.LogWarningFormat("com_useSkill Error [{0}] Skill [{1}]", useSkill.err, useSkill.skillID);
                    break;
                default:
                    DebugHelper.LogException(new Exception(
                        string.Format("com_useSkill Error [{0}] Skill [{1}]", useSkill.err, useSkill.skillID)));
                    break;
            }
            return;
        }



        var pos = new Vector3(useSkill.position[0], useSkill.position[1], useSkill.position[2]);
        var rotation = new Quaternion(useSkill.orientation[0], useSkill.orientation[1],
            useSkill.orientation[2], useSkill.orientation[3]);
        // IsServerObject false marks this as a skill the player used. com_skillObjectSpawn sets it
        // to true, and com_skillObjectDestroy depends on that flag.
        var useSkillData = new UseSkillData {
            User = useSkill.rid,
            SkItemID = useSkill.skillRID,
            Pos = pos,
            Rot = rotation,
            SkillID = useSkill.skillID,
            WeaponIndex = 0,
            IsServerObject = false,
            TargetRID = useSkill.targetRID
        };

        SkillManager.Instance.UseSkill(useSkillData);
    }

    /// <summary>
    /// Looks up the skill item by its server rid. An unknown rid, or a hitType other than 0, 1 or
    /// 2, is silently ignored.
    /// </summary>
    void com_skillTarget(string _data) {
        if (!SkillManager.IsExists) {
            return;
        }

        var data = JsonTools.FromJson<SSkillTarget>(_data);
        SkillItemBase skillItem;
        if (SkillManager.Instance.SkillItemCollect.TryGetValue(data.skillRID, out skillItem)) {
            switch (data.hitType) {
                case 0: // 沒有影響
                    SkillManager.Instance.SetSkillItemTarget_None(skillItem, (SkillType) skillItem.RawData.技能群組, data);
                    break;
                case 1: // 命中RID
                    SkillManager.Instance.SetSkillItemTarget_TargetRID(skillItem, (SkillType) skillItem.RawData.技能群組,
                        data);
                    break;
                case 2: // 如果沒有命中RID就命中地面
                    SkillManager.Instance.SetSkillItemTarget_Pos(skillItem, (SkillType) skillItem.RawData.技能群組, data);
                    break;
            }
        }
    }

    void com_skillState(string _data) {
        if (!SkillManager.IsExists) {
            return;
        }
        var data = JsonTools.FromJson<SSkillState>(_data);
        // The server's cooldown goes through TableTimeToSecend before it reaches SkillManager.
        SkillManager.Instance.SetSkillCD(data.skillID, data.cooldown.TableTimeToSecend());
    }

    void com_skillObjectSpawn(string _data) {
        if (!SkillManager.IsExists) {
            return;
        }
        var data = JsonTools.FromJson<SSkillObjectSpawn>(_data);
        var pos = new Vector3(data.position[0], data.position[1], data.position[2]);
        var rotation = new Quaternion(data.orientation[0], data.orientation[1], data.orientation[2],
            data.orientation[3]);
        var useSkillData = new UseSkillData {
            User = data.rid,
            SkItemID = data.objectRID,
            Pos = pos,
            Rot = rotation,
            SkillID = data.skillID,
            WeaponIndex = 0,
            IsServerObject = true,
            TargetRID = data.targetRID
        };

        SkillManager.Instance.UseSkill(useSkillData);
    }

    /// <summary>
    /// Only items created through com_skillObjectSpawn are destroyed, by setting their HP to 0.
    /// Other items are left alone with a warning. An id that is not found is only logged.
    /// </summary>
    void com_skillObjectDestroy(string _data) {
        if (!SkillManager.IsExists) {
            return;
        }
        var data = JsonTools.FromJson<SSkillObjectDestroy>(_data);
        SkillItemBase skillItem;
        if (SkillManager.Instance.SkillItemCollect.TryGetValue(data.objectRID, out skillItem)) {
            if (skillItem.IsServerObject) { //是由skillObjectSpawn產生的
                skillItem.SetHP(0);
            } else {
                LoggerBase<Dean>.WarningFormat("Server要我摧毀原本不是由skillObjectSpawn產生的SkillItem : {0}", data.objectRID);
            }
        } else {
            LoggerBase<Willy>.LogFormat("SkillItem {0} 已經摧毀", data.objectRID);
        }
    }

    void com_kill(string _data) {
        if (!CharacterStatus.IsExists) {
            return;
        }

        var data = JsonTools.FromJson<SKill>(_data);
        List<KillType> killTypes = new List<KillType>();
        bool assist = false;
        // An assist is shown only when the killer is someone other than this client.
        if (data.assist == 1 && data.who != GameRoom.Rid) {
            assist = true;
        }

        if (data.headshot == 1) {
            killTypes.Add(KillType.head_shot);
        } else {
            killTypes.Add(KillType.normal_kill);
        }
        if (data.firstBlood == 1) {
            killTypes.Add(KillType.first_blood);
        }
        // A serial value from 3 to 8 is cast directly to KillType and added after the head-shot or
        // normal entry. For example, serial 5 with firstBlood 1 gives [normal_kill, first_blood,
        // (KillType)5].
        if (data.serial <= 8 && data.serial >= 3) {
            killTypes.Add((KillType) data.serial);
        }
        if (data.terminated == 1) {
            killTypes.Add(KillType.shot_down);
        }
        // The death wait time is set before KillPlayer runs, so the kill handling sees the new
        // value.
        CharacterStatus.Instance.DieStayTime = data.timeout;
        CharacterStatus.Instance.KillPlayer(data.victim, data.who, killTypes.ToArray(), data.serial, assist);
    }

    /// <summary>
    /// Revives a player by marking them alive, setting HP and unfreezing them. It then sends the
    /// spawn pose to the player's network frame. A missing position falls back to the origin, and a
    /// missing orientation falls back to identity.
    /// </summary>
    void com_revive(string _data) {
        if (!CharacterStatus.IsExists) {
            return;
        }
        var data = JsonTools.FromJson<SRevive>(_data);
        CharacterStatus.Instance.SetAliveState(data.who, CharacterStatus.PlayerStatus.AliveState.ALIVE);
        CharacterStatus.Instance.SetPlayerHP(data.who, data.hp);
        CharacterStatus.Instance.SetPlayerFreeze(data.who, false);
        var pos = Vector3.zero;
        if (data.position != null) {
            pos = new Vector3(data.position[0], data.position[1], data.position[2]);
        }
        var rot = Quaternion.identity;
        if (data.orientation != null) {
            rot = new Quaternion(data.orientation[0], data.orientation[1], data.orientation[2],
                data.orientation[3]);
            // Any roll is removed and only pitch and yaw are kept. For example, euler (10, 90, 5)
            // becomes (10, 90, 0).
            if (rot.eulerAngles.z != 0f) {
                DebugHelper.LogWarningFormat("com_revive trying to set rotation to {0}", rot.eulerAngles);
                var r = rot.eulerAngles;
                r.z = 0f;
                rot.eulerAngles = r;
            }
        }


        var net = CharacterStatus.Instance.GetNetworkFrame(data.who);
        if (net != null) {
            net.SetEndPosition = pos;
            net.SetEndQuaternion = rot;
        }
    }

    /// <summary>
    /// Parses the score message into SScore and passes it on to ParseScore.
    /// </summary>
    void com_score(string _data) {
        var data = JsonTools.FromJson<SScore>(_data);
        ParseScore(data);
    }

    /// <summary>
    /// Parses the personal message into SPersonal and passes it on to ParseKD.
    /// </summary>
    void com_personal(string _data) {
        var data = JsonTools.FromJson<SPersonal>(_data);
        ParseKD(data);
    }

    #endregion




    #endregion
}
