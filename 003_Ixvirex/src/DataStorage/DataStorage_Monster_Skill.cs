using System.Collections.Generic;
using Ixvirex;

namespace DataStorage
{
    /// <summary>The Data_Monster_Skill table asset (bundle data/..., rows in Content).</summary>
    public class DataStorage_Monster_Skill : ScriptableBase<Data_Monster_Skill>, IDataStorage<Data_Monster_Skill>
    {
        public List<Data_Monster_Skill> datas { get { return Content; } }
    }
}
