/*
 * Holds an Ixvirex.TutorialStep as a serializable shared variable, which behavior-tree tasks read
 * and write by typed property or as a boxed object.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using System;


namespace BehaviorDesigner.Runtime
{
	[Serializable]
	public class SharedTutorialStep : SharedVariable
	{
		[SerializeField]
		private Ixvirex.TutorialStep mValue;
		public Ixvirex.TutorialStep Value
		{
			get { return mValue; }
			set
			{
				// Notification fires only for a different value, and before the field changes.
				if (mValue != value)
				{
					ValueChanged();
				}
				mValue = value;
			}
		}
		public override object GetValue() { return mValue; }
		public override void SetValue(object value) {
			// Unboxes as int and then converts to the enum; a null argument throws.
			mValue = (Ixvirex.TutorialStep)(int)value;
		}
		public override string ToString() { return mValue.ToString(); }
		public static implicit operator SharedTutorialStep(Ixvirex.TutorialStep value) { return new SharedTutorialStep { mValue = value }; }
	}
}
