using System.Collections.Generic;
using Ixvirex;

namespace DataStorage
{
    /// <summary>The Data_Item table asset (bundle data/..., rows in Content).</summary>
    public class DataStorage_Item : ScriptableBase<Data_Item>, IDataStorage<Data_Item>
    {
        public List<Data_Item> datas { get { return Content; } }
    }
}
