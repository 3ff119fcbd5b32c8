using System.Collections.Generic;
using Ixvirex;

namespace DataStorage
{
    /// <summary>The Data_CharacterSkill table asset (bundle data/..., rows in Content).</summary>
    public class DataStorage_Character_Skill : ScriptableBase<Data_CharacterSkill>, IDataStorage<Data_CharacterSkill>
    {
        public List<Data_CharacterSkill> datas { get { return Content; } }
    }
}
