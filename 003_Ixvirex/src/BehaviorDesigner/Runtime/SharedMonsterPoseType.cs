/*
 * Stores an Ixvirex.MonsterPoseType as a serializable shared variable that behavior-tree tasks
 * read and write by typed property or as a boxed object.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using System;


namespace BehaviorDesigner.Runtime
{
	[Serializable]
	public class SharedMonsterPoseType : SharedVariable
	{
		[SerializeField]
		private Ixvirex.MonsterPoseType mValue;
		public Ixvirex.MonsterPoseType Value
		{
			get { return mValue; }
			set
			{
				// ValueChanged runs only when the value differs, and before it is assigned.
				if (mValue != value)
				{
					ValueChanged();
				}
				mValue = value;
			}
		}
		public override object GetValue() { return mValue; }
		public override void SetValue(object value) {
			// Unboxes as int before converting to the enum; a null argument throws.
			mValue = (Ixvirex.MonsterPoseType)(int)value;
		}
		public override string ToString() { return mValue.ToString(); }
		public static implicit operator SharedMonsterPoseType(Ixvirex.MonsterPoseType value) { return new SharedMonsterPoseType { mValue = value }; }
	}
}
