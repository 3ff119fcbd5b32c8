/*
 * Describes one purchasable product through mapped fields and exposes them as IProductDefinition
 * through explicit interface properties, so callers see them only through that interface. A nested
 * manager subclass adds lookup of a stored entry by its pid.
 */
using System;
using Ixvirex.Iap;

namespace Ixvirex {
	
	[Serializable]
	public class Data_Iap : DataUnit, Ixvirex.Iap.IProductDefinition {
		public class DataUnitMan_Iap<T> : DataUnitMan<T> where T : DataUnit {
            /// <summary>
            /// Scans rawData.Values in enumeration order and returns the first entry whose pid
            /// matches _pid under ordinal, case-sensitive string equality. For example, "coin_100"
            /// does not match "COIN_100". With no match, _output is null and the result is false.
            /// </summary>
            public bool TryGetByPID(string _pid, out T _output)
            {
                foreach (var item in rawData.Values)
                {
                    var _dataIap = item as Data_Iap;
                    if (String.Equals(_dataIap.pid, _pid))
                    {
                        _output = item;
                        return true;
                    }
                }
                _output = null;
                return false;
            }
		}
        
	        // *******************************
	        // *** 從Ｌocal Data設定以下Fields ***
	        // *******************************
	        [DataMapping("付費管道")]
	        public int method;
	        [DataMapping("Product_x0020_ID")]
	        public string pid;
	        [DataMapping("ICON圖號")]
	        public string icon;
	        [DataMapping("貨幣類型")]
	        public int type;
	        [DataMapping("商品名稱")]
	        public string name;
	        [DataMapping("美金")]
	        public string usd;
	        [DataMapping("台幣")]
	        public string ntd;
	        [DataMapping("order")]
	        public int order;
	        [DataMapping("Client是否顯示")]
	        public int isOpen;

        
			// *****************
			// *** 來自 interface ***
			// *****************  

		    string IProductDefinition.Index => String.Empty;
		    string IProductDefinition.ProductId => pid;
			int IProductDefinition.Order => order;
			int IProductDefinition.PaymentSchemeId => method;
			string IProductDefinition.Icon => icon;
			int IProductDefinition.CurrencyType => type;
			string IProductDefinition.Title => name;
			/// <summary>
			/// LocalPrice comes from ntd and USD from usd. Both stay strings, so no price parsing
			/// happens here.
			/// </summary>
			string IProductDefinition.LocalPrice => ntd;
			string IProductDefinition.USD => usd;
			/// <summary>
			/// IsOpen passes the int through unchanged and is not converted to a bool here.
			/// </summary>
			int IProductDefinition.IsOpen => isOpen;
	}
	
}
