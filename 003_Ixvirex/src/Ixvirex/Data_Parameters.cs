/*
 * One data row holding a single integer under the 參數 key.
 */
using System;
using UnityEngine;

namespace Ixvirex
{
	[Serializable] 
	public class Data_Parameters : DataUnit
	{
        [DataMapping("參數")]
        public int param;
	}
}
