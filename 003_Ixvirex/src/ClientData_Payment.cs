/*
 * Handles billing and purchase replies. It turns the server's product keys into store product
 * definitions, passes begin-bill and consume payloads to their listeners, applies gift backpack
 * changes, and refreshes the direct-purchase catalogue kept in mCashItems, exposed as CashItems.
 * Billing replies arrive as JSON arrays, the others as objects or typed replies. Handlers that
 * change the backpack write to it before notifying, so listeners see the new contents.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using JsonFx.Json;
using UnityEngine;

using Ixvirex;
using Ixvirex.Iap;
using Ixvirex.UI;
using Ixvirex.UI.Lobby;


public partial class ClientData
{
    public Dictionary<string, CashItemData> CashItems
    {
        get
        {
            return this.mCashItems;
        }
    }
    
#region 付費項目

    private void com_set_bill_options(string value)
    {
        var data    = JsonReader.Deserialize(value) as List<object>;
        
        // Stays 1 even when every entry is skipped; only a reply that isn't a JSON array gives -1.
        var result  = 1;
        var bills   = new List<IProductDefinition>();
        
        if (null != data)
        {
            var test    = string.Empty;
            
            
            for (var i = 0; i < data.Count; i++)
            {
                test    = data.GetStringValue(i);

                if (string.IsNullOrEmpty(test))
                {
                    continue;
                }
                
                var definition  = default(Data_Iap);
                // Keys with no entry in the Data.Iap table, or with a null entry, are skipped.
                if (!Data.Iap.rawData.TryGetValue(test, out definition) || null == definition)
                {
                    continue;
                }
                
                var item    = ProductDefinition.Create(definition);
                // Index is the position in the server array, not in bills, so skipped entries
                // leave gaps: ["a", "", "b"] with both keys known gives indices "0" and "2".
                item.Index  = i.ToString();
                
                bills.Add(item);
            }
        }
        else
        {
            result = -1;
        }
        
        if (null != Socket_SetBillOptions)
            Socket_SetBillOptions(result, bills);
    }

    private void com_begin_bill(string value)
    {
        var data    = JsonReader.Deserialize(value) as List<object>;
        
        var result  = 0;
        var extras  = new object[0];
        
        if (null != data)
        {
            // The first element is the result and the rest become extras: [1, "x", "y"] gives
            // result 1 and extras {"x", "y"}, while [1] leaves extras empty.
            result          = data.GetIntValue(0);
            if (data.Count > 1)
            {
                data.RemoveAt(0);
                extras          = data.ToArray();
            }
        }
        
        if (null != Socket_BeginBill)
            Socket_BeginBill(result, extras);
    }

    private void com_iapp_bill_consume(string value)
    {
        var data            = JsonReader.Deserialize(value) as List<object>;
        
        var receipt    = string.Empty;
        
        // The receipt is read from the first element of the first nested array, and only when that
        // array has at least two elements; otherwise an empty string is passed on.
        if (null != data && data.Count > 0)
        {
            var billPayload = data.GetListValue(0);
            if (null != billPayload && billPayload.Count > 1)
            {
                receipt = billPayload.GetStringValue(0);
            }
        }
        
        if (null != Socket_IAppBillConsume)
            Socket_IAppBillConsume(receipt);
    }
#endregion
#region 付費
      
    /// <summary>
    /// Acts only on success; a failed reply is ignored without showing an error or calling a
    /// listener. The chest reward list is cleared before the empty-backpack check, so it ends up
    /// empty even when the method returns there.
    /// </summary>
    private void com_payment_gift(string _json)
    {
        var data = JsonTools.FromJson<SPayment_gift>(_json);
        
        if(data.IsSucceed)
        {
            mChestRewardList.Clear();
            var itemList = data.backpack;
            
            if(null == itemList || itemList.Length<1)
                return;
            
            for(int i=0;i<itemList.Length;i++)
            {
                var unit = itemList[i];
                
                if(null == unit)
                    continue;
                
                // Units with a null or one-character item_type are skipped before any ItemData is
                // built.
                if(null == unit.item_type || unit.item_type.Length<2)
                    continue;
                
                var item = ItemData.CreateItemData(unit);
                
                if(null == item)
                    continue;
                
                if(string.IsNullOrEmpty(item.Id))
                    continue;
                item.BackPackID = unit.id;
                
                // A count above zero stores or replaces the item under its backpack id; zero or
                // less removes that id.
                if (item.Count > 0)
                {
                    mBackpack[unit.id] = item;
                }
                else
                {
                    mBackpack.Remove(unit.id);
                }
                
                if(item.Type==(int)ItemDataType.ChestItem)
                {
                    mChestRewardList.Add(item);
                    // Called once per chest item with the list built so far, so two chest items
                    // show the list twice, first with one entry and then with both.
                    ShowRewardItem(mChestRewardList);
                }
            }
        }
    }

#endregion
#region CashItem
    private void com_direct_purchase_refresh(string _json)
    {
        var data = JsonReader.Deserialize(_json) as Dictionary<string, object>;
        
        List<object> directPurchaseData = data.GetListValue("direct_purchase");
        RefreshDirectPurchase(directPurchaseData);

        if (null != Socket_RefreshDirectPurchase)
            Socket_RefreshDirectPurchase();
    }
    
    private void RefreshDirectPurchase(List<object> list)
    {
        if(null == list) 
        {
            Debug.LogWarning("沒有直購資料 direct_purchase !");
            return;
        }
        
        LoggerBase<Raldalor>.Log("直購資料: " + list.ToJsonString());
        
        var data        = default(CashItemData);
        var contentData = default(Dictionary<string, object>);
        for(var i = 0;i < list.Count; i++)
        {
            contentData = list.GetDictionaryValue(i) as Dictionary<string, object>;
            if(null != contentData)
            {
                var id  = contentData.GetStringValue("PK");
                
                if (string.IsNullOrEmpty(id))
                {
                    continue;
                }
                
                // Only open items are stored, keyed by "PK". If an id is already in mCashItems and
                // its new entry is closed, the old entry stays, since nothing here removes it.
                data    = new CashItemData(99, id, contentData);
                
                if (!data.CashDetail.IsOpen)
                    continue;
                
                mCashItems[id]    = data;
            }
        }
    }
    
    private void com_weapon_exchange(string value)
    {
        // Hidden first so the loading overlay closes even when the reply can't be parsed and the
        // method returns early.
        LobbyModal.Instance.LoadingModal.Hide();
        var data    = JsonReader.Deserialize(value) as Dictionary<string, object>;

        if (null == data)
        {
            DebugHelper.LogError("com_weapon_exchange null !");
            return;
        }

        var res     = data.GetIntValue("result");
        if(res==1)
        {
            var backpack = data.GetDictionaryValue("backpack");
            UpdateBackpack(backpack);
            
            // Raised only on success, after the backpack update; a failure shows err and raises
            // nothing.
            if(Event_OnWeaponExchange!=null)
              Event_OnWeaponExchange();
            
        } else
        {
            data.GetString("err").ShowError();
        }
    }
    
#endregion
}
