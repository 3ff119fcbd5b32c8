using Ixvirex.UI.Game;
using UnityEngine;
namespace Ixvirex
{
    /// <summary>
    /// Base for skills that use the AttackHold trigger. LinkSkill makes this skill the only
    /// attack-linked entry in the SkillManager's dictionary, unless a manager is missing or an
    /// attack is being held. UseSkill sends the use transform with no targets.
    /// </summary>
    public abstract class Skill_HoldTrigger : Skillbase
    {
	    public Skill_HoldTrigger()
	    {
	    }
	
	    public Skill_HoldTrigger(SkillData _data) : base(_data)
	    {
		    mTriggerType = SkillData.TriggerType.AttackHold;
	    }

	    public override void LinkSkill()
	    {
		    base.LinkSkill();

		    if (MonoSingletonBase<AttackManager>.Instance == null || MonoSingletonBase<SkillManager>.Instance == null)
			    return;

			if (MonoSingletonBase<AttackManager>.Instance.IsHolding)
				return;

            // Every key's link is cleared before this skill's link is set.
            foreach (var skill in MonoSingletonBase<SkillManager>.Instance.SkillUIDict)
            {
                skill.Key.IsAttackLink = false;
            }

            IsAttackLink = true;
            MonoSingletonBase<SkillManager>.Instance.SetAttackSkill();
        }

        protected override void UseSkill()
	    {
		    base.UseSkill();
			SendUseSkill(mUseTrans.position, mUseTrans.rotation, null);
        }
    }
}
