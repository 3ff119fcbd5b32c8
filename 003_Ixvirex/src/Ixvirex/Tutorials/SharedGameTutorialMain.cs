/*
 * Exposes a GameTutorialMain to behavior-tree tasks as a serializable shared variable, through the
 * typed Value property or as an object.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using System;


namespace Ixvirex.Tutorials
{
	[Serializable]
	public class SharedGameTutorialMain : SharedVariable
	{
		[SerializeField]
		private GameTutorialMain mValue;
		public GameTutorialMain Value
		{
			get { return mValue; }
			set
			{
				// ValueChanged runs only for a different value, and before it is stored.
				if (mValue != value)
				{
					ValueChanged();
				}
				mValue = value;
			}
		}
		public override object GetValue() { return mValue; }
		public override void SetValue(object value) {
			// A direct cast; an argument of another type throws InvalidCastException.
			mValue = (GameTutorialMain)value;
		}
		public override string ToString() { return mValue.ToString(); }
		public static implicit operator SharedGameTutorialMain(GameTutorialMain value) { return new SharedGameTutorialMain { mValue = value }; }
	}
}
