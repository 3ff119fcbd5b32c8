/*
 * Finds a free chest whose cooldown has passed and asks the server for it as a zero-price mall
 * purchase. GetAvailableFreeChest reads the FreeChest category from MallItems. It walks
 * FreeChestCD, which maps item ids to end times, and returns the first mall item whose ItemId
 * matches an expired key. GetFreeChest turns that item into StoreBuyDataJson and sends it.
 */
using Ixvirex.UI.Lobby.Store;
using System.Collections.Generic;
using UnityEngine;

namespace Ixvirex.UI.Lobby
{
    public class StoreModel
    {

        public static void GetFreeChest()
        {
            MallItemData _freeChest = GetAvailableFreeChest();
            // Null means the category is missing or no cooldown has expired. Only a warning is
            // logged and nothing is sent.
            if (_freeChest == null)
            {
                DebugHelper.LogWarningFormat("找不到可領取的免費寶箱");
                return;
            }
            StoreBuyDataJson _buyData = new StoreBuyDataJson
            {
                idx = _freeChest.Id,
                item_id = _freeChest.ItemId,
                item_num = "1",
                price = 0,
                money_type = -1,
                item_livetime = "-1"
            };
            // The command is "mall_buy " followed by the JSON of the buy data.
            string _cmd = string.Format("mall_buy {0}", JsonTools.ToJson(_buyData));
            SocketRequestFactory.Create(SocketReqMode.Default, _cmd)
                .SetContent(Localization.Get("系統訊息/處理中"))
                .Send();
        }

        public static MallItemData GetAvailableFreeChest()
        {
            List<MallItemData> _datas = null;
            if (!ClientData.Instance.MallItems.TryGetValue((int)StoreCategory.FreeChest, out _datas))
            {
                return null;
            }

            Dictionary<string, double> _chestCD = ClientData.Instance.FreeChestCD;
            // A null or empty cooldown map yields no chest. A chest with no cooldown entry is
            // never returned.
            if (_chestCD != null && _chestCD.Count > 0)
            {
                double _nowTime = ClientData.Instance.NowUnixTime;
                // When several chests have expired, the dictionary's enumeration order decides
                // which one is returned.
                foreach (KeyValuePair<string, double> _item in _chestCD)
                {
                    string _id = _item.Key;
                    double _endTime = _item.Value;
                    // The comparison is strict. With now 1000, an end time of 1000 is not
                    // giftable, while 999 is.
                    bool _isGiftable = (_nowTime - _endTime) > 0;
                    if (_isGiftable)
                    {
                        for (int i = 0; i < _datas.Count; i++)
                        {
                            MallItemData _mallItemData = _datas[i];
                            if (_mallItemData.ItemId == _id)
                            {
                                return _mallItemData;
                            }
                        }
                    }
                }
            }

            return null;
        }
    }
}
