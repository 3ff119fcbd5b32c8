/*
 * Plays only a use effect at the received pose, attached to the user's EffectLight01 point when
 * the user's operator is found; it spawns no skill item.
 */
using UnityEngine;
namespace Ixvirex
{
    /// <summary>探测者</summary>
    public class Skill_DetectionBuff : Skill_SimpleUse
    {
        public Skill_DetectionBuff() { }
        public Skill_DetectionBuff(SkillData _data)
            : base(_data)
        {

        }

        public override void PerformSkillEffect(UseSkillData _data)
        {
            var mOperator = CharacterStatus.Instance.GetPlayerOperator(_data.User);
            // When no operator is found, a null attach point is passed, as the blessing skill also
            // does.
            var pt = mOperator == null ? null : mOperator.EffectPt.EffectLight01;
            SkillManager.Instance.CreateSimpleEffect(_data.User, _data.Pos, _data.Rot, _data.SkillData, pt, SkillEffectType.Use);
        }
    }
}
