using System.Collections.Generic;
using Ixvirex;

namespace DataStorage
{
    /// <summary>The Data_AccountRank table asset (bundle data/..., rows in Content).</summary>
    public class DataStorage_Account_Rank : ScriptableBase<Data_AccountRank>, IDataStorage<Data_AccountRank>
    {
        public List<Data_AccountRank> datas { get { return Content; } }
    }
}
