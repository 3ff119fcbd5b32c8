/*
 * The base class for social sign-in helpers. The Facebook subclass fills in Token, UserID and
 * Email after sign-in and then raises Event_OnAuthOK.
 */
using System;
using UnityEngine;
using Facebook.Unity;
namespace Ixvirex.UI.Lobby.SocialUtility
{
	public abstract class SocialUtility
	{
        public string Token { get; protected set; }
        public string UserID {get; protected set; }

		public PlatformStatus Status;

        public string Email { get; set; }

        public System.Action Event_OnAuthOK;

        public abstract void Init ();

        public abstract void Login();
	}
}
