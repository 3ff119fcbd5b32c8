using System.Collections.Generic;
using Ixvirex;

namespace DataStorage
{
    /// <summary>The Data_Attendance table asset (bundle data/..., rows in Content).</summary>
    public class DataStorage_Attendance : ScriptableBase<Data_Attendance>, IDataStorage<Data_Attendance>
    {
        public List<Data_Attendance> datas { get { return Content; } }
    }
}
