/*
 * Kill kinds from normal_kill and head_shot through streak tiers to shot_down, numbered 0 to 9.
 */
namespace Ixvirex {
    public enum KillType {
        normal_kill, // 擊殺!
        head_shot,   // 爆頭!
        first_blood, // 第一滴血!
        killing_spree,
        rampage,
        unstoppable,
        dominating,
        god_like,
        legendary,
        shot_down, //擊破!
    }
}
