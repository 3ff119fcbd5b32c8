/*
 * Holds the lobby lookups (backpack items, roles, friends, toggles) and the handlers for the
 * server's replies to lobby, shop, mission and chat commands. Most handlers parse the reply with
 * JsonReader into a dictionary and treat a "result" of 1 as success. On success they write into
 * shared state (mBackpack, mRoles, mUserData) through UpdateBackpack, UpdateMoney and the RoleData
 * or WeaponItem helpers; on failure most show the "err" code through ErrorHandler. Most then raise
 * a Socket_ event with the result so screens can react after the state has changed. Several hide
 * the lobby loading modal first, so it closes whether or not the call succeeded.
 */
using System;
using System.Collections.Generic;
using System.Text;
using JsonFx.Json;
using Ixvirex;
using System.Linq;

public partial class ClientData
{
    /// <summary>
    /// 查詢玩家背包道具
    /// </summary>
    /// <param name="_itemID">道具編號</param>
    /// <returns>存在回傳資料、不存在為null</returns>
    public ItemData GetItemDataByID(string _itemID)
    {
        // Linear scan over every backpack entry, so cost grows with backpack size. It matches on
        // each item's Id property, not on the dictionary key, and returns the first match; a null
        // _itemID matches nothing and yields null.
        foreach (ItemData data in mBackpack.Values)
        {
            if (data.Id.Equals(_itemID)) {
                return data;
            }
        }
        return null;
    }

    public List<string> GetWeaponsInBackpack()
    {
        var ids = new List<string>();

        foreach (var item in mBackpack)
        {
            // Both checks must pass: the Type code must be Weapon and the object must really be a
            // WeaponItem. The list holds backpack dictionary keys, not the items' Id values.
            if (item.Value.Type == (int)ItemDataType.Weapon && item.Value is WeaponItem)
            {
                ids.Add(item.Key);
            }
        }

        return ids;
    }


    public RewardType GetRewardType(string _itemID)
    {
        // A null or empty id is rejected with a warning before the switch, so callers get None
        // rather than a failed table lookup.
        if (string.IsNullOrEmpty(_itemID))
        {
            DebugHelper.LogWarning("itemID不存在");
            return RewardType.None;
        }

        // Currency ids are fixed strings, and "gamoney" and "gold" both map to Gold. Any other id
        // is looked up in the item table: "gold" gives Gold, a table item whose category is Weapon
        // gives Gun, any other table item gives Item, and an id absent from the table gives None.
        switch (_itemID)
        {
            case "diamond":
                return RewardType.Diamond;
            case "gamoney":
            case "gold":
                return RewardType.Gold;
            default:
                var data_item = default(Data_Item);
                if (Data.Item.TryGet(_itemID, out data_item))
                {
                    if (data_item.道具類別 == (int)ItemDataType.Weapon) return RewardType.Gun;

                    return RewardType.Item;
                }
                return RewardType.None;
        }
    }

    public WeaponItem GetRoleEquipedGun(string charName)
    {
        RoleData rData;
        // Null when the character is not in the owned roles; trial roles are not searched here,
        // unlike in GetRoleData.
        if (mRoles.TryGetValue(charName, out rData)) {
            return rData.GunData;
        }
        return null;
    }
    
    /// <summary>
    /// 透過角色名稱查詢取得角色資料
    /// </summary>
    /// <param name="roleName">角色名稱</param>
    /// <returns>角色存在回傳角色資料，不存在回傳null</returns>
    public RoleData GetRoleData(string roleName) {
        // Three lookups in order: owned roles, then trial roles, then the character table.
        RoleData data = null;
        if (mRoles.ContainsKey(roleName)) {
            data = mRoles[roleName];
        } else if (roleName.Contains("free") && mTrialRoles.ContainsKey(roleName)) {
            data = mTrialRoles[roleName];
        } else {
            // 嘗試用名稱尋找條件滿足但未進行捨扣的角色，產生psuedo的角色資料返回
            foreach (var pair in Data.Character.rawData) {
                if (pair.Value.名稱.Equals(roleName)) {
                    data = RoleData.GenerateMockRole(pair.Value);
                    break;
                }
            }
        }  

        // Null only when all three lookups failed; the miss is logged and null is still returned.
        if (data == null) {
            DebugHelper.Log("找不到角色資料: " + roleName);
        }        
        return data;
    }

    public bool InFriendListByName(string _name)
    {
        // Linear scan over the friend list; string == is an exact, case-sensitive comparison, so a
        // name differing only in case is not found.
        foreach (FriendData data in Friends.Values)
        {
            if (data.Name == _name) { return true; }
        }
        return false;
    }

    public bool InFriendListByUID(string _uid)
    {
        // Same linear scan as the name check, keyed on UId instead.
        foreach (FriendData data in Friends.Values)
        {
            if (data.UId == _uid) { return true;}
        }
        return false;
    }


    public bool IsToggle(string _key, bool _defaultActive = true)
    {
        // A key that was never set falls back to _defaultActive, which is true unless the caller
        // passes false.
        if (mToggle.ContainsKey(_key)) { return mToggle[_key]; }
        else { return _defaultActive; }
    }


    /// <summary>
    /// Empties the per-player lobby collections and user data. mTrialRoles, Friends and mToggle are
    /// left as they are.
    /// </summary>
    void ClearLobbyData()
    {
        mRoles.Clear();
        mBackpack.Clear();
        mStages.Clear();
        mMallItems.Clear();
        mMails.Clear();
        mNewsData.Clear();
        mUserData.Clear();
        mNewsDataV2.Clear();
    }

    void com_get_player_initial_data(string value)
    {
        // Logs the whole raw reply before parsing.
        DebugHelper.Log(value);
        var json = JsonReader.Deserialize(value) as Dictionary<string, object>;
        // Stays 0 when the reply cannot be parsed; only a refresh result of 1 moves mResult to
        // PlayerDataReceived.
        int result = 0;
        if (json != null)
        {
            result = RefreshByGetPlayerInitialData(json);
            if (result == 1)
            {
                mResult = LoginResult.PlayerDataReceived;
            }
        }
        if(Socket_GetPlayerInitialData != null)
        {
            // Listeners are told the refresh result even when it is 0, so they can react to a
            // failed load.
            Socket_GetPlayerInitialData(result);
        }

        // These two background requests go out whether or not the initial data parsed.
        SocketRequestFactory.Create(SocketReqMode.Background, "do_guestID_info []").Send();
        SocketRequestFactory.Create(SocketReqMode.Background, "get_fb_notify_invite").Send();
        // Any team information is cleared after the player data is loaded.
        if (SingletonBase<TeamInfo>.Instance != null) { SingletonBase<TeamInfo>.Instance.Clear(); }
        CheckGameLoginBackToLobby();
    }

    void com_news(string value)
    {
        var json = JsonReader.Deserialize(value) as Dictionary<string, object>;
        int result = 0;
        if(json != null)
        {
            // Result stays 0 when the reply is not a JSON object; otherwise it is whatever
            // RefreshNews reports.
            result = RefreshNews(json);
        }
        if(Socket_News != null)
        {
            Socket_News(result);
        }
    }

    void com_news_v2(string value)
    {
        var json = JsonReader.Deserialize(value) as Dictionary<string, object>;
        int result = 0;
        if (json != null)
        {
            // Same flow as com_news, but the data goes through RefreshNewsV2 and the Socket_NewsV2
            // event.
            result = RefreshNewsV2(json);
        }
        if (Socket_NewsV2 != null)
        {
            Socket_NewsV2(result);
        }
    }

    void com_equip_weapon(string value)
    {
        // Hidden before parsing, so the loading modal closes even when the equip fails.
        LobbyModal.Instance.LoadingModal.Hide();
        var json = JsonReader.Deserialize(value) as Dictionary<string, object>;
        int result = 0;
        if(json != null)
        {
            result = ObjectUtility.GetIntValue(json, "result");
            if (result == 1)
            {
                string equiped = ObjectUtility.GetStringValue(json, "equiped");
                string unequip = ObjectUtility.GetStringValue(json, "unequip");
                string role = ObjectUtility.GetStringValue(json, "role");
                // Both sides are updated: the weapon records first, then the role's equipped gun,
                // using the equipped id, the removed id and the role from the reply.
                WeaponItem.EquipWeapon(equiped, unequip, role);
                RoleData.EquipWeapon(role, equiped);
            }
            else
            {
                ErrorHandler.ShowError(json.GetString("err"));
            }
        }
        if(Socket_EquipWeapon != null)
        {
            // Receives 1 on success, the server's failure code otherwise, or 0 when the reply
            // could not be parsed.
            Socket_EquipWeapon(result);
        }
    }

    void com_change_skin(string value)
    {
        LobbyModal.Instance.LoadingModal.Hide();
        var json = JsonReader.Deserialize(value) as Dictionary<string, object>;
        int result = 0;
        if (json != null)
        {
            result = ObjectUtility.GetIntValue(json, "result");
            if (result == 1)
            {
                string roleID = ObjectUtility.GetStringValue(json, "role");
                string skinID = ObjectUtility.GetStringValue(json, "id");
                // On failure nothing is shown to the player here; listeners must use the result.
                RoleData.ChangeSkin(roleID, skinID);
            }
        }
        if (Socket_ChangeSkin != null) {
            // Both events fire even when the change failed; Socket_RoleSkinChange carries no
            // result.
            Socket_ChangeSkin(result);
        }
        if (Socket_RoleSkinChange != null) {
            Socket_RoleSkinChange();
        }
    }
    
    /// <summary>
    /// 強化武器或道具
    /// </summary>
    void com_enhance(string value)
    {
        var json = JsonReader.Deserialize(value) as Dictionary<string, object>;
        int result = 0;
        string id = string.Empty;
        if (json != null)
        {
            result = ObjectUtility.GetIntValue(json, "result");
            if (result == 1)
            {
                // The backpack and the money are each updated only when the reply contains them,
                // and their update events fire only in that case.
                var backpack_json = (Dictionary<string, object>)ObjectUtility.GetDictionaryValue(json, "backpack");
                if (backpack_json != null)
                {
                    UpdateBackpack(backpack_json);
                    if (OnBackpackUpdate != null) { OnBackpackUpdate(); }
                }

                var money = (List<object>)ObjectUtility.GetListValue(json, "money");
                if (money != null)
                {
                    mUserData.UpdateMoney(money);
                    if (OnMoneyUpdated != null) { OnMoneyUpdated(); }
                }
            }
        }
        // Raised for success and failure alike; a failure here shows no error, so listeners have
        // to check the result.
        if (Socket_Enhance != null) { Socket_Enhance(result, id); }
    }

    void com_reinforce(string value)
    {
        var json = JsonReader.Deserialize(value) as Dictionary<string, object>;
        int result = 0;
        string id = string.Empty;
        if (json != null)
        {
            result = ObjectUtility.GetIntValue(json, "result");
            if (result == 1)
            {
                // json is replaced by the "backpack" sub-object before UpdateBackpack; no backpack
                // update event is raised here.
                json = ObjectUtility.GetDictionaryValue(json, "backpack");
                UpdateBackpack(json);
            }
            else
            {
                ErrorHandler.ShowError(json.GetString("err"));
            }
        }
        if (Socket_ReinForce != null) { Socket_ReinForce(result, id); }
    }

    void com_upgrade(string value)
    {
        LobbyModal.Instance.LoadingModal.Hide();
        var json = JsonReader.Deserialize(value) as Dictionary<string, object>;
        int result = 0;
        string id = string.Empty;
        if (json != null)
        {
            result = ObjectUtility.GetIntValue(json, "result");
            if(result == 1)
            {
                // Both the backpack and the money are read from the reply on success.
                UpdateBackpack((Dictionary<string, object>)ObjectUtility.GetDictionaryValue(json, "backpack"));
                mUserData.UpdateMoney((List<object>)ObjectUtility.GetListValue(json, "money"));
            }
            else
            {
                ErrorHandler.ShowError(json.GetString("err"));
            }
        }
        if (Socket_Upgrade != null) { Socket_Upgrade(result, id); }
    }

    void com_trigger_weapon_lock(string value)
    {
        LobbyModal.Instance.LoadingModal.Hide();
        var json = JsonReader.Deserialize(value) as Dictionary<string, object>;
        int result = 0;
        if(json != null)
        {
            result = ObjectUtility.GetIntValue(json, "result");
            if(result == 1)
            {
                // The backpack section of the reply carries the new lock state.
                UpdateBackpack((Dictionary<string, object>)ObjectUtility.GetDictionaryValue(json, "backpack"));
            }
            else
            {
                ErrorHandler.ShowError(json.GetString("err"));
            }
        }
        if(Socket_TriggerWeaponLock != null)
        {
            Socket_TriggerWeaponLock(result);
        }
    }

    void com_weapon_cbuy_info(string value)
    {
        var json = JsonReader.Deserialize(value) as Dictionary<string, object>;
        int result = 0;
        string err = string.Empty;
        // Starts empty so listeners get an empty list, not null, on failure or an unreadable
        // reply.
        var infos = new List<RenewWeaponData.WeaponBuyInfo>();
        if (json != null)
        {
            result = ObjectUtility.GetIntValue(json, "result");
            if (result == 1)
            {
                // The buy options come from the reply's "continue_info" list.
                infos = RenewWeaponData.DecodeBuyInfos((List<object>)ObjectUtility.GetListValue(json, "continue_info"));
            }
            else
            {
                ErrorHandler.ShowError(json.GetString("err"));
            }
        }
        if(Socket_RenewWeaponInfo != null)
        {
            Socket_RenewWeaponInfo(Tools.ToBoolean(result), err, infos);
        }
    }

    void com_weapon_cbuy(string value)
    {
        var json = JsonReader.Deserialize(value) as Dictionary<string, object>;
        int result = 0;
        string err = string.Empty;
        if(json != null)
        {
            result = ObjectUtility.GetIntValue(json, "result");
            if (result == 1)
            {
                // The money is updated before the backpack.
                mUserData.UpdateMoney((List<object>)ObjectUtility.GetListValue(json, "money"));
                UpdateBackpack((Dictionary<string, object>)ObjectUtility.GetDictionaryValue(json, "backpack"));
            }
            else
            {
                ErrorHandler.ShowError(json.GetString("err"));
            }
        }

        if (Socket_RenewWeapon != null)
        {
            Socket_RenewWeapon(Tools.ToBoolean(result), err);
        }
    }

    void com_upgrade_skill(string value)
    {
        var json = JsonReader.Deserialize(value) as Dictionary<string, object>;
        int result = 0;
        string err = string.Empty;
        if(json != null)
        {
            result = ObjectUtility.GetIntValue(json, "result");
            if(result == 1)
            {
                mUserData.UpdateMoney((List<object>)ObjectUtility.GetListValue(json, "money"));
                // json now refers to the "roles" sub-object. Each key is looked up in the owned
                // roles, and entries for roles the player does not own, or whose value is not an
                // object, are skipped.
                json = (Dictionary<string, object>)ObjectUtility.GetDictionaryValue(json, "roles");
                if (json != null)
                {
                    RoleData role;
                    Dictionary<string, object> skill;
                    foreach (var node in json)
                    {
                        skill = node.Value as Dictionary<string, object>;
                        if(mRoles.TryGetValue(node.Key, out role) && skill != null)
                        {
                            role.RefreshSkill(skill);
                        }
                    }
                }
            }
            else
            {
                // err is set inside the call, so listeners receive the same error code that is
                // shown.
                ErrorHandler.ShowError(err = json.GetString("err"));
            }
        }
        if (Socket_UpgradeSkill != null)
        {
            Socket_UpgradeSkill(result, err);
        }
    }

    void com_sell_item(string value)
    {
        LobbyModal.Instance.LoadingModal.Hide();
        var json = JsonReader.Deserialize(value) as Dictionary<string, object>;
        if (json != null)
        {
            if (ObjectUtility.GetIntValue(json, "result") == 1)
            {
                mUserData.UpdateMoney((List<object>)ObjectUtility.GetListValue(json, "money"));
                UpdateBackpack((Dictionary<string, object>)ObjectUtility.GetDictionaryValue(json, "backpack"));
                // Raised only on success; a failed sale shows the error and raises no event.
                if (Socket_SellItem != null) { Socket_SellItem(); }
            }
            else
            {
                ErrorHandler.ShowError(json.GetString("err"));
            }
        }
    }

    void com_buy_stamina_ask(string value)
    {
        // Handles the first step of the stamina purchase: the server quotes the price without
        // buying anything.
        Ixvirex.UI.RequestBase.HideUI();
        var json = JsonReader.Deserialize(value) as Dictionary<string, object>;
        if (json != null)
        {
            if (ObjectUtility.GetIntValue(json, "result") == 1)
            {
                int cost = ObjectUtility.GetIntValue(json, "cost");
                int recover = ObjectUtility.GetIntValue(json, "recover");
                // The confirm dialog shows the quoted diamond cost and the stamina restored.
                LobbyModal.Instance.EnergyDialogPanel.Show(Ixvirex.UI.Lobby.EnergyDialog.emEnergyDialog.ConfirmBuy, cost, recover);
            }
            else
            {
                string err = json.GetString("err");
                ErrorHandler.ShowError(err);
            }
        }
    }

    void com_buy_stamina(string value)
    {
        LobbyModal.Instance.LoadingModal.Hide();
        var json = JsonReader.Deserialize(value) as Dictionary<string, object>;
        if (json != null)
        {
            if (ObjectUtility.GetIntValue(json, "result") == 1)
            {
                // Stamina and money both come from the reply; this goes through the UserData
                // member, not mUserData.
                UserData.UpdateStamina((List<object>)ObjectUtility.GetListValue(json, "stamina"));
                UserData.UpdateMoney((List<object>)ObjectUtility.GetListValue(json, "money"));
            }
            else
            {
                var err = json.GetString("err");
                // E0014 gets its own stamina dialog; any other code goes to the generic error
                // display.
                if (err == "E0014") { LobbyModal.Instance.EnergyDialogPanel.Show(Ixvirex.UI.Lobby.EnergyDialog.emEnergyDialog.E0014); }
                else                { ErrorHandler.ShowError(err); }
            }
        }
    }

    void com_buy_gamoney_ask(string value)
    {
        var json = JsonReader.Deserialize(value) as Dictionary<string, object>;
        // Starts at -1 so listeners can tell an unreadable reply, which arrives as -1, 0, 0 and
        // "", from a failure the server reported.
        int result = -1;
        int gamoney = 0;
        int diamond = 0;
        string err = string.Empty;
        if (json != null)
        {
            result = ObjectUtility.GetIntValue(json, "result");
            if (result == 1)
            {
                gamoney = ObjectUtility.GetIntValue(json, "get_gamoney");
                diamond = ObjectUtility.GetIntValue(json, "diamond_cost");
            }
            else
            {
                // The error is passed to listeners and not shown here, leaving the display to
                // them.
                err = ObjectUtility.GetStringValue(json, "err");
            }
        }
        if (Socket_BuyGaMoneyAsk != null)
        {
            Socket_BuyGaMoneyAsk(result, gamoney, diamond, err);
        }
    }

    void com_wallet(string value)
    {
        Dictionary<string, object> json = JsonReader.Deserialize(value) as Dictionary<string, object>;
        if (json != null)
        {
            if (ObjectUtility.GetIntValue(json, "result") == 1)
            {
                List<object> money_json = (List<object>)ObjectUtility.GetListValue(json, "money");
                // Updates money only; no event is raised and a failure is ignored.
                if (money_json != null) { mUserData.UpdateMoney(money_json); }
            }
        }
    }
    /// <summary>
    /// 購買金幣
    /// </summary>
    void com_buy_gamoney(string value)
    {
        var json = JsonReader.Deserialize(value) as Dictionary<string, object>;
        // -1 marks an unreadable reply, as in com_buy_gamoney_ask.
        int result = -1;
        string err = string.Empty;
        if (json != null)
        {
            result = ObjectUtility.GetIntValue(json, "result");
            if (result == 1)
            {
                List<object> money_json = (List<object>)ObjectUtility.GetListValue(json, "money");
                if (money_json != null) { mUserData.UpdateMoney(money_json); }
            }
        }
        if (Socket_BuyGaMoney != null)
        {
            Socket_BuyGaMoney(result, err);
        }
    }

    void com_random_name(string value)
    {
        var json = JsonReader.Deserialize(value) as Dictionary<string, object>;
        if (json != null)
        {
            if (ObjectUtility.GetIntValue(json, "result") == 1)
            {
                List<object> name_list = (List<object>)ObjectUtility.GetListValue(json, "name");
                List<string> list = new List<string>();
                for (int i = 0; i < name_list.Count; i++)
                {
                    // Each entry is converted with Tools.ToString, so non-string values still give
                    // name strings.
                    list.Add(Tools.ToString(name_list[i]));
                }
                Socket_RandomName(list);
            }
            else
            {
                // On failure the generic E0108 error is shown and an empty list is sent, so a
                // listener always gets a reply.
                ErrorHandler.ShowError("E0108");
                Socket_RandomName(new List<string>());
            }
        }
    }

    void com_rename(string value)
    {
        Ixvirex.UI.RequestBase.HideUI();
        // Parsed into a typed SRename object, not a dictionary.
        var json = JsonTools.FromJson<SRename>(value);
        if (json.IsSucceed)
        {
            UserData.name = json.name;
            // The money array is copied into a List<object> because UpdateMoney takes that type;
            // it is applied only when the array has at least three entries.
            if (json.money != null && json.money.Length >= 3)
            {
                List<object> moneys = new List<object>();
                for (int i = 0; i < json.money.Length; i++)
                {
                    moneys.Add(json.money[i]);
                }
                mUserData.UpdateMoney(moneys);
            }
        }
        else
        {
            ErrorHandler.ShowError(json);
        }
        // Listeners get only the success flag.
        if(Socket_Named != null) { Socket_Named(json.IsSucceed); }
    }

    /// <summary>
    /// 輸入邀請碼
    /// </summary>
    /// <param name="value">[Key]err, [key]result, [key]money</param>
    void com_input_invite_code(string value)
    {
        var json = JsonReader.Deserialize(value) as Dictionary<string, object>;
        var info = new SInputInviteCode();
        // SInputInviteCode reads the result, the error and the currencies from the dictionary
        // itself.
        info.FromDict(json);
        if (info.IsSucceed)
        {
            // On success an analytics event is logged and then the decoded currencies are applied.
            GoogleAnalyticsHelper.LogEvent("任務成效追蹤", "被邀請者領取獎勵");
            mUserData.UpdateMoney(info.DecodedCurrencys);
        }
        else
        {
            ErrorHandler.ShowError(info.err);
        }
        if (Socket_InputInviteCode != null)
        {
            // Listeners receive the whole parsed object, not just the result.
            Socket_InputInviteCode(info);
        }
    }
    void com_set_tutorial(string value)
    {
        var json = JsonReader.Deserialize(value) as Dictionary<string, object>;
        if (json != null)
        {
            if (ObjectUtility.GetIntValue(json, "result") == 1)
            {
                // Only a successful reply stores the step; a failure is dropped with no error
                // shown.
                UserData.tutorial = json.GetInt("step");
            }
        }
    }

    void com_create_push(string value)
    {
        var s2c_create_push = JsonTools.FromJson<SCreate_push>(value);

        // Failed replies and replies missing the message id, the alarm id or the title are dropped
        // without any message.
        if (!s2c_create_push.IsSucceed) { return; }
        if (string.IsNullOrEmpty(s2c_create_push.message_id) || string.IsNullOrEmpty(s2c_create_push.id) || string.IsNullOrEmpty(s2c_create_push.title)) { return; }

        // A negative rtime means cancel: the alarm with this id is removed and nothing is
        // scheduled.
        bool isCancel = s2c_create_push.rtime < 0;
        if (isCancel) { Platform.cancelItemAlarm(s2c_create_push.id); return; }

        // message_id and title are localization keys, turned into display text before the alarm is
        // set.
        string message = Localization.Get(s2c_create_push.message_id);
        string title = Localization.Get(s2c_create_push.title);
        // The same id is used for setting and cancelling, so a later reply with a negative rtime
        // removes this alarm.
        Platform.setItemAlarm(s2c_create_push.rtime, ClientData.Instance.Account, s2c_create_push.id, message, title);
    }

    void com_mission_list(string value)
    {
        // Unlike the other handlers, this one checks that LobbyModal exists before hiding, since
        // the reply can arrive when it does not.
        if(LobbyModal.IsExists) { LobbyModal.Instance.LoadingModal.Hide(); }
        var json = JsonReader.Deserialize(value) as Dictionary<string, object>;
        if (json != null)
        {
            if (ObjectUtility.GetIntValue(json, "result") == 1)
            {
                // Success hands the "mission_list" array to RefreshMissionList; no event is raised
                // here.
                RefreshMissionList((List<object>)ObjectUtility.GetListValue(json, "mission_list"));
            }
            else
            {
                ErrorHandler.ShowError(json.GetString("err"));
            }
        }
    }

    void com_update_birthday(string value)
    {
        var json = JsonReader.Deserialize(value) as Dictionary<string, object>;
        if(json != null)
        {
            // The event fires only when the reply parsed, and carries whether it succeeded.
            bool isSucc = ObjectUtility.GetIntValue(json, "result") == 1;
            if (!isSucc) { ErrorHandler.ShowError(json.GetString("err")); }
            if(Socket_UpdateBirthday != null)
            {
                Socket_UpdateBirthday(isSucc);
            }
        }
    }

    void com_buy_grocery(string value)
    {
        LobbyModal.Instance.LoadingModal.Hide();
        var json = JsonReader.Deserialize(value) as Dictionary<string, object>;
        // An unreadable reply is logged as an error and nothing else happens.
        if (json == null ) { DebugHelper.LogError("com_buy_grocery null"); return; }
        if (ObjectUtility.GetIntValue(json, "result") == 1)
        {
            // The analytics check reads the reply before the backpack and money are changed.
            CheckToLogGA(json);
            UpdateBackpack((Dictionary<string, object>)ObjectUtility.GetDictionaryValue(json, "backpack"));
            mUserData.UpdateMoney((List<object>)ObjectUtility.GetListValue(json, "money"));
            // Raised only on success.
            if (Socket_BuyGrocery != null) { Socket_BuyGrocery(); }
        }
        else
        {
            ErrorHandler.ShowError(json.GetString("err"));
        }
    }

    void com_backpack_refresh(string _json) {
        // Parsed into a typed object; a failed refresh is ignored.
        SBackpack_refresh respose = JsonTools.FromJson<SBackpack_refresh>(_json);
        if (respose.IsSucceed) {
            UpdateBackpack(respose.backpack);
        }
    }
    
    #region Chat

    void com_ch_public(string value) {
        var json = JsonReader.Deserialize(value) as Dictionary<string, object>;
        if (json != null) {
            // Only a result of exactly 0 is treated as failure: it reports the error and stops,
            // and any other value is read as a message.
            if (ObjectUtility.GetIntValue(json, "result") == 0) {
                if (Socket_TalkFailed != null) {
                    Socket_TalkFailed(json.GetString("err"));
                }
                return;
            }

            var talker = ObjectUtility.GetStringValue(json, "talker");
            var talk = ObjectUtility.GetStringValue(json, "msg");
            if (Socket_Talk != null) {
                Socket_Talk(talker, talk);
            }
        }
    }

    void com_ch_team(string value) {
        var json = JsonReader.Deserialize(value) as Dictionary<string, object>;
        if (json != null) {
            // Same flow as public chat, but delivered through the team event.
            if (ObjectUtility.GetIntValue(json, "result") == 0) {
                if (Socket_TalkFailed != null) {
                    Socket_TalkFailed(json.GetString("err"));
                }
                return;
            }

            var talker = ObjectUtility.GetStringValue(json, "talker");
            var talk = ObjectUtility.GetStringValue(json, "msg");
            if (Socket_TeamTalk != null) {
                Socket_TeamTalk(talker, talk);
            }
        }
    }

    void com_ch_private(string value) {
        var json = JsonReader.Deserialize(value) as Dictionary<string, object>;
        if (json != null) {
            // Unlike public and team chat, success here needs a result of exactly 1; any other
            // value reports a whisper failure.
            if (ObjectUtility.GetIntValue(json, "result") == 1) {
                string source = ObjectUtility.GetStringValue(json, "talker");
                string target = ObjectUtility.GetStringValue(json, "to");
                string talk = ObjectUtility.GetStringValue(json, "msg");

                if(Socket_Whisper != null) {
                    Socket_Whisper(source, target, talk);
                }
            } else {
                if(Socket_WhisperFailed != null) {
                    Socket_WhisperFailed(json.GetString("err"));
                }
            }
        }
    }

    /// <summary>
    /// Handles pushed messages, which carry no result field; the channel number picks the event.
    /// </summary>
    void com_ch_talk(string value) {
        var json = JsonReader.Deserialize(value) as Dictionary<string, object>;
        if (json != null) {
            string source = ObjectUtility.GetStringValue(json, "talker");
            string target = ObjectUtility.GetStringValue(json, "to");
            string talk = ObjectUtility.GetStringValue(json, "msg");
            int channel = ObjectUtility.GetIntValue(json, "chan");

            // chan 1 goes to public chat, chan 3 to team chat and chan 2 to whispers. Any other
            // channel is dropped: a message with chan 5 raises nothing.
            switch (channel) {
                case 1:
                    if (Socket_Talk != null) {
                        Socket_Talk(source, talk);
                    }
                    break;

                case 3:
                    if (Socket_TeamTalk != null) {
                        Socket_TeamTalk(source, talk);
                    }
                    break;

                case 2:
                    // A whisper whose "to" is an empty string is dropped, so chan 2 with to ""
                    // raises no event.
                    if(target != string.Empty) {
                        if (Socket_Whisper != null) {
                            Socket_Whisper(source, target, talk);
                        }
                    }
                    break;

                default:
                    break;
            }
        }
    }

    #endregion

}
