using System.Collections.Generic;
using Ixvirex;

namespace DataStorage
{
    /// <summary>The Data_Ballistic table asset (bundle data/..., rows in Content).</summary>
    public class DataStorage_Ballistic : ScriptableBase<Data_Ballistic>, IDataStorage<Data_Ballistic>
    {
        public List<Data_Ballistic> datas { get { return Content; } }
    }
}
