/*
 * Stores named sets of animation curves as a ScriptableObject asset. Each curve is tagged as
 * forward or upward speed, and the sets are indexed by name so a state's full path can find them.
 * The serialized Presets list holds the asset data. PresetMap is not serialized and stays empty
 * until InitCurveMap fills it, which the controller does when it finds the map empty.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Ixvirex.Role
{
    public class CharacterCurvePresets : ScriptableObject
    {
        /// <summary>
        /// The controller skips None entries when sampling. Forward and Upward choose which speed a
        /// curve sets.
        /// </summary>
        public enum CurveDataType
        {
            None,
            Forward,
            Upward,
        }

        [System.Serializable]
        public class CurveData
        {
            [SerializeField]
            CurveDataType type;

            [SerializeField]
            AnimationCurve curve = new AnimationCurve();

            public CurveDataType Type
            {
                get
                {
                    return type;
                }
                set
                {
                    type = value;
                }
            }

            public AnimationCurve Curve
            {
                get
                {
                    return curve;
                }
                set
                {
                    curve = value;
                }
            }
        }

        /// <summary>
        /// Name must equal the Animator state's full path, such as Primary.Stand.Move_Tree, for the
        /// controller to find this preset.
        /// </summary>
        [System.Serializable]
        public class CurvePreset
        {
            [SerializeField]
            string name;

            [SerializeField]
            List<CurveData> datas = new List<CurveData>();

            public string Name
            {
                get
                {
                    return name;
                }
                set
                {
                    name = value;
                }
            }

            public List<CurveData> Datas
            {
                get
                {
                    return datas;
                }
                set
                {
                    datas = value;
                }
            }
        }

        [SerializeField]
        List<CurvePreset> presets = new List<CurvePreset>();

        public List<CurvePreset> Presets
        {
            get
            {
                return presets;
            }
            set
            {
                presets = value;
            }
        }

        Dictionary<string, CurvePreset> presetMap = new Dictionary<string, CurvePreset>();

        public Dictionary<string, CurvePreset> PresetMap
        {
            get
            {
                return presetMap;
            }
            set
            {
                presetMap = value;
            }
        }

        /// <summary>
        /// Adds or replaces entries by name, so among duplicate names the later preset in the list
        /// wins. Entries are never removed, so presets deleted from the list stay mapped until
        /// PresetMap is replaced.
        /// </summary>
        public void InitCurveMap()
        {
            foreach (CurvePreset item in Presets)
            {
                PresetMap[item.Name] = item;
            }
            return;
        }
    }
}
