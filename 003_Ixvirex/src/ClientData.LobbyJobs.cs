/*
 * Handles further lobby replies: item use, the monthly card, skin exchange, mission rewards,
 * leaderboards, mugshot reset, the app-update reward, invite by name and purchase completion. Most
 * handlers hide the loading modal and parse the reply. They apply backpack and money through
 * ApplyLobbyReply from the other ClientData part, call BackpackChange, and then raise their own
 * event. ReadRewards and ReadRanks turn reply lists into the types the reward dialogs and
 * Leaderboard take. RefreshLeaderboard serves both ranking replies, which differ only in whether
 * season, promote score and the local player's own entry are present.
 */
using System.Collections.Generic;
using JsonFx.Json;
using Ixvirex;
using Ixvirex.UI.Lobby;

/// <summary>
/// Replies to more lobby commands (use_item, vip_card, skin_exchange, get_mission_reward,
/// ranking_list, reset_mugshot, update_app_reward, invite_friend_by_name, payment ends): each
/// updates what it carries, then raises the event its page listens to.
/// </summary>
public partial class ClientData
{
    /// <summary>[[item id, amount, live time], ...] as the rewards dialogs show them.</summary>
    private static List<IRewardItem> ReadRewards(Dictionary<string, object> _json)
    {
        // An absent items list gives an empty list. Each entry is handed as its own list to
        // MailData.RewardInfo, so mail and these replies share one reward reader.
        var rewards = new List<IRewardItem>();
        foreach (object o in _json.GetListValue("items", new List<object>()))
        {
            rewards.Add(new MailData.RewardInfo(o as List<object>));
        }
        return rewards;
    }

    /// <summary>
    /// use_item {"result":1,"item_id":used item,"items":[[id,num,livetime]],"backpack":..,"money":..}: a chest or lucky
    /// bag was opened (its rewards are shown), or a weapon voucher was used (the weapon page gets the changed entries).
    /// </summary>
    private void com_use_item(string _value)
    {
        if (LobbyModal.IsExists) { LobbyModal.Instance.LoadingModal.Hide(); }
        var json = JsonReader.Deserialize(_value) as Dictionary<string, object>;
        // A failed reply returns without raising any event; only the error from ApplyLobbyReply is
        // shown.
        if (!ApplyLobbyReply(json))
        {
            return;
        }
        // BackpackChange and Event_OnUseItem run for every successful use, before the kind of item
        // is checked.
        BackpackChange();
        if (Event_OnUseItem != null) Event_OnUseItem();
        Data_Item used;
        // A used item whose 道具類別 equals Voucher hands the raw backpack dictionary to the weapon
        // page and skips the reward dialog.
        if (Data.Item.TryGet(json.GetStringValue("item_id", string.Empty), out used) && used.道具類別 == (int)ItemDataType.Voucher)
        {
            if (Event_OnUseVoucher != null) Event_OnUseVoucher(json.GetDictionaryValue("backpack"));
            return;
        }
        // Any other item, including an id missing from the table, shows the rewards read from
        // items under the used id.
        if (Event_ShowChestRewards != null) Event_ShowChestRewards(json.GetStringValue("item_id", string.Empty), ReadRewards(json));
    }

    /// <summary>vip_card {"result":1,"card","product_id","until_time"}: the monthly card now (card empty once it ended).</summary>
    private void com_vip_card(string _value)
    {
        // Parsed into SVipCard with JsonTools rather than as a dictionary; a failed reply is
        // dropped with no event and no error shown.
        SVipCard data = JsonTools.FromJson<SVipCard>(_value);
        if (data == null || data.result != 1)
        {
            return;
        }
        // All three fields are copied, so an ended card with an empty card value overwrites the
        // stored card.
        mUserData.vipcard.card = data.card;
        mUserData.vipcard.product_id = data.product_id;
        mUserData.vipcard.until_time = data.until_time;
        if (Socket_VipCard != null) Socket_VipCard(data);
    }

    /// <summary>skin_exchange {"result":1,"roles":{role:{..,"skin":{..}}},"backpack":..,"money":..}: pieces became a skin.</summary>
    private void com_skin_exchange(string _value)
    {
        if (LobbyModal.IsExists) { LobbyModal.Instance.LoadingModal.Hide(); }
        var json = JsonReader.Deserialize(_value) as Dictionary<string, object>;
        if (!ApplyLobbyReply(json))
        {
            return;
        }
        // A missing roles object gives an empty loop. Only roles already in mRoles are updated,
        // and any other role key is skipped.
        foreach (var kv in json.GetDictionaryValue("roles", new Dictionary<string, object>()))
        {
            RoleData role;
            if (mRoles.TryGetValue(kv.Key, out role))
            {
                role.UpdateData(kv.Value as Dictionary<string, object>);
            }
        }
        // Roles are updated first, then BackpackChange runs and the event is raised.
        BackpackChange();
        if (Event_OnSkinExchange != null) Event_OnSkinExchange();
    }

    /// <summary>get_mission_reward {"result":1,"mission":{mission},"items":[[id,num,livetime]],"backpack":..,"money":..}.</summary>
    private void com_get_mission_reward(string _value)
    {
        if (LobbyModal.IsExists) { LobbyModal.Instance.LoadingModal.Hide(); }
        var json = JsonReader.Deserialize(_value) as Dictionary<string, object>;
        if (!ApplyLobbyReply(json))
        {
            if (Socket_GetRewardFailed != null) Socket_GetRewardFailed();
            return;
        }
        // The one changed mission is wrapped in a list, so RefreshMissionList updates it the way
        // it updates a full mission list.
        RefreshMissionList(new List<object> { json.GetDictionaryValue("mission") });
        BackpackChange();
        if (Event_ShowMissionRewards != null) Event_ShowMissionRewards(ReadRewards(json));
    }

    /// <summary>One tier's list: [{"fuid","name","role","level","group","rank","score","higher","lower"}].</summary>
    private List<LeaderboardRankData> ReadRanks(List<object> _list)
    {
        var ranks = new List<LeaderboardRankData>();
        // A null list, as passed for a missing tier, yields an empty list.
        foreach (object o in _list ?? new List<object>())
        {
            var r = o as Dictionary<string, object>;
            string fuid = r.GetStringValue("fuid", string.Empty);
            // Each entry is flagged as the local player when its fuid equals mUserData.fuid, and
            // as a friend when mFriends holds that fuid.
            ranks.Add(new LeaderboardRankData(fuid, r.GetStringValue("name", string.Empty), fuid == mUserData.fuid, mFriends.ContainsKey(fuid),
                r.GetStringValue("role", string.Empty), r.GetIntValue("level"), (RankGroupType)r.GetIntValue("group"), r.GetIntValue("rank"),
                r.GetIntValue("score"), r.GetIntValue("higher"), r.GetIntValue("lower")));
        }
        return ranks;
    }

    /// <summary>
    /// ranking_list {"result":1,"season","start_time","end_time","update_time","promote_score","me":{rank},
    /// "list":{"1".."5": [rank]}}; ranking_list_by_group has the same lists without season and me.
    /// </summary>
    private bool RefreshLeaderboard(string _value, bool _withMe)
    {
        var json = JsonReader.Deserialize(_value) as Dictionary<string, object>;
        if (json == null || json.GetIntValue("result") != 1)
        {
            return false;
        }
        // Tier lists are keyed "1" to "5"; tiers[i] reads key i+1, so tiers[0] holds list "1".
        var lists = json.GetDictionaryValue("list", new Dictionary<string, object>());
        var tiers = new List<LeaderboardRankData>[5];
        for (int i = 0; i < 5; i++)
        {
            // A null fallback lets ReadRanks turn a missing tier into an empty list.
            tiers[i] = ReadRanks(lists.GetListValue((i + 1).ToString(), null));
        }
        // Times are read as doubles and truncated to long.
        long start = (long)json.GetDoubleValue("start_time"), end = (long)json.GetDoubleValue("end_time"), update = (long)json.GetDoubleValue("update_time");
        if (_withMe)
        {
            // me goes through ReadRanks so it gets the same is-me and friend flags; the
            // one-element result is passed as me[0].
            List<LeaderboardRankData> me = ReadRanks(new List<object> { json.GetDictionaryValue("me") });
            Leaderboard.UpdateData(json.GetIntValue("season"), start, end, update, json.GetIntValue("promote_score"), me[0], tiers[0], tiers[1], tiers[2], tiers[3], tiers[4]);
        }
        else
        {
            // Group lists use the overload without season, promote score and the local player's
            // entry.
            Leaderboard.UpdateData(start, end, update, tiers[0], tiers[1], tiers[2], tiers[3], tiers[4]);
        }
        return true;
    }

    private void com_ranking_list(string _value)
    {
        if (LobbyModal.IsExists) { LobbyModal.Instance.LoadingModal.Hide(); }
        // False is passed when the reply failed; no error is shown for ranking replies.
        bool ok = RefreshLeaderboard(_value, true);
        if (Socket_RankingList != null) Socket_RankingList(ok);
    }

    private void com_ranking_list_by_group(string _value)
    {
        if (LobbyModal.IsExists) { LobbyModal.Instance.LoadingModal.Hide(); }
        // Same as com_ranking_list, but fills only the tier lists and times.
        bool ok = RefreshLeaderboard(_value, false);
        if (Socket_RankingListByGroup != null) Socket_RankingListByGroup(ok);
    }

    /// <summary>reset_mugshot {"result":1,"mugshot":{"customized":0,"url":""}}: back to the role's head.</summary>
    private void com_reset_mugshot(string _value)
    {
        if (LobbyModal.IsExists) { LobbyModal.Instance.LoadingModal.Hide(); }
        var json = JsonReader.Deserialize(_value) as Dictionary<string, object>;
        // Success is checked directly, so a failure shows no error and only raises the event with
        // false.
        bool ok = json != null && json.GetIntValue("result") == 1;
        if (ok)
        {
            // The stored mugshot is replaced only on success.
            mUserData.UpdateMugshot(json.GetDictionaryValue("mugshot"));
        }
        if (Socket_ResetMugshot != null) Socket_ResetMugshot(ok);
    }

    /// <summary>update_app_reward {"result":1,"backpack":..,"money":..} or {"result":0,"err"}: listeners get the error code (empty when taken).</summary>
    private void com_update_app_reward(string _value)
    {
        if (LobbyModal.IsExists) { LobbyModal.Instance.LoadingModal.Hide(); }
        var json = JsonReader.Deserialize(_value) as Dictionary<string, object>;
        // The error code is read before success is checked. A reply that cannot be parsed gets
        // C9999; otherwise listeners receive the reply's err, empty when absent.
        string err = json == null ? "C9999" : json.GetStringValue("err", string.Empty);
        if (json != null && json.GetIntValue("result") == 1)
        {
            // result is already known to be 1 here, so ApplyLobbyReply only applies backpack and
            // money.
            ApplyLobbyReply(json);
            BackpackChange();
        }
        if (Socket_UpdateAppReward != null) Socket_UpdateAppReward(err);
    }

    /// <summary>invite_friend_by_name answers as invite_friend does.</summary>
    private void com_invite_friend_by_name(string _value)
    {
        // Both commands share one handler, so their replies are read with the same shape.
        com_invite_friend(_value);
    }

    /// <summary>finish_bill / ios_bill_done64 {"result":0,"err"}: a purchase the server did not take shows why.</summary>
    private void com_finish_bill(string _value)
    {
        // The request UI is hidden for every reply. ApplyLobbyReply then shows the error when
        // result is not 1, and applies any backpack or money otherwise.
        Ixvirex.UI.RequestBase.HideUI();
        ApplyLobbyReply(JsonReader.Deserialize(_value) as Dictionary<string, object>);
    }

    private void com_ios_bill_done64(string _value)
    {
        // Shares finish_bill's handling.
        com_finish_bill(_value);
    }
}
