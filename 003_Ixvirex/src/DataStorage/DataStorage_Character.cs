using System.Collections.Generic;
using Ixvirex;

namespace DataStorage
{
    /// <summary>The Data_Character table asset (bundle data/..., rows in Content).</summary>
    public class DataStorage_Character : ScriptableBase<Data_Character>, IDataStorage<Data_Character>
    {
        public List<Data_Character> datas { get { return Content; } }
    }
}
