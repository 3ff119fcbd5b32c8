/*
 * Holds a weapon level table in which each entry pairs a level number with an exp value.
 */
using System;
using UnityEngine;

namespace Ixvirex
{
	[Serializable]
	public class Data_Weapon_Level : DataUnit
	{
        [Serializable]
        public class LevelDetail
        {
            public int level;
            public int exp;
        }
        public LevelDetail[] Levels;
	}
}
