/*
 * Sight kinds; None is -1, so Common at 0 is the default value.
 */
using Ixvirex;

namespace Ixvirex{
	public enum SightType{
		None      = -1,
		Common    =  0 ,
		DucScope      = 1 ,
		FoxScope 	  = 2 ,
		Shotgun = 3,
	}
}
