/*
 * Holds one notification's text, type, optional tap callback, auto-hide time and replaceability
 * flag; InvokeCallback does nothing when no callback is set.
 */
using System;

namespace Ixvirex.UI.Lobby.Chat
{
	public class NotifyData
	{
		public string				Message;
		public NotifyMessageType	Type;
		public Action				Callback;
		public float				AutoHideTime;
		public bool					IsIrreplaceable;
		
		public void InvokeCallback()
		{
			if(Callback != null)
			{
				Callback();
			}
		}
	}
}
