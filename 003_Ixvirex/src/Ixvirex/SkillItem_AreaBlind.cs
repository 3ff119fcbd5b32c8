/*
 * An area buff that follows the owner's effect root at the offset it had when spawned. While it
 * has HP, it calls CheckSendAttack every 作用間隔 milliseconds, e.g. 500 gives two checks per second.
 */
using UnityEngine;

namespace Ixvirex
{
    /// <summary>
    /// 產生一個炫光區塊隨著時間及目標，讓敵人致盲。
    /// </summary>
    public class SkillItem_AreaBlind : SkillItem_AreaBuff
    {
        private Vector3 gap;

        public override void SetData(int _userID, int _skItemID, string _skillID, float _lifeTime, Skillbase _linkSkill, int _weaponIndex, bool _isServerObject)
        {
            base.SetData(_userID, _skItemID, _skillID, _lifeTime, _linkSkill, _weaponIndex, _isServerObject);
            // Records the spawn offset from the owner's effect root so Update can keep the area at
            // that same offset.
            gap = transform.position - mUserOp.EffectPt.Root.position;
        }

        protected override void Update()
        {
            base.Update();

            if (mUserOp != null)
            {
                transform.position = mUserOp.EffectPt.Root.position + gap;
            }

            if (HP <= 0f)
            { 
                return; 
            }

            // Counts down in seconds and resets from the table interval after each check.
            mCountDownNow = Mathf.Max(0f, mCountDownNow - Time.deltaTime);
            if (mCountDownNow <= 0f)
            {
                CheckSendAttack();
                mCountDownNow = RawData.作用間隔 * 0.001f;
            }
        }
    }
}
