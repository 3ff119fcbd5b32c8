/*
 * Decodes a server list of weapon purchase options into WeaponBuyInfo objects, one per list
 * element and in list order.
 */
using System.Collections.Generic;

namespace Ixvirex
{
    public sealed class RenewWeaponData
    {
        public RenewWeaponData()
        {
        }

        public static List<WeaponBuyInfo> DecodeBuyInfos(List<object> _list)
        {
            var infos = new List<WeaponBuyInfo>();

            for(int i = 0; i < _list.Count; ++i)
            {
                // Each element is expected to be a dictionary holding "money_type", "price" and
                // "time_limit"; money_type is cast directly to Currency, and time_limit is stored
                // as ExpiryDate.
                var arr = _list[i] as Dictionary<string, object>;
                var currency = (Currency)Tools.ToInt32(arr["money_type"]);
                var price = Tools.ToInt32(arr["price"]);
                var expiryDate = Tools.ToInt32(arr["time_limit"]);

                infos.Add(new WeaponBuyInfo(currency, price, expiryDate));
            }

            return infos;
        }

        public class WeaponBuyInfo
        {
            public WeaponBuyInfo(Currency _currency, int _price, int _expiryDate)
            {
                this.Currency = _currency;
                this.Price = _price;
                this.ExpiryDate = _expiryDate;
            }

            public Currency Currency { get; private set; }
            public int Price { get; private set; }
            public int ExpiryDate { get; private set; } // -1: 永久
        }
    }
}
