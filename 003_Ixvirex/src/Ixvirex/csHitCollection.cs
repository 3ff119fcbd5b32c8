/*
 * Containers for the results of a damage check. csRayHitResult pairs a raycast hit with a player
 * flag. csHitCollection gathers the hit players, zones, skill items and monsters along with damage
 * totals. csSingleHitResult holds one victim's id and hit type.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Ixvirex
{
    /// <summary>
    /// 單次傷害判定的結果
    /// </summary>
    public class csRayHitResult
    {
        /// <summary>
        /// 撞到的點的資訊
        /// </summary>
        public RaycastHit HitInfo;
        /// <summary>
        /// 撞到的是玩家
        /// </summary>
        public bool IsHitPlayer;
        public csRayHitResult(RaycastHit _hitInfo, bool _isHitPlayer)
        {
            this.HitInfo = _hitInfo;
            this.IsHitPlayer = _isHitPlayer;
        }
    }

    /// <summary>
    /// 記錄本次傷害判定受害者與傷害數值
    /// </summary>
    public class csHitCollection
    {
        /// <summary>
        /// Players and Monsters keep per-victim hit types. Zones and SkillItems hold bare ids.
        /// </summary>
        public List<csSingleHitResult> Players = new List<csSingleHitResult>();
        public List<int> Zones = new List<int>();
        public List<int> SkillItems = new List<int>();
        public List<csSingleHitResult> Monsters = new List<csSingleHitResult>();
        public float PlayerDamage;
        public float PlayerCriticlDamage;
        public float ItemDamage;

        /// <summary>
        /// 判定是否有碰撞到玩家
        /// </summary>
        public bool IsHitPlayer
        {
            get { return Players.Count > 0; }
        }
        /// <summary>
        /// 預估附近受害者
        /// </summary>
        /// <returns></returns>
        public int[] GetVictims()
        {
            // Victims are packed as players, then zones, then skill items. For example, 2 players,
            // 1 zone and 3 items give a 6-slot array: players at 0–1, the zone at 2 and items at
            // 3–5. Monsters are not included, and duplicate ids are kept.
            int[] _victims = new int[Players.Count + Zones.Count + SkillItems.Count];

            for (int i = 0; i < Players.Count; ++i)
            {
                _victims[i] = Players[i].RID;
            }

            for (int i = 0; i < Zones.Count; ++i)
            {
                _victims[i + Players.Count] = Zones[i];
            }

            for (int i = 0; i < SkillItems.Count; ++i)
            {
                _victims[i + Players.Count + Zones.Count] = SkillItems[i];
            }
            return _victims;
        }
    }

    public class csSingleHitResult
    {
        /// <summary>
        /// Set only by the constructor.
        /// </summary>
        public int RID { get; private set; }
        public emHitType DamageType
        {
            get;
            set;
        }

        public csSingleHitResult(int _rid)
        {
            this.RID = _rid;
        }
    }
}
