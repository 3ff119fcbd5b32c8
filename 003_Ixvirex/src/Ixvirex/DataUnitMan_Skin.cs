/*
 * Finds the skin row that matches both a role name and a skin model by scanning every loaded row;
 * string.Equals is ordinal and case-sensitive, the first match in enumeration order wins, and a
 * miss returns false with default(T).
 */
namespace Ixvirex
{
    public class DataUnitMan_Skin<T> : DataUnitMan<T> where T : DataUnit
    {
        // 尋找對應輸入角色同時也是 Skin 的那一筆資料(依角色與角色模型搜尋)...
        public bool TryGetByRole(string _role, string _model, out T _output)
        {
            foreach (var it in base.rawData.Values)
            {
                var skinData = it as Ixvirex.Data_Character_Skin;

                if (string.Equals(skinData.RoleName, _role) &&
                    string.Equals(skinData.SkinModel, _model))
                {
                    _output = it;
                    return true;
                }
            }

            _output = default(T);
            return false;
        } // TryGetByRole...
    } // DataUnitMan for skin...
}
