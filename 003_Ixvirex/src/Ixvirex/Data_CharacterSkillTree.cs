/*
 * Skill-tree row that Unity deserializes into arrays of ordered skill lists and then flattens into
 * a dictionary keyed by each skill's pk. orders is the serialized source, and the dictionary is
 * rebuilt after every deserialize.
 */
using System.Collections.Generic;
using System;

namespace Ixvirex
{
    [Serializable]
    public class Data_CharacterSkillTree : DataUnit, UnityEngine.ISerializationCallbackReceiver
    {
        [Serializable]
        public class OrderSkills
        {
            public Skill[] skills;     
        }

        [Serializable]
        public class Skill 
        {
            public int level;
            public int order;
            public string pk;
            public string icon;
            public string name;
            public int enabled;
            public int require_level;
            public int require_gold;
            public int require_diamond;
            public float weightedValue;
            public string skillId;
            public PassiveSkillParam passiveSkillParam;
        }
        [Serializable]
        public class PassiveSkillParam
        {
            public int attribute;
            public float value;
        }
    
        public OrderSkills[] orders;

        public Data_CharacterSkillTree() : this(null) { }

        /// <summary>
        /// This field is not serialized and is readonly, so Skills always returns this same
        /// instance. Only OnAfterDeserialize fills it, so a tree built with the constructor alone
        /// has an empty lookup.
        /// </summary>
        [NonSerialized]
        private readonly Dictionary<string, Skill> mSkills = new Dictionary<string, Skill>();

        public Data_CharacterSkillTree(OrderSkills[] skills)
        { 
            orders = skills;
        }

        public Dictionary<string, Skill> Skills
        {
            get
            {
                return mSkills;
            }
        }

        #region ISerializationCallbackReceiver

        public void OnAfterDeserialize()
        {
            // The dictionary is cleared first so that a repeated deserialize drops skills no
            // longer in orders, and a null orders leaves it empty. Each order's skills array and
            // each pk must be non-null, and a repeated pk keeps the later skill.
            mSkills.Clear();
            if (orders != null)
            {
                for (int i = 0; i < orders.Length; i++)
                {
                    for (int j = 0; j < orders[i].skills.Length; j++)
	                {
                        mSkills[orders[i].skills[j].pk] = orders[i].skills[j];
	                } 
                }
            }
        }

        /// <summary>
        /// There is nothing to do here, because orders is already the serialized form and the
        /// dictionary is derived from it.
        /// </summary>
        public void OnBeforeSerialize()
        {

        }

        #endregion
    }
}
