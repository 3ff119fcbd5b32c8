using System.Collections.Generic;
using Ixvirex;

namespace DataStorage
{
    /// <summary>The Data_CharacterSkillTree table asset (bundle data/..., rows in Content).</summary>
    public class DataStorage_CharacterSkillTree : ScriptableBase<Data_CharacterSkillTree>, IDataStorage<Data_CharacterSkillTree>
    {
        public List<Data_CharacterSkillTree> datas { get { return Content; } }
    }
}
