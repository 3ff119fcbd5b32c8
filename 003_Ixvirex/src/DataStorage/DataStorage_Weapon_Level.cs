using System.Collections.Generic;
using Ixvirex;

namespace DataStorage
{
    /// <summary>The Data_Weapon_Level table asset (bundle data/..., rows in Content).</summary>
    public class DataStorage_Weapon_Level : ScriptableBase<Data_Weapon_Level>, IDataStorage<Data_Weapon_Level>
    {
        public List<Data_Weapon_Level> datas { get { return Content; } }
    }
}
