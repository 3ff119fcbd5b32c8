/*
 * An area buff that builds its own sphere trigger of radius mEffectRadius and reapplies 自身buff to
 * the owner for 隊友buff時間 milliseconds plus 0.1 s.
 */
using UnityEngine;

namespace Ixvirex
{
    /// <summary>
    /// 區域持續增速
    /// </summary>
    public class SkillItem_AreaSpeedUp : SkillItem_AreaBuff
    {
        protected override void SetCollider()
        {
            if (mCollider == null)
            {
                mCollider = gameObject.AddComponent<SphereCollider>();
            }

            mCollider.isTrigger = true;
            mCollider.radius = mEffectRadius;

            if (m_ScaleTarget != null)
            {
                // Sizes the visual to the diameter on X and Z, e.g. radius 3 gives (6, 1, 6).
                m_ScaleTarget.localScale = new Vector3(mEffectRadius * 2f, 1f, mEffectRadius * 2f);
            }
        }

        protected override void EnsureSelfBuff()
        {
            BuffManager.Instance.SetPlayerBuff(UserID, UserID, RawData.自身buff, RawData.隊友buff時間 * 0.001f + 0.1f);
        }
    }
}
