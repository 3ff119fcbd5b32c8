using System.Collections.Generic;
using Ixvirex;

namespace DataStorage
{
    /// <summary>The Data_Rank_Reward table asset (bundle data/..., rows in Content).</summary>
    public class DataStorage_Rank_Reward : ScriptableBase<Data_Rank_Reward>, IDataStorage<Data_Rank_Reward>
    {
        public List<Data_Rank_Reward> datas { get { return Content; } }
    }
}
