/*
 * Scene singleton that builds field effect units from an asset bundle and takes them back by id.
 * Callers use Instance.CreateFieldUnit with a field id, which goes through a lazily built
 * ResourceMap whose loader makes a new unit when one is needed. RecycleFieldUnit returns a unit to
 * the same map, using the id the unit was created with. Empty ids are refused and give null.
 */
using UnityEngine;

namespace Ixvirex
{
    public class FieldManager : MonoBehaviour 
    {
        const string EFFECT_PATH = "Art/Effect_Prefabs/";

        const float BUFF_DEFAULT_LENGTH = 5f;

        ResourceMap<FieldUnit> mResTable;

        /// <summary>
        /// Created on first use. Its loader takes the prefab named by the field id out of the
        /// effect/other_effect bundle, resets its shaders and instantiates it. It then makes sure
        /// the copy carries a FieldUnit tagged with that id, and it returns null if the bundle or
        /// the asset is missing.
        /// </summary>
        protected ResourceMap<FieldUnit> ResTable{
            get {
                if(mResTable == null)
                {
                    mResTable = new ResourceMap<FieldUnit>(
                    (string _fieldID)=>
                    {
                        AssetBundle bundle;
                        if (AssetMan.TryGetAsset("effect/other_effect", out bundle) && bundle != null)
                        {
                            GameObject original = bundle.LoadAsset(_fieldID, typeof(GameObject)) as GameObject;
                                
                            if (original == null) 
                            {
                                global::DebugHelper.LogErrorFormat("沒有對應的Asset物件：{0}", _fieldID);
                                return null;
                            }

                            Tools.ResetShaders(original);
                                
                            GameObject go = UnityEngine.Object.Instantiate(original) as GameObject;
                                
                            FieldUnit fieldUnit = go.GetComponent<FieldUnit>();
                            if(fieldUnit == null)
                            {
                                fieldUnit = go.AddComponent<FieldUnit>();
                            }

                            fieldUnit.FieldID = _fieldID;

                            return fieldUnit;
                        }

                        return null;
                    });
                }
                return mResTable; 
            }
        }

        private static FieldManager mInstance = null;
        public static FieldManager Instance
        {
            get{ return mInstance; }
        }

        /// <summary>
        /// Keeps a single instance; any later copy destroys its whole game object at once.
        /// </summary>
        void Awake()
        {
            if(mInstance != null)
            {
                DestroyImmediate(this.gameObject);
            }else{
                mInstance = this;
            }
        }

        void OnDestroy()
        {
            // Only the registered instance clears the static, so destroying a rejected duplicate
            // leaves the live one in place.
            if(Instance == this)
            {
                mInstance = null;
            }
        }

        public FieldUnit CreateFieldUnit(string _fieldID)
        {
            if (string.IsNullOrEmpty(_fieldID))
                return null;
            
            FieldUnit newObject = ResTable.LoadRes(_fieldID);

            return newObject;
        }

        public void RecycleFieldUnit(FieldUnit _unit)
        {
            if(_unit != null)
            {
                // The unit's FieldID, set by the loader, is the key it is handed back under.
                ResTable.RecycleRes(_unit.FieldID, _unit);
            }
        }
    }
}
