/*
 * Makes an Ixvirex.AI.Bots.TimeRevertHelper available to behavior-tree tasks as a serializable
 * shared variable, through the typed Value property or the object-based GetValue and SetValue.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using System;


namespace BehaviorDesigner.Runtime
{
	[Serializable]
	public class SharedTimeRevertHelper : SharedVariable
	{
		[SerializeField]
		private Ixvirex.AI.Bots.TimeRevertHelper mValue;
		public Ixvirex.AI.Bots.TimeRevertHelper Value
		{
			get { return mValue; }
			set
			{
				// The change notification fires only for a different value, and before it is
				// stored.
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
			mValue = (Ixvirex.AI.Bots.TimeRevertHelper)value;
		}
		public override string ToString() { return mValue.ToString(); }
		public static implicit operator SharedTimeRevertHelper(Ixvirex.AI.Bots.TimeRevertHelper value) { return new SharedTimeRevertHelper { mValue = value }; }
	}
}
