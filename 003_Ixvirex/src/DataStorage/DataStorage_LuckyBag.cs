using System.Collections.Generic;
using Ixvirex;

namespace DataStorage
{
    /// <summary>The Data_LuckyBag table asset (bundle data/..., rows in Content).</summary>
    public class DataStorage_LuckyBag : ScriptableBase<Data_LuckyBag>, IDataStorage<Data_LuckyBag>
    {
        public List<Data_LuckyBag> datas { get { return Content; } }
    }
}
