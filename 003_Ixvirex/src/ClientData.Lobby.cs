using System;
using System.Collections.Generic;
using UnityEngine.Events;
using JsonFx.Json;
using Ixvirex;

/// <summary>
/// ClientData's lobby lists filled from get_player_initial_data (mall, skin mall, missions,
/// attendance, rank, user) and the accessors the lobby pages read.
/// </summary>
public partial class ClientData
{
    private int mTodayLoginIndex;
    private GachaData.GatchaInfo mGatchaInfo;

    /// <summary>Raised with the result and the drawn item ids of a gacha draw.</summary>
    public event UnityAction<bool, List<string>> Event_DrawGasha;

    /// <summary>Daily login rewards keyed by day, from 1.</summary>
    public Dictionary<int, AttendanceData> Attendances { get { return mAttendances; } }

    /// <summary>Index (from 0) of today's login reward.</summary>
    public int TodayLoginIndex { get { return mTodayLoginIndex; } }

    public bool ChekInAvailable { get { return !mHasGotTodayLoginReward; } }

    /// <summary>Mall items by category id.</summary>
    public Dictionary<int, List<MallItemData>> MallItems { get { return mMallItems; } }

    public List<SkinData> MallSkins { get { return mMallSkins; } }

    /// <summary>Unix time at which each timed free chest (by item id) may be taken again.</summary>
    public Dictionary<string, double> FreeChestCD { get { return mFreeChestCD; } }

    /// <summary>How many free chests may be taken now.</summary>
    public int FreeChestCDOverCount { get; private set; }

    /// <summary>The gacha machines of the gacha table, grouped as the gacha page shows them.</summary>
    public GachaData.GatchaInfo GatchaInfo
    {
        get
        {
            if (mGatchaInfo == null)
            {
                mGatchaInfo = new GachaData.GatchaInfo();
                foreach (string pk in Data.Gacha.rawData.Keys)
                {
                    mGatchaInfo.AllGachaSlotList.Add(new GachaData.GatchaSlot(pk));
                }
                mGatchaInfo.ConvertMachineToGroup();
            }
            return mGatchaInfo;
        }
    }

    /// <summary>A free chest's countdown ended (or, with 0, a recount was asked for).</summary>
    public void AddFreeChestFinishCount(int _count)
    {
        FreeChestCDOverCount += _count;
        if (Event_OnRefreshFreeChestStatus != null)
        {
            Event_OnRefreshFreeChestStatus();
        }
    }

    /// <summary>The command that asks for a mail's content; the reply is com_get_mail_detail.</summary>
    public string RequestMailDetail(uint _mailId)
    {
        mLastRequestedMailId = _mailId;
        return string.Format("get_mail_detail {{\"mail_id\":{0}}}", _mailId);
    }

    private void com_get_mail_detail(string _value)
    {
        if (LobbyModal.IsExists) { LobbyModal.Instance.LoadingModal.Hide(); }
        var json = JsonReader.Deserialize(_value) as Dictionary<string, object>;
        int result = json == null ? 0 : json.GetIntValue("result");
        MailData mail;
        if (result == 1 && mMails.TryGetValue(mLastRequestedMailId, out mail))
        {
            mail.RefreshByDetailData(json.GetDictionaryValue("mail"));
            CountUnreadMail();
        }
        if (Socket_GetMailDetail != null)
        {
            Socket_GetMailDetail(result);
        }
    }

    /// <summary>Tells the lobby that items went into the backpack.</summary>
    public void BackpackChange()
    {
        LobbyNotice.CheckToHideMemberNotice();
        OnBackpackUpdate();
    }

    /// <summary>The customer service page, opened with the player's details as parameters.</summary>
    public string GetServiceReportURL()
    {
        return "https://service.example/report.php";
    }

    /// <summary>The backpack's weapon vouchers of a weapon grade, or null when there are none.</summary>
    public List<VoucherInBackpack> GetAllVouchersInBackpack(int _rank)
    {
        List<VoucherInBackpack> list = null;
        foreach (var kv in mBackpack)
        {
            ItemData item = kv.Value;
            if (item.Detail == null || item.Detail.道具類別 != (int)ItemDataType.Voucher || item.Detail.品級 != _rank)
            {
                continue;
            }
            if (list == null)
            {
                list = new List<VoucherInBackpack>();
            }
            list.Add(new VoucherInBackpack { ItemID = item.Id, Count = item.Count, BackpackID = kv.Key });
        }
        return list;
    }

    /// <summary>mall: {"category id": {"mall id": item}}. Timed free chests start their countdown here (the free chest buttons recount).</summary>
    private void RefreshMall(Dictionary<string, object> dict)
    {
        mMallItems.Clear();
        mFreeChestCD.Clear();
        if (dict != null)
        {
            foreach (var category in dict)
            {
                int id = category.Key.ToInt32Default(0);
                var items = new List<MallItemData>();
                var itemDict = category.Value as Dictionary<string, object>;
                if (itemDict != null)
                {
                    foreach (var kv in itemDict)
                    {
                        MallItemData item = new MallItemData(id, kv.Key, kv.Value as Dictionary<string, object>);
                        items.Add(item);
                        if (item.FreeUnixTime != 0)
                        {
                            mFreeChestCD[item.ItemId] = item.FreeUnixTime;
                        }
                    }
                }
                mMallItems[id] = items;
            }
        }

        FreeChestCDOverCount = 0;
        foreach (double until in mFreeChestCD.Values)
        {
            if (NowUnixTime - until > 0)
            {
                FreeChestCDOverCount++;
            }
        }
        if (Event_OnMallRefresh != null)
        {
            Event_OnMallRefresh();
        }
        if (Event_OnRefreshFreeChestStatus != null)
        {
            Event_OnRefreshFreeChestStatus();
        }
    }

    /// <summary>skin_mall: {"id": skin}.</summary>
    private void RefreshSkinMall(Dictionary<string, object> dict)
    {
        mMallSkins.Clear();
        if (dict != null)
        {
            foreach (var kv in dict)
            {
                mMallSkins.Add(new SkinData(kv.Value as Dictionary<string, object>));
            }
        }
    }

    /// <summary>mission: {"mission id": mission}.</summary>
    private void RefreshMission(Dictionary<string, object> dict)
    {
        mMissions.Clear();
        if (dict != null)
        {
            foreach (var kv in dict)
            {
                var missionDict = kv.Value as Dictionary<string, object>;
                if (missionDict != null)
                {
                    mMissions[kv.Key] = new MissionData(missionDict);
                }
            }
        }
        OnMissionListUpdated();
    }

    /// <summary>Updates the listed missions and adds new ones.</summary>
    private void RefreshMissionList(List<object> list)
    {
        if (list != null)
        {
            foreach (object o in list)
            {
                var missionDict = o as Dictionary<string, object>;
                if (missionDict == null)
                {
                    continue;
                }
                string id = missionDict.GetStringValue("mission_id", string.Empty);
                MissionData mission;
                if (mMissions.TryGetValue(id, out mission))
                {
                    mission.Update(missionDict);
                }
                else
                {
                    mMissions[id] = new MissionData(missionDict);
                }
            }
        }
        OnMissionListUpdated();
    }

    /// <summary>attendance: {"index": today's index from 0, "got": 1 once today's reward is taken, "days": {"1": [reward id, amount, left time], ...}}.</summary>
    private void RefreshAttendance(Dictionary<string, object> dict)
    {
        mAttendances.Clear();
        AttendancesJsonForTracking = dict == null ? string.Empty : JsonWriter.Serialize(dict);
        if (dict == null)
        {
            mTodayLoginIndex = 0;
            mHasGotTodayLoginReward = true;
            return;
        }
        mTodayLoginIndex = dict.GetIntValue("index", 0);
        mHasGotTodayLoginReward = dict.GetIntValue("got", 1) == 1;
        var days = dict.GetDictionaryValue("days");
        if (days != null)
        {
            foreach (var kv in days)
            {
                int day = kv.Key.ToInt32Default(0);
                var reward = kv.Value as List<object>;
                if (day > 0 && reward != null)
                {
                    mAttendances[day] = new AttendanceData(day, reward);
                }
            }
        }
    }

    /// <summary>rank: {"group": tier, "score", "next_score", "rank", "open": 0/1, "record": {"tier": best rank}}.</summary>
    private void RefreshRankGroup(Dictionary<string, object> dict)
    {
        if (dict == null)
        {
            MySimpleRankData = null;
            return;
        }
        var data = new LobbySimpleRankData
        {
            RankGroup = (RankGroupType)dict.GetIntValue("group", 0),
            Score = dict.GetStringValue("score", "0"),
            NextRankScore = dict.GetStringValue("next_score", "0"),
            Rank = dict.GetIntValue("rank", -1),
            IsOpening = dict.GetIntValue("open", 0) == 1,
            RankRecord = new Dictionary<RankGroupType, int>(),
        };
        var record = dict.GetDictionaryValue("record");
        for (RankGroupType t = RankGroupType.Bronze; t <= RankGroupType.Diamond; t++)
        {
            data.RankRecord[t] = record.GetIntValue(((int)t).ToString(), -1);
        }
        MySimpleRankData = data;
    }

    private void RefeshUser(Dictionary<string, object> dict)
    {
        mUserData.FromDict(dict);
    }

    /// <summary>A reply's changed user fields; null changes nothing.</summary>
    private void UpdateUser(Dictionary<string, object> dict)
    {
        if (dict != null)
        {
            mUserData.FromDict(dict);
        }
    }

    private void CountUnreadMail()
    {
        int count = 0;
        foreach (MailData mail in mMails.Values)
        {
            if (!mail.HasRead)
            {
                count++;
            }
        }
        UnreadMail = count;
        OnMailListUpdated();
    }

    /// <summary>Logs a grocery purchase: each bought backpack entry as one sale.</summary>
    private void CheckToLogGA(Dictionary<string, object> json)
    {
        var backpack = json.GetDictionaryValue("backpack");
        if (backpack == null)
        {
            return;
        }
        foreach (var kv in backpack)
        {
            var unit = kv.Value as Dictionary<string, object>;
            string itemId = unit.GetStringValue("item_id", string.Empty);
            GoogleAnalyticsHelper.LogEvent("商城", "購買道具", itemId);
        }
    }

    /// <summary>Logs a chest put into the backpack, marking the free ones.</summary>
    private void LogFreeChestGA(ItemData _data)
    {
        string action = mFreeChestCD.ContainsKey(_data.Id) ? "免費寶箱" : "寶箱";
        GoogleAnalyticsHelper.LogEvent("商城", action, _data.Id);
    }
}
