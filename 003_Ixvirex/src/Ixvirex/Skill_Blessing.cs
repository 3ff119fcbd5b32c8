/*
 * Counts living teammates within detection radius of the user on every update and shows the count
 * through the flashing icon's colour. Each update rebuilds the target list, and the icon flash
 * coroutine restarts only when the count changes. Using the skill sends the effect root's pose.
 * The received request plays a use effect and shoots with the SpecialSelectTarget type from that
 * pose.
 */
using UnityEngine;

namespace Ixvirex
{
    /// <summary>祝福</summary>
    public class Skill_Blessing : Skill_FlashIcon
    {
        /// <summary>
        /// Target count from the previous search; comparing against it stops the flash coroutine
        /// from restarting on every frame.
        /// </summary>
        private int mLastRecordNumber = 0;

        public Skill_Blessing() { }
        public Skill_Blessing(SkillData _data) : base(_data)
        {
            mUseTrans = CharacterStatus.Instance.GetPlayerOperator(mUser).EffectPt.Root;
        }

        protected override Color mIconColor
        {
            get
            {
                // Colour depends on the nearby teammate count: 0 gives white, 1 to 3 each get
                // their own colour, and 4 or more share the last colour.
                switch (mSpecialTargetList.Count)
                {
                    case 0: return new Color(1, 1, 1);
                    case 1: return new Color(0, 0.47f, 0.78f);
                    case 2: return new Color(0, 0.47f, 0.0f);
                    case 3: return new Color(0.62f, 1, 0);
                    default: return new Color(1f, 0, 0.78f);
                }
            }
        }

        public override void UpdateSkill()
        {
            base.UpdateSkill();
            SearchTarget();
        }

        protected override void RolePlaySkillAction()
        {
            base.RolePlaySkillAction();

            SendUseSkill(mUseTrans.position, mUseTrans.rotation);
        }

        public override void PerformSkillEffect(UseSkillData _data)
        {
            SkillManager.Instance.CreateSimpleEffect(_data.User, _data.Pos, _data.Rot, _data.SkillData, null, SkillEffectType.Use);
            // The received rotation is turned into a forward direction for the shot.
            SkillManager.Instance.SkillShoot(_data.User, _data.SkItemID, _data.SkillID,
                _data.Pos, _data.Rot * Vector3.forward,
                ShootType.SpecialSelectTarget, 0);
        }

        private void SearchTarget()
        {
            // The list is rebuilt from scratch on each call, so teammates who leave range or die
            // drop out without a separate removal step.
            mSpecialTargetList.Clear();
            foreach (var iter in CharacterStatus.Instance.Table)
            {
                // Skips the local player's own entry, players who are not teammates, and dead
                // players.
                if (iter.Value.IsMine) continue;
                if (!CharacterStatus.Instance.IsTeammate(iter.Key)) continue;
                if (!CharacterStatus.Instance.IsPlayerAlive(iter.Key)) continue;
                var targetObj = CharacterStatus.Instance.GetPlayerObj(iter.Key);
                var skillObj = CharacterStatus.Instance.GetPlayerObj(mUser);
                if (targetObj == null || skillObj == null) continue;
                // A 0.1 margin is added to the radius: with DetectRadius 5, a teammate at 5.08
                // counts and one at 5.2 does not.
                if (Vector3.Distance(targetObj.transform.position, skillObj.transform.position) > SData.DetectRadius + 0.1f) continue;
                mSpecialTargetList.Add(iter.Key);
            }

            if (mLastRecordNumber != mSpecialTargetList.Count)
            {
                // Any running flash is stopped before a new one starts on SkillManager, so
                // mIconFlashCo holds at most one icon coroutine.
                if (mIconFlashCo != null)
                {
                    SkillManager.Instance.StopCoroutine(mIconFlashCo);
                    mIconFlashCo = null;
                }
                mIconFlashCo = SkillManager.Instance.StartCoroutine(IconFlash_co());
            }
            mLastRecordNumber = mSpecialTargetList.Count;
        }
    }
}
