/*
 * Handles server replies for friend management and for weapon-material requests between friends,
 * turning each JSON string into plain values and passing them to the matching Socket_ delegate.
 * Most friend handlers share one shape: deserialize to a dictionary, read "result", on 1 hand the
 * "friend" array to RefreshFriends, otherwise show "err" as an error, and then notify the listener
 * even when parsing failed. The weapon-material handlers build request and supporter lists and
 * apply any "backpack" or "money" block before notifying. They also feed RefreshWeaponMaterialGot,
 * which stores the received count and the ask permission, updates the community page notice and
 * raises OnWeaponMaterialGotUpdated.
 */
using System.Collections.Generic;

using JsonFx.Json;
using UnityEngine;
using DOTWeen = DG.Tweening;

using Ixvirex;
using Ixvirex.UI;
using Ixvirex.UI.Lobby;

public partial class ClientData
{
    /// <summary>
    /// Only the first entry of the "friend" array becomes a FriendData and any further entries are
    /// ignored; the listener gets null when the array is missing or empty, or when its first entry
    /// isn't an object.
    /// </summary>
    private void com_search_friend(string value)
    {
        var data  = JsonReader.Deserialize(value) as Dictionary<string, object>;
        // Stays 0 when the reply isn't a JSON object, so listeners can tell a parse failure from a
        // status sent by the server.
        var status= 0;
        var err   = string.Empty;
        
        var friendData = default(FriendData);
        
        if (data != null)
        {
            status = data.GetIntValue("result");
            if (status == 1)
            {
                var friendList  = data.GetListValue("friend");
                
                if (friendList != null && friendList.Count > 0)
                {
                    data        = friendList.GetDictionaryValue(0) as Dictionary<string, object>;
                    
                    if (data != null)
                        friendData  = new FriendData(data);
                }
            }
            else
            {
                err  = data.GetStringValue("err");
                err.ShowError();
            }
        }
        
        // Raised in every case, failure included, so whoever waits on the search always gets an
        // answer.
        if (null != Socket_SearchFriend)
            Socket_SearchFriend(status, err, friendData);
    }
    
    /// <summary>
    /// On success the reply carries the friend array, which goes through RefreshFriends before the
    /// listener runs, so listeners are called after that refresh.
    /// </summary>
    private void com_invite_friend(string value)
    {
        var data    = JsonReader.Deserialize(value)     as Dictionary<string, object>;
        
        var status  = 0;
        var err     = string.Empty;
        
        if (data != null)
        {
            status  = data.GetIntValue("result");
            if (status == 1)
            {
                RefreshFriends(data.GetListValue("friend"));
            }
            else
            {
                err = data.GetStringValue("err");
                err.ShowError();
            }
        }
        
        if (null != Socket_InviteFriend)
            Socket_InviteFriend(status, err);
    }
    
    private void com_accept_friend(string value)
    {
        var data    = JsonReader.Deserialize(value)     as Dictionary<string, object>;
        
        var status  = 0;
        var err     = string.Empty;
        
        if (data != null)
        {
            status  = data.GetIntValue("result");
            
            if (status == 1)
            {
                RefreshFriends(data.GetListValue("friend"));
            }
            else
            {
                err = data.GetStringValue("err");
                err.ShowError();
            }
        }
        
        if (null != Socket_AcceptFriend)
            Socket_AcceptFriend(status, err);
    }
    
    private void com_reject_friend(string value)
    {
        var data    = JsonReader.Deserialize(value)     as Dictionary<string, object>;
        
        var status  = 0;
        var err     = string.Empty;
        
        if (data != null)
        {
            status  = data.GetIntValue("result");
            
            if (status == 1)
            {
                RefreshFriends(data.GetListValue("friend"));
            }
            else
            {
                err = data.GetStringValue("err");
                err.ShowError();
            }
        }
        
        if (null != Socket_RejectFriend)
            Socket_RejectFriend(status, err);
    }
    
    /// <summary>
    /// Shares the shape of com_reject_friend and ends in the same Socket_RejectFriend delegate, so
    /// one callback receives both single and reject-all replies.
    /// </summary>
    private void com_reject_all_friend(string value)
    {
        var data    = JsonReader.Deserialize(value)     as Dictionary<string, object>;
        
        var status  = 0;
        var err     = string.Empty;
        
        if (data != null)
        {
            status  = data.GetIntValue("result");
            
            if (status == 1)
            {
                RefreshFriends(data.GetListValue("friend"));
            }
            else
            {
                err = data.GetStringValue("err");
                err.ShowError();
            }
        }
        
        if (null != Socket_RejectFriend)
            Socket_RejectFriend(status, err);
    }
    
    private void com_del_friend(string value)
    {
        var data    = JsonReader.Deserialize(value)     as Dictionary<string, object>;
        
        var status  = 0;
        var err     = string.Empty;
        
        if (data != null)
        {
            status  = data.GetIntValue("result");
            
            if (status == 1)
            {
                RefreshFriends(data.GetListValue("friend"));
            }
            else
            {
                err = data.GetStringValue("err");
                err.ShowError();
            }
        }
        
        if (null != Socket_DeleteFriend)
            Socket_DeleteFriend(status, err);
    }
    
    /// <summary>
    /// Builds a fresh list on each call and drops entries that aren't objects or whose UId is null
    /// or empty, so three entries with one blank UId yield two. On failure or a parse error the
    /// listener still gets an empty list, never null.
    /// </summary>
    private void com_recommend_friend(string value)
    {
        var data    = JsonReader.Deserialize(value)     as Dictionary<string, object>;
        
        var status  = 0;
        var err     = string.Empty;
        var list    = new List<FriendData>();
        
        if (data != null)
        {
            status  = data.GetIntValue("result");
            
            if (status == 1)
            {
                var memberList  = data.GetListValue("friend");
                var member      = default(FriendData);
                
                if (null != memberList)
                {
                    for (var i = 0; i < memberList.Count; i++)
                    {
                        var d = memberList.GetDictionaryValue(i) as Dictionary<string, object>;
                        
                        if (null != d)
                        {
                            member = new FriendData(d);
                            
                            if (!string.IsNullOrEmpty(member.UId))
                            {
                                list.Add(member);
                            }
                        }
                    }
                }
            }
            else
            {
                err = data.GetStringValue("err");
                err.ShowError();
            }
        }
        
        if (null != Socket_RecommandFriend)
            Socket_RecommandFriend(status, err, list);
    }
    
    private void com_accept_all_friend(string value)
    {
        var data    = JsonReader.Deserialize(value)     as Dictionary<string, object>;
        
        var status  = 0;
        var err     = string.Empty;
        
        if (data != null)
        {
            status  = data.GetIntValue("result");
            
            if (status == 1)
            {
                RefreshFriends(data.GetListValue("friend"));
            }
            else
            {
                err = data.GetStringValue("err");
                err.ShowError();
            }
        }
        
        if (null != Socket_AcceptAllFriend)
            Socket_AcceptAllFriend(status, err);
    }
    
    private void com_get_friend_list(string value)
    {
        // Hidden before parsing so the loading overlay closes even when the reply can't be read.
        LobbyModal.Instance.LoadingModal.Hide();
        
        var data    = JsonReader.Deserialize(value)     as Dictionary<string, object>;
        
        var status  = 0;
        var err     = string.Empty;
        
        if (data != null)
        {
            status  = data.GetIntValue("result");
            
            if (status == 1)
            {
                RefreshFriends(data.GetListValue("friend"));
            }
            else
            {
                err = data.GetStringValue("err");
                err.ShowError();
            }
        }
        
        if (null != Socket_GetFriendList)
            Socket_GetFriendList(status, err);
    }
    
    /// <summary>
    /// Marks the friend named by "fuid" as online. No listener is raised, and a non-1 result or an
    /// unreadable reply is dropped without any error message.
    /// </summary>
    private void com_friend_login(string value)
    {
        var data    = JsonReader.Deserialize(value)     as Dictionary<string, object>;
        
        if (data != null)
        {
            var status = data.GetIntValue("result");
            
            if (status == 1)
            {
                var fuid    = data.GetStringValue("fuid");
                RefreshFriendOnlineStatus(fuid, true);
            }
        }
    }
    
    /// <summary>
    /// Counterpart of com_friend_login that passes false to mark the friend offline; failures are
    /// likewise dropped silently.
    /// </summary>
    private void com_friend_logout(string value)
    {
        var data    = JsonReader.Deserialize(value)     as Dictionary<string, object>;
        
        if (data != null)
        {
            var status = data.GetIntValue("result");
            
            if (status == 1)
            {
                var fuid    = data.GetStringValue("fuid");
                RefreshFriendOnlineStatus(fuid, false);
            }
        }
    }

    /// <summary>
    /// Parses the user's own request ("self"), the friends' open requests ("list") and, when the
    /// key exists, the supporters. reqList and supList stay null on failure, and supList also stays
    /// null on success when "supporter" is absent, so listeners must null-check both. Unlike the
    /// friend handlers, an error here is only passed on, never shown.
    /// </summary>
    private void com_piece_request_list(string value)
    {
        var data    = JsonReader.Deserialize(value)     as Dictionary<string, object>;
        
        var status  = 0;
        var err     = string.Empty;
        var self    = default(WeaponMaterialRequestData);
        
        var reqList = default(List<WeaponMaterialRequestData>);
        var supList = default(List<WeaponMaterialSupportData>);
            
        if (null != data)
        {
            status  = data.GetIntValue("result");
            if (status == 1)
            {
                self  = new WeaponMaterialRequestData(data.GetDictionaryValue("self"));
                reqList = new List<WeaponMaterialRequestData>();

                // A missing "list" falls back to an empty list, so the loop does nothing; entries
                // that aren't objects reach the constructor as null.
                foreach (var d in data.GetListValue("list", new List<object>()))
                {
                    reqList.Add(new WeaponMaterialRequestData(d as Dictionary<string, object>));
                }

                if (data.ContainsKey("supporter"))
                {
                    supList = new List<WeaponMaterialSupportData>();
                    foreach (var d in data.GetListValue("supporter", new List<object>()))
                    {
                        supList.Add(new WeaponMaterialSupportData(d as Dictionary<string, object>));
                    }
                }

                // The backpack is updated and OnBackpackUpdate raised before the listener below
                // runs, so listeners read the new contents.
                if (data.ContainsKey("backpack"))
                {
                    UpdateBackpack(data.GetDictionaryValue("backpack"));
                    if (OnBackpackUpdate != null)
                        OnBackpackUpdate();
                }
            }
            else
            {
                err     = data.GetStringValue("err");

            }
        }

        // Set only on success. The received count is reset to 0, and asking is allowed only when
        // self.Until is 0 or less: Until 0 gives {0, 1}, so CanAskWeaponMaterial becomes true;
        // Until 120 gives {0, 0}, so it becomes false.
        if (null != self)
            RefreshWeaponMaterialGot(new List<object>{ 0, self.Until > 0 ? 0 : 1});
        
        if (null != Socket_GetWeaponMaterialRequestList)
            Socket_GetWeaponMaterialRequestList(status, err, self, reqList, supList);
    }
    
    /// <summary>
    /// Handles the reply to supporting a friend's request. Besides the refreshed own request and
    /// request list, it returns the supported friend's "fuid", optional rewards and optional
    /// backpack and money blocks. rewards stays null when "reward" is absent, and every output
    /// stays null on failure.
    /// </summary>
    private void com_support_piece_request(string value)
    {
        var data    = JsonReader.Deserialize(value)     as Dictionary<string, object>;
        
        var status  = 0;
        var err     = string.Empty;
        var reqData = default(WeaponMaterialRequestData);
        var reqList = default(List<WeaponMaterialRequestData>);
        var reqFuid = default(string);
        var rewards = default(List<object>);
            
        if (null != data)
        {
            status = data.GetIntValue("result");
            
            if (status == 1)
            {
                reqData = new WeaponMaterialRequestData(data.GetDictionaryValue("self"));
                reqList = new List<WeaponMaterialRequestData>();
                
                foreach (var d in data.GetListValue("list", new List<object>()))
                {
                    reqList.Add(new WeaponMaterialRequestData(d as Dictionary<string, object>));
                }

                reqFuid = data.GetStringValue("fuid");
                if (data.ContainsKey("reward")) {
                    rewards = data.GetListValue("reward");
                }
                
                if (data.ContainsKey("backpack"))
                {
                    UpdateBackpack(data.GetDictionaryValue("backpack"));
                    if (OnBackpackUpdate != null)
                        OnBackpackUpdate();
                }

                // Money is applied and OnMoneyUpdated raised before the listener fires, in the
                // same order as the backpack block above.
                if (data.ContainsKey("money"))
                {
                    mUserData.UpdateMoney(data.GetListValue("money"));
                    if (OnMoneyUpdated != null)
                        OnMoneyUpdated();
                }
			}
            else
            {
                err = data.GetStringValue("err");
            }
        }
        
        if (null != Socket_SupportWeaponMaterial)
            Socket_SupportWeaponMaterial(status, err, reqData, reqList, reqFuid, rewards);
    }

    /// <summary>
    /// After a successful ask, RefreshWeaponMaterialGot gets {0, 0}, which clears the received
    /// count and turns asking off until a later reply sets the flag again.
    /// </summary>
    private void com_ask_piece_request(string value)
    {
        var data    = JsonReader.Deserialize(value)     as Dictionary<string, object>;
        
        var status  = 0;
        var error   = string.Empty;
        var self    = default(WeaponMaterialRequestData);
        var reqList = default(List<WeaponMaterialRequestData>);
        
        if (null != data)
        {
            status  = data.GetIntValue("result");
            if (status == 1)
            {
                self = new WeaponMaterialRequestData(data.GetDictionaryValue("self"));
                
                reqList = new List<WeaponMaterialRequestData>();
                foreach (var d in data.GetListValue("list", new List<object>()))
                {
                    reqList.Add(new WeaponMaterialRequestData(d as Dictionary<string, object>));
                }
                RefreshWeaponMaterialGot(new List<object>{ 0, 0});
            }
            else
            {
                error = data.GetStringValue("err");
            }
        }
        
        if (null != Socket_AskWeaponMaterial)
            Socket_AskWeaponMaterial(status, error, self, reqList);
    }

    /// <summary>
    /// Hides the request UI before parsing so it closes whatever the reply holds. The
    /// "piece_request" array is read as [received count, ask flag], and no update happens when the
    /// key is missing.
    /// </summary>
    private void com_piece_request_amount(string value)
    {
        RequestBase.HideUI();

        var data = JsonReader.Deserialize(value) as Dictionary<string, object>;

        if (null != data)
        {
            if (data.ContainsKey("piece_request"))
            {
                RefreshWeaponMaterialGot(data.GetListValue("piece_request"));

            }
        }
    }
    
    
    
    /// <summary>
    /// Index 0 is the received amount and index 1 the ask flag, where only exactly 1 allows asking.
    /// Both fields are set before the community page notice is recomputed from IsCommunityNoticeOn,
    /// and OnWeaponMaterialGotUpdated is raised last.
    /// </summary>
    private void RefreshWeaponMaterialGot(List<object> list)
    {
        WeaponMaterialGot   = list.GetIntValue(0);
        CanAskWeaponMaterial = list.GetIntValue(1) == 1;
        
        LobbyEventDispatcher.SetPageNotice(LobbyPage.CommunityMain, IsCommunityNoticeOn);
        
        if (null != OnWeaponMaterialGotUpdated)
            OnWeaponMaterialGotUpdated();
    }
}
