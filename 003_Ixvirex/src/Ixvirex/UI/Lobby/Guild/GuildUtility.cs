/*
 * Static helpers that each build one guild text command and send it as a background socket request
 * through SocketRequestFactory. A command is a keyword, optionally followed by a space and a JSON
 * object. Most payloads are formatted by hand, and the doubled braces in those format strings
 * produce literal braces. GuildCreate instead serializes a CGuildCreate object with JsonTools.
 * Replies are not handled here; CheckApplyModal, for example, receives them through ClientData
 * events.
 */
using System;

namespace Ixvirex.UI.Lobby.Guild
{
    /// <summary>
    /// 公會相關工具集
    /// </summary>
    class GuildUtility
    {
        /// <summary>
        /// Backslashes are doubled first, so the backslashes added in front of quotes are not
        /// doubled again. For example, a"b becomes a\"b. Null and empty input come back unchanged.
        /// </summary>
        private static string EscapeJson(string _value)
        {
            if (string.IsNullOrEmpty(_value))
                return _value;

            return _value.Replace("\\", "\\\\").Replace("\"", "\\\"");
        }

        #region guild_list
        public static void GuildList()
        {
            // A bare keyword with no JSON payload.
            string command = "guild_list";

            SocketRequestFactory
                .Create(SocketReqMode.Background, command)
                .Send();
        }
        #endregion

        #region guild_search
        public static void SearchGuild(string _name)
        {
            // The name passes through EscapeJson so that a quote stays inside the JSON string. For
            // example, Ab"c yields guild_search {"name":"Ab\"c"}.
            string command = string.Format("guild_search {{\"name\":\"{0}\"}}", EscapeJson(_name));

            SocketRequestFactory
                .Create(SocketReqMode.Background, command)
                .Send();
        }
        #endregion

        #region guild_detail
        public static void GuildDetail(string _guildId)
        {
            // The id is placed between quotes as given; for example, 42 yields guild_detail
            // {"guild_id":"42"}.
            string command = string.Format("guild_detail {{\"guild_id\":\"{0}\"}}", _guildId);

            SocketRequestFactory
                .Create(SocketReqMode.Background, command)
                .Send();
        }
        #endregion

        #region guild_member_list
        public static void GetGuildMemberList(string _guildId)
        {
            string command = string.Format("guild_member_list {{\"guild_id\":\"{0}\"}}", _guildId);

            SocketRequestFactory
                .Create(SocketReqMode.Background, command)
                .Send();
            
        }
        #endregion

        #region guild_create
        /// <summary>
        /// 創立公會
        /// </summary>
        /// <param name="_name"></param>
        /// <param name="_icon"></param>
        /// <param name="_introduce"></param>
        /// <param name="_msg"></param>
        /// <param name="_applyFor">0 需經過審查; 1不需經過審查</param>
        /// <param name="_memberInvite">0 只有副會長以上可以邀請; 1所有成員都可以邀請</param>
        public static void GuildCreate(string _name, string[] _icon, string _introduce, string _msg, int _applyFor, int _memberInvite)
        {
            // Each argument is copied onto the request object, and _icon is passed as the same
            // array reference.
            CGuildCreate data = new CGuildCreate();
            data.name = _name;
            data.icon = _icon;
            data.introduce = _introduce;
            data.msg = _msg;
            data.apply_for = _applyFor;
            data.member_invite = _memberInvite;

            string jsonString = JsonTools.ToJson(data as object);
            // The JSON text follows the keyword after one space, the same layout as the hand-built
            // commands.
            string message = "guild_create " + jsonString;

            SocketRequestFactory
                .Create(SocketReqMode.Background, message)
                .Send();
        }

        #endregion

        #region guild_apply_for
        public static void GuildApplyFor(string _guildId)
        {
            string command = string.Format("guild_apply_for {{\"guild_id\":\"{0}\"}}", _guildId);

            SocketRequestFactory
                .Create(SocketReqMode.Background, command)
                .Send();
        }
        #endregion

        #region guild_apply_list
        public static void GuildApplyList(string _guildId)
        {
            // Sent as a bare keyword with no JSON payload.
            string command = "guild_apply_list";

            SocketRequestFactory
                .Create(SocketReqMode.Background, command)
                .Send();
        }
        #endregion

        #region guild_member_apply
        public static void GuildMemberApply(string _fuid)
        {
            // For example, fuid abc yields guild_member_apply {"fuid":"abc"}. Refuse and kick
            // below follow the same pattern with their own keyword.
            string command = string.Format("guild_member_apply {{\"fuid\":\"{0}\"}}", _fuid);

            SocketRequestFactory
                .Create(SocketReqMode.Background, command)
                .Send();
        }
        #endregion

        #region guild_member_refuse
        public static void GuildMemberRefuse(string _fuid)
        {
            string command = string.Format("guild_member_refuse {{\"fuid\":\"{0}\"}}", _fuid);

            SocketRequestFactory
                .Create(SocketReqMode.Background, command)
                .Send();
        }
        #endregion

        #region guild_member_kick
        public static void GuildMemberKick(string _fuid)
        {
            string command = string.Format("guild_member_kick {{\"fuid\":\"{0}\"}}", _fuid);

            SocketRequestFactory
                .Create(SocketReqMode.Background, command)
                .Send();
        }
        #endregion

        #region guild_job
        public static void GuildJob(string _fuid, int _job)
        {
            // The job number is sent as a JSON string. For example, fuid abc and job 2 give
            // guild_job {"fuid":"abc", "job":"2"}.
            string command = string.Format("guild_job {{\"fuid\":\"{0}\", \"job\":\"{1}\"}}", _fuid, _job);

            SocketRequestFactory
                .Create(SocketReqMode.Background, command)
                .Send();
        }
        #endregion
        
        #region guild_leave
        public static void GuildLeave()
        {
            // A bare keyword with no payload, like guild_list.
            string command = "guild_leave";

            SocketRequestFactory
                .Create(SocketReqMode.Background, command)
                .Send();
        }
        #endregion
    }
}
