using System.Collections.Generic;
using Ixvirex;

namespace DataStorage
{
    /// <summary>The Data_Pay_Ui table asset (bundle data/..., rows in Content).</summary>
    public class DataStorage_Pay_Ui : ScriptableBase<Data_Pay_Ui>, IDataStorage<Data_Pay_Ui>
    {
        public List<Data_Pay_Ui> datas { get { return Content; } }
    }
}
