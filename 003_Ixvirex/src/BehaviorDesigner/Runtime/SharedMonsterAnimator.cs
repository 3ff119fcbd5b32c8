/*
 * Holds an Ixvirex.MonsterAnimator as a serializable shared variable, so behavior-tree tasks can
 * pass it between each other by typed property or as an object.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using System;


namespace BehaviorDesigner.Runtime
{
	[Serializable]
	public class SharedMonsterAnimator : SharedVariable
	{
		[SerializeField]
		private Ixvirex.MonsterAnimator mValue;
		public Ixvirex.MonsterAnimator Value
		{
			get { return mValue; }
			set
			{
				// The change notification fires only for a different value, and before the field
				// is overwritten.
				if (mValue != value)
				{
					ValueChanged();
				}
				mValue = value;
			}
		}
		public override object GetValue() { return mValue; }
		public override void SetValue(object value) {
			// A direct cast, so an argument of another type throws InvalidCastException.
			mValue = (Ixvirex.MonsterAnimator)value;
		}
		public override string ToString() { return mValue.ToString(); }
		public static implicit operator SharedMonsterAnimator(Ixvirex.MonsterAnimator value) { return new SharedMonsterAnimator { mValue = value }; }
	}
}
