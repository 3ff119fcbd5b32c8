using UnityEngine;
using UnityEngine.Serialization;
using System.Collections;
using System.Collections.Generic;
using Ixvirex;
using System;
using Ixvirex.Iap;
using Ixvirex.Networking;
using JsonFx.Json;
using System.Linq;
using static Ixvirex.Tools;

public partial class ClientData {

    #region Process Socket Message

    private void com_gameState(string _data) {
        var data = JsonTools.FromJson<SGameState>(_data);

        ParseRoleBuffData(data);
        ParseItemPoint(data.itemPoint, true);
        ParseKD(data.personal);
        ParseScore(data.score);
        ParseShelterData(data);
        ParsePlayer(data);
        ParseCapturePoint(data.capturePoint, data.capturePointState);
        ParseEscortModeState(data.escortTarget, data.escortState);
        ParseDeathModeData(data.points);

        if (data.remainingTime > 1f) {
            var rt = new SRemainingTime();
            rt.remainingTime = data.remainingTime;
            ParseRemainingTime(rt);
        }
    }

    void ParseShelterData(SGameState _data) {
        if (ZoneManager.Instance == null) {
            return;
        }

        if (_data.shelter == null) {
            return;
        }

        for (int i = 0; i < _data.shelter.Length; i++) {
            var unit = _data.shelter[i];
            ZoneManager.Instance.SetServerZoneID(unit.id, unit.rawID);

            if (ZoneManager.Instance.Table.ContainsKey(unit.id)) {
                ZoneManager.Instance.Table[unit.id].Durability = unit.hp;
            }

            CreateTestMapCube(string.Format("Server掩體 {0} ({1})", unit.id, unit.rawID),
                unit.position, unit.orientation, unit.dimensions);
        }
    }

    void ParseRoleBuffData(SGameState _data) {
        if (!BuffManager.IsExists || _data == null || _data.buff == null) {
            return;
        }

        for (int i = 0; i < _data.buff.Length; i++) {
            var buff = _data.buff[i];
            switch ((SBuff.BuffStatus)buff.status) {
                case SBuff.BuffStatus.On:
                case SBuff.BuffStatus.Immediate: {
                    BuffManager.Instance.RecvPlayerBuff(buff);
                    break;
                }
                case SBuff.BuffStatus.Off:
                default: {
                    BuffManager.Instance.ClosePlayerEffect(buff);
                    break;
                }
            }
        }
    }

    void ParseScore(SScore _data) {
        if (!UIManager.IsExists || _data.data == null || _data.data.Length == 0) {
            return;
        }

        GameScoreUI ui = UIManager.Instance.ScoreUI;

        bool isIdx = true;
        switch (GameRoom.GameMode) {
            case GameMode.DeathMatch: {
                    isIdx = false;
                    break;
                }
            default:
                isIdx = true;
                break;
        }

        for (int i = 0; i < _data.data.Length; i++) {
            var data = _data.data[i];
            ui.SetScore(i, data.score, isIdx);
        }
    }

    void ParsePlayer(SGameState _data) {
        if (!CharacterStatus.IsExists || _data.player == null) {
            return;
        }

        for (int i = 0; i < _data.player.Length; i++) {
            var player = _data.player[i];
            CharacterStatus.Instance.SetPlayerHP(player.who, player.hp);
            var reboundState = player.hp > 0 ? CharacterStatus.PlayerStatus.AliveState.ALIVE : CharacterStatus.PlayerStatus.AliveState.DIED;

            if (CharacterStatus.Instance.GetAliveState(player.who) != reboundState) {
                CharacterStatus.Instance.SetAliveState(player.who, reboundState);
            }

            var pos = Vector3.zero;
            if (player.position != null) {
                pos = new Vector3(player.position[0], player.position[1], player.position[2]);
            }

            var ang = 0f;
            if (player.orientation != null) {
                ang = player.orientation[0];
            }

            var networkFrame = CharacterStatus.Instance.GetNetworkFrame(player.who);
            if (networkFrame != null) {
                networkFrame.SetEndPosition = pos;
                networkFrame.SetEndQuaternion = Quaternion.Euler(new Vector3(0, ang * Mathf.Rad2Deg, 0));
            }
        }
    }

    void ParseCapturePoint(OccupyPointData _data, OccupyStateData _state) {
        if (_data != null && _data.id != 0) {
            Socket_CapturePoint(_data);
        }

        if (_state != null && _state.id != 0) {
            Socket_CapturePointState(_state);
        }
    }

    void ParseEscortModeState(EscortTargetData _data, EscortStateData _state) {
        if (_data != null) {
            Socket_EscortTarget(_data);
        }

        if (_state != null) {
            Socket_EscortState(_state);
        }
    }

    void ParseDeathModeData(BasePointData.PointData[] _data) {
        if (_data != null && _data.Length > 0) {
            var basePoint = new BasePointData();
            basePoint.points = _data;
            Socket_BasePoint(basePoint);
        }
    }

    void ParseKD(SPersonal _p) {
        if (_p == null || _p.data == null) {
            return;
        }

        for (int i = 0; i < _p.data.Length; i++) {
            SetPersonalKD(_p.data[i]);
        }
    }

    void SetPersonalKD(SPersonal.Data _data) {
        PlayerKD target;
        if (GameKD.TryGetValue(_data.who, out target)) {
            target.Kill = _data.kills;
            target.Die = _data.deaths;
            target.Assist = _data.assist;
            target.Medal = _data.medal;
            target.Score = _data.score;
            target.Capture = _data.capture;
            target.Destroy = _data.destroy;
        }
        else {
            GameRoleData data = null;
            GameRoom.RoleInfo.TryGetValue(_data.who, out data);
            if (data != null) {
                target = new PlayerKD(data, _data);
                GameKD.Add(_data.who, target);
            }
        }
    }

    void ParseRemainingTime(SRemainingTime _data) {
        StageTimer.TimeModel.Time = _data.remainingTime;
        Socket_RemainTime(_data);
    }

    public void ResetKD() {
        GameKD.Clear();
        ResultPanel.ClearKdCache();

        foreach (var it in Instance.GameRoom.RoleInfo) {
            GameKD.Add(it.Key, new PlayerKD(it.Value, it.Key, 0, 0, 0, 0, 0));
        }
    }

    private void com_battleMessage(string _data) {
        var data = JsonTools.FromJson<SMessage>(_data);
        if (!string.IsNullOrEmpty(data.msg)) {
            var localMsg = Localization.Get(data.msg);
           Socket_Message(localMsg);
        }
    }
    

    #endregion

    public IEnumerator UpdateDeviceLocation_co() {
        // Start to get location data if location is allowed and not in editor
        if (Application.isEditor) {
            yield break;
        }

#if ENABLE_DEBUG_LOG
        if (!PlayerPrefsManager.LocationActivated) {
            yield break;
        }
#endif
        // Stop re-trigger location task
        if (mIsLocating) {
            yield break;
        }

        mIsLocating = true;

        Location.Start();

        float timeout = Time.time + 20;
        while (Location.status != LocationServiceStatus.Running) {
            if (Time.time > timeout) {
                DebugHelper.LogWarning("Get Device Location Timed out");

                Location.Stop();
                mIsLocating = false;
                break;
            }

            yield return null;
        }

        if (Location.status != LocationServiceStatus.Running) {
            DebugHelper.LogWarningFormat("Start Location failed : {0}", Location.status);

            Location.Stop();
            mIsLocating = false;
            yield break;
        }

        DebugHelper.LogFormat("latitude: {0}, longitude: {1}, timestamp: {2}",
            Location.latitude, Location.longitude, Location.timestamp);

        Event_LocationUpdate();

        Location.Stop();
        mIsLocating = false;
    }

    #region client send hits
    public void SendHitInfo(int _shooterID, string _id, DamageSource _source, csHitCollection _hits, Vector3 _fromPos, Vector3 _hitPos, bool _isDistanceDecay = false) {
        if (GameRoom.NetworkType == ClientType.SinglePlayer) {
            return;
        }

        if (!mIsServerNeedHitResult) {
            return;
        }

        if (!GameLogic.IsMaintainByMine(_shooterID)) {
            return;
        }

        var victimRids = _hits.GetVictims();
        if (victimRids.Length == 0) {
            return;
        }

        var dic = new Hashtable();
        dic.Add("origin", new float[] { _fromPos.x, _fromPos.y, _fromPos.z });
        dic.Add("who", _shooterID);
        dic.Add("decline", _isDistanceDecay);

        if (_hitPos != _fromPos) {
            dic.Add("hitPosition", new float[] { _hitPos.x, _hitPos.y, _hitPos.z });
        }

        if (_source == default(DamageSource) || _source == DamageSource.Item) {
            dic.Add("item", _id);
        }
        else {
            dic.Add("skillID", _id);
        }

        dic.Add("hits", victimRids);
        NetworkManager.Instance.WriteSocket("hit " + MiniJSON.Encode(dic));
    }
    #endregion

    #region Version check
    public bool IsCheckEcho { get; private set; }
    public float LastEchoTime { get; private set; }
    public string ConnectionTrackingName { get; private set; } // 戰鬥伺服器的ServerName

    public float Countdown { get; set; }    // 強制 Timeout 用

    public void GameServerEcho() {
        LoggerBase<Dean>.Log("---Game Server Call---");
        LastEchoTime = Time.time;
    }
    #endregion

    #region Map Cube
    void CreateTestMapCube(string _name, float[] _pos, float[] _rot, float[] _scale) {
        // only create in editor
        if (!Application.isEditor) {
            return;
        }

        if (_pos != null && _rot != null && _scale != null) {
            var go = new GameObject(_name);
            var coll = go.AddComponent<BoxCollider>();
            coll.enabled = false;
            coll.isTrigger = true;

            var position = new Vector3(_pos[0], _pos[1], _pos[2]);
            var rotation = new Quaternion(_rot[0], _rot[1], _rot[2], _rot[3]);
            var size = new Vector3(_scale[0], _scale[1], _scale[2]);

            go.transform.position = position;
            go.transform.rotation = rotation;
            coll.size = size;
        }
    }
    #endregion

    #region InGame
    public bool InGameReLogin { get; private set; }

    public void InGameLogin() {
        if (!GameLogic.Inited || UIManager.Instance == null) {
            return;
        }

        string title = Localization.GetFormat("錯誤代碼/標題/{0}", "C0019");
        string body = Localization.GetFormat("錯誤代碼/{0}", "C0019");
        UIManager.Instance.MessageUI.BlockScreenMsg(GameMessageUI.emGameMsgType.Waiting, title, body, string.Empty, null, string.Empty, null, null);

        DebugHelper.LogFormat("InGame Login ... Connect to {0}", Param.Data.testServer);
        NetworkManager.Instance.Connect(Param.Data.testServer);
        InGameReLogin = true;
    }

    void CheckGameLoginBackToLobby() {
        if (InGameReLogin && GameLogic.Inited) {
            InGameReLogin = false;
            SceneSwitch.BackToLobby(LobbyPage.Main);
        }
    }
    #endregion

    #region Socket IO
    void SocketConnected() {
        Event_SocketConnected();
    }

    void SocketReconnectStart() {
        Event_SocketReconnectStart();
    }

    void SocketReconnected() {
        LastEchoTime = Time.time;
        Event_SocketReconnectResult(true);
    }

    void SocketDisconnect() {
        mResult = LoginResult.Unknown;
        Event_SocketReconnectResult(false);
    }

    void SocketStartConnect() {
        Event_SocketStartConnect();
    }
    #endregion

    #region handle battle result message
    void com_final(string _data) {
        Final = JsonTools.FromJson<SFinal>(_data);

        if (Final != null) {
            //紀錄時間戳
            Final.RecordReceivedTime();
            //紀錄與疊加玩家金流貨幣數據
            LogFinalDataToGA(Final);
            ParseKD(Final.personal);
        }

        Event_Final(Final);
    }
    #endregion

    #region handle rookie std result message
    void com_rookie_reward(string _data) {
        var data = JsonTools.FromJson<SRookieReward>(_data);

        if (data != null) {
            if (data.level_up != null) {
                RefreshBackpackFromRookieReward(data.level_up);
            }

            if (data.loser_gift != null) {
                RefreshBackpackFromRookieReward(data.loser_gift);
            }

            if (Socket_RookieReward != null) {
                Socket_RookieReward();
            }
        }
    }
    #endregion

    #region Log battle result to GA
    private void LogFinalDataToGA(SFinal _finalData) {
        //紀錄遊戲結算封包序號
        switch (_finalData.multi_play_times) {
            case 1:
                GoogleAnalyticsHelper.LogScreen("多人遊戲結算1", string.Empty);
                AppsFlyerHelper.LogEvent("G1F", null);
                break;
            case 2:
                GoogleAnalyticsHelper.LogScreen("多人遊戲結算2", string.Empty);
                break;
            case 3:
                GoogleAnalyticsHelper.LogScreen("多人遊戲結算3", string.Empty);
                break;
            case 4:
                GoogleAnalyticsHelper.LogScreen("多人遊戲結算4", string.Empty);
                break;
            case 5:
                GoogleAnalyticsHelper.LogScreen("多人遊戲結算5", string.Empty);
                break;
            default:
                GoogleAnalyticsHelper.LogScreen("多人遊戲結算", string.Empty);
                break;
        }


        //紀錄玩家此場遊戲中的疊加數據
        string roleTemplate = string.Empty;
        string labelName = null;
        long killCount = 0;
        long deathCount = 0;
        long assistCount = 0;
        long winCount = 0;

        switch (GameRoom.GameMode) {
            case GameMode.Assault:
                labelName = "殲滅擊殺紀錄";
                break;
            case GameMode.DoA:
                labelName = "對決擊殺紀錄";
                break;
            case GameMode.Occupy:
                labelName = "佔領擊殺紀錄";
                break;
        }

        if (!string.IsNullOrEmpty(labelName) && _finalData.personal != null && _finalData.personal.data != null) {
            foreach (var it in _finalData.personal.data) {
                if (it.who == GameRoom.Rid) {
                    roleTemplate = GameRoom.RoleInfo[it.who].RoleList[0];
                    killCount = it.kills;
                    deathCount = it.deaths;
                    assistCount = it.assist;
                }
            }

            foreach (var it in _finalData.teamResult){            
                if (it.team == GameRoom.RoleInfo[GameRoom.Rid].Team){
                    winCount = it.result;
                }            
            }
            GoogleAnalyticsHelper.LogEvent(labelName, roleTemplate, killCount, "擊殺");
            GoogleAnalyticsHelper.LogEvent(labelName, roleTemplate, deathCount, "死亡");
            GoogleAnalyticsHelper.LogEvent(labelName, roleTemplate, assistCount, "助攻");
            GoogleAnalyticsHelper.LogEvent(labelName, roleTemplate, winCount, "勝場");
        }
    }
    #endregion
    #region handle rookie reward backpack
    private void RefreshBackpackFromRookieReward(SRookieReward.Item[] _items) {
        for (int i = 0; i < _items.Length; i++) {
            var itemOne = _items[i];
            ItemData backpackData = null;

            if (Backpack.TryGetValue(itemOne.backpack_id, out backpackData)) {
                backpackData.AddCount(itemOne.num);
            }
            else {
                Data_Item itemData = null;

                if (Data.Item.TryGet(itemOne.item_id, out itemData)) {
                    var data = new BackpackUnit {
                        id = itemOne.backpack_id,
                        item_id = itemOne.item_id,
                        item_num = itemOne.num,
                        item_type = new int[] { itemData.道具類別 },
                        left_time = -1
                    };

                    backpackData = ItemData.CreateItemData(data);
                    backpackData.BackPackID = itemOne.backpack_id;
                    Backpack.Add(itemOne.backpack_id, backpackData);
                }
                else {
                    DebugHelper.LogWarningFormat("無對應item:{0}", itemOne.item_id);
                }
            }
        }
    }
    #endregion

    #region Game finish
    private void com_game_finish(string _data) {
        switch (Instance.GameRoom.GameMode) {
            case GameMode.Single: {
                    GameFinish = JsonTools.FromJson<SGameFinish>(_data);
                    Socket_GameFinish(GameFinish.result);
                    break;
                }
            default: {
                    break;
                }
        }
    }

    /// <summary>
    /// 戰鬥秒打的結算資訊
    /// </summary>
    /// <param name="_json"></param>
    private void com_game_sweep(string _json) {
        //---------只有 result 為成功才有以下欄位----
        //currency        #同結算界面，若有手機驗證複雜密碼獎勵則需將獎勵納入
        //user            #同結算界面
        //      new_user  #是否為新手，若為舊手後面一率為 0
        //balance         #戰後戰前的資訊，只有欄位都為 0 無變化
        //roles[]         #同結算界面
        //backpack[]      #同結算界面
        //battleMode      #同結算界面
        //stage           #同結算界面
        //level_up        #是否有升過等，只要有一個有升過等其他角色即使沒升也會有欄位存在，
        //若顯示則需一開始即更新 user 中的資料避免顯示錯誤。
        var dicGameSweep = JsonReader.Deserialize(_json) as Dictionary<string, object>;
        var sGameSweep = GameSweep = new SGameSweep();
        sGameSweep.FromDict(dicGameSweep);

        if (!sGameSweep.IsSucceed) {
            return;
        }

        UpdateRoles(sGameSweep.roles);         //更新角色資料
        UpdateBackpack(sGameSweep.backpack);   //更新玩家背包資料 note:一定要放在金流幣值更新之前，否則道具消耗會誤扣除，金流幣值同步必須放在最後
        UpdateStage(sGameSweep.stage);         //更新玩家關卡資料
        UpdateUser(sGameSweep.user);           //更新玩家數據
    }
    #endregion

    #region 每日任務:打完xx場升級
    private void com_level_up(string _json) {
        LevelUP = JsonTools.FromJson<SLevelUP>(_json);
    }
    #endregion

    #region Payment - IPP
    private void com_iapp_bill_plan(string _json) {
        var rawArray = JsonReader.Deserialize<List<object>>(_json);

        var productArray = new List<IProductDefinition>();

        if (rawArray != null) {
            for (int i = 0; i < rawArray.Count; i++) {
                var idStr = ObjectUtility.GetStringValue(rawArray, i);
                if (string.IsNullOrEmpty(idStr)) {
                    continue;
                }

                Data_Iap data;
                if (!Data.Iap.rawData.TryGetValue(idStr, out data) || data == null) {
                    continue;
                }

                var productDef = ProductDefinition.Create(data);
                productDef.Index = i.ToString();
                productArray.Add(productDef);
            }

            Event_iapp_bill_plan(1, productArray);
        }
        else {
            Event_iapp_bill_plan(-1, productArray);
        }
    }

    #region IOS
    private void com_ios_bill_pre(string _json) {
        var arry = JsonReader.Deserialize<List<object>>(_json);

        bool isSuccess = false;
        string message = string.Empty;

        if (arry != null) {
            isSuccess = ObjectUtility.GetIntValue(arry, 0) == 1;
            message = ObjectUtility.GetStringValue(arry, 1);
        }

        Event_ios_bill_pre(isSuccess, message);
    }

    private void com_ios_bill_done(string _json) {
        var arry = JsonReader.Deserialize<List<object>>(_json);

        bool isSuccess = false;
        string message = string.Empty;

        if (arry != null) {
            isSuccess = ObjectUtility.GetIntValue(arry, 0) == 1;
            message = ObjectUtility.GetStringValue(arry, 0);
        }

        Event_ios_bill_done(isSuccess, message);
    }

    private void com_ios_bill_fail(string _json) {
        DebugHelper.LogError("com_ios_bill_fail : " + _json);
        Event_ios_bill_fail(_json);
    }
    #endregion
    #endregion

    #region Round changed notify
    private void com_changeRound(string _data) {
        var data = JsonTools.FromJson<ChangeRoundData>(_data);
        if (data != null) {
            Socket_ChangeRound(data);
        }
    }
    #endregion

    #region Base point data
    private void com_basePoint(string _data) {
        var data = JsonTools.FromJson<BasePointData>(_data);
        if (data != null) {
            Socket_BasePoint(data);
        }
    }
    #endregion

    #region Escort mode
    private void com_escortTarget(string _data) {
        var data = JsonTools.FromJson<EscortTargetData>(_data);
        if (data != null) {
            Socket_EscortTarget(data);
        }
    }

    private void com_escortTargetState(string _data) {
        var data = JsonTools.FromJson<EscortStateData>(_data);
        if (data != null) {
            Socket_EscortState(data);
        }
    }

    private void com_escortSetObstacle(string _data) {
        var data = JsonTools.FromJson<EscortObstacleData>(_data);
        var unit = SpawnManager.Instance.SpawnUnit("effect/other_effect", "障礙物prefab", Vector3.zero, Quaternion.identity, null, 30f);
    }
    #endregion

    #region Occupy Point Data
    private void com_capturePoint(string _data) {
        var obj = JsonTools.FromJson<OccupyPointData>(_data);

        if (obj != null) {
            Socket_CapturePoint(obj);
        }
    }

    private void com_capturePointState(string _data) {
        var obj = JsonTools.FromJson<OccupyStateData>(_data);

        if (obj != null) {
            Socket_CapturePointState(obj);
        }
    }

    private void com_freezeTimer(string _data) {
        var obj = JsonTools.FromJson<OccupyFreezeStart>(_data);

        if (obj != null) {
            Socket_CaptureFreezeStart(obj);
        }
    }

    private void com_clearFreeze(string _data) {
        var obj = JsonTools.FromJson<OccupyFreezeEnd>(_data);

        if (obj != null) {
            Socket_CaptureFreezeEnd(obj);
        }
    }
    #endregion

    #region Rating System
    public bool NeedShowRatingDialog {
        get {
            return mNeedShowRatingDialog;
        }
    }

    public void CancelShowRatingDialog() {
        mNeedShowRatingDialog = false;
    }

    private void com_evaluation_notify(string value) {
        var sCommonResult = JsonTools.FromJson<SCommonResult>(value);

        if (sCommonResult.IsSucceed) {
            mNeedShowRatingDialog = true;
        }
    }

    private void RatingDialogButton_OnClick(int button) {
        mNeedShowRatingDialog = false;

        if (button == -1) {
            SocketRequestFactory.Create(SocketReqMode.Background, "evaluation_done").Send();
        }
    }
    #endregion

    #region 領取先行體驗兌換碼獎勵
    private void com_serial_code_to_reward(string _json) {
        var res = JsonTools.FromJson<Ixvirex.SSerial_code_to_reward>(_json);
        Event_serial_code_to_reward(res);
    }
    #endregion

    #region Variables
    public UserDataUnit UserData {
        get {
            return mUserData;
        }
    }

    public string UserName {
        get {
            return mUserData.name;
        }
    }

    public string InviteCode {
        get {
            return mUserData.invite_code;
        }
    }

    public int Diamond {
        get {
            return mUserData.Diamond;
        }
    }

    public int Gold {
        get {
            return mUserData.Gold;
        }
    }

    public int NameChangingTicket {
        get {
            return mUserData.NameChangingTicket;
        }
    }

    public int InviteCodeUsed {
        get {
            return mUserData.invite_code_used;
        }
    }

    public int IapFallback {
        get;
        private set;
    }

    /// <summary>
    /// 社群小圖紅點
    /// </summary>
    public bool IsCommunityNoticeOn {
        get {
            return UnreadMail > 0 || CompanyInviteRequest > 0 || WeaponMaterialGot > 0 || CanAskWeaponMaterial || FbData.InviteCount > 0;
        }
    }
    #endregion

    #region Game
    public VersionVerify.VerifyInfo AppVerifyInfo {
        get;
        set;
    }
    #endregion
    #region Role
    public System.Collections.Generic.Dictionary<string, RoleData> Roles {
        get {
            return mRoles;
        }
    }

    #endregion
    #region Item
    public Dictionary<string, ItemData> Backpack {
        get {
            return mBackpack;
        }
    }
    #endregion
    #region Stage
    public StageDataDictionary Stages {
        get {
            return mStages;
        }
    }
    #endregion
    #region Mail
    public Dictionary<uint, MailData> Mails {
        get {
            return mMails;
        }
    }
    #endregion
    #region Task
    public Dictionary<string, MissionData> Missions {
        get {
            return mMissions;
        }
    }
    #endregion
    #region Friend
    public Dictionary<string, FriendData> Friends {
        get {
            return mFriends;
        }
    }

    public Dictionary<string, FbFriendData> FbFriends {
        get {
            return mFbFriends;
        }
    }
    #endregion
    #region Settings
    public Dictionary<string, bool> Toggle {
        get {
            return mToggle;
        }
    }
    #endregion
    #region News
    public List<NewsData> News {
        get {
            return mNewsData;
        }
    }

    public List<NewsData> NewsV2 {
        get {
            return mNewsDataV2;
        }
    }
    #endregion
    #region Leaderboard
    public LeaderboardData Leaderboard {
        get {
            return mLeaderBoardData;
        }
    }
    #endregion
    #region Trial Role
    public Dictionary<string, RoleData> TrialRoles {
        get {
            return mTrialRoles;
        }
    }
    #endregion

    public RoleData BestRole {
        get {
            return Roles.Values.OrderByDescending(r => r.GetRoleFirePowerWithGun(r.GunData)).First();
        }
    }

    public List<RoleData> RolesByFirePower {
        get {
            return Roles.Values.OrderByDescending(r => r.GetRoleFirePowerWithGun(r.GunData)).ToList();
        }
    }

    public List<RoleData> RolesByExp {
        get {
            return Roles.Values.OrderByDescending(r => r.Exp)
                .ThenByDescending(r => r.GetRoleFirePowerWithGun(r.GunData)).ToList();
        }
    }
    #region Server Time
    public TimeSpan ServerTimeSpan {
        get {
            return mServerTimeSpan;
        }
    }

    public double NowUnixTime {
        get {
            return Utility.GetUnixTime(DateTime.UtcNow) - mServerTimeSpan.TotalSeconds;
        }
    }
    #endregion

    #region Getter
    public ItemData GetItemDataInBackpack(string itemID) {
        foreach (var it in mBackpack) {
            if (string.Equals(it.Value.Id, itemID)) {
                return it.Value;
            }
        }
        return null;
    }

    public int GetItemCountInBackpack(string id, string ignore_backpack = null) {
        int count = 0;
        if (!string.IsNullOrEmpty(id)) {
            foreach(var it in mBackpack) {
                if (string.Equals(it.Value.Id, id)) {
                    if(!string.IsNullOrEmpty(ignore_backpack) && it.Key.Equals(ignore_backpack)) {
                        continue;
                    }
                    count += it.Value.Count;
                }
            }
        }
        return count;
    }

    public List<string> FindItemInBackpack(string id) {
        List<string> itemIDs = new List<string>();
        if (!string.IsNullOrEmpty(id)) {
            foreach(var it in mBackpack) {
                if (string.Equals(it.Value.Id, id)) {
                    itemIDs.Add(it.Key);
                }
            }
        }
        return itemIDs;
    }

    public List<string> GetItemInBackpackWithType(int type) {
        List<string> ret = new List<string>();
        foreach (var item in mBackpack) {
            if (item.Value.Type == type) {
                ret.Add(item.Key);
            }
        }
        return ret;
    }

    public List<string> GetWeaponsInBackpackWithType(int type) {
        List<string> ret = new List<string>();
        foreach (var item in mBackpack) {
            if(item.Value.Type == 11) {
                var weaponItem = item.Value as WeaponItem;
                if (weaponItem != null && weaponItem.WeaponType == type) {
                    ret.Add(item.Key);
                }
            }
        }
        return ret;
    }

    public ItemData GetItemInBackpack(string backpackId) {
        ItemData item = null;
        mBackpack.TryGetValue(backpackId, out item);
        return item;
    }
    #endregion
}
