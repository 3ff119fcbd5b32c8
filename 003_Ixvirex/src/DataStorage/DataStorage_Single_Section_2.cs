using System.Collections.Generic;
using Ixvirex;

namespace DataStorage
{
    /// <summary>The Data_Single_Section_2 table asset (bundle data/..., rows in Content).</summary>
    public class DataStorage_Single_Section_2 : ScriptableBase<Data_Single_Section_2>, IDataStorage<Data_Single_Section_2>
    {
        public List<Data_Single_Section_2> datas { get { return Content; } }
    }
}
