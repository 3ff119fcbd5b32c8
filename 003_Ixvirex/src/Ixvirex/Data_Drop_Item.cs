/*
 * Holds one serializable record of ten numbered slots, each pairing a string field with a float
 * field, and every field carries a DataMapping key identical to its own name.
 */
using System;

namespace Ixvirex {
	
	[Serializable]
	public class Data_Drop_Item : DataUnit {
		[DataMapping("場物編號1")]
		public string 場物編號1;
		[DataMapping("掉落機率1")]
		public float 掉落機率1;
		[DataMapping("場物編號2")]
		public string 場物編號2;
		[DataMapping("掉落機率2")]
		public float 掉落機率2;
		[DataMapping("場物編號3")]
		public string 場物編號3;
		[DataMapping("掉落機率3")]
		public float 掉落機率3;
		[DataMapping("場物編號4")]
		public string 場物編號4;
		[DataMapping("掉落機率4")]
		public float 掉落機率4;
		[DataMapping("場物編號5")]
		public string 場物編號5;
		[DataMapping("掉落機率5")]
		public float 掉落機率5;
        /// <summary>
        /// Slots 6 to 10 repeat the pattern of 1 to 5. Each string and float is a separate field,
        /// so nothing here links a pair or limits the float values.
        /// </summary>
        [DataMapping("場物編號6")]
        public string 場物編號6;
        [DataMapping("掉落機率6")]
        public float 掉落機率6;
        [DataMapping("場物編號7")]
        public string 場物編號7;
        [DataMapping("掉落機率7")]
        public float 掉落機率7;
        [DataMapping("場物編號8")]
        public string 場物編號8;
        [DataMapping("掉落機率8")]
        public float 掉落機率8;
        [DataMapping("場物編號9")]
        public string 場物編號9;
        [DataMapping("掉落機率9")]
        public float 掉落機率9;
        [DataMapping("場物編號10")]
        public string 場物編號10;
        [DataMapping("掉落機率10")]
        public float 掉落機率10;
    }
}
