using System.Collections.Generic;
using Ixvirex;

namespace DataStorage
{
    /// <summary>The Data_Character_Skin table asset (bundle data/..., rows in Content).</summary>
    public class DataStorage_Character_Skin : ScriptableBase<Data_Character_Skin>, IDataStorage<Data_Character_Skin>
    {
        public List<Data_Character_Skin> datas { get { return Content; } }
    }
}
