/*
 * One payment data row mapping a 幣值 string, a 總價 int and a 數量 int.
 */
using System;
using UnityEngine;
namespace Ixvirex
{
	[Serializable]
	public class Data_Pay_Ui : DataUnit
	{
        [DataMapping("幣值")]
        public string 幣值;
        [DataMapping("總價")]
        public int 總價;
        [DataMapping("數量")]
        public int 數量;
	}
}
