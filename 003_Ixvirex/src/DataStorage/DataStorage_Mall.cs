using System.Collections.Generic;
using Ixvirex;

namespace DataStorage
{
    /// <summary>The Data_Mall table asset (bundle data/..., rows in Content).</summary>
    public class DataStorage_Mall : ScriptableBase<Data_Mall>, IDataStorage<Data_Mall>
    {
        public List<Data_Mall> datas { get { return Content; } }
    }
}
