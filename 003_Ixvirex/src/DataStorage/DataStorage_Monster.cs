using System.Collections.Generic;
using Ixvirex;

namespace DataStorage
{
    /// <summary>The Data_Monster table asset (bundle data/..., rows in Content).</summary>
    public class DataStorage_Monster : ScriptableBase<Data_Monster>, IDataStorage<Data_Monster>
    {
        public List<Data_Monster> datas { get { return Content; } }
    }
}
