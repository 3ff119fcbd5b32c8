using System.Collections.Generic;
using Ixvirex;

namespace DataStorage
{
    /// <summary>The Data_CharacterRank table asset (bundle data/..., rows in Content).</summary>
    public class DataStorage_Character_Rank : ScriptableBase<Data_CharacterRank>, IDataStorage<Data_CharacterRank>
    {
        public List<Data_CharacterRank> datas { get { return Content; } }
    }
}
