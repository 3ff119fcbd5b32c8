/*
 * Keeps the lobby chat state: a per-type channel for each message kind, a combined channel that
 * receives every message, and a cache that holds the channel the UI is viewing. Socket and lobby
 * events are turned into localized chat lines. Each line goes through AddMessage, which stores it
 * in the channel for its type and in the combined channel, then raises Event_NewMessage. While no
 * instance is live (after Destroy), static handlers put whispers, invites and refusals into a
 * static queue. A new instance, reached through Instance, takes over the socket events, and
 * CheckMissingMessage then replays the queued entries into the channels.
 */
namespace Ixvirex.UI.Lobby.Chat
{
    using System.Collections.Generic;

    public class ChatModel
    {
        /// <summary>
        /// Cap on the cached line count; IsFull reports true once CachedDataCount reaches this
        /// value, for example 50 of 50.
        /// </summary>
        public const int MSG_LIMIT = 50;

        /// <summary>
        /// Holds one socket event that arrived while no ChatModel was live. The queue handlers
        /// never set Callback, and CheckMissingMessage passes null in its place.
        /// </summary>
        private struct ChatQueueData
        {
            public string Sender, To, Message;

            public MessageType Type;

            public System.Action Callback;

            public long Time;
        }

        /// <summary>
        /// Created lazily by Instance and cleared by Destroy, so the next access after Destroy
        /// builds a new model and resubscribes.
        /// </summary>
        private static ChatModel mInstance;

        /// <summary>
        /// The channel whose Data UpdateCachedData copies into the cache; SwitchChannel sets it,
        /// and it starts as the combined channel.
        /// </summary>
        private IChannel mCurrentChannel;

        private CacheChannelData mCacheData = new CacheChannelData();

        /// <summary>
        /// Receives the same cell object that each per-type channel returns from AddMessage, so it
        /// holds every message in arrival order.
        /// </summary>
        private AllChannelModel mAllChannel = new AllChannelModel();

        private ChannelBase mSystemChannel = new SystemChannelModel();

        private ChannelBase mDisposableSystemChannel = new DisposableSystemChannelModel();

        private ChannelBase mPublicChannel = new PublicChannelModel();

        private ChannelBase mPrivateChannel = new PrivateChannelModel();

        private ChannelBase mTeamChannel = new TeamChannelModel();

        /// <summary>
        /// Lists the five per-type channels so Event_Named can rename in each; the combined channel
        /// is not in this array.
        /// </summary>
        private ChannelBase[] mAllChannelCollection = new ChannelBase[] { };

        /// <summary>
        /// Static so it survives Destroy; it fills only while the queue handlers are subscribed,
        /// and CheckMissingMessage empties it.
        /// </summary>
        private static List<ChatQueueData> mChatQueue = new List<ChatQueueData>();

        public event System.Action<MessageType> Event_NewMessage;

        public event System.Action Event_ChangeName;

        public static ChatModel Instance
        {
            // Lazy creation: the first access, or the first after Destroy, runs the constructor,
            // which attaches this instance to ClientData.
            get { return mInstance = (mInstance == null ? new ChatModel() : mInstance); }
        }

        public ChatModel()
        {
            mAllChannelCollection = new ChannelBase[]
            {
                mSystemChannel,
                mDisposableSystemChannel,
                mPublicChannel,
                mPrivateChannel,
                mTeamChannel,
            };
            // Starts on the combined view, which matches the default case of SwitchChannel.
            mCurrentChannel = mAllChannel;

            ClientData mData = ClientData.Instance;


            mData.Socket_Talk += Event_Talk;
            mData.Socket_TeamTalk += Event_TeamTalk;
            mData.Socket_Whisper += Event_Whisper;
            mData.Socket_TalkFailed += Event_TalkFailed;
            mData.Socket_WhisperFailed += Event_WhisperFailed;
            mData.Socket_MatchingBroadcast += Event_MatchingBroadcast;
            mData.Socket_SystemBroadcast += Event_SystemBroadcast;
            mData.Socket_LobbyInviteBroadcast += Event_LobbyInvite;
            mData.Socket_TeamInvite += Event_TeamInvite;
            mData.Socket_TeamRefuse += Event_TeamRefuse;
            mData.Socket_TeamJoin += Event_TeamJoin;
            mData.Socket_Named += Event_Named;
            mData.Socket_VIPCardRewardBroadcast += Event_VIPCardRewardBroadcast;

            // Removing the static queue handlers stops queuing once a live instance handles these
            // events; removing a handler that was never added does nothing, so this is harmless on
            // the first construction.
            mData.Socket_Whisper -= Event_WhisperQueue;
            mData.Socket_LobbyInviteBroadcast -= Event_LobbyInviteQueue;
            mData.Socket_TeamInvite -= Event_TeamInviteQueue;
            mData.Socket_TeamRefuse -= Event_TeamRefuseQueue;

            LobbyEventDispatcher.Event_MissionBroadcast += Event_MissionBroadcast;
            LobbyEventDispatcher.Event_MissionProgressingBroadcast += Event_MissionProgressingBroadcast;
            LobbyEventDispatcher.Event_MissionResetBroadcast += Event_MissionResetBroadcast;
            LobbyEventDispatcher.Event_BeginnerTipBroadcast += Event_BeginnerTipBroadcast;
        }

        public List<ChatCellData> CachedData
        {
            get { return mCacheData.Data; }
        }

        public int CachedDataCount { get { return mCacheData.DataCount; } }

        public bool IsFull { get { return CachedDataCount >= MSG_LIMIT; } }

        /// <summary>
        /// Builds the team invite text: the inviter name in a colour tag goes into the localized
        /// body, then the mode label is appended in a second colour. Region 0 selects the practice
        /// key prefix, and any other region selects the battle prefix.
        /// </summary>
        private static string GetTeamInviteMessage(STeamInvite _data)
        {
            string tName = string.Format("<color=#00ff00>{0}</color>", _data.name);
            string tMessage = string.Format(Localization.Get("介面文字/組隊邀請內文"), tName);
            string tMode = Localization.GetFormat(_data.region == 0 ? "練習模式/{0}" : "戰鬥模式/{0}", _data.mode);
            string message = string.Format("{0} <color=#ffff00>{1}</color>", tMessage, tMode);
            return message;
        }

        /// <summary>
        /// Same pieces as GetTeamInviteMessage, but both the coloured name and the coloured mode
        /// are placed into a single localized template.
        /// </summary>
        private static string GetLobbyInviteMessage(STeamInvite _data)
        {
            string tName = string.Format("<color=#00ff00>{0}</color>", _data.name);
            string tMode = string.Format("<color=#ffff00>{0}</color>", Localization.GetFormat(_data.region == 0 ? "練習模式/{0}" : "戰鬥模式/{0}", _data.mode));
            string message = string.Format(Localization.Get("大廳邀請/訊息"), tName, tMode);
            return message;
        }

        /// <summary>
        /// Subscribed only between Destroy and the next construction; it stamps the receive time in
        /// Unix time, so the replay keeps the original order and time.
        /// </summary>
        private static void Event_WhisperQueue(string _sender, string _to, string _msg)
        {
            ChatQueueData mData = new ChatQueueData()
            {
                Sender = _sender,
                To = _to,
                Message = _msg,
                Type = MessageType.Whisper,
                Time =  TimeTool.ConvertToUnixTime(System.DateTime.UtcNow)
            };
            mChatQueue.Add(mData);
        }

        private static void Event_LobbyInviteQueue(STeamInvite _data)
        {
            ChatQueueData mData = new ChatQueueData()
            {
                Sender = Localization.Get("聊天/系統訊息"),
                Message = GetLobbyInviteMessage(_data),
                Type = MessageType.LobbyTeamRequest,
                Time = TimeTool.ConvertToUnixTime(System.DateTime.UtcNow)
            };
            mChatQueue.Add(mData);
        }

        private static void Event_TeamInviteQueue(STeamInvite _data)
        {
            ChatQueueData mData = new ChatQueueData()
            {
                Sender = Localization.Get("聊天/系統訊息"),
                Message = GetTeamInviteMessage(_data),
                Type = MessageType.TeamRequest,
                Time = TimeTool.ConvertToUnixTime(System.DateTime.UtcNow)
            };
            mChatQueue.Add(mData);
        }

        private static void Event_TeamRefuseQueue(bool _result)
        {
            ChatQueueData mData = new ChatQueueData()
            {
                Sender = Localization.Get("聊天/系統訊息"),
                Message = Localization.Get("介面文字/拒絕對方邀請_結算"),
                Type = MessageType.TeamRequest,
                Time = TimeTool.ConvertToUnixTime(System.DateTime.UtcNow)
            };
            mChatQueue.Add(mData);
        }

        /// <summary>
        /// Detaches every live handler and attaches the four static queue handlers in their place,
        /// so whispers, invites and refusals are kept for the next instance. Event_ChangeName is
        /// not cleared here.
        /// </summary>
        public void Destroy()
        {
            ClientData mData = ClientData.Instance;

            mData.Socket_Talk -= Event_Talk;
            mData.Socket_TeamTalk -= Event_TeamTalk;
            mData.Socket_Whisper -= Event_Whisper;
            mData.Socket_TalkFailed -= Event_TalkFailed;
            mData.Socket_WhisperFailed -= Event_WhisperFailed;
            mData.Socket_MatchingBroadcast -= Event_MatchingBroadcast;
            mData.Socket_SystemBroadcast -= Event_SystemBroadcast;
            mData.Socket_LobbyInviteBroadcast -= Event_LobbyInvite;
            mData.Socket_TeamInvite -= Event_TeamInvite;
            mData.Socket_TeamRefuse -= Event_TeamRefuse;
            mData.Socket_TeamJoin -= Event_TeamJoin;
            mData.Socket_Named -= Event_Named;
            mData.Socket_VIPCardRewardBroadcast -= Event_VIPCardRewardBroadcast;

            mData.Socket_Whisper += Event_WhisperQueue;
            mData.Socket_LobbyInviteBroadcast += Event_LobbyInviteQueue;
            mData.Socket_TeamInvite += Event_TeamInviteQueue;
            mData.Socket_TeamRefuse += Event_TeamRefuseQueue;

            LobbyEventDispatcher.Event_MissionBroadcast -= Event_MissionBroadcast;
            LobbyEventDispatcher.Event_MissionProgressingBroadcast -= Event_MissionProgressingBroadcast;
            LobbyEventDispatcher.Event_MissionResetBroadcast -= Event_MissionResetBroadcast;
            LobbyEventDispatcher.Event_BeginnerTipBroadcast -= Event_BeginnerTipBroadcast;

            Event_NewMessage = null;
            mInstance = null;
        }

        /// <summary>
        /// Replays queued events through the timed AddMessage overload without callbacks, signals
        /// unread mail only if at least one entry existed, and then clears the queue. Call it after
        /// constructing a new instance, because entries queued later stay until the next call.
        /// </summary>
        public void CheckMissingMessage()
        {
            List<ChatQueueData> mCollection = mChatQueue;
            int pTotal = mCollection.Count;
            for (int pIndex = 0; pIndex < pTotal; pIndex++)
            {
                ChatQueueData mData = mCollection[pIndex];
                AddMessage(mData.Type, mData.Sender, mData.To, mData.Message, mData.Time, null);
            }
            if (pTotal > 0)
            {
                ChatEventDispatcher.HasUnreadMessage();
            }
            mChatQueue.Clear();
        }

        /// <summary>
        /// Stores the line in the channel chosen by GetChannelModel, which builds the cell data,
        /// then appends that same cell to the combined channel and notifies listeners with the
        /// type. The overload below takes no time argument and leaves timing to the channel.
        /// </summary>
        public void AddMessage(MessageType _channel, string _sender, string _to, string _msg, long _time, System.Action _callback = null, bool _isSpam = false)
        {
            ChannelBase mChannel = GetChannelModel(_channel);
            var tChatCellData = mChannel.AddMessage(_channel, _sender, _to, _msg, _time, _callback, _isSpam);
            mAllChannel.AddMessage(tChatCellData);
            if (Event_NewMessage != null)
            {
                Event_NewMessage(_channel);
            }
        }

        public void AddMessage(MessageType _channel, string _sender, string _to, string _msg, System.Action _callback = null, bool _isSpam = false)
        {
            ChannelBase mChannel = GetChannelModel(_channel);
            var tChatCellData = mChannel.AddMessage(_channel, _sender, _to, _msg, _callback, _isSpam);
            mAllChannel.AddMessage(tChatCellData);
            if (Event_NewMessage != null)
            {
                Event_NewMessage(_channel);
            }
        }

        /// <summary>
        /// Sends a line with no recipient and no callback, and with the spam flag set so the
        /// channel can treat it differently.
        /// </summary>
        public void AddSpam(MessageType _channel, string _sender, string _msg)
        {
            AddMessage(_channel, _sender, string.Empty, _msg, null, true);
        }

        /// <summary>
        /// Shows a server error code as a system line by turning the code into a localized
        /// error-text key.
        /// </summary>
        public void AddWarning(MessageType _channel, string _errorCode)
        {
            string mSender = Localization.Get("聊天/系統訊息");
            string mMessage = Localization.GetFormat("錯誤代碼/{0}", _errorCode);
            AddMessage(_channel, mSender, string.Empty, mMessage, null);
        }

        public void AddBroadcast(MessageType _channel, string _msg, System.Action _callback)
        {
            string mSender = Localization.Get("聊天/系統訊息");
            AddMessage(_channel, mSender, string.Empty, _msg, _callback);
        }

        /// <summary>
        /// Only whisper types select the private channel and Team selects the team channel; every
        /// other type, Public and System included, shows the combined channel.
        /// </summary>
        public void SwitchChannel(MessageType _type)
        {
            switch (_type)
            {
                case MessageType.All: mCurrentChannel = mAllChannel; break;
                case MessageType.Public: mCurrentChannel = mAllChannel; break;
                case MessageType.Whisper: mCurrentChannel = mPrivateChannel as IChannel; break;
                case MessageType.Team: mCurrentChannel = mTeamChannel as IChannel; break;
                case MessageType.System: mCurrentChannel = mAllChannel; break;
                case MessageType.WhisperWarning: mCurrentChannel = mPrivateChannel as IChannel; break;
                case MessageType.TeamRequest: mCurrentChannel = mAllChannel; break;
                case MessageType.LobbyTeamRequest: mCurrentChannel = mAllChannel; break;
                default: mCurrentChannel = mAllChannel; break;
            }
        }

        /// <summary>
        /// Refreshes the cache from the current channel; call it after SwitchChannel or after new
        /// messages so CachedData reflects them.
        /// </summary>
        public void UpdateCachedData()
        {
            mCacheData.UpdateData(mCurrentChannel.Data);
        }

        /// <summary>
        /// Clears the action buttons of one message type in its own channel, in the matching lines
        /// of the combined channel, and in the cache, so no view keeps a stale accept action.
        /// </summary>
        private void ClearMessageCallback(MessageType _channel)
        {
            ChannelBase mChannel = GetChannelModel(_channel);
            mChannel.ClearCallback();
            mAllChannel.ClearCallback(_channel);
            mCacheData.ClearCallback(_channel);
        }

        /// <summary>
        /// Maps a type to the channel that stores it. TeamRequest goes to the disposable system
        /// channel, LobbyTeamRequest shares the system channel, and unknown types fall back to the
        /// public channel.
        /// </summary>
        private ChannelBase GetChannelModel(MessageType _type)
        {
            switch (_type)
            {
                case MessageType.System: return mSystemChannel;
                case MessageType.Whisper: return mPrivateChannel;
                case MessageType.Team: return mTeamChannel;
                case MessageType.Public: return mPublicChannel;
                case MessageType.WhisperWarning: return mPrivateChannel;
                case MessageType.TeamRequest: return mDisposableSystemChannel;
                case MessageType.LobbyTeamRequest: return mSystemChannel;
                default: return mPublicChannel;
            }
        }

        private void Event_Talk(string _sender, string _msg)
        {
            AddMessage(MessageType.Public, _sender, string.Empty, _msg);
        }

        private void Event_TeamTalk(string _sender, string _msg)
        {
            AddMessage(MessageType.Team, _sender, string.Empty, _msg);
        }

        private void Event_Whisper(string _sender, string _to, string _msg)
        {
            AddMessage(MessageType.Whisper, _sender, _to, _msg);
        }

        private void Event_TalkFailed(string _errorCode)
        {
            AddWarning(MessageType.System, _errorCode);
        }

        private void Event_WhisperFailed(string _errorCode)
        {
            AddWarning(MessageType.WhisperWarning, _errorCode);
        }

        /// <summary>
        /// The mode number selects both the localized text key and the callback that opens the
        /// matching flow.
        /// </summary>
        private void Event_MatchingBroadcast(int _mode)
        {
            string mMessage = Localization.GetFormat("聊天/配對訊息_{0}", _mode);
            System.Action mCallBack = CallbackModel.GetMatchingCallback(_mode);

            AddBroadcast(MessageType.System, mMessage, mCallBack);
        }

        /// <summary>
        /// Daily missions get a general hint, and other types get a reward hint that names the
        /// mission. If no mission page callback exists for the type, nothing is posted.
        /// </summary>
        private void Event_MissionBroadcast(MissionType _missionType, string _missionID)
        {
            string mMissionName = Localization.GetFormat("任務名稱/{0}", _missionID);
            string mMessage = _missionType == MissionType.Daily ? Localization.Get("系統訊息/解任務提示") : string.Format(Localization.Get("系統訊息/任務領獎提示"), mMissionName);
            System.Action mCallBack = CallbackModel.GetMissionPageCallback(_missionType);
            if (mCallBack == null)
            {
                return;
            }
            AddBroadcast(MessageType.System, mMessage, mCallBack);
        }

        private void Event_MissionProgressingBroadcast(string _missionID, int _currentProgress, int _total)
        {
            string mMissionName = Localization.GetFormat("任務名稱/{0}", _missionID);
            // A progress of 0 uses the name-only text; otherwise the count is added as well, for
            // example a mission at 2 of 5 fills in the name, 2 and 5.
            string mMessage = _currentProgress == 0 ?
                string.Format(Localization.Get("系統訊息/解任務提示1"), mMissionName) :
                string.Format(Localization.Get("系統訊息/解任務提示2"), mMissionName, _currentProgress, _total);

            System.Action mCallBack = CallbackModel.GetMatchingCallback(1);

            if (mCallBack == null)
            {
                return;
            }
            AddBroadcast(MessageType.System, mMessage, mCallBack);
        }

        private void Event_MissionResetBroadcast(MissionType _missionType, string _missionID, System.TimeSpan _remainTime)
        {
            string mMissionName = Localization.GetFormat("任務名稱/{0}", _missionID);
            // Each TimeSpan component is padded to two digits for the hours:minutes:seconds text.
            string mRemainTime = string.Format("{0:00}:{1:00}:{2:00}", _remainTime.Hours, _remainTime.Minutes, _remainTime.Seconds - 1);

            string mMessage = string.Format(Localization.Get("系統訊息/任務領獎提示1"), mMissionName, mRemainTime);
            System.Action mCallBack = CallbackModel.GetMissionPageCallback(_missionType);
            AddBroadcast(MessageType.System, mMessage, mCallBack);
        }

        private void Event_BeginnerTipBroadcast(int _level)
        {
            var tempMessage1 = Localization.Get("新手護送/提示");
            string mMessage = string.Format(tempMessage1, _level);

            System.Action mCallBack = CallbackModel.GetMatchingCallback(1);

            AddBroadcast(MessageType.System, mMessage, mCallBack);
        }

        private void Event_SystemBroadcast(string _msg)
        {
            AddBroadcast(MessageType.System, _msg, null);
        }

        /// <summary>
        /// The team id is copied into a local that the lambda captures. An invite whose name
        /// matches the user's own name gets no accept callback, so the user cannot accept their own
        /// invite.
        /// </summary>
        private void Event_LobbyInvite(STeamInvite _data)
        {
            string t_Msg = GetLobbyInviteMessage(_data);
            string t_ID = _data.team_id;
            System.Action mCallback = null;
            if (_data.name != ClientData.Instance.UserName)
            {
                mCallback = () => { CallbackModel.ConfirmLobbyInvite(t_ID); };
            }
            AddMessage(MessageType.LobbyTeamRequest, Localization.Get("聊天/系統訊息"), string.Empty, t_Msg, mCallback);
        }

        private void Event_TeamInvite(STeamInvite _data)
        {
            string t_Msg = GetTeamInviteMessage(_data);
            AddMessage(MessageType.TeamRequest, Localization.Get("聊天/系統訊息"), string.Empty, t_Msg, CallbackModel.ConfirmTeamInvite);
        }

        /// <summary>
        /// Removes the accept actions from earlier team invites before posting the refusal line, so
        /// they can no longer be used.
        /// </summary>
        private void Event_TeamRefuse(bool _result)
        {
            ClearMessageCallback(MessageType.TeamRequest);
            AddMessage(MessageType.TeamRequest, Localization.Get("聊天/系統訊息"), string.Empty, Localization.Get("介面文字/拒絕對方邀請"));
        }

        /// <summary>
        /// Clears the invite actions and raises Event_NewMessage without adding a line, so
        /// listeners redraw the invites as inactive.
        /// </summary>
        private void Event_TeamJoin(STeamJoin _data)
        {
            ClearMessageCallback(MessageType.TeamRequest);
            if (Event_NewMessage != null)
            {
                Event_NewMessage(MessageType.TeamRequest);
            }
        }

        /// <summary>
        /// Sends the current user name from ClientData to each per-type channel and to the cache,
        /// then raises Event_ChangeName.
        /// </summary>
        private void Event_Named(bool _result)
        {
            string mNewName = ClientData.Instance.UserName;
            int mAllChannelCount = mAllChannelCollection.Length;
            for (int pIndex = 0; pIndex < mAllChannelCount; pIndex++)
            {
                mAllChannelCollection[pIndex].ChangeMyName(mNewName);
            }
            mCacheData.ChangeMyName(mNewName);
            if (Event_ChangeName != null)
            {
                Event_ChangeName();
            }
        }

        private void Event_VIPCardRewardBroadcast()
        {
            string mMessage = Localization.GetFormat("直購/介面訊息06");
            System.Action mCallBack = CallbackModel.ReceivedMailCallBack;
            AddBroadcast(MessageType.System, mMessage, mCallBack);
        }
    }
}
