/*
 * Lets behavior-tree tasks share a LobbyTutorialMain as a serializable variable, by typed property
 * or through GetValue and SetValue.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using System;


namespace Ixvirex.Tutorials
{
	[Serializable]
	public class SharedLobbyTutorialMain : SharedVariable
	{
		[SerializeField]
		private LobbyTutorialMain mValue;
		public LobbyTutorialMain Value
		{
			get { return mValue; }
			set
			{
				// Notification fires only when the value differs, and before assignment.
				if (mValue != value)
				{
					ValueChanged();
				}
				mValue = value;
			}
		}
		public override object GetValue() { return mValue; }
		public override void SetValue(object value) {
			// A direct cast, so an argument of the wrong type throws InvalidCastException.
			mValue = (LobbyTutorialMain)value;
		}
		public override string ToString() { return mValue.ToString(); }
		public static implicit operator SharedLobbyTutorialMain(LobbyTutorialMain value) { return new SharedLobbyTutorialMain { mValue = value }; }
	}
}
