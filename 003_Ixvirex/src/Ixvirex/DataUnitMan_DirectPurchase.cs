/*
 * Finds a direct-purchase row by product ID with a linear scan of every loaded row, returning the
 * first match in dictionary enumeration order; on a miss it returns false with default(T).
 */
namespace Ixvirex
{
    public class DataUnitMan_DirectPurchase<T> : DataUnitMan<T> where T : DataUnit
    {
        // 尋找對應輸入PritchaseID的那一筆資料(依Product ID搜尋)...
        public bool TryGetByPID(string _pid, out T _output)
        {
            foreach (var it in base.rawData.Values)
            {
                var pidData = it as Ixvirex.Data_DirectPurchase;

                if (string.Equals(pidData.ProductID, _pid))
                {
                    _output = it;
                    return true;
                }
            }

            _output = default(T);
            return false;
        } // TryGetByPID...
    } // DataUnitMan for DirectPurchase...
}
