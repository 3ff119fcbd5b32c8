/*
 * An area buff item with no behaviour of its own; everything comes from SkillItem_AreaBuff.
 */
using UnityEngine;

namespace Ixvirex {
    public class SkillItem_ShieldAegis : SkillItem_AreaBuff {
    }
}
