/*
 * Holds one chat row's values, which change only through Refresh, SetCallback and ChangeName.
 * Clone copies them onto another instance so a cache can reuse objects.
 */
using UnityEngine;
using System;

namespace Ixvirex.UI.Lobby.Chat
{
    public class ChatCellData
    {
        public MessageType MsgType { get; private set; }
        public long Time { get; private set; }
        public string Sender { get; private set; }
        public string To { get; private set; }
        public bool IsMe { get; private set; }
        public string Msg { get; private set; }
        public bool IsSpam { get; private set; }
		public Action Callback { get; private set; }

        /// <summary>
        /// Copies from this instance into _target, not the other way round. The Callback delegate
        /// reference is shared, not duplicated.
        /// </summary>
        public void Clone(ChatCellData _target)
        {
            _target.MsgType = MsgType;
            _target.Time = Time;
            _target.Sender = Sender;
            _target.To = To;
            _target.IsMe = IsMe;
            _target.Msg = Msg;
            _target.IsSpam = IsSpam;
            _target.Callback = Callback;
        }

        /// <summary>
        /// Refresh always clears Callback, so SetCallback must be called again after each refresh
        /// if the row needs an action.
        /// </summary>
        public void Refresh(MessageType _type, string _sender, string _to, string _msg, long _receivedUnixTime, bool _isMe, bool _isSpam = false)
        {
            MsgType = _type;
            Sender = _sender;
            To = _to;
            Msg = _msg;
            Time = _receivedUnixTime;
            IsMe = _isMe;
            IsSpam = _isSpam;
            Callback = null;
        }

        public void SetCallback(Action _callback)
        {
            Callback = _callback;
        }

        public void ChangeName(string _name)
        {
            Sender = _name;
        }
    }
}
