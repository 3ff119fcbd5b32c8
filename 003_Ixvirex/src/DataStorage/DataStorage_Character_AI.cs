using System.Collections.Generic;
using Ixvirex;

namespace DataStorage
{
    /// <summary>The Data_Character_AI table asset (bundle data/..., rows in Content).</summary>
    public class DataStorage_Character_AI : ScriptableBase<Data_Character_AI>, IDataStorage<Data_Character_AI>
    {
        public List<Data_Character_AI> datas { get { return Content; } }
    }
}
