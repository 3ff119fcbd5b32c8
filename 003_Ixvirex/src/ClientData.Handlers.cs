/*
 * Handles the server's replies to the lobby's check-in, mail, gacha, mall and player-detail
 * requests. Each handler deserializes the reply text into a dictionary with JsonReader, and most
 * first hide the lobby's loading modal. Most of them pass the dictionary through ApplyLobbyReply,
 * which shows the error on failure and otherwise writes the carried backpack and money into client
 * state before the handler reads its own fields. Each handler ends by raising a null-checked event
 * for its page. Failures either raise a separate failure event or pass an empty or zero result.
 */
using System.Collections.Generic;
using JsonFx.Json;
using Ixvirex;
using Ixvirex.UI.Lobby;

/// <summary>
/// Replies to the lobby commands the client sends (daily_check_in, mail, gacha, mall_buy): each
/// updates the backpack and money it carries, then raises the event its page listens to. A failed
/// reply shows its error code.
/// </summary>
public partial class ClientData
{
    /// <summary>Reads the backpack and money a reply carries; false (after showing the error) when it failed.</summary>
    private bool ApplyLobbyReply(Dictionary<string, object> _json)
    {
        // A reply counts as successful only when result is exactly 1; every other value takes the
        // error path.
        if (_json == null || _json.GetIntValue("result") != 1)
        {
            ErrorHandler.ShowError(_json.GetStringValue("err", string.Empty));
            return false;
        }
        // Backpack and money are each optional, and a reply without them leaves the stored values
        // as they were. The backpack is applied before money.
        if (_json.ContainsKey("backpack"))
        {
            UpdateBackpack(_json.GetDictionaryValue("backpack"));
        }
        if (_json.ContainsKey("money"))
        {
            mUserData.UpdateMoney(_json.GetListValue("money"));
        }
        return true;
    }

    /// <summary>daily_check_in {"result":1,"day":n,"backpack":..,"money":..}: today's reward (day from 1) is taken.</summary>
    private void com_daily_check_in(string _value)
    {
        // The modal is hidden before parsing, so it closes whether the reply succeeds or fails.
        if (LobbyModal.IsExists) { LobbyModal.Instance.LoadingModal.Hide(); }
        // Listeners of the source event get the raw reply text before any parsing, on success and
        // failure alike.
        if (Socket_DailyCheckInSource != null) Socket_DailyCheckInSource(_value);
        var json = JsonReader.Deserialize(_value) as Dictionary<string, object>;
        if (!ApplyLobbyReply(json))
        {
            if (Socket_DailyCheckInError != null) Socket_DailyCheckInError();
            return;
        }
        // Set only after a successful reply, so a failed check-in leaves today's reward still
        // marked as not taken.
        mHasGotTodayLoginReward = true;
        // When day is absent, mTodayLoginIndex + 1 is the fallback; e.g. mTodayLoginIndex 2 gives
        // day 3, which is then the key into mAttendances.
        int day = json.GetIntValue("day", mTodayLoginIndex + 1);
        if (Socket_DailyCheckIn != null) Socket_DailyCheckIn(day);
        AttendanceData data;
        // The reward event needs an mAttendances entry for the day; a day outside the table still
        // raises Socket_DailyCheckIn but passes no reward.
        if (mAttendances.TryGetValue(day, out data) && Socket_GetDailyLoginReward != null)
        {
            Socket_GetDailyLoginReward(data);
        }
    }

    /// <summary>get_mail_reward {"result":1,"mail_id":n,..}: the mail's rewards went into the backpack.</summary>
    private void com_get_mail_reward(string _value)
    {
        if (LobbyModal.IsExists) { LobbyModal.Instance.LoadingModal.Hide(); }
        var json = JsonReader.Deserialize(_value) as Dictionary<string, object>;
        // Starts empty, so listeners receive an empty list when the reply failed, the mail is
        // unknown or it had no rewards.
        var rewards = new List<IRewardItem>();
        MailData mail;
        // The id is cast to uint to match mMails' keys. Short-circuiting means the lookup runs
        // only after ApplyLobbyReply has already applied the backpack.
        if (ApplyLobbyReply(json) && mMails.TryGetValue((uint)json.GetIntValue("mail_id"), out mail) && mail.Rewards != null)
        {
            rewards.AddRange(mail.Rewards.ConvertAll(r => (IRewardItem)r));
            // Unread mail is recounted only when the mail was found with rewards.
            CountUnreadMail();
        }
        // Raised on every path, including failure, with whatever rewards were gathered.
        if (Socket_GetMailReward != null) Socket_GetMailReward(rewards);
    }

    /// <summary>del_mail {"result":1,"mail_id":n}.</summary>
    private void com_del_mail(string _value)
    {
        if (LobbyModal.IsExists) { LobbyModal.Instance.LoadingModal.Hide(); }
        var json = JsonReader.Deserialize(_value) as Dictionary<string, object>;
        // Reads result directly instead of calling ApplyLobbyReply, so a failed delete shows no
        // error dialog and listeners get the raw result.
        int result = json == null ? 0 : json.GetIntValue("result");
        if (result == 1)
        {
            // Removing an id that is not in mMails changes nothing; unread mail is counted again
            // after the removal either way.
            mMails.Remove((uint)json.GetIntValue("mail_id"));
            CountUnreadMail();
        }
        if (Socket_DeleteMail != null) Socket_DeleteMail(result);
    }

    /// <summary>send_mail {"result":1}.</summary>
    private void com_send_mail(string _value)
    {
        if (LobbyModal.IsExists) { LobbyModal.Instance.LoadingModal.Hide(); }
        var json = JsonReader.Deserialize(_value) as Dictionary<string, object>;
        // ApplyLobbyReply's bool becomes 1 or 0 for listeners, and any backpack or money in the
        // reply is applied on the way.
        int result = ApplyLobbyReply(json) ? 1 : 0;
        if (Socket_SendMail != null) Socket_SendMail(result);
    }

    /// <summary>play_gasha {"result":1,"items":[item ids],"backpack":..,"money":..}.</summary>
    private void com_play_gasha(string _value)
    {
        var json = JsonReader.Deserialize(_value) as Dictionary<string, object>;
        var items = new List<string>();
        // No loading modal is hidden for this reply.
        bool ok = ApplyLobbyReply(json);
        if (ok)
        {
            // A missing items list gives an empty result. Each id goes through Tools.ToString, so
            // numeric ids reach listeners as strings.
            var list = json.GetListValue("items", new List<object>());
            items = list.ConvertAll(o => Tools.ToString(o));
        }
        // Raised on success and failure; on failure items is still the empty list created above.
        if (Event_DrawGasha != null) Event_DrawGasha(ok, items);
    }

    /// <summary>mall_buy {"result":1,"money_type":n,"price":n,"backpack":..,"money":..}; a free chest's also carries the "mall" with its next free time.</summary>
    private void com_mall_buy(string _value)
    {
        if (LobbyModal.IsExists) { LobbyModal.Instance.LoadingModal.Hide(); }
        var json = JsonReader.Deserialize(_value) as Dictionary<string, object>;
        if (!ApplyLobbyReply(json))
        {
            if (Event_OnMallBuyFailed != null) Event_OnMallBuyFailed();
            return;
        }
        // Only a free chest's reply carries mall, and it is refreshed before the success event
        // fires.
        if (json.ContainsKey("mall"))
        {
            RefreshMall(json.GetDictionaryValue("mall"));
        }
        int price = json.GetIntValue("price");
        // Any money_type other than Diamond, including an unknown value, is reported as a coin
        // purchase with the reply's price.
        if ((Currency)json.GetIntValue("money_type") == Currency.Diamond)
        {
            if (Event_OnDiamondMallBuySuccess != null) Event_OnDiamondMallBuySuccess(price);
        }
        else if (Event_OnCoinMallBuySuccess != null)
        {
            Event_OnCoinMallBuySuccess(price);
        }
    }

    /// <summary>
    /// player_data {"result":1,"fuid","name","level","exp","fire_power","mugshot":{"url"},
    /// "record":{..},"rank":{"group","record":{"tier":best rank}},"roles":[{"role","id","level",
    /// "exp","arm","skin","weapon_id","weapon_level"}]}: another player's details.
    /// </summary>
    private void com_player_data(string _value)
    {
        if (LobbyModal.IsExists) { LobbyModal.Instance.LoadingModal.Hide(); }
        var json = JsonReader.Deserialize(_value) as Dictionary<string, object>;
        // Checks result itself, so a failed lookup raises only the failure event and shows no
        // error.
        if (json == null || json.GetIntValue("result") != 1)
        {
            if (Socket_PlayerDetailDataFailed != null) Socket_PlayerDetailDataFailed();
            return;
        }
        // A separate UserDataUnit parses record the same way the local user's record is parsed;
        // its record becomes GameRecord.
        var user = new UserDataUnit();
        user.UpdateRecord(json.GetDictionaryValue("record", new Dictionary<string, object>()));
        // IsMe compares the reply's fuid with the local user's fuid, so viewing one's own details
        // sets it.
        var data = new PlayerDetailData
        {
            UID = json.GetStringValue("fuid", string.Empty),
            Nickname = json.GetStringValue("name", string.Empty),
            IsMe = json.GetStringValue("fuid", string.Empty) == mUserData.fuid,
            Level = json.GetIntValue("level"),
            Exp = json.GetIntValue("exp"),
            FirePower = json.GetFloatValue("fire_power"),
            HeadIconURL = json.GetDictionaryValue("mugshot").GetStringValue("url", string.Empty),
            GameRecord = user.record,
        };
        var rank = json.GetDictionaryValue("rank");
        data.RankGroup = (RankGroupType)rank.GetIntValue("group");
        // Every tier from Bronze to Diamond inclusive is read from record, keyed by the tier's
        // integer value as a string. A tier with no entry is stored as -1.
        for (RankGroupType t = RankGroupType.Bronze; t <= RankGroupType.Diamond; t++)
        {
            data.RankRecord[t] = rank.GetDictionaryValue("record").GetIntValue(((int)t).ToString(), -1);
        }
        foreach (object o in json.GetListValue("roles", new List<object>()))
        {
            var role = o as Dictionary<string, object>;
            Data_Item weapon;
            // An unknown or empty weapon_id leaves weapon null, and the weapon fields fall back to
            // an empty id and icon and rank 0. Weapon level still comes from the reply, defaulting
            // to 1.
            Data.Item.TryGet(role.GetStringValue("weapon_id", string.Empty), out weapon);
            data.Roles.Add(new PlayerDetailData.RoleData
            {
                Role = role.GetStringValue("role", string.Empty),
                TableID = role.GetStringValue("id", string.Empty),
                Level = role.GetIntValue("level"),
                Exp = role.GetIntValue("exp"),
                Force = role.GetIntValue("arm"),
                EquippedSkin = role.GetStringValue("skin", string.Empty),
                WeaponID = weapon == null ? string.Empty : weapon.Id,
                WeaponIcon = weapon == null ? string.Empty : weapon.ICON圖號,
                WeaponLevel = role.GetIntValue("weapon_level", 1),
                WeaponRank = weapon == null ? 0 : weapon.品級,
            });
        }
        // Raised only for a successful reply, after every role has been added.
        if (Socket_PlayerDetailData != null) Socket_PlayerDetailData(data);
    }
}
