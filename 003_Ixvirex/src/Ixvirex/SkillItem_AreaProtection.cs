/*
 * An area buff that reapplies 自身buff to its owner for 隊友buff時間 milliseconds plus 0.1 s, e.g. 2000
 * gives 2.1 s.
 */
using UnityEngine;

namespace Ixvirex
{
    /// <summary>
    /// 區域持續保護(無敵)
    /// </summary>
    public class SkillItem_AreaProtection : SkillItem_AreaBuff
    {
        protected override void EnsureSelfBuff()
        {
            BuffManager.Instance.SetPlayerBuff(UserID, UserID, RawData.自身buff, RawData.隊友buff時間 * 0.001f + 0.1f);
        }
    }
}
