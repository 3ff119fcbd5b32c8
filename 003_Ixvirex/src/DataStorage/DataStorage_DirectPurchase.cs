using System.Collections.Generic;
using Ixvirex;

namespace DataStorage
{
    /// <summary>The Data_DirectPurchase table asset (bundle data/..., rows in Content).</summary>
    public class DataStorage_DirectPurchase : ScriptableBase<Data_DirectPurchase>, IDataStorage<Data_DirectPurchase>
    {
        public List<Data_DirectPurchase> datas { get { return Content; } }
    }
}
