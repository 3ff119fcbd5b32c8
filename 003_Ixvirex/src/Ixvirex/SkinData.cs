/*
 * Reads a skin entry (ID, role name and model) from a server dictionary and attaches its skin
 * table row, copying the required material and count from that row when the ID is found.
 */
using System.Collections.Generic;
using JsonFx.Json;

namespace Ixvirex
{
    public class SkinData
    {
        /// <summary> 類別 </summary>
        public int Category { get; private set; }
        /// <summary> 編號 </summary>
        public string ID { get; private set; }
        /// <summary> 外觀名稱 </summary>
        public string Name { get; private set; }
        /// <summary> 外觀代號 </summary>
        public string Model { get; private set; }
        public string RequireMaterial { get; private set; }
        public string RequireCount { get; private set; }
        public Data_Character_Skin SkinDetail { get; private set; }

        public SkinData(Dictionary<string, object> dict)
        {
            // A null dictionary returns before anything is set, leaving Category 0 and all strings
            // null; without a table row SkinDetail, RequireMaterial and RequireCount stay null.
            if(dict == null) { return;  }
            Category = 5;
            ID = ObjectUtility.GetStringValue(dict, "ID", string.Empty);
            Name = ObjectUtility.GetStringValue(dict, "role", string.Empty);
            Model = ObjectUtility.GetStringValue(dict, "skin", string.Empty);
            Data_Character_Skin newData = null;
            if(Data.Skin.TryGet(ID, out newData))
            {
                SkinDetail = newData;
                RequireMaterial = SkinDetail.RequireMaterial;
                RequireCount = SkinDetail.RequireCount;
            }
        }
    }
}
