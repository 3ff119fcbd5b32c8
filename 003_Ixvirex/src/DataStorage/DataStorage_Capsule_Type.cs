using System.Collections.Generic;
using Ixvirex;

namespace DataStorage
{
    /// <summary>The Data_Capsule_Type table asset (bundle data/..., rows in Content).</summary>
    public class DataStorage_Capsule_Type : ScriptableBase<Data_Capsule_Type>, IDataStorage<Data_Capsule_Type>
    {
        public List<Data_Capsule_Type> datas { get { return Content; } }
    }
}
