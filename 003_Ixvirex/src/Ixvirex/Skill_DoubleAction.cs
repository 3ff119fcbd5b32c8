using UnityEngine;
namespace Ixvirex
{
	/// <summary>
	/// Two-stage skill. While mSkillItemList has items, a use runs SecondaryUse. Otherwise it runs
	/// base.UseSkill and then MajorUse.
	/// </summary>
	public abstract class Skill_DoubleAction : Skillbase
	{
		protected bool mCanSecondAction
		{
			get { return mSkillItemList.Count > 0; }
		}

		public Skill_DoubleAction()
		{
		}

		public Skill_DoubleAction(SkillData _data) : base(_data)
		{
		}

		protected override void UseSkill()
		{
			if (mCanSecondAction)
			{
				// The second action does not call base.UseSkill.
				SecondaryUse();
			}
			else
			{
				base.UseSkill();
				MajorUse();
			}
		}
		
		public override void UpdateSkill()
		{
			base.UpdateSkill();

			// Set after base.UpdateSkill on each update. It is cleared while a second action is
			// pending and set otherwise.
			mIsCdBlockUse = ! mCanSecondAction;
		}

		protected virtual void MajorUse()
		{
		}

		protected virtual void SecondaryUse()
		{
		}
	}
}
