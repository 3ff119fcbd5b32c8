
/*
 * Builds the friend and weapon-material socket requests the lobby sends. Each static method forms
 * a text command, which is a command name, sometimes followed by a small JSON object such as
 * accept_friend {"fuid":"<uid>"}. It then creates a request through SocketRequestFactory, sets a
 * localized progress message on most requests, and sends it. No method returns a result or waits
 * for a reply.
 */
namespace Ixvirex.UI.Lobby
{
    class FriendUtility
    {
        public static void GetFriendList(bool _isBackgroundUpdate = false)
        {
            // Background mode is used when _isBackgroundUpdate is true and Default otherwise; the
            // command text is the same either way, and no progress message is set.
            string content = "get_friend_list";

            if (_isBackgroundUpdate)
            {
                SocketRequestFactory.Create(SocketReqMode.Background, content)
                    .Send();
            }
            else
            {
                SocketRequestFactory.Create(SocketReqMode.Default, content)
                    .Send();
            }
        }

        public static void GetRecommandList()
        {
            //發送訊息取得訊息中
            string content = "recommend_friend";
            SocketRequestFactory.Create(SocketReqMode.Default, content)
                .SetContent(Localization.Get("介面文字/取得資訊中", "取得資訊中"))
                .Send();
        }

        /// <summary>
        /// The doubled braces in the format string produce literal braces, so uid 123 yields
        /// invite_friend {"fuid":"123"}.
        /// </summary>
        public static void AddFriendByUID(string _uid)
        {
            //發送訊息送出邀請中
            string content = string.Format("invite_friend {{\"fuid\":\"{0}\"}}", _uid);
            SocketRequestFactory.Create(SocketReqMode.Default, content)
                .SetContent(Localization.Get("介面文字/送出邀請中", "送出邀請中"))
                .Send();
        }

        /// <summary>
        /// The name passes through EscapeJson before formatting, so a name a"b is sent as
        /// "fname":"a\"b" and the JSON stays well formed.
        /// </summary>
        public static void AddFriendByName(string _name)
        {
            //發送訊息送出邀請中
            string content = string.Format("invite_friend_by_name {{\"fname\":\"{0}\"}}", EscapeJson(_name));
            SocketRequestFactory.Create(SocketReqMode.Default, content)
                .SetContent(Localization.Get("介面文字/送出邀請中", "送出邀請中"))
                .Send();
        }

        public static void AcceptAllFriends()
        {
            //發送訊息處理中
            string content = "accept_all_friend";
            SocketRequestFactory.Create(SocketReqMode.Default, content)
                .SetContent(Localization.Get("系統訊息/處理中", "處理中"))
                .Send();
        }

        public static void AcceptFriend(string _uid)
        {
            //發送訊息處理中
            string content = string.Format("accept_friend {{\"fuid\":\"{0}\"}}", _uid);
            SocketRequestFactory.Create(SocketReqMode.Default, content)
                .SetContent(Localization.Get("系統訊息/處理中", "處理中"))
                .Send();
        }

        public static void RejectFriend(string _uid)
        {
            //發送訊息處理中
            string content = string.Format("reject_friend {{\"fuid\":\"{0}\"}}", _uid);
            // Uses the 介面文字/處理中 key while AcceptFriend uses 系統訊息/處理中; both give the same default
            // text when the key is missing.
            SocketRequestFactory.Create(SocketReqMode.Default, content)
                .SetContent(Localization.Get("介面文字/處理中", "處理中"))
                .Send();
        }

        public static void RejectAllFriends()
        {
            string content = "reject_all_friend";
            SocketRequestFactory.Create(SocketReqMode.Default, content)
                .SetContent(Localization.Get("介面文字/處理中", "處理中"))
                .Send();
        }

        public static void DeleteFriend(string _uid)
        {
            //發送訊息解除中
            string content = string.Format("del_friend {{\"fuid\":\"{0}\"}}", _uid);
            SocketRequestFactory.Create(SocketReqMode.Default, content)
                .SetContent(Localization.Get("介面文字/解除中", "解除中"))
                .Send();
        }

        public static void GetPlayerDetail(string _uid)
        {
            string content = string.Format("player_data {{\"fuid\":\"{0}\"}}", _uid);
            SocketRequestFactory.Create(SocketReqMode.Default, content)
                .SetContent(Localization.Get("介面文字/取得資料中"))
                .Send();
        }

        public static void GetWeaponMaterialRequestAmount()
        {
            string content = "piece_request_amount";
            SocketRequestFactory.Create(SocketReqMode.Default, content)
                .SetContent(Localization.Get("介面文字/處理中"))
                .Send();
        }

        public static void GetWeaponMaterialRequestList()
        {
            string content = "piece_request_list";
            SocketRequestFactory.Create(SocketReqMode.Default, content)
                .SetContent(Localization.Get("介面文字/取得資訊中"))
                .Send();
        }

        public static void SupportWeaponMaterial(string fuid)
        {
            // Only the friend's uid is sent to support that friend's request; no item or amount
            // goes with it.
            string content = string.Format("support_piece_request {{\"fuid\":\"{0}\"}}", fuid);
            SocketRequestFactory.Create(SocketReqMode.Default, content)
                .SetContent(Localization.Get("介面文字/處理中"))
                .Send();
        }

        /// <summary>
        /// Called from the item detail dialog's confirm in WeaponMaterialAskCell, with the chosen
        /// material's Id sent as a JSON string.
        /// </summary>
        public static void AskWeaponMaterial(string itemId)
        {
            string content = string.Format("ask_piece_request {{\"item_id\":\"{0}\"}}", itemId);
            SocketRequestFactory.Create(SocketReqMode.Default, content)
                .SetContent(Localization.Get("介面文字/處理中"))
                .Send();
        }

        /// <summary>
        /// Backslashes are doubled before quotes are escaped, so the backslash added for a quote is
        /// not doubled again: a"b becomes a\"b and a\b becomes a\\b. A null value is returned as
        /// null.
        /// </summary>
        private static string EscapeJson(string value)
        {
            if (value == null)
                return null;

            return value.Replace("\\", "\\\\").Replace("\"", "\\\"");
        }
    }
}
