/*
 * Turns server messages and the initial player payload into the client's in-memory player state,
 * then tells the UI about the changes. Socket handlers (the com_* methods) parse a JSON string and
 * either raise events or show dialogs. Refresh* methods clear a collection and rebuild it. Update*
 * methods patch entries in place and raise one update callback per batch, only when something
 * changed. RefreshByGetPlayerInitialData calls the refreshers in a fixed order. Roles must be
 * rebuilt before trial roles, because trial data is merged into roles that already exist.
 */
#define ENABLE_DEBUG_LOG

using JsonFx.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Ixvirex;
using Pathfinding;
using Pathfinding.Util;
using UnityEngine;
using Ixvirex.UI;
using System.Net.Sockets;
using Ixvirex.UI.Lobby;
using Ixvirex.UI.Lobby.SocialUtility;

public partial class ClientData
{
    /// <summary>
    /// Handles a broadcast. When result is 1 it dispatches on "type" to the matching event, and
    /// unknown types are ignored. Any other result shows the "err" string through ErrorHandler.
    /// </summary>
    private void com_wall(string value)
    {
        // A payload that is not a JSON object, such as an array or invalid text, returns here
        // without any error shown.
        var jsonObject = JsonReader.Deserialize(value) as Dictionary<string, object>;
        if (null == jsonObject)
            return;

        if (jsonObject.GetIntValue("result") == 1)
        {
            int type = jsonObject.GetIntValue("type");

            switch (type)
            {
                case 1:// 1:配對到房 廣播
                    {
                        // Mode defaults to -1 when the key is missing, and -1 suppresses the
                        // event, so a broadcast without a mode never reaches subscribers.
                        int mode = jsonObject.GetIntValue("mode", -1);
                        if (mode != -1 && null != this.Socket_MatchingBroadcast)
                            this.Socket_MatchingBroadcast(mode);
                    }
                    break;
                case 2:// 2:系統廣播
                    {
                        string content = jsonObject.GetStringValue("content");
                        if (!string.IsNullOrEmpty(content) && null != this.Socket_SystemBroadcast)
                            this.Socket_SystemBroadcast(content);
                    }
                    break;
                case 3: // 跟他人情人節寶箱抽到大獎廣播
                    {
                        var playerName = jsonObject.GetStringValue("name");
                        var luckyBagId = jsonObject.GetStringValue("luckybag_id");
                        var itemId = jsonObject.GetStringValue("item_id");
                        var itemNum = jsonObject.GetStringValue("item_num");

                        // All four fields must be non-empty and a subscriber must exist. item_num
                        // is passed through as text rather than converted to a number.
                        if (!string.IsNullOrEmpty(playerName) &&
                            !string.IsNullOrEmpty(luckyBagId) &&
                            !string.IsNullOrEmpty(itemId) &&
                            !string.IsNullOrEmpty(itemNum) &&
                            null != this.Socket_SystemBroadcast
                        )
                        {
                            const string format = "系統訊息/獲得寶箱大獎";
                            // The localized format string gets its arguments in this order: player
                            // name, lucky bag item name, prize item name, count.
                            var content = string.Format(Localization.Get(format),
                                playerName,
                                Localization.Utility.GetItemName(luckyBagId),
                                Localization.Utility.GetItemName(itemId),
                                itemNum
                            );
                            this.Socket_SystemBroadcast(content);
                        }
                    }
                    break;
                case 4:// 4：邀請組隊（沒有1、2、和3、也沒有out(房間人數)，是新的寫法）
                    {
                        // The invite is built with result forced to 1, region defaulting to 1 and
                        // mode to -1. No field is validated, so subscribers may receive mode -1 or
                        // a null name.
                        var resultJsonData = new STeamInvite()
                        {
                            mode = jsonObject.GetIntValue("mode", -1),
                            name = jsonObject.GetStringValue("name"),
                            team_id = jsonObject.GetStringValue("team_id"),
                            region = jsonObject.GetIntValue("region", 1),
                            result = 1,
                        };

                        if (null != this.Socket_LobbyInviteBroadcast)
                            this.Socket_LobbyInviteBroadcast(resultJsonData);
                    }
                    break;
                // Type 5 carries no payload and only signals subscribers.
                case 5:
                    {
                        if (null != this.Socket_VIPCardRewardBroadcast)
                            this.Socket_VIPCardRewardBroadcast();
                    }
                    break;
            }
        }
        else
        {
            var err = jsonObject.GetStringValue("err");
            ErrorHandler.ShowError(err);
        }
    }

    /// <summary>
    /// Rebuilds mNewsData from "list" and returns the server result code without checking it. The
    /// list is emptied whatever that code is. Entries that are not dictionaries, or whose NewsData
    /// Id is empty, are skipped.
    /// </summary>
    private int RefreshNews(Dictionary<string, object> dict)
    {
        this.mNewsData.Clear();

        // Read before the loop, because the loop reuses the dict parameter for each list entry.
        int result = dict.GetIntValue("result");

        var newsData = dict.GetListValue("list") as List<object>;
        if (null != newsData)
        {
            for (int i = 0; i < newsData.Count; i++)
            {
                dict = newsData.GetDictionaryValue<object>(i) as Dictionary<string, object>;
                if (null == dict)
                    continue;
                var data = new NewsData(dict);
                if (string.IsNullOrEmpty(data.Id))
                    continue;
                this.mNewsData.Add(data);
            }
        }

        return result;
    }

    /// <summary>
    /// Same logic as RefreshNews, but fills the separate mNewsDataV2 list; the two lists never
    /// share entries.
    /// </summary>
    private int RefreshNewsV2(Dictionary<string, object> dict)
    {
        this.mNewsDataV2.Clear();

        int result = dict.GetIntValue("result");

        var newsData = dict.GetListValue("list") as List<object>;
        if (null != newsData)
        {
            for (int i = 0; i < newsData.Count; i++)
            {
                dict = newsData.GetDictionaryValue<object>(i) as Dictionary<string, object>;
                if (null == dict)
                    continue;
                var data = new NewsData(dict);
                if (string.IsNullOrEmpty(data.Id))
                    continue;
                this.mNewsDataV2.Add(data);
            }
        }

        return result;
    }

    /// <summary>
    /// Applies the full initial payload and returns its result code.
    /// </summary>
    private int RefreshByGetPlayerInitialData(Dictionary<string, object> dict)
    {
        int result = dict.GetIntValue("result");

        if (dict.ContainsKey("server_time"))
        {
            int unixSec = dict.GetIntValue("server_time");
            // The offset is local UTC minus server time. For example, if the local clock reads
            // 12:00:10 UTC and server_time maps to 12:00:00, the span is +10 seconds. When the key
            // is absent the offset is zero.
            mServerTimeSpan = DateTime.UtcNow - Utility.GetDateTime(unixSec);
            LoggerBase<Raldalor>.Log("server unix time span: " + mServerTimeSpan.TotalSeconds);
        }
        else
        {
            mServerTimeSpan = new TimeSpan(0);
        }

        // On a null section, roles, stage, mail and toggle still clear their data, while backpack,
        // trial roles and friends keep the old data. RefreshRoles runs before RefreshTrialRoles,
        // so trial entries can match owned roles.
        this.RefreshBackpack(dict.GetDictionaryValue<string, object>("backpack"));
        this.RefreshRoles(dict.GetDictionaryValue<string, object>("roles"));
        this.RefreshTrialRoles(dict.GetDictionaryValue<string, object>("trial_roles"));
        this.RefreshFriends(dict.GetListValue<string, object>("friend"));
        this.RefreshWeaponMaterialGot(dict.GetListValue<string, object>("piece_request"));
        this.RefreshStage(dict.GetDictionaryValue<string, object>("stage"));
        this.RefreshMall(dict.GetDictionaryValue<string, object>("mall"));
        this.RefreshMission(dict.GetDictionaryValue<string, object>("mission"));
        this.RefreshSkinMall(dict.GetDictionaryValue<string, object>("skin_mall"));
        this.RefeshUser(dict.GetDictionaryValue<string, object>("user"));
        this.RefreshMail(dict.GetDictionaryValue<string, object>("mail"));
        this.RefreshToggle(dict.GetDictionaryValue<string, object>("toggle"));
        this.RefreshAttendance(dict.GetDictionaryValue<string, object>("attendance"));
        this.RefreshRankGroup(dict.GetDictionaryValue<string, object>("rank"));
        this.RefreshDirectPurchase(dict.GetListValue<string, object>("direct_purchase"));
        return result;
    }

    /// <summary>
    /// Clears mRoles and refills it keyed by the server key, dropping roles whose Id is empty.
    /// mBattleRole is not cleared here. It is only assigned when null, taking the first valid role
    /// in the dictionary's enumeration order.
    /// </summary>
    private void RefreshRoles(Dictionary<string, object> dict)
    {
        this.mRoles.Clear();

        RoleData role;

        if (null != dict)
        {
            foreach (var kv in dict)
            {
                role = new RoleData(kv.Key, kv.Value as Dictionary<string, object>);
                if (!string.IsNullOrEmpty(role.Id))
                {
                    this.mRoles[kv.Key] = role;

                    if (null == this.mBattleRole)
                        this.mBattleRole = role;
                }
            }
        }
    }

    /// <summary>
    /// A null payload keeps the previous trial roles. Otherwise it rebuilds mTrialRoles, or
    /// attaches trial dates to roles the player already owns.
    /// </summary>
    private void RefreshTrialRoles(Dictionary<string, object> dict)
    {
        if (null == dict)
            return;

        LoggerBase<Raldalor>.Log("RefreshTrialRoles: " + dict.ToJsonString());

        this.mTrialRoles.Clear();

        RoleData trialRole = null;
        foreach (var kv in dict)
        {
            var trialRoleData = kv.Value as Dictionary<string, object>;
            // Removes the "free_" text so the name matches owned role keys, for example "free_abc"
            // becomes "abc". Replace removes every occurrence, not only a leading one.
            string name = kv.Key.Replace("free_", string.Empty);

            if (this.mRoles.ContainsKey(name))
            {
                this.mRoles[name].SetTrialData(trialRoleData);
            }
            else
            {
                // A trial for an unowned role gets defaults before construction: exp 0, level 1
                // and one skin "001" with count 1. It is stored under the original prefixed key.
                var skinData = new Dictionary<string, object>();
                skinData.Add("001", 1);

                // Dictionary.Add throws if the server entry already has exp, level or skin, so
                // trial entries must not include them.
                trialRoleData.Add("exp", "0");
                trialRoleData.Add("level", "1");
                trialRoleData.Add("skin", skinData);

                trialRole = new RoleData(kv.Key, trialRoleData);
                if (!string.IsNullOrEmpty(trialRole.Id))
                {
                    this.mTrialRoles[kv.Key] = trialRole;
                }
            }
        }
    }

    /// <summary>
    /// A null payload leaves the backpack untouched. Otherwise the backpack is emptied first, so
    /// UpdateBackpack treats every incoming item as new and records a notice for each one with a
    /// positive count.
    /// </summary>
    private void RefreshBackpack(Dictionary<string, object> dict)
    {
        if (null == dict)
            return;

        this.mBackpack.Clear();

        this.UpdateBackpack(dict);
    }

    /// <summary>
    /// Seeds every stage listed in Data.Single_section_2 with null server data, so stages the
    /// server doesn't mention still exist. UpdateStage then overwrites the ones it sends.
    /// OnStageUpdate fires here unconditionally and may also fire inside UpdateStage.
    /// </summary>
    private void RefreshStage(Dictionary<string, object> dict)
    {
        this.mStages.Clear();

        foreach (var section2 in Data.Single_section_2.rawData.Values)
        {
            // Stages are stored three levels deep: stage owner key, then chapter, then section,
            // each level created on demand.
            StageDataDictionary.ChapterDict chapter = this.mStages.GetOrNewDict(section2.誰的關卡);
            StageDataDictionary.SectionDict section = chapter.GetOrNewDict(section2.關卡章);
            section[section2.關卡節] = new StageData(section2.誰的關卡, section2.關卡章, section2.關卡節, null);
        }

        this.UpdateStage(dict);

        this.OnStageUpdate();
    }

    /// <summary>
    /// Mail keys are numeric strings converted with Tools.ToUInt32, and non-dictionary values are
    /// skipped. CountUnreadMail only runs when dict is non-null, so clearing by a null payload
    /// leaves the unread count as it was.
    /// </summary>
    private void RefreshMail(Dictionary<string, object> dict)
    {
        this.mMails.Clear();

        if (null != dict)
        {
            Dictionary<string, object> mailDict;
            uint mailId;

            foreach (var kv in dict)
            {
                mailId = Tools.ToUInt32(kv.Key);
                mailDict = kv.Value as Dictionary<string, object>;
                if (null != mailDict)
                    this.mMails[mailId] = new MailData(mailId, mailDict);
            }

            CountUnreadMail();
        }
    }

    private void RefreshToggle(Dictionary<string, object> dict)
    {
        this.mToggle.Clear();

        if (null != dict)
        {
            foreach (var kv in dict)
            {
                // Only a value that converts to exactly 1 becomes true; 0, 2 or any other value
                // becomes false.
                this.mToggle[kv.Key] = Tools.ToInt32(kv.Value) == 1;
            }
        }
    }

    /// <summary>
    /// Merges partial role data. Existing roles are updated in place and new valid roles are added,
    /// taking mBattleRole if it is still null. A key matching a trial role's Name copies that
    /// trial's begin and end dates onto the owned role. The trial is then queued for removal by
    /// RealName.
    /// </summary>
    private void UpdateRoles(Dictionary<string, object> dict)
    {
        if (null == dict)
            return;

        RoleData role;
        List<string> trials = new List<string>();
        foreach (var kv in dict)
        {
            if (this.mRoles.TryGetValue(kv.Key, out role))
            {
                role.UpdateData(kv.Value as Dictionary<string, object>);
            }
            else
            {
                role = new RoleData(kv.Key, kv.Value as Dictionary<string, object>);
                if (!string.IsNullOrEmpty(role.Id))
                {
                    this.mRoles[kv.Key] = role;

                    if (null == this.mBattleRole)
                        this.mBattleRole = role;
                }
            }

            foreach (var trialRole in mTrialRoles.Values)
            {
                if (trialRole.Name.Equals(kv.Key))
                {
                    trials.Add(trialRole.RealName);

                    Dictionary<string, object> data = new Dictionary<string, object>();
                    data.Add("begin_date", trialRole.BeginDate);
                    data.Add("end_date", trialRole.EndDate);
                    this.mRoles[kv.Key].SetTrialData(data);
                    break;
                }
            }
        }

        // Trial roles are removed only after every key has been processed, so each key's trial
        // lookup sees the same mTrialRoles contents.
        for (int i = 0; i < trials.Count; i++)
        {
            this.mTrialRoles.Remove(trials[i]);
        }
    }

    /// <summary>
    /// Each key is a backpack slot id, and its value must be a dictionary with an "item_type" list.
    /// A positive count stores the item; zero or less removes the slot and its notice. A notice is
    /// recorded only for a new slot or a higher count: stored 3 and incoming 5 records one,
    /// incoming 2 replaces silently.
    /// </summary>
    private void UpdateBackpack(Dictionary<string, object> dict)
    {
        if (null == dict)
            return;

        Dictionary<string, object> strDict;
        ItemData itemData;
        List<object> itemType;

        bool isUpdate = false;
        foreach (var kv in dict)
        {
            strDict = kv.Value as Dictionary<string, object>;
            if (null == strDict)
                continue;

            itemType = strDict.GetListValue("item_type") as List<object>;
            if (null == itemType)
                continue;

            itemData = ItemData.CreateItemData(itemType, strDict);

            if (null == itemData)
                continue;
            if (string.IsNullOrEmpty(itemData.Id))
                continue;

            itemData.BackPackID = kv.Key;
            if (itemData.Count > 0)
            {
                if (this.mBackpack.ContainsKey(kv.Key))
                {
                    if (itemData.Count > this.mBackpack[kv.Key].Count)
                        LobbyNotice.RecordItemNoticeData(itemData);
                }
                else
                {
                    LobbyNotice.RecordItemNoticeData(itemData);
                }
                this.mBackpack[kv.Key] = itemData;
            }
            else
            {
                this.mBackpack.Remove(kv.Key);
                LobbyNotice.RemoveNoticeData(itemData.Id);
            }

            // Set for removals too, so a batch that only deletes items still raises
            // OnBackpackUpdate.
            isUpdate = true;

            // Type-specific follow-up also runs for removed items, using the incoming item data.
            UpdateBackpackWithType(itemData, kv.Key);
        }

        if (isUpdate)
        {
            // The member notice check and OnBackpackUpdate run once per batch, not once per item.
            LobbyNotice.CheckToHideMemberNotice();
            this.OnBackpackUpdate();
        }
    }

    /// <summary>
    /// Same add, remove and notice rules as the dictionary overload, but reads typed BackpackUnit
    /// entries keyed by unit id. Units with a null item_type or fewer than two elements in it are
    /// skipped.
    /// </summary>
    private void UpdateBackpack(IList<BackpackUnit> _units)
    {
        if (null == _units || _units.Count < 1)
            return;

        ItemData itemData;
        bool isUpdate = false;

        for (int _index = 0; _index < _units.Count; _index++)
        {
            BackpackUnit _unit = _units[_index];
            if (null == _unit)
                continue;

            if (null == _unit.item_type || _unit.item_type.Length < 2)
                continue;

            itemData = ItemData.CreateItemData(_unit);

            if (null == itemData)
                continue;
            if (string.IsNullOrEmpty(itemData.Id))
                continue;

            itemData.BackPackID = _unit.id;
            if (itemData.Count > 0)
            {
                if (this.mBackpack.ContainsKey(_unit.id))
                {
                    if (itemData.Count > this.mBackpack[_unit.id].Count)
                        LobbyNotice.RecordItemNoticeData(itemData);
                }
                else
                {
                    LobbyNotice.RecordItemNoticeData(itemData);
                }
                this.mBackpack[_unit.id] = itemData;
            }
            else
            {
                this.mBackpack.Remove(_unit.id);
                LobbyNotice.RemoveNoticeData(itemData.Id);
            }

            isUpdate = true;

            UpdateBackpackWithType(itemData, _unit.id);
        }

        if (isUpdate)
        {
            LobbyNotice.CheckToHideMemberNotice();
            this.OnBackpackUpdate();
        }
    }

    /// <summary>
    /// Refreshes the lobby counters that depend on an item type. Skin materials and weapons update
    /// exchange or upgrade counts, and chest items are logged. Other types do nothing.
    /// </summary>
    private void UpdateBackpackWithType(ItemData _data, string _backpackID)
    {
        switch (_data.Type)
        {
            case (int)ItemDataType.SkinMaterial:
                LobbyNotice.UpdateSkinExchangeCount();
                break;

            case (int)ItemDataType.Weapon:
                LobbyNotice.UpdateWeaponUpgradableCount();
                LobbyNotice.UpdateWeaponExchangeCount();
                break;

            case (int)ItemDataType.ChestItem:
                LogFreeChestGA(_data);
                break;
        }
    }

    /// <summary>
    /// Shows rewards in the lobby modal's dialog when a lobby exists, and otherwise through
    /// UIManager. With neither present, the list is not shown anywhere.
    /// </summary>
    private void ShowRewardItem(List<IRewardItem> _list)
    {
        if (null == _list || _list.Count == 0)
        {
            return;
        }

        // If there has lobby modal, show the dialog on lobby.
        if (LobbyModal.IsExists)
        {
            LobbyModal.Instance.RewardItemsDialog.Show(_list);
        }
        // If there hasn't lobby modal, but has ui manager, show the dialog without lobby modal.
        else if (UIManager.IsExists)
        {
            UIManager.Instance.RewardItemsUI.Show(_list);
        }
    }

    /// <summary>
    /// Reads nested maps of stage key, then chapter index, then section index, then section data.
    /// Keys that don't parse as integers are skipped: "3" is used, "x" is not. Each section listed
    /// is replaced by a fresh StageData.
    /// </summary>
    private void UpdateStage(Dictionary<string, object> dict)
    {
        if (null == dict)
            return;

        int chapterIndex, sectionIndex;

        bool isUpdate = false;

        foreach (var singleStageKey in dict.Keys)
        {
            if (string.IsNullOrEmpty(singleStageKey))
                continue;

            var singleStageDictionary = dict.GetDictionaryValue(singleStageKey) as Dictionary<string, object>;
            if (null == singleStageDictionary)
                continue;

            StageDataDictionary.ChapterDict chapter = this.mStages.GetOrNewDict(singleStageKey);

            foreach (var chapterIndexKey in singleStageDictionary.Keys)
            {
                if (!int.TryParse(chapterIndexKey, out chapterIndex))
                    continue;

                var chapterDictionary = singleStageDictionary.GetDictionaryValue(chapterIndexKey) as Dictionary<string, object>;
                if (null == chapterDictionary)
                    continue;

                StageDataDictionary.SectionDict section = chapter.GetOrNewDict(chapterIndex);

                foreach (var sectionIndexKey in chapterDictionary.Keys)
                {
                    if (!int.TryParse(sectionIndexKey, out sectionIndex))
                        continue;

                    var sectionData = chapterDictionary.GetDictionaryValue(sectionIndexKey) as Dictionary<string, object>;
                    if (null == sectionData)
                        continue;

                    section[sectionIndex] = new StageData(singleStageKey, chapterIndex, sectionIndex, sectionData);

                    isUpdate = true;
                }

                // Sections are recalculated before their chapter, so chapter totals see the new
                // section values. ReCalc runs even when no section in the chapter was written.
                section.ReCalc();
            }

            chapter.ReCalc();
        }

        // Fires only if at least one section was written.
        if (isUpdate)
            this.OnStageUpdate();
    }

    /// <summary>
    /// Exposes the live list, so holders see later Clear and Add calls made by com_do_guestID_info.
    /// </summary>
    public List<SocialPlatform> GID_BindList { get { return mGID_BindList; } }

    /// <summary>
    /// Expects an array of [result, data]. On "1", data holds user ids under "google" and "fb". The
    /// list always ends with exactly those two entries, even when an id is missing. On any other
    /// result, element 1 is shown as the message. The Count check only guards against an empty
    /// array; element 1 is assumed to exist.
    /// </summary>
    private void com_do_guestID_info(string value)
    {
        List<object> jsonObject = JsonReader.Deserialize(value) as List<object>;
        if (jsonObject == null || jsonObject.Count == 0)
        {
            DebugHelper.LogError("com_do_guestID_info null !");
            return;
        }

        string result = Tools.ToString(jsonObject[0]);
        if (result == "1")
        {
            var data = jsonObject[1] as Dictionary<string, object>;

            var google = new SocialPlatform();
            google.Name = "google";
            google.UserID = data.GetStringValue(google.Name);

            var facebook = new SocialPlatform();
            facebook.Name = "fb";
            facebook.UserID = data.GetStringValue(facebook.Name);

            mGID_BindList.Clear();
            mGID_BindList.Add(google);
            mGID_BindList.Add(facebook);

            if (null != Event_GID_Info)
                Event_GID_Info(mGID_BindList);
        }
        else
        {
            if (LobbyModal.Instance != null)
            {
                string reason = Tools.ToString(jsonObject[1]);
                LobbyModal.Instance.SystemMessageDialog.Show(string.Empty, reason);
            }
        }
    }

    /// <summary>
    /// Expects [result, platform name, user id, message]. The message at index 3 is shown whether
    /// binding succeeded or not, so failure replies also need four elements.
    /// </summary>
    private void com_do_guestID_bind(string value)
    {
        LobbyModal.Instance.LoadingModal.Hide();

        List<object> jsonObject = JsonReader.Deserialize(value) as List<object>;
        if (jsonObject == null || jsonObject.Count == 0)
        {
            DebugHelper.LogError("com_do_guestID_bind null !");
            return;
        }

        string result = Tools.ToString(jsonObject[0]);
        if (result == "1")
        {
            var bindPlatform = new SocialPlatform();
            bindPlatform.Name = Tools.ToString(jsonObject[1]);
            bindPlatform.UserID = Tools.ToString(jsonObject[2]);

            if (Event_BindInfo != null)
                Event_BindInfo(bindPlatform);
        }

        if (LobbyModal.Instance != null)
        {
            string reason = Tools.ToString(jsonObject[3]);
            LobbyModal.Instance.SystemMessageDialog.Show(string.Empty, reason);
        }
    }

    /// <summary>
    /// Expects [result, platform id, message]; the message at index 2 is shown on success and
    /// failure alike.
    /// </summary>
    private void com_do_guestID_unbind(string value)
    {
        LobbyModal.Instance.LoadingModal.Hide();

        List<object> jsonObject = JsonReader.Deserialize(value) as List<object>;
        if (jsonObject == null || jsonObject.Count == 0)
        {
            DebugHelper.LogError("do_guestID_unbind null !");
            return;
        }

        string result = Tools.ToString(jsonObject[0]);
        if (result == "1")
        {
            string platformID = Tools.ToString(jsonObject[1]);
            if (Event_UnBindInfo != null)
                Event_UnBindInfo(platformID);
        }

        if (LobbyModal.Instance != null)
        {
            string reason = Tools.ToString(jsonObject[2]);
            LobbyModal.Instance.SystemMessageDialog.Show(string.Empty, reason);
        }
    }

    /// <summary>
    /// Expects [result, platform name, user id, message]. Success raises the bind event, then shows
    /// the message and returns to the launcher after it is dismissed. Failure shows the message in
    /// an error hint and stays in the current scene.
    /// </summary>
    private void com_do_guestID_switch(string value)
    {
        LobbyModal.Instance.LoadingModal.Hide();

        List<object> jsonObject = JsonReader.Deserialize(value) as List<object>;
        if (jsonObject == null || jsonObject.Count == 0)
        {
            DebugHelper.LogError("do_guestID_switch null !");
            ErrorHandler.ShowError("EXXXX");
            return;
        }

        string result = Tools.ToString(jsonObject[0]);
        if (result == "1")
        {
            var bindPlatform = new SocialPlatform();
            bindPlatform.Name = Tools.ToString(jsonObject[1]);
            bindPlatform.UserID = Tools.ToString(jsonObject[2]);

            if (Event_BindInfo != null)
                Event_BindInfo(bindPlatform);

            string title = string.Empty;
            string reason = Tools.ToString(jsonObject[3]);
            Undead.StartCo(BackToLauncher(title, reason));
        }
        else
        {
            string reason = Tools.ToString(jsonObject[3]);
            HintPanel.Show("ERROR", reason, HintPanel.ButtonType.確認);
        }
    }

    /// <summary>
    /// When the fbinvite toggle is on, copies the invite counts, coin count and friend display
    /// count from the reply. When it is off, only InviteCount is set to 0 and the other values keep
    /// their previous contents.
    /// </summary>
    private void com_get_fb_notify_invite(string value)
    {
        if (LobbyModal.IsExists)
        {
            LobbyModal.Instance.LoadingModal.Hide();
        }

        Dictionary<string, object> jsonObject = JsonReader.Deserialize(value) as Dictionary<string, object>;
        if (jsonObject == null || jsonObject.Count == 0)
        {
            DebugHelper.LogError("get_fb_notify_invite null !");
            return;
        }
        // 活動時間內
        if (ClientData.Instance.IsToggle(ServerToggleType.fbinvite.ToString()))
        {
            FbData.InviteCount = jsonObject.GetIntValue("canInvite");

            FbData.MaxInviteCount = jsonObject.GetIntValue("maxInvite");

            FbData.CoinCount = jsonObject.GetIntValue("gmoney");
            ShowFriendCount = jsonObject.GetIntValue("show");
        }
        else
        {
            FbData.InviteCount = 0;//不開放
        }

        Event_UpdateFbCanInvite();
    }

    /// <summary>
    /// Requires result 1, otherwise shows the error and stops. The reward list must be built before
    /// mUserData.UpdateMoney: FBInsertMoneyReward diffs the new total against the current gold, and
    /// updating first would make the difference zero.
    /// </summary>
    private void com_add_fb_notify_invite(string value)
    {
        if (LobbyModal.IsExists)
        {
            LobbyModal.Instance.LoadingModal.Hide();
        }

        Dictionary<string, object> jsonObject = JsonReader.Deserialize(value) as Dictionary<string, object>;
        if (jsonObject == null || jsonObject.Count == 0)
        {
            DebugHelper.LogError("add_fb_notify_invite null !");
            return;
        }

        int result = jsonObject.GetIntValue("result");
        if (result != 1)
        {
            ErrorHandler.ShowError(jsonObject.GetString("err"));
            return;
        }

        #region income
        Dictionary<string, object> dict = jsonObject.GetDictionaryValue("item");
        // dict is used without a null check, so a successful reply must carry an "item" object.
        List<object> money = dict.GetListValue("money");
        //剩餘次數
        FbData.InviteCount = jsonObject.GetIntValue("canInvite");
        Event_UpdateFbCanInvite();
        #endregion

        #region Show & Update
        mFBInviteRewardList.Clear();

        FBInsertMoneyReward(money);

        if (mFBInviteRewardList.Count > 0 && Event_ShowFBInviteRewards != null)
            Event_ShowFBInviteRewards(mFBInviteRewardList);
        mUserData.UpdateMoney(money);
        #endregion
    }

    /// <summary>
    /// Treats element 1 of the money list as the new gold total and adds a gold reward for the
    /// increase, clamped to 0..999999. For example, gold 500 and a new total of 800 gives 300. A
    /// new total of 400 gives -100, which clamps to 0 and adds nothing.
    /// </summary>
    private void FBInsertMoneyReward(List<object> moneyData)
    {
        if (null == moneyData)
            return;

        ItemData coinReward;
        var changeValue = moneyData.GetIntValue(1) - mUserData.Gold;
        changeValue = Mathf.Clamp(changeValue, 0, 999999);
        if (changeValue > 0)
        {
            coinReward = ItemData.CreateMockItemData(RewardType.Gold, changeValue);
            mFBInviteRewardList.Add(coinReward);
        }
    }

    /// <summary>
    /// 1. 回到launcher
    /// 2. 顯示登出訊息
    /// </summary>
    /// <param name="value"></param>
    private void com_logout(string value)
    {
        //登出：請重新啟動遊戲

        string title = string.Empty;
        // Shows the localized logout message, then returns to the launcher after the player
        // confirms.
        string message = Localization.Get("設定選單提示/6");

        Undead.StartCo(BackToLauncher(title, message));
    }

    /// <summary>
    /// Coroutine started through Undead.StartCo. It waits on HintPanel.Wait until the hint is
    /// dismissed, so the scene switch happens only after confirmation.
    /// </summary>
    IEnumerator BackToLauncher(string _title, string _msg)
    {
        HintPanel.Show(_title, _msg, HintPanel.ButtonType.確認);
        yield return HintPanel.Wait();
        SceneSwitch.SwitchTo("Launcher");
    }

    /// <summary>
    /// A null list keeps the current friends. Otherwise friends are rebuilt keyed by UId, entries
    /// with an empty UId are skipped, and a repeated UId keeps the last one. The leaderboard
    /// receives a copy of the keys before counts and listeners are updated.
    /// </summary>
    private void RefreshFriends(List<object> list)
    {
        if (null == list)
            return;

        this.mFriends.Clear();

        FriendData friend;
        Dictionary<string, object> dict;

        for (int i = 0; i < list.Count; i++)
        {
            if (null != (dict = list.GetDictionaryValue<object>(i) as Dictionary<string, object>))
            {
                friend = new FriendData(dict);
                if (string.IsNullOrEmpty(friend.UId))
                    continue;
                this.mFriends[friend.UId] = friend;
            }
        }

        Leaderboard.OnRelationshipUpdate(new List<string>(this.mFriends.Keys));

        CountFriendInviteRequest();
        this.OnFriendListUpdated();
    }

    /// <summary>
    /// An unknown uid is ignored and raises no event.
    /// </summary>
    private void RefreshFriendOnlineStatus(string uid, bool isOnline)
    {
        FriendData friend = null;
        if (this.mFriends.TryGetValue(uid, out friend))
        {
            friend.ChangeOnlineStatus(isOnline);
            this.OnFriendListUpdated();
        }
    }

    /// <summary>
    /// Recounts from zero on every call. Relationships other than BeInvited and Friend are counted
    /// in neither total. The community page notice is then set from IsCommunityNoticeOn.
    /// </summary>
    private void CountFriendInviteRequest()
    {
        CompanyInviteRequest = 0;
        FriendCount = 0;

        foreach (var friend in mFriends.Values)
        {
            if (friend.Relationship == FriendData.RelationType.BeInvited)
            {
                CompanyInviteRequest++;
            }
            else if (friend.Relationship == FriendData.RelationType.Friend)
            {
                FriendCount++;
            }
        }

        LobbyEventDispatcher.SetPageNotice(LobbyPage.CommunityMain, this.IsCommunityNoticeOn);
    }
}
