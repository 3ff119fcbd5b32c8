using System.Collections.Generic;
using Ixvirex;

namespace DataStorage
{
    /// <summary>The Data_Star table asset (bundle data/..., rows in Content).</summary>
    public class DataStorage_Star : ScriptableBase<Data_Star>, IDataStorage<Data_Star>
    {
        public List<Data_Star> datas { get { return Content; } }
    }
}
