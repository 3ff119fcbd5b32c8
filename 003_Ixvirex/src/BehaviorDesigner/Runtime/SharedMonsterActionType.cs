/*
 * Wraps an Ixvirex.MonsterActionType value as a serializable Behavior Designer shared variable.
 * Tasks can read and write it through the typed Value property or through the object-based
 * GetValue and SetValue.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using System;


namespace BehaviorDesigner.Runtime
{
	[Serializable]
	public class SharedMonsterActionType : SharedVariable
	{
		[SerializeField]
		private Ixvirex.MonsterActionType mValue;
		public Ixvirex.MonsterActionType Value
		{
			get { return mValue; }
			set
			{
				// ValueChanged runs only when the new value differs, and it runs before the value
				// is stored.
				if (mValue != value)
				{
					ValueChanged();
				}
				mValue = value;
			}
		}
		public override object GetValue() { return mValue; }
		public override void SetValue(object value) {
			// Unboxes through int and then converts to the enum, so a boxed int is accepted; a
			// null argument throws.
			mValue = (Ixvirex.MonsterActionType)(int)value;
		}
		public override string ToString() { return mValue.ToString(); }
		public static implicit operator SharedMonsterActionType(Ixvirex.MonsterActionType value) { return new SharedMonsterActionType { mValue = value }; }
	}
}
