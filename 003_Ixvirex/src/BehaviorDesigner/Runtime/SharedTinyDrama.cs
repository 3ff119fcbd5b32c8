/*
 * Wraps an Ixvirex.TinyDrama as a serializable shared variable so behavior-tree tasks can pass it
 * along by typed property or as an object.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using System;


namespace BehaviorDesigner.Runtime
{
	[Serializable]
	public class SharedTinyDrama : SharedVariable
	{
		[SerializeField]
		private Ixvirex.TinyDrama mValue;
		public Ixvirex.TinyDrama Value
		{
			get { return mValue; }
			set
			{
				// ValueChanged runs only when the value differs, and before assignment.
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
			mValue = (Ixvirex.TinyDrama)value;
		}
		public override string ToString() { return mValue.ToString(); }
		public static implicit operator SharedTinyDrama(Ixvirex.TinyDrama value) { return new SharedTinyDrama { mValue = value }; }
	}
}
