/*
 * Exposes an Ixvirex.AI.Bots.MotionAdapter as a serializable shared variable so behavior-tree
 * tasks can share one adapter through the typed Value property or the object-based accessors.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using System;


namespace BehaviorDesigner.Runtime
{
	[Serializable]
	public class SharedMotionAdapter : SharedVariable
	{
		[SerializeField]
		private Ixvirex.AI.Bots.MotionAdapter mValue;
		public Ixvirex.AI.Bots.MotionAdapter Value
		{
			get { return mValue; }
			set
			{
				// Notification fires only on a different value, and before the new value is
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
			// Uses as rather than a cast, so an argument of any other type leaves the field null
			// instead of throwing.
			mValue = value as Ixvirex.AI.Bots.MotionAdapter;
		}
		public override string ToString() { return mValue.ToString(); }
		public static implicit operator SharedMotionAdapter(Ixvirex.AI.Bots.MotionAdapter value) { return new SharedMotionAdapter { mValue = value }; }
	}
}
