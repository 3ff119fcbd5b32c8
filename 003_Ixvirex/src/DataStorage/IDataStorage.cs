using System.Collections.Generic;

namespace DataStorage
{
    /// <summary>A design table asset: its rows, as Data.TableLoader reads them.</summary>
    public interface IDataStorage<T>
    {
        List<T> datas { get; }
    }
}
