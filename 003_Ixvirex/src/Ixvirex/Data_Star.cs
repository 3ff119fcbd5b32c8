/*
 * Holds rank-upgrade tiers, each with a level, a gold cost and required material rows;
 * FindRankUpgradeInfo picks the tier that applies to a given level.
 */
using System;
using UnityEngine;

namespace Ixvirex
{
	[Serializable]
	public class Data_Star : DataUnit
	{
        [Serializable]
        public class RankUpgradeInfo
        {
            public int Level;
            public int Gold;
            public Material[] RequireMaterials;
        }
        /// <summary>
        /// Inside Data_Star this name hides UnityEngine.Material, so RequireMaterials holds these
        /// id, level and count rows, not render materials.
        /// </summary>
        [Serializable]
        public class Material
        {
            public string Id;
            public int Level;
            public int Require;
        }
        public RankUpgradeInfo[] Info;
        /// <summary>
        /// Returns the tier with the smallest Level at or above level, whatever the array order, or
        /// null if none. E.g. levels [5, 3, 8] give 3 for level 2, 5 for level 4 and null for 9.
        /// </summary>
        public RankUpgradeInfo FindRankUpgradeInfo(int level)
        {
            RankUpgradeInfo target = null;
            for (int i = 0; i < Info.Length; i++)
            {
                if (Info[i].Level >= level)
                {
                    target = Info[i];
                    break;
                }
            }
            if (target != null)
            {
                for (int i = 0; i < Info.Length; i++)
                {
                    if (Info[i].Level < target.Level && Info[i].Level >= level)
                    {
                        target = Info[i];
                    }
                }
            }
            return target;
        }
	}
}
