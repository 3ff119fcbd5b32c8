using System.Collections.Generic;
using Ixvirex;

namespace DataStorage
{
    /// <summary>The Data_Buff table asset (bundle data/..., rows in Content).</summary>
    public class DataStorage_Buff : ScriptableBase<Data_Buff>, IDataStorage<Data_Buff>
    {
        public List<Data_Buff> datas { get { return Content; } }
    }
}
