/*
 * A rocket variant whose attack sends RPC_SkillExtension at its own position and rotation. On
 * despawn it sets the spawned effect's timer to 效果時間 milliseconds. Awake only sets the effect path
 * and does not call the base Awake.
 */
using UnityEngine;

namespace Ixvirex
{
    /// <summary>
    /// 生成 黑洞
    /// </summary>
    public class SkillItem_BlackHole : SkillItem_Rocket
    {
        protected override void Awake()
        {
            mEffectType = "effect/skill_effect";
        }

        protected override void SendAttack()
        {
            GameNetwork.RPC("RPC_SkillExtension", GSRPCMode.All, UserID, transform.position, transform.rotation, string.Empty, WeaponIndex, SkillID, RawData.技能群組, SkillItemRID);
        }

        public override void Despawn()
        {
            base.Despawn();
            if (mEffect != null)
            {
                mEffect.SetTimer(RawData.效果時間 * 0.001f);
            }
        }
    }
}
