/*
 * Shares an Ixvirex.Role.RolePose value between behavior-tree tasks as a serializable variable,
 * read and written by typed property or as a boxed object.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using System;


namespace BehaviorDesigner.Runtime
{
	[Serializable]
	public class SharedRolePoseType : SharedVariable
	{
		[SerializeField]
		private Ixvirex.Role.RolePose mValue;
		public Ixvirex.Role.RolePose Value
		{
			get { return mValue; }
			set
			{
				// ValueChanged runs only for a different value, and before assignment.
				if (mValue != value)
				{
					ValueChanged();
				}
				mValue = value;
			}
		}
		public override object GetValue() { return mValue; }
		public override void SetValue(object value) {
			// Unboxes through int before converting to RolePose; a null argument throws.
			mValue = (Ixvirex.Role.RolePose)(int)value;
		}
		public override string ToString() { return mValue.ToString(); }
		public static implicit operator SharedRolePoseType(Ixvirex.Role.RolePose value) { return new SharedRolePoseType { mValue = value }; }
	}
}
