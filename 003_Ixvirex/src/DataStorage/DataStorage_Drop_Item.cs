using System.Collections.Generic;
using Ixvirex;

namespace DataStorage
{
    /// <summary>The Data_Drop_Item table asset (bundle data/..., rows in Content).</summary>
    public class DataStorage_Drop_Item : ScriptableBase<Data_Drop_Item>, IDataStorage<Data_Drop_Item>
    {
        public List<Data_Drop_Item> datas { get { return Content; } }
    }
}
