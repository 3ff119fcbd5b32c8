/*
 * One data row holding a single 是否開放 boolean column.
 */
using System;

namespace Ixvirex
{
	[Serializable] 
	public class Data_Single_Section_1 : DataUnit
	{
        [DataMapping("是否開放")]
        public bool 是否開放;
	}
}
