using System.Collections.Generic;
using Ixvirex;

namespace DataStorage
{
    /// <summary>The Data_Single_Section_1 table asset (bundle data/..., rows in Content).</summary>
    public class DataStorage_Single_Section_1 : ScriptableBase<Data_Single_Section_1>, IDataStorage<Data_Single_Section_1>
    {
        public List<Data_Single_Section_1> datas { get { return Content; } }
    }
}
