using System.Collections.Generic;
using Ixvirex;

namespace DataStorage
{
    /// <summary>The Data_Mission table asset (bundle data/..., rows in Content).</summary>
    public class DataStorage_Mission : ScriptableBase<Data_Mission>, IDataStorage<Data_Mission>
    {
        public List<Data_Mission> datas { get { return Content; } }
    }
}
