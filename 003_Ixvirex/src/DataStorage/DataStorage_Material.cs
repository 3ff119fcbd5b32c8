using System.Collections.Generic;
using Ixvirex;

namespace DataStorage
{
    /// <summary>The Data_Material table asset (bundle data/..., rows in Content).</summary>
    public class DataStorage_Material : ScriptableBase<Data_Material>, IDataStorage<Data_Material>
    {
        public List<Data_Material> datas { get { return Content; } }
    }
}
