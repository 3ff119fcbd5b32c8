using Facebook.Unity;
using UnityEngine;
using System.Collections.Generic;
using JsonFx.Json;
using System;

namespace Ixvirex.UI.Lobby.SocialUtility
{
    public class FacebookUtility : SocialUtility
    {
        public bool mGetPermission;

        private List<string> mReadPermissons = new List<string>
        {
            "public_profile",
            "email",
            "user_likes",
            "user_friends"
        };        

        private int mShowFriendCount;

        private List<string> friendsName = new List<string>();
        private List<string> friendsId = new List<string>();
        private List<string> friendsUrl = new List<string>();

        public static System.Action<List<FbFriendData>> Event_FBFriendData = (a) => { };
        public static System.Action<bool> Event_FBGetPermission = (a) => { };
        public static System.Action Event_FBSendComplete = () => { };

        private bool mNoFriends;
        public override void Init()
        {
            try
            {
                if (!FB.IsInitialized)
                {
                    FB.Init(InitCallback, OnHideUnity);
                }
                else
                {
                    FB.ActivateApp();
                }
            }
            catch (Exception)
            {
                DebugHelper.LogError("Facebook init error");
            }
            
        }

        private void InitCallback()
        {
            if (FB.IsInitialized)
            {
                FB.ActivateApp();
            }
            else
            {
                DebugHelper.LogError("Failed to Initialize the Facebook SDK");
            }
        }

        private void OnHideUnity(bool isGameShown)
        {
            if (!isGameShown)
            {
                Time.timeScale = 0;
            }
            else
            {
                Time.timeScale =1;
            }
        }

        public override void Login()
        {
            if (FB.IsLoggedIn)
            {
                FB.LogOut();
                DebugHelper.Log("FB已登入，登出目前帳號");
            }

            FB.LogInWithReadPermissions(mReadPermissons, AuthCallback);
        }

        public void LoginWithCompetence()
        {
            LobbyModal.Instance.LoadingModal.Hide();


            if (mGetPermission == false)
            {
                LobbyModal.Instance.CommunityFBAccountModal.Show(Localization.Get("FB邀請/說明8"));
                LobbyModal.Instance.CommunityFBAccountModal.Event_Confirm = LoginConfirm;
            }
            else
            {
                LobbyModal.Instance.CommunityFBAccountModal.Show(Localization.Get("FB邀請/說明9"));
                LobbyModal.Instance.CommunityFBAccountModal.Event_Confirm = LoginOutConfirm;
            }
        }
        public void LoginConfirm()
        {
            FB.LogInWithReadPermissions(mReadPermissons, PermissonsCallback);
        }

        public void LoginOutConfirm()
        {
            FB.LogOut();
            mGetPermission = false;
            Event_FBGetPermission(mGetPermission);            
            Event_FBFriendData(null);         
        }

        public void CheckPermissions()
        {
#if UNITY_WEBPLAYER
		return ;
#endif


            FB.API("/me/permissions/" + "user_friends", HttpMethod.GET, graphResult =>
            {
                mGetPermission = (graphResult.RawResult.Contains("granted") ? true : false);

                if (mGetPermission) 
                {
                    GetFriendData();
                    Event_FBGetPermission(mGetPermission);
                }

                DebugHelper.Log("[FB] get user_friends permissions:" + mGetPermission);
            });
        }

        private void AuthCallback(ILoginResult result)
        {
            if (FB.IsLoggedIn)
            {
                AnalyseToken();
                AnalyseUserEmail();                
                if (Event_OnAuthOK != null) Event_OnAuthOK();
            }
            else
            {
                DebugHelper.Log("User cancelled login");
            }
        }

        private void PermissonsCallback(ILoginResult result)
        {
            if (FB.IsLoggedIn)
            {
                CheckPermissions();
                if (Event_OnAuthOK != null) Event_OnAuthOK();
            }
        }

        private void AnalyseToken()
        {
            Token = AccessToken.CurrentAccessToken.TokenString;
            UserID = AccessToken.CurrentAccessToken.UserId;
        }

        private void AnalyseUserEmail()
        {
            FB.API("/me?fields=email", HttpMethod.GET, graphResult =>
            {
                if (!string.IsNullOrEmpty(graphResult.Error))
                {
                    DebugHelper.Log("could not get email address");
                    return;
                }
                if(graphResult.ResultDictionary.ContainsKey("email"))
                {
                    Email = graphResult.ResultDictionary["email"] as string;
                }
            });
        }

        private void SendTotalInvite(int sendCount)
        {
            CFBNotify msgInfo = new CFBNotify();
            msgInfo.add = sendCount;

            string msg = "add_fb_notify_invite " + JsonTools.ToJson(msgInfo);

            SocketRequestFactory.Create(SocketReqMode.Default, msg).Send();
        }


        public void GetFriendData()
        {
            mShowFriendCount = ClientData.Instance.ShowFriendCount;
            if (mShowFriendCount > 0)
            {
                friendsName.Clear();
                friendsId.Clear();
                friendsUrl.Clear();


                FB.API ("/me/invitable_friends?fields=name,id,picture.width(100).height(100)&limit=5000" + string.Empty, HttpMethod.GET, delegate(IGraphResult graphResult)
		        {
                        DebugHelper.Log("[FB] start getting fb friends info");

                        var dict = JsonReader.Deserialize(graphResult.RawResult) as Dictionary<string,object>;
                        var data = dict.GetListValue("data");
                        ReadInvitableList(data);
                });
                   
            }
        }
     

        private void ReadInvitableList(List<object> _data)
        {
            if (_data != null && _data.Count > 0)
            {
                foreach (var item in _data)
                {
                    var result = item as Dictionary<string,object>;

                    friendsName.Add(result.GetStringValue("name"));
                    friendsId.Add(result.GetStringValue("id"));

                    result = result.GetDictionaryValue("picture");
                    result = result.GetDictionaryValue("data");
                    friendsUrl.Add(result.GetStringValue("url"));
                }

                DebugHelper.Log("[FB] getting fb friends info finished");
                mNoFriends = false;
                RandomFriends();
            }
            else
            {
                DebugHelper.Log("[FB] user has no fb friend");
                mNoFriends = true;
            }
           
        }

        public void RandomFriends()
        {
			if (ClientData.Instance.FbData.InviteCount > 0 && !mNoFriends && mGetPermission)
            {
                List<FbFriendData> friends = new List<FbFriendData>();
                string[] _friendsName = friendsName.ToArray();
                string[] _friendsId = friendsId.ToArray();
                string[] _friendsUrl = friendsUrl.ToArray();

                if (_friendsId.Length < mShowFriendCount)
                {
                    mShowFriendCount = _friendsId.Length;
                }

                for (int i = 0; i < mShowFriendCount; i++)
                {
                    var randomIndex = UnityEngine.Random.Range(0, friendsId.Count);

                    var rFriendsId = _friendsId[randomIndex];
                    _friendsId[randomIndex] = _friendsId[i];
                    _friendsId[i] = rFriendsId;

                    var rFriendsName = _friendsName[randomIndex];
                    _friendsName[randomIndex] = _friendsName[i];
                    _friendsName[i] = rFriendsName;

                    var rFriendsUrl = _friendsUrl[randomIndex];
                    _friendsUrl[randomIndex] = _friendsUrl[i];
                    _friendsUrl[i] = rFriendsUrl;
                }

                for (int i = 0; i < mShowFriendCount; i++)
                {
                    Dictionary<string, object> dataList = new Dictionary<string, object>();
                    dataList.Add("name", _friendsName[i]);
                    dataList.Add("id", _friendsId[i]);
                    dataList.Add("url", _friendsUrl[i]);
                    FbFriendData fbFriend = new FbFriendData(dataList);
                    friends.Add(fbFriend);
                }

                Event_FBFriendData(friends);
            }
            else
            {
                Event_FBFriendData(null);
            }
        }


        public void SendFBRequest(List<string> inviteList)
        {
            if (inviteList.Count > 0)
            {
                FacebookDelegate<IAppRequestResult> callback = delegate(IAppRequestResult graphResult)
                {
                    if (graphResult.RawResult.Contains("to"))
                    {
                        DebugHelper.Log ("寄發邀請人數 ：" + inviteList.Count);                        
                        for (int i = 0; i < inviteList.Count; i++)
                        {
                            DeleteFriend(inviteList[i]);
                        }
                        GoogleAnalyticsHelper.LogEvent("Facebook社群", "寄送FB邀請");
                        GoogleAnalyticsHelper.LogEvent("Facebook社群", "收到FB邀請通知", inviteList.Count);
                        SendTotalInvite(inviteList.Count);

                        Event_FBSendComplete();
                    }
                };

                FB.AppRequest("引爆射擊新革命，超爽英雄射擊手遊！帶領你的英雄來激鬥！！", OGActionType.TURN, null, inviteList, string.Empty, string.Empty, callback);
			} 
		}


        private void DeleteFriend(string id)
        {
            int index = friendsId.IndexOf(id);

            friendsId.RemoveAt(index);
            friendsName.RemoveAt(index);
            friendsUrl.RemoveAt(index);
        }

        [System.Serializable]
        private class CFBNotify 
        {
            public int add;
        }
    }
}
