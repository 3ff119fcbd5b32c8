using System.Collections.Generic;
using Ixvirex;

namespace DataStorage
{
    /// <summary>The Data_Iap table asset (bundle data/..., rows in Content).</summary>
    public class DataStorage_Iap : ScriptableBase<Data_Iap>, IDataStorage<Data_Iap>
    {
        public List<Data_Iap> datas { get { return Content; } }
    }
}
