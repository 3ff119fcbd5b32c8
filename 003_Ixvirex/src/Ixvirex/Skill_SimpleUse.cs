/*
 * Base for skills that act as soon as they are used. After the base UseSkill it sends the use
 * transform's position and rotation, and sends nothing when no use transform is set.
 */
using UnityEngine;

namespace Ixvirex
{
    /// <summary>技能-简单直接式使用(生成道具)</summary>
    public abstract class Skill_SimpleUse : Skillbase
    {
        public Skill_SimpleUse() { }
        public Skill_SimpleUse(SkillData _data)
            : base(_data)
        {
        }

        protected override void UseSkill()
        {
            base.UseSkill();

            if (mUseTrans != null)
            {
                SendUseSkill(mUseTrans.position, mUseTrans.rotation);
            }
        }
    }
}
